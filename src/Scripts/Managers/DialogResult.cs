/// <summary>
/// The answer a native alert or the rate-us dialog was closed with (NativeUtils); a rate-us status of 3 (REMIND) asks again when the reminder is due.
/// </summary>
public enum DialogResult
{
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
}
