/*
 * Configures one offer panel from an OfferManager.Offer. SetupButton first hides every variant
 * section and resets the advert icons. It then picks one layout: purchase offers by cost type, and
 * all other offers by their Id string. The rare-kong case starts a timed chain: DropRareKong runs
 * 0.5s later and ShowRareKongFeedback 0.2s after that. The gameplay-tip case picks a random valid
 * tip, excluding the one shown last. During an advert, outside code calls ShowAdvertLoadingIcon
 * and then the success or fail method, which animate the icons that SetupButton reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UIOffer : MonoBehaviour
{
	[SerializeField] private GameObject m_buttonHolder;
	[SerializeField] private UIButton 	m_button;
	[SerializeField] private GameObject m_coinInfo;
	[SerializeField] private Text 		m_coinOfferText;
	[SerializeField] private GameObject m_multiplySign;
	[SerializeField] private GameObject m_plusSign;
	[SerializeField] private GameObject m_reviveInfo;
	[SerializeField] private Text 		m_reviveCost;
	[SerializeField] private GameObject m_challengeInfo;
	[SerializeField] private Text 		m_friendName;
	[SerializeField] private Text 		m_challengeCoinAmount;
	[SerializeField] private GameObject m_textOfferBacking;
	[SerializeField] private Text 		m_textOfferText;
	[SerializeField] private UITimerText m_timerText;
	[SerializeField] private GameObject m_frenzyTime;
	
	[SerializeField] private GameObject m_purchaseContainer;
	[SerializeField] private Text 		m_purchasePrice;
	[SerializeField] private Text 		m_purchaseCoins;
	[SerializeField] private Text 		m_purchaseCoinsOriginal;

	[SerializeField] private GameObject m_inviteInfo;
	[SerializeField] private Text 		m_inviteCoinAmount;
	


	// Advert Containers
	[SerializeField] private GameObject m_advertLoadingIcon;
	[SerializeField] private GameObject m_advertTickIcon;
	[SerializeField] private GameObject m_advertCrossIcon;
	[SerializeField] private GameObject m_advertVideoIcon;

	//Rare offers Bits
	[SerializeField] private GameObject m_defaultOfferBacking;
	[SerializeField] private GameObject m_largeOfferBacking;
	[SerializeField] private GameObject m_rareKongOffer;
	[SerializeField] private GameObject m_rareKongOfferRays;
	[SerializeField] private GameObject m_rareKongOfferParticle;
	[SerializeField] private Text 		m_rareOfferText;

	// Gameplay TIps
	[SerializeField] private  GameObject m_gameplayTipBacking;
	[SerializeField] private  Text m_gameplayTipText;
	[SerializeField] private  GameObject[] m_gameplayTipIcons;
	/// <summary>
	/// Holds the candidate tip indices for the current setup; created on the first tip setup and
	/// reused after that.
	/// </summary>
	private List<int> m_listOfvalidGameplayTips;


	public void SetupButton(OfferManager.Offer currentOffer)
	{
		// The panel is visible only for a non-null offer, but the resets below still run either
		// way, so a reused panel always starts from a known state.
		gameObject.SetActive(currentOffer.NotNull());
		m_coinInfo.SetActive(false);
		m_challengeInfo.SetActive(false);
		m_reviveInfo.SetActive(false);
		m_inviteInfo.SetActive(false);
		m_purchaseContainer.SetActive(false);
		m_timerText.gameObject.SetActive(false);
		m_frenzyTime.SetActive(false);
		// Tick and cross are scaled to zero and loading to one because the advert success and fail
		// tweens animate from exactly these scales.
		m_advertTickIcon.gameObject.transform.localScale = Vector3.zero;
		m_advertLoadingIcon.gameObject.transform.localScale = Vector3.one;
		m_advertCrossIcon.gameObject.transform.localScale = Vector3.zero;
		m_largeOfferBacking.SetActive(false);
		m_rareKongOffer.SetActive(false);
		m_rareKongOfferParticle.SetActive(false);
		m_rareKongOfferRays.SetActive(false);
		m_defaultOfferBacking.SetActive(true);
		m_gameplayTipBacking.SetActive(false);

		if(currentOffer.NotNull())
		{
			if(currentOffer.Cost == OfferManager.OfferCostType.PURCHASE)
			{
				ShowOfferButton(true);
				m_purchaseContainer.SetActive(true);
				m_purchaseCoins.text = currentOffer.RewardAmount.ToString();
				int nonSpecialAmount = Game.Offers.GetNonSpecialEquivalent(currentOffer);
				// The regular amount is shown only when the lookup returns a positive value; zero
				// or less leaves the text empty.
				m_purchaseCoinsOriginal.text = (nonSpecialAmount > 0) ? nonSpecialAmount.ToString() : string.Empty;
				m_purchasePrice.text = currentOffer.DisplayedPurchaseCost;

				m_button.SetButtonType(ThemeTemplate.ButtonColorType.STRIKING);
			}
			else
			{
				// Any Id not listed falls to the default case, which uses the coin layout with the
				// STRIKING colour.
				switch(currentOffer.Id)
				{

					case "coinsForChallenge":
						ShowOfferButton(true);
						m_challengeInfo.SetActive(true);
						m_friendName.text = Game.Scoreboard.TopFriendBeatenDisplay;
						m_challengeCoinAmount.text = currentOffer.RewardAmount.ToString();

						m_button.SetButtonType(ThemeTemplate.ButtonColorType.NAVIGATION);
						break;

					case "reviveForCoins":
						ShowOfferButton(true);
						m_reviveInfo.SetActive(true);
						m_reviveCost.text = currentOffer.m_costAmount.ToString();

						m_button.SetButtonType(ThemeTemplate.ButtonColorType.NEGATIVE);
						break;
						
					// Text-only layout with the timer shown; this method does not set the timer's
					// value.
					case "luckySlingTime":
						ShowOfferButton(false);
						m_textOfferText.SetLocalisionTerm(currentOffer.DisplayText);
						m_timerText.gameObject.SetActive(true);
						break;

					case "goOnline":
						ShowOfferButton(false);
						m_textOfferText.SetLocalisionTerm(currentOffer.DisplayText);
						break;
						
					case "moreCoinsForAd":
						SetupDefaultValues( currentOffer);
						m_button.SetButtonType(ThemeTemplate.ButtonColorType.NAVIGATION);
						break;

					case "googleAppInvite":

						ShowOfferButton(true);
						m_inviteInfo.SetActive(true);
						// For example, RewardAmountPerInvite of 50 displays "x50".
						m_inviteCoinAmount.text = "x" + currentOffer.RewardAmountPerInvite;

						m_button.SetButtonType(ThemeTemplate.ButtonColorType.NAVIGATION);
						break;
						
					case "purchaseRareOffer":
						m_defaultOfferBacking.SetActive(false);
						m_largeOfferBacking.SetActive(true);
						m_rareKongOffer.SetActive(true);

						// A fresh pick is made on every setup and stored on Game.Offers, because
						// DropRareKong later reads its rare id from there.
						Game.Offers.RareKongOffered = new OfferManager.RareKongOffer();
						Game.Offers.RareKongOffered.PickRareKong();
						Game.Offers.RareKongOffered.Id = currentOffer.Id;
						Game.UI.SingleKongRender.SetMode(SingleKongRender.MenuScreen.PACHINKO);
						Game.UI.SingleKongRender.Show();

						m_rareOfferText.text = string.Format(StringTable.Localise("GAME/RARE_KONG_OFFER_TITLE"), Game.Offers.RareKongOffered.GetDisplayNameRarePicked());

						// The drop waits 0.5s, and DropRareKong waits a further 0.2s, so the rays
						// and confetti appear about 0.7s after setup.
						LeanTween.delayedCall(0.5f, DropRareKong);

						break;

					case "gameplayTip":
						m_gameplayTipBacking.SetActive(true);

						// The tip layout hides both the button holder and the text backing
						// directly, rather than through ShowOfferButton, which always leaves one
						// of them showing.
						m_buttonHolder.SetActive(false);
						m_textOfferBacking.SetActive(false);

						// Only add valid tips so it doesn't trigger a hint the player doesn't understand/hasn't learnt yet
						if(m_listOfvalidGameplayTips == null)
						{
							// Clearing on later setups keeps candidates from an earlier tip from
							// carrying over.
							m_listOfvalidGameplayTips = new List<int>();
						} 
						else 
						{
							m_listOfvalidGameplayTips.Clear();
						}

						// The loop index serves as both the icon slot and the tip number, so tips
						// run from 0 to the icon count minus one. Every icon is hidden here and
						// only the chosen one is turned back on below.
						for(int i = 0; i < m_gameplayTipIcons.Length; ++i)
						{
							m_gameplayTipIcons[i].SetActive(false);

							// Don't show the same tip twice in a row
							if(i != OfferManager.GetLastGameplayTipShown())
							{
								AddGameplayTipIfValid(i);
							}
						}

						// The int overload of Random.Range excludes its upper bound. For example,
						// a Count of 5 yields a position from 0 to 4, each equally likely.
						int gameplayTipIndex = m_listOfvalidGameplayTips[UnityEngine.Random.Range(0, m_listOfvalidGameplayTips.Count)];
						// This is recorded so the next setup skips this tip in the loop above.
						OfferManager.SetLastGameplayTipShown(gameplayTipIndex);

						// The localisation term is DisplayText with the index appended; for
						// example, index 7 gives DisplayText followed by "7".
						string localisationTerm = currentOffer.DisplayText + gameplayTipIndex;
						m_gameplayTipText.SetLocalisionTerm(localisationTerm);

						if(gameplayTipIndex < m_gameplayTipIcons.Length)
						{
							// An empty icon slot is allowed; in that case only the tip text shows.
							if(!m_gameplayTipIcons[gameplayTipIndex].IsNull())
							{
								m_gameplayTipIcons[gameplayTipIndex].SetActive(true);
							}
						}

						break;
					default:
						SetupDefaultValues( currentOffer);
						m_button.SetButtonType(ThemeTemplate.ButtonColorType.STRIKING);
						break;
					
				}
			}
		}

		
	}

	void DropRareKong ()
	{
		Game.UI.SingleKongRender.Drop(Game.Offers.RareKongOffered.GetRareID(), HatDefines.HatId.NONE);
		LeanTween.delayedCall(0.2f, ShowRareKongFeedback);
	}
	
	void ShowRareKongFeedback()
	{
		m_rareKongOfferRays.SetActive(true);
		m_rareKongOfferParticle.SetActive(true);
		Sound.Play(SoundDefines.BASIC_CONFETTI);
		Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, m_rareKongOffer.transform.position);
	}

	/// <summary> Adds the tip if it doesn't require a hint to have been completed, or if that hint has been viewed before </summary>
	void AddGameplayTipIfValid(int gameplayTipNumber)
	{
		bool isValid = true;

		// Tips 8, 10 and 15 need the daily tutorial event registered, and tips 9 and 12 need
		// "seenThemes". Any other number passes this switch unchanged.
		switch(gameplayTipNumber)
		{
			case 10:
			case 15:
			case 8:
				if(!Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.SEEN_DAILY_TUTORIAL))
				{
					isValid = false;
				}
				break;

			case 9:
			case 12:
				if(!Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenThemes"))
				{
					isValid = false;
				}
				break;
		}

		// Tip 11 is rejected regardless of the switch result.
		if(gameplayTipNumber == 11)
		{
			isValid = false;
		}

		if(isValid)
		{
			m_listOfvalidGameplayTips.Add(gameplayTipNumber);
		}
	}

	/// <summary>
	/// Builds the coin layout. The plus sign shows for GET_COINS, the multiply sign for
	/// MULTIPLY_COINS, and neither for other reward types.
	/// </summary>
	private void SetupDefaultValues (OfferManager.Offer currentOffer)
	{
		ShowOfferButton(true);
		m_coinInfo.SetActive(true);
		m_coinOfferText.text = currentOffer.RewardAmount.ToString();
		m_plusSign.SetActive((currentOffer.Reward == OfferManager.OfferRewardType.GET_COINS));
		m_multiplySign.SetActive((currentOffer.Reward == OfferManager.OfferRewardType.MULTIPLY_COINS));

		// Only advert-style reward types get the video icon state, ready for ShowAdvertLoadingIcon
		// to switch to loading.
		if( currentOffer.Reward == OfferManager.OfferRewardType.GET_COINS ||
		    currentOffer.Reward == OfferManager.OfferRewardType.MULTIPLY_COINS)
		{
			m_advertVideoIcon.SetActive(true);
			m_advertLoadingIcon.SetActive(false);
			m_advertTickIcon.SetActive(false);
			m_advertCrossIcon.SetActive(false);
		}

	}

	/// <summary>
	/// The text backing and the button holder are always set opposite to each other.
	/// </summary>
	private void ShowOfferButton( bool isButton = true)
	{
		m_textOfferBacking.SetActive(!isButton);
		m_buttonHolder.SetActive(isButton);
	}

	public void EnableButton( bool enable = true )
	{
		m_button.ButtonEnabled = enable;
	}

	/// <summary>
	/// Swaps the video icon for the loading icon while an advert is prepared.
	/// </summary>
	public void ShowAdvertLoadingIcon()
	{
		m_advertVideoIcon.SetActive(false);
		m_advertLoadingIcon.SetActive(true);
	}
	public void ShowAdvertCompleteSucessIcon()
	{
		m_advertVideoIcon.SetActive(false);
		
		// The loading icon shrinks over 0.25s and is then deactivated. The tick starts growing at
		// 0.2s with an elastic ease, so the two overlap by 0.05s.
		LeanTween.scale(m_advertLoadingIcon, Vector3.zero, 0.25f).setFrom(Vector3.one).setOnComplete(HideLoadingIcon);
		
		m_advertTickIcon.SetActive(true);
		m_advertCrossIcon.SetActive(false);
		LeanTween.scale(m_advertTickIcon.gameObject, Vector3.one, 0.6f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutElastic).setDelay(0.2f);
	}
	/// <summary>
	/// Same sequence as the success case, but the cross icon grows in place of the tick.
	/// </summary>
	public void ShowAdvertCompleteFailIcon()
	{
		m_advertVideoIcon.SetActive(false);
		
		LeanTween.scale(m_advertLoadingIcon, Vector3.zero, 0.25f).setFrom(Vector3.one).setOnComplete(HideLoadingIcon);
		
		m_advertCrossIcon.SetActive(true);
		LeanTween.scale(m_advertCrossIcon.gameObject, Vector3.one, 0.6f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutElastic).setDelay(0.2f);
	}
	void HideLoadingIcon()
	{
		m_advertLoadingIcon.SetActive(false);
	}
}
