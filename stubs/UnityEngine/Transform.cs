// Stand-in for UnityEngine.Transform (Unity engine): a real hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();

		protected Transform() { }

		#region Local
		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		#endregion

		#region World
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t != null; t = t.m_parent)
				p = t.m_localRotation * Vector3.Scale(t.m_localScale, p) + t.m_localPosition;
			return p;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		#endregion

		#region Hierarchy
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		/// <summary>
		/// Only a direct child with exactly that name matches in this stub, unlike Unity, whose
		/// Find also takes a path such as "Arm/Hand" and follows it down through the hierarchy.
		/// </summary>
		public Transform Find(string n) { return m_children.Find(c => c.name == n); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			for (Transform a = p; a != null; a = a.m_parent) if (a == this) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			Lifecycle.ChangeActivation(m_gameObject, () =>
			{
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = p;
				if (p != null) p.m_children.Add(this);
			});
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = m_parent == null ? Vector3.one : m_parent.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		public void SetAsLastSibling() { if (m_parent != null) { m_parent.m_children.Remove(this); m_parent.m_children.Add(this); } }
		public void SetAsFirstSibling() { if (m_parent != null) { m_parent.m_children.Remove(this); m_parent.m_children.Insert(0, this); } }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// AddComponent<RectTransform>() takes the place of the plain Transform, keeping values and hierarchy.
		internal void ReplaceWith(Transform t)
		{
			t.m_localPosition = m_localPosition; t.m_localRotation = m_localRotation; t.m_localScale = m_localScale;
			t.m_parent = m_parent; t.m_children = m_children;
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = t;
			foreach (Transform c in m_children) c.m_parent = t;
			m_gameObject.m_components[0] = t;
			m_destroyed = true;
		}
		#endregion
	}
}
