// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUIStyle): nothing is drawn headless and no
// GUI button is ever pressed; the debug overlays that use it simply show nothing.
namespace UnityEngine
{
	public static class GUI
	{
		public static void Label(Rect position, string text) { }

		public static void Label(Rect position, string text, GUIStyle style) { }

		public static void DrawTexture(Rect position, Texture image) { }

		/// <summary>Always false: there is no pointer over an immediate-mode button here.</summary>
		public static bool Button(Rect position, string text) { return false; }
	}

	public static class GUILayout
	{
		public static void Space(float pixels) { }
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
