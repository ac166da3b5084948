/// <summary>
/// Sound group names played through Sound.Play and MasterAudio.
/// </summary>
public class SoundDefines
{
	/// <summary>
	/// Each value must equal a sound group's name as MasterAudio knows it, since the group is found
	/// by this string; the constant names can change without effect.
	/// </summary>
	public const string BASIC_CONFETTI = "basicConfetti";
	public const string CAMERA_FLASH = "cameraFlash";
	public const string CHALLENGE_LIFE_INFLATE = "challengeLifeInflate";
	/// <summary>
	/// This is the same text as ParticleDefines.CHALLENGE_LIFE_POP but a separate constant, so the
	/// sound and the particle can be renamed apart.
	/// </summary>
	public const string CHALLENGE_LIFE_POP = "challengeLifePop";
	public const string CHALLENGE_ROLLOVER = "challengeRollover";
	public const string CHALLENGE_ROLLOVER_TITLE = "challengeRolloverTitle";
	public const string CHARACTER_ROLLOVER = "characterRollover";
	public const string COIN_TALLY = "coinTally";
	public const string DAILY_STAR_FINISH = "dailyStarFinish";
	public const string DAILY_STAR_OFF = "dailyStarOff";
	public const string DAILY_STAR_ON = "dailyStarOn";
	/// <summary>
	/// The trailing 0 is part of the stored name, so this constant reaches only the group named
	/// with it.
	/// </summary>
	public const string DAILY_STAR_STING_0 = "dailyStarSting0";
	public const string EVENT_QUEST_COMPLETE = "eventQuestComplete";
	public const string HEAD_START_BURN = "headStartBurn";
	public const string PACHINKO_PRIZE = "pachinkoPrize";
	public const string RETURN_TO_BASE_WHOOSH = "returnToBaseWhoosh";
	public const string SEASONAL_FANFARE = "seasonalFanfare";
	public const string STAR_COLLECT_BOTTOM = "starCollectBottom";
	public const string STAR_COLLECT_TOP = "starCollectTop";
	/// <summary>
	/// As with ParticleDefines.STAR_TALLY, the same text serves as a sound group name here and as a
	/// particle id there, each held on its own.
	/// </summary>
	public const string STAR_TALLY = "starTally";
	public const string STAR_TRAVEL = "starTravel";
	public const string THEME_TRANSFORM = "themeTransform";
	public const string TWINKLE_BUILDUP = "twinkleBuildup";
	public const string UI_PANEL_IN = "uiPanelIn";
	public const string UI_PANEL_OUT = "uiPanelOut";
	public const string UNLOCK_DAILY_STAR = "unlockDailyStar";
}
