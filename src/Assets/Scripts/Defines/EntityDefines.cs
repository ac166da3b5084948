/// <summary>
/// Provides all the constants to avoid having magic strings.
/// </summary>
public class EntityDefines
{
    /// <summary>
    /// Each value here is a const string, so C# copies it into every use at compile time. A changed
    /// value only reaches code that is rebuilt.
    /// </summary>
    public const string GRAB_NODE = "grabNode";
    public const string COLLECTIBLE = "collectible";
    public const string OBSTACLE = "obstacle";
	public const string BIG_BUMPER = "bumperBigPachinko";
    public const string CHARACTER = "character";
    public const string CHARACTER_CUSTOM = "characterCustom";
    public const string TRACK_LINEAR = "trackLinear";
    public const string TRACK_CIRCULAR = "trackCircular";
    public const string PROJECTILE = "projectile";
    public const string GIB = "gib";
}
