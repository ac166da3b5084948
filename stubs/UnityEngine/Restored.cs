// Stand-in for Unity engine members (UnityEngine.MonoBehaviour, Object, Debug) that src/ calls,
// but that the core stand-in dropped when it was trimmed to the calls it could see then.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class MonoBehaviour
	{
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public partial class Object
	{
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.LiveObjects(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
	}

	public static partial class Debug
	{
		public static void LogError(object message, Object context) { LogError(message); }
	}
}
