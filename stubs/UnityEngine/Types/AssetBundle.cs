// Stand-in for Unity's UnityEngine.AssetBundle. No real bundle can be read here; a bundle file is UTF-8 text naming
// its assets, one per line (e.g. "assets/ui/icon_01.png"), and loading an asset gives a placeholder of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly List<string> assetNames = new List<string>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var bundle = new AssetBundle();
			string text = binary == null ? "" : Encoding.UTF8.GetString(binary);
			foreach (string line in text.Split('\n'))
			{
				string n = line.Trim();
				if (n.Length > 0) bundle.assetNames.Add(n);
			}
			return bundle;
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		/// <summary>
		/// The asset named by its full path or by its file name (with or without extension, any case),
		/// as Unity finds it; the same object on every call. Null when the bundle has no such asset.
		/// </summary>
		public Object LoadAsset(string name, Type type)
		{
			string entry = Find(name);
			if (entry == null) return null;
			Object asset;
			string key = entry + "|" + type.FullName;
			if (!loaded.TryGetValue(key, out asset) || asset == null)
			{
				asset = Make(entry, type);
				if (asset == null) return null;
				loaded[key] = asset;
			}
			return asset;
		}

		/// <summary>Releases the bundle; with unloadAllLoadedObjects its loaded assets are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in loaded.Values)
				{
					if (o != null && !(o is GameObject)) Object.DestroyImmediate(o);
				}
			}
			loaded.Clear();
			assetNames.Clear();
		}

		string Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			foreach (string entry in assetNames)
			{
				if (string.Equals(entry, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(entry), name, StringComparison.OrdinalIgnoreCase))
					return entry;
			}
			return null;
		}

		/// <summary>
		/// A placeholder for the entry. A prefab (GameObject) comes from Resources by its file name, which
		/// finds the view or script of that name; other assets are blank objects named after the file.
		/// With no type asked for, the extension picks it.
		/// </summary>
		static Object Make(string entry, Type type)
		{
			string shortName = Path.GetFileNameWithoutExtension(entry);
			if (type == typeof(Object)) type = TypeFor(Path.GetExtension(entry).ToLowerInvariant());
			if (type == null) return null;
			if (type == typeof(GameObject)) return Resources.Load(shortName, typeof(GameObject));
			return Views.Placeholder(type, shortName);
		}

		static Type TypeFor(string extension)
		{
			switch (extension)
			{
				case ".prefab": return typeof(GameObject);
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": return typeof(Texture2D);
				case ".mat": return typeof(Material);
				case ".shader": return typeof(Shader);
				case ".ttf": case ".otf": return typeof(Font);
				case ".mp3": case ".ogg": case ".wav": return typeof(AudioClip);
				case ".txt": case ".json": case ".bytes": case ".csv": case ".xml": return typeof(TextAsset);
				case ".spriteatlas": return typeof(U2D.SpriteAtlas);
				default: return null;
			}
		}
	}
}
