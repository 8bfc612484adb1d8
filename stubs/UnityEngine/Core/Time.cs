// Stand-in for Unity's UnityEngine.Time (engine stand-in): simulated time, 1/30 s a frame.
namespace UnityEngine
{
	public class Time
	{
		internal static float sTime;
		internal static float sUnscaledTime;
		internal static float sDeltaTime;
		internal static float sTimeScale = 1f;
		internal static int sFrameCount;

		public static float time { get { return sTime; } }
		public static float deltaTime { get { return sDeltaTime; } }
		public static float unscaledTime { get { return sUnscaledTime; } }
		public static float unscaledDeltaTime { get { return StandIn.Engine.FRAME; } }
		/// <summary>
		/// This is the simulated unscaled clock, while Unity's value is real wall-clock time.
		/// </summary>
		public static float realtimeSinceStartup { get { return sUnscaledTime; } }
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = value; } }
		public static int frameCount { get { return sFrameCount; } }
	}
}
