// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene): scenes come from the host's table (EngineLoop.RegisterScene); loading one destroys the old roots not kept by DontDestroyOnLoad and creates the scene's root scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData
	{
		public string name;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	public struct Scene
	{
		readonly SceneData data;

		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data == null ? null : data.name; } }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Type[]> table = new Dictionary<string, Type[]>();
		static SceneData active, dontDestroy;
		static readonly List<KeyValuePair<AsyncOperation, string>> pending = new List<KeyValuePair<AsyncOperation, string>>();

		public static event Action<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() { return new Scene(Active); }

		/// <summary>Before any scene is loaded, objects live in an unnamed scene.</summary>
		static SceneData Active
		{
			get
			{
				if (active == null) active = new SceneData { name = "" };
				return active;
			}
		}

		/// <summary>Like Unity, the load happens at the start of the next frame.</summary>
		public static void LoadScene(string sceneName)
		{
			Queue(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Queue(sceneName);
		}

		static AsyncOperation Queue(string sceneName)
		{
			if (sceneName == null || !table.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.progress = 0.9f;
			pending.Add(new KeyValuePair<AsyncOperation, string>(op, sceneName));
			return op;
		}

		/// <summary>Runs the loads asked for before this frame, in order.</summary>
		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				KeyValuePair<AsyncOperation, string> next = pending[0];
				pending.RemoveAt(0);
				Load(next.Value);
				next.Key.Complete();
			}
		}

		static void Load(string sceneName)
		{
			SceneData old = Active;
			// objects made while the old ones go (in an OnDestroy) go with them
			for (int pass = 0; pass < 5 && old.roots.Count > 0; pass++)
			{
				foreach (GameObject root in old.roots.ToArray()) EngineLoop.DestroyNow(root);
			}
			SceneData scene = new SceneData { name = sceneName };
			active = scene;
			foreach (Type script in table[sceneName])
			{
				new GameObject(script.Name).AddComponent(script);
			}
			EngineLoop.Raise(activeSceneChanged, new Scene(old), new Scene(scene));
		}

		// ---- roots ----

		internal static void AddRoot(GameObject go)
		{
			SceneData s = go.sceneData ?? Active;
			go.sceneData = s;
			if (!s.roots.Contains(go)) s.roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			if (go.sceneData != null) go.sceneData.roots.Remove(go);
			go.sceneData = null;
		}

		internal static int RootIndex(GameObject go)
		{
			return go.sceneData == null ? 0 : go.sceneData.roots.IndexOf(go);
		}

		internal static void MoveToDontDestroy(GameObject root)
		{
			if (root.isAsset) return;
			if (dontDestroy == null) dontDestroy = new SceneData { name = "DontDestroyOnLoad" };
			if (root.sceneData == dontDestroy) return;
			RemoveRoot(root);
			root.sceneData = dontDestroy;
			dontDestroy.roots.Add(root);
		}

		/// <summary>Root objects of the active scene, then of DontDestroyOnLoad.</summary>
		internal static List<GameObject> AllRoots()
		{
			List<GameObject> list = new List<GameObject>(Active.roots);
			if (dontDestroy != null) list.AddRange(dontDestroy.roots);
			return list;
		}

		internal static void Register(string sceneName, Type[] scripts)
		{
			table[sceneName] = scripts ?? new Type[0];
		}

		internal static void Reset()
		{
			foreach (GameObject root in AllRoots()) EngineLoop.DestroyNow(root);
			table.Clear();
			pending.Clear();
			active = dontDestroy = null;
			activeSceneChanged = null;
		}
	}
}
