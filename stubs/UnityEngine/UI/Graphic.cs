// Stands in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text):
// they hold what is set on them and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract partial class Graphic : UIBehaviour
	{
		private Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		// Unity gives every graphic a RectTransform; a plain Transform is swapped for one on first use.
		public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
	}

	public abstract partial class MaskableGraphic : Graphic
	{
	}

	public partial class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		private float m_FillAmount = 1f;

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public partial class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	}

	public partial class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public TextAnchor alignment { get; set; }
		public int resizeTextMaxSize { get; set; } = 40;
	}
}
