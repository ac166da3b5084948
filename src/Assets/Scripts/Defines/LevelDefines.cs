using UnityEngine;

/// <summary>
/// Provides all the constants to avoid having magic strings.
/// </summary>
public class LevelDefines
{
	/// <summary>
	/// Vector3 cannot be const. This is a writable static field, so any assignment changes it for
	/// every later reader.
	/// </summary>
	public static Vector3 CHALLENGE_START_POS = new Vector3(0, 0.92f, 0);

	public const float LEVEL_WIDTH = 4.425f;
	public const float UNSPAWN_THRESHOLD = 10;
    public const int NUM_PRIZE_SLOTS = 5;
}
