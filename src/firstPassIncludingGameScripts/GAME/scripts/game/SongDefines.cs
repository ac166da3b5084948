using UnityEngine;

/// <summary>
/// App defined song name values.
/// These are data fed into the FMOD callbacks to et a sound event instance out of an FMOD project they pull in.
/// </summary>
public class SongDefines
{
	/// <summary>The main plaing song name.</summary>
	public const string MAIN = "songMain";
	/// <summary>The background, ambient song name used in the world map.</summary>
	public const string AMBIENT = "songAmbient";
	/// <summary>The special song name used in pachinko.</summary>
	public const string PACHINKO = "songPachinko";
	/// <summary>A song name used in the daily challenge.  Currently the same as the regular game music, though.</summary>
	public const string DAILY_CHALLENGE = "songMain";
}
