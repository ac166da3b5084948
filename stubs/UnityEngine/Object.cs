// Stand-in for UnityEngine.Object (Unity engine): names, instance ids, Unity's "== null" for destroyed objects,
// Instantiate (clones a whole hierarchy, references inside it point at the clones), Destroy at the end of the frame.
using System;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId;
		/// <summary>
		/// Ids here count up from 1 in creation order, unlike Unity, where objects made at run time
		/// get negative ids and loaded assets positive ones.
		/// </summary>
		[NonSerialized] int m_instanceId = ++s_nextId;
		[NonSerialized] internal bool m_destroyed;
		string m_name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value; }

		public int GetInstanceID() { return m_instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_destroyed); }
		public override int GetHashCode() { return m_instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		#region Instantiate
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone.Instantiate(original, null, false, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone.Instantiate(original, parent, false, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone.Instantiate(original, parent, worldPositionStays, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone.Instantiate(original, null, false, (position, rotation)); }
		#endregion

		#region Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		// Overridden by GameObject and Component: messages, hierarchy. Plain assets are only marked.
		internal virtual void DestroyNow() { m_destroyed = true; }
		#endregion

		#region Find
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.LiveObjects(type, false)) return o;
			return null;
		}
		#endregion
	}
}
