/// <summary>
/// Provides all the constants to avoid having magic strings.
/// </summary>
public class ShaderDefines
{
	/// <summary>
	/// Unity's conventional name for a shader's main texture property.
	/// </summary>
	public const string MAIN_TEX = "_MainTex";
}
