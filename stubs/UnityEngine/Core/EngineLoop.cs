// Stand-in for the Unity player loop: the host's hooks (Configure, RegisterScene, Frame, Run, Roots, Reset), TrackRealtime for web requests, and the frame order Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, destroys, OnGUI, end of frame.
using System;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Task> realtime = new List<Task>();
		static readonly List<AsyncOperation> nextFrame = new List<AsyncOperation>();
		static bool inFrame;

		/// <summary>Raised at the start of each frame, after time advanced.</summary>
		public static event Action BeforeFrame;
		/// <summary>Raised by Reset, after the objects are gone, so other stand-in parts can clear their own state.</summary>
		public static event Action Resetting;

		internal static string ResourcesDir = "Resources";

		public static void Configure(string resourcesDir, string persistentDataPath)
		{
			if (resourcesDir != null) ResourcesDir = resourcesDir;
			if (persistentDataPath != null)
			{
				Application.SetDataPath(persistentDataPath);
				PlayerPrefs.Reset();
			}
		}

		public static void RegisterScene(string sceneName, params Type[] rootScripts)
		{
			SceneManager.Register(sceneName, rootScripts);
		}

		/// <summary>Root objects of the active scene and of DontDestroyOnLoad.</summary>
		public static IEnumerable<GameObject> Roots()
		{
			return SceneManager.AllRoots();
		}

		/// <summary>Outside work (an HTTP request) that the next frame waits for, in real time.</summary>
		public static void TrackRealtime(Task t)
		{
			if (t == null) return;
			lock (realtime) realtime.Add(t);
		}

		/// <summary>The frames of that much virtual time; in real time too, a frame's length apart, when asked (a finger held down).</summary>
		public static void Run(float seconds, bool realtime = false)
		{
			int frames = (int)Math.Ceiling(seconds / Time.Step - 0.001);
			for (int i = 0; i < frames; i++)
			{
				if (realtime) Thread.Sleep(TimeSpan.FromSeconds(Time.Step));
				Frame();
			}
		}

		/// <summary>One frame of fixed virtual length (1/30 s).</summary>
		public static void Frame()
		{
			if (inFrame) return;
			inFrame = true;
			try
			{
				WaitRealtime();
				Time.Advance();
				Input.BeginFrame();
				Raise(BeforeFrame);
				SceneManager.ProcessPending();
				AsyncOperation[] due = nextFrame.ToArray();
				nextFrame.Clear();
				foreach (AsyncOperation op in due) op.Complete();

				Lifecycle.StartPass(behaviours.ToArray());
				Lifecycle.UpdatePass(behaviours.ToArray(), 0);
				Lifecycle.UpdatePass(behaviours.ToArray(), 1);
				Invokes.Pass();
				Coroutines.Pass(false);
				Lifecycle.UpdatePass(behaviours.ToArray(), 2);
				RunDestroys();
				Lifecycle.GUIPass(behaviours.ToArray());
				Coroutines.Pass(true);
				behaviours.RemoveAll(b => b.destroyed);
			}
			finally
			{
				inFrame = false;
			}
		}

		static void WaitRealtime()
		{
			Task[] tasks;
			lock (realtime)
			{
				tasks = realtime.ToArray();
				realtime.Clear();
			}
			if (tasks.Length == 0) return;
			try
			{
				Task.WaitAll(tasks, TimeSpan.FromSeconds(60));
			}
			catch (Exception)
			{
				// a failed task is the caller's business; it reads the task itself
			}
		}

		/// <summary>Destroys everything and clears scenes, time, input, caches and preferences cache, for a fresh boot in the same process.</summary>
		public static void Reset()
		{
			Application.Reset();
			SceneManager.Reset();
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.destroyed && (object)mb.go != null) DestroyNow(mb.go);
			}
			behaviours.Clear();
			destroyQueue.Clear();
			nextFrame.Clear();
			lock (realtime) realtime.Clear();
			Coroutines.Reset();
			Invokes.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Raise(Resetting);
		}

		// ---- internals ----

		/// <summary>Calls each handler; one that throws is logged (as Unity logs a script's exception) and the others still run.</summary>
		internal static void Raise(Delegate handlers, params object[] args)
		{
			if (handlers == null) return;
			foreach (Delegate d in handlers.GetInvocationList())
			{
				try
				{
					d.DynamicInvoke(args);
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}

		internal static void Register(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) behaviours.Add(mb);
		}

		/// <summary>Every GameObject in the loaded scenes, depth first.</summary>
		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			foreach (GameObject root in SceneManager.AllRoots())
			{
				foreach (GameObject go in Walk(root)) yield return go;
			}
		}

		static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
			{
				foreach (GameObject g in Walk(child.go)) yield return g;
			}
		}

		internal static void Quit()
		{
			Lifecycle.QuitPass(behaviours.ToArray());
		}

		internal static void CompleteNextFrame(AsyncOperation op)
		{
			nextFrame.Add(op);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			if (destroyQueue.Count == 0) return;
			KeyValuePair<Object, float>[] now = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (KeyValuePair<Object, float> e in now)
			{
				if (e.Value > Time.time) destroyQueue.Add(e);
				else if (!e.Key.destroyed) DestroyNow(e.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				if (go.InWorld) Lifecycle.Destroying(go);
				if (go.destroyed) return;
				Transform t = go.transform;
				if ((object)t.parentTf != null) t.parentTf.children.Remove(t);
				else SceneManager.RemoveRoot(go);
				t.parentTf = null;
				MarkDestroyed(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null) Lifecycle.DestroyingOne(mb);
				c.destroyed = true;
				if ((object)c.go != null) c.go.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children) MarkDestroyed(child.go);
		}
	}
}
