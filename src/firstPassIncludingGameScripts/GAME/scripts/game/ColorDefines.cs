using UnityEngine;

/// <summary>
/// Centralized specification of useful color values for things like fonts and other
/// pieces of the UI where we cannot store those colors along with the sprites.
/// </summary>
public class ColorDefines
{
	/// <summary>Used to call things like attention to itself, often on backings and such.</summary>
	public static Color STRIKING = new Color(0f, 0.59f, 0.94f);
	/// <summary>for the ONE kong that did not unlock</summary>
	public static Color NEGATIVE = new Color(0.9f,0.18f,0.18f);
	/// <summary>for when you tap on kongme on results</summary>
	public static Color KONG_ME_BACKING = new Color(0.09f,0.44f,0.34f);

    /// <summary>
    /// White at 15% alpha. These fields are static but not readonly, so assigning one changes the
    /// color for every reader.
    /// </summary>
    public static Color SOCIAL_FADED = new Color(1f, 1f, 1f, 0.15f);
}
