/// <summary>
/// String names for sorting layers, from Background through several player layers, including
/// separate even and odd ones, to Default.
/// </summary>
public class SortingDefines
{
    public const string BACKGROUND = "Background";
    public const string PLAYER_BACK = "PlayerBack";
    public const string PLAYER_SHADOW = "PlayerShadow";
    public const string PLAYER_EVEN = "Player";
    public const string PLAYER_ODD = "PlayerOdd";
    public const string PLAYER_PRIMARY = "PlayerPrimary";
    public const string PLAYER_FRONT = "PlayerFront";
	public const string DEFAULT = "Default";
}
