// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUIStyle): nothing is drawn headless; each
// frame's OnGUI pass records what would be drawn (labels, textures, buttons) for the host's show, and a button
// answers true in the pass after the host's `tap gui:<label>` named it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static List<string> drawing = new List<string>();
		static List<string> drawn = new List<string>();
		static string pressed;

		public static void Label(Rect position, string text) { drawing.Add("label " + Quote(text)); }

		public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

		public static void DrawTexture(Rect position, Texture image) { drawing.Add("texture " + (image == null ? "none" : image.name)); }

		/// <summary>True once: in the OnGUI pass after the host pressed the button of this label.</summary>
		public static bool Button(Rect position, string text)
		{
			drawing.Add("button " + Quote(text));
			if (pressed == null || pressed != text) return false;
			pressed = null;
			return true;
		}

		/// <summary>The host's press of the button labelled text, answered by the next OnGUI pass.</summary>
		internal static void Press(string text) { pressed = text; }

		/// <summary>What the last OnGUI pass drew, one line an item.</summary>
		internal static List<string> Drawn { get { return drawn; } }

		internal static void BeginPass() { drawing = new List<string>(); }

		/// <summary>A press that no button of the pass answered is dropped, as a click on nothing.</summary>
		internal static void EndPass()
		{
			drawn = drawing;
			pressed = null;
		}

		/// <summary>s in double quotes, with line breaks and quotes escaped (also for the host's show).</summary>
		internal static string Quote(string s)
		{
			return "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";
		}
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
