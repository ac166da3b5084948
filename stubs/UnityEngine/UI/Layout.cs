// Stands in for UnityEngine.UI's layout parts (ScrollRect, LayoutGroup, CanvasScaler): settings held, no layout done.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour
	{
		private float m_VerticalNormalizedPosition = 1f;

		public bool vertical { get; set; } = true;
		public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); } }
	}

	public abstract partial class LayoutGroup : UIBehaviour
	{
	}

	public partial class CanvasScaler : UIBehaviour
	{
		public float matchWidthOrHeight { get; set; }
	}
}
