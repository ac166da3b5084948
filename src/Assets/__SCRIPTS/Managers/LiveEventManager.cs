/*
 * Runs one scheduled, server-delivered event at a time. It parses the event definition from JSON,
 * pairs it with a saved progress record, decides when to announce, start, end and finalise the
 * event, and applies the event's gameplay effects. Incoming JSON from ServerUpdate, or the saved
 * copy read by Init, becomes an EventDefinition. A LiveEvent then wraps that definition together
 * with an EventState. The manager keeps that LiveEvent in m_currentEvent and can queue one more
 * raw definition under the EVENT_NEXT save key. The raw definition and the serialized state are
 * both written to the save, and state changes call Save, so progress survives restarts. PostInit
 * relies on the event that Init loaded. Later calls to UpdateEvents and TriggerEventPrompts move
 * the event forward through timers and dialog callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using I2.Loc;
using Fa = System.Collections.Fa;
using UnityEngine;


/// <summary>
/// Holds at most one current event. Most query methods first check that an event exists or is live,
/// and return a neutral default (false, null, 0, 1f, TimeSpan.Zero or Color.grey) when it doesn't.
/// </summary>
public class LiveEventManager
{
    /// <summary>
    /// Filled by JsonUtility from the server JSON, so public field names must match the JSON keys.
    /// The [NonSerialized] fields are not read from JSON; they keep their default values until
    /// InitDefinition derives them.
    /// </summary>
    [Serializable]
    public class EventDefinition
    {
        public enum EditorEventStatus {
            workInProgress,completeNotFinal,readyToShip,live 
        }
        
        public EditorEventStatus editorEventStatus;
        /// <summary>
        /// ServerUpdate compares this with the current event's id to tell a different event from a
        /// resend of the same one.
        /// </summary>
        public string id;
        public string shortSummary = string.Empty; 
        /// <summary>
        /// A millisecond timestamp that the LiveEvent constructor converts with
        /// Utils.GetDateTimeFromJSMillis into the start time used by every schedule check.
        /// </summary>
        public long dateStart;
        /// <summary>
        /// When true, AdjustedLocalTime uses plain UTC. When false, it adds the device offset
        /// captured in EventState.utcOffset.
        /// </summary>
        public bool useStandardTime;
        /// <summary>
        /// How long before dateStart the announce prompt becomes eligible. For example, 7200 with a
        /// 12:00 start makes IsAfterAnnounceTime true after 10:00.
        /// </summary>
        public long announcePeriodSeconds;
        /// <summary>
        /// Length of the event window counted from dateStart. It is the event end unless
        /// fixedDurationSeconds is positive, and HasMissedEvent and IsNowInEventPeriod always use
        /// it.
        /// </summary>
        public long periodSeconds;
        /// <summary>
        /// Compared with Game.Instance.Version. If the game is older and the period is running,
        /// TriggerEventPrompts shows the update prompt instead of the intro.
        /// </summary>
        public int  minVersion;
        /// <summary>
        /// The title, intro and outro arrays are resolved to one string by
        /// BackendManager.LocaliseFromArray.
        /// </summary>
        public string[] txtTitle;
        public string[] txtIntro;
        public string[] txtOutro;
        /// <summary>
        /// When greater than zero, the event ends this many seconds after it first goes live,
        /// whatever dateStart and periodSeconds say (see CalculateEndTime).
        /// </summary>
        public float fixedDurationSeconds;
        /// <summary>
        /// Length of a frenzy, measured from the moment SetFrenzyStart or ResetFrenzyEndTimer runs.
        /// </summary>
        public float frenzyDurationSeconds;
        /// <summary>
        /// Read by the EndsOn* helpers. The quest flag decides whether completing the quest
        /// finalises the event; the frenzy flag decides whether EndFrenzyEvent also ends the whole
        /// event.
        /// </summary>
        public bool endOnQuestComplete;
        public bool endOnFrenzyComplete;
        /// <summary>
        /// Name of a character set, looked up once in the LiveEvent constructor. Its still-locked
        /// characters feed GetPrizeOverride and HasPrizeOverrides.
        /// </summary>
        public string prizeOverrideSet;
        /// <summary>
        /// Character id that InitAssets installs as the rare pachinko prize, unless it is already
        /// that prize or the character is already unlocked.
        /// </summary>
        public string prizeOverrideRare;
        [NonSerialized] 
        public FrenzyType frenzyTypeEnum;
        public string frenzyType;
        /// <summary>
        /// Only SPECIAL_MODE_FRENZY changes behaviour, through an exact, case-sensitive string
        /// comparison in IsFrenzy.
        /// </summary>
        public static string SPECIAL_MODE_NORMAL = "normal";
        public static string SPECIAL_MODE_FRENZY = "frenzy";
        /// <summary>
        /// Null means the event has no quest. Most quest helpers check for this and return 0, false
        /// or NONE.
        /// </summary>
        public Quest quest;
        public TrialItems[] trialItems;
        public OverrideDefaultTheme overrideDefaultTheme;
        public Collectibles[] collectibles;
        public Modifier[] modifiers;
        public MoreInfo moreInfo;
        public LocalPushMessages localPushMessages;
        public CustomDeath customDeath;
        
        /// <summary>
        /// These initialisers are the values used when the definition leaves the fields unset.
        /// </summary>
        public string sticker = "default";
        public string icon = "default"; 
        public string specialMode = "normal";
        public bool showTimer = true;
        /// <summary>
        /// Lets an incoming event with a different id replace the current one even before the
        /// current one is finalised (see ServerUpdate).
        /// </summary>
        public bool overrideExisting = false;
        /// <summary>
        /// An incoming event whose level is strictly greater than the current event's level
        /// replaces it, whatever the ids or finalised state.
        /// </summary>
        public int overrideLevel = 0;
        /// <summary>
        /// A hex colour string that GetEventColor converts with ExtensionsColor.HexToColor.
        /// </summary>
        public string eventColor = "489049";
        [NonSerialized]
        public Collectibles m_questCollectible;
        
        /// <summary>
        /// Enum.Parse matches names case-sensitively by default, so the JSON must spell
        /// modifierType exactly as these members are named.
        /// </summary>
        public enum EventModifierType
        {
            NONE,
            MULTIPLY_GAME_COINS,
            INFINITE_BOOST,
            PRIZE_MACHINE_COST,
            BOOST_AFTER_DEATH,
            PRIZE_WHEEL_TIME,
            ADVERTS_COIN_REWARD,
            BOOST_DISTANCE,
            KONG_BONUS_COINS,
            DISABLE_NORMAL_COLLECTIBLES, 
            REVIVE_AFTER_DEATH,
            COIN_CHUNKS,
            DAILY_CHALLENGE_FREE_REVIVE,
            IAP_COIN_BONUS,
        }
        
        public enum FrenzyType
        {
            NONE,
            REVIVES,
            BOOSTS,
            COINS
        }
        
        /// <summary>
        /// COLLECTABLES counts pickups up to quest.amount. Both distance types count
        /// EventState.distanceRemaining down from quest.distanceToTravel. In this class only
        /// CompleteQuest tells the two distance types apart.
        /// </summary>
        public enum QuestType
        {
            NONE,
            COLLECTABLES,
            DISTANCE_TOTAL,
            DISTANCE_SINGLE_GAME,
        }
        
        [Serializable]
        public class CustomDeath
        {
            public string [] deathParticles;
            public String[] deathSounds;
            
            /// <summary>
            /// Returns null when the list is null or empty. The int overload of Random.Range
            /// excludes its maximum, so the index stays within 0 to Length-1.
            /// </summary>
            public string GetRandomDeathParticle()
            {
                if (deathParticles.NotNullOrEmpty()) 
                {
                    return deathParticles[UnityEngine.Random.Range(0, deathParticles.Length)];
                }
                return null;
            }
            
            public string GetRandomDeathSoundEffect()
            {
                if (deathSounds.NotNullOrEmpty())
                {
                    return deathSounds[UnityEngine.Random.Range(0, deathSounds.Length)];
                }
                return null;
            }

            /// <summary>
            /// LiveEvent checks these two flags before asking for a random entry, so it can fall
            /// back when the event sets no override.
            /// </summary>
            public bool HasDeathSoundOverride()
            {
                return deathSounds != null && deathSounds.Length > 0;
            }

            public bool HasDeathParticleEffectOverride()
            {
                return deathParticles != null && deathParticles.Length > 0;
            }
        }
        
        [Serializable]
        public class Quest
        {
            /// <summary>
            /// Target count for COLLECTABLES quests, 15 when not set. AddCollectible clamps the
            /// running count to this value.
            /// </summary>
            public int amount = 15;
            public string questType;
            [NonSerialized] 
            public QuestType questTypeEnum;
            public Prize[] prizes;
            /// <summary>
            /// Matched to prizes by index. alternatePrizes[i] is used only when prizes[i] cannot be
            /// named or awarded, for example because the player already owns it.
            /// </summary>
            public Prize[] alternatePrizes;
            public string collectible;
            /// <summary>
            /// Ids of one-off collectibles. Each counts toward the quest once;
            /// EventState.uniquesCollected records which ones are taken.
            /// </summary>
            public string[] uniques;
            /// <summary>
            /// Starting value copied into EventState.distanceRemaining by
            /// SetInitialDistanceCounter.
            /// </summary>
            public int distanceToTravel;
            public String[] txtWin;
            [Serializable]
            public class Prize
            {
                public string prizeType;
                public string id;
                public int amount;
            }

            /// <summary>
            /// A null or empty questType gives NONE. Any other value must be the exact name of a
            /// QuestType member.
            /// </summary>
            public void Init()
            {
                if (questType.NotNullOrEmpty())
                {
                    questTypeEnum = (QuestType) Enum.Parse(typeof(QuestType), questType);
                }
                else
                {
                    questTypeEnum = QuestType.NONE;
                }
            }
        }
        
        [Serializable]
        public class Collectibles
        {
            public String movement;
            public string distribution;
            public string template;
            public float flyingSpeed;
            /// <summary>
            /// Frenzy-only entries are spawned only while a frenzy is active, and
            /// RemoveFrenzyModifiersAndCollectibles strips them once the frenzy ends.
            /// </summary>
            public bool frenzyUsed;
            /// <summary>
            /// Applied to the placeholder only when its maxChance is greater than zero.
            /// </summary>
            public RegrowthSelectionParamsJSON chance;
            
            private CollectibleTemplate m_GameCollectible;
        }
        
        [Serializable]
        public class TrialItems
        {
            public string itemType;
            public string id;
            public bool setDefault;
            /// <summary>
            /// After the event is finalised, HandleUpsellTrialItems may open character select on
            /// this item if the player still hasn't unlocked it.
            /// </summary>
            public bool setUpsell;
            /// <summary>
            /// GetTrialItemBonusCoins returns this for the first entry whose id matches.
            /// </summary>
            public int bonusCoins;
        }
        
        [Serializable]
        public class OverrideDefaultTheme
        {
            public bool setDefault;
            public string overrideThemeName;
            public string originalThemeName = "themeDefault";
        }
        
        [Serializable]
        public class Modifier
        {
            public string modifierType;
            public float param;
            public bool frenzyUsed;
            /// <summary>
            /// An empty string means no requirement of that kind. A non-empty value must equal the
            /// selected character, the selected character's set or the current theme.
            /// </summary>
            public string requiredKongName = String.Empty;
            public string requiredSetName = String.Empty;
            public string requiredThemeName = String.Empty;
            /// <summary>
            /// Needs a custom character. If requiredKongMeAcc is null or empty, any custom
            /// character qualifies; otherwise one of the listed accessories must be in one of its
            /// three accessory slots.
            /// </summary>
            public bool requiresKongME;
            public string[] requiredKongMeAcc;
            [NonSerialized]
            public EventModifierType eventTypeEnum;
            
            public void Init()
            {
                ConvertStringToEnum();
            }
            
            /// <summary>
            /// A missing or unknown modifierType (including null, which makes Enum.Parse throw) is
            /// logged and becomes NONE. One bad entry therefore doesn't stop the other modifiers
            /// from initialising.
            /// </summary>
            public void ConvertStringToEnum()
            {
                try
                {
                    eventTypeEnum = (EventModifierType) Enum.Parse(typeof(EventModifierType), modifierType);
                }
                catch(Exception e)
                {
                    Debug.LogError("LiveEvents - Couldn't parse the Event Modifier from the JSON, modifier is set to NONE.");
                    eventTypeEnum = EventModifierType.NONE;
                }
            }
        }
        
        [Serializable]
        public class MoreInfo
        {
            public string moreInfoURL = string.Empty;
        }
        
        [Serializable]
        public class LocalPushMessages
        {
            public Message[] messages;
            [Serializable]
            public class Message
            {
                public long dateStart;
                public String[] txtTitle;
                public String[] txtBody;
                
                public String GetTitleFromArray()
                {
                    return BackendManager.LocaliseFromArray(txtTitle);
                }

                public String GetBodyFromArray()
                {
                    return BackendManager.LocaliseFromArray(txtBody);
                }
            }
        }

        /// <summary>
        /// Exact string comparison, so a specialMode of "Frenzy" counts as normal.
        /// </summary>
        public bool IsFrenzy()
        {
            return this.specialMode == SPECIAL_MODE_FRENZY;
        }

        /// <summary>
        /// Clears the stored definition JSON. EventState.ClearSave clears the matching progress
        /// record.
        /// </summary>
        public static void ClearSave()
        {
            Game.Save.SetStringValue(GameSave.KeyString.EVENT_CURRENT, string.Empty); 
        }
        
        internal bool EndsOnQuestComplete()
        {
            bool value = true;
            return endOnQuestComplete == value;
        }
        
        internal bool EndsOnFrenzyComplete()
        {
            bool value = true;
            return endOnFrenzyComplete == value;
        }
        
        /// <summary>
        /// Returns 0 when there is no quest, which keeps ShouldShowCollectibleCount false.
        /// </summary>
        internal int GetTotalQuestCollectables()
        {
            if (quest.NotNull())
            {
                return quest.amount;
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 when there is no quest, which keeps ShouldShowDistanceCount false.
        /// </summary>
        internal int GetTotalQuestDistanceToTravel()
        {
            if (quest.NotNull())
            {
                return quest.distanceToTravel;
            }
            return 0;
        }

        /// <summary>
        /// Derives every [NonSerialized] value from its string field. Run it before reading
        /// questTypeEnum, eventTypeEnum or frenzyTypeEnum; until then those fields hold their
        /// default, NONE. InitAssets calls it first.
        /// </summary>
        public void InitDefinition()
        {
            // Reset first, so a run that finds no match doesn't keep the entry found by an earlier
            // run.
            m_questCollectible = null;


            if (quest.NotNull())
            {
                quest.Init();
                if (quest.collectible.NotNullOrEmpty() && collectibles.NotNullOrEmpty())
                {
                    // The loop doesn't break, so if several entries share the quest template, the
                    // last one wins.
                    for (int i = 0; i < collectibles.Length; i++)
                    {
                        if (collectibles[i].template == quest.collectible)
                        {
                            m_questCollectible = collectibles[i];
                        }
                    }
                }
            }
            // initialise all the conditions within the JSON

            if (this.modifiers != null)
            {
                // Each modifier converts its own type name; a null modifiers array is skipped.
                foreach (Modifier modifier in modifiers)
                {
                    modifier.Init();
                }
            }


            // Unlike quest parsing, frenzy parsing catches an unknown name and falls back to NONE.
            if (frenzyType.NotNullOrEmpty())
            {
                try
                {
                    frenzyTypeEnum = (FrenzyType) Enum.Parse(typeof(FrenzyType), frenzyType);
                }
                catch(Exception ex)
                {
                    frenzyTypeEnum = FrenzyType.NONE;
                }
            }
            else
            {
                frenzyTypeEnum = FrenzyType.NONE;
            }
            
        }
        
        /// <summary>
        /// Rebuilds the event's world content in a fixed order: derive the enums, empty the normal
        /// spawner's event list, apply the pachinko override, add one placeholder per eligible
        /// collectible, then re-initialise the normal spawner. The out value is the loaded quest
        /// template, or null when there is no quest collectible, the quest is already done, or
        /// loading fails.
        /// </summary>
        internal void InitAssets(EventState eventState, out CollectibleTemplate questCollectible)
        {
            InitDefinition();
            
            // Only the normal spawner is emptied here. The challenge spawner's event collectibles
            // are cleared in EndCurrentEvent.
            Game.Level.GetSpawnerNormal().ClearEventCollectibles();
            questCollectible = null;
            
            
            // The override is installed when there is no special prize yet, or when the current
            // special prize is a different character and the override character is still locked.
            // For example, with current prize A and override B: B locked installs B, B already
            // unlocked keeps A.
            if (prizeOverrideRare.NotNullOrEmpty())
            {
                if (Game.Inventory.GetPachinkoSpecialPrize().IsNull() ||
                    (Game.Inventory.GetPachinkoSpecialPrize().NotNull() &&
                     Game.Inventory.GetPachinkoSpecialPrize().Id != prizeOverrideRare && !Game.Inventory.IsCharacterUnlocked(prizeOverrideRare)))
                {
                    Game.Inventory.SetUpPachinkoRareEventOverride(prizeOverrideRare);
                }
            }
            
            if (collectibles.NotNull() && collectibles.Length > 0)
            {
                // The spawner prefab is loaded once and a fresh copy is instantiated for each
                // collectible.
                LevelPlaceholderCollectible resourceUntyped = Resources.Load<LevelPlaceholderCollectible>(RESOURCE_PATH_SPAWNER_PREFAB);
                for (int i = 0; i < collectibles.Length; i++)
                {
                    Collectibles newCollectibSO = collectibles[i];
                    bool shouldHaveQuestCollectible = false;
                    
                    // don't bother adding the quest collectible if we've already collected all required amount for the quest
                    if (m_questCollectible.NotNull() &&
                        m_questCollectible.template == newCollectibSO.template)
                    {
                        shouldHaveQuestCollectible = true;
                        if (eventState.hasCompletedQuest) { continue; }
                    }

                    // Only spawn the dedicated Frenzy collectiblees in Frenzy mode.
                    if (newCollectibSO.frenzyUsed && !Game.LiveEvents.IsFrenzyActive())
                    {
                        continue;
                    }
                    
                    // The resource path is the folder constant plus the template name, so template
                    // "star" loads "LiveEvents/Collectible/star". A failed load skips the entry
                    // silently.
                    CollectibleTemplate loadedCollectible = Game.Entities.LoadResourceTemplate<CollectibleTemplate>(RESOURCE_PATH_COLLECTIBLE + newCollectibSO.template);
                    if (loadedCollectible.NotNull())
                    {
                        LevelPlaceholderCollectible levelPlaceholderCollectible = UnityEngine.Object.Instantiate(resourceUntyped);
                        if (levelPlaceholderCollectible.NotNull())
                        {
                            levelPlaceholderCollectible.SetCollectible(loadedCollectible);
                            
                            // Movement is optional. An unknown movement name loads nothing, and
                            // the collectible spawns without movement.
                            if (!string.IsNullOrEmpty(newCollectibSO.movement))
                            {
                                PeriodicMovementDefinition movementDefinition = Resources.Load<PeriodicMovementDefinition> (RESOURCE_PATH_COLLECTIBLE_MOVEMENT + newCollectibSO.movement);
                                if (movementDefinition.NotNull())
                                {
                                    levelPlaceholderCollectible.SetMovement(movementDefinition);
                                }
                            }
                            
                            if (newCollectibSO.chance.maxChance > 0.0f)
                            {
                                levelPlaceholderCollectible.SetChanceParams(newCollectibSO.chance);
                            }

                            levelPlaceholderCollectible.FlyingSpeed = newCollectibSO.flyingSpeed;
                            
                            // "normal" goes to the normal spawner and "dailyStar" to the challenge
                            // spawner. "ui" is added to neither, because SetLive hands UI
                            // collectibles to the UICollectablePlacement components. An unknown
                            // value is logged, but the instance has still been created.
                            switch (newCollectibSO.distribution)
                            {
                                case SPAWNER_DISTRIBUTION_NORMAL:
                                    Game.Level.GetSpawnerNormal().AddEventCollectible(levelPlaceholderCollectible);
                                    break;
                                case SPAWNER_DISTRIBUTION_DAILY_STAR:
                                    Game.Level.GetSpawnerChallenge().AddEventCollectible(levelPlaceholderCollectible);
                                    break;
                                case SPAWNER_DISTRIBUTION_UI_COLLECTABLE:
                                    break;
                                default:
                                    Debug.LogError("LiveEvents Distribution for spawner " + levelPlaceholderCollectible.name + " is unknown " + newCollectibSO.distribution);
                                    break;
                            }
                     
                            // The out template is assigned only after the template loaded and the
                            // placeholder was created, so a failed load leaves it null.
                            if (shouldHaveQuestCollectible)
                            {
                                questCollectible = loadedCollectible ;
                            }
                        }
                    }
                }
            }
            

            // Runs even when the event has no collectibles, so the spawner also settles after the
            // clear above.
            Game.Level.GetSpawnerNormal().InitCollectibles(); 
        }
        
        /// <summary>
        /// Releases the inventory's temporary items. It is used when the event is replaced
        /// (LiveEvent.Clear) and when it is finalised.
        /// </summary>
        internal void ClearAssets()
        {
            Game.Inventory.ClearTemporaryItems();
        }

        /// <summary>
        /// Linear search of quest.uniques; false when there is no quest or no uniques list.
        /// </summary>
        internal bool RequiresUnique(string id)
        {
            if (quest.NotNull() && quest.uniques.NotNull())
            {
                for (int i = 0; i < quest.uniques.Length; i++)
                {
                    if (quest.uniques[i] == id)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }
    }

    /// <summary>
    /// Null until Init loads a saved event or ServerUpdate installs one.
    /// </summary>
    private LiveEvent m_currentEvent;
    
    /// <summary>
    /// Paths under a Unity Resources folder. The collectible and movement paths end with a slash
    /// because a name is appended to them.
    /// </summary>
    private const string RESOURCE_PATH_COLLECTIBLE = "LiveEvents/Collectible/";
    private const string RESOURCE_PATH_COLLECTIBLE_MOVEMENT = "LiveEvents/Collectible/Movement/";
    private const string RESOURCE_PATH_SPAWNER_PREFAB = "LiveEvents/Collectible/defaultSpawner";
    
    /// <summary>
    /// Matched against Collectibles.distribution in InitAssets, SetLive and CompleteQuest.
    /// </summary>
    private const string SPAWNER_DISTRIBUTION_NORMAL = "normal";
    private const string SPAWNER_DISTRIBUTION_DAILY_STAR = "dailyStar";
    private const string SPAWNER_DISTRIBUTION_UI_COLLECTABLE = "ui";
    
    #region events
    /// <summary>
    /// These start as no-op delegates, so they can be invoked without a null check while listeners
    /// are attached with +=.
    /// </summary>
    public Action OnNewLiveEvent = () => {};
    /// <summary>
    /// The argument is true only when UpdateEvents makes the event live during startup.
    /// </summary>
    public Action<bool> OnLiveEventUpdated = (bool a)=>{};
    public Action OnEventOver = () => {};
    #endregion
    
    /// <summary>
    /// Dereferences m_currentEvent without a check, so call it only while an event exists.
    /// </summary>
    internal bool EndsOnQuestComplete()
    {
        return m_currentEvent.EndsOnQuestComplete();
    }
    
    internal bool EndsOnFrenzyComplete()
    {
        return m_currentEvent.EndsOnFrenzyComplete();
    }


    [Serializable]
    public class EventState
    {
        public bool hasFrenzyEventStarted;
        public bool hasFrenzyEventFinished;
        public bool hasSeenFrenzyResultsScreen;
        public bool hasSeenAnnounce;
        public bool hasSeenIntro;
        public bool hasSeenOutro;
        public bool hasSeenFrenzyOutro;
        public bool hasSeenUpdatePrompt;
        /// <summary>
        /// Millisecond timestamp of the last update prompt. TriggerEventPrompts shows the prompt
        /// again only once this is more than an hour old.
        /// </summary>
        public long m_lastUpdateReminderTimeInEpoch;
        public bool hasCompletedQuest;
        public bool hasGotPrize;
        public bool isOver;
        /// <summary>
        /// Device local time minus UTC, captured when the state is created. AdjustedLocalTime adds
        /// it to UTC, so a device at UTC+2 gets two hours.
        /// </summary>
        public TimeSpan utcOffset;
        /// <summary>
        /// Zero until the event first goes live. After that the end time is fixed, so restarts
        /// reuse it instead of recomputing it.
        /// </summary>
        public long endDateEpoch;
        /// <summary>
        /// Shared by the quest count and the frenzy count; which one it tracks depends on whether
        /// the event is a frenzy.
        /// </summary>
        public int collectiblesCollected;
        /// <summary>
        /// Counts down. Zero also means "not set yet" to SetInitialDistanceCounter. It can go below
        /// zero, because CalculateDistanceRemaining doesn't clamp it.
        /// </summary>
        public int distanceRemaining;
        /// <summary>
        /// The raw JSON text of the pachinko bumper layout. Empty means no saved layout, and the
        /// manager then creates a fresh object.
        /// </summary>
        public string m_pachinkoRareOverideBumperState = String.Empty;
        public List<string> test = new List<String>{"bob","jim"};
        /// <summary>
        /// Ids of unique collectibles already taken. RequiresUICollectible checks this list before
        /// AddUniqueCollectable adds to it, so an id isn't counted twice.
        /// </summary>
        public List<string> uniquesCollected = new List<string>();
        
        /// <summary>
        /// Both values come from the game clock. The difference is the device's UTC offset at the
        /// time the state was created.
        /// </summary>
        public EventState()
        {
            this.utcOffset = Game.Offers.GetNow() - Game.Offers.GetNow().ToUniversalTime();
        }
        /// <summary>
        /// Overwrites the whole saved record with the current field values.
        /// </summary>
        public void Save()
        {
            Game.Save.SetStringValue(GameSave.KeyString.EVENT_STATE, JsonUtility.ToJson(this));
        }
        
        public static void ClearSave()
        {
            Game.Save.SetStringValue(GameSave.KeyString.EVENT_STATE, string.Empty); 
        }

        /// <summary>
        /// An event counts as live only after its intro has been seen, even if the start time has
        /// passed, and stops being live once isOver is set.
        /// </summary>
        internal bool IsLive()
        {
            return this.hasSeenIntro && ! this.isOver;
        }

        internal bool IsOver()
        {
            return isOver;
        }

        /// <summary>
        /// No duplicate check here; callers go through RequiresUICollectible first.
        /// </summary>
        internal void AddUniqueCollectable(string id)
        {
            uniquesCollected.Add(id);
        }

        internal bool HasUniqueCollectable(string id)
        {
            if (uniquesCollected != null)
            {
                for (int i = 0; i < uniquesCollected.Count; i++)
                {
                    if (uniquesCollected[i] == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }


    /// <summary>
    /// Combines one definition and its state, converts the stored timestamps into DateTimes, and
    /// answers the schedule, quest, prize and modifier queries that the manager forwards.
    /// </summary>
    public class LiveEvent
    {
        private EventDefinition m_definition;
        private EventState m_state;
        /// <summary>
        /// DateTime.MinValue until the constructor restores a saved end or SetLive computes one.
        /// Until then GetTimeTillEventEnds is hugely negative.
        /// </summary>
        private DateTime m_dateEnd = new DateTime();
        /// <summary>
        /// Not saved. After a restart it stays at DateTime.MinValue until SetFrenzyStart or
        /// ResetFrenzyEndTimer runs again.
        /// </summary>
        private DateTime m_frenzyDateEnd = new DateTime();
        private DateTime m_dateStart = new DateTime();
        /// <summary>
        /// Once-per-instance guards for the trial and override unlocks. They aren't saved, so a
        /// LiveEvent rebuilt after a restart unlocks again.
        /// </summary>
        private bool m_trialItemsUnlocked;
        private bool m_overrideItemsUnlocked;
        /// <summary>
        /// Set through the out parameter of InitAssets each time SetLive runs.
        /// </summary>
        private CollectibleTemplate m_questCollectibleTemplate;
        [NonSerialized] 
        private CharacterSet m_prizeOverrideSet;
        /// <summary>
        /// One builder is cleared and reused, so refreshing the counter text doesn't allocate a new
        /// builder each time.
        /// </summary>
        private StringBuilder m_counterText = new StringBuilder(8);

        /// <summary>
        /// The start time is always converted. The end time is restored only when the state already
        /// has one, and the prize override set is looked up once here.
        /// </summary>
        public LiveEvent(EventDefinition def, EventState state)
        {
            m_definition = def;
            m_state = state;
            m_dateStart = Utils.GetDateTimeFromJSMillis(m_definition.dateStart);
            if (state.endDateEpoch != 0)
            {
                m_dateEnd = Utils.GetDateTimeFromJSMillis(state.endDateEpoch);
            }
            if (m_definition.prizeOverrideSet.NotNullOrEmpty())
            {
                m_prizeOverrideSet = Game.Inventory.GetCharacterSet (m_definition.prizeOverrideSet);
            }
        }
        
        /// <summary>
        /// A new event starts with a fresh EventState, which also captures the current UTC offset.
        /// </summary>
        public LiveEvent(EventDefinition def):this(def, new EventState())
        {}

        public String Id
        {
            get { return m_definition.id; }
        }

        internal CollectibleTemplate GetQuestCollectibleTemplate()
        {
            return m_questCollectibleTemplate;
        }

        /// <summary>
        /// Both parse steps are guarded, so a missing or broken save logs and carries on. No
        /// definition returns null; a definition without a usable state gets a fresh state.
        /// </summary>
        internal static LiveEvent LoadCurrentEvent()
        {
            EventDefinition definition = null;
            try
            {
                definition = JsonUtility.FromJson<EventDefinition>(Game.Save.GetStringValue(GameSave.KeyString.EVENT_CURRENT));
            }
            catch
            {
                Debug.Log("Live Events - No Current Event Data found in save file");
            }
            
            if (definition.NotNull())
            {
                EventState state = null;
                try
                {
                    state = JsonUtility.FromJson<EventState>(Game.Save.GetStringValue(GameSave.KeyString.EVENT_STATE));
                }
                catch
                {
                    Debug.Log("Live Events - No Event State Data found in save file");
                }
                
                if (state.NotNull())
                {
                    return new LiveEvent(definition, state);
                }
               
                return new LiveEvent(definition);
            }
            
            return null;
        }

        internal void SaveState()
        {
            m_state.Save();
        }

        internal bool IsLive()
        {
            return m_state.IsLive();
        }

        internal bool IsOver()
        {
            return m_state.isOver;
        }

        internal void Clear()
        {
            m_definition.ClearAssets();
        }
        
        /// <summary>
        /// For example, a start at day 0 with periodSeconds 259200 gives an end three days later.
        /// </summary>
        private DateTime GetEventPeriodEnd()
        {
            return m_dateStart + TimeSpan.FromSeconds(m_definition.periodSeconds) ;
        }

        private DateTime GetFrenzyPeriodEnd()
        {
            return AdjustedLocalTime() + TimeSpan.FromSeconds(m_definition.frenzyDurationSeconds);
        }

        /// <summary>
        /// For example, with fixedDurationSeconds 3600 and the event going live at 10:00, the end
        /// is 11:00 even if the period runs for days. With 0 the end is dateStart plus
        /// periodSeconds.
        /// </summary>
        private DateTime CalculateEndTime()
        {
            DateTime nowLocal = AdjustedLocalTime();
            DateTime periodEnd = GetEventPeriodEnd();

            // if the fixed duration is > 0 then ignore the period and use this.
            if (m_definition.fixedDurationSeconds > 0)
            {
                DateTime endDate = nowLocal + TimeSpan.FromSeconds(m_definition.fixedDurationSeconds);
                return endDate; 
            }
            return periodEnd;
        }

        private DateTime CalculateFrenzyEndTime()
        {
            DateTime nowLocal = AdjustedLocalTime();
            DateTime frenzyPeriodEnd = GetFrenzyPeriodEnd();
            return frenzyPeriodEnd;
        }

        /// <summary>
        /// The first call (intro not yet seen) reports the start to analytics and fixes the end
        /// time in the state. Every call then rebuilds assets, UI collectables and the distance
        /// counter, and saves. This is why UpdateEvents can call it again on startup without moving
        /// the end.
        /// </summary>
        internal void SetLive()
        {
            if (!m_state.hasSeenIntro)
            {
                TeltaVanAnalytics.LiveEventStart(Id);
                m_dateEnd = CalculateEndTime();
                m_state.endDateEpoch = Utils.GetJSMillisFromDateTime(m_dateEnd);
            }

            // Set after the first-time check above so that check still sees the old value, and
            // before InitAssets so IsLive is already true when frenzy collectibles are filtered.
            m_state.hasSeenIntro = true;
            
            m_definition.InitAssets(m_state, out m_questCollectibleTemplate);
            
            // If this is a UI event then we need to set up the UI Collectables
            if (m_definition.quest.NotNull() && m_definition.m_questCollectible.NotNull())
            {
                if (m_definition.m_questCollectible.distribution == SPAWNER_DISTRIBUTION_UI_COLLECTABLE)
                {
                    InitUICollectables();
                }
            }
            SetInitialDistanceCounter();   
            m_state.Save();
        }
        
        /// <summary>
        /// Passing true also finds placements on inactive UI objects.
        /// </summary>
        private void InitUICollectables()
        {
            UICollectablePlacement[] allPlaceholders = Game.UI.transform.GetComponentsInChildren<UICollectablePlacement>(true);
            foreach (UICollectablePlacement ui in allPlaceholders)
            {
                ui.Init();
            }
        }

        private void ClearUICollectables()
        {
            UICollectablePlacement[] allPlaceholders = Game.UI.transform.GetComponentsInChildren<UICollectablePlacement>(true);
            foreach (UICollectablePlacement ui in allPlaceholders)
            {
                ui.Clear();
            }
        }

        /// <summary>
        /// Fills the countdown only when it is still zero. For example, distanceToTravel 5000 gives
        /// 5000 on the first SetLive, while 3200 left before a restart stays 3200.
        /// </summary>
        internal void SetInitialDistanceCounter() 
        {
            if (this.ShouldShowDistanceCount())
            {
                if (this.GetDistanceRemaining() == 0)
                {
                    this.SetStartingTravelDistance(this.GetDistanceTarget());
                }
            }
        }

        /// <summary>
        /// Saves the started flag, but the end time lives only in memory.
        /// </summary>
        internal void SetFrenzyStart()
        {
            m_frenzyDateEnd = CalculateFrenzyEndTime();
            
            m_state.hasFrenzyEventStarted = true;
            m_state.Save();
        }

        internal void SetStartingTravelDistance(int distanceToTravel)
        {
            m_state.distanceRemaining = distanceToTravel;
        }

        internal void ResetFrenzyEndTimer()
        {
            m_frenzyDateEnd = CalculateFrenzyEndTime();
        }

        internal bool HasFrenzyEventStarted()
        {
            return m_state.hasFrenzyEventStarted;
        }
        
        /// <summary>
        /// True whenever the definition names a rare override, even if that character is already
        /// unlocked; the manager checks unlock status separately.
        /// </summary>
        internal bool HasPachinkoRareOverride()
        {
            if (this.m_definition.NotNull() &&
                !this.m_definition.prizeOverrideRare.IsNullOrEmpty())
            {
                return true;
            }
            
            return false;
        }

        internal string GetPachinkoRareOverride()
        {
            if (this.m_definition.NotNull() &&
                !this.m_definition.prizeOverrideRare.IsNullOrEmpty())
            {
                return this.m_definition.prizeOverrideRare;
            }
            return null;
        }
        
        internal string GetPachinkoRareOverrideBumperState()
        {
            if (this.m_state.NotNull())
            {
                return m_state.m_pachinkoRareOverideBumperState;
			}
            return null;
        }
        
        /// <summary>
        /// Saves at once, so the bumper layout survives a restart mid-event.
        /// </summary>
        internal void SavePachinkoRareOverrideBumperState(string bumperState)
        {
            if (this.m_state.NotNull())
            {
                this.m_state.m_pachinkoRareOverideBumperState = bumperState;
                this.m_state.Save();
			}
        }

        /// <summary>
        /// The death override checks and getters all return false or null when the definition has
        /// no customDeath.
        /// </summary>
        internal bool HasDeathSoundOverride()
        {
            if (this.m_definition.NotNull() && 
                this.m_definition.customDeath.NotNull() &&
                this.m_definition.customDeath.HasDeathSoundOverride())
            {
                return true;
            }
                
            return false;
        }

        internal bool HasDeathParticleEffectOverride()
        {
            if (this.m_definition.NotNull() && 
                this.m_definition.customDeath.NotNull() &&
                this.m_definition.customDeath.HasDeathParticleEffectOverride())
            {
                return true;
            }
                
            return false;
        }

        internal string GetDeathSoundOverride()
        {
            if (this.m_definition.NotNull() && this.m_definition.customDeath.NotNull()) 
            {
                return this.m_definition.customDeath.GetRandomDeathSoundEffect();
            }
            return null;
        }

        internal string GetDeathParticleEffectOverride()
        {
            if (this.m_definition.NotNull() && this.m_definition.customDeath.NotNull()) 
            {
                return this.m_definition.customDeath.GetRandomDeathParticle();
            }
            return null;
        }

        /// <summary>
        /// Expects quest to be non-null, because it reads questTypeEnum before any null check.
        /// </summary>
        internal bool ShouldShowCollectibleCount()
        {
            if (this.m_definition.quest.questTypeEnum == EventDefinition.QuestType.COLLECTABLES)
            {
                return this.m_definition.GetTotalQuestCollectables() > 0 && ! this.m_state.hasCompletedQuest;
            }
            return false;
        }
        
        internal bool ShouldShowDistanceCount()
        {
            if (this.m_definition.NotNull() && this.m_definition.quest.NotNull())
            {
                if (this.m_definition.quest.questTypeEnum == EventDefinition.QuestType.DISTANCE_SINGLE_GAME || 
                    this.m_definition.quest.questTypeEnum == EventDefinition.QuestType.DISTANCE_TOTAL)
                {
                    return this.m_definition.GetTotalQuestDistanceToTravel() > 0 && !this.m_state.hasCompletedQuest;
                }
            }
            return false;
        }
        
        internal Sprite GetCollectibleLogo()
        {
            if (this.m_questCollectibleTemplate.NotNull())
            {
                return m_questCollectibleTemplate.m_uiSprite;
            }
            return null;
        }

        internal EventDefinition.QuestType GetCurrentQuestType()
        {
            if (this.m_definition.NotNull() && this.m_definition.quest.NotNull())
            {
                return this.m_definition.quest.questTypeEnum;
            }
            
            return EventDefinition.QuestType.NONE;
        }

        /// <summary>
        /// Counts only in frenzy mode. Unlike AddCollectible it has no upper bound, and it saves on
        /// every call.
        /// </summary>
        internal void AddFrenzyCollectible(int amount)
        {
            if (this.IsFrenzy())
            {
                int newValue = this.m_state.collectiblesCollected;
                newValue += amount;
                this.m_state.collectiblesCollected = newValue;

                this.m_state.Save();

                Game.UI.InGame.UpdateCollectibleCount(newValue);
            }
        }

        internal int GetNumFrenzyCollectables ()
        {
            if (this.IsFrenzy ()) 
            {
                return m_state.collectiblesCollected;
            }
            return 0;
        }

        /// <summary>
        /// Counts only the quest template's id, and only until the prize is awarded. For example,
        /// with amount 15, 13 collected and 5 added: 18 is at least 15, so the count is clamped to
        /// 15 and CompleteQuest runs.
        /// </summary>
        internal void AddCollectible(string collectibleTemplate, int amount)
        {
            if (this.m_questCollectibleTemplate.NotNull() && ( !this.m_state.hasGotPrize ) && collectibleTemplate == this.m_questCollectibleTemplate.Id)
            {
                int newValue = this.m_state.collectiblesCollected;
                newValue += amount;
                int totalCollectables = this.m_definition.GetTotalQuestCollectables();
                
                // if the new ammount is more than the total required then trim it back.
                if(newValue >= totalCollectables)
                {
                    newValue = totalCollectables;
                    // CompleteQuest saves before the new count is written below, so the count is
                    // saved again right after.
                    this.CompleteQuest();
                }
                
                Game.UI.InGame.UpdateCollectibleCount(newValue);
                this.m_state.collectiblesCollected = newValue;
                this.m_state.Save();
            }
        }

        /// <summary>
        /// Stops counting once the prize is awarded. For example, 5000 remaining and 5200 travelled
        /// gives -200, which is at or below zero and completes the quest.
        /// </summary>
        internal void CalculateDistanceRemaining(int amountTravelled)
        {
            if (!this.m_state.hasGotPrize)
            {
                this.m_state.distanceRemaining -= amountTravelled;

                if (m_state.distanceRemaining <= 0)
                {
                    this.CompleteQuest();
                }
                this.m_state.Save();
            }
        }

        internal int GetDistanceRemaining()
        {
            return this.m_state.distanceRemaining;
        }

        internal int GetDistanceTarget()
        {
            return this.m_definition.GetTotalQuestDistanceToTravel();
        }

        /// <summary>
        /// Runs its body at most once, guarded by hasCompletedQuest. A frenzy event may end at
        /// once; a normal event plays completion effects. Both then mark the quest complete, remove
        /// its spawns and counters, and may show the prize prompt.
        /// </summary>
        public void CompleteQuest()
        {
            if (m_state.NotNull() && ! m_state.hasCompletedQuest)
            {
                if (this.IsFrenzy())
                {
                   // End the event in Frenzy mode if this quest requires it.
                    if (this.EndsOnQuestComplete())
                    {
                        Game.UI.Title.ShowFrenzy(false);
                        // Ending the event here leaves hasCompletedQuest false until the steps
                        // below run.
                        Game.LiveEvents.EndCurrentEvent();
                    }
                }
                else
                {
                    // Only happens in non-frenzy mode. We don't give the player much chance to enjoy the feeling of completeness in Frenzy mode :(
                    if (EntityExtensions.NotNullOrDespawned(Game.Player))
                    {
                        Game.Player.DoCheer();
                    }
                                    
                    Sound.Play(SoundDefines.SEASONAL_FANFARE);
                                    
                    if (this.GetCurrentQuestType() == EventDefinition.QuestType.COLLECTABLES)
                    {
                        Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.GET_HAT);       
                    }
                    else if (this.GetCurrentQuestType() == EventDefinition.QuestType.DISTANCE_SINGLE_GAME)
                    {
                        Sound.Play(SoundDefines.BASIC_CONFETTI);
                        if (EntityExtensions.NotNullOrDespawned(Game.Player))
                        { 
                            Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, Game.Player.gameObject.transform.position);
                        }                          
                    }
                }
                // hasGotPrize is cleared so NeedsToAwardQuestPrize becomes true and the prize
                // prompt can appear.
                m_state.hasCompletedQuest = true;
                m_state.hasGotPrize = false;
                m_state.Save();
                
                if (m_questCollectibleTemplate.NotNull())
                {
                    // Removes the quest collectible from the normal spawner, so no more appear
                    // after completion.
                    Game.Level.GetSpawnerNormal().ClearEventCollectible(m_questCollectibleTemplate.Id);
                }
                
                // if this was a UI event then clear the UI Collectables.
                if (null != m_definition.m_questCollectible && m_definition.m_questCollectible.distribution == SPAWNER_DISTRIBUTION_UI_COLLECTABLE)
                {
                    ClearUICollectables();
                }
                
                Game.UI.InGame.HideCollectableCounter();
                Game.UI.InGame.HideDistanceCounter();

                // If player is ready, show the quest complete prompt.
                if (Game.State.NormalMode && Game.State.IsReady)
                {
                    // With the prize now pending, TriggerEventPrompts shows the prize dialog
                    // first, unless a frenzy is active and the quest doesn't end the event.
                    Game.LiveEvents.TriggerEventPrompts(false);
                }
            }
        }

        internal bool NeedsToAwardQuestPrize()
        {
            return m_state.hasCompletedQuest && !m_state.hasGotPrize;
        }

        internal bool IsCompleted()
        {
            return m_state.hasCompletedQuest;
        }
        
        /// <summary>
        /// True inside the window from dateStart minus announcePeriodSeconds up to dateStart, until
        /// the announce prompt has been seen.
        /// </summary>
        internal bool NeedsToShowAnnounce()
        {
            return ! m_state.hasSeenAnnounce && IsAfterAnnounceTime() && IsBeforeStart();
        }
        
        public bool IsFrenzy()
        {
            return this.m_definition.IsFrenzy();
        }

        internal bool IsFrenzyCompleted()
        {
            return this.m_state.hasFrenzyEventFinished;
        }

        internal EventDefinition.FrenzyType GetFrenzyType()
        {
            return m_definition.frenzyTypeEnum;
        }

        internal bool HasSeenFrenzyResultsScreen()
        {
            return this.m_state.hasSeenFrenzyResultsScreen;
        }

        internal void SetHasSeenFrenzyResultsScreen()
        {
            this.m_state.hasSeenFrenzyResultsScreen = true;
            this.m_state.Save();
        }

        internal bool EndsOnQuestComplete()
        {
            return this.m_definition.EndsOnQuestComplete();
        }
        
        internal bool EndsOnFrenzyComplete()
        {
            return this.m_definition.EndsOnFrenzyComplete();
        }

        internal void SetSeenAnnounce()
        {
            this.m_state.hasSeenAnnounce = true;
            this.m_state.Save();
            
        }
        internal void SetHasSeenFrenzyOutro()
        {
            this.m_state.hasSeenFrenzyOutro = true;
            this.m_state.Save();
        }

        internal int GetMinVersion()
        {
            return this.m_definition.minVersion;
        }
        
        internal bool HasSeenUpdatePrompt()
        {
            return this.m_state.hasSeenUpdatePrompt;
        }

        /// <summary>
        /// Returns the time for millisecond zero when the prompt was never shown.
        /// </summary>
        internal DateTime GetTimeLastSeenUpdatePrompt()
        {
            return Utils.GetDateTimeFromJSMillis(m_state.m_lastUpdateReminderTimeInEpoch);
        }
        
        /// <summary>
        /// Checks only the main prizes, not alternatePrizes.
        /// </summary>
        internal bool IsPrize(string itemId)
        {
            if (m_definition.quest.NotNull() && m_definition.quest.prizes.NotNull())
            {
                for(int i = 0; i < m_definition.quest.prizes.Length; ++i)
                {
                    if (itemId == m_definition.quest.prizes[i].id)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Builds the display list one index at a time: the main prize name, or the alternate name
        /// when the main one gives null. For example, prizes [owned theme, 100 coins] with
        /// alternates [50 coins] gives the 50-coin line, then the 100-coin line.
        /// </summary>
        public List<string> GetPrizes()
        {
            EventDefinition.Quest quest = m_definition.quest;
            List<string> returnTxts = new List<string>();
            if (quest.NotNull() && quest.prizes.NotNull())
            {
                for (int i = 0; i < quest.prizes.Length; i++)
                {
                    string prizeTxt = GetPrizeName(quest.prizes[i]);
                    if (prizeTxt.NotNullOrEmpty())
                    {
                        returnTxts.Add(prizeTxt);
                    }
                    else if (quest.alternatePrizes.NotNull() && i < quest.alternatePrizes.Length)
                    {
                        prizeTxt = GetPrizeName(quest.alternatePrizes[i]);
                        if (prizeTxt.NotNullOrEmpty())
                        {
                            returnTxts.Add(prizeTxt);
                        }
                    }
                }
            }

            return returnTxts;
        }

        /// <summary>
        /// Null means "don't list this prize": the character or theme is already owned, or the
        /// currency id or prize type is unknown. That null is what sends GetPrizes to the
        /// alternate.
        /// </summary>
        public string GetPrizeName(LiveEventManager.EventDefinition.Quest.Prize prize)
        {
            switch (prize.prizeType)
            {
                case "kong":
                case "custom":
                {
                    if (Game.Inventory.IsCharacterUnlocked(prize.id))
                    {
                        return null;
                    }
                
                    CharacterTemplate t = Game.Inventory.GetCharacterTemplate(prize.id);
                    if(t.NotNull())
                    {
                        return StringTable.Localise(t.DisplayName).ToTitleCase();
                    }

                    Debug.LogError("LiveEvent : Unable to find Kong Prize in Character Templates.  Name = " + prize.id);
                    return null;
                }
                case "theme" :
                {
                    if (Game.Inventory.IsThemeUnlocked(prize.id))
                    {
                        return null;
                    }
                    return StringTable.Localise("GAME/EVENT_PRIZE_THEME") + " - " + StringTable.Localise(Game.Inventory.GetTheme(prize.id).DisplayName).ToTitleCase();
                }
                // The currency id picks a localised label that is prefixed with the amount. An
                // unknown id returns null without logging.
                case "currency":
                {
                    switch (prize.id)
                    {
                        case "bo" :
                        {
                            return prize.amount + " " + StringTable.Localise("GAME/SUPER_SLING");
                        }
                        case "rv" : 
                        {
                            return prize.amount + " " + StringTable.Localise("GAME/REVIVE");;
                        }
                        case "cn" :
                        {
                            return prize.amount + " " + StringTable.Localise("GAME/COINS");
                        }
                        default:
                        {
                            return null;
                        }
                    }
                }
                
                // A hat id that parses to NONE means a random locked hat for the selected
                // character. The label shown depends on whether such a hat remains, whether a
                // character is known, and whether a specific hat is already owned.
                case "acc":
                {
                    // check for random pool
                    HatDefines.HatId id = (HatDefines.HatId) System.Enum.Parse(typeof(HatDefines.HatId), prize.id);
                    CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate> ("character", Game.Instance.GetSelectedCharacter());
					
                    if (id == HatDefines.HatId.NONE && template.NotNull())
                    {
                        HatDefines.HatId rndHatId = Game.Inventory.GetRandomLockedHat(template);
                        if (rndHatId == HatDefines.HatId.NONE)
                        {
                            Debug.Log("LiveEvent - Couldn't find a hat to award the Kong as they already own them all. ");                
                            return StringTable.Localise("GAME/HATS_OR_COINS");
                        }
                        return StringTable.Localise("GAME/HATS");
                    }
                    else if (id == HatDefines.HatId.NONE)
                    {
                        Debug.Log("LiveEvent - Couldn't figure out the users last played character");
                        return StringTable.Localise("GAME/HATS_OR_COINS");
                    }
                    else if (Game.Inventory.HasCurrentCharacterGotHat(id))
                    {
                        Debug.Log("LiveEvent - Character already had the hat we're trying to unlock");
                        return StringTable.Localise("GAME/HATS_OR_COINS");
                    }
                    else
                    {
                        return StringTable.Localise("GAME/HATS");
                    }
                }
            }
			
            Debug.LogError("Unknown prize type " + prize.prizeType);
            return null;
        }

        internal bool HasSeenAnnouncePrompt()
        {
            return this.m_state.hasSeenAnnounce;
        }

        internal int GetOverrideLevel()
        {
            return this.m_definition.overrideLevel;
        }

        /// <summary>
        /// True after dateStart minus announcePeriodSeconds. For example, a 12:00 start with 7200
        /// seconds becomes true after 10:00.
        /// </summary>
        public bool IsAfterAnnounceTime()
        {
            return AdjustedLocalTime() > (m_dateStart - TimeSpan.FromSeconds(m_definition.announcePeriodSeconds));
        }
        
        /// <summary>
        /// Every schedule comparison uses this: UTC now from the game clock, plus the stored device
        /// offset unless useStandardTime is set. Event times are therefore read as device
        /// wall-clock time from when the state was created.
        /// </summary>
        private DateTime AdjustedLocalTime()
        {
            TimeSpan offsetFromUtcTime = (m_definition.useStandardTime) ? new TimeSpan(0) : m_state.utcOffset;
            return Game.Offers.GetNow().ToUniversalTime() + offsetFromUtcTime;
        }

        internal string GetEventColour()
        {
            return m_definition.eventColor;
        }

        /// <summary>
        /// Doesn't save. isOver reaches the save on the next state save, such as OnLeavingApp.
        /// </summary>
        internal void EndEvent()
        {
            m_state.isOver = true;
        } 
            
        internal void EndFrenzyEvent()
        {
            m_state.hasFrenzyEventFinished = true;
            m_state.Save();
        }
        
        internal string GetTitle(bool inUppercase)
        {
            if (inUppercase)
            {
                return BackendManager.LocaliseFromArray(m_definition.txtTitle).ToUpper();
            }
            return BackendManager.LocaliseFromArray(m_definition.txtTitle);
        }
        
        internal string GetTitleForPush()
        {
            return BackendManager.LocaliseFromArray(m_definition.txtTitle, true).ToUpper();
        }

        internal bool HasSeenIntro()
        {
            return this.m_state.hasSeenIntro;
        }
        
        internal bool HasGotPrize()
        {
            return this.m_state.hasGotPrize;
        }
        
        internal bool HasGotMoreInfo()
        {
            if (m_definition.moreInfo.NotNull() && m_definition.moreInfo.moreInfoURL.NotNullOrEmpty())
            {
                return true;
            }
            return false;
        }
        
        internal string GetMoreInfoURL()
        {
            if (m_definition.moreInfo.NotNull())
            {
                return m_definition.moreInfo.moreInfoURL;
            }
            return String.Empty;
        }

        internal bool NeedsOutroPrompt()
        {
            return this.m_state.isOver && !this.m_state.hasSeenOutro;
        }

        /// <summary>
        /// True after a frenzy has started and its results screen was seen, until the frenzy outro
        /// is marked as seen.
        /// </summary>
        internal bool NeedsFrenzyOutroPrompt()
        {
            return this.m_state.hasFrenzyEventStarted && this.m_state.hasSeenFrenzyResultsScreen && !this.m_state.hasSeenFrenzyOutro;
        }

        /// <summary>
        /// Marks the outro seen and the event over, saves, and releases temporary items. Clearing
        /// the trial flag lets the same instance unlock trial items again if asked.
        /// </summary>
        internal void FinalizeEvent()
        {
            m_state.hasSeenOutro = true;
            m_state.isOver = true;
            m_state.Save();
            m_definition.ClearAssets();
            this.m_trialItemsUnlocked = false;
            
        }

        /// <summary>
        /// Checks trial items in order and acts on the first upsell item that is still locked. A
        /// theme opens character select on that theme; one specific character id opens the premium
        /// page.
        /// </summary>
        internal void HandleUpsellTrialItems()
        {
            // check to see if we need to show to the user a trial item upsell.
            for (int i = 0; i < m_definition.trialItems.Length; i++)
            {
                if (this.m_definition.trialItems[i].setUpsell)
                {
                    if (m_definition.trialItems[i].itemType == "theme" && !Game.Inventory.IsThemeUnlocked(m_definition.trialItems[i].id))
                    {
                        Game.UI.CharacterSelect.SetSkipToTheme(m_definition.trialItems[i].id);
                        Game.UI.ToCharacterSelect();
                        return; // Don't want to konk out - priority over teasing magicOrb (as unlikely a player could get both)
                    }
                    else if (m_definition.trialItems[i].itemType == "kong" && 
                             m_definition.trialItems[i].id == "magicOrb" &&
                             !Game.Inventory.IsCharacterUnlocked(m_definition.trialItems[i].id))
                    {
                        Game.Level.CharSelect.SetSkipToPremium(true);
                        Game.UI.ToCharacterSelect();
                        return;                        
                    }
                }
            }
        }

        /// <summary>
        /// Needs both flags. An event that ended but whose outro wasn't seen still blocks a queued
        /// next event.
        /// </summary>
        internal bool IsFinalised()
        {
            return this.m_state.hasSeenOutro && this.m_state.isOver;
        }

        internal string GetIntroText()
        {
            return BackendManager.LocaliseFromArray(m_definition.txtIntro);
        }
        
        /// <summary>
        /// The stored time drives the one-hour repeat check in TriggerEventPrompts.
        /// </summary>
        internal void SetSeenUpdatePrompt()
        {
            m_state.m_lastUpdateReminderTimeInEpoch = Utils.GetJSMillisFromDateTime(Game.Offers.GetNow());
            m_state.hasSeenUpdatePrompt = true;
            m_state.Save();
        }

        internal int GetCollectiblesGot()
        {
            return this.m_state.collectiblesCollected;
        }
        
        /// <summary>
        /// Returns null rather than an empty array when no messages are defined.
        /// </summary>
        internal EventDefinition.LocalPushMessages.Message[] GetEventPushMessages()
        {
            if (!m_definition.localPushMessages.messages.NotNullOrEmpty())
            {
                return null ;
            }
            
            return m_definition.localPushMessages.messages;
        }
        
        internal string GetSticker()
        {
            return this.m_definition.sticker;
        }

        internal string GetOutroText()
        {
            return BackendManager.LocaliseFromArray(m_definition.txtOutro);
        }

        internal string GetQuestWinText()
        {
            return BackendManager.LocaliseFromArray(this.m_definition.quest.txtWin);
        }

        /// <summary>
        /// Applies the theme override at most once per instance, and only records it as done when
        /// the definition has an override.
        /// </summary>
        public void UnlockOverrideItems(bool firstTime)
        {
            // always unlock trial stuff even if they are in the users unlocked list.         
            if (!m_overrideItemsUnlocked)
            {
                if (m_definition.overrideDefaultTheme.NotNull())
                {
                    Game.Inventory.TemporarilyOverrideTheme(m_definition.overrideDefaultTheme.overrideThemeName, m_definition.overrideDefaultTheme.setDefault, firstTime);
                    m_overrideItemsUnlocked = true;
                }
            } 
        }
        
        /// <summary>
        /// The intro passes firstTime true; the manager's later unlock calls pass false.
        /// </summary>
        public void UnlockTrialItems(bool firstTime)
        {
            // always unlock trial stuff even if they are in the users unlocked list.         
            if (!m_trialItemsUnlocked)
            {
                for(int i=0;i<m_definition.trialItems.Length;i++)
                {
                    if (m_definition.trialItems[i].itemType == "kong" || m_definition.trialItems[i].itemType == "custom")
                    {
                        Game.Inventory.TemporarilyUnlockCharacter(m_definition.trialItems[i].id, m_definition.trialItems[i].setDefault, firstTime);
                    }
                    else if (m_definition.trialItems[i].itemType == "set") 
                    {
                        Game.Inventory.TemporarilyUnlockSet (m_definition.trialItems[i].id, m_definition.trialItems[i].setDefault, firstTime);
                    }
                    else
                    {
                        Game.Inventory.TemporarilyUnlockTheme(m_definition.trialItems[i].id, m_definition.trialItems[i].setDefault, firstTime);
                    }
                }
                m_trialItemsUnlocked = true;
            }
        }
        
        internal int GetTrialItemBonusCoins(string id)
        {
            if (m_definition.trialItems.NotNull())
            {
                foreach (EventDefinition.TrialItems trialItem in m_definition.trialItems)
                {
                    if (id == trialItem.id)
                    {
                        return trialItem.bonusCoins;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The out name is empty whenever the method returns false.
        /// </summary>
        internal bool IsThemeOverridden(string originalThemeName, out string overriddenThemeName)
        {
            overriddenThemeName = string.Empty;
            if (m_definition.overrideDefaultTheme.NotNull() && m_definition.overrideDefaultTheme.originalThemeName == originalThemeName)
            {
                overriddenThemeName = m_definition.overrideDefaultTheme.overrideThemeName;
                return true;
            }
            return false;
        }

        internal bool IsThemeAnOverride(string overriddenThemeName)
        {
            if (m_definition.overrideDefaultTheme.NotNull() && m_definition.overrideDefaultTheme.overrideThemeName == overriddenThemeName)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes only the in-memory definition; the definition JSON in the save still holds the
        /// frenzy entries. That is why PostInit strips them again after a restart. Both loops run
        /// backwards so RemoveAt doesn't skip the next element, and a list emptied this way becomes
        /// null.
        /// </summary>
        internal void RemoveFrenzyModifiersAndCollectibles()
        {
            if (m_definition.NotNull())
            {
                if (m_definition.modifiers.NotNullOrEmpty())
                {
                    List<EventDefinition.Modifier> modifiers = m_definition.modifiers.ToList();
                    if (modifiers.NotNull())
                    {
                        for (int i = modifiers.Count - 1; i >= 0; i--)
                        {
                            if (modifiers[i].frenzyUsed)
                            {
                                modifiers.RemoveAt(i);
                            }
                        }
                        if (modifiers.Count >= 1)
                        {
                            m_definition.modifiers = modifiers.ToArray();
                        }
                        else
                        {
                            m_definition.modifiers = null;
                        }
                    }
                }
                if (m_definition.collectibles.NotNullOrEmpty())
                {
                    List<EventDefinition.Collectibles> collectibles = m_definition.collectibles.ToList();
                    if (collectibles.NotNull())
                    {
                        for (int i = collectibles.Count - 1; i >= 0; i--)
                        {
                            if (collectibles[i].frenzyUsed)
                            {
                                Game.Level.GetSpawnerNormal().ClearEventCollectible(collectibles[i].template);
                                collectibles.RemoveAt(i);
                            }
                        }
                        if (collectibles.Count >= 1)
                        {
                            m_definition.collectibles = collectibles.ToArray();
                        }
                        else
                        {
                            m_definition.collectibles = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Goes through every modifier of the requested type and returns true on the first one
        /// whose requirement holds. param is set to each matching modifier's value as it goes, so
        /// on a false result it holds the last match's value, or 0 if nothing matched.
        /// </summary>
        internal bool IsModifierActive(LiveEventManager.EventDefinition.EventModifierType modType, out float param)
        {
            param = 0;
            if (m_definition.modifiers.NotNull())
            {
                foreach (EventDefinition.Modifier m in m_definition.modifiers)
                {
                    if (m.eventTypeEnum == modType)
                    {
                        param = m.param;
                        if (m.requiredKongName.NotNullOrEmpty() && Game.Instance.GetSelectedCharacter() == m.requiredKongName)
                        {
                            return true;
                        }
                        if (m.requiredSetName.NotNullOrEmpty() && Game.Inventory.GetCharacterTemplate(Game.Instance.GetSelectedCharacter()).NotNull() && Game.Inventory.GetCharacterTemplate(Game.Instance.GetSelectedCharacter()).m_characterSet == m.requiredSetName)
                        {
                            return true;
                        }
                        if (m.requiredThemeName.NotNullOrEmpty() && Game.Inventory.CurrentTheme.Id == m.requiredThemeName)
                        {
                            return true;
                        }
                        // A custom character with no accessory list qualifies straight away. The
                        // next check handles a list, where one worn accessory must match.
                        if (m.requiresKongME && Game.Inventory.LastUsedCharacter.IsCustom && !m.requiredKongMeAcc.NotNullOrEmpty())
                        {
                            return true;
                        }
                        if (m.requiresKongME && Game.Inventory.LastUsedCharacter.IsCustom && m.requiredKongMeAcc.NotNull() && m.requiredKongMeAcc.Length > 0)
                        {
                            CustomCharacterManager.CharacterDefinition characterDefinition = Game.Inventory.LastUsedCharacter.GetCustomDefinition();
                            bool hasRequiredKongMeAcc = false;
                            if (characterDefinition.NotNull())
                            {
                                foreach (string reqAcc in m.requiredKongMeAcc)
                                {
                                    if (reqAcc == characterDefinition.accessory0 || reqAcc == characterDefinition.accessory1 || reqAcc == characterDefinition.accessory2)
                                    {
                                        hasRequiredKongMeAcc = true;
                                        break;
                                    }
                                }
                            }
                            if (hasRequiredKongMeAcc)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        internal bool IsTrialItem(string itemId )
        {
            if (m_definition.trialItems.NotNull())
            {
                foreach (EventDefinition.TrialItems trialItem in m_definition.trialItems)
                {
                    if (itemId == trialItem.id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Formats "collected / target", for example "7 / 15". Returns null once the quest is
        /// complete or when it isn't a collectable quest.
        /// </summary>
        internal string GetCollectibleCounterText()
        {
            if (this.ShouldShowCollectibleCount())
            {
                int current = this.GetCollectiblesGot();
                m_counterText.Clear();
                m_counterText.AppendFormat("{0} / {1}", current, m_definition.quest.amount);
                return m_counterText.ToString();
            }
            return null;
        }
        internal string GetIcon()
        {
            return this.m_definition.icon;
        }

        /// <summary>
        /// Returns the first modifier of that type whatever its requirements, or 1f when none
        /// exists.
        /// </summary>
        internal float GetModifierParam(LiveEventManager.EventDefinition.EventModifierType eventType)
        {
            if (m_definition.modifiers.NotNull())
            {
                foreach (EventDefinition.Modifier m in m_definition.modifiers)
                {
                    if (m.eventTypeEnum == eventType)
                    {
                        return m.param;
                    }
                }
            }
            
            return 1f;
        }

        /// <summary>
        /// Positive before the start. Because IsBeforeStart uses a strict comparison, IsAfterStart
        /// is already true at the exact start instant.
        /// </summary>
        internal TimeSpan GetTimeTillStart()
        {
            return m_dateStart - AdjustedLocalTime();
        }
        public TimeSpan GetTimeTillEventEnds()
        {
            return m_dateEnd - AdjustedLocalTime();
        }

        public TimeSpan GetTimeTillFrenzyEnds()
        {
            return m_frenzyDateEnd - AdjustedLocalTime();
        }
        
        public bool IsBeforeStart()
        {
            return GetTimeTillStart() > TimeSpan.Zero;
        }
        
        public bool IsAfterStart()
        {
            return ! IsBeforeStart();
        }
        
        public bool IsBeforeEnd()
        {
            return GetTimeTillEventEnds() > TimeSpan.Zero;
        }
        
        public bool IsAfterEnd()
        {
            return ! IsBeforeEnd();
        }

        /// <summary>
        /// Uses the fixed period end even when fixedDurationSeconds moves the real end.
        /// </summary>
        public bool IsNowInEventPeriod()
        {
            return IsAfterStart() && AdjustedLocalTime() < GetEventPeriodEnd();
        }

        /// <summary>
        /// A live event is never "missed", even past its period end; that protects events running
        /// on a fixed duration. Only an event that never went live and whose period has passed
        /// counts.
        /// </summary>
        internal bool HasMissedEvent()
        {
            return !IsLive() && (AdjustedLocalTime() > GetEventPeriodEnd());
        }

        /// <summary>
        /// For each index, tries the main prize and falls back to the alternate when the main one
        /// returns false. The analytics flag is the result of the last main prize only.
        /// </summary>
        internal void AwardQuestPrize()
        {
            EventDefinition.Quest quest = m_definition.quest;
            if (quest.NotNull() && quest.prizes.NotNull())
            {
                bool success = false;
                for (int i = 0; i < quest.prizes.Length; i++)
                {
                    success = AwardLiveEventPrize(quest.prizes[i]);

                    if (!success && quest.alternatePrizes.NotNull() && i < quest.alternatePrizes.Length)
                    {
                        AwardLiveEventPrize(quest.alternatePrizes[i]);
                    }                    
                }

                TeltaVanAnalytics.LiveEventAwardPrize(success);

            }
            
            // Marking the prize as given before the finalise below also makes repeated award calls
            // do nothing, since NeedsToAwardQuestPrize turns false.
            m_state.hasGotPrize = true;
            
            if (m_definition.EndsOnQuestComplete())
            {
                this.FinalizeEvent();
                if (Game.UI.Title.IsShowing())
                {
                    Game.UI.Title.Show();
                }
            }
            m_state.Save();
        }

        /// <summary>
        /// Records the unique id, then counts one toward the quest, using template.name as the key
        /// that AddCollectible compares with the quest template id.
        /// </summary>
        internal void AddUniqueCollectible(string id, CollectibleTemplate template)
        {
            if (RequiresUICollectible(id))
            {
                m_state.AddUniqueCollectable(id);
                AddCollectible(template.name, 1);
            }
        }
        
        /// <summary>
        /// Returns true when something was granted. Already owned items, unknown currencies and
        /// unknown types return false so the caller can try the alternate.
        /// </summary>
        internal bool AwardLiveEventPrize(EventDefinition.Quest.Prize prize)
        {
            switch (prize.prizeType)
            {
                case "kong":
                case "custom" :
                {
                    // if they don't already have the character then award the character.
                    if (!Game.Inventory.IsCharacterUnlocked(prize.id))
                    {
                        EventCharacterUnlock(prize.id);
                        return true;
                    }
                    return false;
                }
                case "theme": 
                {
                    // if they don't already have the theme then award the theme.
                    if (!Game.Inventory.IsThemeUnlocked(prize.id))
                    {
                        EventThemeUnlock(prize.id);
                        return true;
                    }
                    return false;
                }
                case "currency" :
                {
                    switch (prize.id)
                    {
                      
                        case "cn":
                            // The coin tally target is computed before CoinsWon adds the amount,
                            // so it equals the new total.
                            Game.UI.Title.TallyCoins(Game.Inventory.TotalCoins + prize.amount);
                            Game.Inventory.CoinsWon(prize.amount);
                            OfferManager.DoCoinPurchaseEffects("coinPurchase0");
                            Sound.Play("luckySlingWin");
                            break;
                        case "bo" :
                            Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, prize.amount);
                            break;
                        case "rv" : 
                            Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.AUTO_REVIVE, prize.amount);
                            break;
                        
                        default:
                            Debug.Log("LiveEvent AwardLiveEventPrize Unknown Currency " + prize.id);
                            return false;
                    }
                    return true;
                }
                case "acc":
                {
                    HatDefines.HatId id = (HatDefines.HatId) System.Enum.Parse(typeof(HatDefines.HatId), prize.id);

                    // check for random pool
                    CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate> ("character", Game.Instance.GetSelectedCharacter());
                    // A NONE hat id is replaced by a random hat this character hasn't unlocked
                    // yet.
                    if (id == HatDefines.HatId.NONE && template.NotNull())
                    {
                        id = Game.Inventory.GetRandomLockedHat(template);
                    }

                    if (Game.Inventory.HasCurrentCharacterGotHat(id))
                    {
                        Debug.Log("LiveEvent - Character already had the hat we're trying to unlock");
                        return false;
                    }

                    Game.Inventory.UnlockHat(Game.Inventory.LastUsedCharacter, id);
                    Game.Inventory.SetHatEquipped(Game.Inventory.LastUsedCharacter, id); 

                    Game.Player.EquipHat(id);
                    
                    return true;
            
                }
            }
			
            Debug.LogError("Unknown prize type " + prize.prizeType);
            return false;
        }
        
        /// <summary>
        /// True only while the quest is unfinished, the id is one of the quest's uniques, and that
        /// id hasn't been collected yet.
        /// </summary>
        internal bool RequiresUICollectible(string id)
        {
            if (!m_state.hasCompletedQuest)
            {
                if (m_definition.RequiresUnique(id))
                {
                    return m_state.HasUniqueCollectable(id) == false;
                }
                else 
                {
                    return false;
                }
            }
            return false;
        }
        
        /// <summary>
        /// With a player present the character transforms in place; otherwise it simply becomes the
        /// selected character.
        /// </summary>
        private void EventCharacterUnlock(string character)
        {
            if (character.NotNullOrEmpty())
            {
                Game.Inventory.UnlockCharacter(character, false, 1);
                Sound.Play("carnivalConfetti");
                Sound.Play(SoundDefines.CHALLENGE_ROLLOVER);
                
                if (Game.Player.NotNull())
                {
                    CharacterBase.PlayerSeasonalTransform(character);
                }
                else
                {
                    Game.Instance.SetSelectedCharacter(character);
                }
                
                Game.UI.Title.UpdateCharacterName();
            }
        }
        
        private void EventThemeUnlock(string id)
        {
            Game.Inventory.UnlockTheme(id);
            Game.Inventory.SetTheme(id);
        }

        /// <summary>
        /// Before the start it schedules a push for the start time. While live on a period-based
        /// end it aims six hours before the end, or one hour from now if less than six hours
        /// remain. For example, 10h left gives 4h from now. DateTime.Now is used because
        /// notifications are scheduled in device time.
        /// </summary>
        internal void SetEventNotifications()
        {
            string message = null;
            DateTime? dateTime = null;

            if (this.IsBeforeStart())
            {
                TimeSpan dt = GetTimeTillStart();
                message = String.Format(StringTable.Localise("GAME/EVENT_START_NOTIFICATION", true), GetTitleForPush());
                dateTime = DateTime.Now + dt;
                DateTime timeToSet = NativeUtils.AdjustPushToReasonableTime((DateTime) dateTime);
                
                dateTime = timeToSet;
                NativeUtils.NotificationSet(5, message, GetTitleForPush(), "notify_sling", "notify_icon", 1, (DateTime) dateTime, DateTime.Now);
            }
            else if (IsLive())
            {
                if (m_definition.periodSeconds > 0 && m_definition.fixedDurationSeconds <= 0)
                {
                    TimeSpan dt = GetTimeTillEventEnds();
                    TimeSpan desiredTimeTillPrompt = dt - TimeSpan.FromHours(6);
                    if (desiredTimeTillPrompt.TotalSeconds < 0)
                    {
                        desiredTimeTillPrompt = TimeSpan.FromHours(1);
                    }
                    
                    dateTime = DateTime.Now + desiredTimeTillPrompt;
                    DateTime timeToSet = NativeUtils.AdjustPushToReasonableTime((DateTime) dateTime);
                    
                    // Schedules only if moving the push to a reasonable hour shifts it by less
                    // than the remaining time minus two hours. For example, with 3h left the shift
                    // must be under 1h.
                    if (timeToSet - (DateTime) dateTime < dt - TimeSpan.FromHours(2))
                    {
                        message = String.Format(StringTable.Localise("GAME/EVENT_ENDING_NOTIFICATION", true), GetTitleForPush());
                        dateTime = timeToSet;
                        NativeUtils.NotificationSet(5, message, GetTitleForPush(), "notify_sling", "notify_icon", 1, (DateTime) dateTime, DateTime.Now);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the slot's character while it is still locked, otherwise a consolation prize.
        /// Returns null when the event has no override set.
        /// </summary>
        internal string GetPrizeOverride(int slot)
        {
            if (m_prizeOverrideSet.NotNull ())
            {
                CharacterTemplate charTemplate = m_prizeOverrideSet.GetCharacterTemplate (slot);
                if (charTemplate.NotNull () && Game.Inventory.IsCharacterInLockedList (charTemplate.Id))
                {
                        return charTemplate.Id;
                }
                else
                {
                    return Game.Offers.GetConsolationPrize(slot);
                }
            }
            return null;
        }

        internal bool HasPrizeOverrides()
        {
            return m_prizeOverrideSet != null && m_prizeOverrideSet.GetLockedCharactersInSet (null) > 0;
        }
    }
    
    /// <summary>
    /// Loads the saved event. A missed event is finalised to clear it, and a missed or already
    /// finalised event gives way to any queued next event.
    /// </summary>
    public void Init()
    {
        m_currentEvent = LiveEvent.LoadCurrentEvent();
        
        if (m_currentEvent.NotNull())
        {
            if (this.m_currentEvent.HasMissedEvent())
            {
                // these are just to clear the save.
                this.m_currentEvent.FinalizeEvent();
                RestoreNextEventIfExists();
            }
            else if (m_currentEvent.IsFinalised())
            {
                RestoreNextEventIfExists();
            }
        }
    }

    /// <summary>
    /// Feeds the queued JSON through ServerUpdate without next data, then clears the queue key.
    /// </summary>
    private void RestoreNextEventIfExists()
    {
        string nextEvent = Game.Save.GetStringValue(GameSave.KeyString.EVENT_NEXT);
        if (nextEvent.NotNullOrEmpty())
        {
            ServerUpdate(nextEvent, null);
            Game.Save.SetStringValue(GameSave.KeyString.EVENT_NEXT, string.Empty);
        }

    }

    /// <summary>
    /// Does nothing unless the event is live. The unlock guards inside LiveEvent stop repeat
    /// unlocks within one instance.
    /// </summary>
    public void UnlockTrialItems()
    {
        // don't want to unlock trial items after an event has completed (as they have now (hopefully) been awarded)
        if (IsEventLive())
        {
            m_currentEvent.UnlockTrialItems (false);
            m_currentEvent.UnlockOverrideItems (false);
        }
    }

    public bool IsEventLive()
    {
        return m_currentEvent.NotNull() && m_currentEvent.IsLive();
    }

    /// <summary>
    /// After a force-quit during a frenzy (started but results never seen), the frenzy ends
    /// quietly. If results were already seen, only the frenzy content is stripped again, because
    /// that change was never saved.
    /// </summary>
    public void PostInit()
    {
        if (m_currentEvent.NotNull() && m_currentEvent.IsFrenzy())
        {
            if (m_currentEvent.HasFrenzyEventStarted() && !m_currentEvent.HasSeenFrenzyResultsScreen()) // Dealing with the force-quit Frenzy case
            {
                EndFrenzyEvent(true);
            }
            else if (m_currentEvent.HasSeenFrenzyResultsScreen())
            {
                RemoveFrenzyModifiersAndCollectibles(); // want to remove modifiers now after they're seen the results screen in case where app closed and reopened after frenzy results screen shown.
            }
        }

        UpdateEvents(true); //need to make sure we call this last as the Title screen onStartUp is the call back to set things up. 
    }

    /// <summary>
    /// While a frenzy is unfinished, only the frenzy timer is checked, so the event end can't fire
    /// mid-frenzy. Otherwise an expired end ends the event, and on startup a still-running event is
    /// made live again to rebuild its assets.
    /// </summary>
    public void UpdateEvents(bool onStartup = false)
    {
        if (m_currentEvent.NotNull() && IsEventLive())
        {
            if (IsFrenzyEvent() && !IsFrenzyOver())
            {
            	// Frenzy event logic. Will keep waiting for Frenzy event end, and once ended will kick in the extended period of auto-revive. 
            	if (IsFrenzyEventStarted() && m_currentEvent.GetTimeTillFrenzyEnds() < TimeSpan.Zero)
                {
                    EndFrenzyEvent(false);
                }
            }
            else if ( m_currentEvent.GetTimeTillEventEnds() < TimeSpan.Zero )
            {
                EndCurrentEvent();
            }
            else if (onStartup )
            {
                SetCurrentEventLive(onStartup);
            }    
        }
    }

    /// <summary>
    /// Ignores a missed event. Otherwise it releases the old event's temporary items, installs the
    /// new one, notifies listeners, and stores the raw JSON so Init can reload it.
    /// </summary>
    private void SetNewEvent(LiveEvent newEvent, string newEventRawDefinition)
    {
        if (newEvent.NotNull() && !newEvent.HasMissedEvent()) // Synced Event has not started or has not finished
        {
            if (m_currentEvent != null) // override existing event. 
            {
                m_currentEvent.Clear();
                m_currentEvent = null;
            }
            m_currentEvent = newEvent;
            OnNewLiveEvent();
            Game.Save.SetStringValue(GameSave.KeyString.EVENT_CURRENT, newEventRawDefinition);
        }
    }
    
    /// <summary>
    /// Goes live first, so IsFrenzyActive sees the live state when deciding on the frenzy intro.
    /// </summary>
    public void SetCurrentEventLive(bool onStartup)
    {
        m_currentEvent.SetLive();
        
        if (this.IsFrenzyActive())      
        { 
            Game.UI.Title.DoFrenzyIntro();
        }
        
        if (m_currentEvent.HasPrizeOverrides ()) 
        { 
            Game.Offers.NotifyNewEventPrizes ();
        }
        OnLiveEventUpdated(onStartup);
    }

    public void SetFrenzyStart()
    {
        if (this.IsEventLive())
        {
            m_currentEvent.SetFrenzyStart();
        }
    }
    
    public void ResetFrenzyTimer()
    {
        if (this.IsEventLive())
        {
            m_currentEvent.ResetFrenzyEndTimer();
        }
    }

    public bool IsFrenzyEvent()
    {
        if (m_currentEvent.NotNull() && m_currentEvent.IsFrenzy())
        {
            return true;
        }
        return false;
    }

    public bool IsFrenzyEventStarted()
    {
        if (m_currentEvent.NotNull() && m_currentEvent.IsFrenzy() && m_currentEvent.HasFrenzyEventStarted())
        {
            return true;
        }
        return false;
    }

    public bool NeedsToAwardQuestPrize()
    {
        return m_currentEvent.NotNull() && m_currentEvent.NeedsToAwardQuestPrize();
    }

    /// <summary>
    /// LiveEvent.AwardQuestPrize may already finalise the event itself. The manager's finalise then
    /// adds the music, listener, upsell and next-event steps, and also runs for frenzy events.
    /// </summary>
    public void AwardQuestPrize()
    {
        if (NeedsToAwardQuestPrize())
        {
            m_currentEvent.AwardQuestPrize();

            if (m_currentEvent.EndsOnQuestComplete() || m_currentEvent.IsFrenzy())
            {
                this.FinalizeEvent();
            
                //event update
                if (Game.UI.Title.IsShowing())
                {
                    Game.UI.Title.Show();
                }
            }
        }
    }

    internal bool HasDeathSoundOverride()
    {
        return this.IsEventLive() && m_currentEvent.HasDeathSoundOverride();
    }

    internal bool HasDeathParticleEffectOverride()
    {
        return this.IsEventLive() && m_currentEvent.HasDeathParticleEffectOverride();
    }

    internal string GetDeathSoundOverride()
    {
        if (this.IsEventLive())
        {
            return m_currentEvent.GetDeathSoundOverride();
        }

        return null;
    }

    internal string GetDeathParticleEffectOverride()
    {
        if (this.IsEventLive())
        {
            return m_currentEvent.GetDeathParticleEffectOverride();
        }

        return null;
    }

    public bool HasSeenFrenzyResultsScreen()
    {
        return m_currentEvent.NotNull() && m_currentEvent.HasSeenFrenzyResultsScreen();
    }

    public void SetHasSeenFrenzyResultsScreen()
    {
        if (m_currentEvent.NotNull())
        {
            m_currentEvent.SetHasSeenFrenzyResultsScreen();
        }
    }

    public bool IsCurrentEventCompleted()
    {
        return m_currentEvent.NotNull() && m_currentEvent.IsCompleted();
    }
    
    public bool NeedToShowAnnounce()
    {
        return m_currentEvent.NotNull() && m_currentEvent.NeedsToShowAnnounce();
    }

    /// <summary>
    /// True only for a live frenzy event whose frenzy hasn't finished; a frenzy that is started but
    /// not yet timed out also counts.
    /// </summary>
    public bool IsFrenzyActive()
    {
        if (this.IsEventLive() && m_currentEvent.IsFrenzy() && !m_currentEvent.IsFrenzyCompleted())
        {
            return true;
        }
        return false;
    }

    public EventDefinition.FrenzyType GetFrenzyType()
    {
        if (m_currentEvent.NotNull() && m_currentEvent.IsFrenzy())
        {
            return m_currentEvent.GetFrenzyType();
        }
        
        return EventDefinition.FrenzyType.NONE;
    }

    /// <summary>
    /// Replaces the current event when there is none, when the incoming overrideLevel is higher, or
    /// when the id differs and the current event is finalised or the incoming one sets
    /// overrideExisting. A different id that can't replace is queued; the same id changes nothing,
    /// so progress is kept. Missed events are ignored. Always returns true.
    /// </summary>
    public bool ServerUpdate(string eventData, string eventNextData)
    {
        EventDefinition eventDefinition = null;
        
        try
        {
            eventDefinition = JsonUtility.FromJson<EventDefinition>(eventData);
        }
        catch
        {}
        
        if (eventDefinition.NotNull())
        {
            LiveEvent newEvent = new LiveEvent(eventDefinition);
            if (!newEvent.HasMissedEvent())
            {
                if (m_currentEvent.IsNull() ||  (eventDefinition.overrideLevel > m_currentEvent.GetOverrideLevel()) || (m_currentEvent.NotNull() && (m_currentEvent.Id != eventDefinition.id) && (m_currentEvent.IsFinalised() || eventDefinition.overrideExisting) ) )
                {
                    SetNewEvent(newEvent, eventData);
                }
                else if (m_currentEvent.Id != eventDefinition.id)
                {
                    SetNextEvent(eventData); //chuck it in "queue" instead. - don't really know what to expect
                    // Cleared so that the separately supplied next event can't overwrite the one
                    // just queued.
                    eventNextData = null;
                }
            }
            
            if (eventNextData.NotNullOrEmpty())
            {
                EventDefinition nextEventDefinition = null;
                try
                {
                    nextEventDefinition = JsonUtility.FromJson<EventDefinition>(eventNextData);
                }
                catch
                {}
                
                if (nextEventDefinition.NotNull())
                {
                    SetNextEvent(eventNextData);
                    
                    // A late incoming event may really be the follow-up. If the current event is
                    // finished, the queued next is applied now instead of waiting for a restart.
                    if (newEvent.HasMissedEvent()) // if this just came down with a "too late" for this event 
                    {
                        //that means that the new event may be the follow up event
                        if (this.m_currentEvent.NotNull() && this.m_currentEvent.IsFinalised()) //current one is done with, 
                        {
                            this.RestoreNextEventIfExists();
                        }
                    }
                }
            }
        }
        
        return true;
    }    
    
    private void SetNextEvent(string eventNextData)
    {
        Game.Save.SetStringValue(GameSave.KeyString.EVENT_NEXT, eventNextData);
    }

    private void ClearEventPushNotifications()
    {
        NativeUtils.NotificationClearPending();
    }

    /// <summary>
    /// Saves the state when leaving the app, which also stores flags like isOver that EndEvent set
    /// without saving.
    /// </summary>
    public void OnLeavingApp()
    {
        if (m_currentEvent.NotNull())
        {
            m_currentEvent.SaveState();
        }
    }

    public bool IsGameVersionValidForEvent()
    {
        if (m_currentEvent.NotNull() && Game.Instance.Version >= m_currentEvent.GetMinVersion())
        {
            return true;
        }
        return false;
    }
    
    public bool NeedToShowIntro()
    {
        return m_currentEvent.NotNull() && (!m_currentEvent.HasSeenIntro() && m_currentEvent.IsAfterStart()) && !m_currentEvent.IsOver();
    }
    
    /// <summary>
    /// Shows at most one dialog, in priority order: prize, update (only during the event period),
    /// announce, normal intro, outro, frenzy intro, frenzy outro, then a generic one. Returns true
    /// when a dialog was shown. allowReShowing lifts the "already seen" checks. Players with fewer
    /// than three sessions see only the offline or generic dialog, and only when allowReShowing is
    /// set.
    /// </summary>
    public bool TriggerEventPrompts(bool allowReShowing)
    {
        if (m_currentEvent.NotNull() && IsPlayerReadyForEvents() && !m_currentEvent.IsFinalised())
        {
            if(this.NeedsToAwardQuestPrize())
            {
                if (!this.IsFrenzyActive() || m_currentEvent.EndsOnQuestComplete())
                {
                    this.ShowPrizePrompt();
                    return true;
                }
            }
            
            // if the game is not up to date then only show the update prompt if it corresponds to a time that the event was actually live
            if (!this.IsGameVersionValidForEvent() && m_currentEvent.IsNowInEventPeriod())
            {
                // Repeats at most hourly unless re-showing is allowed. For example, a prompt seen
                // at 10:00 can show again after 11:00.
                if (!this.m_currentEvent.HasSeenUpdatePrompt() || allowReShowing || m_currentEvent.GetTimeLastSeenUpdatePrompt().AddHours(1.0f) < Game.Offers.GetNow())
                {
                    ShowUpdatePrompt();
                    return true;
                }
            }
            else
            {
                // if the player hasn't seen the update prompt then show the intro as they could have seen the Update, tapped on the intro link and not updated (as they're obviously stick-in-the-muds)
                // Extra flat on that they'll see the prompt once the update popup is closed. 
                if (!m_currentEvent.HasSeenAnnouncePrompt() || allowReShowing)
                {
                    if (m_currentEvent.IsBeforeStart() && m_currentEvent.IsAfterAnnounceTime())
                    {
                        ShowAnnouncePrompt();
                        return true;
                    }
                }
                
                if (!m_currentEvent.HasSeenIntro() || allowReShowing)
                {
                    if (m_currentEvent.IsAfterStart() && ! m_currentEvent.IsOver() && !m_currentEvent.IsFrenzy())
                    {       
                        // A null title skips the dialog and runs the button handler directly, so
                        // the event goes live without showing a prompt.
                        if (m_currentEvent.GetTitle(false).NotNull())
                        {
                            ShowIntroPrompt();
                            return true;
                        }
                        else
                        {
                            OnPressIntroPrompt(UIDialog.ButtonPressed.BUTTON_0);
                            return false;
                        }
                    }
                }
                
                if (m_currentEvent.NeedsOutroPrompt())
                {
                    if (m_currentEvent.GetOutroText().NotNull())
                    {
                        ShowOutroPrompt();
                        return true;
                    }
                    else
                    {
                        // With no outro text the event is finalised straight away. There is no
                        // return here, so the method falls through to return false.
                        OnPressOutroPrompt(UIDialog.ButtonPressed.BUTTON_0);
                    }
                }
                else if ( m_currentEvent.IsAfterStart()  && ! m_currentEvent.IsOver() && m_currentEvent.IsFrenzy() && !m_currentEvent.HasSeenIntro())
                {
                    if (m_currentEvent.GetTitle(false).NotNull())
                    {
                        ShowIntroPrompt();
                        return true;
                    }
                    else
                    {
                        OnPressIntroPrompt(UIDialog.ButtonPressed.BUTTON_0);
                    }
                }
                else if (m_currentEvent.IsAfterStart()  && ! m_currentEvent.IsOver() && m_currentEvent.IsFrenzy() && m_currentEvent.NeedsFrenzyOutroPrompt())
                {
                    if (m_currentEvent.GetOutroText().NotNull())
                    {
                        ShowFrenzyOutroPrompt();
                        return true;
                    }
                    else
                    {
                        OnPressFrenzyOutroPrompt(UIDialog.ButtonPressed.BUTTON_0);
                    }
                }
                else if (allowReShowing)
                {
                    // no prompt to show -  just give a generic one.
                    ShowGenericEventPrompt();
                    return true;
                }
            }
        }
        else if (allowReShowing)
        {
            if (!Game.IsOnline())
            {
                ShowOfflinePrompt();
                return true;
            }
            else
            {
                // no prompt to show -  just give a generic one.
                ShowGenericEventPrompt();
                return true;
            }
        }
        return false;
    }

    internal string GetTitle()
    {
        if (m_currentEvent.IsNull())
        {
            return String.Empty;
        }
        return m_currentEvent.GetTitle(true);
    }

    private static void ShowOfflinePrompt()
    {
        Game.UI.Dialog.ShowDialogOk("GAME/EVENT_TITLE", "GAME/EVENT_OFFLINE", null, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt), true, false); 
    }

    private void ShowOutroPrompt()
    {
        if (Game.State.DailyChallengeMode)
        {
            Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT);
        }
        else
        {
            Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT);
        }

        if (m_currentEvent.HasGotMoreInfo())
        {
            Game.UI.Dialog.ShowDialog(m_currentEvent.GetTitle(true), m_currentEvent.GetOutroText(), OnPressOutroPromptMoreInfo, "GAME/OK","GAME/MORE_INFO", null, UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyProud), null, true, false, true);
        }
        else
        {
            Game.UI.Dialog.ShowDialogOk(m_currentEvent.GetTitle(true), m_currentEvent.GetOutroText(), OnPressOutroPrompt, UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyProud), true, false);
        }
    }
    
    private void ShowFrenzyOutroPrompt()
    {
        if (Game.State.NormalMode)
        {
            Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT);
        }

        Game.UI.Dialog.ShowDialogOk(m_currentEvent.GetTitle(true), m_currentEvent.GetOutroText(), OnPressFrenzyOutroPrompt, UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyProud), true, false);
    }
    
    /// <summary>
    /// First-time confetti, sounds and trial unlocks happen as soon as the dialog appears. Going
    /// live waits for the button press in the callback.
    /// </summary>
    private void ShowIntroPrompt()
    {
        if (!m_currentEvent.HasSeenIntro())
        {
            Game.Entities.SpawnParticle (ParticleDefines.NEW_EVENT_CONFETTI, new Vector3(0, 8, 0));
            Sound.Play(SoundDefines.BASIC_CONFETTI);
            Sound.Play(SoundDefines.SEASONAL_FANFARE);
        
            m_currentEvent.UnlockTrialItems(true);
            m_currentEvent.UnlockOverrideItems(true);

            if (m_currentEvent.IsFrenzy())
            {
                Game.MusicManager.StopMusic();
            }
        }        

        StringBuilder prizesText = new StringBuilder(128);
        prizesText.Append(m_currentEvent.GetIntroText());
        
        AppendRewardsText(prizesText);
        
        if (m_currentEvent.HasGotMoreInfo())
        {
            Game.UI.Dialog.ShowDialog(m_currentEvent.GetTitle(true), prizesText.ToString(), OnPressIntroPromptMoreInfo, "GAME/OK","GAME/MORE_INFO", null, UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite(m_currentEvent.GetSticker()), null, true, false, true);
        }
        else
        {
            Game.UI.Dialog.ShowDialogOk(m_currentEvent.GetTitle(true), prizesText.ToString(), OnPressIntroPrompt, UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(m_currentEvent.GetSticker()), true, false);
        }
    }

    /// <summary>
    /// Adds a blank line, a reward header, and one line per prize. Adds nothing when GetPrizes
    /// finds nothing to list.
    /// </summary>
    private void AppendRewardsText(StringBuilder prizesText)
    {
        List <string> prizes = m_currentEvent.GetPrizes();
        if (prizes.Count > 0)
        {
            prizesText.Append(Environment.NewLine);
            prizesText.Append(Environment.NewLine);
            prizesText.Append(StringTable.Localise("GAME/EVENT_REWARD"));

            for (int i = 0; i < prizes.Count; i++)
            {
                prizesText.Append(Environment.NewLine);
                prizesText.Append(prizes[i]);
            }
        }
    }

    private void ShowAnnouncePrompt()
    {
        Game.UI.Dialog.ShowDialogOk(m_currentEvent.GetTitle(true), StringTable.Localise("GAME/EVENT_ANNOUNCE"), this.DismissAnnouncement, UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(m_currentEvent.GetSticker()), true, true);
    }

    /// <summary>
    /// Marked as seen when shown, not when dismissed, so the hourly repeat timer starts straight
    /// away.
    /// </summary>
    private void ShowUpdatePrompt()
    {
        Game.UI.Dialog.ShowDialog("GAME/EVENT_TITLE", "GAME/EVENT_UPDATE", this.OnClickedUpdate, "GAME/UPDATE","GAME/BACK", null, UIDialog.LocaliseFlags.ALL, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly), null, true, false, false);
        m_currentEvent.SetSeenUpdatePrompt();
    }

    private void ShowPrizePrompt()
    {
        StringBuilder prizeMessage = new StringBuilder(128);
        prizeMessage.Append(m_currentEvent.GetQuestWinText());
        
        AppendRewardsText(prizeMessage);
        
        // Awards the prize 0.4 seconds after the press. AwardQuestPrize rechecks
        // NeedsToAwardQuestPrize, so a second scheduled call grants nothing.
        Game.UI.Dialog.ShowDialogOk(m_currentEvent.GetTitle(true), prizeMessage.ToString(), delegate(UIDialog.ButtonPressed button) {LeanTween.delayedCall(0.4f, this.AwardQuestPrize); }, UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(m_currentEvent.GetSticker()), true, false);
        Game.MusicManager.StopMusic();
        
        Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, new Vector3(0, 8, 0));
        Sound.Play(SoundDefines.BASIC_CONFETTI);
        Sound.Play(SoundDefines.EVENT_QUEST_COMPLETE);
   }

    private void ShowGenericEventPrompt()
    {
        Game.UI.Dialog.ShowDialogOk("GAME/EVENT_TITLE", "GAME/EVENT_NONE", null, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious), true, false);
    }

    private void OnClickedUpdate(UIDialog.ButtonPressed button)
    {
        
        if (button == UIDialog.ButtonPressed.BUTTON_0)
        {
            TeltaVanAnalytics.LiveEventUpdatePromptShown(true);
            NativeUtils.LinkToStore();
        }
        else 
        {
            TeltaVanAnalytics.LiveEventUpdatePromptShown(false);
        }
    }
    
    private void OnClickedSetNotification(UIDialog.ButtonPressed button)
    {          
        this.DismissAnnouncement(UIDialog.ButtonPressed.BUTTON_0);
    }
    
    private void DismissAnnouncement(UIDialog.ButtonPressed button)
    {
        m_currentEvent.SetSeenAnnounce();
        Game.UI.Title.UpdateEventNotification();
    }
    
    /// <summary>
    /// The check stops a re-shown intro from running SetLive again on an event that is already
    /// live.
    /// </summary>
    private void OnPressIntroPrompt(UIDialog.ButtonPressed obj)
    {
        if (!m_currentEvent.IsLive())
        {
            SetCurrentEventLive(false);
        }
    }
    
    /// <summary>
    /// Goes live on either button; only BUTTON_1 also opens the more-info link.
    /// </summary>
    private void OnPressIntroPromptMoreInfo(UIDialog.ButtonPressed button)
    {
        if (!m_currentEvent.IsLive())
        {
            SetCurrentEventLive(false);
        }
        
        if (button == UIDialog.ButtonPressed.BUTTON_1)
        {
            NativeUtils.OpenUrl(m_currentEvent.GetMoreInfoURL(), m_currentEvent.GetMoreInfoURL());
        }
    }
    
    /// <summary>
    /// Reports the outro, together with whether the prize was taken, before finalising.
    /// </summary>
    private void OnPressOutroPrompt(UIDialog.ButtonPressed obj)
    {
        TeltaVanAnalytics.LiveEventOutro(m_currentEvent.Id, m_currentEvent.HasGotPrize());
        FinalizeEvent();
    }
    
    private void OnPressOutroPromptMoreInfo(UIDialog.ButtonPressed button)
    {
        TeltaVanAnalytics.LiveEventOutro(m_currentEvent.Id, m_currentEvent.HasGotPrize());
        FinalizeEvent();
        
        if (button == UIDialog.ButtonPressed.BUTTON_1)
        {
            NativeUtils.OpenUrl(m_currentEvent.GetMoreInfoURL(), m_currentEvent.GetMoreInfoURL());
        }
    }

    private void OnPressFrenzyOutroPrompt(UIDialog.ButtonPressed obj)
    {
        m_currentEvent.SetHasSeenFrenzyOutro();
    }

    /// <summary>
    /// Marks the event over without saving. Prompts only when not playing and the player is on the
    /// start node. Then clears both spawners, restores the original pachinko rare prize, and
    /// notifies listeners.
    /// </summary>
    private void EndCurrentEvent()
    {
        m_currentEvent.EndEvent();
        
        if (!Game.State.IsPlaying)
        {
            if (Game.Player != null && Game.Player.IsOnStartNode())
            {
                this.TriggerEventPrompts(false);
            }
        }
        
        Game.Level.GetSpawnerNormal().ClearEventCollectibles();
        Game.Level.GetSpawnerChallenge().ClearEventCollectibles();

        if(m_currentEvent.HasPachinkoRareOverride())
        {
            Game.Inventory.RestoreOrigPachinkoRareAfterEventEnd();
        }

        OnEventOver();

        if (m_currentEvent.HasPrizeOverrides ()) 
        { 
            Game.Offers.NotifyNewEventPrizes ();
        }
    }

    /// <summary>
    /// The quiet path (used after a force-quit) marks the results screen as seen instead of killing
    /// the player. Both paths strip frenzy content and may end the whole event.
    /// </summary>
    private void EndFrenzyEvent(bool quitely=false)
    {
        m_currentEvent.EndFrenzyEvent();
        Game.UI.Title.ShowFrenzy(false);

        if (!quitely)
        {
            Sound.Play("whistle");
            Game.MusicManager.PlayMusic("songAmbient");
            // The whistle and music play first; the player dies 0.6 seconds later.
            LeanTween.delayedCall(0.6f, this.KillPlayer);
        }
        else
        {
            m_currentEvent.SetHasSeenFrenzyResultsScreen();
        }

        this.RemoveFrenzyModifiersAndCollectibles();

        if (EndsOnFrenzyComplete())
        {
            EndCurrentEvent();
        }
    }

    public void RemoveFrenzyModifiersAndCollectibles()
    {
        if (m_currentEvent.NotNull())
        {
            m_currentEvent.RemoveFrenzyModifiersAndCollectibles();
        }
    }

    public bool IsFrenzyOver()
    {
        return (m_currentEvent != null && m_currentEvent.IsFrenzy() && m_currentEvent.IsFrenzyCompleted());
    }

    /// <summary>
    /// Temporary characters are cleared first. A living player is killed for the frenzy end;
    /// otherwise the results screen shows.
    /// </summary>
    private void KillPlayer()
    {
        bool hasClearedCharacters = Game.Inventory.ClearTemporaryCharacters(); // don't ever use the nonEventCharacter if anywhere has been cleared.
        
        if (Game.Player != null && ! Game.Player.IsDead)
        {
            Game.Player.KillForFrenzy();
            
            if (!hasClearedCharacters)
            {
                Game.Inventory.DoCharacterFinishFrenzyEffect();// give the non-event character a brief spin to make it look like the character has transformed back (only if it wan't already changed (and would require the Dr.Who effect to set up again))
            }
        }
        else  // After frenzy finished, don't want players waiting at potential end state screen to be booted to character select: SUPPORT-548
        {
            Game.UI.ShowResults();
        }
    }
    
    /// <summary>
    /// The upsell runs 0.5 seconds after finalising and the queued next event is restored at 1.0
    /// seconds, so the upsell still reads the finished event before a new one can replace it.
    /// </summary>
    private void FinalizeEvent()
    {
        Game.MusicManager.PlayMusic("songAmbient");
        
        //do finalising stuff here
        m_currentEvent.FinalizeEvent();
        
        OnLiveEventUpdated(false);
        LeanTween.delayedCall(0.5f, this.HandleUpsellTrialItems);
        LeanTween.delayedCall(1.0f, this.RestoreNextEventIfExists);
    }

    private void HandleUpsellTrialItems()
    {
        if (m_currentEvent.NotNull() && Game.State.NormalMode)
        {
            m_currentEvent.HandleUpsellTrialItems();
        }        
    }

    /// <summary>
    /// Events need at least three persistent sessions.
    /// </summary>
    public bool IsPlayerReadyForEvents()
    {
        return Game.Stats.GetStatPersistent ("sessions") >= 3f;
    }

    internal bool ShouldShowCollectibleCount()
    {
        if (IsEventLive())
        {
            return m_currentEvent.ShouldShowCollectibleCount();
        }
        return false;
    }
    


    internal bool ShouldShowDistanceCount()
    {
        if (IsEventLive())
        {
            return m_currentEvent.ShouldShowDistanceCount();
        }
        return false;
    }


    internal EventDefinition.QuestType GetCurrentEventQuestType()
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetCurrentQuestType();
        }
        return EventDefinition.QuestType.NONE;
    }

    internal bool IsModifierActive(EventDefinition.EventModifierType eventType)
    {
        if (IsEventLive())
        {
            float param = 0.0f;
            return m_currentEvent.IsModifierActive(eventType, out param);
        }
        
        return false; //can't be active if there's no event running
    }

    /// <summary>
    /// param is 1 when no event is live. A live event resets it to 0 before searching, then sets it
    /// from the last matching modifier.
    /// </summary>
    internal bool IsModifierActive(LiveEventManager.EventDefinition.EventModifierType modType, out float param)
    {
        param = 1;
        return IsEventLive() && m_currentEvent.IsModifierActive(modType, out param);
    }
    
    internal bool IsThemeOverridden(string originalItemName)
    {
        string overriddenThemeName;
        return this.IsEventLive() && m_currentEvent.IsThemeOverridden(originalItemName, out overriddenThemeName);
    }

    internal bool IsThemeOverridden(string originalThemeName, out string overriddenThemeName)
    {
        overriddenThemeName = string.Empty;
        return this.IsEventLive() && m_currentEvent.IsThemeOverridden(originalThemeName, out overriddenThemeName);
    }

    internal bool IsThemeAnOverride(string overrideThemeName)
    {
        return this.IsEventLive() && m_currentEvent.IsThemeAnOverride(overrideThemeName);
    }

    /// <summary>
    /// False only while a live event has an active DISABLE_NORMAL_COLLECTIBLES modifier.
    /// </summary>
    internal bool AllowNormalCollectibles()
    {
        float param;
        if (IsEventLive() && IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.DISABLE_NORMAL_COLLECTIBLES, out param))
        {
            return false;
        }
        return true;
    }

    internal bool IsTrialItem(string id)
    {
        return IsEventLive() && m_currentEvent.IsTrialItem(id);
    }
    
    internal int GetTrialItemBonusCoins(string id)
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetTrialItemBonusCoins(id);
        }
        return 0;
    }

    internal float GetModifierParam(LiveEventManager.EventDefinition.EventModifierType eventType)
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetModifierParam(eventType);
        }
        return 1f;
    }

    internal string GetCollectibleCounterText()
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetCollectibleCounterText();
        }
        return null;
    }
    
    internal Sprite GetCollectibleLogo()
    {
        if (m_currentEvent.NotNull())
        {
            return m_currentEvent.GetCollectibleLogo();
        }
        return null;
    }    
    
    /// <summary>
    /// Falls back to the default UI icon when there is no event or the sticker name has no sprite.
    /// </summary>
    internal Sprite GetEventIcon()
    {
        if (m_currentEvent.NotNull())
        {
            Sprite sprite = UIResourceTextures.GetEventSprite(m_currentEvent.GetIcon());
            if (sprite != null)
            {
                return sprite;
            }
        }
        return Game.UI.DefaultEventIcon;
    }   
    
    internal Color GetEventColor()
    {
        if (m_currentEvent.NotNull())
        {
            return ExtensionsColor.HexToColor(m_currentEvent.GetEventColour());
        }
        return Color.grey;
    } 
    
    /// <summary>
    /// Returns 99 days when there is no event to wait for.
    /// </summary>
    public TimeSpan GetTimeTillNextEvent()
    {
        if (m_currentEvent.NotNull())
        {
            return m_currentEvent.GetTimeTillStart();
        }
        
        return TimeSpan.FromDays(99);
    }
    
    internal void AddFrenzyCollectible(int amount)
    {
        if (IsEventLive())
        {
            m_currentEvent.AddFrenzyCollectible(amount);
        }
    }

    internal int GetNumFrenzyCollectible()
    {
        if (m_currentEvent.NotNull())
        {
            return m_currentEvent.GetNumFrenzyCollectables ();
        }
        return 0;
    }

    internal void AddSeasonalCollectible(string collectibleTemplate, int amount)
    {
        if (IsEventLive())
        {
            m_currentEvent.AddCollectible(collectibleTemplate, amount);
        }
    }

    internal void CalculateDistanceRemaining(int amountTravelled)
    {
        if (IsEventLive() && m_currentEvent.NotNull())
        {
            if (m_currentEvent.ShouldShowDistanceCount())
            {
                m_currentEvent.CalculateDistanceRemaining(amountTravelled);
            }
        }
    }

    internal int GetNumDistanceRemaining()
    {
        if (IsEventLive() && m_currentEvent.NotNull())
        {
            if (m_currentEvent.ShouldShowDistanceCount())
            {
                return m_currentEvent.GetDistanceRemaining();
            } 
        }
        return 0;
    }

    internal int GetTotalDistanceTarget()
    {
        if (IsEventLive() && m_currentEvent.NotNull())
        {
            if (m_currentEvent.ShouldShowDistanceCount())
            {
                return m_currentEvent.GetDistanceTarget();
            }
        }
        return 0;
    }

    internal bool HasPrizeOverrides()
    {
        if (this.IsEventLive() && m_currentEvent.HasPrizeOverrides())
        {
            return true;
        }

        return false;
    }

    internal bool HasPachinkoRareOverride()
    {
        if (this.IsEventLive() && m_currentEvent.HasPachinkoRareOverride())
        {
            return true;
        }
        
        return false;
    }

    internal bool HasPachinkoRareOverrideNotUnlocked()
    {
        if (this.IsEventLive() && 
            m_currentEvent.HasPachinkoRareOverride() &&
            !Game.Inventory.IsCharacterUnlocked(m_currentEvent.GetPachinkoRareOverride()))
        {
            return true;
        }
        
        return false;
    }

    internal string GetPachinkoRareOverride()
    {
        if (this.IsEventLive() && m_currentEvent.GetPachinkoRareOverride().NotNullOrEmpty())
        {
            return m_currentEvent.GetPachinkoRareOverride();
        }
        return null;
    }
    
    /// <summary>
    /// Null when not live. An empty saved layout gives a new empty object; otherwise the saved text
    /// is parsed.
    /// </summary>
    internal JSONObjectProtostar GetPachinkoRareOverrideBumperState()
    {
        if(this.IsEventLive())
        {
            JSONObjectProtostar returnBumperState;
            if(string.IsNullOrEmpty(m_currentEvent.GetPachinkoRareOverrideBumperState()))
            {
                returnBumperState = new JSONObjectProtostar();
            } 
            else
            {
                returnBumperState = JSONObjectProtostar.Create(m_currentEvent.GetPachinkoRareOverrideBumperState(), -2);
            }
            return returnBumperState;
        }
        return null;
    }
    
    internal void SavePachinkoRareOverrideBumperState(JSONObjectProtostar bumperState)
    {
        if(this.IsEventLive())
        {
            m_currentEvent.SavePachinkoRareOverrideBumperState(bumperState.ToString());
        }
    }

    internal string GetPrizeOverride(int slot)
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetPrizeOverride(slot);
        }
        
        return null;
    }
    
    internal int GetNumCollectiblesGot()
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetCollectiblesGot();
        }
        return 0;
    }
    
    /// <summary>
    /// Dereferences m_currentEvent without a check. SetLocalNotifications only calls it after
    /// confirming an event exists.
    /// </summary>
    internal EventDefinition.LocalPushMessages.Message[] GetLocalPushMessages()
    {
        if (m_currentEvent.GetEventPushMessages().NotNullOrEmpty())
        {
            return m_currentEvent.GetEventPushMessages();
        }
        return null;
    }

    internal bool IsCurrentQuestDistanceBased()
    {
        if (IsEventLive() && m_currentEvent.NotNull())
        {
            if (m_currentEvent.ShouldShowDistanceCount())
            {
                return true;
            }
        }
        return false;
    }

    internal void AddSeasonalCollectibleUnique(string id, CollectibleTemplate template)
    {
       if (IsEventLive())
       {
           m_currentEvent.AddUniqueCollectible(id, template);
       }
    }
    
    /// <summary>
    /// True whenever no event is live. Otherwise LiveEvent decides from the quest's
    /// unique-collectible rules.
    /// </summary>
    public bool RequiresUICollectible(string id)
    {
        return !IsEventLive() || m_currentEvent.RequiresUICollectible(id);
    }

    /// <summary>
    /// Null until SetLive has run InitAssets for the current event.
    /// </summary>
    internal CollectibleTemplate GetQuestCollectibleTemplate()
    {
        return m_currentEvent.GetQuestCollectibleTemplate();
    }

    internal bool IsPrize(string itemId)
    {
        return this.m_currentEvent.NotNull() && m_currentEvent.IsLive() && m_currentEvent.IsPrize(itemId);
    }

    internal TimeSpan GetTimeTillEventEnds()
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetTimeTillEventEnds();
        }
        
        return TimeSpan.Zero;
    }

    internal TimeSpan GetTimeTillFrenzyEnds()
    {
        if (IsEventLive())
        {
            return m_currentEvent.GetTimeTillFrenzyEnds();
        }
        
        return TimeSpan.Zero;
    }
    
    /// <summary>
    /// Schedules the event's start or ending push, then one push per configured message.
    /// </summary>
    internal void SetLocalNotifications()
    {
        if (m_currentEvent.NotNull())
        {
            m_currentEvent.SetEventNotifications();
            
            if (GetLocalPushMessages().NotNullOrEmpty())
            {
                foreach (LiveEventManager.EventDefinition.LocalPushMessages.Message m in GetLocalPushMessages())
                {
                    // Reads the message start as milliseconds since 1970 UTC, then converts it to
                    // device time by adding its distance from the game clock's now to
                    // DateTime.Now. For example, a start two hours after the game clock's now is
                    // scheduled two hours from device now.
                    DateTime time = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    DateTime changed = time.AddMilliseconds((double) m.dateStart);
                    
                    changed = DateTime.Now  + (changed -  Game.Offers.GetNow());
                    changed = NativeUtils.AdjustPushToReasonableTime(changed);
                    
                    string pushTitle = m.GetTitleFromArray();
                    string pushBody = m.GetBodyFromArray();
                    // Title and body are passed through Fa.faConvert when the current language
                    // code or name matches these values.
                    if(LocalizationManager.CurrentLanguageCode == "fa" ||
                       LocalizationManager.CurrentLanguage == "Persian")
                    {
                        pushTitle = Fa.faConvert(pushTitle); 
                        pushBody = Fa.faConvert(pushBody);
                    }
                    
                    NativeUtils.NotificationSet(5, pushBody, pushTitle, 
                                                "notify_prizes", "notify_icon", 
                                                1, (DateTime) changed, DateTime.Now);
                }
            } 
        }
    }
}
