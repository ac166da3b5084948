// Stand-in for UnityEngine.Component.GetComponents and Transform.Find (Unity engine), as the plug-in stand-ins call them.
namespace UnityEngine
{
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
}
