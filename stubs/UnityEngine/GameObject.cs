// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, tag, layer, hierarchy through its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_asset;   // a prefab/asset: gets no messages, is not in the scene
		/// <summary>
		/// A plain field that takes any string, unlike Unity's tag, which throws on a tag not
		/// defined in the project.
		/// </summary>
		[NonSerialized] public string tag = "Untagged";
		[NonSerialized] public int layer;

		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			// Made while Engine.BuildingPrefabs is set, the object becomes an asset outside the
			// scene, unlike Unity, where new GameObject always joins the active scene.
			m_asset = Engine.BuildingPrefabs;
			Type tt = typeof(Transform);
			if (components != null) foreach (Type t in components) if (typeof(Transform).IsAssignableFrom(t)) tt = t;
			Transform tr = (Transform)Activator.CreateInstance(tt, true);
			tr.m_gameObject = this;
			m_components.Add(tr);
			Engine.Register(this);
			if (components != null) foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		// A bare copy of src's name, tag, layer and active flag, for Instantiate; it adds the components.
		internal GameObject(GameObject src)
		{
			name = src.name; tag = src.tag; layer = src.layer; m_activeSelf = src.m_activeSelf;
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}
		internal bool IsAsset
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent) if (t.m_gameObject.m_asset) return true;
				return false;
			}
		}
		internal bool IsLive { get { return !m_destroyed && !IsAsset; } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			Lifecycle.ChangeActivation(this, () => m_activeSelf = value);
			if (!value) Physics2D.SwitchedOff(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			if (c is Transform tr) { transform.ReplaceWith(tr); return tr; }
			m_components.Add(c);
			if (c is MonoBehaviour mb) Lifecycle.Added(mb);
			return c;
		}

		/// <summary>
		/// A component only marked destroyed is skipped at once, so one destroyed earlier in the
		/// frame is not returned here.
		/// </summary>
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(typeof(T), l, true, true, false); return l.ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			Collect(typeof(T), l, includeInactive, true, true, true);
			return l.Count > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(typeof(T), result, includeInactive, true, true); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy) continue;
				Component c = t.m_gameObject.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		// Components of the given type on this object and (if deep) its descendants, depth first like Unity.
		internal void Collect<T>(Type type, List<T> result, bool includeInactive, bool self, bool deep, bool firstOnly = false)
		{
			if (!includeInactive && !activeInHierarchy) return;
			if (self)
				foreach (Component c in m_components)
					if (!c.m_destroyed && type.IsInstanceOfType(c)) { result.Add((T)(object)c); if (firstOnly) return; }
			if (!deep) return;
			foreach (Transform child in transform.m_children.ToArray())
			{
				child.m_gameObject.Collect(type, result, includeInactive, true, true, firstOnly);
				if (firstOnly && result.Count > 0) return;
			}
		}
		#endregion

		internal override void DestroyNow() { Lifecycle.DestroyGameObject(this); }
	}
}
