/*
 * Holds inspector-set debug switches and overrides as public fields on a MonoBehaviour. They cover
 * character unlocks, level generation, daily challenge values, ads, store, analytics, cloud save
 * and game speed. It has no logic of its own, so each field matters only where other code reads
 * it.
 */
using UnityEngine;

using HeavyDutyInspector;

using Prime31;

public class DebugOptions : MonoBehaviour
{
    #region Fields

    [Comment("Copy debug_default to debug_local for your very own version.")]
    public DebugOptions.CharacterUnlockOverride m_charUnlockOverride;
    public string m_overrideCharacter = string.Empty;
	
	public bool m_disableSmartChunkSelection;
    public bool m_outputSpawnInfo;
	
    public int m_mirroringOverride;

    /// <summary>
    /// Unlike the other int overrides, this one and m_overrideLevelProgress start at -1 instead of
    /// 0.
    /// </summary>
    public int m_forceOfferChoice = -1;
    public bool m_debugTestDailyRollover;
    public bool m_debugPrizeQuickWin;
    public bool m_fly;
    public int m_overrideLevelProgress = -1;

    public bool m_disablePlayfabCloudRestore;
    public bool m_disableLiveEventUpdate;

    public bool m_forceShortLevels;
    public bool m_freeStuff;
    public bool m_disableAnalytics;
    public bool m_disableCloudLoad;
    public bool m_forceDebugStore;
    public bool m_forceProtoNet;
    public bool m_forceDebugAds;
    public bool m_staticInterstitialIsShortTimer;
    public bool m_earthKongShowDialogue;
    public bool m_earthKongShowThankYouDialogue;
    public bool m_reduceAdInterval;
    public float m_gameSpeedOverride;

    public int m_dailyChallengeSeedOverride;
    public int m_dailyChallengeDistanceOverride;
    public int m_dailyChallengeStartPointsOverride;
    public int m_dailyChallengeChunkPointsOverride;
    public int m_dailyChallengeGenerateInterval;
    public string[] m_dailyChallengeCategoryOverride;
    public bool m_dailyChallengeShortCycle;

    public bool m_enableAdvertTestSuite;

    public bool m_rareNextPrizeMachine = false;

    public float zoomOverride;

    #endregion

    #region Nested Types

    /// <summary>
    /// NONE is the first member, so it is the value m_charUnlockOverride holds when nothing is set.
    /// </summary>
    public enum CharacterUnlockOverride
    {
        NONE,
        LOCK,
        UNLOCK
    }

    #endregion
}
