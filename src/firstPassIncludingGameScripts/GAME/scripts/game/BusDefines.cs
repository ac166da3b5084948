using UnityEngine;

/// <summary>
/// Bus name defines.
/// </summary>
public class BusDefines
{
	/// <summary>The bus name associated with the level.</summary>
	public const string LEVEL = "Level";
}
