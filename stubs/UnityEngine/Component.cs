// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): a part of a GameObject; Behaviour can be enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		/// <summary>
		/// A plain string compare: an undefined tag gives false, where Unity reports an error.
		/// </summary>
		public bool CompareTag(string t) { return m_gameObject.tag == t; }

		internal override string GetName() { return m_gameObject == null ? base.GetName() : m_gameObject.name; }
		internal override void SetName(string value) { if (m_gameObject == null) base.SetName(value); else m_gameObject.name = value; }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { m_gameObject.GetComponentsInChildren(includeInactive, result); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		internal override void DestroyNow() { Lifecycle.DestroyComponent(this); }
	}

	public partial class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				if (this is MonoBehaviour mb) Lifecycle.ChangeEnabled(mb, () => m_enabled = value);
				else m_enabled = value;
			}
		}

		/// <summary>
		/// Flags alone; Unity also needs OnEnable to have run, so during Awake it is false there
		/// but true here.
		/// </summary>
		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}
}
