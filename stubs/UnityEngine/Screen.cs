// Stand-in for UnityEngine.Screen (Unity engine): the screen size in pixels, set by the host (a phone held upright by default).
namespace UnityEngine
{
	public static partial class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}
}
