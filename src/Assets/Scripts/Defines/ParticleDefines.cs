/// <summary>
/// Particle entity ids, as spawned with EntityManager.SpawnParticle.
/// </summary>
public class ParticleDefines
{
	/// <summary>
	/// Each id is matched by its string value, so a constant can be renamed freely but its value
	/// must stay equal to the particle entity's id; being const, the value is copied into the code
	/// that uses it when that code is compiled.
	/// </summary>
	public const string ACCESSORY_EXPLODE = "accessoryExplode";
	public const string BOOSTER_FLAME = "boosterFlame";
	/// <summary>
	/// SoundDefines has a constant with this same string for a sound group; the two are separate,
	/// so changing one leaves the other as it is.
	/// </summary>
	public const string CHALLENGE_LIFE_POP = "challengeLifePop";
	public const string COIN_MULTIPLIER_BURST = "coinMultiplierBurst";
	public const string CUSTOM_BUNDLE_UNLOCK = "customBundleUnlock";
	public const string DAILY_NEW_BEST = "dailyNewBest";
	public const string DAILY_STAR_BUILDUP = "dailyStarBuildup";
	public const string DAILY_STAR_GET = "dailyStarGet";
	public const string DAILY_STAR_SMALL = "dailyStarSmall";
	public const string HEAD_START_BONUS_FLAME = "headStartBonusFlame";
	public const string HEAD_START_FLAME = "headStartFlame";
	public const string LOCK_BUILDUP = "lockBuildup";
	public const string MAGIC_ORB_TRAIL = "magicOrbTrail";
	public const string NEW_EVENT_CONFETTI = "newEventConfetti";
	public const string NEW_PRIZE_EFFECT = "newPrizeEffect";
	public const string ROLLOVER_FLASH = "rolloverFlash";
	public const string STAR_TALLY = "starTally";
}
