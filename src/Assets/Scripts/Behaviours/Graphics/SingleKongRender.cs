/*
 * Stages one character for a photo or reveal. Drop or DropForResultsScreen spawns it from a prize
 * string and drops it downward, SetupUI styles the backing, vignette and name label from its
 * template, and SetMode places the screenshot camera and display canvas for the pachinko or
 * customize view. TakeScreenie turns off the live render camera while ScreenshotCamera captures,
 * then turns it back on and hands the texture to the caller. Hide releases the screenshot camera
 * and can despawn the character and grab node. Nearly every method reads m_char, so a character
 * must be dropped or assigned before SetMode(CUSTOMIZE), SetupUI or a screenshot.
 */
using P31RestKit;
using System;
using UnityEngine;

public class SingleKongRender : MonoBehaviour
{
    public Transform m_nodePos;
    public Transform m_charPos;
    public Camera m_renderCam;
    public ScreenshotCamera m_screenieCam;
    public UnityEngine.UI.Text m_characterName;
    [SerializeField] private UnityEngine.UI.Image m_backing;
    [SerializeField] private UnityEngine.UI.Image m_vignette;
    [SerializeField] private Color m_regularVignetteColor;
    [SerializeField] private Color m_regularTextOutlineColor;
    [SerializeField] private Sprite m_regularBacking;
    [SerializeField] private GameObject m_logo;
    [SerializeField] private GameObject m_watermark;
    [SerializeField] private Sprite m_regularVignette;
    [SerializeField] private UnityEngine.UI.Text m_rareText;

    public enum MenuScreen
    {
        PACHINKO,
        CUSTOMIZE,
        TOTAL,
        
    }

    private MenuScreen m_screen;
    private string m_charId;
    /// <summary>
    /// Pachinko framing: the camera and canvas share x and y (0, -0.97), and the camera sits at z
    /// -10 in front of the canvas at z 0.
    /// </summary>
    private static Vector3 m_pachinkoCameraPosition = new Vector3(0, -0.97f, -10);
    private static Vector3 m_pachinkoCanvasPosition = new Vector3(0,-0.97f,0);
    private static float m_pachinkoCameraSize = 2.7f;
    private static Vector3 m_pachinkoCanvasSize = new Vector3(0.0125f, 0.0125f, 1);

    /// <summary>
    /// Customize framing pairs the camera and canvas the same way at x -52.14, with a smaller
    /// orthographic size and canvas scale.
    /// </summary>
    private static Vector3 m_customizeCameraPosition = new Vector3(-52.14f,-1.7f,-10);
    private static Vector3 m_customizeCanvasPosition = new Vector3(-52.14f, -1.7f, 0);
    private static float m_customizeCameraSize = 2.5f;
    private static Vector3 m_customizeCanvasSize = new Vector3(0.01157f, 0.01157f, 1);

    private CharacterBase m_char;
    private GrabNode m_node;

    public CharacterBase Character
    {
        set
        {
            m_char = value;
        }

        get
        {
            return m_char;
        }
    }

