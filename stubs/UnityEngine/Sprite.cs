// Stands in for UnityEngine.Sprite: the texture it is cut from and its bounds in world units.
namespace UnityEngine
{
	public partial class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
	}
}
