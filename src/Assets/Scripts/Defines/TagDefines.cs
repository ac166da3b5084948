/// <summary>
/// Provides all the constants to avoid having magic strings.
/// </summary>
public class TagDefines
{

	/// <summary>
	/// These two are static, not const, so they can be reassigned at run time, unlike the tags
	/// below.
	/// </summary>
	public static string TRANSITION_TO_CHALLENGE = "TransitionToChallenge";
	public static string TRANSITION_TO_MAIN = "TransitionToMain";

    public const string UNTAGGED = "Untagged";

    public const string DEATH = "Death";
    public const string DEATH_SQUASH = "DeathSquash";
    public const string CULL = "Cull";

    public const string GRAB = "Grab";
    public const string PLAYER = "Player";
    public const string TURN_TABLE = "TurnTable";
}
