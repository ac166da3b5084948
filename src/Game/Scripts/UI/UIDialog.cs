/*
 * Shows a modal dialog with up to three buttons and keeps a first-in, first-out queue of further
 * requests. ShowDialog packs its arguments into a UIDialogSetup and either shows it at once
 * through SetUpButton or queues it when a dialog is already up or the game state forbids dialogs.
 * A click starts Dismiss and then runs the caller's callback. When the slide-out finishes,
 * OnScaleOut shows the next queued dialog or hides the object. Init must run before any dialog is
 * shown. The owner must poll UpdateDialogs to show dialogs that were queued only because
 * CanShowDialog was false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Valteren.KongRender;

public class UIDialog : MonoBehaviour
{
    public enum ButtonPressed
    {
        BUTTON_0,
        BUTTON_1,
        BUTTON_2,
    };

    /// <summary>
    /// Tested bit by bit in SetUpButton; ALL is 7, so every text is localised.
    /// </summary>
    [Flags]
	public enum LocaliseFlags
	{
		TITLE 	= 1,
		MESSAGE	= 2,
		BUTTONS	= 4,
		ALL		= TITLE + MESSAGE + BUTTONS
	}

    /// <summary>
    /// Used as a FIFO queue: PopDialog always takes index 0.
    /// </summary>
    [System.NonSerialized]
	private List<UIDialogSetup> m_dialogStack = new List<UIDialogSetup>();

    [SerializeField]
    RectTransform m_dialogBox;

    [SerializeField]
    GameObject m_generalInfo;

    [SerializeField]
    GameObject m_reminderInfo;

    [SerializeField]
    UIButton m_button0;

    [SerializeField]
    Image m_button0Icon;
    
    [SerializeField]
    UIButton m_button1;

    [SerializeField]
    UIButton m_button2;

    [SerializeField]
    Text m_title = null;

    [SerializeField]
    Text m_body = null;
    
	[SerializeField]
	Image m_dialogImageTop = null;
	
	[SerializeField]
	RawImage m_dialogImageBody = null;
    
    [SerializeField]
    GameObject m_eventBanner;

    [SerializeField]
    GameObject m_eventTimer;

    Text m_txtButton0;
    Text m_txtButton1;
    Text m_txtButton2;

    /// <summary>
    /// Saved only when the first dialog of a sequence appears, and restored by every Dismiss.
    /// </summary>
    GameCamera.OffsetType m_previousOffset;

    /// <summary>
    /// The resting position of the box; both the slide-in and slide-out tweens are measured from
    /// it.
    /// </summary>
    Vector2 m_originalPosition;

    Action<ButtonPressed> m_action;

    void Awake()
    {
        m_originalPosition = m_dialogBox.anchoredPosition;
    }

	void LateUpdate()
	{
        // Runs after the frame's updates so the dialog root tracks the camera's current vertical
        // position.
        transform.SetAbsolutePosY(Game.Camera.Position.y);
	}

    public bool IsShowingDialog()
    {
        return gameObject.activeSelf == true;
    }

    /// <summary>
    /// Must run once before SetUpButton, which writes to the three button Text fields found here.
    /// Calling it again adds a second listener to each button.
    /// </summary>
    public void Init()
    {
        m_button0.onClick.AddListener(() => OnClick(ButtonPressed.BUTTON_0));
        m_button1.onClick.AddListener(() => OnClick(ButtonPressed.BUTTON_1));
        m_button2.onClick.AddListener(() => OnClick(ButtonPressed.BUTTON_2));

        m_txtButton0 = m_button0.transform.GetComponentInChildrenPrefab<Text>();
        m_txtButton1 = m_button1.transform.GetComponentInChildrenPrefab<Text>();
        m_txtButton2 = m_button2.transform.GetComponentInChildrenPrefab<Text>();
    }

    /// <summary>
    /// Dismiss runs before the callback, so the dialog is still active while the callback runs. A
    /// dialog that the callback requests is therefore queued and appears from OnScaleOut.
    /// </summary>
    void OnClick(ButtonPressed button)
    {
        Dismiss();

        if (m_action != null)
        {
            m_action(button);
        }
    }

    /// <summary>
    /// Only button0 has a key, so it becomes the back button.
    /// </summary>
    public void ShowDialogOk(string title, string body, Action<ButtonPressed> action, LocaliseFlags localise = LocaliseFlags.ALL, Sprite dialogSprite = null, bool isEventDialog = false, bool isEventAnnouncement = false)
	{
		ShowDialog(title, body, action, "GAME/OK", null, null, localise, false, dialogSprite, null, isEventDialog, isEventAnnouncement);
	}

    public void ShowDialogYesNo(string title, string body, Action<ButtonPressed> action, LocaliseFlags localise = LocaliseFlags.ALL, Sprite dialogSprite = null)
	{
		ShowDialog(title, body, action, "GAME/YES", "GAME/NO", null, localise, false, dialogSprite);
	}

	/// <summary>
	/// persistOnStateChange is stored as isReminder, which selects the reminder layout. A null or
	/// empty button key hides that button.
	/// </summary>
	public void ShowDialog(string title, string body, Action<ButtonPressed> action, string button0, string button1, string button2, LocaliseFlags localise = LocaliseFlags.ALL, bool persistOnStateChange = false, Sprite dialogSprite = null, Texture2D bodyImage = null, bool isEventDialog = false, bool isEventAnnouncement = false, bool isMoreInfoButton = false)
	{
		UIDialogSetup dialog = new UIDialogSetup();
		dialog.bodyImage = bodyImage;

		// The offset is saved only when nothing is visible or queued, so chained dialogs never
		// overwrite it with NORMAL.
		if (!IsShowingDialog() && !IsDialogsOnStack())
		{
			m_previousOffset = Game.Camera.CurrentOffsetType;
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL);
		}

		dialog.isReminder = persistOnStateChange;
        dialog.isEvent = isEventDialog;
		dialog.title = title;
		dialog.body = body;
        dialog.isEventAnnouncement = isEventAnnouncement;
        
		dialog.button0 = button0;
		dialog.button1 = button1;
		dialog.button2 = button2;

        dialog.image = dialogSprite != null ? dialogSprite : UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly);

		dialog.m_localiseFlags = localise;
		dialog.action = action;

        dialog.isMoreInfo = isMoreInfoButton;

		// The dialog is queued when another is visible or dialogs are not allowed yet; otherwise
		// it is displayed now.
		if (IsShowingDialog() || !CanShowDialog())
		{
			m_dialogStack.Add(dialog);
		}
		else
		{
			SetUpButton(dialog);
		}
	}

	/// <summary>
	/// Dialogs are allowed in menus, or in normal, daily challenge or prize wheel mode once the
	/// state reports ready.
	/// </summary>
	private bool CanShowDialog()
	{
		return Game.UI.InMenus
            || ((
            	Game.State.NormalMode
            	|| Game.State.DailyChallengeMode
            	|| Game.State.PrizeWheelMode
            ) && Game.State.IsReady);
	}

    private void SetUpButton(UIDialogSetup info)
	{
		m_generalInfo.SetActive(!info.isReminder);
        m_title.gameObject.SetActive(!info.isReminder);
		m_reminderInfo.SetActive(info.isReminder);

        // An event announcement also hides the general info block, even though it is not a
        // reminder.
        m_eventTimer.SetActive(info.isEventAnnouncement);

        if (info.isEventAnnouncement)
        {
            m_generalInfo.SetActive(false);
        }

        // Reminders and event announcements use the shorter 510 height; all other dialogs are 650
        // high.
        if (info.isReminder)
		{
			m_dialogBox.sizeDelta = new Vector2(960.0f, 510.0f);
		}
        else if (info.isEventAnnouncement)
        {
            m_dialogBox.sizeDelta = new Vector2(960.0f, 510.0f);
        }
		else
        {
			m_dialogBox.sizeDelta = new Vector2(960.0f, 650.0f);
        }

		if (m_title != null)
		{
			// Each text checks its own flag. For example, TITLE|MESSAGE (3) localises the title
			// and body but shows the button strings as given.
			if ((info.m_localiseFlags & LocaliseFlags.TITLE) > 0)
            {
                m_title.SetLocalisionTerm(info.title);
			}
			else
			{
                m_title.SetTextNonLocalised(info.title);
			}
		}

		if (m_body != null)
		{
			if ((info.m_localiseFlags & LocaliseFlags.MESSAGE) > 0)
			{
                m_body.SetLocalisionTerm(info.body);
			}
			else
            {
                m_body.SetTextNonLocalised(info.body);
            }
		}

		if ((info.m_localiseFlags & LocaliseFlags.BUTTONS) > 0)
		{
            m_txtButton0.SetLocalisionTerm(info.button0);
            m_txtButton1.SetLocalisionTerm(info.button1);
            m_txtButton2.SetLocalisionTerm(info.button2);
		}
		else
		{
            m_txtButton0.SetTextNonLocalised(info.button0);
            m_txtButton1.SetTextNonLocalised(info.button1);
            m_txtButton2.SetTextNonLocalised(info.button2);
		}

		if (info.bodyImage != null)
		{
			m_dialogImageBody.gameObject.SetActive(true);
			m_dialogImageBody.texture = info.bodyImage;
		}
		else
		{
			m_dialogImageBody.gameObject.SetActive(false);
		}
		
		// The button's parent is toggled, so an empty key hides the whole button slot.
		m_button0.transform.parent.gameObject.SetActive(info.button0.NotNullOrEmpty());
		m_button1.transform.parent.gameObject.SetActive(info.button1.NotNullOrEmpty());
		m_button2.transform.parent.gameObject.SetActive(info.button2.NotNullOrEmpty());

        m_button0.IsBackButton = false;
        m_button1.IsBackButton = false;
        m_button2.IsBackButton = false;

        // The back button is the first slot whose next slot is empty. For example, Yes/No makes
        // button1 the back button; three keys make button2 the back button.
        if (info.button1.IsNullOrEmpty())
        {
            m_button0.IsBackButton = true;
		}
        else if (info.button2.IsNullOrEmpty())
        {
            m_button1.IsBackButton = true;
        }
        else
        {
            m_button2.IsBackButton = true;
        }

		// Clicks are blocked until the slide-in completes, after a 0.25 s delay plus 0.4 s of
		// movement.
		DisableButtons();
		m_action = info.action;
		if (m_dialogImageTop != null)
		{
			m_dialogImageTop.sprite = info.image;
		}

		gameObject.SetActive(true);
		
		// The box starts 1200 units below its rest position and eases up to it.
		m_dialogBox.anchoredPosition = new Vector2(m_originalPosition.x, m_originalPosition.y - 1200.0f);
		LeanTween.move(m_dialogBox, m_originalPosition, 0.4f).setEase(LeanTweenType.easeOutQuint).setDelay(0.25f).setOnComplete(EnableButtons);
		// The root fades from 0 to 0.5 alpha; the tween is non-recursive, so child graphics are
		// not faded.
		LeanTween.alpha(GetComponent<RectTransform>(), 0.5f, 0.5f).setFrom(0f).setRecursive(false);
		LeanTween.delayedCall(0.3f, Game.UI.PlayWhooshSound);

        if (info.button0.NotNullOrEmpty())
        {
            // Only these two keys get the sticker colour and the icon; every other case hides the
            // icon.
            if (info.button0 == "GAME/FACEBOOK_CONNECT"
                || info.button0 == "GAME/FACEBOOK_LINK")
		    {
                m_button0.SetStickerColor(UIDefines.FACEBOOK_COLOR);
                m_button0Icon.gameObject.SetActive(true);
		    }
            else
            {
			    m_button0Icon.gameObject.SetActive(false);
            }
        }
		else
        {
			m_button0Icon.gameObject.SetActive(false);
        }

		if (info.isMoreInfo)
		{
			m_button1.SetStickerColor(UIDefines.FACEBOOK_COLOR);
		}

        m_eventBanner.SetActive(info.isEvent);

	}

	void EnableButtons()
	{
		m_button0.interactable = true;
        m_button1.interactable = true;
		m_button2.interactable = true;
	}

	void DisableButtons()
	{
		m_button0.interactable = false;
        m_button1.interactable = false;
		m_button2.interactable = false;
	}

	/// <summary>
	/// The box slides 850 units down and fades out while the camera offset returns to its saved
	/// value. OnScaleOut runs when the 0.4 s move ends.
	/// </summary>
	void Dismiss()
	{
		LeanTween.move(m_dialogBox, new Vector2(m_originalPosition.x, m_originalPosition.y - 850.0f), 0.4f).setEase(LeanTweenType.easeInQuint).setOnComplete(OnScaleOut);
		LeanTween.alpha(GetComponent<RectTransform>(), 0.0f, 0.5f).setRecursive(false);
		Game.UI.PlayWhooshOutSound();
		Game.Camera.SetupPassageOffset(m_previousOffset);
		DisableButtons();
        Game.UI.EnableTitleButtons();
	}

	internal void UpdateDialogs()
	{
		if(IsDialogsOnStack() && CanShowDialog() && !IsShowingDialog())
		{
			PopDialog();
		}
	}
	
	private bool IsDialogsOnStack()
	{
		return m_dialogStack.Count > 0;
	}

	/// <summary>
	/// A queued dialog is set up directly, with no new offset save. Otherwise the dialog hides and
	/// drops its image references.
	/// </summary>
	void OnScaleOut()
	{
		if (!PopDialog())
		{
		    gameObject.SetActive(false);
            m_dialogImageBody.texture = null;
            m_dialogImageTop.sprite = null;
		}
	}
	
	/// <summary>
	/// The front entry is shown before it is removed. Returns whether anything was shown.
	/// </summary>
	private bool PopDialog()
	{
		if(IsDialogsOnStack())
		{
			SetUpButton(m_dialogStack[0]);
			m_dialogStack.RemoveAt(0);
			return true;
		}
		return false;
	}
}
