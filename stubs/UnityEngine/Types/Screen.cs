// Stand-in for Unity's UnityEngine.Screen and QualitySettings: a fixed 1920 x 1080 landscape screen (the game's
// reference resolution) and the quality settings the scripts set.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
