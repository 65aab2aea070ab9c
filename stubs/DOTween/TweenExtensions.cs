// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions (SetEase, SetLoops, OnUpdate, SetOptions,
// SetTarget, SetId, Sequence building) and TweenExtensions (Kill, Complete, IsPlaying). As in DOTween they are
// extension methods, so a call on a null tween does nothing.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null) t.ease = ease;
			return t;
		}

		// -1 loops forever; 0 counts as 1.
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t != null) t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null) t.loopType = loopType;
			return t.SetLoops(loops);
		}

		// The object the tween belongs to: DOTween.Kill(target) finds it by that.
		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null) t.target = target;
			return t;
		}

		// An id that DOTween.Kill(id) finds the tween by.
		public static T SetId<T>(this T t, object id) where T : Tween
		{
			if (t != null) t.id = id;
			return t;
		}

		// Called every time the tween moves.
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null) t.onUpdate = action;
			return t;
		}

		// For a colour tween: true changes the alpha only.
		public static Tweener SetOptions(this Tweener t, bool alphaOnly)
		{
			if (t != null) t.alphaOnly = alphaOnly;
			return t;
		}

		// Adds the tween at the end of the sequence.
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null) s.Add(s.Length, t);
			return s;
		}

		// Adds the tween at the start of the last tween, callback or interval added.
		public static Sequence Join(this Sequence s, Tween t)
		{
			if (s != null) s.Add(s.LastAt, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s != null) s.AddInterval(interval);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null) s.AddCallback(s.Length, callback);
			return s;
		}

		// Runs the callback at the very start of the sequence.
		public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null) s.AddCallback(0f, callback);
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			if (s != null) s.AddCallback(atPosition, callback);
			return s;
		}
	}

	public static class TweenExtensions
	{
		// Stops the tween for good; with complete it first jumps to its end. A tween nested in a
		// sequence is killed only with its sequence.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active || t.parent != null) return;
			if (complete) t.DoComplete(false);
			t.DoKill();
		}

		// Jumps to the end (not for tweens that loop forever) and ends the tween; withCallbacks runs
		// the sequence callbacks that are skipped over.
		public static void Complete(this Tween t, bool withCallbacks = false)
		{
			if (t != null) t.DoComplete(withCallbacks);
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active;
		}
	}
}
