using UnityEngine;

/// <summary>
/// Colors and sizes of UI pieces that are not stored with their sprites.
/// </summary>
public class UIDefines
{
	/// <summary>Multiplied into a button's sticker color while it is pressed.</summary>
	public static Color DARKENED = new Color(0.7f, 0.7f, 0.7f, 1f);
	/// <summary>Text color of the challenge button while the challenge is not available.</summary>
	public static Color CHALLENGE_DISABLED = new Color(1f, 1f, 1f, 0.4f);
	public static Color FACEBOOK_COLOR = new Color(0.23f, 0.35f, 0.6f);

	/// <summary>Size of the character detail image on the select backing.</summary>
	public static Vector2 m_detailSizeRegular = new Vector2(256f, 256f);
	public static Vector2 m_detailSizeRare = new Vector2(320f, 320f);
	/// <summary>Size of the detail image when it shows a photo of a custom character.</summary>
	public static Vector2 m_detailSizeRegularPhoto = new Vector2(256f, 192f);
	public static Vector2 m_detailSizeRarePhoto = new Vector2(320f, 240f);
}
