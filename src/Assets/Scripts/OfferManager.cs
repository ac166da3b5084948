/*
 * Decides which offer the results screen shows and carries out offers paid by store purchase,
 * coins, rewarded video, invites or replay sharing. It also runs the five-slot pachinko prize set,
 * the prize wheel timer and the multi-day and world-average prizes. Init subscribes to the store,
 * ad and invite callbacks and loads saved refresh times, winnables and deferred purchases; it must
 * run before UpdateOffers, which is polled to roll prizes over and to show deferred or restored
 * purchases. An offer becomes m_currentOffer, AcceptCurrentOffer starts paying its cost, and the
 * matching completion callback routes into the private ApplyReward, whose m_currentOfferCompleted
 * flag guards against paying twice. Rollover times are the saved refresh times plus per-interval
 * day lengths, compared with a device clock corrected by a saved server offset.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using HeavyDutyInspector;
using JSONObjectTorlavan = JSONObjectProtostar;

/// <summary>
/// Manages offers, purchases and the daily prizes
/// </summary>
public class OfferManager : MonoBehaviour
{
    /// <summary>
    /// Treated as the top purchase tier: the HIGHEST_PURCHASE_TIER condition blocks every offer
    /// once the persistent "highestPurchasedTier" stat reaches this value.
    /// </summary>
    private const int HIGHEST_PURCHASE_TIER = 4;
    private const int BASE_COIN_PURCHASE_COIN_AMOUNT = 500;
    /// <summary>
    /// Static, so the last gameplay tip index outlives any one manager instance; it is read and
    /// written only through GetLastGameplayTipShown and SetLastGameplayTipShown.
    /// </summary>
    static int m_LastShownGameplayTip = 0;

    /// <summary>
    /// Session coins added by both OnBeatFriend and OnPassedDistance.
    /// </summary>
    [SerializeField]
    private int m_coinsPerFriendPassed = 10;
    /// <summary>
    /// Base coin price of one prize machine play. PachinkoCost scales it by any PRIZE_MACHINE_COST
    /// live event modifier, while LastPachinkoSpend reports this raw value.
    /// </summary>
    [SerializeField]
    private int m_pachinkoCost = 30;
    /// <summary>
    /// Base coin price of forcing an early prize refresh, scaled the same way by PachinkoHurryCost.
    /// </summary>
    [SerializeField]
    private int m_pachinkoHurryCost = 500;

    [SerializeField]
    int m_changeOfRareNumDays = 30;
    [SerializeField]
    int m_changeOfThemeNumDays = 30;

    /// <summary>
    /// Last refresh moment per IntervalType, indexed by the enum value. An unset entry keeps
    /// DateTime's default minimum value, so its rollover time lies far in the past and that
    /// interval counts as due at once.
    /// </summary>
    [NonSerialized]
    private DateTime[] m_lastRefreshTimes = new DateTime[(int)IntervalType.TOTAL];
    /// <summary>
    /// Save keys in the same order as IntervalType, so index i here persists m_lastRefreshTimes[i];
    /// Init and UpdateNetworkTimeOffset rely on that pairing.
    /// </summary>
    [NonSerialized]
    private GameSave.KeyString[] m_lastRefreshTimeKeys = new GameSave.KeyString[]
    {
        GameSave.KeyString.LAST_PRIZE_UPDATE_TIME,
        GameSave.KeyString.LAST_WHEEL_UPDATE_TIME
    };
    /// <summary>
    /// Default interval length in days per IntervalType: one day for new prizes and a quarter day
    /// for the prize wheel, before the overrides applied in GetRolloverTime.
    /// </summary>
    [NonSerialized]
    private float[] m_intervalsDays = new float[]
    {
        1f,
        0.25f,
    };
    /// <summary>
    /// Shorter prize wheel intervals in days for early lucky sessions, indexed by the
    /// "luckySessions" stat minus one; 1f/24f is one hour. Past the last entry, the regular
    /// quarter-day interval applies.
    /// </summary>
    [NonSerialized]
    private float[] m_intervalRampLuckySlingDays = new float[]
    {
        3f/864f,
        15f/1440f,
        1f/24f,
    };

    /// <summary>
    /// Sound played by WinPrize for every prize it accepts.
    /// </summary>
    [SerializeField]
    private string m_soundPrize = "uiPachinkoPrize";

    /// <summary>
    /// Refresh count of the first special prize, used while the saved
    /// REFRESHES_NEXT_SPECIAL_PACHINKO value is still zero.
    /// </summary>
    [SerializeField]
    private int m_specialPachinkoInitialInterval = 3;
    /// <summary>
    /// Random number of refreshes added after a special prize is won to schedule the next one.
    /// </summary>
    [SerializeField]
    private RandomRange m_specialPachinkoInterval;
    
    /// <summary>
    /// Whether the next prize machine play is free. Each prize refresh sets it, OnPachinkoStart
    /// clears it, and the HAS_FREE_PACHINKO save key mirrors it.
    /// </summary>
    [NonSerialized]
    private bool m_hasFreePachinko = true;

    /// <summary>
    /// The rare offer that CompleteRareUnlock pays out. That method reads this property rather than
    /// the current offer, so it must be set before a rare unlock spend completes.
    /// </summary>
    public RareKongOffer RareKongOffered
    {
        get { return m_lastRareKongOffer;}
        set { m_lastRareKongOffer = value; }
    }

    /// <summary>
    /// Raises OnNewPrizes without rerolling the winnables, for prize changes driven by live events.
    /// </summary>
    internal void NotifyNewEventPrizes()
    {
        OnNewPrizes();
    }

    RareKongOffer m_lastRareKongOffer;

    public MultiDayPrize CurrentMultidayPrize
    {
        get { return m_currentMultidayPrize; }
    }

    public WorldAveragePrize CurrentWorldAveragePrize
    {
        get { return m_currentWorldAveragePrize; }
    }

    /// <summary>
    /// One configurable gate on an Offer. IsCurrentlyValid rejects the offer as soon as any of its
    /// conditions reports IsFalse.
    /// </summary>
    [Serializable]
    public class OfferCondition
    {
        /// <summary>
        /// Returns true when the condition blocks the offer, so each case reads as the failing
        /// test; COINS_MIN, for example, blocks while session coins are below m_value. Types with
        /// no case, such as HAS_RECORDED_REPLAY, log an error and fall through to false, so they
        /// never block.
        /// </summary>
        public bool IsFalse(Offer offer)
        {
            switch (m_type)
            {
                case OfferConditionType.COINS_MIN:
                    return (Game.Inventory.SessionCoins < m_value);

                case OfferConditionType.COINS_MAX:
                    return (Game.Inventory.SessionCoins >= m_value);

                case OfferConditionType.TOTAL_COINS_OWNED_MIN:
                    return (Game.Inventory.TotalCoins < m_value);

                case OfferConditionType.SCORE_MIN:
                    return (Game.State.Score.Distance < m_value);

                case OfferConditionType.BEAT_FRIEND:
                    return (Game.Scoreboard.TopFriendBeatenId == null);

                // Passes when this run's distance is above the smaller of 40% of the best and best
                // minus 200. For a best of 1000 the bar is min(400, 800) = 400; for a best of 250
                // it is min(100, 50) = 50.
                case OfferConditionType.NEAR_NEW_BEST:
                    float best = Game.Scoreboard.GetMyBest();
                    bool nearNewBest = ((Game.State.Score.Distance > (Mathf.Min(best * 0.4f, best - 200f))));
                    return !nearNewBest;

                case OfferConditionType.NOT_REVIVED:
                    return (Game.State.HasRevived);

                // This case and DEPRECATED_AD_READY_TO_SHOW return false and so never block;
                // IsCurrentlyValid checks ad readiness separately.
                case OfferConditionType.MIN_SECONDS_SINCE_LAST_AD:
                    return false;

                case OfferConditionType.MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL:
                    return (Game.Stats.GetStatPersistent("sessionsSincePurchaseOffer") < m_value);

                case OfferConditionType.LESS_THAN_X_PRIZES_AVAILABLE:
                    return (Game.Offers.NumPrizesAvailable >= m_value);

                case OfferConditionType.HAS_LOCKED_RARES:
                    return (!Game.Inventory.HasLockedRaresAvailable());

                case OfferConditionType.MIN_GAMES_SINCE_LAST_RARE_UNLOCK:
                    return (Game.Stats.GetStatPersistent("sessionsSinceRareUnlocked") < m_value);

                // The gate stays open until the rare offer has been shown once. After that it
                // counts sessions since the offer was last shown.
                case OfferConditionType.MIN_GAMES_SINCE_LAST_RARE_UNLOCK_OFFER_SHOWN:
                    if (Game.Save.GetIntValue(GameSave.KeyInt.HAS_SEEN_RARE_KONG_OFFER) == 0)
                    {
                        return false;
                    }

                    return (Game.Stats.GetStatPersistent("sessionsSinceRareUnlockOffer") < m_value);

                case OfferConditionType.DEPRECATED_AD_READY_TO_SHOW:
                    return false;

                // Blocks every offer once the stored highest tier reaches HIGHEST_PURCHASE_TIER.
                // Below that, the condition passes only when m_value equals the stored tier: with
                // a stored tier of 2, m_value 2 passes and m_value 3 blocks.
                case OfferConditionType.HIGHEST_PURCHASE_TIER:
                    float highestTier = Game.Stats.GetStatPersistent("highestPurchasedTier");
                    if (ExtensionsFloat.ToIntIgnoreError(highestTier) == HIGHEST_PURCHASE_TIER)
                    {
                        return true;
                    }

                    return m_value != highestTier;

                // Blocks coin offers the player could pay only by counting unbanked session coins.
                // With 100 coins banked, 50 earned this session and a cost of 120, 120 > 100 and
                // 120 <= 150, so the offer is blocked. Every other offer passes.
                case OfferConditionType.DOESNT_NEED_SESSION_COINS_TO_AFFORD:
                    if (offer.Cost == OfferCostType.COINS &&
                        offer.m_costAmount > Game.Inventory.TotalCoins &&
                        offer.m_costAmount <= Game.Inventory.TotalCoins + Game.Inventory.SessionCoins)
                    {
                        
                        return true;
                    }
                    break;

                case OfferConditionType.MIN_TOTAL_GAME_SESSIONS:
                    if( Game.Stats.GetStatPersistent("sessions") < m_value )
                    {
                        return true;
                    }
                    break;

                // Blocks while the reachability cached by SelectOfferEndSession says the device is
                // online, so the offer shows only when offline.
                case OfferConditionType.OFFLINE:
                    if (Game.Offers.IsOnlineCached)
                    {
                        return true;
                    }
                    break;
                

                default:
                    Debug.LogError("Unknown OfferConditionType " + m_type);
                    break;
            }

            return false;
        }

        [SerializeField]
        OfferConditionType m_type;
        [SerializeField]
        int m_value;
    }



    /// <summary>
    /// Number of daily stars needed for the multi-day prize: the value InitMultiDayReward rolls and
    /// saves under DAILY_PRIZE_DAYS.
    /// </summary>
    public int StarsRequiredForDailyPrize 
    {
        get
        {
            return Game.Save.GetIntValue(GameSave.KeyInt.DAILY_PRIZE_DAYS);   
        }
    }


    public enum OfferCostType
    {
        NONE,
        PURCHASE,
        WATCH_AD,
        COINS,
        CHALLENGE,
        SHARE_REPLAY,
        GOOGLE_APP_INVITE,
        RARE_UNLOCK,
    }

    public enum OfferRewardType
    {
        NONE,
        MULTIPLY_COINS,
        SECOND_CHANCE,
        GET_COINS,
        THEME_UNLOCK,
        BUNDLE,
        RARE_UNLOCK,
    }

    /// <summary>
    /// Unity stores these values as their ordinals in serialized conditions, so a member inserted
    /// anywhere but the end would shift saved configuration.
    /// </summary>
    public enum OfferConditionType
    {
        COINS_MIN,
        COINS_MAX,
        SCORE_MIN,
        BEAT_FRIEND,
        NEAR_NEW_BEST,
        NOT_REVIVED,
        MIN_SECONDS_SINCE_LAST_AD,
        MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL,
        LESS_THAN_X_PRIZES_AVAILABLE,
        DEPRECATED_AD_READY_TO_SHOW,
        HIGHEST_PURCHASE_TIER,
        DOESNT_NEED_SESSION_COINS_TO_AFFORD,
        MIN_TOTAL_GAME_SESSIONS,
        OFFLINE,
        HAS_RECORDED_REPLAY,
        HAS_LOCKED_RARES,
        TOTAL_COINS_OWNED_MIN,
        MIN_GAMES_SINCE_LAST_RARE_UNLOCK,
        MIN_GAMES_SINCE_LAST_RARE_UNLOCK_OFFER_SHOWN,
    }

    /// <summary>
    /// Hurry price after any PRIZE_MACHINE_COST modifier, truncated toward zero: a base of 500 with
    /// a modifier of 0.75 gives 375.
    /// </summary>
    public int PachinkoHurryCost
    {
        get
        {
            float value;
            if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_COST, out value))
            {
                return (int)(m_pachinkoHurryCost * value);
            }

            return m_pachinkoHurryCost;
        }
    }

    public bool HasFreePachinko
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// The same modifier applied to the play price: 30 with a modifier of 0.5 gives 15, and 25 with
    /// 0.5 gives 12.
    /// </summary>
    public int PachinkoCost
    {
        get
        {
            float value;
            if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_COST, out value))
            {
                return   (int)(m_pachinkoCost * value);
            }

            return m_pachinkoCost;
        }
    }

    /// <summary>
    /// True once ApplyReward has paid out the current offer. It is reset whenever a new current
    /// offer is chosen.
    /// </summary>
    public bool IsCurrentOfferCompleted
    {
        get { return m_currentOfferCompleted; }
    }

    /// <summary>
    /// Returns the prize id of a configured non-character prize for a slot, clamping out-of-range
    /// slots to the ends. With three records, slot 7 reads index 2 and slot -1 reads index 0.
    /// Returns null when no records exist.
    /// </summary>
    public string GetConsolationPrize(int slotNumber)
    {
        //bugfix: guard against old save data w/ wrong # of non-character prizes
        if (m_nonCharacterPrizes.NotNull() && m_nonCharacterPrizes.Length > 0)
        {
            slotNumber = Mathf.Clamp(slotNumber, 0, m_nonCharacterPrizes.Length - 1);

            return m_nonCharacterPrizes[slotNumber].m_prizeId;
        }

        return null;
    }

    /// <summary>
    /// Details of the last WinPrize, kept for the UI until ClearRecentPrize. For hats, the unlock
    /// field holds the kong id and the display name field holds the hat definition id.
    /// </summary>
    public string RecentPrizeUnlock { get { return m_recentPrizeUnlock; } }
    public string RecentPrizeUnlockDisplayName { get { return m_recentPrizeUnlockDisplayName; } }
    public string RecentPrizeHatUnlock { get { return m_recentPrizeHatUnlock; } }
    public PachinkoPrizeType RecentPrizeType { get { return m_recentPrizeType; } }
    public bool RecentPrizeIsCharacter { get { return m_recentPrizeType == PachinkoPrizeType.CHARACTER; } }
    public bool RecentPrizeIsCustomAccessory { get { return m_recentPrizeType == PachinkoPrizeType.ACCESSORY; } }
    public bool RecentPrizeIsHat { get { return m_recentPrizeType == PachinkoPrizeType.HAT; } }
    public bool RecentPrizeIsItem { get { return m_recentPrizeType == PachinkoPrizeType.ITEM; } }

    /// <summary>
    /// ApplyReward raises OnOfferCompleted with true and the paid offer; OnNewPrizes is raised when
    /// the winnables roll over.
    /// </summary>
    public Action<bool, OfferBase> OnOfferCompleted;
    public Action OnNewPrizes;

    /// <summary>
    /// Replaces both events with empty handlers. This drops every subscriber while keeping the null
    /// checks before invocation passing.
    /// </summary>
    public void Destroy()
    {
        OnOfferCompleted = (a, b) => {};
        OnNewPrizes = () => {};
    }

    /// <summary>
    /// Indexes m_lastRefreshTimes, m_lastRefreshTimeKeys and m_intervalsDays. TOTAL is the count of
    /// intervals, not an interval itself.
    /// </summary>
    public enum IntervalType
    {
        NEW_PRIZES,
        PRIZE_WHEEL,

        TOTAL,
    }

    public enum PachinkoPrizeType
    {
        NONE,
        CHARACTER,
        ITEM,
        ACCESSORY,
        HAT,
    }
    /// <summary>
    /// The five prize ids shown in the machine now. A slot holds null once its prize is won or
    /// retired.
    /// </summary>
    [NonSerialized]
    string[] m_dailyWinnableCharacters = null;
    /// <summary>
    /// Precomputed next prize set. When it is present, SelectDailyWinnables promotes it instead of
    /// rolling a new one, and notification text is built from it. It is set to null whenever a win
    /// could make it stale.
    /// </summary>
    [NonSerialized]
    string[] m_dailyWinnableCharactersNext = null;
    string m_recentPrizeUnlock = null;
    string m_recentPrizeHatUnlock = null;
    string m_recentPrizeUnlockDisplayName = null;
    PachinkoPrizeType m_recentPrizeType = PachinkoPrizeType.NONE;
    

    /// <summary>
    /// The offer being shown or paid for. m_priorOffer holds the end-session offer displaced by a
    /// coin-screen purchase, so CompletePurchase can restore it.
    /// </summary>
    [NonSerialized]
    OfferBase m_currentOffer;
    [NonSerialized]
    OfferBase m_priorOffer;
    [NonSerialized]
    bool m_currentOfferCompleted;
    /// <summary>
    /// Seconds added to the unbiased device clock by GetNow, loaded from NETWORK_TIME_OFFSET.
    /// </summary>
    [NonSerialized]
    int m_networkTimeOffset;
    /// <summary>
    /// Set when a restored purchase was applied. UpdateOffers shows one confirmation dialog and
    /// then clears it.
    /// </summary>
    bool m_ShowRestoredPurchasesPrompt = false;
    /// <summary>
    /// Requests a prize reroll on the next UpdateOffers regardless of the timer, and makes
    /// SelectDailyWinnables stamp that refresh at the current time.
    /// </summary>
    bool m_forceNewPrizes = false;
    [NonSerialized]
    MultiDayPrize m_currentMultidayPrize;
    [NonSerialized]
    WorldAveragePrize m_currentWorldAveragePrize;

    /// <summary>
    /// Cap on character prizes per set once an accessory has been bought; before that, SelectPrizes
    /// caps characters at 2.
    /// </summary>
    private const int MAX_CHARACTER_PRIZES = 4;
    private const int MAX_CUSTOM_ACCESSORY_PRIZES = 3;
    private const int MIN_REGULAR_CHARACTERS = 1;
    private const int MIN_ACCESSORIES = 1;
    private const int MIN_HATS = 1;

    private DateTime m_lastReplayShareTime;

    /// <summary>
    /// Candidates for the results screen offer. Init adds them to m_offerSelector at the same
    /// indices.
    /// </summary>
    [SerializeField, ReorderableList(false)]
    List<Offer> m_endSessionOffers;
    /// <summary>
    /// Coin packs. InitialiseCoinValues reads the first entry's store value, and
    /// GetNonSpecialEquivalent matches entries by price tier.
    /// </summary>
    [SerializeField]
    List<CoinScreenOffer> m_purchaseScreenOffers;
    [SerializeField, ReorderableList(false)]
    List<ThemeOffer> m_themeOffers;

    /// <summary>
    /// Fixed order of early prize characters, consumed five per refresh by SelectPrizes until the
    /// list runs out.
    /// </summary>
    [SerializeField]
    List<string> m_characterInitialPachinkoOrder;
    [SerializeField]
    List<int> m_themePrizeAppearanceIntervals;

    /// <summary>
    /// Pool for InitMultiDayReward, filtered by each prize's total-star range.
    /// </summary>
    [SerializeField]
    List<MultiDayPrize> m_multiDayPrizes;

    [SerializeField]
    List<WorldAveragePrize> m_worldAveragePrizes;

    /// <summary>
    /// A non-character prize entry with its selection weight settings.
    /// </summary>
    [Serializable]
    public class NonCharacterPrizeRecord
    {
        [SerializeField]
        public string m_prizeId;
        [SerializeField]
        public RegrowthSelectionParams m_chance;
        [SerializeField]
        public bool m_canReplaceUnlockedCharacter = true;
    }

    //we don't show duplicate non-character prizes in the Pachinko at the same time
    [SerializeField]
    NonCharacterPrizeRecord[] m_nonCharacterPrizes;
    /// <summary>
    /// Weighted selector over m_nonCharacterPrizes, built in Init. SelectPrizes clears its masks
    /// before each use.
    /// </summary>
    RegrowthSelector<NonCharacterPrizeRecord> m_nonCharacterPrizeSelector;
    //for rares & themes, less likely as you own more of the game, more likely as they haven't been seen in a while
    [SerializeField]
    AnimationCurve m_chanceOfRareCurve;
    [SerializeField]
    AnimationCurve m_chanceOfThemeCurve;
    [SerializeField]
    //chance of a duplicate / nonrare
    RandomRange m_chanceOfNonRare;
    [SerializeField]
    //y value of the curve is the proportion of custom accessories that are locked
    //so at x=0, none are locked, at x=1 it's all locked, i.e. as you get more, the chances of another go down
    //it's normal to "accept the first offer" if your chance of finding another accessory on your CURRENT kong is low, so this helps avoid that
    RandomRange m_chanceOfAccessory;

    /// <summary>
    /// Reused by GetNotificationTextPrizes instead of allocating a new builder on each call.
    /// </summary>
    System.Text.StringBuilder m_notificationTextBuilder = new System.Text.StringBuilder(128);


    private const float NUM_DAYS_BETWEEN_THEMES = 10f;
    /// <summary>
    /// Quarter-day new-prize interval, used instead of a full day while the refresh count is 0 or
    /// 1.
    /// </summary>
    [NonSerialized]
    const float m_firstNewPrizesInterval = 0.25f;

    #region OfferTypes
    /// <summary>
    /// Shared data and payout logic for every offer kind. Subclasses fix Cost and Reward, and those
    /// that unlock content override ApplyReward.
    /// </summary>
    public abstract class OfferBase
    {
        public abstract OfferRewardType Reward { get; }

        public abstract OfferCostType Cost { get; }
        public abstract bool CanRewardBeApplied();

        public virtual int PurchasePriceTier
        {
            get { return m_purchasePriceTier; }
        }

        //Analytics
        public string Id { get { return m_id; } set { m_id = value; } }

        [SerializeField]
        string m_id = "uniqueid";

        

        //UI.
        public string m_particleAwarded;
        /// <summary>
        /// Sound played by the manager's ApplyReward unless the award is silent.
        /// </summary>
        public string m_soundAwarded = "luckySlingWin";


        //Content & Rules.
        [SerializeField]
        String m_displayText = "Offer Text";
        [SerializeField]
        private int m_purchasePriceTier;
        [SerializeField]
        public int m_percentExtra;

        /// <summary>
        /// Localised store price of this offer's product, as supplied by the store manager.
        /// </summary>
        public virtual string DisplayedPurchaseCost
        {
            get { return Game.StoreManager.GetProductPriceById(m_costProductId);}
        }

        [SerializeField]
        public string m_costProductId = string.Empty;
        //cost bit
        public string DisplayText
        {
            get
            {
                return m_displayText;
            }
        }

        /// <summary>
        /// A free purchase skips the store: AcceptCurrentOffer calls OnProductPurchased directly
        /// with the product id.
        /// </summary>
        public bool m_isFreePurchase = false;
        /// <summary>
        /// Only coin purchases with this flag receive the IAP_COIN_BONUS multiplier in
        /// ApplyRewardType.
        /// </summary>
        public bool m_affectedByCoinSale = false;

        [SerializeField]
        private int m_rewardAmount = 1;

        public virtual string ProductId
        {
            get { return m_costProductId; }
        }

        /// <summary>
        /// Coins per invite, reported only for invite-cost offers; zero for every other offer.
        /// </summary>
        public int RewardAmountPerInvite
        {
            get
            {
                if (Cost == OfferCostType.GOOGLE_APP_INVITE)
                {
                    return m_rewardAmount;
                }

                return 0;
            }
        }
        /// <summary>
        /// Starts from the configured amount, except that invite offers multiply it by the number
        /// of invites sent. A watch-ad offer is then scaled by any ADVERTS_COIN_REWARD modifier and
        /// truncated, so 25 coins with a modifier of 1.5 gives 37.
        /// </summary>
        public int RewardAmount
        {
            get
            {
                int result = 0;
                if (Cost == OfferCostType.PURCHASE && Reward == OfferRewardType.GET_COINS)
                {
                    result = m_rewardAmount;
                }
                else if (Cost == OfferCostType.GOOGLE_APP_INVITE)
                {
                    result = (m_rewardAmount * PlayInvites.GetNumInvites());
                }
                else
                {
                    result = m_rewardAmount;
                }

                float value;
                if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.ADVERTS_COIN_REWARD, out value))
                {
                    if (Cost == OfferCostType.WATCH_AD)
                    {
                        result = (int)(result * value);
                    }
                }
                
                return result;
            }
        }

        /// <summary>
        /// Default payout for coin-type rewards. The parameter has no effect here; only overrides
        /// use it.
        /// </summary>
        public virtual void ApplyReward(bool AwardCoins = true)
        {
            ApplyRewardType(Reward, RewardAmount);
        }

        /// <summary>
        /// MULTIPLY_COINS passes the amount to RewardMultiplySessionCoins. GET_COINS records
        /// purchases through CoinsPurchased and every other source through RewardCoins. Unlock-type
        /// rewards reach the default branch, which only logs; their offer classes override
        /// ApplyReward to unlock content.
        /// </summary>
        internal void ApplyRewardType(OfferRewardType reward, int amount)
        {
            Debug.Log("ApplyRewardType : " + reward);
            switch (Reward)
            {
                case OfferRewardType.NONE: break;

                case OfferRewardType.MULTIPLY_COINS:
                    Game.Inventory.RewardMultiplySessionCoins(amount);
                    break;

                case OfferRewardType.SECOND_CHANCE:
                    break;

                case OfferRewardType.GET_COINS:
                    if (Cost == OfferCostType.PURCHASE)
                    {
                        // The coin sale bonus is rounded to the nearest coin: 1000 coins with a
                        // modifier of 1.25 becomes 1250, and 333 with 1.2 (399.6) becomes 400.
                        float value = 0.0f;
                        if (m_affectedByCoinSale && 
                            Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.IAP_COIN_BONUS, out value))
                        {
                            float newAmount = (float)amount * value;
                            amount = ExtensionsFloat.RoundToClosestInt(newAmount);
                        }

                        Game.Inventory.CoinsPurchased(amount);
                    }
                    else
                    {
                        Game.Inventory.RewardCoins(amount);
                    }

                    break;

                default:
                    Debug.Log("Unknown Reward " + reward);
                    break;
            }
        }

        [NonSerialized]
        int m_adjustedCoinRewardAmount = 0;
        

        public void CalcAdjustedCoinAmount(float basePurchaseValue)
        {
            m_adjustedCoinRewardAmount = m_rewardAmount;
        }
    }
    /// <summary>
    /// Configurable results-screen offer whose cost, reward, weight and conditions come from
    /// serialized data.
    /// </summary>
    [Serializable]
    public class Offer : OfferBase
    {
        public override OfferRewardType Reward
        {
            get { return m_reward; }
        }

        public override OfferCostType Cost
        {
            get { return m_cost; }
        }

        public override bool CanRewardBeApplied()
        {
            return true;
        }

        [SerializeField]
        OfferCostType m_cost;
        [SerializeField]
        OfferRewardType m_reward;

        [HideConditional("m_cost", (int)OfferCostType.COINS)]
        [SerializeField]
        public int m_costAmount = 1;
        [SerializeField]
        RegrowthSelectionParams m_chance;
        [SerializeField]
        [ReorderableList(true)]
        List<OfferCondition> m_conditions;

        public RegrowthSelectionParams Chance { get { return m_chance; } }

        public bool IsEmptyOffer { get { return m_reward == OfferRewardType.NONE; } }

        /// <summary>
        /// Checks run in order and the first failure rejects the offer: challenge offers outside
        /// the editor, any failing condition, ads not ready or no connection, second chances with
        /// no revive node or after a revive, purchases with no store, no price or no connection,
        /// then the extra gating for the invite offer.
        /// </summary>
        internal bool IsCurrentlyValid()
        {
            if (!Application.isEditor)
            {
                if (m_cost == OfferCostType.CHALLENGE)
                {
                    return false;
                }
            }

            for (int i = 0; i < m_conditions.Count; i++)
            {
                if (m_conditions[i].IsFalse(this))
                {
                    return false;
                }
            }

            //Some offers should only be relevant if an ad is ready to show...
            if (Cost == OfferCostType.WATCH_AD)
            {
                if (!Game.AdManager.IsReadyToShowRewardedVideo("RewardedVideo_" + this.Id) || !Game.Offers.IsOnlineCached)
                {
                    return false;
                }
            }

            if (Reward == OfferRewardType.SECOND_CHANCE)
            {
                if (!Game.State.HasReviveNode() || Game.State.HasRevived)
                {
                    return false;
                }
            }

            if (Cost == OfferCostType.PURCHASE)
            {
                if (!Game.StoreManager.IsReady() || ExtensionsStringBuilder.IsNullOrEmpty(Game.StoreManager.GetProductPriceById(ProductId)) || !Game.Offers.IsOnlineCached)
                {
                    return false;
                }
            }

            // The invite offer needs at least 20 sessions, 3 of them contiguous, and no invite
            // offer shown since the last prize refresh. Once any invite has been sent, it also
            // needs at least 5 refreshes since the last invite reward.
            if (Id == "googleAppInvite")
            {
                if (Game.Stats.GetStatPersistent("sessions") < 20
                    || Game.Stats.GetStatPersistent("sessionsContiguous") < 3)
                {
                    return false;
                }

                if (Game.Stats.GetStatPersistent("inviteOffersSincePrizeRefresh") >= 1)
                {
                    return false;
                }

                bool hadInviteBefore = Game.Stats.GetStatPersistent("appInvites") > 0;
                if (hadInviteBefore && Game.Stats.GetStatPersistent("prizeRefreshInvite") < 5)
                {
                    return false;
                }

                //If you're not going to be able to post anywhere, don't invite your friends...
                if (!Game.GameServices.IsLoggedIn())
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Coin-screen pack: always a purchase that pays out coins.
    /// </summary>
    [Serializable]
    public class CoinScreenOffer : OfferBase
    {
        public override OfferCostType Cost
        {
            get { return OfferCostType.PURCHASE; }
        }

        public override OfferRewardType Reward
        {
            get { return OfferRewardType.GET_COINS; }
        }

        public override bool CanRewardBeApplied()
        {
            return true;
        }
    }

    /// <summary>
    /// Daily world-average prize with no cost and a configurable reward kind, paid out by
    /// RewardWorldAveragePrize.
    /// </summary>
    [Serializable]
    public class WorldAveragePrize : OfferBase
    {
        public Sprite m_icon;
        public OfferRewardType m_rewardType = OfferRewardType.GET_COINS;

        public override OfferCostType Cost
        {
            get { return OfferCostType.NONE; }
        }

        public override OfferRewardType Reward
        {
            get { return m_rewardType; }
        }

        public override bool CanRewardBeApplied()
        {
            return true;
        }
    }


    /// <summary>
    /// Multi-day prize. InitMultiDayReward picks one whose star range contains DAILY_TOTAL_STARS
    /// and rolls the required days from m_daysMin and m_daysMax.
    /// </summary>
    [Serializable]
    public class MultiDayPrize : OfferBase
    {
        public int m_daysMin = 3;
        public int m_daysMax = 3;
        public int m_totalStarsMinimum;
        public int m_totalStarsMaximum;

        public Sprite m_icon;

        public OfferRewardType m_rewardType = OfferRewardType.GET_COINS;

        public override OfferCostType Cost
        {
            get { return OfferCostType.NONE; }
        }

        public override OfferRewardType Reward
        {
            get { return m_rewardType; }
        }

        public override bool CanRewardBeApplied()
        {
            return true;
        }
    }

    /// <summary>
    /// Coin-priced offer that unlocks a random locked rare. PickRareKong must run before
    /// ApplyReward, which dereferences the picked template.
    /// </summary>
    public class RareKongOffer : Offer
    {
        public override OfferCostType Cost
        {
            get { return OfferCostType.COINS; }
        }

        public override bool CanRewardBeApplied()
        {
            return true;
        }

        public override OfferRewardType Reward
        {
            get { return OfferRewardType.RARE_UNLOCK; }
        }

        [SerializeField]
        public int m_coinReward;


        //So the Display Name is consistent through the Purchase, Adverts, & Reward Phases
        CharacterTemplate m_rareKong;

        /// <summary>
        /// Stores the pick, so the name shown during the purchase, advert and reward steps stays
        /// the same.
        /// </summary>
        public void PickRareKong()
        {
            m_rareKong = Game.Inventory.GetRandomLockedRare();
        }

        public string GetDisplayNameRarePicked()
        {
            if (m_rareKong.NotNull())
            {
                return StringTable.Localise(m_rareKong.DisplayName);
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetRareID()
        {
            if (m_rareKong.NotNull())
            {
                return m_rareKong.Id;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlocks the picked rare and makes it the selected character.
        /// </summary>
        public override void ApplyReward(bool AwardCoins = true)
        {
            Game.Inventory.UnlockCharacter(m_rareKong);
            Debug.Log("Rare Offer - Unlocking the " + m_rareKong.Id);

            Game.Instance.SetSelectedCharacter(m_rareKong.Id);
        }

        

        public bool IsOfferValid()
        {
            if (!Game.Inventory.HasLockedRaresAvailable())
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Purchasable theme, or a bundle of themes when m_theme is null.
    /// </summary>
    [Serializable]
    public class ThemeOffer : OfferBase
    {
        public override OfferCostType Cost
        {
            get { return OfferCostType.PURCHASE; }
        }

        public override OfferRewardType Reward
        {
            get {  return OfferRewardType.THEME_UNLOCK; }
        }

        /// <summary>
        /// Applicable while the main theme or any bundled theme is still locked.
        /// </summary>
        public override bool CanRewardBeApplied()
        {
            bool canApply = false;
            if (m_theme != null)
            {
                if (!Game.Inventory.IsThemeUnlocked(m_theme))
                {
                    canApply = true;
                }
            }

            for (int i = 0; i < m_bundledThemes.Length; i++)
            {
                if (!Game.Inventory.IsThemeUnlocked(m_bundledThemes[i]))
                {
                    canApply = true;
                }
            }

            return canApply;
        }

        [SerializeField]
        public int m_coinReward;
        [SerializeField]
        public ThemeTemplate m_theme;
        [SerializeField]
        public ThemeTemplate[] m_bundledThemes = null;

        /// <summary>
        /// Unlocks the main theme, or else every bundled theme and equips the first of them. A
        /// trial bonus is paid when the equipped theme is a live event trial item; this check comes
        /// before the SetTheme call below, so it refers to the theme in use at purchase time. Coin
        /// rewards are skipped when AwardCoins is false, as on restores.
        /// </summary>
        public override void ApplyReward(bool AwardCoins = true)
        {
            ThemeTemplate prizeTheme = null;

            if (m_theme != null)
            {
                Game.Inventory.UnlockTheme(m_theme.Id);
                prizeTheme = m_theme;
            }
            else if (m_bundledThemes != null)
            {
                for (int i = 0; i < m_bundledThemes.Length; i++)
                {
                    if (m_bundledThemes[i] != null)
                    {
                        if (m_bundledThemes[i].NotNull())
                        {
                            Game.Inventory.UnlockTheme(m_bundledThemes[i].Id);
                            if (prizeTheme.IsNull())
                            {
                                prizeTheme = m_bundledThemes[i];
                            }
                        }
                    }
                }
            }

            if (Game.LiveEvents.IsTrialItem(Game.Inventory.CurrentTheme.Id))
            {
                int trialBonus = Game.LiveEvents.GetTrialItemBonusCoins(Game.Inventory.CurrentTheme.Id);
                if (trialBonus > 0)
                {

                    Game.Inventory.CoinsPurchased(trialBonus);
                    Game.UI.Title.OnPurchasedBundle();
                    DoCoinPurchaseEffects("coinPurchase0");
                }
            }

            if (m_coinReward > 0)
            {
                if (AwardCoins)
                {
                    Game.Inventory.CoinsPurchased(m_coinReward);
                    Game.UI.Title.OnPurchasedBundle();
                    DoCoinPurchaseEffects("coinPurchase0");
                }
            }

            if (prizeTheme.NotNull())
            {
                Game.Inventory.SetTheme(prizeTheme);
            }

            Game.UI.CharacterSelect.OnThemeUnlocked();
        }

        internal void SetViewed()
        {
            Game.Save.FirstTimeEvents.RegisterTutorialEvent(Id);
        }

        /// <summary>
        /// Invalid offers and the default theme count as already viewed, so HasUnviewedThemes
        /// ignores them.
        /// </summary>
        internal bool HasBeenViewed()
        {
            if (!IsOfferValid() || m_theme == Game.Inventory.GetCurrentThemeDefault())
            {
                return true;
            }
            else
            {
                return Game.Save.FirstTimeEvents.IsTutorialEventRegistered(Id);
            }
        }

        /// <summary>
        /// A bundle stops being valid once any of its themes is unlocked. A single theme is always
        /// valid here.
        /// </summary>
        public bool IsOfferValid()
        {
            if (IsThemeBundle())
            {
                for (int i = 0; i < m_bundledThemes.Length; i++)
                {
                    if (Game.Inventory.IsThemeUnlocked(m_bundledThemes[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public bool IsThemeBundle()
        {
            return m_theme == null;
        }

    }
    #endregion

    /// <summary>
    /// Offer that sells customisation bundles in steps, with one product id per step chosen from
    /// the number of locked customs.
    /// </summary>
    [Serializable]
    public class OfferCustomKongs : OfferBase
    {
        [Comment("Which purchase, the first one being to unlock 1 custom, and so on", CommentType.None)]
        [SerializeField]
        string[] m_productIds;

        [SerializeField]
        string m_productIDPrefix;

        public string GetProductPrefix
        {
            get { return m_productIDPrefix; }
        }
        public override OfferCostType Cost
        {
            get { return OfferCostType.PURCHASE; }
        }

        public override OfferRewardType Reward
        {
            get { return OfferRewardType.BUNDLE; }
        }

        /// <summary>
        /// The locked custom count doubles as the price tier.
        /// </summary>
        public override int PurchasePriceTier
        {
            get { return Game.CustomCharacters.GetNumLockedCustoms(); }
        }

        public override bool CanRewardBeApplied()
        {
            // Applicable while fewer accessories are unlocked than the bundle contains.
            if (Game.CustomCharacters.GetNumUnlockedAccessories() < Game.CustomCharacters.GetTotalAccessoriesInBundle())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets m_forceNewPrizes when anything was unlocked, so the next UpdateOffers rerolls the
        /// prize set. AwardExtras is false for restores.
        /// </summary>
        public override void ApplyReward(bool AwardExtras = true)
        {
            //apply for the highest unlocked kong, usually the new avatar
            int numUnlocked = Game.CustomCharacters.ApplyCustomSolleviaBundle();
            if (numUnlocked > 0)
            {
                Game.Offers.m_forceNewPrizes = true;
            }

            //we won't want to show any "new accessory" tutorials since we are unlocking a bunch of them
            if (!AwardExtras)
            {
                Game.Save.FirstTimeEvents.SkipCustomCharacterTutorials();
                Debug.Log("Skipping KongME tutorials since the Bundle was being retored");
            }
        }

        /// <summary>
        /// With 2 locked customs the index is 1 and m_productIds[1] is sold; with none locked the
        /// index is -1 and the result is null.
        /// </summary>
        public override string ProductId
        {
            get
            {
                //which purchase option they're currently at
                int whichPurchase = Game.CustomCharacters.GetNumLockedCustoms() - 1;
                if (whichPurchase >= 0 && whichPurchase < m_productIds.Length)
                {
                    return m_productIds[whichPurchase];
                }

                return null;
            }
        }

        public override string DisplayedPurchaseCost
        {
            get
            {
                //E.G. £2.99
                return Game.StoreManager.GetProductPriceById(ProductId);
            }
        }
    }

    /// <summary>
    /// Character bundle that also grants coins, revives and head starts. It is applicable only
    /// while the character is still locked.
    /// </summary>
    [Serializable]
    public class OfferBundle : OfferBase
    {
        public override OfferCostType Cost
        {
            get { return OfferCostType.PURCHASE; }
        }

        public override OfferRewardType Reward
        {
            get { return OfferRewardType.GET_COINS; }
        }

        public override bool CanRewardBeApplied()
        {
            return !Game.Inventory.IsCharacterUnlocked(m_character);
        }

        [SerializeField]
        public string m_character;
        [SerializeField]
        public int m_coins;
        [SerializeField]
        public int m_revives;
        [SerializeField]
        public int m_headStarts;

        /// <summary>
        /// Extras are skipped on restore (AwardExtras false), so those coins and items are not
        /// granted a second time.
        /// </summary>
        public override void ApplyReward(bool AwardExtras = true)
        {
            Game.Inventory.UnlockCharacter(m_character);
            if (AwardExtras)
            {
                Game.Inventory.CoinsPurchased(m_coins);
                //these are awarded at the start of the next round
                Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.AUTO_REVIVE, m_revives);
                Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, m_headStarts);
            }
            Game.UI.CharacterSelect.OnPurchasedRandom();
        }
    }


    #region External
    public bool HasPriorOffer()
    {
        return (m_priorOffer != null);
    }

    public CoinScreenOffer GetCoinScreenOffer(string offerId)
    {
        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            if (m_purchaseScreenOffers[i].Id == offerId)
            {
                return m_purchaseScreenOffers[i];
            }
        }

        return null;
    }

    //returns false if it failed.
    internal bool CoinScreenOfferPurchase(string offerId)
    {
        // Remembers the displaced end-session offer, so CompletePurchase can put it back after the
        // coin-screen purchase.
        if (m_currentOffer.NotNull())
        {
            m_priorOffer = m_currentOffer;
        }

        // Later matches overwrite earlier ones, so if ids repeat, theme offers win over bundles
        // and bundles win over coin packs.
        OfferBase offerToUse = null;

        //look through the coin bundles
        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            if (m_purchaseScreenOffers[i].Id == offerId)
            {
                offerToUse = m_purchaseScreenOffers[i];
            }
        }

        if (m_bundleRandom.NotNull() && m_bundleRandom.Id == offerId)
        {
            offerToUse = m_bundleRandom;
        }

        if (m_bundleCustomCharacters.NotNull() && m_bundleCustomCharacters.Id == offerId)
        {
            offerToUse = m_bundleCustomCharacters;
        }

        //look through the theme
        for (int i = 0; i < m_themeOffers.Count; i++)
        {
            if (m_themeOffers[i].Id == offerId)
            {
                offerToUse = m_themeOffers[i];
            }
        }

        // Resets the completion flag so ApplyReward will pay this offer, then starts the store
        // flow.
        if (offerToUse.NotNull())
        {
            m_currentOffer = offerToUse;
            m_currentOfferCompleted = false;
            AcceptCurrentOffer();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Coin amount of the coin pack at the same price tier, or zero when none matches.
    /// </summary>
    internal int GetNonSpecialEquivalent(Offer currentOffer)
    {
        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            if (m_purchaseScreenOffers[i].PurchasePriceTier == currentOffer.PurchasePriceTier)
            {
                return m_purchaseScreenOffers[i].RewardAmount;
            }
        }

        return 0;
    }

    /// <summary>
    /// Redeem codes take the form "character.&lt;id&gt;" (which also covers the three special ids
    /// below), "characterList." or "characterExceptList." followed by dot-separated ids.
    /// "character." needs the dot straight after the word, so it never matches the two list
    /// prefixes.
    /// </summary>
    private const string REDEEM_CHAR_PREFIX = "character.";
    private const string REDEEM_CHAR_LIST_PREFIX = "characterList.";
    private const string REDEEM_CHAR_EXCEPT_LIST_PREFIX = "characterExceptList.";
    private const string REDEEM_ALL_REGULAR_CHARACTERS = "allregular";
    private const string REDEEM_ALL_CHARACTERS = "wholekaboodle";
    private const string REDEEM_ALL_HATS = "allHats";

    /// <summary>
    /// Unlocks content for a redeem code and returns a short result text, or null when nothing
    /// applied, as for "character.x" when UnlockCharacter returns 0. Any other text is tried as a
    /// store product id, paying that offer's reward without the store and reporting its coin
    /// amount.
    /// </summary>
    internal string RedeemCodeOfferComplete(string item)
    {
        if (ExtensionsStringBuilder.NotNullOrEmpty(item) && item.StartsWith(REDEEM_CHAR_PREFIX, StringComparison.Ordinal))
        {
            string characterId = item.Substring(REDEEM_CHAR_PREFIX.Length);

            if (characterId == REDEEM_ALL_REGULAR_CHARACTERS)
            {
                Game.Inventory.UnlockAllCharacters();
                Game.Instance.SaveData(true);
                return "UNLOCKED ALL"; ;
            }

            // "wholekaboodle" passes true to UnlockAllCharacters, unlike "allregular".
            if (characterId == REDEEM_ALL_CHARACTERS)
            {
                Game.Inventory.UnlockAllCharacters(true);
                Game.Instance.SaveData(true);
                return "UNLOCKED ALL"; ;
            }

            else if (characterId == REDEEM_ALL_HATS)
            {
                Game.Inventory.UnlockAllHats(true);
                Game.Instance.SaveData(true);
                return "UNLOCKED HATS"; ;
            }

            else if (Game.Inventory.UnlockCharacter(characterId) > 0)
            {
                Game.Instance.SaveData(true);
                return "UNLOCKED";
            }
        }
        else if (ExtensionsStringBuilder.NotNullOrEmpty(item) && item.StartsWith(REDEEM_CHAR_LIST_PREFIX, StringComparison.Ordinal))
        {
            string characterIdList = item.Substring(REDEEM_CHAR_LIST_PREFIX.Length);

            // "characterList.a.b" unlocks characters a and b.
            string[] characterIds = characterIdList.Split('.');
            foreach(string characterId in characterIds)
            {
                Game.Inventory.UnlockCharacter(characterId);
            }
            Game.Instance.SaveData(true);
            return "UNLOCKED";
        }
        else if (ExtensionsStringBuilder.NotNullOrEmpty(item) && item.StartsWith(REDEEM_CHAR_EXCEPT_LIST_PREFIX, StringComparison.Ordinal))
        {
            // Unlocks every locked character whose id is not listed: "characterExceptList.a"
            // unlocks all of them except a.
            string characterIdList = item.Substring(REDEEM_CHAR_EXCEPT_LIST_PREFIX.Length);

            string[] characterIds = characterIdList.Split('.');

            List<string> toUnlock = new List<string>(50);
            List<CharacterTemplate> lockedChars = Game.Inventory.LockedCharacters;
            foreach (CharacterTemplate template in lockedChars)
            {
                bool foundInList = false;
                foreach (string characterId in characterIds)
                {
                    if (characterId == template.Id)
                    {
                        foundInList = true;
                        break;
                    }
                }
                if (!foundInList)
                {
                    toUnlock.Add(template.Id);
                }
            }

            foreach (string characterId in toUnlock)
            {
                Game.Inventory.UnlockCharacter(characterId);
            }
            Game.Instance.SaveData(true);
            return "UNLOCKED";
        }
        else
        {
            OfferBase offerForItem = FindOfferByProductId(item);
            if (offerForItem.NotNull())
            {
                // Clears the flag so an earlier payout does not block this reward.
                m_currentOfferCompleted = false;
                ApplyReward(offerForItem);

                return offerForItem.RewardAmount + " COINS";
            }
        }

        return null;
    }

    #endregion

    [SerializeField]
    OfferBundle m_bundleRandom;
    [SerializeField]
    OfferBundle m_bundleEarth;
    [SerializeField]
    OfferCustomKongs m_bundleCustomCharacters;

    /// <summary>
    /// Every offer that can carry a product id, built by InitOffers for FindOfferByProductId and
    /// InitialiseCoinValues.
    /// </summary>
    [NonSerialized]
    List<OfferBase> m_allOffers = new List<OfferBase>();
    #region Init

    /// <summary>
    /// Must run before the other members are used. It hooks the store, ad and invite callbacks and
    /// builds both selectors. Refresh times load before UpdateNetworkTimeOffset, so that call can
    /// clamp any that lie in the future. InitOffers must run before SelectDailyWinnables, which
    /// saves and may need product lookups.
    /// </summary>
    public void Init()
    {
        m_currentOffer = null;
        Game.AdManager.OnRewardedVideoComplete += OnAdComplete;

        PlayInvites.OnAppInviteComplete += OnAppInviteComplete;

        Game.StoreManager.OnReconcileStoreItem += OnReconcileStoreItem;
        Game.StoreManager.OnProductPurchased += OnProductPurchased;
        Game.StoreManager.OnProductRestored += OnProductRestored;

        Game.StoreManager.OnStoreLoaded += OnStoreLoaded;

        m_nonCharacterPrizeSelector = new RegrowthSelector<NonCharacterPrizeRecord>(m_nonCharacterPrizes.Length);
        for (int i = 0; i < m_nonCharacterPrizes.Length; i++)
        {
            m_nonCharacterPrizeSelector.AddSelection(m_nonCharacterPrizes[i], m_nonCharacterPrizes[i].m_chance);
        }

        // A missing or unparsable value leaves the DateTime default, so that interval is due at
        // once.
        for (int i = 0; i < m_lastRefreshTimes.Length; i++)
        {
            string lastRefreshTime = Game.Save.GetStringValue(m_lastRefreshTimeKeys[i]);
            if (lastRefreshTime.NotNullOrEmpty())
            {
                DateTime.TryParse(lastRefreshTime, out m_lastRefreshTimes[i]);
            }
        }

        UpdateNetworkTimeOffset();

        // Selector indices match m_endSessionOffers, which SelectOfferEndSession relies on when it
        // masks by index.
        for (int i = 0; i < m_endSessionOffers.Count; i++)
        {
            m_offerSelector.AddSelection(m_endSessionOffers[i], m_endSessionOffers[i].Chance);
        }

        bool forceNewNextDailyPrizes = false;

        // A missing key or an unreadable list forces new prizes even before the timer runs out.
        if (!Game.Save.HasKey(GameSave.KeyString.DAILY_WINNABLE_NEXT) || !LoadWinnables(GameSave.KeyString.DAILY_WINNABLE_NEXT, out m_dailyWinnableCharactersNext))
        {
            forceNewNextDailyPrizes = true;
        }

        InitOffers();

        if (IsNewPrizesTime() || forceNewNextDailyPrizes)
        {
            SelectDailyWinnables();
        }
        else
        {
            // Otherwise the current set and the free play flag are restored from the save.
            m_hasFreePachinko = Game.Save.GetIntValue(GameSave.KeyInt.HAS_FREE_PACHINKO) > 0;
            LoadWinnables(GameSave.KeyString.DAILY_WINNABLE, out m_dailyWinnableCharacters);
        }

        m_deferredPurchaseQueue.Clear();
        // SaveDeferredPurchases writes deferred purchases as a JSON list of product id strings.
        string deferredPurchases = Game.Save.GetStringValue(GameSave.KeyString.DEFERRED_PURCHASES);
        if(ExtensionsStringBuilder.NotNullOrEmpty(deferredPurchases))
        {
            JSONObjectTorlavan jsonDefList = JSONObjectTorlavan.Create(deferredPurchases);
            if(jsonDefList.NotNull() && jsonDefList.list.NotNull())
            {
                for (int i=0; i<jsonDefList.list.Count; i++)
                {
                    m_deferredPurchaseQueue.Add(jsonDefList.list[i].str);
                }
            }
        }

        NativeUtils.NotificationClearCurrent();

        InitMultiDayReward();
        InitWorldAvgReward();
    }

    /// <summary>
    /// Visits theme offers in random order and returns the prize character id of the first paid,
    /// single, still-locked theme that has one; null when there is none.
    /// </summary>
    public string GetNextLockedThemePrize()
    {
        int[] randomIndices = new int[m_themeOffers.Count];
        Utils.RandomIndices(ref randomIndices);

        for (int i = 0; i < m_themeOffers.Count; i++)
        {
            ThemeOffer theme = m_themeOffers[randomIndices[i]];
            if (theme.NotNull())
            {
                if (!theme.m_isFreePurchase)
                {
                    if( theme.m_theme.NotNull() )
                    {
                        ThemeTemplate t = theme.m_theme;
                        if (!Game.Inventory.IsThemeUnlocked(t) && t.GetPrizeCharacter().NotNull())
                        {
                            return t.GetPrizeCharacter().Id;
                        }
                    }
                }
            }
        }

        return null;
    }

    private void InitOffers()
    {
        m_allOffers.Clear();

        for (int i = 0; i < m_endSessionOffers.Count; i++)
        {
            m_allOffers.Add(m_endSessionOffers[i]);
        }

        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            m_allOffers.Add(m_purchaseScreenOffers[i]);
        }

        for (int i = 0; i < m_themeOffers.Count; i++)
        {
            m_allOffers.Add(m_themeOffers[i]);
        }

        m_allOffers.Add(m_bundleRandom);
        m_allOffers.Add(m_bundleEarth);
        m_allOffers.Add(m_bundleCustomCharacters);

    }

    /// <summary>
    /// A reconciled store item is handled as a successful purchase.
    /// </summary>
    void OnReconcileStoreItem(string productId)
    {
        OnProductPurchased(true, productId);
    }

    /// <summary>
    /// A restore pays out without extras and raises the restore prompt. The price tier is recorded
    /// even when no reward could be applied, and the game is saved either way.
    /// </summary>
    void OnProductRestored(string productId)
    {
        OfferBase offer = FindOfferByProductId(productId);

        if (offer.NotNull() && offer.CanRewardBeApplied())
        {
            offer.ApplyReward(false);
            m_ShowRestoredPurchasesPrompt = true;
        }

        if (offer.NotNull())
        {
            UpdatePurchaseTier(offer.PurchasePriceTier, false);
        }

        Game.Instance.SaveData(true);
    }

    /// <summary>
    /// A purchase that matches the current offer goes through CompletePurchase, which may restore a
    /// prior offer. Any other product id is looked up and paid directly. A failed purchase changes
    /// nothing.
    /// </summary>
    void OnProductPurchased(bool result, string productId)
    {
        if (result)
        {
            if (m_currentOffer.NotNull() &&
                m_currentOffer.Cost == OfferCostType.PURCHASE &&
                m_currentOffer.ProductId == productId)
            {
                if (m_currentOffer.CanRewardBeApplied())
                {
                    UpdatePurchaseTier(m_currentOffer.PurchasePriceTier, false);

                    Game.Stats.AdjustStat(productId);
                    CompletePurchase(productId);
                }
            }
            else
            {
                OfferBase offer = FindOfferByProductId(productId);

                if (offer.NotNull() && offer.CanRewardBeApplied())
                {
                    UpdatePurchaseTier(offer.PurchasePriceTier, false);

                    ApplyReward(offer);
                }
            }

            Game.Instance.SaveData(true);
        }
    }

    /// <summary>
    /// The stat only rises, and the backend receives the larger of the two values: with a stored 2
    /// and a tier of 1, the stat stays 2 and 2 is reported. Tiers that came from the cloud are not
    /// reported back.
    /// </summary>
    internal void UpdatePurchaseTier(int tier, bool fromCloud)
    {
        int highestTier = (int)Game.Stats.GetStatPersistent("highestPurchasedTier");
        if( tier > highestTier )
        {
            Game.Stats.SetStat("highestPurchasedTier", tier);
        }

        if (!fromCloud)
        {
            Game.Backend.ReportPurchaseTier(Mathf.Max(tier, highestTier));
        }
    }
    #endregion

    public bool ShouldShowFreeThemePrompt()
    {
        //note: this alone doesn't mean they should see the free theme popup, only in combination with "new prizes" shown
        return GetCurrentFreeTheme() != null;
    }

    [NonSerialized]
    ThemeOffer m_currentFreeTheme = null;
    public ThemeOffer GetCurrentFreeTheme()
    {
        return m_currentFreeTheme;
    }

    internal void AcknowledgeFreeTheme()
    {
        m_currentFreeTheme = null;
    }

    /// <summary>
    /// Due only once the rollover time has strictly passed.
    /// </summary>
    bool IsNewPrizesTime()
    {
        if (IsFinalPrizes())
            return false;

        if (GetTimeTillRolloverNewPrizes().TotalSeconds < 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns when the next prize wheel lucky sling prompt should be shown. This will be suppressed in favour
    /// of the root-node screen showing instead to introduce the feature.
    /// </summary>
    public bool IsPrizeWheelTime()
    {
        // The wheel timer applies only after the first wheel play is recorded; the wheel is then
        // due at zero seconds or less.
        if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel"))
        {
            if (GetTimeTillRolloverPrizeWheel().TotalSeconds <= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unbiased device time shifted by the server offset. Every rollover is measured against this
    /// value.
    /// </summary>
    public DateTime GetNow()
    {
        return (UnbiasedTime.Instance.Now().AddSeconds(m_networkTimeOffset));
    }

    public TimeSpan GetTimeTillRolloverNewPrizes()
    {
        return GetRolloverTime(IntervalType.NEW_PRIZES) - GetNow();
    }

    public TimeSpan GetTimeTillRolloverPrizeWheel()
    {
        return GetRolloverTime(IntervalType.PRIZE_WHEEL) - GetNow();
    }

    /// <summary>
    /// Rollover is the last refresh plus an interval in days. For the prize wheel, "luckySessions"
    /// 2 gives index 1 and 15f/1440f days; from 4 sessions on the quarter-day default applies, and
    /// a PRIZE_WHEEL_TIME modifier multiplies the result. New prizes use a quarter day for the
    /// first two refreshes and one day after that. Out-of-range types log and return the DateTime
    /// default.
    /// </summary>
    public DateTime GetRolloverTime(IntervalType interval)
    {
        if (interval < IntervalType.TOTAL)
        {
            float days = m_intervalsDays[(int)interval];

            //early sessions need a unique interval ...
            if(interval == IntervalType.PRIZE_WHEEL)
            {
                int luckySessions = (int)Game.Stats.GetStatPersistent("luckySessions");
                luckySessions = ExtensionsInt.ClampToFloor(luckySessions-1, 0);
                
                if (luckySessions < m_intervalRampLuckySlingDays.Length)
                {
                    days = m_intervalRampLuckySlingDays[luckySessions];
                }

                //is there a live event modifier on the prize wheel time?
                float value;
                if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_WHEEL_TIME, out value))
                {
                    days *= value;
                }
            }
            else if (interval == IntervalType.NEW_PRIZES)
            {
                int refreshes = (int)Game.Stats.GetStatPersistent("prizeRefreshCount");

                if (refreshes <= 1)
                {
                    days = m_firstNewPrizesInterval;
                }
            }
            return m_lastRefreshTimes[(int)interval].AddDays(days);
        }
        else
        {
            Debug.Log("GetRolloverTime request " + interval + "not supported");
        }
        return new DateTime();
    }

    //Checks if new offers or new prizes should be applied due to day rollover
    public void UpdateOffers()
    {
        // Listeners are notified only when someone has subscribed, but the force flag is cleared
        // either way.
        if (IsNewPrizesTime() || m_forceNewPrizes)
        {
            SelectDailyWinnables();

            if (OnNewPrizes != null)
            {
                OnNewPrizes();

                Game.State.OnNewPrizes();
            }

            m_forceNewPrizes = false;
        }

        // Shows at most one popup per call and none over an open dialog. A waiting deferred
        // purchase takes precedence over the restore prompt.
        if (m_deferredPurchaseQueue.Count > 0 && Game.State.CanReceiveDeferredPurchase() && !Game.UI.Dialog.IsShowingDialog())
        {
            PopDeferredPurchase();
        }
        else if (m_ShowRestoredPurchasesPrompt && !Game.UI.Dialog.IsShowingDialog())
        {
            Game.UI.Dialog.ShowDialogOk("GAME/RESTORE_OK_TITLE", "GAME/RESTORE_OK_MSG", null, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyExcited), false);
            m_ShowRestoredPurchasesPrompt = false;
        }
    }


    /// <summary>
    /// Shows the head of the queue without removing it; removal and payout wait for
    /// OnClickDeferredPurchaseOK. While that dialog is open, UpdateOffers shows nothing else.
    /// </summary>
    void PopDeferredPurchase()
    {
        if (m_deferredPurchaseQueue.Count > 0)
        {
            string productId = m_deferredPurchaseQueue[0];
            Debug.Log("PopDeferredPurchase: " + productId);
            string productName = Game.StoreManager.GetProductTitleById(productId);
            if (productName.NotNullOrEmpty())
            {
                string localizedMsg = StringTable.Localise("GAME/DEFERRED_COMPLETE_MSG");
                System.Text.StringBuilder eventText = new System.Text.StringBuilder(128);
                eventText.AppendFormat(localizedMsg, productName);

                // Clearing resets the completion flag, so an earlier offer cannot block the payout
                // made on OK.
                ClearCurrentOffer();

                //this dialog shouldn't be shown if we still haven't finished gameplay score sharing with the server
                Game.UI.Dialog.ShowDialogOk("GAME/DEFERRED_COMPLETE_TITLE", eventText.ToString(),
                    (OnClickDeferredPurchaseOK), UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerPolarBearCool), false);
            }
            else
            {
                //if we have a currently "bad" purchase id stuck in the list, remove it and move on
                Debug.Log("PopDeferredPurchase product title not found " + productId );
                m_deferredPurchaseQueue.RemoveAt(0);
            }


        }
    }

    /// <summary>
    /// Removes the head only when its offer is found, pays it, then saves the shorter queue and the
    /// game.
    /// </summary>
    void OnClickDeferredPurchaseOK(UIDialog.ButtonPressed button)
    {
        if (m_deferredPurchaseQueue.Count > 0)
        {
            string productId = m_deferredPurchaseQueue[0];
            Debug.Log("OnClickOK - Deferred Purchase productID is : " + productId);

            OfferBase offer = FindOfferByProductId(productId);
            if (offer.NotNull())
            {
                Debug.Log("Deferred purchase queue BEFORE is : " + m_deferredPurchaseQueue.Count);
                foreach (string item in m_deferredPurchaseQueue)
                {
                    Debug.Log("Items in Q are : " + item);
                }
                m_deferredPurchaseQueue.RemoveAt(0);
                ApplyReward(offer);
                SaveDeferredPurchases();
                Game.Instance.SaveData(true);

                Debug.Log("Deferred purchase queue AFTER is : " + m_deferredPurchaseQueue.Count);
            }
            else
            {
                Debug.Log("OnClickDeferredPurchaseOK Couldnt find offer for purchase " + productId);
            }
        }
    }

    /// <summary>
    /// Customisation bundle ids are matched by prefix, because that offer has one product per step
    /// and its ProductId reports only the current step. Otherwise the first exact ProductId match
    /// wins.
    /// </summary>
    public OfferBase FindOfferByProductId(string product)
    {
        //Redirct this so if there are multiple iaps in the purchase option we get the correct.
        if(ExtensionsStringBuilder.ComparePrefix(product, m_bundleCustomCharacters.GetProductPrefix) )
        {
            return m_bundleCustomCharacters;
        }
        
        for (int i = 0; i < m_allOffers.Count; i++)
        {
            if (m_allOffers[i].ProductId == product)
            {
                return m_allOffers[i];
            }
        }

        return null;
    }

    internal void BuyPachinko()
    {
        Game.Inventory.SpendCoins(PachinkoCost);
    }


    public void TriggerNewPrizes()
    {
        m_forceNewPrizes = true;
    }

    /// <summary>
    /// The reroll itself happens on the next UpdateOffers.
    /// </summary>
    internal void BuyHurryNewPrizes()
    {
        m_forceNewPrizes = true;
    
        Game.Inventory.SpendCoins(PachinkoHurryCost);
    }

    internal bool CanAffordPachinko()
    {
        return (Game.Inventory.CanAfford("cn", PachinkoCost));
    }

    internal bool CanAffordPachinkoHurry()
    {
        return (Game.Inventory.CanAfford("cn", PachinkoHurryCost));
    }

    /// <summary>
    /// True when the next refresh is the scheduled special: with the initial interval of 3 and 2
    /// refreshes done, 2 + 1 == 3.
    /// </summary>
    bool IsPachinkoSpecialInNextPrizes()
    {
        int refreshCount = ExtensionsFloat.RoundToClosestInt(Game.Stats.GetStatPersistent("prizeRefreshCount"));
        int nextPachinkoSpecial = Game.Save.GetIntValue(GameSave.KeyInt.REFRESHES_NEXT_SPECIAL_PACHINKO);
        if (nextPachinkoSpecial == 0)
        {
            nextPachinkoSpecial = m_specialPachinkoInitialInterval;
        }

        if (refreshCount + 1 == nextPachinkoSpecial)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Slot -1 keeps WinPrize from clearing any machine slot. The next special is scheduled at the
    /// current refresh count plus a random interval: at 7 refreshes with a roll of 4, it lands on
    /// refresh 11.
    /// </summary>
    internal void WinSpecialPachinkoPrize()
    {
        WinPrize(Game.Inventory.GetPachinkoSpecialPrize().Id, -1);

        if (Game.LiveEvents.HasPachinkoRareOverride())
        {
            Game.Inventory.RestoreOrigPachinkoRareAfterEventEnd();
        }
        else
        {
            Game.Inventory.ClearPachinkoSpecialPrize();
        }

        Game.Save.SetIntValue(GameSave.KeyInt.REFRESHES_NEXT_SPECIAL_PACHINKO, (int)(Game.Stats.GetStatPersistent("prizeRefreshCount") + m_specialPachinkoInterval.GetValue()));
    }

    /// <summary>
    /// Live event overrides replace the daily set; otherwise the slot is clamped into the array.
    /// </summary>
    public string GetPrize(int slot)
    {
        if (Game.LiveEvents.HasPrizeOverrides())
        {
            return Game.LiveEvents.GetPrizeOverride(slot);
        }
        return m_dailyWinnableCharacters[m_dailyWinnableCharacters.ClampRange(slot)];
    }

    public void InvalidateNextDailyWinnables()
    {
        m_dailyWinnableCharactersNext = null;
    }
    /// <summary>
    /// Rolls the following set ahead of time, using the current refresh count as the index into the
    /// initial order, and saves it.
    /// </summary>
    void SelectNextDailyWinnables()
    {
        m_dailyWinnableCharactersNext = new string[5];
        int rolloverCount = ExtensionsFloat.RoundToClosestInt(Game.Stats.GetStatPersistent("prizeRefreshCount"));
        
        SelectPrizes(out m_dailyWinnableCharactersNext, rolloverCount);

        Game.Save.SetStringArray(GameSave.KeyString.DAILY_WINNABLE_NEXT, m_dailyWinnableCharactersNext);
    }
    
    void SelectDailyWinnables()
    {
        int numSelections = ExtensionsFloat.RoundToClosestInt(Game.Stats.GetStatPersistent("prizeRefreshCount"));

        // numSelections is the refresh count before this refresh. The second refresh (count 1)
        // leaves the timestamp untouched, so the next interval still counts from the first
        // refresh.
        if (numSelections != 1)
        {
            bool newSelection = false;

            if (numSelections == 0 || m_forceNewPrizes)
            {
                //first couple pachinkos are free, don't reset timer
                newSelection = true;
            }

            if (IsFinalPrizes())
            {
                //this only happens if reward for finishing final prizes is to get more prizes
                return;
            }

            DateTime now = GetNow();
            // Snaps onto the schedule: if the expected rollover was 10:00 and it is now 29 hours
            // later, Days is 1, so the stamp becomes 10:00 the next day and later rollovers keep
            // that hour.
            if (!newSelection)
            {
                //we want refreshes not to be "sniped" by just opening the game, 
                //so this way, as long as within 1 day the next lucky sling will "roll back" to the right rollover time
                DateTime nextExpectedTime = GetRolloverTime(IntervalType.NEW_PRIZES);
                now = nextExpectedTime.AddDays((GetNow() - nextExpectedTime).Days);

            }

            // Saved as ToString text, which Init reads back with DateTime.TryParse.
            Game.Save.SetStringValue(GameSave.KeyString.LAST_PRIZE_UPDATE_TIME, now.ToString());
            m_lastRefreshTimes[(int)IntervalType.NEW_PRIZES] = now;
        }

        //HACK: moving toward event preset system, just mash in the queue we had behind the scenes
        if (m_dailyWinnableCharactersNext != null)
        {
            // A precomputed next set is used as is, then consumed.
            m_dailyWinnableCharacters = m_dailyWinnableCharactersNext;
            m_dailyWinnableCharactersNext = null;
        }
        else
        {
            SelectPrizes(out m_dailyWinnableCharacters, numSelections);
        }
        
        SaveDailyWinnables();
        // Each refresh grants one free play.
        Game.Save.SetIntValue(GameSave.KeyInt.HAS_FREE_PACHINKO, 1);
        m_hasFreePachinko = true;

        // The refresh counters read by the rare, theme and invite gates advance here; the matching
        // win or reward paths reset them.
        Game.Stats.AdjustStat("prizeRefreshCount");
        if (Game.Inventory.HasLockedRaresAvailable())
        {
            Game.Stats.AdjustStat("prizeRefreshRare");
        }

        Game.Stats.AdjustStat("prizeRefreshTheme");
        Game.Stats.AdjustStat("prizeRefreshInvite");
        Game.Stats.SetStat("inviteOffersSincePrizeRefresh", 0);

        // The refresh count has already been incremented, so numSelections + 1 is the new count.
        if (Game.Inventory.GetPachinkoSpecialPrize() == null)
        {
            if (IsTimeForPachinkoSpecial(numSelections + 1))
            {
                Game.Inventory.SetUpNewPachinkoSpecialPrize();
            }
        }

        Game.Instance.SaveData(true);
    }

    /// <summary>
    /// Due once the count reaches the saved target, or the initial interval when no target is
    /// saved. Unlike IsPachinkoSpecialInNextPrizes, this is a threshold test, not an equality.
    /// </summary>
    bool IsTimeForPachinkoSpecial(int prizeRefreshes)
    {
        int nextPachinkoSpecial = Game.Save.GetIntValue(GameSave.KeyInt.REFRESHES_NEXT_SPECIAL_PACHINKO);
        if (nextPachinkoSpecial == 0)
        {
            nextPachinkoSpecial = m_specialPachinkoInitialInterval;
        }

        if (prizeRefreshes >= nextPachinkoSpecial)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills five slots and returns how many normal characters were chosen, which is 0 on the
    /// fixed-order path. Slots left unfilled stay null, and the final shuffle means characters can
    /// land in any slot.
    /// </summary>
    int SelectPrizes( out string[] prizes, int prizeRefreshCount )
    {
        //initial sequence of kongs
        prizes = new string[5];
        int numChars = 0;
        int numSlotsFilled = 0;
        int slot;
        for (slot = 0; slot < prizes.Length; ++slot) prizes[slot] = null;

        //only show custom accessory prizes if the player has shown ANY personalisation curiosity...
        bool hasNotBoughtAnAccessoryYet = (Game.CustomCharacters.GetNumUnlockedAccessories() == 0);
       
        //until they've won all the initial kongs, don't pick them at random
        bool showInitialKongsInOrder = prizeRefreshCount * 5 < m_characterInitialPachinkoOrder.Count;
        // The fixed order runs while prizeRefreshCount * 5 is below its length. With 12 entries,
        // refreshes 0, 1 and 2 show entries 0-4, 5-9, and 10-11 plus three empty slots, and
        // refresh 3 turns random. A player with more than 5 unlocked characters leaves the fixed
        // order at refresh 1.
        if( prizeRefreshCount == 1 && Game.Inventory.UnlockedCharacters.Count > 5)
        {
            showInitialKongsInOrder = false;
        }

        if (showInitialKongsInOrder)
        {
            // initialized prizes non-sense purposely read out from an array in sequence
			int firstInitialKongIndex = prizeRefreshCount * prizes.Length;
            for( int i = firstInitialKongIndex; i < firstInitialKongIndex + 5; ++i )
            {
                if (i < m_characterInitialPachinkoOrder.Count)
                {
                    prizes[ i - firstInitialKongIndex ] = m_characterInitialPachinkoOrder[i];
                }
            }
        }
        else
        {
			// listing prizes with some randomness
            int numLockedNormal;
            int numLockedRare;
            int numLockedCharacters;
            Game.Inventory.CountLockedCharacters(out numLockedNormal, out numLockedRare, out numLockedCharacters);
            int numLockedHats = Game.Inventory.GetNumLockedHatsAvailable();
            numChars = ExtensionsInt.ClampToCeiling(1, numLockedNormal);

            // Until an accessory has been bought, at most 2 character prizes are allowed, leaving
            // room for accessories.
            int maxCharacterPrizes = hasNotBoughtAnAccessoryYet ? 2 : MAX_CHARACTER_PRIZES;
            for (int attempt = numChars; attempt < maxCharacterPrizes; ++attempt)
            {
                // Each attempt adds a character with a chance read from m_chanceOfNonRare at the
                // share of normal characters still locked after those already chosen, so the
                // chance falls as the collection fills.
                float proportionNormalLocked = (float)(numLockedNormal - numChars) / (float)Game.Inventory.TotalCharactersNonRare;

                if (proportionNormalLocked > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < m_chanceOfNonRare.GetValue(proportionNormalLocked))
                {
                    ++numChars;
                }
            }

            List<CharacterTemplate> lockedNormalCharacters = Game.Inventory.LockedCharacters;
            List<CharacterTemplate> preferred = new List<CharacterTemplate>(lockedNormalCharacters.Count);
            // Prefers locked characters in open normal sets, falling back to every locked normal
            // character when fewer than 6 qualify.
            if (Game.Inventory.GetLockedCharsInOpenNormalSets(preferred) < 6)
            {
                preferred.Clear();
                for( int i = 0; i < lockedNormalCharacters.Count; ++i )
                {
                    if( lockedNormalCharacters[i].IsNormal )
                    {
                        preferred.Add( lockedNormalCharacters[i] );
                    }
                }
            }
            Utils.ShuffleList(ref preferred);

            // add the normal characters to the prizes array
            int charsUsedAlready;
            // Stops at the character count, a full array or the end of the preferred list.
            for (charsUsedAlready = 0; charsUsedAlready < numChars && numSlotsFilled < prizes.Length && charsUsedAlready < preferred.Count; ++charsUsedAlready)
            {
                prizes[numSlotsFilled] = preferred[charsUsedAlready].Id;
                numSlotsFilled++;
            }

            int numCustomKongs = Game.CustomCharacters.GetNumLockedAccessories();

            if (ShouldGiveCustomAccessoryPrizes() && numCustomKongs > 0)
            {
                // keep the option of giving more characters open if we haven't won many yet
                float proportionOfCKLocked = 1f - Game.CustomCharacters.GetFractionOfAccessoriesUnlocked();

                int maxCustomsToAllow = (prizes.Length - numSlotsFilled).ClampToCeiling(3);

                // A player who has not yet bought an accessory gets 3 accessory prizes. Other
                // players start at 1 and gain one for each successful roll of m_chanceOfAccessory
                // at the locked share, up to maxCustomsToAllow.
                int numAccessories = 1;
                if (!hasNotBoughtAnAccessoryYet)
                {
                    for (int attempt = numAccessories; attempt < maxCustomsToAllow; ++attempt)
                    {
                        if (UnityEngine.Random.Range(0.0f, 1.0f) < m_chanceOfAccessory.GetValue(proportionOfCKLocked))
                        {
                            ++numAccessories;
                        }
                    }
                }
                else
                {
                    numAccessories = 3;
                }

                //specifically get locked custom kongs for any remaining player-customisation prizes
                List<CustomCharacterManager.CustomAccessoryItem> lockedCustomCharacters = new List<CustomCharacterManager.CustomAccessoryItem>();
                Game.CustomCharacters.GetPrizeWinnableAccessories(lockedCustomCharacters);
                Utils.ShuffleList(ref lockedCustomCharacters);

                for (int i = 0; i < numAccessories && i < lockedCustomCharacters.Count; ++i)
                {
                    if (numSlotsFilled >= prizes.Length) break;
                    prizes[numSlotsFilled] = lockedCustomCharacters[i].Id;
                    numSlotsFilled++;
                }
            }

            // One non-character prize goes in whenever a slot remains.
            int numRemainingSlots = prizes.Length - numSlotsFilled;
            if (numRemainingSlots >= 1)
            {
                m_nonCharacterPrizeSelector.ClearMasks();
                m_nonCharacterPrizeSelector.Update();
                NonCharacterPrizeRecord selection = m_nonCharacterPrizeSelector.SelectObjectAndMask();

                prizes[numSlotsFilled] = selection.m_prizeId;
                ++numSlotsFilled;
            }

            int equipmentSlots = prizes.Length - numSlotsFilled;
            // At most one hat prize, encoded as "hat.<kong>.<hat definition>.<hat>" so that
            // WinPrize and ValidateHatPrize can split it on dots.
            if( ShouldGiveKongHatPrizes() && (numLockedHats >= 1) && (equipmentSlots >= 1) )
            {
                int numHatSlots = 1;
                for( int i = 0; i < numHatSlots && i < numLockedHats; ++i )
                {
                    if( numSlotsFilled >= prizes.Length )
                    {
                        break;
                    }
                    if( !Game.Inventory.GetRandomLockedHatForRandomKong( out string kongID, out string hatDefID, out string hatID ) )
                    {
                        break;
                    }

                    string hatPrizeID = "hat." + kongID + "." + hatDefID + "." + hatID;

                    prizes[numSlotsFilled] = hatPrizeID;
                    numSlotsFilled++;
                }
            }

            // Any remaining slots get non-character prizes, with the masks cleared again before
            // this fill.
            numRemainingSlots = prizes.Length - numSlotsFilled;
            if (numRemainingSlots > 0)
            {
                //In case we got a duplicated item which passed previous validation ....
                m_nonCharacterPrizeSelector.ClearMasks();
                for (; numSlotsFilled < prizes.Length; ++numSlotsFilled)
                {
                    m_nonCharacterPrizeSelector.Update();
                    NonCharacterPrizeRecord selection = m_nonCharacterPrizeSelector.SelectObjectAndMask();
                    prizes[numSlotsFilled] = selection.m_prizeId;
                }
            }
        }

        //shuffle the winnables
        Utils.ShuffleArray(ref prizes);

        return numChars;
    }

    private bool ShouldGiveCustomAccessoryPrizes()
    {
        return true;
    }

    private bool ShouldGiveKongHatPrizes()
    {
        return true;
    }

    void SaveDailyWinnables()
    {
        Game.Save.SetStringArray(GameSave.KeyString.DAILY_WINNABLE, m_dailyWinnableCharacters);
    }

    /// <summary>
    /// A null time means now. The time is stored as the wheel's last refresh, the first wheel play
    /// is recorded, and the time is saved.
    /// </summary>
    public void RegisterPrizeWheelPlayed(System.Nullable<DateTime> timePlayed = null)
    {
        //this exists so that restoring a wheel spin played on another device will offset this device's rollover
        if (timePlayed == null)
        {
            timePlayed = GetNow();
        }

        m_lastRefreshTimes[(int)IntervalType.PRIZE_WHEEL] = timePlayed.Value;
        Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
        Game.Save.SetStringValue(GameSave.KeyString.LAST_WHEEL_UPDATE_TIME, m_lastRefreshTimes[(int)IntervalType.PRIZE_WHEEL].ToString());
    }

    internal void UpdateLuckySlingTimePostRestore(DateTime lastLogin)
    {
        RegisterPrizeWheelPlayed(lastLogin);
    }

    /// <summary>
    /// Always yields a five-slot array. Ids of characters already unlocked become null, and ids
    /// beyond the fifth are dropped. Returns true whenever a JSON list was parsed, even if every
    /// slot ends up empty; returns false when the key is empty or holds no list.
    /// </summary>
    bool LoadWinnables(GameSave.KeyString key, out string[] outArray)
    {
        outArray = new string[5];
        string winnablesString = Game.Save.GetStringValue(key);
        if (winnablesString.NotNullOrEmpty())
        {
            JSONObjectTorlavan jsonCharactersList = JSONObjectTorlavan.Create(winnablesString);

            if (jsonCharactersList.list != null)
            {
                Inventory inventory = Game.Inventory;
                for (int i = 0; i < jsonCharactersList.list.Count && i < outArray.Length; ++i)
                {
                    outArray[i] = null;
                    if (i < jsonCharactersList.list.Count &&
                        !inventory.IsCharacterUnlocked(jsonCharactersList.list[i].str))
                    {
                        outArray[i] = jsonCharactersList.list[i].str;
                    }
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// With live event overrides, counts the non-empty override slots over the length of the daily
    /// array.
    /// </summary>
    public int NumPrizesAvailable
    {
        get
        {
            int result = 0;
            if (Game.LiveEvents.HasPrizeOverrides())
            {
                for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
                {
                    if (Game.LiveEvents.GetPrizeOverride(i).NotNullOrEmpty())
                    {
                        result++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_dailyWinnableCharacters.Length; ++i)
                {
                    if (m_dailyWinnableCharacters[i].NotNullOrEmpty())
                    {
                        ++result;
                    }
                }
            }

            return result;
        }
    }

    public bool IsPrizesAvailable
    {
        get { return NumPrizesAvailable > 0; }
    }

    public void ClearRecentPrize()
    {
        m_recentPrizeUnlock = null;
        m_recentPrizeType = PachinkoPrizeType.NONE;
    }


    bool m_lastPachinkoWasFree = false;

    /// <summary>
    /// Coins the last play cost: zero when it was the free play.
    /// </summary>
    public int LastPachinkoSpend
    {
        get
        {
            if (m_lastPachinkoWasFree)
            {
                return 0;
            }
            else
            {
                return m_pachinkoCost;
            }
        }
    }

    /// <summary>
    /// Called when a play starts: records whether that play was free, then consumes the free play
    /// both in memory and in the save.
    /// </summary>
    public void OnPachinkoStart()
    {
        m_lastPachinkoWasFree = m_hasFreePachinko;
        m_hasFreePachinko = false;
        Game.Save.SetIntValue(GameSave.KeyInt.HAS_FREE_PACHINKO, 0);
    }


    /// <summary>
    /// Resolves the prize in order: character templates first (playable ones unlock; others award
    /// their bonus), then ids starting with "acc", then ids starting with "hat". Returns false only
    /// for a null or empty id; an unrecognised id still plays the sound and saves.
    /// </summary>
    public bool WinPrize(string prize, int slot)
    {
        if (prize.NotNullOrEmpty())
        {
            CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate>("character", prize);
            if (template.NotNull())
            {
                m_recentPrizeUnlock = prize;

                if (template.IsPlayable)
                {
                    m_recentPrizeType = PachinkoPrizeType.CHARACTER;
                    Game.Inventory.UnlockCharacter(prize);
                    if (template.IsRare)
                    {
                        Game.Stats.SetStat("prizeRefreshRare", 0);
                    }
                    // The precomputed next set may list this character, so it is dropped and
                    // rebuilt later.
                    InvalidateNextDailyWinnables();
                }
                else
                {
                    m_recentPrizeType = PachinkoPrizeType.ITEM;
                    //refreshes-based awards
                    if (template.m_prizeBonus != NonCharacterPrizes.COINS)
                    {
                        // Coin bonuses are not awarded here. Every other bonus is awarded, and a
                        // theme bonus also resets its refresh counter.
                        if (template.m_prizeBonus == NonCharacterPrizes.THEME)
                        {
                            Game.Stats.SetStat("prizeRefreshTheme", 0);
                        }

                        Game.Inventory.AwardNonCharacterPrize(template.m_prizeBonus, template.m_prizeBonusCount, template.m_prizeBonusId, true);
                    }
                }
            }
            else
            {
                if(ExtensionsStringBuilder.ComparePrefix(prize, "acc"))
                {
                    m_recentPrizeUnlock = prize;
                    m_recentPrizeType = PachinkoPrizeType.ACCESSORY;
                    Game.CustomCharacters.UnlockAccessory(prize);
                    InvalidateNextDailyWinnables();
                }
                if (ExtensionsStringBuilder.ComparePrefix(prize, "hat"))
                {
                    m_recentPrizeType = PachinkoPrizeType.HAT;
                    string[] hatPrizeParts = prize.Split('.');
                    // "hat.k.d.h" yields kong k, definition d and hat h. An id with fewer than
                    // four parts records only the prize type.
                    if (hatPrizeParts.Length >= 4)
                    {
                        string kongID = hatPrizeParts[1];
                        string hatDefID = hatPrizeParts[2];
                        string hatID = hatPrizeParts[3];

                        m_recentPrizeUnlock = kongID;
                        m_recentPrizeUnlockDisplayName = hatDefID;
                        m_recentPrizeHatUnlock = hatID;

                        // An unknown hat name makes Enum.Parse throw; the error is logged and
                        // nothing is unlocked.
                        try {
                            HatDefines.HatId hatIDEnum = (HatDefines.HatId)Enum.Parse(typeof(HatDefines.HatId), hatID);
                            Game.Inventory.UnlockHat(Game.Inventory.GetCharacterById(kongID), hatIDEnum);
                            Game.Inventory.SetHatEquipped(Game.Inventory.GetCharacterById(kongID), hatIDEnum);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("ERROR : Invalid hat ID found in Win Prize! : " + ex.ToString());
                        }
                    }
                    InvalidateNextDailyWinnables();
                }


            }

            // Clears the won slot only when it still holds this prize and no refresh has happened
            // since NotifyPrizesUpdated. Until that method is first called, the stored -1 is below
            // any refresh count, so no slot is cleared.
            bool updated = Game.Stats.GetStatPersistent("prizeRefreshCount") > m_numSelectionsAtLastPrizeUpdate;

            if (slot >= 0 && slot < m_dailyWinnableCharacters.Length && m_dailyWinnableCharacters[slot] == prize && !updated)
            {
                m_dailyWinnableCharacters[slot] = null;
            }
            Game.UI.Pachinko.StopDrumroll();

            Sound.Play(m_soundPrize);

            SaveDailyWinnables();

            Game.Instance.SaveData(true);

            return true;
        }

        return false;
    }

    #region Offers
    
    //selection of offers
    [NonSerialized]
    RegrowthSelector<Offer> m_offerSelector = new RegrowthSelector<Offer>();
    

    /// <summary>
    /// Refresh count captured by NotifyPrizesUpdated; -1 until the first call.
    /// </summary>
    [NonSerialized]
    int m_numSelectionsAtLastPrizeUpdate = -1;

    /// <summary>
    /// Product ids waiting for the deferred-purchase dialog, head first, saved as JSON.
    /// </summary>
    List<string> m_deferredPurchaseQueue = new List<string>();

    /// <summary>
    /// Also resets the completion flag, so the next offer can be paid.
    /// </summary>
    public void ClearCurrentOffer()
    {
        m_priorOffer = null;
        m_currentOffer = null;
        m_currentOfferCompleted = false;
    }

    /// <summary>
    /// Reachability sampled at each SelectOfferEndSession. Offer validity reads this copy rather
    /// than polling the network.
    /// </summary>
    bool m_cachedIsOnline = true;
    public bool IsOnlineCached
    {
        get
        {
            return m_cachedIsOnline;
        }
    }

    /// <summary>
    /// Picks the results-screen offer: none on the first session, "luckySlingTime" on the first
    /// lucky session, a weighted random valid offer after a run over 40 once the wheel has been
    /// played, and "gameplayTip" for runs under 40. A distance of exactly 40 gets no offer. Where
    /// ids repeat, the last match wins.
    /// </summary>
    public void SelectOfferEndSession()
    {
        ClearCurrentOffer();
        m_cachedIsOnline = !(Application.internetReachability == NetworkReachability.NotReachable);
        int numLuckySessions = (int)Game.Stats.GetStatPersistent("luckySessions");
        int numSessions = (int)Game.Stats.GetStatPersistent("sessions");
        //hard code first free lucky sling.
        if (numSessions == 1)
        {
            m_currentOffer = null;
        }
        else if (numLuckySessions == 1)
        {
            for (int i = 0; i < m_endSessionOffers.Count; i++)
            {
                if (m_endSessionOffers[i].Id == "luckySlingTime")
                {
                    m_currentOffer = m_endSessionOffers[i];
                }
            }
        }
        else if (m_currentOffer == null && Game.State.Score.Distance > 40)
        {
            if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel") && m_endSessionOffers.Count > 0)
            {
                for (int i = 0; i < m_endSessionOffers.Count; i++)
                {
                    // Invalid offers are masked by index before the weighted pick.
                    m_offerSelector.SetMaskedByIndex(i, !m_endSessionOffers[i].IsCurrentlyValid());
                }

                m_offerSelector.Update();
                if (m_offerSelector.GetNumValidSelections() > 0)
                {
                    m_currentOffer = m_offerSelector.SelectObject();
                }

                if (m_currentOffer.NotNull())
                {
                    if (m_currentOffer.Id == "googleAppInvite")
                    {
                        Game.Stats.AdjustStat("inviteOffersSincePrizeRefresh");
                    }

                    // Showing the rare offer marks it as seen, which opens the sessions-since gate
                    // in OfferCondition, and restarts that count.
                    if (m_currentOffer.Id == "purchaseRareOffer")
                    {
                        Game.Save.SetIntValue(GameSave.KeyInt.HAS_SEEN_RARE_KONG_OFFER, 1);
                        Game.Stats.SetStat("sessionsSinceRareUnlockOffer", 0f);
                    }
                }
                
                
            }

            // Showing any purchase offer restarts the count read by
            // MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL.
            if (m_currentOffer.NotNull() && m_currentOffer.Cost == OfferCostType.PURCHASE)
            {
                Game.Stats.SetStat("sessionsSincePurchaseOffer", 0);
            }
        }
        //hard code first session tip
        else if (m_currentOffer == null && Game.State.Score.Distance < 40)
        {
            for (int i = 0; i < m_endSessionOffers.Count; i++)
            {
                if (m_endSessionOffers[i].Id == "gameplayTip")
                {
                    m_currentOffer = m_endSessionOffers[i];
                }
            }
        }
    }

    public OfferBase GetCurrentOffer()
    {
        return m_currentOffer;
    }

    public bool GetIsCurrentOfferVideoAdvertOffer()
    {
        if (!m_currentOffer.IsNull())
        {
            if (m_currentOffer.Id == "coinsForAd" ||
                m_currentOffer.Id == "moreCoinsForAd" ||
                m_currentOffer.Id == "coinDoubleForAd" ||
                m_currentOffer.Id == "coinTripleForAd")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the current offer only once it has been paid.
    /// </summary>
    public OfferBase GetCurrentOfferAccepted()
    {
        if (m_currentOfferCompleted)
        {
            return m_currentOffer;
        }

        return null;
    }
    /// <summary>
    /// Reports a decline unless the offer was already paid. A declined rare unlock still schedules
    /// the rare render to hide.
    /// </summary>
    internal void DeclineCurrentOffer()
    {
        if (!m_currentOfferCompleted)
        {
            if (m_currentOffer != null)
            {
                TeltaVanAnalytics.AcceptedOffer(m_currentOffer.Id, false, 0);

                if (m_currentOffer.Reward == OfferRewardType.RARE_UNLOCK)
                {
                    CompleteRareUnlock(false);
                }
            }
        }
    }

    public bool HasCurrentOffer()
    {
        return (m_currentOffer != null);
    }

	/// <summary>
	/// Starts paying the current offer's cost; the reward arrives through the completion path for
	/// that cost kind. An offer that is already paid logs an error and does nothing. A coin cost
	/// the player cannot afford opens the purchase screen instead.
	/// </summary>
	internal void AcceptCurrentOffer()
	{
        if (m_currentOffer.NotNull())
        {
            if (m_currentOfferCompleted)
            {
                Debug.LogError("AcceptCurrentOffer: Offer " + GetCurrentOffer().DisplayText + " Already Completed.");
                return; 
            }
            switch (m_currentOffer.Cost)
            {
                case OfferCostType.NONE: break;
                case OfferCostType.PURCHASE:
                    if (m_currentOffer.m_isFreePurchase)
                    {
                        OnProductPurchased(true, m_currentOffer.ProductId);
                    }
                    else
                    {
                        Game.StoreManager.BuyItem(m_currentOffer.ProductId);
                    }

                    break;
                case OfferCostType.COINS:
                    Offer tempOffer = m_currentOffer as Offer;
                    if (tempOffer.NotNull())
                    {
                        if (Game.Inventory.CanAfford("cn", tempOffer.m_costAmount))
                        {
                            // CompleteCoinSpend receives the spend result and pays the reward.
                            Game.Inventory.SpendCoins(tempOffer.m_costAmount, CompleteCoinSpend);
                        }
                        else
                        {
                            TeltaVanAnalytics.TrackIAPEntryPoint("RESULTS_COIN_REVIVE");
                            Game.UI.ShowPurchases(false);
                            Sound.Play("uiGank");
                        }
                    }

                    break;

                case OfferCostType.WATCH_AD:
                    // The result comes back through OnAdComplete.
                    if (!Game.AdManager.IsShowingRewardedVideo())
                    {
                        if (Game.AdManager.IsReadyToShowRewardedVideo("RewardedVideo_" + m_currentOffer.Id))
                        {
                            Game.AdManager.ShowRewardedVideo("RewardedVideo_" + m_currentOffer.Id);
                        }
                    }
                    break;

                case OfferCostType.RARE_UNLOCK:
                    Offer tempRareOffer = m_currentOffer as Offer;
                    if (tempRareOffer.NotNull())
                    {
                        if (Game.Inventory.CanAfford("cn", tempRareOffer.m_costAmount))
                        {
                            // CompleteRareUnlock pays RareKongOffered, not the current offer.
                            Game.Inventory.SpendCoins(tempRareOffer.m_costAmount, CompleteRareUnlock);
                        }
                        else
                        {
                            TeltaVanAnalytics.TrackIAPEntryPoint("RESULTS_COIN_REVIVE");
                            Game.UI.ShowPurchases(false);
                            Sound.Play("uiGank");
                        }
                    }
                    break;

                case OfferCostType.CHALLENGE: break;

                case OfferCostType.SHARE_REPLAY:
                    Replays.ShowReplayUI();
                    break;

                // The result comes back through OnAppInviteComplete.
                case OfferCostType.GOOGLE_APP_INVITE:
                    PlayInvites.SendInvitation(
                        StringTable.Localise("GAME/SLING_KONG"),
                        StringTable.Localise("GAME/APP_INVITE_ACTION"),
                        StringTable.Localise("GAME/APP_INVITE_MESSAGE"),
                        "http://"
                        ); 
                    break;
            }
        }
        else
        {
            Debug.LogError("AcceptCurrentOffer: No Current Offer");
        }
	}
    #endregion

    /// <summary>
    /// Each Complete method pays only when the current offer's cost matches its own kind, so a late
    /// callback meant for another offer pays nothing.
    /// </summary>
    internal void CompleteCoinSpend(bool success)
    {
        OfferBase offerBase = GetCurrentOffer();

        if (success && offerBase.NotNull() && (offerBase.Cost == OfferCostType.COINS))
        {
            ApplyReward(offerBase);
        }
    }

    internal void CompleteChallenge(bool success)
    {
        OfferBase offerBase = GetCurrentOffer();

        if (success && offerBase.NotNull() && (offerBase.Cost == OfferCostType.CHALLENGE))
        {
            ApplyReward(offerBase);
        }
    }

    internal void CompleteAdWatched(bool success)
    {
        OfferBase offerBase = GetCurrentOffer();

        if (success && offerBase.NotNull() && (offerBase.Cost == OfferCostType.WATCH_AD))
        {
            ApplyReward(offerBase);
        }

    }

    /// <summary>
    /// Also resets the refresh counter that the invite gate reads.
    /// </summary>
    private void CompleteAppInvite(bool success)
    {
        OfferBase offerBase = GetCurrentOffer();
        if (success && offerBase.NotNull() && (offerBase.Cost == OfferCostType.GOOGLE_APP_INVITE))
        {
            Game.Stats.SetStat("prizeRefreshInvite", 0);
            ApplyReward(offerBase);
        }
    }

    /// <summary>
    /// Pays silently, with no effects, and hides the rare render two seconds later whether or not
    /// the spend succeeded.
    /// </summary>
    private void CompleteRareUnlock(bool sucess)
    {
        RareKongOffer rareOffer = Game.Offers.RareKongOffered;
        if(rareOffer.NotNull())
        {
            if(sucess)
                ApplyReward(rareOffer, true);
            LeanTween.delayedCall(2f, DespawnRareUnlock);
        }
    }

    void DespawnRareUnlock()
    {
        Game.UI.SingleKongRender.Hide(true);
    }

    /// <summary>
    /// After a coin-screen purchase, the displaced end-session offer becomes current again and
    /// unpaid; otherwise the current offer is cleared.
    /// </summary>
    internal void CompletePurchase(string purchaseId)
    {
        OfferBase offerBase = GetCurrentOffer();

        if (offerBase.NotNull() && (offerBase.Cost == OfferCostType.PURCHASE) && (offerBase.ProductId == purchaseId))
        {
            ApplyReward(offerBase);
            if (m_priorOffer != null)
            {
                m_currentOffer = m_priorOffer;
                m_currentOfferCompleted = false; //successful purchases done on the coin screen
                m_priorOffer = null;
            }
            else
            {
                m_currentOffer = null;
            }
        }
    }

    /// <summary>
    /// Central payout. Runs the offer's own ApplyReward, reports analytics with the coin amount for
    /// GET_COINS rewards and 0 otherwise, marks the offer paid, raises OnOfferCompleted and, unless
    /// silent, plays the offer's particle and sound. While m_currentOfferCompleted is set, every
    /// call does nothing, so callers paying a new offer reset the flag first.
    /// </summary>
    private void ApplyReward(OfferBase offer, bool doSilentAward = false)
    {
        //Only apply rewards once.

        if (!m_currentOfferCompleted)
        {
            //Analytics for accepting an offer.
            int value = 0;
            offer.ApplyReward();

            if (offer.Reward == OfferRewardType.GET_COINS)
            {
                value = offer.RewardAmount;
            }

            TeltaVanAnalytics.AcceptedOffer(
                offer.Id,
                true,
                value);

            // Set before OnOfferCompleted is raised, so handlers already see the offer as paid.
            m_currentOfferCompleted = true;
            if (OnOfferCompleted != null)
            {
                OnOfferCompleted(true, offer);
            }

            if (!doSilentAward)
            {
                DoCoinPurchaseEffects(offer.m_particleAwarded);
                Sound.Play(offer.m_soundAwarded);
                DoCoinPurchaseEffects(offer.m_particleAwarded);
                Sound.Play(offer.m_soundAwarded);
            }

            SortOutAnalytics(offer);
        }

    }

    public void SortOutAnalytics(OfferBase offer)
    {
        switch (offer.Cost)
        {
            case OfferCostType.PURCHASE:
                break;

            case OfferCostType.WATCH_AD:
                int valueToLog = 0;
                if (offer.Id == "coinDoubleForAd")
                {
                    valueToLog = Game.Inventory.SessionCoins * 2;
                }
                else if (offer.Id == "coinTripleForAd")
                {
                    valueToLog = Game.Inventory.SessionCoins * 3;
                }
                else
                {
                    valueToLog = offer.RewardAmount;
                }
                break;
        }
    }

    public static int GetLastGameplayTipShown()
    {
        return m_LastShownGameplayTip;
    }

    public static void SetLastGameplayTipShown(int Value)
    {
        m_LastShownGameplayTip = Value;
    }

    /// <summary>
    /// Spawns the named particle just above the camera's top bound and parents it to the camera so
    /// it stays on screen. An empty name does nothing.
    /// </summary>
    public static void DoCoinPurchaseEffects(string particleName)
    {
        if (particleName.NotNullOrEmpty())
        {
            EntityParticle particle = Game.Entities.SpawnParticle(particleName, new Vector3(0f, Game.Camera.BoundNorth + 1f, 0f));
            if (particle.NotNull())
            {
                particle.transform.parent = Game.Camera.Camera.transform;
            }
        }
    }


    #region Analytics & Callbacks



    void OnAdComplete(bool success)
    {
        CompleteAdWatched(success);
    }

    void OnAppInviteComplete(bool success)
    {
        CompleteAppInvite(success);
    }
    #endregion

    #region Notifications
    /// <summary>
    /// Counts playable characters in the precomputed next set; zero when no next set exists.
    /// </summary>
    int GetNumCharactersInNextPrizeSet()
    {
        int numCharacters = 0;
        if(m_dailyWinnableCharactersNext.NotNull())
        {
            for (int i = 0; i < m_dailyWinnableCharactersNext.Length; ++i)
            {
                if (m_dailyWinnableCharactersNext[i].NotNullOrEmpty())
                {
                    CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate>("character", m_dailyWinnableCharactersNext[i]);
                    if (template && template.IsPlayable)
                    {
                        numCharacters++;
                    }
                }
            }
        }

        return numCharacters;
    }

    /// <summary>
    /// Returns the first template in the next set whose bonus is a theme.
    /// </summary>
    bool IsThemeInNextPrizeSet( out CharacterTemplate rareChar)
    {
        rareChar = null;
        if (m_dailyWinnableCharactersNext.NotNull())
        {
            for (int i = 0; i < m_dailyWinnableCharactersNext.Length; ++i)
            {
                if (m_dailyWinnableCharactersNext[i].NotNullOrEmpty())
                {
                    CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate>("character", m_dailyWinnableCharactersNext[i]);
                    if (template && template.m_prizeBonus == NonCharacterPrizes.THEME)
                    {
                        rareChar = template;
                        return (true);
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the text in priority order: a mystery-rare line when the next refresh is the special,
    /// else the theme prize, else the localised lead followed by character names joined as "A, B
    /// &amp; C". Returns an empty string when the next set has no characters.
    /// </summary>
    public string GetNotificationTextPrizes()
    {
        ExtensionsStringBuilder.Clear(m_notificationTextBuilder);

        int numCharacters = GetNumCharactersInNextPrizeSet();

        if (numCharacters > 0)
        {
            int numRemainingCharacters = numCharacters;
            if (IsPachinkoSpecialInNextPrizes())
            {
                m_notificationTextBuilder.Append(StringTable.Localise("GAME/NOTE_MYSTERY_RARE", true));
            }
            else
            {
                CharacterTemplate rareCharacter;
                if (IsThemeInNextPrizeSet(out rareCharacter))
                {
                    string charaName = StringTable.Localise(rareCharacter.DisplayName, true);
                    m_notificationTextBuilder.Append(string.Format(StringTable.Localise("GAME/NOTE_PRIZES_MSG_THEME", true), charaName.ToTitleCase() ));
                }
                else
                {
                    m_notificationTextBuilder.Append(StringTable.Localise("GAME/NOTE_PRIZES_MSG_INCLUDING", true));
                    m_notificationTextBuilder.Append(' ');
                    bool first = true;
                    for (int i = 0; i < m_dailyWinnableCharactersNext.Length; ++i)
                    {
                        if (m_dailyWinnableCharactersNext[i].NotNullOrEmpty())
                        {
                            CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate>("character", m_dailyWinnableCharactersNext[i]);
                            if (template && template.IsPlayable)
                            {
                                --numRemainingCharacters;
                                if (!first)
                                {
                                    // numRemainingCharacters reaches 0 on the last name, so only
                                    // that name is preceded by " & ".
                                    if (numRemainingCharacters == 0)
                                    {
                                        m_notificationTextBuilder.Append(" & ");
                                    }
                                    else
                                    {
                                        m_notificationTextBuilder.Append(", ");
                                    }
                                }
                                string charaName = StringTable.Localise(template.DisplayName, true);
                                m_notificationTextBuilder.Append(charaName.ToTitleCase());
                                first = false;
                            }
                        }
                    }
                }
            }
        }
        
        return m_notificationTextBuilder.ToString();
    }

    public bool SupportsNotifications()
    {
        return true;
    }
    #endregion


    internal void OnBeatFriend()
    {
       Game.Inventory.AddSessionCoins(m_coinsPerFriendPassed);
    }

    internal void OnPassedDistance(float p)
    {
        Game.Inventory.AddSessionCoins(m_coinsPerFriendPassed);
    }

    internal bool IsFinalPrizes()
    {
        return false;
    }

    #region Offer Manager & UI Interface
    public bool HasUnviewedThemes()
    {
        for (int i = 0; i < m_themeOffers.Count; i++)
        {
            if (!m_themeOffers[i].HasBeenViewed())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first theme offer that has no main theme.
    /// </summary>
    internal ThemeOffer GetThemeBundle()
    {
        for (int i = 0; i < m_themeOffers.Count; i++)
        {
            if (m_themeOffers[i].IsThemeBundle())
            {
                return m_themeOffers[i];
            }
        }

        return null;
    }

    internal ThemeOffer GetTheme(string themeID)
    {
        for (int i = 0; i < m_themeOffers.Count; i++ )
        {
            if( m_themeOffers[i].Id == themeID )
            {
                return m_themeOffers[i];
            }
        }

        return null;
    }
    #endregion

    #region Multiday Reward

    /// <summary>
    /// Reuses the saved prize while its id still exists in the list, otherwise picks one at random,
    /// and saves the choice. forceNew discards the saved prize.
    /// </summary>
    public void InitWorldAvgReward(bool forceNew = false)
    {
        string previous = Game.Save.GetStringValue(GameSave.KeyString.DAILY_WORLD_AVG_PRIZE);

        //update for live events or whatever else.
        if (forceNew)
        {
            m_currentWorldAveragePrize = null;
            previous = null;
        }

        //see if we have a saved one we loaded.
        if (previous.NotNullOrEmpty())
        {
            for (int i = 0; i < m_worldAveragePrizes.Count; i++)
            {
                if (m_worldAveragePrizes[i].NotNull() && m_worldAveragePrizes[i].Id == previous)
                {
                    m_currentWorldAveragePrize = m_worldAveragePrizes[i];
                    break;
                }
            }
        }

        //no saved one or new one - randomly select one from the list.
        if (m_currentWorldAveragePrize == null)
        {
            m_currentWorldAveragePrize = m_worldAveragePrizes.PickRandom();
        }

        //save the selected it...
        if (m_currentWorldAveragePrize != null)
        {
            Game.Save.SetStringValue(GameSave.KeyString.DAILY_WORLD_AVG_PRIZE, m_currentWorldAveragePrize.Id);
        }
    }

    /// <summary>
    /// Reuses the saved prize while its id still exists; otherwise it picks among prizes whose star
    /// range fits and starts the star count afresh. forceNew discards the saved prize.
    /// </summary>
    public void InitMultiDayReward(bool forceNew = false)
    {
        //check for saved one.
        string previous = Game.Save.GetStringValue(GameSave.KeyString.DAILY_MULTIDAY_PRIZE);

        if (forceNew)
        {
            m_currentMultidayPrize = null;
            previous = null;
        }

        int currentStars = 0;


        if (previous.NotNullOrEmpty())
        {
            //see if we have a saved one we loaded.
            for (int i = 0; i < m_multiDayPrizes.Count; i++)
            {
                if (m_multiDayPrizes[i].NotNull() && m_multiDayPrizes[i].Id == previous)
                {
                    m_currentMultidayPrize = m_multiDayPrizes[i];
                    break;
                }
            }
        }


        if (m_currentMultidayPrize == null)
        {

            //get the current stars - for the selector velocity mask..
            int totalStars = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS);

            //Setup a Regrowth to pick a multiday prize.
            RegrowthSelector<MultiDayPrize> multiDaySelector = new RegrowthSelector<MultiDayPrize>();

            // Every candidate gets equal weight, so only the star-range masks decide.
            RegrowthSelectionParams basicParams = new RegrowthSelectionParams(1, 1, 0);

            for (int i = 0; i < m_multiDayPrizes.Count; i++)
            {
                multiDaySelector.AddSelection(m_multiDayPrizes[i], basicParams);
                // A prize is masked when DAILY_TOTAL_STARS falls outside its inclusive
                // minimum-to-maximum range.
                multiDaySelector.SetMaskedByIndex(i, (totalStars < m_multiDayPrizes[i].m_totalStarsMinimum || totalStars > m_multiDayPrizes[i].m_totalStarsMaximum));
            }

            multiDaySelector.Update();
            m_currentMultidayPrize = multiDaySelector.SelectObject();

            // When no prize is in range, the first prize is used.
            if (m_currentMultidayPrize == null)
            {
                Debug.Log("ChooseMultidayOffer: Couldn't find a valid selection");
                m_currentMultidayPrize = m_multiDayPrizes[0];
            }

            Game.Save.SetStringValue(GameSave.KeyString.DAILY_MULTIDAY_PRIZE, m_currentMultidayPrize.Id);
            currentStars = 0;// Updated at the end.
        }
        else
        {
            currentStars = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_PRIZE_DAYS);
        }
        
        // The days needed are rolled when a new prize was picked or the stored count is zero.
        // Unity's integer Random.Range excludes the maximum, so bounds of 3 and 5 yield 3 or 4,
        // and equal bounds yield that value.
        if (currentStars == 0)
        {
            currentStars = UnityEngine.Random.Range(m_currentMultidayPrize.m_daysMin, m_currentMultidayPrize.m_daysMax);
            Game.Save.SetIntValue(GameSave.KeyInt.DAILY_PRIZE_DAYS, currentStars);
        }
    }

    internal void RewardWorldAveragePrize()
    {
        m_currentOfferCompleted = false; //Ensure it can be given a reward.
        ApplyReward(m_currentWorldAveragePrize);
        Game.Inventory.ApplySessionCoins(); //outside a run: nothing else banks the prize's coins.
    }

    /// <summary>
    /// After the payout, a new prize and star count are rolled.
    /// </summary>
    internal void RewardMultidayOffer()
    {
        m_currentOfferCompleted = false; //Ensure it can be given a reward.
        ApplyReward(m_currentMultidayPrize);
        Game.Inventory.ApplySessionCoins();
        InitMultiDayReward(true);
    }
    #endregion

    internal void SelectCustomKongOffer()
    {
        ClearCurrentOffer();
        m_currentOffer = m_bundleCustomCharacters;
    }

    public OfferBundle GetRandomBundle()
    {
        return m_bundleRandom;
    }

    public OfferCustomKongs GetKongMeBundle()
    {
        return m_bundleCustomCharacters;
    }

    /// <summary>
    /// The store's reply reaches OnProductPurchased, which matches the product id against this
    /// current offer.
    /// </summary>
    public void BuyRandomBundle()
    {
        m_currentOffer = m_bundleRandom;
        m_currentOfferCompleted = false;

        Game.StoreManager.BuyItem(m_currentOffer.ProductId);
    }

    public void BuyEarthBundle()
    {
        m_currentOffer = m_bundleEarth;
        m_currentOfferCompleted = false;

        Game.StoreManager.BuyItem(m_currentOffer.ProductId);
    }

    ThemeOffer GetOfferForTheme(ThemeTemplate theme)
    {
        for (int i=0; i< m_themeOffers.Count; i++)
        {
            if (m_themeOffers[i].m_theme == theme)
            {
                return m_themeOffers[i];
            }
        }

        return null;
    }

    public List<ThemeOffer> GetThemeOffers()
    {
        return m_themeOffers;
    }

    internal OfferBundle GetEarthBundle()
    {
        return m_bundleEarth;
    }

    #region Variable Values Based on Purchase Values
    void OnStoreLoaded(bool success)
    {
        if (success)
        {
            InitialiseCoinValues();
        }
    }

    /// <summary>
    /// Passes the first coin pack's store value to every offer as the base value. A non-positive
    /// value logs an error and changes nothing.
    /// </summary>
    void InitialiseCoinValues()
    {
        OfferBase offer = m_purchaseScreenOffers[0];

        //Do we just need to set them all to the same value??
        float value = Game.StoreManager.GetProductValueById(offer.ProductId);

        if (value > 0)
        {
            for (int i = 0; i < m_allOffers.Count; i++)
            {
                m_allOffers[i].CalcAdjustedCoinAmount(value);
            }
        }
        else
        {
            Debug.LogError("Error Getting Base Coin Value");
        }
    }
    #endregion

    #region Network Time Offset

    /// <summary>
    /// Stores server time minus device UTC time in whole seconds, truncated: a server 90.7 seconds
    /// ahead saves 90.
    /// </summary>
    internal void SyncNetworkTime(DateTime networkTime)
    {
        DateTime localTime = UnbiasedTime.Instance.Now().ToUniversalTime();
        TimeSpan diff = networkTime - localTime;


        Game.Save.SetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET, (int)diff.TotalSeconds);
        UpdateNetworkTimeOffset();
    }

    /// <param name="offset">The server timestamp minus the local device's time, in seconds</param>
    public void DebugSetNetworkOffset(int offset)
    {
        Game.Save.SetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET, offset);
        UpdateNetworkTimeOffset();
    }

    /// <summary>
    /// Reloads the offset, then snaps any refresh time later than GetNow back to now and saves it,
    /// so a refresh stamped ahead of the corrected clock cannot push rollovers further out.
    /// </summary>
    void UpdateNetworkTimeOffset()
    {
        m_networkTimeOffset = Game.Save.GetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET);
        DateTime now  = GetNow();

        for (int i = 0; i < m_lastRefreshTimes.Length; i++)
        {
            if (m_lastRefreshTimes[i] > now)
            {
                //Snap the time to the new number. .
                m_lastRefreshTimes[i] = now;
                Debug.Log("Corrected " + (IntervalType)i + " timer to now");
                Game.Save.SetStringValue(m_lastRefreshTimeKeys[i], m_lastRefreshTimes[i].ToString());
            }
        }
    }

    internal void ResetNetworkTimeOffset()
    {
        Game.Save.SetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET, 0);
        UpdateNetworkTimeOffset();
    }
    #endregion

    #region Themes Stuff
    /// <summary>
    /// Returns the localised price, the localised free text for free themes, or an empty string
    /// when no offer exists for the theme.
    /// </summary>
    internal string GetPriceForTheme(ThemeTemplate theme)
    {
        ThemeOffer offer = GetOfferForTheme(theme);
        if (offer.NotNull())
        {
            if (!offer.m_isFreePurchase)
            {
                return Game.StoreManager.GetProductPriceById(offer.ProductId);
            }
            else
            {
                return StringTable.Localise("GAME/FREE");
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Starts from the current offer, or, when none is current, from the equipped theme's offer,
    /// then steps by direction with wraparound. If that offer is invalid, it retries one step
    /// further in the same direction from the same start: from index 2 with direction 1, an invalid
    /// index 3 leads to trying index 4.
    /// </summary>
    public ThemeOffer SelectNextThemeOffer(int direction)
    {
        int currentIndex = 0;

        int Y;
        for (Y = 0; Y < m_themeOffers.Count; Y++)
        {
            if (m_themeOffers[Y] == m_currentOffer ||
                (m_currentOffer == null && m_themeOffers[Y].m_theme == Game.Inventory.CurrentTheme))
            {
                currentIndex = Y;
                break;
            }
        }

        currentIndex = (currentIndex + direction).Wrap(0, m_themeOffers.Count);
        ThemeOffer selectedTheme = m_themeOffers[currentIndex];
        if (!selectedTheme.IsOfferValid())
        {
            return SelectNextThemeOffer(direction + direction.Sign());
        }

        SelectThemeOffer(selectedTheme);

        return selectedTheme;
    }

    /// <summary>
    /// Makes the offer current and equips its theme as a preview. Bundles have no main theme and
    /// leave the equipped theme alone.
    /// </summary>
    private void SelectThemeOffer(ThemeOffer offer)
    {
        ThemeTemplate selectedTheme = offer.m_theme;

        ClearCurrentOffer();
        m_currentOffer = offer;

        if ((selectedTheme != null) && (selectedTheme != Game.Inventory.CurrentTheme))
        {
            Game.Inventory.SetTheme(selectedTheme);
        }
    }

    public ThemeOffer SelectThemeBundleOffer()
    {
        ThemeOffer offer = GetThemeBundle();
        SelectThemeOffer(offer);

        return offer;
    }

    public ThemeOffer SelectThemeOffer(string themeID)
    {
        ThemeOffer offer = GetTheme(themeID);
        if (offer.NotNull())
        {
            SelectThemeOffer(offer);
            return offer;
        }
        return null;
    }

    #endregion
    /// <summary>
    /// Returns true when a hat prize should be retired: the kong already has the hat, the kong or
    /// hat part is empty, the id has fewer than four parts, or the hat name fails to parse. Returns
    /// false only for a well-formed hat the kong lacks.
    /// </summary>
    internal bool ValidateHatPrize(string prizeID)
    {
        string[] hatPrizeParts = prizeID.Split('.');
        if (hatPrizeParts.Length >= 4)
        {
            string kongID = hatPrizeParts[1];
            string hatDefID = hatPrizeParts[2];
            string hatID = hatPrizeParts[3];

            if (kongID.IsNullOrEmpty() || hatID.IsNullOrEmpty())
                return true;

            try
            {
                HatDefines.HatId hatIDEnum = (HatDefines.HatId)Enum.Parse(typeof(HatDefines.HatId), hatID);
                return Game.Inventory.HasCharacterGotHat(Game.Inventory.GetCharacterById(kongID), hatIDEnum);
            }
            catch (Exception ex)
            {
                Debug.LogError("ERROR : Invalid hat ID found in ValidateHatPrize : " + ex.ToString());
            }
        }

        return true;
    }

    /// <summary>
    /// Clears slots whose prize is already owned, whether hat, accessory or character, saves when
    /// anything changed, and returns the number of slots cleared.
    /// </summary>
    internal int ValidatePrizes()
    {
        int numRetired = 0;
        for (int i=0; i<m_dailyWinnableCharacters.Length; i++)
        {
            if (m_dailyWinnableCharacters[i].NotNullOrEmpty())
            {
                if (
                    (ExtensionsStringBuilder.ComparePrefix(m_dailyWinnableCharacters[i], "hat") && ValidateHatPrize(m_dailyWinnableCharacters[i])) ||
                    (
                    (ExtensionsStringBuilder.ComparePrefix(m_dailyWinnableCharacters[i], "acc") && Game.CustomCharacters.IsPrizeUnlocked(m_dailyWinnableCharacters[i])) ||
                    Game.Inventory.IsCharacterUnlocked(m_dailyWinnableCharacters[i]))
                    )
                {
                    m_dailyWinnableCharacters[i] = null;
                    numRetired++;
                }
            }
        }

        if (numRetired>0)
        {
            SaveDailyWinnables();
        }

        return numRetired;
    }

    #region Deferred Purchases

    /// <summary>
    /// Precomputes the next set so notification text can describe it, then saves the deferred
    /// queue.
    /// </summary>
    public void OnLeavingApp()
    {
        if (m_dailyWinnableCharactersNext == null)
        {
            SelectNextDailyWinnables();
        }

        SaveDeferredPurchases();
    }

    /// <summary>
    /// An empty queue is saved as an empty string, which Init skips.
    /// </summary>
    void SaveDeferredPurchases()
    {
        if (m_deferredPurchaseQueue.Count > 0)
        {
            JSONObjectTorlavan jsonList = JSONObjectTorlavan.Create();
            for (int i=0; i<m_deferredPurchaseQueue.Count; i++ )
            {
                jsonList.Add(m_deferredPurchaseQueue[i]);
            }
            Game.Save.SetStringValue(GameSave.KeyString.DEFERRED_PURCHASES, jsonList.ToString());
        }
        else
        {
            Game.Save.SetStringValue(GameSave.KeyString.DEFERRED_PURCHASES, string.Empty);
        }
    }
    #endregion Deferred Purchases

    internal void NotifyPrizesUpdated()
    {
        m_numSelectionsAtLastPrizeUpdate = (int)Game.Stats.GetStatPersistent("prizeRefreshCount");
    }

    #region Cloud Code Rerolling
    /// <summary>
    /// Drops the next set, then scans the current one. The first prize not listed in
    /// m_nonCharacterPrizes sets hasNonCharPrize and ends the scan, so doneCustomisablePlayerPrize
    /// only sees "acc" prizes up to that point. A reroll is forced when no such prize exists, or
    /// when no accessory was seen and more than 2 refreshes have happened.
    /// </summary>
    internal void OnVersionUpdate()
    {
        InvalidateNextDailyWinnables();
        bool hasNonCharPrize = false;
        bool doneCustomisablePlayerPrize = false;
        if (m_dailyWinnableCharacters.NotNull())
        {
            for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
            {
                bool isNonChar = false;
                if (m_dailyWinnableCharacters[i].NotNullOrEmpty())
                {
                    for (int char_i = 0; char_i < m_nonCharacterPrizes.Length; char_i++)
                    {
                        if (m_nonCharacterPrizes[char_i].m_prizeId == m_dailyWinnableCharacters[i])
                        {
                            isNonChar = true;
                            break;
                        }
                    }

                    if (ExtensionsStringBuilder.ComparePrefix(m_dailyWinnableCharacters[i], "acc"))
                    {
                        doneCustomisablePlayerPrize = true;
                    }

                    if (!isNonChar)
                    {
                        hasNonCharPrize = true;
                        break;
                    }
                }
            }
        }

        if (!hasNonCharPrize || (!doneCustomisablePlayerPrize && Game.Stats.GetStatPersistent("prizeRefreshCount") > 2))
        {
            m_forceNewPrizes = true;
        }
    }
    #endregion
}
