using UnityEngine;

public class UIColorPicker : MonoBehaviour 
{
	// Reference to object containing hue spectrum
	[SerializeField] 
	private Transform m_hueContainer;
    
	// The picker for the hue
	[SerializeField] 
	private Transform m_huePicker;

	// Radius to clamp the picker position within
	[SerializeField]
    private float m_hueClampRadius = 1.0f;

#region Event
	// =================================================================
	// Handle dragging the color handle
	// =================================================================
	void OnMouseDrag()
    {
        // Needs a camera tagged MainCamera. The z component is dropped when converting to Vector2.
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        
        // Work out the position
		Vector2 hueResult = mousePos - m_hueContainer.position.ToVector2();
		// Keeps the handle inside the circle around the container. With radius 1, an offset of
		// (3,4) becomes (0.6,0.8).
		hueResult = Vector3.ClampMagnitude(hueResult, m_hueClampRadius);

		// Set Game UI
		m_huePicker.transform.position = m_hueContainer.position.ToVector2() + hueResult;
		Game.UI.Customize.UpdateColor();        
    }

	// =================================================================
	// Set the position of the draggable handle
	// =================================================================
	public void SetHandlePos(Vector2 position)
	{
		// This sets a local position while GetHandlePos returns a world position. They only match
		// when the parent has no offset or scale.
		m_huePicker.transform.SetLocalPos2D(position);
	}

	// =================================================================
	// Retrieves the position of the draggable handle
	// =================================================================
	public Vector2 GetHandlePos()
	{
		return m_huePicker.transform.position;
	}

	// =================================================================
	// Retrieves the position of the hue background
	// =================================================================
	public Vector2 GetContainerPos()
	{
		return m_hueContainer.transform.position;
	}
#endregion // Event

	// =================================================================
	// TweakHue
	// =================================================================
	public static Vector3 TweakHue(Vector3 hsv)
	{
		// Hues below 0.3 are pushed down linearly by up to 0.025. Hue 0.15 becomes 0.1375, and hue
		// 0 stays 0 after the clamp. Saturation and value are untouched.
		float cutOff = 0.3f;
		float maxAdditive = 0.1f * 0.25f;

		if (hsv.x < cutOff)
		{
			float additive = 0.025f * ((cutOff - hsv.x) / cutOff);
			additive = Mathf.Min(additive, maxAdditive);

			hsv.x -= additive;

			// Cannot be negative
			hsv.x = Mathf.Max(0.0f, hsv.x);
		}

		return hsv;
	}

}
