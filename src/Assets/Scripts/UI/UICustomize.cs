/*
 * Runs the character customisation screen. It holds a sliding holder with panels for face photos,
 * recorded sounds, general colour, name and accessories, and a shareable snapshot, plus a delete
 * confirmation, tutorial hints and Android permission prompts. Show brings the holder in and
 * Dismiss sends it out, while OnCharacterAttached binds the character being edited and reopens the
 * last used panel. SetPanel is the one path every panel switch takes, and it updates
 * m_currentPanel and m_lastPanel, which Update and the hint logic read. Edits leave through the
 * OnColorUpdated, OnNameUpdated, OnAccessoryUpdated and OnClearCustom delegates, or are written
 * straight into the character's custom definition as expression photos and sounds. Face capture
 * runs as a timed chain of LeanTween delays tied to this game object, which ReturnFromPhotoMode
 * cancels in one call, and the webcam starts lazily through a warm-up coroutine and is stopped in
 * Hide.
 */
using System.Collections;
using HeavyDutyInspector;
using UnityEngine;
using UnityEngine.UI;


public class UICustomize : UIScreen
{
    private string m_originalConvertedName = string.Empty;

    /// <summary>
    /// Root of the sliding screen; Show bounces it to y -150 and Dismiss lifts it to y 500.
    /// </summary>
    [SerializeField]
    [Comment("BASE")]
    private RectTransform m_holder;
    /// <summary>
    /// Camera target while the screen is open; Dismiss points the camera back at the
    /// character-select target.
    /// </summary>
    [SerializeField]
    private Transform m_zoomCenter;

    [SerializeField]
    private InputField m_nameInput;
    [SerializeField]
    private GameObject m_logo;
    /// <summary>
    /// Tinted faded by ShowNoPanels and set to white once a character is attached.
    /// </summary>
    [SerializeField]
    private Image[] m_socialPics;

    /// <summary>
    /// Indexed by CustomisePanel values, so the order must be FACE, SOUND, GENERAL, PHOTO; SetPanel
    /// indexes m_mainButtonsGlows with the same index, so that array must be at least as long as
    /// this one.
    /// </summary>
    [SerializeField]
    private RectTransform[] m_panels;
    [SerializeField]
    private UIButton[] m_mainButtons;
    [SerializeField]
    private GameObject[] m_mainButtonsGlows;
    /// <summary>
    /// Shown while the holder animates in or out; HideTitle turns it off when the intro bounce
    /// finishes.
    /// </summary>
    [SerializeField]
    private GameObject m_fakeNode;
    [SerializeField]
    private GameObject m_slingHint;
    /// <summary>
    /// Blocks input during the intro bounce and while a snapshot is being taken and shared.
    /// </summary>
    [SerializeField]
    private GameObject m_blocker;

    /// <summary>
    /// Two-tap delete: ShowDeletePrompt swaps the icon for the confirm object and text together.
    /// </summary>
    [Space(10)][SerializeField]
    [Comment("DELETE BUTTON")]
    private GameObject m_deleteConfirm;
    [SerializeField]
    private GameObject m_deleteIcon;
    [SerializeField]
    private GameObject m_deleteText;


    [Space(10)][SerializeField]
    [Comment("MAIN PANEL")]
    private UIColorPicker m_colorPicker;
    /// <summary>
    /// Holds the HSV value component; UpdateColor reads it directly and SetColorPickerPositions
    /// writes it.
    /// </summary>
    [SerializeField]
    private Slider m_valueSlider;
    [SerializeField]
    private Image m_valueGradient;
    [SerializeField]
    private Image m_valueHandle;
    [SerializeField]
    private Image m_hueHandle;

    /// <summary>
    /// Faded in over 0.3 seconds when the camera stream is shown, then faded out and deactivated by
    /// ShowPhotoBlocker(false).
    /// </summary>
    [SerializeField]
    [Space(10)]
    [Comment("FACE PANEL")]
    private CanvasGroup m_photoBlocker;
    /// <summary>
    /// Guide faces indexed by FaceType value; index 4 is the face shown between prompt blinks and
    /// at the start of capture, so the array needs at least five entries.
    /// </summary>
    [SerializeField]
    private Texture[] m_emoFaces;
    [SerializeField]
    private Text m_faceInfo;
    [SerializeField]
    private Text m_switchCameraInfo;
    [SerializeField]
    private UIButton m_takePictureButton;
    [SerializeField]
    private GameObject m_switchCameraPanel;
    /// <summary>
    /// Parallel with m_faceButtons and indexed by FaceType value; SetupFaceExpressionButtons
    /// enables a button only when that expression already has a photo.
    /// </summary>
    [SerializeField]
    private GameObject[] m_faceButtonsGlows;
    [SerializeField]
    private UIButton[] m_faceButtons;
    [SerializeField]
    private CanvasGroup m_faceFlash;
    [SerializeField]
    private GameObject m_getReadyText;
    private const float PHOTO_TAKE_DELAY = 3f;
    private const float PHOTO_TAKE_INITIAL_DELAY = 3f;
    /// <summary>
    /// Shutter sound and flash fire 2.8 seconds into each capture round, between the first and
    /// second of the three grabs at 2.76, 2.88 and 3.0 seconds.
    /// </summary>
    private const float PHOTO_FLASH_TIME = 2.8f;
    /// <summary>
    /// Spacing of those three grabs; PrepareToTakePic writes the delays out as literals.
    /// </summary>
    private const float PHOTO_MULTIPIC_INTERVAL = 0.12f;
    /// <summary>
    /// How long a tapped expression is previewed before Update returns the face to normal.
    /// </summary>
    private const float EXPRESSION_PREVIEW_TIME = 1.4f;

    [Space(10)][SerializeField]
    [Comment("SOUND PANEL")]
    private UIButton[] m_soundButtons;
    [SerializeField]
    private Image[] m_soundButtonsGlows;
    [SerializeField]
    private Color m_soundButtonPlaying;
    [SerializeField]
    private Color m_soundButtonPlayingGlow;
    [SerializeField]
    private Color m_soundButtonStopped;
    [SerializeField]
    private Color m_soundButtonStoppedGlow;


    [SerializeField]
    private Text m_soundInfo;
    [SerializeField]
    private UIButton m_recordButton;
    [SerializeField]
    private GameObject m_recordButtonGlow;
    [SerializeField]
    private Color m_recordingEnabled;
    [SerializeField]
    private Color m_recordingDisabled;
    /// <summary>
    /// Filled from 0 to 1 over the two-second recording by UpdateRecordingBar.
    /// </summary>
    [SerializeField]
    private Image m_recordingBar;
    /// <summary>
    /// Covers the sound panel from BeginPreRecording until FinalizeRecording.
    /// </summary>
    [SerializeField]
    private GameObject m_soundBlocker;
    /// <summary>
    /// Shows unlocked over total accessories, less any starting accessories still waiting to be
    /// tallied.
    /// </summary>
    [SerializeField]
    private Text m_accessoryCount;



    [Comment("PHOTO PANEL")]
    [SerializeField]
    [Space(10)]
    private RawImage m_photoImage;
    /// <summary>
    /// Faded from opaque to clear over one second so the snapshot appears to develop.
    /// </summary>
    [SerializeField]
    private RectTransform m_developFade;
    /// <summary>
    /// Given a random tilt between -10 and 10 degrees for each snapshot.
    /// </summary>
    [SerializeField]
    private RectTransform m_photoOffset;
    /// <summary>
    /// Shown when no panel is open and blinked by BlinkInstructions.
    /// </summary>
    [SerializeField]
    private GameObject m_instructions;


    [Space(10)][SerializeField]
    [Comment("HINTS")]
    private CustomizeHint[] m_hints;
    /// <summary>
    /// Two-step accessory introduction: OK on the first shows the second, and OK on the second
    /// tallies the new accessories.
    /// </summary>
    [SerializeField]
    private GameObject m_accessoryHint1;
    [SerializeField]
    private GameObject m_accessoryHint2;

    /// <summary>
    /// Recreated on every Show, so its counts cover one visit to the screen.
    /// </summary>
    private CustomiseSessionStats m_stats;


    [System.NonSerialized]
    private bool m_warmingUpCamera;




    /// <summary>
    /// The internal hints are shown inside their own open panel, and the external ones are
    /// suggested by ShowNextPanelTutorial to lead to a panel whose tutorial is not yet registered.
    /// </summary>
    private enum CustomizeHints
    {
        FACE_INTERNAL, FACE_EXTERNAL,
        SOUND_INTERNAL, SOUND_EXTERNAL,
        GENERAL_INTERNAL, GENERAL_EXTERNAL,
        NAME, PHOTO_INTERNAL, PHOTO_EXTERNAL, FINAL, ACCESSORIES, TOTAL
    }

    /// <summary>
    /// Serializable so hint objects and their types can be paired in the inspector; read-only at
    /// runtime.
    /// </summary>
    [System.Serializable]
    private class CustomizeHint
    {
        [SerializeField]
        private GameObject m_hint;
        [SerializeField]
        private CustomizeHints m_hintType;


        public GameObject Hint
        {
            get { return m_hint; }
        }

        public CustomizeHints HintType
        {
            get { return m_hintType; }
        }
    }



    /// <summary>
    /// Values double as indices into m_panels and m_mainButtonsGlows; NONE is -1, so it falls
    /// outside both and SetPanel treats it as closing every panel.
    /// </summary>
    public enum CustomisePanel
    {
        NONE = -1,
        FACE = 0,
        SOUND = 1,
        GENERAL = 2,
        PHOTO = 3,

        TOTAL = 4
    }

    /// <summary>
    /// Anchored position a panel starts from and slides back to, 413 units right of m_panelIn at
    /// the same height.
    /// </summary>
    private Vector3 m_panelOut = new Vector3(600.0f, (float)93, 0.0f);

