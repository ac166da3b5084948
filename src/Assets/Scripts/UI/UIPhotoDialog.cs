/*
 * Show copies the render texture into one Texture2D, created on first use at the screenshot
 * resolution and reused later. It then resets the panel's position and pops it in with a scale
 * tween from zero. Hide(false) slides the panel down by SLIDE_OFFSET, and the object is
 * deactivated only when that slide ends. m_open tells whether a later Show has reopened the card.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The photo card shown over character select and pachinko: the screenshot, and a share button that hands it with its
/// message to the device's share sheet (NativeUtils.ShareScreenie). Hide(false) slides it away, Hide(true) at once.
/// </summary>
public class UIPhotoDialog : UIScreen
{
    private const float SLIDE_TIME = 0.4f;
    private const float SLIDE_OFFSET = 1200.0f;

    [SerializeField] private RectTransform m_panel;
    [SerializeField] private RawImage m_photo;

    private Vector2 m_panelPosition;
    private bool m_open;
    private Texture2D m_image;
    private string m_shareText;

    private void Awake()
    {
        // The panel's designed position, restored on each Show because a slide-out moves it away.
        m_panelPosition = m_panel.anchoredPosition;
    }

    public void Show(RenderTexture screenie, string shareText, UI.ShareLocation location)
    {
        if (m_image == null)
        {
            m_image = new Texture2D(UI.SCREENSHOT_RESOLUTION, UI.SCREENSHOT_RESOLUTION, TextureFormat.RGB24, false);
        }
        NativeUtils.RenderTexToTex(screenie, ref m_image);
        m_image.Apply();
        m_photo.texture = m_image;
        SetSharePerameters(shareText, m_image, location);

        m_open = true;
        // Cancels any running slide-out, so its completion cannot hide the card that is opening
        // now.
        LeanTween.cancel(m_panel.gameObject);
        base.Show();
        m_panel.anchoredPosition = m_panelPosition;
        LeanTween.scale(m_panel, Vector3.one, SLIDE_TIME).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
    }

    public void SetSharePerameters(string shareText, Texture2D image, UI.ShareLocation location)
    {
        m_shareText = shareText;
        m_image = image;
    }

    public void SharePhoto()
    {
        NativeUtils.ShareScreenie(m_shareText, m_image);
    }

    public bool IsOpen()
    {
        return m_open;
    }

    public override void Hide()
    {
        Hide(true);
    }

    public void Hide(bool immediate)
    {
        m_open = false;
        // When the dialog is not active in the hierarchy there is nothing to slide, so it hides at
        // once.
        if (immediate || !gameObject.activeInHierarchy)
        {
            LeanTween.cancel(m_panel.gameObject);
            base.Hide();
        }
        else
        {
            LeanTween.move(m_panel, new Vector3(m_panelPosition.x, m_panelPosition.y - SLIDE_OFFSET, 0), SLIDE_TIME).setEase(LeanTweenType.easeInQuint).setOnComplete(OnSlidOut);
        }
    }

    private void OnSlidOut()
    {
        // Hides only if m_open has not been set again since the slide began.
        if (!m_open)
        {
            base.Hide();
        }
    }
}
