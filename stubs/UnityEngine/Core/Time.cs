// Stand-in for Unity's UnityEngine.Time: virtual time advanced by EngineLoop.Frame, a fixed step of 1/30 s per frame.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		static double clock;   // virtual seconds, kept in double so long runs stay exact

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float fixedDeltaTime { get { return Step; } }
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			deltaTime = Step;
			clock = frameCount / 30.0;
			time = unscaledTime = realtimeSinceStartup = (float)clock;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
			clock = 0.0;
			frameCount = 0;
		}
	}
}
