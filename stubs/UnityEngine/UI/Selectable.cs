// Stands in for UnityEngine.UI's controls (Selectable, Button, Slider, InputField): they hold their values
// and raise their events (Button.onClick on submit).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Selectable : UIBehaviour
	{
		private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		/// <summary>
		/// Only the flag counts in this stub; Unity's Selectable also returns false when a parent
		/// CanvasGroup disallows interaction.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public partial class Button : Selectable, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable())
				m_OnClick.Invoke();
		}
	}

	public partial class Slider : Selectable
	{
		private float m_Value;

		// Kept inside the default range, 0..1.
		public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public partial class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		public class SubmitEvent : UnityEvent<string> { }

		private string m_Text = string.Empty;

		public OnValidateInput onValidateInput;
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
	}
}
