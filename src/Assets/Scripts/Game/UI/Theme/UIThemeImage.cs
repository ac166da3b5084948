/*
 * Keeps an Image's sprite in step with the theme. It applies the current theme on each enable and
 * listens for theme-change events from Awake until OnDestroy. Because of that lifetime, changes
 * made while the object is disabled still reach it.
 */
using UnityEngine;

using UnityEngine.UI;

public class UIThemeImage : MonoBehaviour
{
	#region members
	
	#region inspector
    
	[SerializeField]
	private Image m_image;
	
	[SerializeField]
	private ThemeTemplate.ImageType m_imageType;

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
        // UNCHANGED opts this image out of theming entirely.
        if (m_imageType != ThemeTemplate.ImageType.UNCHANGED)
        {
            if (!m_onlyChangeIfLocked)
            {
                if (m_image != null)
                {
                    SetThemeImage(theme);
                }
            }
            else
            {
                // In locked-only mode, the sprite changes only while the current theme is still
                // locked and the incoming theme is not the default one.
                bool condition = (!Game.Inventory.IsThemeUnlocked(Game.Inventory.CurrentTheme) && !Game.Inventory.IsDefaultTheme(theme));
                if (condition && m_image != null)
                {
                    SetThemeImage(theme);
                }
            }
        }
    }

	#endregion
	
	#region lifetime
	
	private void OnEnable()
	{
        if (m_imageType != ThemeTemplate.ImageType.UNCHANGED)
        {
            // This path ignores m_onlyChangeIfLocked, so a locked-only image still takes the
            // current theme's sprite when enabled.
            SetThemeImage(Game.Inventory.CurrentTheme);
        }
    }
    
	#endregion
	
	#region setters
	
	private void SetThemeImage(ThemeTemplate theme)
    {
        if (m_image != null)
        {
            m_image.sprite = theme.GetImage(m_imageType);
        }
        else
        {
            Debug.LogError(name + " UIThemeImage is missing m_image");
        }
    }

	#endregion
	
	#endregion
}
