/// <summary>
/// Daily challenge mode needs five unlocked non-premium characters; also its theme key.
/// </summary>
public class DailyChallengeDefines
{
    public const int MIN_CHARACTERS_TO_UNLOCK = 5;
	public const string CHALLENGE_THEME = "themeChallenge";
}
