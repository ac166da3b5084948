using UnityEngine;

/// <summary>
/// Character placement values and the packing of a daily challenge score.
/// A packed score holds the time in milliseconds above the character index and the hat, so packed scores
/// order by time (less is better) and still fit the 32 bit statistics the leaderboards keep.
/// </summary>
public class CharacterDefines
{
	/// <summary>Where a character appears relative to the node it is put on.</summary>
	public enum SpawnLocations
	{
		NODE,
		BELOW,
		LEFT,
		RIGHT
	}

	/// <summary>Offsets from the node for each of the spawn locations.</summary>
	public static Vector2 NODE = Vector2.zero;
	public static Vector2 BELOW = new Vector2(0f, -4f);
	public static Vector2 LEFT = new Vector2(-LevelDefines.LEVEL_WIDTH - 1f, 0f);
	public static Vector2 RIGHT = new Vector2(LevelDefines.LEVEL_WIDTH + 1f, 0f);

	private const int HAT_SLOTS = (int)HatDefines.HatId.TOTAL;
	private const int CHARACTER_SLOTS = 256;
	private const long TIME_UNIT = HAT_SLOTS * CHARACTER_SLOTS;
	/// <summary>The longest time (ms) a packed score can hold.</summary>
	public const int MAX_SCORE_TIME = (int)(int.MaxValue / TIME_UNIT);

	/// <summary>Packs a time alone, below every score of that time (the world score).</summary>
	public static long EncodeScore(int time)
	{
		return EncodeScore(time, -1, HatDefines.HatId.NONE);
	}

	/// <summary>Packs a time with the character index (-1 for none) and the hat worn.</summary>
	public static long EncodeScore(int time, int characterIndex, HatDefines.HatId hat)
	{
		int character = System.Math.Clamp(characterIndex + 1, 0, CHARACTER_SLOTS - 1);
		return System.Math.Clamp(time, 0, MAX_SCORE_TIME) * TIME_UNIT + character * HAT_SLOTS + System.Math.Clamp((int)hat, 0, HAT_SLOTS - 1);
	}

	/// <summary>The time of a packed score.</summary>
	public static int DecodeScore(long score)
	{
		return (int)(score / TIME_UNIT);
	}

	public static void DecodeScore(long score, out int time, out int characterIndex, out HatDefines.HatId hat)
	{
		time = DecodeScore(score);
		characterIndex = (int)(score % TIME_UNIT / HAT_SLOTS) - 1;
		hat = (HatDefines.HatId)(score % HAT_SLOTS);
	}
}
