// Stand-in for Unity's coroutine scheduler (UnityEngine.Coroutine): runs IEnumerators a step per frame on virtual time, with nested enumerators and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;   // set when started by name
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitOn;        // what the top enumerator yielded
		internal int waitFrame;        // frame of that yield
		internal float waitUntil;      // deadline of a WaitForSeconds(Realtime)
		internal bool endOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			this.owner = owner;
			this.root = root;
			this.methodName = methodName;
			stack.Push(root);
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Reset() { running.Clear(); }

		internal static void Start(Coroutine c)
		{
			running.Add(c);
			Step(c);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in running)
			{
				if (!c.done && c.owner == (object)owner && which(c)) c.done = true;
			}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waitOn;
			if (w is WaitForSeconds) return Time.frameCount > c.waitFrame && Time.time + 1e-4f >= c.waitUntil;
			if (w is WaitForEndOfFrame) return c.endOfFrame;
			Coroutine other = w as Coroutine;
			if (other != null) return other.done;
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.isDone;
			CustomYieldInstruction custom = w as CustomYieldInstruction;
			if (custom != null) return !custom.keepWaiting;
			return Time.frameCount > c.waitFrame;
		}

		/// <summary>Ready, but a wait condition that throws ends the coroutine with the exception logged (as in Unity).</summary>
		static bool SafeReady(Coroutine c)
		{
			try
			{
				return Ready(c);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				c.done = true;
				return false;
			}
		}

		/// <summary>Runs the coroutine until it yields something not yet satisfied, or ends.</summary>
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0) { c.done = true; return; }
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (c.done) return; // stopped from inside
				if (!moved)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null && !(y is CustomYieldInstruction))
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitOn = y;
				c.waitFrame = Time.frameCount;
				c.endOfFrame = false;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) c.waitUntil = Time.time + ws.seconds;
				if (!SafeReady(c) || y == null || y is WaitForEndOfFrame) return;
			}
		}

		/// <summary>One pass: resume each coroutine whose wait is over (endOfFrame: only those waiting for the end of the frame).</summary>
		internal static void Pass(bool endOfFrame)
		{
			Coroutine[] now = running.ToArray();
			foreach (Coroutine c in now)
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				bool eof = c.waitOn is WaitForEndOfFrame;
				if (eof != endOfFrame) continue;
				if (eof) c.endOfFrame = true;
				if (SafeReady(c)) Step(c);
			}
			running.RemoveAll(c => c.done);
		}
	}

	/// <summary>Scheduled InvokeRepeating calls.</summary>
	internal static class Invokes
	{
		sealed class Entry
		{
			public MonoBehaviour owner;
			public string name;
			public float at, rate;
			public bool cancelled;
		}

		static readonly List<Entry> entries = new List<Entry>();

		internal static void Reset() { entries.Clear(); }

		internal static void Add(MonoBehaviour owner, string name, float time, float rate)
		{
			entries.Add(new Entry { owner = owner, name = name, at = Time.time + time, rate = rate });
		}

		internal static void Cancel(MonoBehaviour owner, string name)
		{
			foreach (Entry e in entries)
			{
				if (e.owner == (object)owner && (name == null || e.name == name)) e.cancelled = true;
			}
		}

		internal static void Pass()
		{
			Entry[] now = entries.ToArray();
			foreach (Entry e in now)
			{
				if (e.cancelled) continue;
				if (e.owner.destroyed) { e.cancelled = true; continue; }
				if (Time.time + 1e-4f < e.at) continue;
				if (e.rate > 0f) e.at += e.rate; else e.cancelled = true;
				Lifecycle.Call(e.owner, Lifecycle.FindMethod(e.owner.GetType(), e.name, 0));
			}
			entries.RemoveAll(e => e.cancelled);
		}
	}
}
