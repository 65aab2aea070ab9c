// Stand-in for Unity's UnityEngine.Object: names, instance ids, Unity's "destroyed equals null" rule, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value ?? ""; }

		internal void NewId() { id = ++nextId; }

		static bool IsAlive(Object o) { return !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null, bNull = (object)b == null;
			if (aNull && bNull) return true;
			if (bNull) return !IsAlive(a);
			if (aNull) return !IsAlive(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		public override bool Equals(object other)
		{
			if (other == null) return !IsAlive(this);
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode() { return id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(original, parent, worldPositionStays);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.destroyed) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if ((object)c != null) go = c.gameObject;
			// Objects that are neither a GameObject nor a Component are ignored here, unlike
			// Unity, whose DontDestroyOnLoad also accepts other objects such as assets.
			if ((object)go == null || go.destroyed) return;
			if ((object)go.transform.parentTf != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			SceneManagement.SceneManager.MoveToDontDestroy(go);
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.AllSceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				Component c = go.Find(type);
				if ((object)c != null) return c;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in EngineLoop.AllSceneObjects())
			{
				if (go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
			}
			return list.ToArray();
		}
	}
}
