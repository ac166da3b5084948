// Stands in for Unity's renderers (Renderer, SpriteRenderer, SpriteMask, MeshRenderer) and meshes (Mesh, MeshFilter):
// they hold what is set on them and draw nothing. One material slot: material and sharedMaterial are the same.
namespace UnityEngine
{
	public partial class Renderer : Component
	{
		private bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material sharedMaterial { get; set; }
		/// <summary>
		/// Unity's material gives each renderer its own copy; here it is the shared one.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public partial class SpriteMask : Renderer
	{
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public partial class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Color[] m_Colors = new Color[0];

		// Copies in and out, like Unity.
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
	}
}
