/// <summary>
/// First time event names of the hints and tutorials (GameSave.FirstTimeEvents) and when hints appear.
/// </summary>
public class HintDefines
{
	public const string CUSTOMIZE_GENERAL_TUTORIAL = "customizeGeneralTutorial";
	public const string CUSTOMIZE_NAME_TUTORIAL = "customizeNameTutorial";
	public const string CUSTOMIZE_FACE_TUTORIAL = "customizeFaceTutorial";
	public const string CUSTOMIZE_PHOTO_TUTORIAL = "customizePhotoTutorial";
	public const string CUSTOMIZE_SOUND_TUTORIAL = "customizeSoundTutorial";
	public const string CUSTOMIZE_FINAL_TUTORIAL = "customizeFinalTutorial";
	public const string DONE_CUSTOMIZE = "doneCustomize";
	public const string DONE_CUSTOMIZE_UNLOCK = "doneCustomizeUnlock";
	public const string FACEBOOK_INCENTIVE = "facebookIncentive";
	public const string SEEN_DAILY_TUTORIAL = "seenDailyTutorial";

	/// <summary>The theme hint shows once more characters than this are unlocked.</summary>
	public const int NUM_UNLOCKS_FOR_THEME_HINT = 3;
}
