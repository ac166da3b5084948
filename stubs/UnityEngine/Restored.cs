// Stand-in for Unity engine members (UnityEngine.MonoBehaviour, Debug) that src/ calls,
// but that the core stand-in dropped when it was trimmed to the calls it could see then.
namespace UnityEngine
{
	public partial class MonoBehaviour
	{
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public static partial class Debug
	{
		public static void LogError(object message, Object context) { LogError(message); }
	}
}
