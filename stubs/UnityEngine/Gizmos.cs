// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing; nothing is drawn, the colour is kept.
namespace UnityEngine
{
	public static partial class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
