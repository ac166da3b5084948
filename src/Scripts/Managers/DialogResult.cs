/// <summary>
/// The answer a native alert or the rate-us dialog was closed with (NativeUtils).
/// </summary>
public enum DialogResult
{
	YES,
	NO,
	RATED,
	DECLINED,
	REMIND,
}
