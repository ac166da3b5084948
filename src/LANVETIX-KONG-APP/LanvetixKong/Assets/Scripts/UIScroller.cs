/*
 * Drives the character-select screen: it positions the two scrolling page backings, shows the
 * per-set extras (rare label, premium purchase panels, custom-character rename and unlock
 * progress), runs the theme browser with its slide-in info panel, and steps through the customize
 * and unlock tutorial hints. Update recomputes m_inFlight every frame from the live character
 * entities, and most button handlers refuse to act while it is true. Callers queue a jump to a
 * theme or theme bundle with SetSkipToThemeBundle or SetSkipToTheme, and the next Show consumes
 * that request. ShowThemeInfo and HideThemeInfo share the panel's original position and two flags
 * that DestroyThemeInfoTween resets when a tween ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIScroller : MonoBehaviour
{
    /// <summary>
    /// Page backings. SetPos and SetPageTexture index into this array, while SetNextPageTexture
    /// only compares entries 0 and 1, treating them as the on-screen and off-screen pages.
    /// </summary>
    [SerializeField] private UICharacterSelectBacking[] m_rects;
    [SerializeField] private GameObject m_retakeIcon;
    [SerializeField] private RectTransform m_customizeButtonsHolder;
    [SerializeField] private UIButton m_customizeButton;
    [SerializeField] private GameObject m_customizeButtonText;
    [SerializeField] private GameObject m_customizeButtonLogo;
    [SerializeField] private UIButton m_unlockButton;
    [SerializeField] private GameObject m_unlockInfo;
    [SerializeField] private Image m_progressFill;
    [SerializeField] private InputField m_setRenameField;
    [SerializeField] private Text m_accCount;
    /// <summary>
    /// Entry i labels the accessory requirement of custom slot i + 1 (see SetupMilestoneValues).
    /// </summary>
    [SerializeField] private Text[] m_unlockMilestones;
    [SerializeField] private Text m_themeTitle;
    [SerializeField] private Text m_themeStatus;
    [SerializeField] private Text m_rareText;
    [SerializeField] private UIDotNavigation m_dots;
    [SerializeField] private RectTransform m_premiumInfo;
    [SerializeField] private Text m_premiumCost;
    [SerializeField] private RectTransform m_earthComboInfo;
    [SerializeField] private Text m_earthComboDescription;
    [SerializeField] private Text m_earthCost;
    [SerializeField] private Text m_themeDesc;
    [SerializeField] private Text m_themePrice;
    [SerializeField] private GameObject m_themeInPrizeMachineText;
    [SerializeField] private GameObject m_themePurchaseButton;
    [SerializeField] private GameObject m_themeSelect;
    [SerializeField] private GameObject m_slingToSelect;
    [SerializeField] private GameObject m_singleTheme;
    [SerializeField] private GameObject m_themeBundle;
    [SerializeField] private Text m_themeBundleDesc;
    [SerializeField] private GameObject m_themeInfo;
    [SerializeField] private GameObject m_themeHint;
    [SerializeField] private Text m_themeHintText;
    [SerializeField] private GameObject m_themeBonus;
    [SerializeField] private Text m_themeBundleBonusCoins;
    [SerializeField] private GameObject m_newTheme;
    [SerializeField] private GameObject m_customizeHint;
    [SerializeField] private GameObject m_customizeHintBlocker;
    [SerializeField] private GameObject m_customizeHint1;
    [SerializeField] private GameObject m_customizeHint2;
    [SerializeField] private GameObject m_unlockHint1;
    [SerializeField] private GameObject m_unlockHint2;
    [SerializeField] private GameObject m_customizeDarkness;
    [SerializeField] private GameObject m_earthBundlePriceButton;
    [SerializeField] private GameObject m_earthBundleMoreInfoButton;
    [SerializeField] private GameObject m_earthBundleBackButton;

    private TouchScreenKeyboard m_keyboard;

    /// <summary>
    /// Rest position of the theme info panel, captured in Awake. The show and hide tweens move the
    /// panel between this point and a point 700 units below it.
    /// </summary>
    private Vector2 m_themeInfoOriginalPos;
    /// <summary>
    /// Set while the show tween is running and cleared when it completes. OnCustomize and OnUnlock
    /// refuse to act while it is true.
    /// </summary>
    private bool m_showingThemeInfo = false;
    /// <summary>
    /// Set while the hide tween is running. When that tween completes, DestroyThemeInfoTween
    /// deactivates the panel only if this flag is still set.
    /// </summary>
    private bool m_hidingThemeInfo = false;

    public UIButton m_buttonLeft;
    public UIButton m_buttonRight;
    public UIButton m_buttonThemeLeft;
    public UIButton m_buttonThemeRight;
    public UIButton m_photoButton;

    public UIDotNavigation Dots
    {
        get { return m_dots; }
    }

    private void Awake()
    {
        // The position must be captured before OnThemeChanged runs, because that call can start a
        // tween that moves the panel relative to this value.
        m_themeInfoOriginalPos = new Vector2(m_themeInfo.transform.localPosition.x, m_themeInfo.transform.localPosition.y);

        OnThemeChanged(Game.Inventory.CurrentTheme);

        m_customizeButtonText.SetActive(false);
        // The customize button starts in its "open customize" look: logo sticker colour, no text.
        // OnCustomize switches between this look and the back-button look.
        m_customizeButton.SetStickerColor(ColorDefines.KONG_ME_BACKING);
    }

    /// <summary>
    /// Starts true, so the guarded handlers stay blocked until the first Update has checked the
    /// characters.
    /// </summary>
    bool m_inFlight = true;
    private void Update()
    {
        // Recomputed from scratch each frame. It becomes true as soon as any regular or custom
        // character is detached or grabbed, and the scan of a group stops at the first such
        // character.
        m_inFlight = false;
        List<EntityBase>.Enumerator enumerator;
        if (Game.Entities.GetActiveEntities("character", out enumerator))
        {
            while (enumerator.MoveNext())
            {
                CharacterBase character = enumerator.Current as CharacterBase;
                if (!character.IsAttached || character.IsGrabbed)
                {
                    m_inFlight = true;
                    break;
                }
            }
        }

        if (Game.Entities.GetActiveEntities("characterCustom", out enumerator))
        {
            while (enumerator.MoveNext())
            {
                CharacterBase character = enumerator.Current as CharacterBase;
                if (!character.IsAttached || character.IsGrabbed)
                {
                    m_inFlight = true;
                    break;
                }
            }
        }

        // Escape acts only when no other screen has registered a back handler. m_transitioningOut
        // makes the return to the title happen once, until Show clears the flag again.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Game.UI.BackButtonStack.Count == 0)
            {
                // An open theme hint is closed on any Escape press, even when the return to the
                // title is blocked by a character in flight.
                if (m_themeHint.NotNull() && m_themeHint.activeSelf)
                {
                    m_themeHint.SetActive(false);
                }

                if (!m_inFlight && !m_transitioningOut)
                {
                    GoBackToTitle();
                    m_transitioningOut = true;
                }
            }
        }

        // Only the page arrows follow the flight state here. The theme arrows and the photo button
        // are not changed.
        m_buttonLeft.interactable = !m_inFlight;
        m_buttonRight.interactable = !m_inFlight;
    }

    public void OnClickThemeUnlock()
    {
        // get the theme that we'll use as the backing template
        ThemeTemplate data = Game.Inventory.CurrentTheme;

        Game.Offers.AcceptCurrentOffer();
    }

    /// <summary>
    /// Leaving a theme preview restores the theme the player actually has selected and redraws the
    /// theme panel from it before the pending offer is dropped.
    /// </summary>
    public void OnClickBackFromTheme()
    {
        Game.Inventory.SetThemeToSelected();
        OnThemeChanged(Game.Inventory.CurrentTheme);
        Game.Offers.ClearCurrentOffer();
    }

    bool m_transitioningOut = false;

    /// <summary>
    /// Restores the selected theme before leaving, so a theme that was only being previewed does
    /// not stay current on the title screen.
    /// </summary>
    public void GoBackToTitle()
    {
        Game.Inventory.SetThemeToSelected();
        Game.UI.ToTitle();
        Game.Offers.ClearCurrentOffer();
    }


    public virtual void Show()
    {
        gameObject.SetActive(true);

        ShowRetakeIcon(false);

        if (Game.Inventory.GetNumUnlockedThemes(true)>=2 || Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenThemes"))
        {
            m_themeSelect.SetActive(true);
            OnThemeChanged(Game.Inventory.CurrentTheme);
        }
        else
        {
            m_themeSelect.SetActive(false);
        }

        UIButton arrow2 = m_buttonRight;
        {
            // The page arrows are enabled only when more than one set can be browsed. Update
            // overwrites both values each frame from the flight state.
            bool bNavigationEnabled = (Game.Level.CharSelect.GetNumAvailable() > 1);

            m_buttonLeft.interactable = bNavigationEnabled;
            arrow2.interactable = bNavigationEnabled;
        }

        // The free-theme prompt takes priority over the normal theme hint, and acknowledging it
        // here means it is shown once per offer.
        if (Game.Inventory.UnlockedCharacters.Count >= 3 && Game.Offers.ShouldShowFreeThemePrompt())
        {
            OfferManager.ThemeOffer themeOffer = Game.Offers.GetCurrentFreeTheme();

            m_themeSelect.SetActive(true);
            m_themeHint.SetActive(true);

            m_themeHintText.text = string.Format(StringTable.Localise("GAME/FREE_THEME_HINT"), StringTable.Localise(themeOffer.m_theme.DisplayName));

            Game.Offers.AcknowledgeFreeTheme();
        }
        else if (m_themeHint != null && this.m_skipToThemeBundle == false && this.m_skipToTheme == false)
        {
            if (this.NeedsThemeHint())
            {
                m_themeSelect.SetActive(true);                
                m_themeHint.SetActive(true);
                m_themeHintText.text = StringTable.Localise("GAME/THEME_HINT");
            }
            else
            {
                m_themeHint.SetActive(false);
            }
        }

        m_slingToSelect.SetActive(!m_themeSelect.activeSelf);

        UpdateNewThemeBadge();

        m_transitioningOut = false;

        // A jump runs only when exactly one of the two theme skip flags is set and the character
        // selector is not skipping to a custom or premium set. The flag is cleared before the
        // jump, so it happens only once.
        if (this.m_skipToThemeBundle && !Game.Level.CharSelect.SkippingToCustom && !Game.Level.CharSelect.SkippingToPremium && !this.m_skipToTheme)
        {
            this.m_skipToThemeBundle = false;
            this.SkipToThemeBundle();
        }
        else if (this.m_skipToTheme && !Game.Level.CharSelect.SkippingToCustom && !Game.Level.CharSelect.SkippingToPremium && !this.m_skipToThemeBundle)
        {
            this.m_skipToTheme = false;
            this.SkipToTheme(this.m_skipToThemeID);
        }

        // The character selector's skip requests are cleared after they have been read above, so
        // they only influence this one Show.
        Game.Level.CharSelect.SetSkipToEarthBundle(false);
        Game.Level.CharSelect.SetSkipToPremium(false);
        Game.Level.CharSelect.SetSkipToCustom(false);
    }

    /// <summary>
    /// Requires strictly more unlocked characters than the threshold. The hint also stops once the
    /// themes have been seen, or while a premium or custom skip is in progress.
    /// </summary>
    private bool NeedsThemeHint()
    {
        return Game.Inventory.UnlockedCharacters.Count > HintDefines.NUM_UNLOCKS_FOR_THEME_HINT &&
            !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenThemes") && !Game.Level.CharSelect.SkippingToPremium && !Game.Level.CharSelect.SkippingToCustom;
    }
    public void ShowRetakeIcon(bool visible = true)
    {
        m_retakeIcon.SetActive(visible);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// distance is measured in page widths. For example, distance -1 with a 1080-wide page gives x
    /// = -1080; the vertical position is kept.
    /// </summary>
    public void SetPos(int index, float distance)
    {
        float offset = distance * m_rects[index].Transform.sizeDelta.x; ;
        m_rects[index].Transform.anchoredPosition = new Vector2(offset, m_rects[index].Transform.anchoredPosition.y);
    }

    internal void SetPremiumPanelPos(float distance)
    {
    }

    void ShowCustomizeTutorial1()
    {
        m_customizeHint1.SetActive(true);
        m_customizeDarkness.SetActive(true);
        Sound.Play("uiButtonPop");
    }

    public void ShowCustomizeTutorial2()
    {
        m_customizeHint1.SetActive(false);
        m_customizeHint2.SetActive(true);
        m_customizeHintBlocker.SetActive(false);
        Sound.Play("uiButtonPop");
    }

    void HideCustomizeHints()
    {
        m_customizeHint.SetActive(false);
        m_customizeHintBlocker.SetActive(false);
        m_customizeDarkness.SetActive(false);
        m_customizeHint1.SetActive(false);
        m_customizeHint2.SetActive(false);
        m_unlockHint1.SetActive(false);
        m_unlockHint2.SetActive(false);
    }

    CharacterSet m_currentSet;
    /// <summary>
    /// Called when the visible page changes. It stores the set, which SetUpPremiumPurchases reads,
    /// then refreshes the dots, the name field, the rare label, the premium panels and the
    /// custom-only widgets.
    /// </summary>
    internal void SetPage(int page, CharacterSet set)
    {
        m_currentSet = set;
        bool isCustom = m_currentSet.NotNull() && m_currentSet.Occurence == CharacterTemplate.OccurenceType.CUSTOM;

        // The first time a custom set is shown, the hint overlay and input blocker go up and
        // scrolling stops. The first hint step then appears after 0.5 seconds.
        bool showTutorial = isCustom && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE);
        if (showTutorial)
        {
            HideCustomizeHints();
            m_customizeHint.SetActive(true);
            m_customizeHintBlocker.SetActive(true);

            Game.Level.CharSelect.StopScrolling();
            LeanTween.delayedCall(0.5f, ShowCustomizeTutorial1);
        }

        if (m_dots.NotNull())
        {
            m_dots.SetSelectedPage(page);
        }

        if (m_setRenameField.NotNull())
        {
            m_setRenameField.text = m_currentSet.GetDisplayName();
        }

        // Rare and seasonal sets share the same "rare" label.
        if (m_currentSet.Occurence == CharacterTemplate.OccurenceType.RARE || m_currentSet.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
        {
            m_rareText.SetLocalisionTerm(TermDefines.RARE);
            m_rareText.gameObject.SetActive(true);
        }
        else
        {
            m_rareText.gameObject.SetActive(false);
        }

        SetUpPremiumPurchases();

        if (isCustom)
        {
            // The unlock progress is shown only while some custom slots are still locked. The
            // unlock button itself also waits until the unlock tutorial has been completed.
            bool unlockInfoShown = Game.CustomCharacters.GetNumLockedCustoms() > 0;
            m_unlockInfo.SetActive(unlockInfoShown);
            m_unlockButton.transform.parent.gameObject.SetActive(unlockInfoShown && Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE_UNLOCK));

            if (unlockInfoShown)
            {
                // Accessories given at the start are not counted. For example, 12 unlocked minus 2
                // starting gives 10; with 20 required for the third custom slot, the fill is 10 /
                // 20 = 0.5 and the label shows 10.
                int numAccessories = Game.CustomCharacters.GetNumUnlockedAccessories() - Game.UI.Customize.StartingAccessoriesToGive;
                m_progressFill.fillAmount = (float)numAccessories / (float)Game.CustomCharacters.GetAccessoriesRequiredForSlot(CustomCharacterManager.CustomCharacterSlot.CUSTOM_3);
                m_accCount.text = numAccessories.ToString();

                SetupMilestoneValues();
            }
        }

        // The customize buttons and renaming are only available on a custom set.
        m_customizeButtonsHolder.gameObject.SetActive(isCustom);
        m_setRenameField.interactable = isCustom;
    }

    /// <summary>
    /// For Persian, the typed text is upper-cased and then converted. Other right-to-left languages
    /// get the RTL fix first and are upper-cased afterwards. All other languages are stored exactly
    /// as typed.
    /// </summary>
    public void OnRenameCustomSet()
    {
        if (LocalizationManager.CurrentLanguageCode == "fa" || LocalizationManager.CurrentLanguage == "Persian") //Farsi characters
        {
            m_setRenameField.text = System.Collections.Fa.faConvert(m_setRenameField.text.ToUpper());
        }
        else if (LocalizationManager.IsRight2Left)
        {
            m_setRenameField.text = I2.Loc.LocalizationManager.ApplyRTLfix(m_setRenameField.text).ToUpper();
        }
        Game.CustomCharacters.SetCustomSetName(m_setRenameField.text);
    }

    /// <summary>
    /// Milestone i shows the requirement for slot i + 1 and stays visible only while fewer
    /// accessories than that requirement are unlocked. For example, with 8 unlocked and
    /// requirements 5, 10 and 20, the first label is hidden and the other two are shown.
    /// </summary>
    public void SetupMilestoneValues()
    {
        for (int i = 0; i < m_unlockMilestones.Length; ++i)
        {
            int numAccs = Game.CustomCharacters.GetNumUnlockedAccessories();
            int reqAccs = Game.CustomCharacters.GetAccessoriesRequiredForSlot((CustomCharacterManager.CustomCharacterSlot)(i + 1));

            m_unlockMilestones[i].gameObject.SetActive(numAccs < reqAccs);
            m_unlockMilestones[i].text = reqAccs.ToString();
        }
    }

    public void HideMilestoneValues()
    {
        for (int i = 0; i < m_unlockMilestones.Length; ++i)
        {
            m_unlockMilestones[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the premium or earth panel and the customize buttons under the backing of this page,
    /// so they scroll with it. Passing false keeps their local layout rather than their world
    /// position.
    /// </summary>
    internal void SetPageTexture(int pageIndex, CharacterSet currentSet)
    {
        if (currentSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM)
        {
            if (currentSet.IsCharacterInSet("magicOrb"))
            {
                m_premiumInfo.SetParent(m_rects[pageIndex].transform, false);
            }
            else if (currentSet.IsCharacterInSet("earth"))
            {
                m_earthComboInfo.SetParent(m_rects[pageIndex].transform, false);
            }
        }
        m_rects[pageIndex].SetBacking(currentSet);
        if (currentSet.Occurence == CharacterTemplate.OccurenceType.CUSTOM)
        {
            m_customizeButtonsHolder.SetParent(m_rects[pageIndex].transform, false);
        }
    }

    /// <summary>
    /// The backing whose x offset is farther from the centre is treated as off screen and gets the
    /// next set. If both offsets are equal, entry 0 is used.
    /// </summary>
    private void SetNextPageTexture(CharacterSet nextSet)
    {
        // We'll swap the textures of the pages off screen
        UICharacterSelectBacking nextBacking = m_rects[0];
        if (Mathf.Abs(m_rects[1].Transform.localPosition.x) > Mathf.Abs(m_rects[0].Transform.localPosition.x))
        {
            nextBacking = m_rects[1];
        }

        nextBacking.SetBacking(nextSet);
    }

    /// <summary>
    /// Purchases are ignored while a character is in flight or the customize screen is open.
    /// </summary>
    public void OnBuyPremium()
    {
        if (!m_inFlight && !Game.UI.Customize.IsShowing())
        {
            Game.Offers.BuyRandomBundle();
        }
    }

    public void OnBuyEarth()
    {
        if(!m_inFlight && !Game.UI.Customize.IsShowing())
        {
            Game.Offers.BuyEarthBundle();
        }
    }

    private const float MATTYS_MAGIC_EIGHTY = 80f;

    /// <summary>
    /// The share text is filled in through the ref argument, and OnScreenieComplete later passes it
    /// to the photo dialog together with the captured texture.
    /// </summary>
    public void TakeScreenie()
    {
        if (!m_inFlight && !Game.UI.Customize.IsShowing())
        {
            ShowRetakeIcon(true);
            Game.UI.DoPhotoFlash();
            Game.Level.CharSelect.TakeScreenie(ref m_shareString, OnScreenieComplete);
        }
    }

    /// <summary>
    /// Opening the legal info replaces the price and more-info buttons with a back button.
    /// EarthBundleMoreInfoDismiss swaps them back.
    /// </summary>
    public void EarthBundleMoreInfo()
    {
        if (!m_inFlight)
        {
            Game.UI.EarthLegal.Show();
            Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL);

            m_earthBundleBackButton.SetActive(true);
            m_earthBundlePriceButton.SetActive(false);
            m_earthBundleMoreInfoButton.SetActive(false);
            
        }
    }
    public void EarthBundleMoreInfoDismiss()
    {
        if (!m_inFlight)
        {
            Game.UI.EarthLegal.Dismiss();

            m_earthBundleBackButton.SetActive(false);
            m_earthBundlePriceButton.SetActive(true);
            m_earthBundleMoreInfoButton.SetActive(true);
        }
    }
    void HideEntities()
    {
    }

    void OnScreenieComplete(RenderTexture tex)
    {
        Game.UI.PhotoDialog.Show(tex, m_shareString, UI.ShareLocation.CHAR_SELECT);
    }

    /// <summary>
    /// The purchase reaction runs only while this screen is in the active hierarchy. The character
    /// selector is told 0.6 seconds after the title screen has been told.
    /// </summary>
    public void OnPurchasedRandom()
    {
        if (gameObject.activeInHierarchy)
        {
            Game.UI.Title.OnPurchasedBundle();

            LeanTween.delayedCall(0.6f, RandomBundlePurchase1);
        }
    }

    void RandomBundlePurchase1()
    {
        Game.Level.CharSelect.OnPurchasePremiumCharacter();
    }

    /// <summary>
    /// Both premium panels are hidden first, then at most one is shown again: the one matching the
    /// current premium set, and only while its character is still locked.
    /// </summary>
    private void SetUpPremiumPurchases()
    {
        bool prompt = false;

        m_premiumInfo.gameObject.SetActive(false);
        m_earthComboInfo.gameObject.SetActive(false);

        string magicOrbCost = Game.StoreManager.GetProductPriceById("com.torlavan.sling.random");
        string earthCost = Game.StoreManager.GetProductPriceById("com.torlavan.sling.earth");

        if (m_currentSet.NotNull() && m_currentSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM)
        {
            if (m_currentSet.IsCharacterInSet("magicOrb"))
            {
                prompt = !Game.Inventory.IsCharacterUnlocked("magicOrb");
                m_premiumInfo.gameObject.SetActive(prompt);

                // "---" stands in when the store returns no price, for example before product data
                // is available.
                if (magicOrbCost.NotNullOrEmpty())
                {
                    m_premiumCost.text = magicOrbCost;
                }
                else
                {
                    m_premiumCost.text = "---";
                }
            }
            else if (m_currentSet.IsCharacterInSet("earth"))
            {
                prompt = !Game.Inventory.IsCharacterUnlocked("earth");
                m_earthComboInfo.gameObject.SetActive(prompt);

                m_earthComboDescription.text = StringTable.Localise("GAME/EARTH_COMBO_DESC_GOOGLE");

                if (earthCost.NotNullOrEmpty())
                {
                    m_earthCost.text = earthCost;
                }
                else
                {
                    m_earthCost.text = "---";
                }
            }
        }
    }

    private bool m_skipToThemeBundle;
    private bool m_skipToTheme;
    private string m_skipToThemeID;

    private void SkipToThemeBundle()
    {
        OfferManager.ThemeOffer bundleOffer = Game.Offers.SelectThemeBundleOffer();
        OnThemeOfferChanged(bundleOffer);
    }

    /// <summary>
    /// An unknown theme id yields no offer, and the theme panel is then left unchanged.
    /// </summary>
    private void SkipToTheme(string themeID)
    {
        OfferManager.ThemeOffer offer = Game.Offers.SelectThemeOffer(themeID);
        if (offer.NotNull())
        {
            this.OnThemeOfferChanged(offer);
        }
    }

    public void OnClickNextTheme()
    {
        if (!m_inFlight && !Game.UI.Customize.IsShowing())
        {
            // Steps one offer forward in the offer list and shows it. Any open photo dialog is
            // closed so it does not cover the theme panel.
            OfferManager.ThemeOffer themeOffer = Game.Offers.SelectNextThemeOffer( 1);
            OnThemeOfferChanged(themeOffer);

            if (Game.UI.PhotoDialog.IsOpen())
            {
                Game.UI.PhotoDialog.Hide(false);
            }

            // once the user has opened up the theme list, stop showing the promo and consider it "free"
            if (m_themeHint != null && m_themeHint.activeSelf)
            {
                m_themeHint.SetActive(false);
                Game.Save.FirstTimeEvents.RegisterTutorialEvent("seenThemes");
            }
        }
    }

    public void OnClickPrevTheme()
    {
        if (!m_inFlight && !Game.UI.Customize.IsShowing())
        {
            OfferManager.ThemeOffer themeOffer = Game.Offers.SelectNextThemeOffer( -1);
            OnThemeOfferChanged(themeOffer);

            if (Game.UI.PhotoDialog.IsOpen())
            {
                Game.UI.PhotoDialog.Hide(false);
            }
        }
    }

    /// <summary>
    /// The offer is marked viewed before anything else, so the "new theme" badge refreshed later
    /// already excludes it. An offer with a theme is shown as a single theme; an offer without one
    /// is shown as a bundle.
    /// </summary>
    private void OnThemeOfferChanged(OfferManager.ThemeOffer themeOffer)
    {
        themeOffer.SetViewed();

        if (themeOffer.m_theme.NotNull())
        {
            this.OnThemeChanged(themeOffer.m_theme);
        }
        else
        {
            this.ShowThemeInfo();

			m_themeStatus.gameObject.SetActive(false);
            m_themeTitle.SetLocalisionTerm("GAME/SPECIAL");

            m_themeBundle.SetActive(true);
            m_singleTheme.SetActive(false);

            m_themeBonus.SetActive(false);

            // set the price
            m_themePrice.text = Game.StoreManager.GetProductPriceById(themeOffer.ProductId);

            // build the bundle name from the code and bundles
            string[] bundledThemeNames = new string[themeOffer.m_bundledThemes.Length];
            for (int t = 0; t < themeOffer.m_bundledThemes.Length; t++)
            {
                if (themeOffer.m_bundledThemes[t].NotNull())
                {
                    // The "_LOWER" suffix selects a separate localisation term for the theme's
                    // name.
                    string displayName = themeOffer.m_bundledThemes[t].DisplayName + "_LOWER";
          
                    bundledThemeNames[t] = StringTable.Localise(displayName);
                }
            }

            // The string array is passed as the format arguments, so the bundled names fill {0},
            // {1} and so on in order.
            string desc = string.Format(StringTable.Localise("THEME/BUNDLE_DESC_2"), bundledThemeNames);

            m_themeBundleDesc.text = desc;

            m_themeBundleBonusCoins.text = themeOffer.m_coinReward.ToString();

            this.UpdateNewThemeBadge();
        }
    }

    private void UpdateNewThemeBadge()
    {
        if (m_newTheme != null)
        {
            m_newTheme.SetActive(Game.Offers.HasUnviewedThemes());
        }
    }

    /// <summary>
    /// The unlock, trial and override checks use the inventory's current theme, while the title,
    /// colour, description and price come from the theme argument. Unlocked or overridden themes
    /// hide the info panel; any other theme slides it in with the locked status and price.
    /// </summary>
    private void OnThemeChanged(ThemeTemplate theme)
    {
        if (theme != null)
        {
            m_themeTitle.SetLocalisionTerm(theme.DisplayName);
            if (Game.Inventory.IsThemeUnlocked(Game.Inventory.CurrentTheme))
            {
                if (Game.LiveEvents.IsTrialItem(Game.Inventory.CurrentTheme.Id))
                {
                    m_themeStatus.gameObject.SetActive(true);
                    m_themeStatus.color = theme.GetColor(ThemeTemplate.ColorType.THEME_NAME);
                    m_themeStatus.text = string.Format(StringTable.Localise("GAME/FREE_THEME"), Game.LiveEvents.GetTitle().ToUpper());
                }
                else
                {
                    m_themeStatus.gameObject.SetActive(false);
                }

                this.HideThemeInfo();
            }
            else if (Game.LiveEvents.IsThemeAnOverride(Game.Inventory.CurrentTheme.Id))
            {
                m_themeStatus.gameObject.SetActive(false);

                this.HideThemeInfo();
            }
            else
            {
                m_themeBundle.SetActive(false);
                m_singleTheme.SetActive(true);

                this.ShowThemeInfo();

                m_themeStatus.gameObject.SetActive(true);
                m_themeStatus.color = theme.GetColor(ThemeTemplate.ColorType.THEME_NAME);
                m_themeStatus.SetLocalisionTerm("GAME/THEME_LOCKED");
                m_themeDesc.SetLocalisionTerm(theme.DisplayDescription);
                // The bonus badge appears only for a trial theme that carries a positive coin
                // bonus.
                m_themeBonus.SetActive(Game.LiveEvents.IsTrialItem(theme.Id) && Game.LiveEvents.GetTrialItemBonusCoins(theme.Id) > 0);

                m_themePrice.text = Game.Offers.GetPriceForTheme(theme);
            }
            
        }

        this.UpdateNewThemeBadge();
    }

    internal void UpdateAccessoryCount()
    {
        m_accCount.text = Game.CustomCharacters.GetNumUnlockedAccessories().ToString();
    }

    /// <summary>
    /// This is the completion callback of both slide tweens. A finished hide deactivates the panel,
    /// and the show flag is always cleared here.
    /// </summary>
    private void DestroyThemeInfoTween()
    {
        m_showingThemeInfo = false;

        if (m_hidingThemeInfo)
        {
            m_themeInfo.SetActive(false);
            m_hidingThemeInfo = false;
        }

        LeanTween.cancel(m_themeInfo);
    }

    /// <summary>
    /// Runs only while this screen is active. The newly unlocked theme becomes the selected one
    /// before GoBackToTitle, which reverts to the selected theme and therefore keeps it.
    /// </summary>
    internal void OnThemeUnlocked()
    {
        if (this.gameObject.activeSelf)
        {
            Game.Inventory.SetCurrentThemeAsSelected();
            OnThemeChanged(Game.Inventory.CurrentTheme);
            GoBackToTitle();
        }
    }

    private void ShowThemeInfo()
    {
        // Repeated calls while a show is running do nothing. An inactive panel is first placed 700
        // units below its rest position, with a whoosh now and a bounce sound 0.15 seconds later.
        // An already active panel, for example one mid-hide, slides back from wherever it is.
        if (!m_showingThemeInfo)
        {
            if (!m_themeInfo.activeSelf)
            {
                m_themeInfo.SetActive(true);
                m_themeInfo.transform.localPosition = new Vector2(m_themeInfoOriginalPos.x, m_themeInfoOriginalPos.y - 700.0f);

                Game.UI.PlayWhooshSound();
                LeanTween.delayedCall(0.15f, Game.UI.PlayBounceSound);
            }

            // Stops any running hide tween on the panel before the show tween starts.
            LeanTween.cancel(m_themeInfo);
            LeanTween.moveLocal(m_themeInfo, m_themeInfoOriginalPos, 0.5f).setEase(LeanTweenType.easeOutBounce).setOnComplete(DestroyThemeInfoTween);
            m_showingThemeInfo = true;
            m_hidingThemeInfo = false;

            Game.Instance.HushCharacters();
        }
    }

    private void HideThemeInfo()
    {
        // Repeated calls while a hide is running do nothing. The whoosh sound plays only if the
        // panel is actually visible, but the tween and the flags are set either way.
        if (!m_hidingThemeInfo)
        {
            LeanTween.cancel(m_themeInfo);
            LeanTween.moveLocal(m_themeInfo, m_themeInfoOriginalPos - new Vector2(0.0f, 700.0f), 0.5f).setEase(LeanTweenType.easeInBack).setOnComplete(DestroyThemeInfoTween);
            if (m_themeInfo.activeSelf)
            {
                LeanTween.delayedCall(0.2f, Game.UI.PlayWhooshOutSound);
            }
            m_showingThemeInfo = false;
            m_hidingThemeInfo = true;
        }
    }

    private string m_shareString;

    /// <summary>
    /// Only records the request. The next Show performs the jump, provided no other skip is
    /// pending.
    /// </summary>
    internal void SetSkipToThemeBundle()
    {
        this.m_skipToThemeBundle = true;
    }

    internal void SetSkipToTheme(string themeID)
    {
        this.m_skipToTheme = true;
        this.m_skipToThemeID = themeID;
    }

    /// <summary>
    /// Switches between the customize state and character select. It is ignored while a character
    /// is in flight, the theme info is sliding in, or the pages are moving. The button is hidden
    /// during the switch and shown again at the end.
    /// </summary>
    public void OnCustomize()
    {
        if (!m_inFlight && !m_showingThemeInfo && !Game.Level.CharSelect.IsMoving())
        {
            m_customizeButton.gameObject.SetActive(false);
            HideCustomizeHints();
            if (!Game.UI.Customize.gameObject.activeSelf)
            {
                Game.State.SwitchState("CUSTOMIZE");
                Game.UI.Customize.Show();
                Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL);
                m_customizeButton.SetStickerColor(ColorDefines.NEGATIVE);
                m_customizeButton.IsBackButton = true;
                m_customizeButtonLogo.SetActive(false);
                m_customizeButtonText.SetActive(true);
            }
            else
            {
				m_customizeButtonLogo.SetActive(true);
                m_customizeButtonText.SetActive(false);
                Game.UI.Customize.Dismiss();
                m_customizeButton.SetStickerColor(ColorDefines.KONG_ME_BACKING);
                m_customizeButton.IsBackButton = false;
                Game.State.SwitchState("CHAR_SELECT");

                // When customize is closed after the face tutorial, with locked slots left and the
                // unlock hint not yet shown, the unlock button and the hint overlay appear and the
                // hint follows 0.5 seconds later.
                if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE) && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE_UNLOCK) &&
                    Game.CustomCharacters.GetNumLockedCustoms() > 0 && Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.CUSTOMIZE_FACE_TUTORIAL))
                {
                    m_unlockButton.transform.parent.gameObject.SetActive(true);
                    m_customizeHint.SetActive(true);
                    m_customizeHintBlocker.SetActive(true);
                    LeanTween.delayedCall(0.5f, OnCustomizeUnlockHint);

                    Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.DONE_CUSTOMIZE_UNLOCK);
                }

                // Closing customize always marks the customize tutorial as done, so SetPage will
                // not start it again.
                Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.DONE_CUSTOMIZE);
            }
            m_customizeButton.gameObject.SetActive(true);
        }
    }

    void OnCustomizeUnlockHint()
    {
        m_unlockHint1.SetActive(true);
        Sound.Play("uiButtonPop");
    }

    /// <summary>
    /// The second unlock hint appears 0.3 seconds after the first one is dismissed.
    /// </summary>
    public void OnNextCustomizeUnlockHint()
    {
        m_unlockHint1.SetActive(false);
        LeanTween.delayedCall(0.3f, ShowNextUnlockHint);
    }

    void ShowNextUnlockHint()
    {
        m_unlockHint2.SetActive(true);
        Sound.Play("uiButtonPop");
    }
    public void OnHideCustomizeUnlockHint()
    {
        HideCustomizeHints();
        Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.DONE_CUSTOMIZE_UNLOCK);
    }

    public void OnUnlock()
    {
        // Unlocking is only offered after the unlock tutorial has been recorded, which matches the
        // condition SetPage uses to show the button.
        if (!m_inFlight && !m_showingThemeInfo && !Game.Level.CharSelect.IsMoving() && Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE_UNLOCK))
        {
            OnHideCustomizeUnlockHint();
            Game.UI.SwitchScreen(null, Game.UI.CustomBundle);
        }
    }

    /// <summary>
    /// Input stays blocked during the one-second unlock effect. RefreshCharSelect unblocks it, so
    /// that delayed call is the only place where input is released again.
    /// </summary>
    internal void DoCustomBundleUnlock()
    {
        Game.UI.BlockInput(true);
        Game.Entities.SpawnParticle(ParticleDefines.CUSTOM_BUNDLE_UNLOCK, transform.position);
        LeanTween.delayedCall(1.0f, RefreshCharSelect);
        Sound.Play(SoundDefines.TWINKLE_BUILDUP);
    }

    void RefreshCharSelect()
    {
        Sound.Play(SoundDefines.THEME_TRANSFORM);
        Sound.Play(SoundDefines.EVENT_QUEST_COMPLETE);
        Game.UI.BlockInput(false);

        Game.Level.CharSelect.RefreshPage();
    }
}
