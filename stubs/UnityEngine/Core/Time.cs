// Stand-in for Unity's UnityEngine.Time: virtual time, advanced by EngineLoop.Frame a fixed step of 1/30 s per frame, so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;

		public static int frameCount { get; private set; }
		public static float deltaTime { get { return Step; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get { return Step; } }
		public static float time { get { return (float)(frameCount / 30.0); } }
		public static float unscaledTime { get { return time; } }
		public static float realtimeSinceStartup { get { return time; } }

		internal static void Advance() { frameCount++; }

		internal static void Reset() { frameCount = 0; }
	}
}
