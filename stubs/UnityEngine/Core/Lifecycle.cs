// Stand-in for Unity's script messaging: calls Awake, OnEnable, Start, Update, OnDisable, OnDestroy... on MonoBehaviours by reflection, as the Unity player does (OnBecameVisible/Invisible with OnEnable/OnDisable: headless, everything enabled is in view).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal sealed class Methods
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnBecameVisible, OnBecameInvisible, OnGUI;
		}

		static readonly Dictionary<Type, Methods> cache = new Dictionary<Type, Methods>();

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The most derived instance method of that name taking argCount parameters, of any access, below MonoBehaviour.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) return m;
				}
			}
			return null;
		}

		internal static Methods MethodsOf(MonoBehaviour mb)
		{
			if (mb.methods != null) return mb.methods;
			Type type = mb.GetType();
			Methods ms;
			if (!cache.TryGetValue(type, out ms))
			{
				ms = new Methods
				{
					Awake = FindMethod(type, "Awake", 0),
					OnEnable = FindMethod(type, "OnEnable", 0),
					Start = FindMethod(type, "Start", 0),
					Update = FindMethod(type, "Update", 0),
					LateUpdate = FindMethod(type, "LateUpdate", 0),
					FixedUpdate = FindMethod(type, "FixedUpdate", 0),
					OnDisable = FindMethod(type, "OnDisable", 0),
					OnDestroy = FindMethod(type, "OnDestroy", 0),
					OnApplicationQuit = FindMethod(type, "OnApplicationQuit", 0),
					OnBecameVisible = FindMethod(type, "OnBecameVisible", 0),
					OnBecameInvisible = FindMethod(type, "OnBecameInvisible", 0),
					OnGUI = FindMethod(type, "OnGUI", 0),
				};
				cache[type] = ms;
			}
			mb.methods = ms;
			return ms;
		}

		/// <summary>Calls a message method; an exception is logged (as Unity does) and the loop goes on.</summary>
		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
		{
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			Call(mb, MethodsOf(mb).Awake);
		}

		static void Enable(MonoBehaviour mb)
		{
			if (mb.onEnabled || !mb.isActiveAndEnabled) return;
			mb.onEnabled = true;
			Call(mb, MethodsOf(mb).OnEnable);
			// Headless, nothing is off screen: an enabled object is in view of the camera.
			Call(mb, MethodsOf(mb).OnBecameVisible);
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnabled) return;
			mb.onEnabled = false;
			Call(mb, MethodsOf(mb).OnBecameInvisible);
			Call(mb, MethodsOf(mb).OnDisable);
		}

		/// <summary>A component was added: Awake and OnEnable at once when its object is active in a scene.</summary>
		internal static void ComponentAdded(Component c, List<GameObject> madeChildren)
		{
			if (!c.go.activeInHierarchy) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Awake(mb);
				Enable(mb);
			}
			if (madeChildren == null) return;
			foreach (GameObject child in madeChildren)
			{
				if (!child.destroyed && child.activeInHierarchy) HierarchyActiveChanged(child, true);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || !mb.awoken || mb.destroyed) return;
			if (b.enabledFlag) Enable(mb); else Disable(mb);
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			// the behaviours of go and of its descendants whose own activeSelf chain down from go is on
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			go.CollectInChildren(false, list);
			if (active)
			{
				foreach (MonoBehaviour mb in list)
				{
					if (mb.destroyed || !mb.go.activeInHierarchy) continue;
					Awake(mb);
					Enable(mb);
				}
			}
			else
			{
				foreach (MonoBehaviour mb in list)
				{
					if (mb.destroyed) continue;
					Disable(mb);
					Coroutines.Stop(mb, c => true);
				}
			}
		}

		/// <summary>OnDisable and OnDestroy for the behaviours of a hierarchy that is going away.</summary>
		internal static void Destroying(GameObject go)
		{
			MonoBehaviour[] list = go.GetComponentsInChildren<MonoBehaviour>(true);
			foreach (MonoBehaviour mb in list) Disable(mb);
			foreach (MonoBehaviour mb in list) DestroyingOne(mb);
		}

		internal static void DestroyingOne(MonoBehaviour mb)
		{
			Disable(mb);
			Coroutines.Stop(mb, c => true);
			Invokes.Cancel(mb, null);
			if (mb.awoken && !mb.destroyed)
			{
				mb.awoken = false;
				Call(mb, MethodsOf(mb).OnDestroy);
			}
		}

		// ---- frame passes ----

		internal static void StartPass(MonoBehaviour[] all)
		{
			foreach (MonoBehaviour mb in all)
			{
				if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				object r = Call(mb, MethodsOf(mb).Start);
				IEnumerator routine = r as IEnumerator;
				if (routine != null && !mb.destroyed && mb.go.activeInHierarchy) mb.StartCoroutine(routine);
			}
		}

		internal static void UpdatePass(MonoBehaviour[] all, int which)
		{
			foreach (MonoBehaviour mb in all)
			{
				if (!mb.started) continue;
				Methods ms = MethodsOf(mb);
				MethodInfo m = which == 0 ? ms.FixedUpdate : which == 1 ? ms.Update : ms.LateUpdate;
				if (m != null && mb.isActiveAndEnabled) Call(mb, m);
			}
		}

		/// <summary>OnGUI of the started, active and enabled behaviours, once a frame (GUI records what they draw).</summary>
		internal static void GUIPass(MonoBehaviour[] all)
		{
			GUI.BeginPass();
			foreach (MonoBehaviour mb in all)
			{
				MethodInfo m = mb.started ? MethodsOf(mb).OnGUI : null;
				if (m != null && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, m);
			}
			GUI.EndPass();
		}

		internal static void QuitPass(MonoBehaviour[] all)
		{
			foreach (MonoBehaviour mb in all)
			{
				if (!mb.destroyed && mb.awoken) Call(mb, MethodsOf(mb).OnApplicationQuit);
			}
		}
	}
}
