/*
 * Extends Unity's Button with a physical press look: on press, an optional mechanical backing
 * image swaps to a pressed sprite and shrinks, while a sticker image darkens and scales down by a
 * fixed pixel amount. Release reverses both. The sticker colour comes from the current theme and
 * the button's colour type. It is reapplied on enable and, once Init has subscribed, on each theme
 * change. Back buttons join a shared stack while enabled, and only the newest one answers Escape.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : Button
{
	[SerializeField]
	private bool m_isMechanicalButton = true;

	[SerializeField]
	private Image m_unpressedButton;

	[SerializeField]
	private Image m_sticker;

	[SerializeField]
	private Sprite m_pressedSprite;

	[SerializeField]
	private Sprite m_unPressedSprite;

	[SerializeField]
	private bool m_isBackButton;

	[SerializeField]
	private ThemeTemplate.ButtonColorType m_colorType;

	private RectTransform m_rectTrans;

	private float m_timer;

	/// <summary>
	/// Pixels taken off each side of the rect when pressed; Init turns this into per-axis scale
	/// factors.
	/// </summary>
	private float m_fullDownReduction = 10f;

	/// <summary>
	/// Scale used for the pressed state. For a 200×100 rect it is (190/200, 90/100) = (0.95, 0.9).
	/// </summary>
	private Vector2 m_fullDownScale;

	private Sprite m_originalSticker;

	/// <summary>
	/// Makes Init run only once. OnDestroy also checks it before unsubscribing from theme changes.
	/// </summary>
	private bool m_buttonInitialized;

	private Color m_stickerColor;

	/// <summary>
	/// Set by DisableButton and cleared by EnableButton and Init, so that SetButtonUnpressed keeps
	/// a disabled sticker grey.
	/// </summary>
	private bool m_disabled;

	public bool IsBackButton
	{
        get
        {
            return this.m_isBackButton;
        }
        set
        {
            this.m_isBackButton = value;
        }
	}

	protected override void Awake()
	{
		base.Awake();
		// Theme and save singletons under Game are only touched in play mode, not when the editor
		// runs Awake.
		if (Application.isPlaying)
		{
			this.Init();
		}
	}

	private void OnThemeChanged(ThemeTemplate theme)
	{
		this.SetThemeColor(theme);
	}

	public void SetButtonType(ThemeTemplate.ButtonColorType type)
	{
		this.m_colorType = type;
		this.SetThemeColor(Game.Inventory.CurrentTheme);
	}

	public void SetLocalizedText(string key)
	{
		Text componentInChildren = base.GetComponentInChildren<Text>();
		if (componentInChildren != null)
		{
			componentInChildren.SetLocalisionTerm(key);
		}
	}

	private void SetThemeColor(ThemeTemplate theme)
	{
		// UNCHANGED keeps the sticker's authored colour. EVENT takes the live event colour, or
		// SUBTLE from the current inventory theme (not the passed theme) when no event is live.
		if (this.m_colorType != ThemeTemplate.ButtonColorType.UNCHANGED)
		{
			if (this.m_colorType == ThemeTemplate.ButtonColorType.EVENT)
			{
				if (Game.LiveEvents.IsEventLive())
				{
					this.m_stickerColor = Game.LiveEvents.GetEventColor();
				}
				else
				{
					this.m_stickerColor = Game.Inventory.CurrentTheme.GetButtonColor(ThemeTemplate.ButtonColorType.SUBTLE);
				}
			}
			else
			{
				this.m_stickerColor = theme.GetButtonColor(this.m_colorType);
			}
			this.m_sticker.color = this.m_stickerColor;
		}
	}

	public void SetStickerColor(Color color)
	{
		this.m_stickerColor = color;
		this.m_sticker.color = this.m_stickerColor;
	}

	public void Init()
	{
		// Later calls, including those from EnableButton, do nothing, so the subscription is never
		// added twice.
		if (!this.m_buttonInitialized)
		{
			this.m_rectTrans = base.GetComponent<RectTransform>();
			// The rect size must already be non-zero here, since both axes divide by it.
			this.m_fullDownScale = new Vector2((this.m_rectTrans.rect.width - this.m_fullDownReduction) / this.m_rectTrans.rect.width, (this.m_rectTrans.rect.height - this.m_fullDownReduction) / this.m_rectTrans.rect.height);
			if (this.m_sticker.NotNull())
			{
				this.m_originalSticker = this.m_sticker.sprite;
				// The authored sticker colour becomes the base that pressing darkens and enabling
				// restores.
				this.m_stickerColor = this.m_sticker.color;
			}
			this.m_buttonInitialized = true;
			// Only themed buttons listen for theme changes.
			if (this.m_colorType != ThemeTemplate.ButtonColorType.UNCHANGED)
			{
				Game.Inventory.OnThemeChangedAction += new Action<ThemeTemplate>(this.OnThemeChanged);
			}
			this.m_disabled = false;
		}
	}

	private void Update()
	{
		if (this.m_isBackButton)
		{
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			// Escape only counts when no fade is showing, the challenge title is interactable,
			// this is the most recently enabled back button, and no rewarded video is playing.
			if (Input.GetKeyDown(KeyCode.Escape) && !Game.UI.Fader.gameObject.activeSelf && Game.UI.ChallengeTitle.IsInteractable() && Game.UI.BackButtonStack[Game.UI.BackButtonStack.Count - 1] == this && !Game.AdManager.IsShowingRewardedVideo())
			{
				// Sends a submit event so the click goes through Button's normal submit handling.
				ExecuteEvents.Execute<ISubmitHandler>(base.gameObject, eventData, ExecuteEvents.submitHandler);
			}
		}
	}

	public void Click()
	{
		if (this.IsInteractable())
		{
			Sound.Play("uiButtonClick", 1f, null, 0f, null, false, false);
		}
	}

	public void ButtonUp()
	{
		if (this.IsInteractable())
		{
			this.SetButtonUnpressed();
			Sound.Play("uiButtonUp", 1f, null, 0f, null, false, false);
		}
	}

	public void ButtonDown()
	{
		if (this.IsInteractable())
		{
			this.SetButtonPressed();
			Sound.Play("uiButtonDown", 1f, null, 0f, null, false, false);
		}
	}

	public void RetractButton()
	{
		// Leaves the button stuck in the pressed look and non-interactable until ProtrudeButton
		// restores it.
		this.m_unpressedButton.sprite = this.m_pressedSprite;
		this.m_unpressedButton.rectTransform.sizeDelta = new Vector2(0f, 0f);
		this.m_timer = 0f;
		this.m_sticker.color = this.m_stickerColor * UIDefines.DARKENED;
		this.m_sticker.transform.SetLocalScale2D(this.m_fullDownScale);
		base.interactable = false;
	}

	public bool ButtonEnabled
	{
		get
		{
			return base.interactable;
		}
		set
		{
			if (value)
			{
				this.EnableButton();
			}
			else
			{
				this.DisableButton();
			}
		}
	}

	public void DisableButton()
	{
		this.m_sticker.color = Color.grey;
		this.m_disabled = true;
		base.interactable = false;
	}

	public void EnableButton()
	{
		// Init captures the sticker colour first if that has not happened yet.
		this.Init();
		this.m_sticker.color = this.m_stickerColor;
		base.interactable = true;
		this.m_disabled = false;
	}

	public void ProtrudeButton()
	{
		this.m_unpressedButton.sprite = this.m_unPressedSprite;
		this.m_unpressedButton.rectTransform.sizeDelta = new Vector2(40f, 40f);
		this.m_timer = 0f;
		this.m_sticker.color = this.m_stickerColor;
		this.m_sticker.transform.localScale = Vector3.one;
		base.interactable = true;
	}

	public void SetButtonUnpressed()
	{
		if (this.m_isMechanicalButton)
		{
			this.m_unpressedButton.sprite = this.m_unPressedSprite;
			this.m_unpressedButton.rectTransform.sizeDelta = new Vector2(40f, 40f);
			this.m_unpressedButton.transform.SetLocalScale2D(Vector2.one);
		}
		// A disabled button keeps its grey sticker after release instead of returning to the theme
		// colour.
		if (!this.m_disabled)
		{
			this.m_sticker.color = this.m_stickerColor;
		}
		else
		{
			this.m_sticker.color = Color.gray;
		}
		this.m_sticker.transform.localScale = Vector3.one;
	}

	private void SetButtonPressed()
	{
		if (this.m_isMechanicalButton)
		{
			this.m_unpressedButton.sprite = this.m_pressedSprite;
			this.m_unpressedButton.rectTransform.sizeDelta = new Vector2(0f, 0f);
			this.m_unpressedButton.transform.SetLocalScale2D(this.m_fullDownScale);
		}
		this.m_sticker.color = this.m_stickerColor * UIDefines.DARKENED;
		this.m_sticker.transform.SetLocalScale2D(this.m_fullDownScale);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (Application.isPlaying)
		{
			if (this.m_isBackButton && Game.UI.NotNull())
			{
				// Added at the end, so the Escape check in Update sees the most recently enabled
				// back button as the last element.
				Game.UI.BackButtonStack.Add(this);
			}
			this.SetThemeColor(Game.Inventory.CurrentTheme);
			// Every re-enable starts from the released look, whatever state the button was left
			// in.
			this.SetButtonUnpressed();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (Application.isPlaying && this.m_isBackButton)
		{
			Game.UI.BackButtonStack.Remove(this);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.m_buttonInitialized)
		{
			Game.Inventory.OnThemeChangedAction -= new Action<ThemeTemplate>(this.OnThemeChanged);
		}
	}
}
