/*
 * Recolours a UI Outline effect with the theme's m_colorType colour. It uses the current theme on
 * enable and updates on each theme-change event received between Awake and OnDestroy. There is no
 * locked-only mode here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIThemeTextOutlineColor : MonoBehaviour
{
    #region members

    #region inspector

    [SerializeField]
	private Outline m_outline;

	[SerializeField]
	private ThemeTemplate.ColorType m_colorType;

	#endregion

	#endregion

	#region methods

	#region initializing

	private void Awake()
	{
		Game.Inventory.OnThemeChangedAction += OnThemeChanged;
	}

	private void OnDestroy()
	{
		Game.Inventory.OnThemeChangedAction -= OnThemeChanged;
	}

	#endregion

	#region callbacks

	private void OnThemeChanged(ThemeTemplate theme)
    {
        // UNCHANGED leaves the outline colour as set in the scene.
        if (m_colorType != ThemeTemplate.ColorType.UNCHANGED)
        {
            SetThemeColor(theme);
        }
    }

	#endregion

	#region lifetime

	private void OnEnable()
	{
        if (m_colorType != ThemeTemplate.ColorType.UNCHANGED)
        {
            SetThemeColor(Game.Inventory.CurrentTheme);
        }
    }

	#endregion

	#region setters

	private void SetThemeColor(ThemeTemplate theme)
	{
		// A missing Outline is skipped without logging.
		if (m_outline != null)
		{
			m_outline.effectColor = theme.GetColor(m_colorType);
		}
	}

	#endregion

	#endregion
}
