/*
 * Colours a UI Text from the theme's m_colorType slot. It sets the current theme's colour on each
 * enable and reacts to theme-change events for the whole Awake-to-OnDestroy lifetime.
 */
using UnityEngine;

using UnityEngine.UI;

public class UIThemeTextColor : MonoBehaviour 
{
	#region members
	
	#region inspector
	
	[SerializeField] 
	private Text m_text;
	
	[SerializeField]
	private ThemeTemplate.ColorType m_colorType;
    
    [SerializeField]
    private bool m_onlyChangeIfLocked = false;
	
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
        if (m_colorType != ThemeTemplate.ColorType.UNCHANGED)
        {
            if (!m_onlyChangeIfLocked)
            {
                SetThemeColor(theme);
            }
            else
            {
                // In locked-only mode the event changes the colour only while the current theme
                // remains locked.
                if (!Game.Inventory.IsThemeUnlocked(Game.Inventory.CurrentTheme))
                {
                    SetThemeColor(theme);
                }
            }
        }
    }

	#endregion
	
	#region lifetime
	
	private void OnEnable ()
	{
        if (m_colorType != ThemeTemplate.ColorType.UNCHANGED)
        {
            // Enabling does not consult m_onlyChangeIfLocked.
            SetThemeColor(Game.Inventory.CurrentTheme);
        }
    }

	#endregion
	
	#region setters
	
	private void SetThemeColor(ThemeTemplate theme)
    {
        // A null m_text is skipped quietly, with no log.
        if (m_text != null)
        {
            m_text.color = theme.GetColor(m_colorType);
        }
    }

	#endregion
	
	#endregion
}
