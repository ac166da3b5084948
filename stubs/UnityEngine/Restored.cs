// Stand-in for Unity engine members (UnityEngine.MonoBehaviour, Object, Component, Transform, Debug) that src/ and the
// plug-in stand-ins call, but that the core stand-in dropped when it was trimmed to the calls it could see then.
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

	public partial class Component
	{
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
	}

	public partial class Transform
	{
		// A child by name, or a path of names split by '/'; null when absent.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}

	public static partial class Debug
	{
		public static void LogError(object message, Object context) { LogError(message); }
	}
}
