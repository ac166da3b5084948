// Stand-in for UnityEngine.Time (Unity engine): advanced by Engine.Frame with a fixed step, so runs repeat.
namespace UnityEngine
{
	public static partial class Time
	{
		static float s_timeScale = 1f;
		internal static float s_time, s_deltaTime, s_unscaledDeltaTime, s_realtime, s_fixedTime;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;

		public static float time { get { return s_inFixedStep ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static float timeSinceLevelLoad { get { return s_time; } }	// one scene, loaded at the start
		public static int frameCount { get { return s_frameCount; } }

		/// <summary>
		/// Not in Unity's Time: puts every clock, the scale and the frame count back to their start
		/// values.
		/// </summary>
		internal static void Reset()
		{
			s_timeScale = 1f; fixedDeltaTime = 0.02f;
			s_time = s_deltaTime = s_unscaledDeltaTime = s_realtime = s_fixedTime = 0f;
			s_frameCount = 0; s_inFixedStep = false;
		}
	}
}
