// The Unity player's part for the host and the tests: the scene table, the frames, and the typed
// commands wait, show, tap, hold, type, key and quit, run against the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Player
{
	// Scene table, by script name; the other scenes start empty and the game's own code fills them.
	static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
	{
		{ "GalleTecLogo", new[] { "Logo" } },
		{ "OpeningMovie", new[] { "Opening" } },
		{ "Title", new[] { "StartUp" } },
		{ "LoadingTable", new string[0] },
		{ "Menu", new string[0] },
		{ "Gameplay", new string[0] },
		{ "GameplayPrologue", new string[0] },
		{ "GameplayTest", new[] { "Gameplay_Test" } },
		// developer tools and the AlmeFen asset-bundle library's samples (their buttons: tap gui:<label>)
		{ "ConvertData", new[] { "ConvertData" } },
		{ "FPSDisplay", new[] { "FPSDisplay" } },
		{ "Sample1", new[] { "AlmeFen.Loader", "Sample1" } },
		{ "Sample2", new[] { "AlmeFen.Loader", "Sample2" } },
		{ "Sample3", new[] { "AlmeFen.Loader", "Sample3" } },
		{ "Sample4", new[] { "Sample4" } },
		{ "Sample5", new[] { "AlmeFen.Loader", "Sample5" } },
		{ "Sample6", new[] { "AlmeFen.Loader", "Sample6" } },
	};

	public Player(string resourcesDir, string dataDir)
	{
		EngineLoop.Reset();
		EngineLoop.Configure(resourcesDir, dataDir);
		foreach (var scene in Scenes)
			EngineLoop.RegisterScene(scene.Key, scene.Value.Select(script => typeof(EngineLoop).Assembly.GetType(script, true)).ToArray());
	}

	public void LoadScene(string name)
	{
		SceneManager.LoadScene(name);
		EngineLoop.Frame();
	}

	/// <summary>Runs one typed command; false on quit.</summary>
	public bool Command(string line, TextWriter output)
	{
		string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "quit":
				return false;
			case "wait":
				EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "show":
				foreach (string s in Show(arg))
					output.WriteLine(s);
				break;
			case "tap":
				// tap gui:<label> presses the immediate-mode GUI button of that label (OnGUI) in the next frame
				if (arg.StartsWith("gui:"))
				{
					if (HostUI.TapGUI(arg.Substring(4)))
						EngineLoop.Frame();
					else
						output.WriteLine("host: no GUI button \"" + arg.Substring(4) + "\" in the last frame");
					break;
				}
				// the press's frame runs before the release and its click (HostUI.Hold)
				Act(arg, output, go => HostUI.Tap(go));
				break;
			case "hold":
				int at = arg.LastIndexOf(' ');
				if (at > 0) Act(arg.Substring(0, at), output, go => HostUI.Hold(go, float.Parse(arg.Substring(at + 1), CultureInfo.InvariantCulture)));
				break;
			case "type":
				int cut = arg.IndexOf(' ');
				string path = cut < 0 ? arg : arg.Substring(0, cut);
				string text = cut < 0 ? "" : arg.Substring(cut + 1);
				if (Act(path, output, go => HostUI.Type(go, text)))
					EngineLoop.Frame();
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				EngineLoop.Frame();
				break;
			default:
				output.WriteLine("host: unknown command " + parts[0] + " (wait, show, tap, hold, type, key, quit)");
				break;
		}
		return true;
	}

	bool Act(string path, TextWriter output, Action<GameObject> action)
	{
		GameObject go = Find(path);
		if (go == null)
		{
			output.WriteLine("host: no active object " + path);
			return false;
		}
		action(go);
		return true;
	}

	/// <summary>Every active object under path (all roots when empty, then the OnGUI drawing), with what it shows.</summary>
	public List<string> Show(string path = "")
	{
		var lines = new List<string>();
		IEnumerable<KeyValuePair<string, Transform>> tops = path.Length == 0
			? Named(Roots())
			: new[] { Find(path) }.Where(g => g != null).Select(g => new KeyValuePair<string, Transform>(path, g.transform));
		foreach (var t in tops)
			Walk(t.Value, t.Key, lines);
		// the whole screen also has what the scripts' OnGUI drew in the last frame
		if (path.Length == 0)
			lines.AddRange(HostUI.GUIDrawn().Select(g => "gui: " + g));
		return lines;
	}

	static void Walk(Transform t, string path, List<string> lines)
	{
		string shown = HostUI.Describe(t.gameObject);
		lines.Add(shown.Length == 0 ? path : path + "  " + shown);
		foreach (var c in Named(Children(t)))
			Walk(c.Value, path + "/" + c.Key, lines);
	}

	static IEnumerable<Transform> Roots() => EngineLoop.Roots().Where(g => g != null).Select(g => g.transform);

	static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);

	/// <summary>The active ones of these siblings by the name show gives them: the second and later of one name as name#2, name#3...</summary>
	static List<KeyValuePair<string, Transform>> Named(IEnumerable<Transform> siblings)
	{
		var named = new List<KeyValuePair<string, Transform>>();
		var counts = new Dictionary<string, int>();
		foreach (Transform t in siblings.Where(t => t.gameObject.activeSelf))
		{
			counts[t.name] = counts.TryGetValue(t.name, out int n) ? n + 1 : 1;
			named.Add(new KeyValuePair<string, Transform>(counts[t.name] == 1 ? t.name : t.name + "#" + counts[t.name], t));
		}
		return named;
	}

	/// <summary>The active object at a path of names joined by '/', as show prints them (name#2 the second of that name; a plain
	/// name the first of that name that has the rest of the path).</summary>
	public GameObject Find(string path)
	{
		Transform found = Descend(Roots(), path.Split('/'), 0);
		return found == null ? null : found.gameObject;
	}

	static Transform Descend(IEnumerable<Transform> siblings, string[] names, int index)
	{
		foreach (var c in Named(siblings))
		{
			if (c.Key != names[index] && c.Value.name != names[index])
				continue;
			Transform found = index + 1 == names.Length ? c.Value : Descend(Children(c.Value), names, index + 1);
			if (found != null)
				return found;
		}
		return null;
	}
}
