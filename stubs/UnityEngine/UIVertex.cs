// Stands in for UnityEngine.UIVertex: one vertex of a UI mesh.
namespace UnityEngine
{
	public partial struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}
