/// <summary>
/// Tags by name: ETag.X.ToString() is the tag (as in TagDefines).
/// </summary>
public class LayerMasks
{
	public enum ETag
	{
		Untagged,
		Player,
		Death
	}
}
