// Stand-in for UnityEngine.Screen (Unity engine): the screen size in pixels, a phone held upright (1080 x 1920).
namespace UnityEngine
{
	public static partial class Screen
	{
		public static int width { get; } = 1080;
		public static int height { get; } = 1920;
	}
}