    private Vector3 m_panelIn = new Vector3(187.0f, (float)93, 0.0f);

    /// <summary>
    /// Seconds left to confirm a delete; set to 4 when the prompt opens and counted down in Update.
    /// </summary>
    private float m_deleteTimer;
    /// <summary>
    /// Screenshot buffer, created once at the screenie render texture's size and then reused.
    /// </summary>
    private Texture2D m_image;
    /// <summary>
    /// Live webcam feed; null until StartCaptureStream and again after Hide or a camera switch,
    /// which is how a running WarmUpCamera notices it has been replaced.
    /// </summary>
    private WebCamTexture m_cameraTexture;

    /// <summary>
    /// 128 by 128 scratch buffer for downscaled grabs, allocated for each capture sequence and
    /// dropped in ReturnFromPhotoMode.
    /// </summary>
    private Color[] m_photoOutputPixels;

    private Vector3 rotationVector = new Vector3(0f, 0f, 0f);
    private Rect defaultRect = new Rect(0f, 0f, 1f, 1f);
    private Rect fixedRect = new Rect(0f, 1f, 1f, -1f);

    private Vector3 defaultScale = new Vector3(1f, 1f, 1f);
    private Vector3 fixedScale = new Vector3(-1f, 1f, 1f);

    [System.NonSerialized]
    private int m_currentCamera = -1;

    /// <summary>
    /// Crop factor applied to the feed height; set by ShowCameraStream and read by TakePic and the
    /// live face parameters.
    /// </summary>
    private float m_appliedFaceZoom = 1f;
    /// <summary>
    /// Height over width of the feed, negated for front cameras so the live preview is mirrored.
    /// </summary>
    private float m_liveTexAspect = 1f;
    /// <summary>
    /// The face crop is the feed height divided by this, for example 480 / 1.875 = 256 pixels
    /// square.
    /// </summary>
    private const float WEB_CAM_ZOOM_TARGET = 1.875f;
    /// <summary>
    /// Requested capture size only; the device may deliver another, which is why ShowCameraStream
    /// recomputes the zoom from the actual height.
    /// </summary>
    private const int WEB_CAM_RES_TARGET = 512;
    /// <summary>
    /// Side length in pixels of every stored expression photo.
    /// </summary>
    private const int FACE_TEXTURE_RES = 128;

    /// <summary>
    /// Reused for the share message so it is not reallocated on each share.
    /// </summary>
    private System.Text.StringBuilder m_textBuild = new System.Text.StringBuilder(128);

    private Color m_referenceColor;
    private Color m_lightColor;
    private Color m_midColor;
    private Color m_darkColor;
    private AudioSource m_audioSource;
    /// <summary>
    /// Expression being previewed or captured; TakePic advances it by one after each three-grab
    /// round.
    /// </summary>
    private CustomCharacterManager.FaceType m_currentExpression;
    /// <summary>
    /// Sound slot selected in the sound panel; new recordings are stored into it.
    /// </summary>
    private CustomCharacterManager.SoundType m_currentSound;

    /// <summary>
    /// m_currentPanel is the open panel; m_lastPanel keeps the last one that was not NONE so
    /// OnCharacterAttached can reopen it.
    /// </summary>
    private CustomisePanel m_currentPanel = CustomisePanel.NONE;
    private CustomisePanel m_lastPanel = CustomisePanel.NONE;
    /// <summary>
    /// Reset to 0 on each panel change and counted down in Update; with no panel open, reaching
    /// -2.5 blinks the instructions.
    /// </summary>
    private float m_panelTimer;
    /// <summary>
    /// True from OnTakeFacePic until ReturnFromPhotoMode, and blocks starting a second sequence.
    /// </summary>
    private bool m_inPhotoSequence;

    /// <summary>
    /// Receives the colour as HSV, with x hue, y saturation and z value, each from 0 to 1.
    /// </summary>
    public System.Action<UnityEngine.Vector3> OnColorUpdated = delegate {};

    public System.Action<string> OnNameUpdated = delegate {};

    /// <summary>
    /// Carries the slot and the next flag passed by the accessory buttons.
    /// </summary>
    public System.Action<CustomCharacterManager.CustomAccessorySlot, bool> OnAccessoryUpdated = delegate {};

    public System.Action<CharacterCustom> OnClearCustom = delegate {};




    private bool m_recordingSound;
    private int m_currentTutorial;
    /// <summary>
    /// Accessories granted but not yet counted up on screen; UpdateAccessoryCount subtracts them,
    /// and TallyAccessories counts them in and clears them.
    /// </summary>
    private int m_startingAccessoriesToGive;

    private CharacterCustom m_currentCharacter;

    private CustomizeHints m_hintToShow;
    /// <summary>
    /// Runs from 0 to 3 within one expression; reset by PrepareToTakePic and passed as the frame
    /// slot to WriteExpressionPhoto.
    /// </summary>
    private int m_photoGrabIndex;
    /// <summary>
    /// Kept so ReturnFromPhotoMode can stop a blink that is still running.
    /// </summary>
    private System.Collections.IEnumerator m_pictureTakingCoroutine;
    private float m_previewExpressionTimer;
    /// <summary>
    /// True from SetColorPickerPositions until the next Update, so OnValueSlider ignores the change
    /// event raised when the slider value is assigned there.
    /// </summary>
    private bool m_settingColorPositions = true;

    /// <summary>
    /// Picks the first front-facing camera and falls back to device 0. It runs only while the index
    /// is negative, so later Show calls keep a camera the user switched to. With no devices the
    /// index still ends at 0, and ShowFacePanel checks the device count separately.
    /// </summary>
    internal void Init()
    {
        if (m_currentCamera < 0)
        {
            m_currentCamera = 0;
            for (int i = 0; i < WebCamTexture.devices.Length; i++)
            {
                if (WebCamTexture.devices[i].isFrontFacing)
                {
                    m_currentCamera = i;
                    break;
                }
            }
        }
    }

    public RectTransform Holder
    {
        get { return m_holder; }
    }

    public UIColorPicker ColorPicker
    {
        get { return m_colorPicker; }
    }

    public void RegisterOnColourChanged(System.Action<Vector3> callback)
    {
        OnColorUpdated += callback;
    }

    public void UnRegisterOnColourChanged(System.Action<Vector3> callback)
    {
        OnColorUpdated -= callback;
    }

