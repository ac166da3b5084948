using UnityEngine;

/// <summary>
/// SKU defines.
/// Helper class for all the platform store SKUS we support.
/// </summary>
public class SKUDefines
{
	/// <summary>SKU -> iOS</summary>
	public const string IOS = "ios";
	/// <summary>SKU -> Google</summary>
	public const string ANDROID_GOOGLE = "google";
	/// <summary>SKU -> Underground</summary>
	public const string ANDROID_UNDERGROUND = "underground";
	/// <summary>SKU -> Appsclub</summary>
	public const string ANDROID_APPSCLUB = "appsclub";
	/// <summary>SKU -> Amazon</summary>
	public const string ANDROID_AMAZON = "amazon";
	/// <summary>SKU -> Caf√© Bazaar</summary>
	public const string ANDROID_CAFEBAZAAR = "cafebazaar";
	/// <summary>SKU -> Bemobi</summary>
	public const string ANDROID_BEMOBI = "bemobi";
	/// <summary>SKU -> PC</summary>
	public const string PC = "pc";
	/// <summary>SKU -> WIN 8</summary>
	public const string WIN8 = "win8";
}    
