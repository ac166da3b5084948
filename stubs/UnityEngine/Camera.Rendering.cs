// Stands in for the render side of UnityEngine.Camera: the texture it would render into (nothing is rendered).
namespace UnityEngine
{
	public partial class Camera
	{
		public RenderTexture targetTexture { get; set; }
	}
}
