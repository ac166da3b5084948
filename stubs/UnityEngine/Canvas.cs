// Stands in for UnityEngine.Canvas and CanvasGroup: settings held, nothing drawn.
namespace UnityEngine
{
	public partial class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public partial class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
	}
}
