// Stand-in for Unity's UnityEngine.Resources: text assets from files under the Resources folder, prefabs from view files (DESIGN section 4), blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Reset() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// In order: a text file (path.txt/.json/.bytes...) for TextAsset; a view file path.prefab, or a script named as the
		/// last path segment, for GameObject and component types; otherwise a blank placeholder of an art type (an untyped
		/// Load gives a Texture2D, what the untyped calls in the game cast to). Null when nothing fits, as in Unity.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + "|" + path;
			Object found;
			if (cache.TryGetValue(key, out found) && found) return found;
			found = Find(path, type);
			if ((object)found != null) cache[key] = found;
			return found;
		}

		static Object Find(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path, textExtensions);
				if (file != null)
				{
					TextAsset text = new TextAsset(File.ReadAllBytes(file));
					text.name = LastSegment(path);
					return text;
				}
			}
			if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Prefab(path);
				if ((object)prefab != null)
				{
					if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
					return prefab.GetComponent(type);
				}
			}
			if (type == typeof(Object)) type = typeof(Texture2D);
			if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			return Views.Placeholder(type, LastSegment(path));
		}

		/// <summary>A prefab asset: the scripts listed in Resources/path.prefab (one class name a line), or the script named as the last segment.</summary>
		static GameObject Prefab(string path)
		{
			string key = "prefab|" + path;
			Object cached;
			if (cache.TryGetValue(key, out cached) && cached) return (GameObject)cached;
			List<Type> scripts = new List<Type>();
			Dictionary<string, int> sizes = new Dictionary<string, int>();
			List<string[]> fields = new List<string[]>();
			Dictionary<string, string> parents = new Dictionary<string, string>();
			List<string> inactive = new List<string>();
			List<string[]> wires = new List<string[]>();
			List<string[]> groups = new List<string[]>();
			string file = FindFile(path, new[] { ".prefab" });
			if (file != null)
				scripts.AddRange(ReadView(file, path, sizes, fields, parents, inactive, wires, groups));
			else
			{
				Type t = Views.FindType(LastSegment(path));
				// Art prefabs with no file of their own take their folder's view, <folder>/_folder.prefab.
				string folder = path.Contains("/") ? FindFile(path.Substring(0, path.LastIndexOf('/')) + "/_folder", new[] { ".prefab" }) : null;
				if (t != null && typeof(Component).IsAssignableFrom(t)) scripts.Add(t);
				else if (folder != null) scripts.AddRange(ReadView(folder, path, sizes, fields, parents, inactive, wires, groups));
				else return null;
			}
			GameObject go = new GameObject(LastSegment(path), true);
			Views.sizes = sizes;
			Views.parents = parents;
			try
			{
				foreach (Type t in scripts) go.AddComponent(t);
				foreach (string[] field in fields) SetField(go, field, path);
				foreach (string child in inactive) go.transform.Find(child).gameObject.SetActive(false);
				foreach (string[] wire in wires) Wire(go, wire, path);
				// a line "group a b c": the toggles of the children a, b, c are one group (a ToggleGroup on the root)
				foreach (string[] group in groups)
				{
					UI.ToggleGroup toggleGroup = go.AddComponent<UI.ToggleGroup>();
					foreach (string child in group) go.transform.Find(child).GetComponent<UI.Toggle>().group = toggleGroup;
				}
			}
			finally { Views.sizes = null; Views.parents = null; }
			cache[key] = go;
			return go;
		}

		/// <summary>
		/// A view line "field: a b c" of a script in the prefab (the root's first): an array or list field has the elements a, b, c (the
		/// names the code reads them by; an element named after a game script carries that script); a GameObject or
		/// component field gets the scripts a, b, c on its object (a name that is no script names the object).
		/// </summary>
		static void SetField(GameObject go, string[] field, string path)
		{
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				foreach (System.Reflection.FieldInfo f in Views.Fields(c.GetType()))
				{
					if (f.Name != field[0]) continue;
					object value = f.GetValue(c);
					System.Collections.IList list = value as System.Collections.IList;
					for (int i = 1; i < field.Length; i++)
					{
						if (list != null)
						{
							object item = i - 1 < list.Count ? list[i - 1] : null;
							GameObject element = item is Component ? ((Component)item).gameObject : item as GameObject;
							if ((object)element != null)
							{
								element.name = field[i];
								// an element named after one of the game's scripts carries it (the boards of a tabbed screen)
								Type script = Views.FindType(field[i]);
								if (script != null && typeof(MonoBehaviour).IsAssignableFrom(script) && !Views.IsEngineType(script) && (object)element.Find(script) == null)
									element.AddComponent(script);
							}
							continue;
						}
						GameObject owner = value is Component ? ((Component)value).gameObject : value as GameObject;
						Type t = Views.FindType(field[i]);
						// a name that is no script is the object's own name in the prefab (code that finds it by name)
						if ((object)owner != null && t == null) owner.name = field[i];
						else if ((object)owner == null || t == null || !typeof(Component).IsAssignableFrom(t)) Debug.LogError("Resources: no script '" + field[i] + "' for " + path + " " + field[0]);
						else owner.AddComponent(t);
					}
					return;
				}
			}
			Debug.LogError("Resources: no field '" + field[0] + "' for " + path);
		}

		/// <summary>A view line "a/b on Method value": the Toggle of the prefab's child a/b, whenever it changes, calls the method of the
		/// root's script that has it, with the value (read as the method's parameter type) or, when none is given, with the toggle.</summary>
		static void Wire(GameObject go, string[] wire, string path)
		{
			UI.Toggle toggle = go.transform.Find(wire[0]).GetComponent<UI.Toggle>();
			foreach (Component c in go.components)
			{
				System.Reflection.MethodInfo m = c.GetType().GetMethod(wire[1]);
				if (m == null) continue;
				toggle.onValueChanged.AddPersistentCall(c, wire[1], wire.Length > 2 ? Convert.ChangeType(wire[2], m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : toggle);
				return;
			}
			Debug.LogError("Resources: no method '" + wire[1] + "' for " + path);
		}

		/// <summary>The scripts a view lists, one a line; a line "field[N]" gives an array field of the scripts N elements instead of the usual number; a line "field: a b c" names an array field's elements (as many as named) or puts scripts on a field's object.
		/// A line "field in a/b" makes the field's objects (of any script the view adds) under that script's child a/b, as the prefab nests them.
		/// A line "a/b inactive" makes the child a/b inactive, as the prefab has it until the code shows it.
		/// A line "a/b on Method value" wires the toggle of the child a/b to a method (see Wire).
		/// A line "group a b c" puts the toggles of the children a, b, c in one group.</summary>
		static List<Type> ReadView(string file, string path, Dictionary<string, int> sizes, List<string[]> fields, Dictionary<string, string> parents, List<string> inactive, List<string[]> wires, List<string[]> groups)
		{
			List<Type> scripts = new List<Type>();
			foreach (string line in File.ReadAllLines(file))
			{
				string name = line.Trim();
				if (name.Length == 0 || name.StartsWith("#")) continue;
				if (name.EndsWith(" inactive"))
				{
					inactive.Add(name.Substring(0, name.Length - " inactive".Length).Trim());
					continue;
				}
				if (name.StartsWith("group "))
				{
					groups.Add(name.Substring("group ".Length).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
					continue;
				}
				int under = name.IndexOf(" in ");
				if (under > 0)
				{
					parents[name.Substring(0, under).Trim()] = name.Substring(under + 4).Trim();
					continue;
				}
				int on = name.IndexOf(" on ");
				if (on > 0)
				{
					List<string> wire = new List<string> { name.Substring(0, on).Trim() };
					wire.AddRange(name.Substring(on + 4).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
					wires.Add(wire.ToArray());
					continue;
				}
				int colon = name.IndexOf(':');
				if (colon > 0)
				{
					List<string> field = new List<string> { name.Substring(0, colon).Trim() };
					field.AddRange(name.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
					sizes[field[0]] = field.Count - 1;
					fields.Add(field.ToArray());
					continue;
				}
				int open = name.IndexOf('[');
				int size;
				if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out size))
				{
					sizes[name.Substring(0, open)] = size;
					continue;
				}
				Type t = Views.FindType(name);
				if (t == null || !typeof(Component).IsAssignableFrom(t)) Debug.LogError("Resources: no script '" + name + "' for " + path);
				else scripts.Add(t);
			}
			return scripts;
		}

		static string LastSegment(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		/// <summary>The file for path with one of the extensions, matching names without regard to case (as Unity does).</summary>
		static string FindFile(string path, string[] extensions)
		{
			string dir = EngineLoop.ResourcesDir;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (parts[i].Length == 0) continue;
				string next = Path.Combine(dir, parts[i]);
				if (!Directory.Exists(next))
				{
					next = null;
					if (Directory.Exists(dir))
					{
						foreach (string d in Directory.GetDirectories(dir))
						{
							if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
						}
					}
					if (next == null) return null;
				}
				dir = next;
			}
			if (!Directory.Exists(dir)) return null;
			string last = parts[parts.Length - 1];
			foreach (string ext in extensions)
			{
				string exact = Path.Combine(dir, last + ext);
				if (File.Exists(exact)) return exact;
			}
			foreach (string f in Directory.GetFiles(dir))
			{
				string name = Path.GetFileName(f);
				foreach (string ext in extensions)
				{
					if (string.Equals(name, last + ext, StringComparison.OrdinalIgnoreCase)) return f;
				}
			}
			return null;
		}

		/// <summary>Loads at once; the request completes at the start of the next frame.</summary>
		public static ResourceRequest LoadAsync(string path)
		{
			ResourceRequest request = new ResourceRequest();
			request.loaded = Load(path);
			EngineLoop.CompleteNextFrame(request);
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.CompleteNextFrame(op);
			return op;
		}
	}
}
