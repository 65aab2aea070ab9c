// Stand-in for Unity's UnityEngine.GameObject: a named node holding components (always one RectTransform), active state, tag, layer and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;          // a prefab root: belongs to no scene, no lifecycle runs
		internal SceneManagement.SceneData sceneData; // set on root objects only
		readonly Transform tf;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			tf = new RectTransform();
			tf.go = this;
			components.Add(tf);
			if (!asset) SceneManagement.SceneManager.AddRoot(this);
		}

		public Transform transform { get { return tf; } }

		public GameObject gameObject { get { return this; } }

		public string tag = "Untagged";

		public int layer;

		public bool activeSelf { get { return activeSelfFlag; } }

		/// <summary>Active itself and all its parents, and living in a scene (not a prefab asset).</summary>
		public bool activeInHierarchy
		{
			get { return !destroyed && ActiveChain && InWorld; }
		}

		/// <summary>activeSelf of this object and every parent (prefab assets included).</summary>
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = tf; (object)t != null; t = t.parentTf)
				{
					if (!t.go.activeSelfFlag) return false;
				}
				return true;
			}
		}

		internal bool InWorld
		{
			get
			{
				GameObject root = tf.Root.go;
				return !root.isAsset && root.sceneData != null && !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (destroyed || activeSelfFlag == value) return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			bool after = activeInHierarchy;
			if (before != after) Lifecycle.HierarchyActiveChanged(this, after);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			if (destroyed) return null;
			if (typeof(Transform).IsAssignableFrom(type)) return tf;
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			List<GameObject> made = Views.Fill(c);
			// children made for the view wake after their parent, once the whole view is made
			if (Views.filling == 0) Lifecycle.ComponentAdded(c, made);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			EngineLoop.Register(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		/// <summary>Finds a component of the type; a concrete component type that is absent is added, as the view would have had it.</summary>
		internal Component GetComponent(Type type)
		{
			Component found = Find(type);
			if ((object)found != null || destroyed) return found;
			if (Views.CanAdd(type)) return AddComponent(type);
			return null;
		}

		internal Component Find(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) return default(T);
			Component c = FirstInChildren(typeof(T), includeInactive);
			// a game script found nowhere below is the prefab's child that carried it: made, as GetComponent adds one
			if ((object)c == null && !destroyed && Views.CanAdd(typeof(T)) && !Views.IsEngineType(typeof(T)))
				c = Views.MakeChild(tf, typeof(T).Name).gameObject.AddComponent(typeof(T));
			return (T)(object)c;
		}

		Component FirstInChildren(Type type, bool includeInactive)
		{
			Component c = Find(type);
			if ((object)c != null) return c;
			foreach (Transform child in tf.children)
			{
				if (!includeInactive && !child.go.activeSelfFlag) continue;
				c = child.go.FirstInChildren(type, includeInactive);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			if (includeInactive || ActiveChain) CollectInChildren(includeInactive, list);
			return list.ToArray();
		}

		/// <summary>The components of type T here and below, going only into children that are active themselves unless includeInactive.</summary>
		internal void CollectInChildren<T>(bool includeInactive, List<T> list)
		{
			list.AddRange(GetComponents<T>());
			foreach (Transform child in tf.children)
			{
				if (includeInactive || child.go.activeSelfFlag) child.go.CollectInChildren(includeInactive, list);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = tf; (object)t != null; t = t.parentTf)
			{
				Component c = t.go.Find(typeof(T));
				if ((object)c != null) return (T)(object)c;
			}
			return default(T);
		}

		// ---- static find ----

		/// <summary>Finds an active object by name, or by a "root/child/..." path.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineLoop.AllSceneObjects())
			{
				if (!go.activeInHierarchy || go.name != first) continue;
				if (slash < 0) return go;
				return go.tf.Find(path.Substring(slash + 1)).gameObject;
			}
			return null;
		}
	}
}