    public void OnTakePhoto()
    {
        if (m_char.NotNullOrDespawned())
        {
            m_char.OnPhotoTaken();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only PACHINKO spawns a grab node, which is kept in m_node for RevealAccessoryPrize and Hide.
    /// CUSTOMIZE works on m_char and its own node, so a character must already be set. TOTAL
    /// changes nothing.
    /// </summary>
    public void SetMode(MenuScreen screen)
    {
        switch (screen)
        {
            case MenuScreen.PACHINKO:
                {
                    m_node = Game.Entities.Spawn("grabNode", "tplPrizeWon", m_nodePos.position) as GrabNode;
                    m_screenieCam.transform.localPosition = m_pachinkoCameraPosition;
                    m_screenieCam.m_displayCanvas.transform.localPosition = m_pachinkoCanvasPosition;
                    m_screenieCam.Cam.orthographicSize = m_pachinkoCameraSize;
                    m_screenieCam.m_displayCanvas.transform.localScale = m_pachinkoCanvasSize;

                    m_characterName.gameObject.SetActive(true);
                    m_watermark.SetActive(false);
                    m_logo.SetActive(true);
                    m_node.SetRenderMode(true);
                }
                break;
            case MenuScreen.CUSTOMIZE:
                {
                    m_screenieCam.transform.localPosition =m_customizeCameraPosition;
                    m_screenieCam.m_displayCanvas.transform.localPosition = m_customizeCanvasPosition;
                    m_screenieCam.Cam.orthographicSize = m_customizeCameraSize;
                    m_screenieCam.m_displayCanvas.transform.localScale = m_customizeCanvasSize;
                    m_characterName.gameObject.SetActive(false);
                    m_watermark.SetActive(true);
                    m_logo.SetActive(false);
                    // A character may have no node, and then the render-mode call is skipped. The
                    // grabbers hidden here are shown again in OnScreenieComplete.
                    if (m_char.Node != null)
                    {
                        m_char.Node.SetRenderMode(false);
                    }
                    m_char.SetGrabbersVisible(false);
                    this.SetupUI();
                }
                break;
            case MenuScreen.TOTAL:
                {
                }
                break;
        }
    }

    /// <summary>
    /// Spawns the character at m_charPos with a downward velocity of 10. Custom characters skip
    /// SetupUI here; SetMode(CUSTOMIZE) styles them later.
    /// </summary>
    public void Drop(string character, HatDefines.HatId equippedHat = HatDefines.HatId.NONE)
    {
        m_charId = character;
        m_char = CharacterBase.SpawnCharacterFromPrizeString(m_charId, m_charPos.position);
        m_char.EquipHat(equippedHat);
        if (m_char.NotNullOrDespawned())
        {
            m_char.SetForceOnScreen();
            m_char.SetVelocity(new Vector2(0, -10f));
            if (!m_char.Template.IsCustom)
            {
                SetupUI();
            }
        }
    }

    /// <summary>
    /// Same as Drop, but the caller gives the position and no hat is equipped.
    /// </summary>
    public void DropForResultsScreen(string character, Vector3 pos)
    {
        m_charId = character;
        m_char = CharacterBase.SpawnCharacterFromPrizeString(m_charId, pos);
      
        if (m_char.NotNullOrDespawned())
        {
            m_char.SetForceOnScreen();
            m_char.SetVelocity(new Vector2(0, -10f));
            if (!m_char.Template.IsCustom)
            {
                SetupUI();
            }
        }
    }

    public void GrowCharacter()
    {
        if (m_char.NotNullOrDespawned())
        {
            // Tweens to an absolute scale of 1.4 over one second with quadratic ease-out, so
            // repeated calls don't compound.
            LeanTween.scale(m_char.gameObject, new Vector3(1.4f, 1.4f, 1.4f), 1f).setEaseOutQuad();
        }
    }

    /// <summary>
    /// Detaches and despawns the current character. It then spawns a custom dummy with the prize
    /// accessory one unit below the node position and attaches it to m_node, so SetMode(PACHINKO)
    /// must have created the node.
    /// </summary>
    internal void RevealAccessoryPrize(string prize)
    {
        if (m_char.NotNullOrDespawned())
        {
            m_char.ForceDetach(false);
            m_char.Despawn();
        }

        m_char = Game.SpawnCharacter("customDummy", m_nodePos.position + new Vector3(0,-1,0));
        if (m_char.NotNull())
        {
            (m_char as CharacterCustom).DummySetAccessory(prize);  
            m_char.ForceAttach(m_node);
            m_char.SetForceOnScreen();
        }
    }

    /// <summary>
    /// The backing colour is reset to white first because the custom branch tints it, and custom
    /// dummies stop there. Rare, premium and seasonal characters that are playable get their set's
    /// art: set backing, tiled detail, larger text, no gradient, a 3-unit outline and the rare
    /// label shown. Only RARE sets the label's term; the other two keep whatever term it already
    /// has. Any other character, including a rare one that isn't playable, falls through to the
    /// custom or regular styling.
    /// </summary>
    private void SetupUI()
    {
        m_backing.color = Color.white;
        if (m_char.Template.IsCustomDummy())
        {
            return;
        }
        if (m_char.Template.IsCustom)
        {
            m_characterName.text = m_char.Template.GetCustomDefinition().name;
        }
        else
        {
            m_characterName.text = m_char.Template.DisplayName.Localise();
        }
        CharacterSet set = Game.Inventory.GetCharacterSet(m_char.Template.m_characterSet);
        var textOutline = m_characterName.GetComponent<UnityEngine.UI.Outline>();
        if (m_char.Template.Occurence == CharacterTemplate.OccurenceType.RARE ||
            m_char.Template.Occurence == CharacterTemplate.OccurenceType.PREMIUM ||
            m_char.Template.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
        {
            if (m_char.Template.IsPlayable)
            {
                m_backing.sprite = set.BgTex;
                m_vignette.sprite = set.BgDetail;
                m_vignette.color = set.DetailColor;
                m_vignette.rectTransform.sizeDelta = new Vector2(318, 318);
                m_vignette.type = UnityEngine.UI.Image.Type.Tiled;
                m_characterName.resizeTextMaxSize = 50;
                m_characterName.color = set.TextColor;
                m_characterName.GetComponent<Gradient>().enabled = false;
                textOutline.effectColor = set.TextOutlineColor;
                textOutline.effectDistance = Vector2.one * 3;
                switch (m_char.Template.Occurence)
                {
                    case CharacterTemplate.OccurenceType.PREMIUM:
                    {
                        break;
                    }

                    case CharacterTemplate.OccurenceType.RARE:
                    {
                        m_rareText.SetLocalisionTerm(TermDefines.RARE);
                        break;
                    }

                    case CharacterTemplate.OccurenceType.SEASONAL:
                    {
                        break;
                    }
                }

                m_rareText.gameObject.SetActive(true);
                return;
            }
        }
        // The backing is tinted with the contrasting HSV of the character's colour. The detail
        // tint comes from that value, so a contrasting (0.5, 0.4, 0.9) gives a detail built from
        // (0.5, 0.6, 0.3).
        if (m_char.Template.IsCustom && !m_char.Template.IsCustomDummy())
        {
            m_backing.sprite = Game.UI.GetCustomBacking();
            var alt = m_char.Template.GetCustomDefinition().colour;
            var customBackingColor = alt.GetContrastingHSV();
            m_backing.color = Color.HSVToRGB(customBackingColor.x, customBackingColor.y, customBackingColor.z);
            //Modify the bg detail to adapt the hsv values modified by the character
            var customBackingDetailHSV = Color.HSVToRGB(customBackingColor.x, customBackingColor.y + 0.2f, customBackingColor.z - 0.6f);
            customBackingDetailHSV.SetAlpha(0.5f);
            m_vignette.color = customBackingDetailHSV;

        } else {
            m_backing.color = Color.white;
            m_backing.sprite = m_regularBacking;
            m_vignette.color = m_regularVignetteColor;
        }
        // These shared settings undo the sprite, size, tiling, text size, gradient and outline
        // changes the rare branch makes, for when this panel is reused.
        m_vignette.sprite = m_regularVignette;
        m_vignette.rectTransform.sizeDelta = new Vector2(438, 438);
        m_vignette.type = UnityEngine.UI.Image.Type.Simple;
        m_characterName.resizeTextMaxSize = 40;
        m_characterName.GetComponent<Gradient>().enabled = true;
        textOutline.effectColor = m_regularTextOutlineColor;
        textOutline.effectDistance = Vector2.one;
        m_rareText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unless PachinkoMode is on or despawnKongAndNode is true, the character and node stay in the
    /// scene and only this panel is deactivated.
    /// </summary>
    public void Hide(bool despawnKongAndNode = false)
    {
        m_screenieCam.Release();

        if (Game.State.PachinkoMode || despawnKongAndNode)
        {
            if (m_char.NotNullOrDespawned())
            {
                m_char.Despawn();
                m_char = null;
            }
            if (m_node.NotNullOrDespawned())
            {
                m_node.Despawn();
                m_node = null;
            }
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only one pending callback is kept, so calling TakeScreenie again before a capture completes
    /// replaces it.
    /// </summary>
    private Action<RenderTexture> OnComplete;
    public void TakeScreenie(Action<RenderTexture> inOnComplete)
    {
        OnComplete = inOnComplete;
        m_renderCam.enabled = false;
        m_screenieCam.TakeScreenie(OnScreenieComplete);
    }

    /// <summary>
    /// Turns the render camera back on before calling the caller's callback, then shows the
    /// grabbers that SetMode(CUSTOMIZE) hid.
    /// </summary>
    private void OnScreenieComplete(RenderTexture tex)
    {
        m_renderCam.enabled = true;
        if (OnComplete != null)
        {
            OnComplete(tex);
        }   
        m_char.SetGrabbersVisible(true);
    }

}
