// Stand-in for DOTween's static DG.Tweening.DOTween: creates tweens and sequences and moves every
// playing tween once per engine frame (EngineLoop.BeforeFrame) by Time.deltaTime times its timeScale
// (not at all while that is 0).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> playing = new List<Tween>();
		static bool hooked;

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return ShortcutExtensions.FloatTween(null, () => getter(), v => setter(v), endValue, duration, false);
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			int start = 0;
			return new Tweener(null, duration, () => start = getter(),
				e => setter((int)Math.Round(start + (endValue - start) * (double)e)));
		}

		// SetOptions(true) makes it change the alpha only.
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color start = default(Color);
			Tweener tweener = null;
			tweener = new Tweener(null, duration, () => start = getter(), e =>
			{
				Color value = Lerp.Of(start, endValue, e);
				if (tweener.alphaOnly)
				{
					Color now = getter();
					now.a = value.a;
					value = now;
				}
				setter(value);
			});
			return tweener;
		}

		// Kills the tweens (not nested in a sequence) whose target or id is the given object; returns how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null) return 0;
			int count = 0;
			foreach (Tween t in playing.ToArray())
			{
				if (!t.active || t.parent != null || !Equals(t.target, targetOrId) && !Equals(t.id, targetOrId)) continue;
				t.Kill(complete);
				count++;
			}
			return count;
		}

		internal static void Register(Tween t)
		{
			if (!hooked)
			{
				hooked = true;
				EngineLoop.BeforeFrame += Update;
			}
			playing.Add(t);
		}

		// Runs a callback; as DOTween's safe mode, an error inside it is reported and play goes on.
		internal static void Call(TweenCallback callback)
		{
			if (callback == null) return;
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e);
			}
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in playing.ToArray())
			{
				if (!t.active || t.parent != null) continue;
				if (t.broken || t.TargetDestroyed)
				{
					t.DoKill();
					continue;
				}
				// As DOTween: a tween whose time does not move this frame (timeScale 0) is not updated, so its OnUpdate does not run.
				if (dt * t.timeScale == 0f) continue;
				try
				{
					t.Goto(t.position + dt * t.timeScale, true);
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween: tween stopped after an error: " + e);
					t.DoKill();
					continue;
				}
				if (t.broken) t.DoKill();
				// Complete: the tween kills itself (a tween without length plays once, even when set to loop).
				else if (t.active && (t.LoopDuration <= 0f || (t.loops >= 0 && t.position >= t.FullDuration))) t.Finish();
			}
			playing.RemoveAll(t => !t.active || t.parent != null);
		}
	}
}
