/*
 * Drives the in-app purchase screen. Show activates the scroll view, restores the screen's first
 * recorded local position, hides the level passage and subscribes to offer completion. After a 0.1
 * s delay it switches off the child layout groups and the level backgrounds. Hide reverses these
 * steps and sets the camera offset by game mode, and since the offer handler is added in Show and
 * removed in Hide, the two calls must stay paired. A successful offer or Dismiss returns to the
 * stored target screen, and three DoSecretPress calls in a ready state open the redeem screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HeavyDutyInspector;

public class UIPurchases : UIScreen
{
    /// <summary>
    /// Counts DoSecretPress calls since the last Show, which resets it to zero.
    /// </summary>
    private Int32 m_secretCount = 0;
	public GameObject m_backButtonPanel;
	public UIScreen m_returnTargetScreen;
	public bool m_returnToChallengeScreen = false;
	private Component[] m_childLayoutGroups = null;
	public RectTransform m_screenRectTransform;
	
	private LevelBackground m_levelBackgroundScript;
	public ScrollRect m_scrollView;
	public GameObject m_kongMeBundleOffer;
	/// <summary>
	/// Vector2.zero means "not recorded yet": the first Show stores the screen's local position
	/// here, and every later Show moves the screen back to it.
	/// </summary>
	private Vector2 m_scrollStartPosition = new Vector2(0.0f, 0.0f);
    public override void Show()
    {
		m_scrollView.transform.gameObject.SetActive(true);
		if (m_scrollStartPosition == Vector2.zero)
		{
			m_scrollStartPosition = this.gameObject.transform.localPosition;
		}
		
		// Restoring the stored position makes each opening start at the same place, whatever moved
		// the screen before.
		this.gameObject.transform.localPosition = m_scrollStartPosition;
        base.Show();

		Game.Level.ShowPassage(false);
        Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, true);

        m_secretCount = 0;

        Game.Offers.OnOfferCompleted += OnOfferComplete;

		m_backButtonPanel.SetActive(true);

		// The layout groups are collected only on the first Show and reused on every later
		// opening.
		if ( m_childLayoutGroups.IsNull() )
		{
			m_childLayoutGroups = GetComponentsInChildren<LayoutGroup>();
		}
		
		m_levelBackgroundScript = FindObjectOfType<LevelBackground>();

		if (Game.CustomCharacters.NotNull())
		{
			// if the player has any customs that are unlocked that do not have an effect
			// we should ONLY show the pre-order bundle not the offer.
			if (Game.CustomCharacters.GetNumLockedCustoms() >= 1 && Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE_UNLOCK))
			{
				m_kongMeBundleOffer.SetActive(true);
			}
			else
			{
				m_kongMeBundleOffer.SetActive(false);
			}
		}

		// The 0.1 s delay lets the still-enabled layout groups arrange their children before
		// DisableLayoutGroups switches them off.
		LeanTween.delayedCall(0.1f, DisableLayoutGroups);
    }
	
	/// <summary>
	/// Called from Hide so the groups are enabled again and can lay out the content during the
	/// delay after the next Show.
	/// </summary>
	private void EnableLayoutGroups()
	{
		if (m_childLayoutGroups.NotNullOrEmpty())
		{
			foreach(LayoutGroup ScrollViewItem in m_childLayoutGroups)
			{
				ScrollViewItem.enabled = true;
			}
		}
		
		ShowLevelBackgrounds();
	}
	
	private void DisableLayoutGroups()
	{
		if (m_childLayoutGroups.NotNullOrEmpty())
		{
			foreach(LayoutGroup ScrollViewItem in m_childLayoutGroups)
			{
				ScrollViewItem.enabled = false;
			}
		}
		
		HideLevelBackgrounds();
	}
	
	private void HideLevelBackgrounds()
	{
		if (m_levelBackgroundScript.NotNull())
		{
			m_levelBackgroundScript.HideAllBackgrounds();
		}
	}
	
	private void ShowLevelBackgrounds()
	{
		if (m_levelBackgroundScript.NotNull())
		{
			m_levelBackgroundScript.ShowAllBackgrounds();
		}
	}
    
    public override void Hide()
    {
		m_scrollView.transform.gameObject.SetActive(false);
        base.Hide();
		
		EnableLayoutGroups();
        
        // RIGHT offset for normal or prize-wheel mode once ready, LEFT for daily challenge mode;
        // in any other state the offset set in Show stays.
        if ((Game.State.NormalMode && Game.State.IsReady) || (Game.State.PrizeWheelMode && Game.State.IsReady))
        {
            Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT, true);
        }
        else if (Game.State.DailyChallengeMode)
        {
            Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT, true);
        }

        Game.Level.ShowPassage(true);
        Game.UI.RedeemScreen.Hide();
        // Matches the subscription made in Show, so completed offers are handled only while the
        // screen is open.
        Game.Offers.OnOfferCompleted -= OnOfferComplete;

        Game.UI.InMenus = false;


		m_backButtonPanel.SetActive(false);
    }

    public void DoSecretPress()
    {
        //allow on title or challenge map
        if ((Game.State.NormalMode && Game.State.IsReady) || (Game.State.PrizeWheelMode && Game.State.IsReady) || (Game.State.DailyChallengeMode && Game.State.IsReady))
        {
            ++m_secretCount;

            // The count is not reset on reaching 3, so every further call also shows the redeem
            // screen until the next Show.
            if (m_secretCount >= 3)
                Game.UI.RedeemScreen.Show();
        }
    }

    void OnOfferComplete(bool success, OfferManager.OfferBase offer)
    {
        // Only a successful offer closes the screen, and it closes it with an instant transition.
        if (success == true)
        {
            Dismiss(true);
        }
    }

    /// <summary>
    /// A null m_returnTargetScreen is passed to SwitchScreen as null. Both the return target and
    /// the challenge flag are cleared afterwards, so callers must set them again before each
    /// opening.
    /// </summary>
    public void Dismiss(bool instantTransition = false)
    {
        if (instantTransition == false)
        {
            if (m_returnTargetScreen.IsNull())
            {
                Game.UI.SwitchScreen(this, null, null, false);
            }
            else
            {
                Game.UI.SwitchScreen(this, m_returnTargetScreen, null, false);
            }
        }
        else
        {
            if (m_returnTargetScreen.IsNull())
            {
                Game.UI.SwitchScreen(this, null, null, true);
            }
            else
            {
                Game.UI.SwitchScreen(this, m_returnTargetScreen, null, true);
            }
        }

		if (m_returnToChallengeScreen)
		{
			Game.UI.ChallengeTitle.ShowItemsAfterIAPScreen();
			m_returnToChallengeScreen = false;
		}

        m_returnTargetScreen = null;
    }

    void Update()
    {
    }
}
