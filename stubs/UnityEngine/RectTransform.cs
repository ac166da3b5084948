// Stand-in for UnityEngine.RectTransform (Unity engine): a Transform with a size; anchors meet at the parent's centre,
// so anchoredPosition is the local position and sizeDelta the size.
using System;

namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Rect rect { get { return new Rect(-pivot.x * m_sizeDelta.x, -pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y); } }
	}
}
