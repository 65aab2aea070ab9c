// Stand-in for Unity's UnityEngine.Resources: text assets from files under the Resources folder, prefabs from view files (DESIGN section 4), blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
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
			string file = FindFile(path, new[] { ".prefab" });
			if (file != null)
				scripts.AddRange(ReadView(file, path));
			else
			{
				Type t = Views.FindType(LastSegment(path));
				// Art prefabs with no file of their own take their folder's view, <folder>/_folder.prefab.
				string folder = path.Contains("/") ? FindFile(path.Substring(0, path.LastIndexOf('/')) + "/_folder", new[] { ".prefab" }) : null;
				if (t != null && typeof(Component).IsAssignableFrom(t)) scripts.Add(t);
				else if (folder != null) scripts.AddRange(ReadView(folder, path));
				else return null;
			}
			GameObject go = new GameObject(LastSegment(path), true);
			foreach (Type t in scripts) go.AddComponent(t);
			cache[key] = go;
			return go;
		}

		static List<Type> ReadView(string file, string path)
		{
			List<Type> scripts = new List<Type>();
			foreach (string line in File.ReadAllLines(file))
			{
				string name = line.Trim();
				if (name.Length == 0 || name.StartsWith("#")) continue;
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