    /// <summary>
    /// Stops and drops the webcam so the next face capture starts a fresh warm-up; a warm-up still
    /// running exits once it sees the texture replaced, and clearing the flag lets the next one
    /// begin.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        Game.Level.GetStartNode().gameObject.SetActive(true);
        Game.Offers.ClearCurrentOffer();
        if (m_cameraTexture != null)
        {
            m_cameraTexture.Stop();
            m_cameraTexture = null;
        }
        m_warmingUpCamera = false;
    }

    /// <summary>
    /// Recording and playback share this component's AudioSource.
    /// </summary>
    void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Reshapes the typed name for right-to-left display before announcing it. The fa converter is
    /// used when the language code is fa or the language is Persian, and the generic RTL fix for
    /// any other right-to-left language. Left-to-right names pass through unchanged.
    /// </summary>
    public void OnNameEdit()
    {
        //// Convert the Persian text
        if (I2.Loc.LocalizationManager.CurrentLanguageCode == "fa" || I2.Loc.LocalizationManager.CurrentLanguage == "Persian")
        {
            m_nameInput.text = System.Collections.Fa.faConvert(m_nameInput.text);
        }
        else if (I2.Loc.LocalizationManager.IsRight2Left)
        {
            m_nameInput.text = I2.Loc.LocalizationManager.ApplyRTLfix(m_nameInput.text);
        }

        OnNameUpdated(m_nameInput.text);
    }

    public override void Show()
    {
        // Init must pick a camera before any face panel work, and the stats are recreated for this
        // visit.
        Init();

        m_stats = new CustomiseSessionStats();

        // Only a fresh activation starts from off-screen; reshowing an active screen bounces from
        // wherever the holder currently is.
        if (!gameObject.activeSelf)
        {
            m_holder.anchoredPosition = new Vector2(0, 500);
        }
        base.Show();
        LeanTween.delayedCall(0.07f, Game.UI.PlayBounceSound);
		// Cancelling first stops a running Dismiss tween, whose completion would otherwise call
		// Hide after this bounce.
		LeanTween.cancel(m_holder.gameObject);
		// Eases to y -150 over 0.5 seconds; HideTitle then lowers the customise node and lifts the
		// input blocker.
		LeanTween.moveY(m_holder, -150, 0.50f).setEase(LeanTweenType.easeOutBounce).setOnComplete(HideTitle);
        Game.Camera.SetTarget(m_zoomCenter, false);

        // Raised to y 10 while the fake node stands in during the intro; HideTitle lowers it to
        // 0.2.
        Game.Level.GetCustomizeNode().transform.SetAbsolutePosY(10);
        

        // Panels are deactivated outright before ShowNoPanels so none of them slides out during
        // the intro.
        for (int i = 0; i < m_panels.Length; i++)
        {
            m_panels[i].gameObject.SetActive(false);
        }
        ShowNoPanels();
        // Main buttons stay disabled until a character is attached.
        EnableMainButtons(false);

        m_fakeNode.SetActive(true);
        m_blocker.SetActive(true);

        ShowDeletePrompt(false);

        UpdateAccessoryCount();

        m_accessoryHint1.SetActive(false);
        m_accessoryHint2.SetActive(false);

        m_inPhotoSequence = false;
    }

    internal void OnCharacterAttached(CharacterCustom character)
    {
        // Buttons are enabled only when the field was empty before this call; later swaps keep
        // whatever state SetPanel left.
        if (m_currentCharacter.IsNull())
        {
            EnableMainButtons(true);
        }
        m_currentExpression = CustomCharacterManager.FaceType.IDLE0;

        // A real character's stored HSV colour drives the picker. With no character the picker
        // resets to hue 0.5, saturation 0 and value 0.5, a mid grey, and the name is cleared.
        if (character.NotNull())
        {
            SetColorPickerPositions(character.GetCustomDefinition().colour);
            m_nameInput.gameObject.SetActive(true);
            m_logo.SetActive(false);

            for(int i = 0; i < m_socialPics.Length; i++)
            {
                m_socialPics[i].color = Color.white;
            }
			m_nameInput.text = character.GetCustomDefinition().name;
        }
        else
        {
            SetColorPickerPositions(new Vector3(0.5f, 0f, 0.5f));
            m_nameInput.text = string.Empty;
        }
        m_currentCharacter = character;

        // Change to photos panel if not finished
        if (character.NotNull() && character.Template.GetCustomDefinition().HasAllExpressionPhotos() == false)
        {
            m_lastPanel = CustomisePanel.FACE;
        }

        // Reopens the last used panel. PHOTO reopens the general panel rather than taking another
        // snapshot, and only FACE puts the face into expression-editing mode.
        switch (m_lastPanel)
        {
            case CustomisePanel.NONE:
                OnMainMode();
                if (m_currentCharacter.NotNull()) m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
                break;
            case CustomisePanel.GENERAL:
                OnMainMode();
                if (m_currentCharacter.NotNull()) m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
                break;
            case CustomisePanel.FACE:
                OnFaceMode();
                if (m_currentCharacter.NotNull()) m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.EDITING_SET_EXPRESSION);
                break;
            case CustomisePanel.SOUND:
                OnSoundMode();
                if (m_currentCharacter.NotNull()) m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
                break;
            case CustomisePanel.PHOTO:
                OnMainMode();
                if (m_currentCharacter.NotNull()) m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
                break;
            default:
                Debug.LogError("Error Unknown Panel " + m_currentPanel);
                if (m_currentCharacter.NotNull()) m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
                break;
        }
        // Closing the delete prompt zeroes its timer, so a pending confirm cannot apply to the
        // newly attached character.
        ShowDeletePrompt(false);
    }

    /// <summary>
    /// The name field follows the buttons but is only set inside the loop, so with an empty
    /// m_mainButtons it keeps its state. Enabling leaves the glows alone, because SetPanel lights
    /// the right one.
    /// </summary>
    private void EnableMainButtons(bool on)
    {
        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            if (on)
            {
                m_nameInput.interactable = true;
                m_mainButtons[i].EnableButton();
            }
            else
            {
                m_nameInput.interactable = false;
                m_mainButtons[i].DisableButton();
            }
        }

        if (!on)
        {
            for(int i = 0; i < m_mainButtonsGlows.Length; i++)
            {
                m_mainButtonsGlows[i].SetActive(false);
            }
        }
    }


    /// <summary>
    /// Completion callback of the Show bounce.
    /// </summary>
    void HideTitle()
    {
        m_fakeNode.SetActive(false);

        Game.Level.GetCustomizeNode().transform.SetAbsolutePosY(0.2f);

        Game.UI.Title.gameObject.SetActive(false);
        m_blocker.SetActive(false);
    }



    void OnDisable()
    {
        // Runs whenever this object is disabled, to release assets the customiser no longer uses.
        Game.CustomCharacters.ReleaseUnusedAssets();
    }

    /// <summary>
    /// Each accessory button forwards its slot and direction to listeners and counts one change in
    /// the session stats.
    /// </summary>
    public void OnChangeTopAccessory(bool next)
    {
        OnAccessoryUpdated(CustomCharacterManager.CustomAccessorySlot.ACCESSORY_TOP, next);
        m_stats.accessoryChanges++;
    }

    public void OnChangeMiddleAccessory(bool next)
    {
        OnAccessoryUpdated(CustomCharacterManager.CustomAccessorySlot.ACCESSORY_MIDDLE, next);
        m_stats.accessoryChanges++;
    }

    public void OnChangeBottomAccessory(bool next)
    {
        OnAccessoryUpdated(CustomCharacterManager.CustomAccessorySlot.ACCESSORY_BOTTOM, next);
        m_stats.accessoryChanges++;
    }


    public void OnMainMode()
    {
        ShowMainPanel();
    }

    public void OnFaceMode()
    {
        // Opening the face panel also fades away any leftover camera blocker.
        ShowFacePanel();
        ShowPhotoBlocker(false);
    }

    public void OnSoundMode()
    {
        ShowSoundPanel();
    }

    public void OnPhotoMode()
    {
        ShowPhotoPanel();
    }

    /// <summary>
    /// Reselecting the open panel skips the animation but still closes the delete prompt. Otherwise
    /// every other active panel slides out over 0.14 seconds, and HidePanels deactivates it
    /// afterwards. The new panel starts at m_panelOut and slides in after 0.24 seconds if something
    /// slid out, or at once if nothing did. For example, going from GENERAL to FACE slides GENERAL
    /// out by 0.14 seconds and FACE arrives at 0.38 seconds.
    /// </summary>
    void SetPanel(CustomisePanel panelNumber)
    {
        if (m_currentPanel != panelNumber)
        {
            m_panelTimer = 0f;
            m_currentPanel = panelNumber;

            // NONE is never stored as the last panel, so attaching a character can reopen a real
            // panel.
            if (panelNumber != CustomisePanel.NONE)
            {
                m_lastPanel = panelNumber;
            }
            float openCloseTime = 0.14f;
            float openDelay = 0f;
            bool showOpen = false;

            for (int i = 0; i < m_panels.Length; i++)
            {
                if (m_panels[i].gameObject.activeSelf && i != (int)panelNumber)
                {
                    showOpen = true;
                    LeanTween.cancel(m_panels[i].gameObject);
                    if (i != (int)panelNumber)
                    {
                        LeanTween.move(m_panels[i], m_panelOut, openCloseTime)
                            .setOnComplete(HidePanels)
                            .setEase(LeanTweenType.easeInQuart);
                        Sound.Play(SoundDefines.UI_PANEL_OUT);
                    }
                    else
                    {
                        return;
                    }
                }
                // The glow index follows the panel index; NONE (-1) matches no glow, so they all
                // go dark.
                m_mainButtonsGlows[i].SetActive(i == (int)panelNumber);
            }

            if (showOpen)
            {
                openDelay = openCloseTime + .1f;
            }


            // NONE is out of range, so closing every panel also disables the main buttons.
            if(m_panels.InRange((int)panelNumber))
            {
                m_panels[(int)panelNumber].anchoredPosition = m_panelOut;
                m_panels[(int)panelNumber].gameObject.SetActive(true);
                LeanTween.move(m_panels[(int)panelNumber], m_panelIn, openCloseTime)
                    .setDelay(openDelay)
                    .setEase(LeanTweenType.easeOutQuart)
                    .setOnComplete(OnPanelSwitchComplete);
                // The sling hint disappears once the panel has fully arrived, and the in sound
                // plays as it starts moving.
                LeanTween.delayedCall(openCloseTime + openDelay, HideSlingHint);
                LeanTween.delayedCall(openDelay, PlayPanelInSound);
                EnableMainButtons(true);
            }
            else
            {
                EnableMainButtons(false);
            }

            // The hints depend on m_currentPanel, so they are chosen only after it has been
            // updated above.
            ShowTutorials();
        }

        ShowDeletePrompt(false);
    }

    /// <summary>
    /// Cancels any hint still waiting on its 0.5 second delay before picking a new one. Inside a
    /// panel, its own hint shows until that panel's tutorial is registered, and after that
    /// ShowNextPanelTutorial points elsewhere. The sound hint registers itself on first display,
    /// while the face hint stays until a full photo set is finished or no camera is found.
    /// </summary>
    public void ShowTutorials()
    {
        for(int i = 0; i < m_hints.Length; i++)
        {
            LeanTween.cancel(m_hints[i].Hint);
        }

        switch (m_currentPanel)
        {
            case CustomisePanel.NONE:
                break;
            case CustomisePanel.FACE:

                if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_FACE_TUTORIAL))
                {
                    ShowNextPanelTutorial();
                }
                else
                {
                    ShowHint(CustomizeHints.FACE_INTERNAL);
                }

                break;
            case CustomisePanel.SOUND:

                if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_SOUND_TUTORIAL))
                {
                    ShowNextPanelTutorial();
                }
                else
                {
                    ShowHint(CustomizeHints.SOUND_INTERNAL);
                    Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_SOUND_TUTORIAL);
                }

                break;
            case CustomisePanel.GENERAL:

                // With fewer than 6 unlocked, the starting accessories are unlocked and the
                // two-step accessory hint begins; once 6 or more are unlocked this branch no
                // longer runs.
                if (Game.CustomCharacters.GetNumUnlockedAccessories() < 6)
                {
                    ShowHint(CustomizeHints.ACCESSORIES);
                    m_accessoryHint1.SetActive(true);
                    m_accessoryHint2.SetActive(false);
                    Game.CustomCharacters.UnlockStartingAccessories();
                }
                else if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_GENERAL_TUTORIAL))
                {
                    ShowNextPanelTutorial();
                }
                else
                {
                    ShowHint(CustomizeHints.GENERAL_INTERNAL);
                }

                break;
            case CustomisePanel.PHOTO:
                // Opening the snapshot panel counts as finishing the photo tutorial.
                Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_PHOTO_TUTORIAL);
                ShowNextPanelTutorial();
                break;
            case CustomisePanel.TOTAL:
                break;
        }


        
    }

    /// <summary>
    /// Suggests the first unfinished step in the fixed order face, general, name, final, photo,
    /// sound, and hides every hint when none is left. The final hint registers itself as soon as it
    /// is shown, so it appears once. The sound suggestion also needs more than starting + 1
    /// accessories unlocked; for example, with 6 starting accessories it waits for an eighth.
    /// </summary>
    void ShowNextPanelTutorial()
    {
        if(Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_FACE_TUTORIAL) == false)
        {
            ShowHint(CustomizeHints.FACE_EXTERNAL);
        }
        else if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_GENERAL_TUTORIAL) == false)
        {
            ShowHint(CustomizeHints.GENERAL_EXTERNAL);
        }
        else if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_NAME_TUTORIAL) == false)
        {
            ShowHint(CustomizeHints.NAME);
        }
        else if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_FINAL_TUTORIAL) == false)
        {
            ShowHint(CustomizeHints.FINAL);
            Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_FINAL_TUTORIAL);
        }
        else if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_PHOTO_TUTORIAL) == false)
        {
            ShowHint(CustomizeHints.PHOTO_EXTERNAL);
        }
        else if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_SOUND_TUTORIAL) == false
            && Game.CustomCharacters.GetNumUnlockedAccessories() > Game.CustomCharacters.GetNumStartingAccessories() + 1)
        {
            ShowHint(CustomizeHints.SOUND_EXTERNAL);
        }
        else
        {
            HideTutorials();
        }
    }

    /// <summary>
    /// Hides every other hint at once but shows the match only after 0.5 seconds. The delay is tied
    /// to the hint object so ShowTutorials can cancel it. A hint that is already visible is left
    /// alone, so its pop sound does not replay. The final hint gets the character's name inserted.
    /// </summary>
    private void ShowHint(CustomizeHints hintType)
    {
        for(int i = 0; i < m_hints.Length; i++)
        {
            if(m_hints[i].HintType == hintType)
            {
                if (m_hints[i].Hint.activeSelf == false)
                {
                    LeanTween.delayedCall(m_hints[i].Hint, .5f, this.ShowHintDelayed).setOnCompleteParam(i);
                    if(hintType == CustomizeHints.FINAL)
                    {
                        m_hints[i].Hint.GetComponentInChildrenSafe<Text>().text =
                            StringTable.LocaliseWithInsertions("GAME/CUSTOMIZE_FINAL_HINT", m_currentCharacter.Template.GetCustomDefinition().name);
                    }
                }
            }
            else
            {
                m_hints[i].Hint.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The hint's array index arrives boxed through LeanTween's completion parameter.
    /// </summary>
    void ShowHintDelayed(System.Object obj)
    {
        m_hints[(int)obj].Hint.SetActive(true);
        Sound.Play("uiButtonPop");
    }

    private void HideTutorials()
    {
        for (int i = 0; i < m_hints.Length; i++)
        {
            m_hints[i].Hint.SetActive(false);
        }
    }

    public void OnAccessoryHint1OK()
    {
        m_accessoryHint1.SetActive(false);
        m_accessoryHint2.SetActive(true);
        Sound.Play("uiButtonPop");
    }

    public void OnAccessoryHint2OK()
    {
        m_accessoryHint2.SetActive(false);
        StartCoroutine(TallyAccessories());
    }

    /// <summary>
    /// Counts the newly granted accessories up on screen, one every 0.2 seconds. For example, 9
    /// unlocked with 3 to give starts from 6 and shows 7, 8 and 9 over the total. It then clears
    /// the pending count so UpdateAccessoryCount shows the true figure, and refreshes the hints.
    /// </summary>
    IEnumerator TallyAccessories()
    {
        int accessoryTally = Game.CustomCharacters.GetNumUnlockedAccessories() - m_startingAccessoriesToGive;
        for (int i = 0; i < m_startingAccessoriesToGive; i++)
        {
            accessoryTally++;
            m_accessoryCount.text = string.Format("{0}/{1}", accessoryTally, Game.CustomCharacters.GetTotalAccessories());
            Sound.Play(SoundDefines.STAR_TALLY, 0.5f);
            yield return new WaitForSeconds(0.2f);
        }
        m_startingAccessoriesToGive = 0;
        Game.UI.CharacterSelect.UpdateAccessoryCount();
        ShowTutorials();
    }

    private void PlayPanelInSound()
    {
        Sound.Play(SoundDefines.UI_PANEL_IN);
    }

    /// <summary>
    /// The single-character render stays up for the snapshot panel and is hidden once any other
    /// panel has slid in.
    /// </summary>
    private void OnPanelSwitchComplete()
    {
        if (m_currentPanel != CustomisePanel.PHOTO)
        {
			Game.UI.SingleKongRender.Hide(false);
        }
    }

    private void HideSlingHint()
    {
        m_slingHint.SetActive(false);
    }

    /// <summary>
    /// Completion callback of every slide-out; it hides all panels except the current one,
    /// whichever slide-out finished.
    /// </summary>
    void HidePanels()
    {
        for (int i = 0; i < m_panels.Length; i++)
        {
            if (i != (int)m_currentPanel)
            {
                m_panels[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Restores the music that the sound panel muted.
    /// </summary>
    public void ShowMainPanel()
    {
        SetPanel(CustomisePanel.GENERAL);
        Game.MusicManager.RecordingUnmute();
    }

    /// <summary>
    /// With no camera, or no camera chosen, capture is disabled and the face tutorial is marked
    /// done so the hints move on. With one camera the switch control is hidden; with several it is
    /// shown and labelled front or back for the current device.
    /// </summary>
    void ShowFacePanel()
    {
        int webCamCount = WebCamTexture.devices.Length;

        if (webCamCount == 0 || m_currentCamera < 0)
        {
            m_switchCameraPanel.SetActive(false);
            m_faceInfo.SetLocalisionTerm("GAME/CUSTOMIZE_NO_CAMERA");
            m_takePictureButton.DisableButton();
            Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_FACE_TUTORIAL);
        }
        else if (webCamCount == 1)
        {
            m_switchCameraPanel.SetActive(false);
            m_faceInfo.SetLocalisionTerm("GAME/CUSTOMIZE_FACE_HINT");
            m_takePictureButton.EnableButton();
        }
        else
        {
            m_switchCameraPanel.SetActive(true);
            m_switchCameraInfo.SetLocalisionTerm(WebCamTexture.devices[m_currentCamera].isFrontFacing ? "GAME/CUSTOMIZE_FRONT_CAMERA" : "GAME/CUSTOMIZE_BACK_CAMERA");
            m_takePictureButton.EnableButton();
            m_faceInfo.SetLocalisionTerm("GAME/CUSTOMIZE_FACE_HINT");
        }


        // SetPanel runs after the registration above, so the hint it picks already sees it.
        SetPanel(CustomisePanel.FACE);
        SetupFaceExpressionButtons();

        Game.MusicManager.RecordingUnmute();
    }

    /// <summary>
    /// Enables each expression button only when the definition holds that expression's photo;
    /// buttons and glows are indexed by FaceType value. It runs on panel opening, after capture and
    /// after delete, so the buttons follow the stored photos.
    /// </summary>
    void SetupFaceExpressionButtons()
    {
        CustomCharacterManager.CharacterDefinition def = m_currentCharacter.GetCustomDefinition();
        for (int i = 0; i < m_faceButtons.Length; i++)
        {
            if (def != null && def.HasExpressionPhoto((CustomCharacterManager.FaceType)i))
            {
                m_faceButtons[i].EnableButton();
            }
            else
            {
                m_faceButtons[i].DisableButton();
            }
            m_faceButtonsGlows[i].SetActive(false);
        }
    }

    /// <summary>
    /// Without a microphone, recording is disabled and the sound tutorial is marked done. With one,
    /// music is muted through RecordingMute, which the main and face panels undo.
    /// </summary>
    void ShowSoundPanel()
    {
        if(Microphone.devices.Length == 0)
        {
            m_soundInfo.SetLocalisionTerm("GAME/CUSTOMIZE_NO_MIC");
            m_recordButton.DisableButton();
            Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_SOUND_TUTORIAL);
        }
        else
        {
            m_soundInfo.SetLocalisionTerm("GAME/CUSTOMIZE_SOUND_HINT");
            m_recordButton.EnableButton();
            Game.MusicManager.RecordingMute();
        }
        SetPanel(CustomisePanel.SOUND);
        SetSoundButtonColors();

        // Starts the recording bar empty.
        m_recordingBar.fillAmount = 0f;
        if (m_currentCharacter.NotNull())
        {
            m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
        }
    }

    /// <summary>
    /// Takes a snapshot rather than showing a fixed panel. It shows the character render and
    /// flashes, tilts the photo frame by a random angle, and fades the develop overlay. It then
    /// requests a screenshot delivered to OnScreenieTaken. The blocker stays up until OnSharePhoto
    /// runs one second later.
    /// </summary>
    void ShowPhotoPanel()
    {
        SetPanel(CustomisePanel.PHOTO);
        
        if (m_currentCharacter.NotNull())
        {
            m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
        }

        Game.UI.SingleKongRender.SetMode(SingleKongRender.MenuScreen.CUSTOMIZE);
        Game.UI.SingleKongRender.Show();
        Game.UI.DoPhotoFlash();
        Game.UI.SingleKongRender.OnTakePhoto();

        PlayCameraSound();

        LeanTween.cancel(m_developFade.gameObject);

        m_photoOffset.SetAbsoluteRotZ(UnityEngine.Random.Range(-10.0f, 10.0f));

        // With recursive off, only the overlay's own graphic fades, not its children.
        LeanTween.alpha(m_developFade, 0.0f, 1f).setFrom(1.0f).setEase(LeanTweenType.easeOutQuad).setRecursive(false);
        

        Game.UI.SingleKongRender.TakeScreenie(OnScreenieTaken);
        m_blocker.SetActive(true);

        LeanTween.delayedCall(1f, OnSharePhoto);
    }

    public void ShowNoPanels()
    {
        // The instructions blink only when a panel was open before this call.
        if(m_currentPanel != CustomisePanel.NONE)
        {
            StartCoroutine(BlinkInstructions());
        }
        SetPanel(CustomisePanel.NONE);
        m_slingHint.SetActive(true);
        m_logo.SetActive(true);
        for (int i = 0; i < m_socialPics.Length; i++)
        {
            m_socialPics[i].color = ColorDefines.SOCIAL_FADED;
        }
        m_nameInput.gameObject.SetActive(false);
        HideTutorials();
        m_instructions.SetActive(true);
    }

    /// <summary>
    /// Four steps 0.1 seconds apart set the instructions off, on with a tally sound, off, then on,
    /// so they end visible. If a panel opens meanwhile, the remaining steps only wait and leave the
    /// instructions as they are.
    /// </summary>
    IEnumerator BlinkInstructions()
    {
        for(int i = 0; i < 4; i++)
        {
            if(m_currentPanel == CustomisePanel.NONE)
            {
                if (i % 2 == 1)
                {
                    m_instructions.SetActive(true);
                    Sound.Play(SoundDefines.COIN_TALLY, 0.5f);
                }
                else
                {
                    m_instructions.SetActive(false);
                }
            }
            else
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    void Update()
    {
        switch (m_currentPanel)
        {
            case CustomisePanel.NONE:
                if (m_panelTimer <= -2.5f)
                {
                    StartCoroutine(BlinkInstructions());
                    m_panelTimer = 0f;
                }
                break;
            case CustomisePanel.FACE:
                // During capture the live feed and its aspect, zoom and rotation are pushed every
                // frame, except while the camera is still warming up.
                if (m_inPhotoSequence)
                {
                    if (m_cameraTexture != null && m_currentCharacter.NotNull() && !m_warmingUpCamera)
                    {
                        m_currentCharacter.UISetLiveCameraTex(m_cameraTexture);
                        m_currentCharacter.GetCustomDefinition().SetLiveFaceParams(m_liveTexAspect, m_appliedFaceZoom, GetAppliedRotation(m_cameraTexture.videoRotationAngle, WebCamTexture.devices[m_currentCamera].isFrontFacing, true));
                    }
                }
                else if(m_previewExpressionTimer > 0)
                {
                    m_previewExpressionTimer -= Time.deltaTime;
                    if(m_previewExpressionTimer <= 0)
                    {
                        m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
                        for(int i = 0; i < m_faceButtonsGlows.Length; i++)
                        {
                            m_faceButtonsGlows[i].SetActive(false);
                        }
                    }
                }

                break;
            case CustomisePanel.SOUND:
                break;
            case CustomisePanel.GENERAL:
                break;
            case CustomisePanel.PHOTO:

                break;
            case CustomisePanel.TOTAL:
                break;
            default:
                break;
        }

        // Cleared one frame after SetColorPickerPositions, so slider events made by the user count
        // again.
        m_settingColorPositions = false;
        // Keeps counting down below zero; with no panel open it triggers a blink at -2.5.
        m_panelTimer -= Time.deltaTime;



        // An unanswered delete prompt closes itself with a sound about 4 seconds after opening.
        // The timer then keeps going negative, which OnDelete reads as not confirmed.
        if (m_deleteTimer <= 0f && m_deleteText.activeSelf)
        {
            ShowDeletePrompt(false);
            Sound.Play("uiGank");
        }
        m_deleteTimer -= Time.deltaTime;
    }

    void ShowDeletePrompt(bool value)
    {
        m_deleteConfirm.SetActive(value);
        m_deleteIcon.SetActive(!value);
        m_deleteText.SetActive(value);
        if (value)
        {
            m_deleteTimer = 4.0f;
        }
        else
        {
            m_deleteTimer = 0f;
        }
    }

    /// <summary>
    /// Mirror of Show. It lifts the holder to y 500 over 0.5 seconds and calls Hide when it
    /// arrives. It also restores the character-select camera and the title, and raises the
    /// customise node behind the fake node again.
    /// </summary>
    public void Dismiss()
    {
        LeanTween.moveY(m_holder, 500f, 0.5f).setOnComplete(Hide).setEase(LeanTweenType.easeInQuart);
        LeanTween.delayedCall(0.05f, Game.UI.PlayWhooshOutSound);
        Game.Camera.SetTarget(Game.Level.CamTargetCharSelect, false);
        Game.UI.Title.gameObject.SetActive(true);
        Game.Level.GetCustomizeNode().transform.SetAbsolutePosY(10);
        m_fakeNode.SetActive(true);
        HideTutorials();
    }

    /// <summary>
    /// Builds the share text from the localised template, with the character's name inserted when
    /// the name is not empty, or else the no-name message, followed by a space and a fixed link. It
    /// hands the text and m_image to the photo dialog, marks the photo tutorial done, refreshes the
    /// hints and releases the blocker raised by ShowPhotoPanel.
    /// </summary>
    public void OnSharePhoto()
    {
        m_textBuild.Clear();
        string localisedMsgWithName;
        if (m_currentCharacter.Template.GetCustomDefinition().name != string.Empty)
        {
            localisedMsgWithName = StringTable.Localise("GAME/CUSTOMIZE_SHARE_MSG");
            // If the localised template comes back empty, only the space and the link are added.
            if(localisedMsgWithName.NotNullOrEmpty() && m_currentCharacter.NotNull())
                m_textBuild.AppendFormat(localisedMsgWithName, m_currentCharacter.Template.GetCustomDefinition().name);
        }
        else
        {
            localisedMsgWithName = StringTable.Localise("GAME/CUSTOMIZE_SHARE_MSG_NO_NAME");
            m_textBuild.Append(localisedMsgWithName);
        }
        m_textBuild.Append(' ');
        m_textBuild.Append("http://applink.example/game");

        Game.UI.PhotoDialog.SetSharePerameters(m_textBuild.ToString(), m_image, UI.ShareLocation.CUSTOMIZE);
        Game.UI.PhotoDialog.SharePhoto();
        Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_PHOTO_TUTORIAL);
        ShowTutorials();

        m_blocker.SetActive(false);
    }

    /// <summary>
    /// Copies Game.UI.ScreenieRenderTex into m_image, creating it on first use at that texture's
    /// size as RGB24 without mipmaps. Apply uploads the copied pixels before the texture is
    /// displayed.
    /// </summary>
    void OnScreenieTaken(RenderTexture tex)
    {
        RenderTexture screenieRenderTex = Game.UI.ScreenieRenderTex;
        if (m_image == null)
        {
            m_image = new Texture2D(screenieRenderTex.width, screenieRenderTex.height, TextureFormat.RGB24, false);
        }
        NativeUtils.RenderTexToTex(screenieRenderTex, ref m_image);
        if (m_image)
        {
            m_image.Apply();
            m_photoImage.texture = m_image;
        }
    }


    /// <summary>
    /// Works in two taps. The first opens the prompt with 4 seconds to confirm. A second tap within
    /// that time clears the character through OnClearCustom and resets the name, the expression
    /// buttons and the colour. The new colour has a random hue with saturation 0.7 and value 1, and
    /// UpdateColor broadcasts it by reading the picker back.
    /// </summary>
    public void OnDelete()
    {
        if (m_deleteTimer > 0)
        {
            OnClearCustom(m_currentCharacter);
            m_nameInput.text = string.Empty;
            SetupFaceExpressionButtons();


            SetColorPickerPositions(new Vector3(UnityEngine.Random.value, 0.7f, 1f));
            UpdateColor();
            ShowDeletePrompt(false);
            Sound.Play(SoundDefines.CHALLENGE_LIFE_POP);
        }
        else
        {
            ShowDeletePrompt(true);
            Sound.Play("uiPachinkoNoPrize");
        }

    }

    /// <summary>
    /// For example, 9 unlocked with 3 still to tally shows 6 over the total.
    /// </summary>
    internal void UpdateAccessoryCount()
    {
        m_accessoryCount.text = string.Format("{0}/{1}", Game.CustomCharacters.GetNumUnlockedAccessories() - m_startingAccessoriesToGive, Game.CustomCharacters.GetTotalAccessories());
    }

    void PlayCameraSound()
    {
        Sound.Play(SoundDefines.CAMERA_FLASH);
    }

    private bool m_isTryingToGetPermission;

    /// <summary>
    /// Returns at once while a permission request is pending or a sequence is running. Without
    /// camera permission it asks first, and the grant callback or the follow-up check calls back
    /// in. Otherwise it schedules four capture rounds at 3, 6.5, 10 and 13.5 seconds, all tied to
    /// this game object so ReturnFromPhotoMode can cancel them. It then moves the character and
    /// camera into capture framing.
    /// </summary>
    public void OnTakeFacePic()
    {
        if (m_isTryingToGetPermission)
        {
            return;
        }

        if (m_inPhotoSequence)
        {
            return;
        }
        bool hasCameraPermission = false;

        if (m_currentCharacter.NotNull())
        {
            hasCameraPermission = NativeUtils.CheckAndroidPermission(NativeUtils.AndroidPermission.CAMERA);

            if (!hasCameraPermission)
            {
                Debug.Log("1 - Camera Permission is FALSE");
                StartCoroutine(AskForAndroidCameraPermission());
                return;
            }

            // Scratch buffer for one 128 by 128 grab, 16384 colours.
            m_photoOutputPixels = new Color[FACE_TEXTURE_RES * FACE_TEXTURE_RES];

            // Capture always restarts from the first expression.
            m_currentExpression = CustomCharacterManager.FaceType.IDLE0;

            for (int i = 0; i < 4; i++)
            {
                LeanTween.delayedCall(base.gameObject, i * 3.5f + PHOTO_TAKE_INITIAL_DELAY, PrepareToTakePic);
            }

            if (m_currentCharacter.Node != null)
            {
                LeanTween.moveLocalX(m_currentCharacter.Node.gameObject, 0f, 0.2f);
            }
            m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.EDITING_LIVE);

            // Starts on the between-blink face at index 4 until the first round begins.
            Game.CustomCharacters.SetSpecificTexture(m_emoFaces[4]);
            
            HideGetReadyText();
            // The get-ready text shows from 0.5 to 2.75 seconds, before the first round at 3
            // seconds.
            LeanTween.delayedCall(gameObject, 0.5f, ShowGetReadyText);
            LeanTween.delayedCall(gameObject, 2.75f, HideGetReadyText);
            Game.Level.CharSelect.HideCurrentPageSlots();
            Game.UI.CharacterSelect.HideMilestoneValues();

            Game.Camera.SetZoomMultiplier(0.7f);

            Sound.Play("menuWhoosh");
            m_inPhotoSequence = true;
            // Starting the stream last lets the warm-up overlap the 3 second lead-in.
            ShowCameraStream();

            HideTutorials();
            m_stats.photoTakes++;
        }
    }

    /// <summary>
    /// The flash overlay fades from full to clear in 0.25 seconds and then deactivates itself.
    /// </summary>
    private void DoFaceFlash()
    {
        m_faceFlash.gameObject.SetActive(true);
        LeanTween.alphaCanvas(m_faceFlash, 0f, 0.25f).setFrom(1f).setOnComplete(HideFaceFlash).setEase(LeanTweenType.easeInCubic);
    }

    private void HideFaceFlash()
    {
        m_faceFlash.gameObject.SetActive(false);
    }

    /// <summary>
    /// One capture round. It blinks the target expression, then grabs three frames at 2.76, 2.88
    /// and 3.0 seconds, with the shutter sound and flash at 2.8 seconds. Rounds start 3.5 seconds
    /// apart, so each round's grabs finish 0.5 seconds before the next round begins.
    /// </summary>
    private void PrepareToTakePic()
    {
        m_pictureTakingCoroutine = BlinkEmoPic();
        StartCoroutine(m_pictureTakingCoroutine);
        m_photoGrabIndex = 0;
        m_panelTimer = 3f;

        LeanTween.delayedCall(gameObject, 2.76f, TakePic);
        LeanTween.delayedCall(gameObject, 2.88f, TakePic);
        LeanTween.delayedCall(gameObject, 3f, TakePic);
        LeanTween.delayedCall(gameObject, PHOTO_FLASH_TIME, PlayCameraSound);
        LeanTween.delayedCall(gameObject, PHOTO_FLASH_TIME, DoFaceFlash);
    }

    /// <summary>
    /// Crops a centred square with side equal to the feed height divided by the zoom. It downscales
    /// the square to 128 when needed and stores it as frame m_photoGrabIndex of the current
    /// expression. For example, a 640 by 480 feed with zoom 1.875 crops 256 pixels starting at
    /// (192, 112) and scales them to 128. After the third grab it saves the rotation and flip
    /// metadata. It then either advances to the next expression and its guide face, or, after DIE,
    /// finalises the set and ends capture.
    /// </summary>
    private void TakePic()
    {
        if (CameraAvailable() && m_currentCharacter.NotNull() && m_cameraTexture.NotNull())
        {
            int camSize = (int)(m_cameraTexture.height / m_appliedFaceZoom);
            Color[] originalPixels = m_cameraTexture.GetPixels((m_cameraTexture.width - camSize) >> 1, (m_cameraTexture.height - camSize) >> 1, camSize, camSize);
            Color[] outputPixels = null;
            // At exactly 128 the raw pixels are stored and the scratch buffer is not used.
            if (camSize != FACE_TEXTURE_RES)
            {
                TextureScale.Bilinear(originalPixels, camSize, camSize, m_photoOutputPixels, FACE_TEXTURE_RES, FACE_TEXTURE_RES);
                outputPixels = m_photoOutputPixels;
            }
            else
            {
                outputPixels = originalPixels;
            }
            Debug.Log("Camera Rotation: " + m_cameraTexture.videoRotationAngle);
            m_currentCharacter.GetCustomDefinition().WriteExpressionPhoto(m_currentExpression, m_photoGrabIndex, outputPixels, FACE_TEXTURE_RES);

            m_photoGrabIndex++;
            
            // Three grabs per expression; the metadata is written once per expression, from the
            // camera state at the last grab.
            if (m_photoGrabIndex == 3)
            {
                m_currentCharacter.GetCustomDefinition().SetExpressionPhotoMeta(m_currentExpression, GetAppliedRotation(m_cameraTexture.videoRotationAngle, WebCamTexture.devices[m_currentCamera].isFrontFacing, false), ShouldFlipImage(false));
                if (m_currentExpression == CustomCharacterManager.FaceType.DIE)
                {
                    Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.CUSTOMIZE_FACE_TUTORIAL);
                    m_currentCharacter.GetCustomDefinition().FinalisePhotos();
                    ReturnFromPhotoMode();
                }
                else
                {

                    m_currentExpression = (CustomCharacterManager.FaceType)((int)m_currentExpression + 1);
                    Game.CustomCharacters.SetSpecificTexture(m_emoFaces[(int)m_currentExpression]);
                }
            }
        }
    }

    /// <summary>
    /// Ends capture whether it finished or was cancelled. It stops the blink and cancels every
    /// LeanTween tied to this game object, including pending rounds, grabs and get-ready calls. It
    /// restores the face mode, page slots, character position, zoom and hints. The webcam is not
    /// stopped here, since only Hide and OnSwitchCamera stop it. Unused assets are unloaded and a
    /// collection is forced after the pixel buffers are dropped.
    /// </summary>
    private void ReturnFromPhotoMode()
    {
        m_photoOutputPixels = null;

        if (m_pictureTakingCoroutine != null)
        {
            StopCoroutine(m_pictureTakingCoroutine);
            m_pictureTakingCoroutine = null;
        }
        // Only delays registered with this game object are cancelled; SetPanel's untargeted calls
        // and the hint delays on the hint objects are unaffected.
        LeanTween.cancel(base.gameObject);

        m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.NORMAL);
        Game.UI.CharacterSelect.SetupMilestoneValues();
        Game.Level.CharSelect.UnhideCurrnetPageSlots();
        HidePhotoBackground();
        if (m_currentCharacter != null && m_currentCharacter.Node != null)
        {
            LeanTween.moveLocalX(m_currentCharacter.Node.gameObject, -2.14f, 0.2f);
        }
        Sound.Play("menuWhoosh");
        m_getReadyText.SetActive(false);

        ShowTutorials();
        m_inPhotoSequence = false;
        SetupFaceExpressionButtons();

        Game.Camera.SetZoomMultiplier(1f);

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void OnCancelFacePic()
    {
        ReturnFromPhotoMode();
    }

    /// <summary>
    /// Shows the target guide face twice for 0.3 seconds, with 0.1 second gaps of the neutral face.
    /// It then holds the target for 0.5 seconds before switching to the live feed, 1.3 seconds in
    /// all, which leaves about 1.46 seconds of live view before the first grab at 2.76 seconds.
    /// </summary>
    IEnumerator BlinkEmoPic()
    {
        m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.EDITING_SET_TEXTURE);
        for (int i = 0; i < 2; i++)
        {
			Game.CustomCharacters.SetSpecificTexture(m_emoFaces[(int)m_currentExpression]);
			Sound.Play(SoundDefines.COIN_TALLY, 0.6f);
            yield return new WaitForSeconds(0.3f);
			Game.CustomCharacters.SetSpecificTexture(m_emoFaces[4]);
            yield return new WaitForSeconds(0.1f);
        }
        Game.CustomCharacters.SetSpecificTexture(m_emoFaces[(int)m_currentExpression]);
		Sound.Play(SoundDefines.COIN_TALLY, 0.3f);
        yield return new WaitForSeconds(0.5f);
        m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.EDITING_LIVE);
    }

    /// <summary>
    /// Cycles to the next device and wraps to 0, so index 1 of 2 goes to 0. The current texture is
    /// stopped and dropped so the next ShowCameraStream opens the new device, and a warm-up still
    /// running for the old one sees the swap and exits.
    /// </summary>
    public void OnSwitchCamera()
    {
        if (CameraAvailable())
        {
            if (WebCamTexture.devices.Length > m_currentCamera + 1)
                m_currentCamera++;
            else
                m_currentCamera = 0;

            if (m_cameraTexture != null)
            {
                m_cameraTexture.Stop();
                m_cameraTexture = null;
            }
            m_switchCameraInfo.text = WebCamTexture.devices[m_currentCamera].isFrontFacing ? StringTable.Localise("GAME/CUSTOMIZE_FRONT_CAMERA") : StringTable.Localise("GAME/CUSTOMIZE_BACK_CAMERA");
        }

    }

    private void HidePhotoBackground()
    {
        ShowPhotoBlocker(false);
    }

    /// <summary>
    /// Previews one stored expression for 1.4 seconds and lights only its button; Update ends the
    /// preview.
    /// </summary>
    public void OnSelectFacePic(int expression)
    {
        m_currentExpression = (CustomCharacterManager.FaceType)expression;
        m_currentCharacter.SetFaceMode(CharacterFaceCustom.FaceMode.EDITING_SET_EXPRESSION);
        if (m_currentCharacter.NotNull())
        {
            m_currentCharacter.UISetFaceExpression(m_currentExpression);
        }

        m_previewExpressionTimer = EXPRESSION_PREVIEW_TIME;
        for(int i = 0; i < m_faceButtonsGlows.Length; i++)
        {
            m_faceButtonsGlows[i].SetActive(i == expression);
        }

        ShowTutorials();
    }


    /// <summary>
    /// Asks for camera permission and checks again after 0.5 seconds, holding
    /// m_isTryingToGetPermission meanwhile so taps are ignored. If permission is still denied, a
    /// rationale dialog offers the app settings. If it is granted, OnTakeFacePic is retried;
    /// OnGetCameraPermission may retry too, but the m_inPhotoSequence guard makes the later call
    /// return.
    /// </summary>
    IEnumerator AskForAndroidCameraPermission()
    {
        m_isTryingToGetPermission = true;
        NativeUtils.RequestAndroidPermissions(new NativeUtils.AndroidPermission[] { NativeUtils.AndroidPermission.CAMERA }, OnGetCameraPermission);
        yield return new WaitForSeconds(0.5f);
        m_isTryingToGetPermission = false;

        if (!NativeUtils.CheckAndroidPermission(NativeUtils.AndroidPermission.CAMERA))
        {
            NativeUtils.ShowMessageWithCancel(StringTable.Localise("GAME/SLING_KONG"), StringTable.Localise("GAME/CUSTOMIZE_CAMERA_RATIONALE"), StringTable.Localise(TermDefines.ACTION_GOTO_SETTINGS), StringTable.Localise("GAME/CANCEL"), OnDismissedPermissionRationale);
            yield break;
        }

        OnTakeFacePic();
    }

    /// <summary>
    /// Same flow as the camera request, for the microphone; a second OnRecordSound call made while
    /// recording is ignored through the m_recordingSound check.
    /// </summary>
    IEnumerator AskForAndroidMicPermission()
    {
        m_isTryingToGetPermission = true;
        NativeUtils.RequestAndroidPermissions(new NativeUtils.AndroidPermission[] { NativeUtils.AndroidPermission.RECORD_AUDIO }, OnGetMicPermission);
        yield return new WaitForSeconds(0.5f);
        m_isTryingToGetPermission = false;

        if (!NativeUtils.CheckAndroidPermission(NativeUtils.AndroidPermission.RECORD_AUDIO))
        {
            NativeUtils.ShowMessageWithCancel(StringTable.Localise("GAME/SLING_KONG"), StringTable.Localise("GAME/CUSTOMIZE_MIC_RATIONALE"), StringTable.Localise(TermDefines.ACTION_GOTO_SETTINGS), StringTable.Localise("GAME/CANCEL"), OnDismissedPermissionRationale);
            yield break;
        }

        OnRecordSound();
    }



    /// <summary>
    /// Starts a recording only when none is running and no permission request is pending.
    /// Permission is checked on each tap and requested when missing. Hints are hidden on every tap.
    /// </summary>
    public void OnRecordSound()
    {
        if (!m_recordingSound && !m_isTryingToGetPermission)
        {
            bool hasMicPermission = false;
            hasMicPermission = NativeUtils.CheckAndroidPermission(NativeUtils.AndroidPermission.RECORD_AUDIO);

            if (!hasMicPermission)
            {
                StartCoroutine(AskForAndroidMicPermission());
                return;
            }
            
            if (hasMicPermission)
            {
                m_stats.soundTakes++;
                BeginPreRecording();

            }
        }
        HideTutorials();
    }


    private void ShowGetReadyText()
    {
        m_getReadyText.SetActive(true);
        Sound.Play(SoundDefines.COIN_TALLY, 0.6f);
    }

    private void HideGetReadyText()
    {
        m_getReadyText.SetActive(false);
        m_stats.photoTakes++;
    }

    /// <summary>
    /// Retries only when the first grant result is true, then unregisters this callback so later
    /// requests do not call it.
    /// </summary>
    void OnGetMicPermission(Prime31.EtceteraAndroidManager.PermissionsResult result)
    {
        Debug.Log("OnGetMicPermission " + JsonUtility.ToJson(result));

        if (result.NotNull() && result.grantResults.NotNullOrEmpty() && result.grantResults[0])
        {
            OnRecordSound();
        }

        NativeUtils.ClearPermissionsRequestCallback(OnGetMicPermission);
    }

    void OnGetCameraPermission(Prime31.EtceteraAndroidManager.PermissionsResult result)
    {
        Debug.Log("OnGetCameraPermission " + JsonUtility.ToJson(result));

        if (result.NotNull() && result.grantResults.NotNullOrEmpty() && result.grantResults[0])
        {
            Debug.Log(" USER GRANTED CAMERA PERMISSION ");
            OnTakeFacePic();
        }        
        NativeUtils.ClearPermissionsRequestCallback(OnGetCameraPermission);
    }

    /// <summary>
    /// YES opens the app settings; in either case the request guard is lifted so the user can try
    /// again.
    /// </summary>
    void OnDismissedPermissionRationale(DialogResult result)
    {
        if(result == DialogResult.YES)
        {
            NativeUtils.LinkToAppSettings();
        }
        m_isTryingToGetPermission = false;
    }    

    /// <summary>
    /// Locks the record button, mutes game sounds and stops playback before the microphone starts
    /// 0.1 seconds later.
    /// </summary>
    private void BeginPreRecording()
    {
        m_recordButton.interactable = false;
        LeanTween.delayedCall(0.1f, StartRecording);
        m_recordingSound = true;
        m_soundBlocker.SetActive(true);
        Sound.Mute(true);
        m_audioSource.Stop();
    }

    /// <summary>
    /// Records 2 seconds at 22050 Hz from the default microphone, named by the empty string,
    /// without looping. The progress tween lasts the same 2 seconds and calls FinalizeRecording
    /// when it ends.
    /// </summary>
    private void StartRecording()
    {
        int length = 2;
        m_audioSource.clip = Microphone.Start(string.Empty, false, length, 22050);
        LeanTween.value(base.gameObject, UpdateRecordingBar, 0f, 1f, (float)length).setOnComplete(FinalizeRecording);
        m_soundInfo.SetLocalisionTerm("GAME/CUSTOMIZE_RECORDING");
        m_recordButtonGlow.SetActive(true);
        m_soundInfo.color = Color.white;
    }

    void UpdateRecordingBar(float value)
    {
        m_recordingBar.fillAmount = value;
    }

    /// <summary>
    /// Normalises the take, trims silence below 0.2 and stores the result in the selected sound
    /// slot. It then restores the panel, unmutes and plays the take back. Hints refresh only once
    /// every expression sound exists, and unused assets are unloaded with a forced collection
    /// afterwards.
    /// </summary>
    void FinalizeRecording()
    {
        AudioClip clip = m_audioSource.clip;
        clip = SavWav.Normalize(clip);

        float threshold = 0.2f;
        clip = SavWav.TrimSilence(clip, threshold);
        
        m_currentCharacter.GetCustomDefinition().SetExpressionSound(m_currentSound, clip);

        m_soundBlocker.SetActive(false);
        m_recordingBar.fillAmount = 0f;

        m_soundInfo.SetLocalisionTerm("GAME/CUSTOMIZE_SOUND_HINT");
		m_soundInfo.color = new Color(0.76f, 0.76f, 0.76f, 1f);
        m_recordButtonGlow.SetActive(false);
        m_recordingSound = false;
        Sound.Mute(false);
        PlaySound(m_currentSound);

        if(m_currentCharacter.Template.GetCustomDefinition().HasAllExpressionSounds())
        {
            ShowTutorials();
        }
        m_recordButton.interactable = true;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Returns the clip length in seconds, or 0 when the slot has no recording. Pitch depends on
    /// the sound type and volume is shared, and the button colours reset 0.1 seconds after the clip
    /// should end.
    /// </summary>
    private float PlaySound(CustomCharacterManager.SoundType expression)
    {
        AudioClip clip = m_currentCharacter.GetCustomDefinition().GetExpressionSound(expression);
        if (clip != null)
        {
            m_audioSource.clip = clip;
            m_audioSource.pitch = Game.CustomCharacters.GetPitchShift(expression);
            m_audioSource.volume = Game.CustomCharacters.GetVolumeShift();
            m_audioSource.Play();
            LeanTween.delayedCall(m_audioSource.clip.length + 0.1f, SetSoundButtonColors);
            m_soundButtons[(int)expression].SetStickerColor(m_soundButtonPlaying);
            m_soundButtonsGlows[(int)expression].gameObject.SetActive(true);
            m_soundButtonsGlows[(int)expression].color = m_soundButtonPlayingGlow;

            return clip.length;
        }
        return 0f;
    }


    /// <summary>
    /// The glow shows only on the selected slot. Every button goes back to the stopped colours
    /// unless the source is still playing the selected slot's clip, in which case the playing tint
    /// stays.
    /// </summary>
    private void SetSoundButtonColors()
    {
        for(int i = 0; i < m_soundButtonsGlows.Length; i++)
        {
            m_soundButtonsGlows[i].gameObject.SetActive(i == (int)m_currentSound);
            if (m_audioSource.isPlaying == false || m_audioSource.clip != m_currentCharacter.GetCustomDefinition().GetExpressionSound(m_currentSound))
            {
                m_soundButtons[i].SetStickerColor(m_soundButtonStopped);
                m_soundButtonsGlows[i].color = m_soundButtonStoppedGlow;
            }
        }
    }


    /// <summary>
    /// Selects a slot and plays it; with no recording PlaySound returns 0, so the character's
    /// vocalise preview gets a length of 0.
    /// </summary>
    public void OnSelectSound(int expression)
    {
        m_currentSound = (CustomCharacterManager.SoundType)expression;

        SetSoundButtonColors();

        if (m_currentCharacter != null)
        {
            m_audioSource.clip = m_currentCharacter.GetCustomDefinition().GetExpressionSound(m_currentSound);
            float length = PlaySound(m_currentSound);
            m_currentCharacter.PreviewSoundVocalise(length);
        }

        HideTutorials();
    }


    /// <summary>
    /// Places the handle from HSV: saturation sets the radius as (s + 0.1) / 1.1 × 80, and hue sets
    /// the angle as -h × 360 - 90 degrees. For example, h 0.25 with s 0.5 gives radius 43.6 at -180
    /// degrees, so the handle sits at (-43.6, 0), and h 0 points straight down. The handles are
    /// tinted with saturation × 0.9 and value 0.3 + 0.7 × v, so they never go darker than value
    /// 0.3.
    /// </summary>
    public void SetColorPickerPositions(Vector3 colorInHSV)
    {
        m_settingColorPositions = true;

        float radius = ((colorInHSV.y + 0.1f) / 1.1f);
        radius *= 80f;
        float angle = -colorInHSV.x * 360f - 90f;
        Vector2 pos = new Vector2();
        pos.x = radius * Mathf.Cos(angle * Mathf.Deg2Rad);
        pos.y = radius * Mathf.Sin(angle * Mathf.Deg2Rad);
        m_colorPicker.SetHandlePos(pos);


        // Update gradient image
        this.m_valueGradient.color = Color.HSVToRGB(colorInHSV.x, colorInHSV.y, 1.0f);



        Color color = Color.HSVToRGB(colorInHSV.x, colorInHSV.y * 0.9f, colorInHSV.z * 0.7f + 0.3f);
        m_valueHandle.color = color;
        m_hueHandle.color = color;
        // Assigning the slider raises its change event; m_settingColorPositions, set above, makes
        // OnValueSlider ignore it.
        m_valueSlider.value = colorInHSV.z;
    }

    /// <summary>
    /// Reads the picker back into HSV. Hue is the handle's angle from straight down, so the left
    /// half gives 0 to 0.5 and the right half gives 360 minus the angle, 0.5 to 1. Saturation is
    /// |d| × 1.1 - 0.1 clamped to 0..1, and value comes from the slider. For example, d = (-0.5, 0)
    /// gives angle 90, hue 0.25 and saturation 0.45.
    /// </summary>
    public void UpdateColor()
    {
        Vector2 d = m_colorPicker.GetHandlePos() - m_colorPicker.GetContainerPos();

        Vector3 colorInHSV = new Vector3();


        float angle = Vector2.Angle(new Vector2(0f, -1f), d);
        colorInHSV.x = angle;
        if (d.x > 0f)
        {
            colorInHSV.x = 360f - angle;
        }
        colorInHSV.x = colorInHSV.x / 360f;
        colorInHSV.y = Mathf.Clamp(d.magnitude * 1.1f - 0.1f, 0f, 1f);
        colorInHSV.z = m_valueSlider.value;

        // Update gradient image
        this.m_valueGradient.color = Color.HSVToRGB(colorInHSV.x, colorInHSV.y, 1.0f);
        Color color = Color.HSVToRGB(colorInHSV.x, colorInHSV.y * 0.9f, colorInHSV.z * 0.7f + 0.3f);
        m_valueHandle.color = color;
        m_hueHandle.color = color;

        OnColorUpdated(colorInHSV);
    }

    /// <summary>
    /// Ignores changes while SetColorPickerPositions is assigning the slider.
    /// </summary>
    public void OnValueSlider()
    {
        if (!m_settingColorPositions)
        {
            UpdateColor();
        }
    }

    public Texture CameraTex
    {
        get { return m_cameraTexture; }
    }

    internal void ShowBlocker(bool value)
    {
        m_blocker.SetActive(value);
    }

    public int StartingAccessoriesToGive
    {
        get { return m_startingAccessoriesToGive; }
    }

    internal bool IsOnRecordingPanel()
    {
        return (m_currentPanel == CustomisePanel.SOUND);
    }

    internal void SetNumStartingAccessoriesGiven(int accessoriesActuallyUnlocked)
    {
        m_startingAccessoriesToGive = accessoriesActuallyUnlocked;
    }

    /// <summary>
    /// Records a replay clip when recording is available and schedules the stop 5 seconds later in
    /// either case.
    /// </summary>
    private void StartRecordingShareVideo()
    {
        if (Replays.IsRecordingAvailable())
        {
            Replays.StartRecording(ignoreLastGameState: false);
        }

        LeanTween.delayedCall(5.0f, StopRecordingShareVideo);
    }

    private void StopRecordingShareVideo()
    {
        Replays.StopRecording(raiseError: true);
    }

    /// <summary>
    /// Per-visit counters; startTime is Time.time at construction, which happens in Show.
    /// </summary>
    public class CustomiseSessionStats
    {
        public float startTime;
        public int photoTakes;
        public int accessoryChanges;
        public int soundTakes;

        public CustomiseSessionStats()
        {
            startTime = Time.time;
        }
    }

    /// <summary>
    /// Uses the feed's reported rotation, negated for back cameras, so 90 becomes -90; returns 0
    /// when there is no feed.
    /// </summary>
    private int GetAppliedRotation(int reportedAngle, bool isFrontFacing, bool live)
    {
        bool isQuickHack = false;
        if (!isFrontFacing)
            isQuickHack = true;

        if (m_cameraTexture.NotNull())
            return m_cameraTexture.videoRotationAngle * (isQuickHack ? -1 : 1);
        else
            return 0;
    }

    /// <summary>
    /// True only when the selected camera index is valid and that camera is front-facing; it
    /// mirrors the live aspect and is stored with each expression's photos.
    /// </summary>
    private bool ShouldFlipImage(bool live)
    {
        if(WebCamTexture.devices.InRange(m_currentCamera) && WebCamTexture.devices[m_currentCamera].isFrontFacing)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Works in two phases. The first call creates the texture and starts WarmUpCamera, which calls
    /// back here once real frames arrive. The second call plays the feed, sets the live aspect and
    /// zoom, and fades in the photo blocker. Calls made during warm-up return at once.
    /// </summary>
    private void ShowCameraStream()
    {
        Debug.Log("Init Web cam " + WebCamTexture.devices.Length + " devices");
        if (m_warmingUpCamera)
        {
            return;
        }
        if (CameraAvailable())
        {
            if (m_cameraTexture == null)
            {
                StartCaptureStream();
                return;
            }
            else
            {
                m_cameraTexture.Play();
                if (m_currentCharacter.NotNull())
                {
                    m_currentCharacter.UISetLiveCameraTex(m_cameraTexture);

                    m_liveTexAspect = m_cameraTexture.height / (float)m_cameraTexture.width;
                    if (ShouldFlipImage(true))
                        m_liveTexAspect *= -1;
                    
                    // The zoom drops when the crop would be under 128. A 200 pixel feed gives 200
                    // / 1.875 = 106, so the zoom becomes 1.875 × 106 / 128 ≈ 1.55 and the crop is
                    // 200 / 1.55 ≈ 128.
                    m_appliedFaceZoom = WEB_CAM_ZOOM_TARGET;
                    int camSize = (int)(m_cameraTexture.height / WEB_CAM_ZOOM_TARGET);
                    if(camSize < FACE_TEXTURE_RES)
                    {
                        m_appliedFaceZoom *= ((float)camSize/(float)FACE_TEXTURE_RES);
                        Debug.Log("Custom Adjusting Zoom to "+m_appliedFaceZoom);
                    }

                    Debug.Log("Camera Stream is " + m_cameraTexture.height + "P  using zoom of " + m_appliedFaceZoom);
                }
                ShowPhotoBlocker(true);
            }
        }
    }

    /// <summary>
    /// Cancels any running fade first, so a fade-out's completion cannot deactivate the blocker
    /// after it has been faded in again. Fades take 0.3 seconds each way.
    /// </summary>
    void ShowPhotoBlocker(bool visible)
    {
        LeanTween.cancel(m_photoBlocker.gameObject);
        if (visible)
        {
            m_photoBlocker.gameObject.SetActive(true);
            LeanTween.value(m_photoBlocker.gameObject, FadePhotoBlocker, 0f, 1f, 0.3f);
        }
        else
        {
            LeanTween.value(m_photoBlocker.gameObject, FadePhotoBlocker, 1f, 0f, 0.3f).setOnComplete(HidePhotoBlocker);
        }
    }
    void FadePhotoBlocker(float value)
    {
        m_photoBlocker.alpha = value;
    }

    void HidePhotoBlocker()
    {
        m_photoBlocker.gameObject.SetActive(false);
    }

    /// <summary>
    /// Requests 512 by 512 at 30 frames per second from the selected device.
    /// </summary>
    private void StartCaptureStream()
    {
        if (CameraAvailable())
        {
            string deviceName = WebCamTexture.devices[m_currentCamera].name;
            m_cameraTexture = new WebCamTexture(deviceName, WEB_CAM_RES_TARGET, WEB_CAM_RES_TARGET, 30);
            StartCoroutine(WarmUpCamera());
        }
    }

    /// <summary>
    /// A new webcam texture reports 16 by 16 until real frames arrive. This waits for a frame
    /// update, then waits until the width exceeds 16, restarts the feed and calls ShowCameraStream
    /// again. The local copy detects replacement by OnSwitchCamera or Hide, and then it exits
    /// without continuing. If the size is already real, it goes straight to ShowCameraStream.
    /// </summary>
    private IEnumerator WarmUpCamera()
    {
        WebCamTexture cameraTexture = m_cameraTexture;
        m_cameraTexture.Play();
        //16x16 is placeholder until the camera video is ready
        if (m_cameraTexture.width <= 16)
        {
            m_warmingUpCamera = true;
            while (cameraTexture == m_cameraTexture && !m_cameraTexture.didUpdateThisFrame)
            {
                yield return new WaitForEndOfFrame();
            }

            Color32[] colors = null;
            while (cameraTexture == m_cameraTexture && m_cameraTexture.width <= 16)
            {
                colors = m_cameraTexture.GetPixels32();
                yield return new WaitForEndOfFrame();
            }
            if (cameraTexture != m_cameraTexture)
            {
                m_warmingUpCamera = false;
                yield break;
            }
            m_cameraTexture.Stop();
            m_cameraTexture.Play();
        }
        m_warmingUpCamera = false;
        ShowCameraStream();
    }

    /// <summary>
    /// True when any webcam device exists; it does not check m_currentCamera.
    /// </summary>
    private bool CameraAvailable()
    {
        if (WebCamTexture.devices.Length > 0)
        {
            return true;

        }
        Debug.Log("Trying to start camera. No Device found.");
        return false;
    }
}
