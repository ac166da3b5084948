/// <summary>
/// Provides all the constants to avoid having magic strings.
/// </summary>
public class LayerDefines
{
    /// <summary>
    /// Layer names are matched as case-sensitive strings. A mismatch is not caught at compile time.
    /// </summary>
    public const string PLAYER = "Player";
    public const string LEVEL = "Level";
    public const string DEATH = "Death";
    public const string NODE = "GrabNode";
    public const string COLLECTIBLE = "Collectible";
	public const string PRIZE_RENDER = "PrizeRender";
	public const string GRAB_HANDLE = "GrabHandle";
    public const string BOUNDS = "Bounds";
    public const string COIN_CHUNK = "CoinChunk";
}
