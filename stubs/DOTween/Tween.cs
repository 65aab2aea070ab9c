// Stand-in for DOTween's DG.Tweening.Tween and Tweener: a tween's settings and its playback on the
// engine's virtual time (DOTween moves it, see DOTween.cs).
using System;

namespace DG.Tweening
{
	public abstract class Tween
	{
		// Speed of this tween (1 = normal).
		public float timeScale = 1f;
		// Called once when the tween reaches its end.
		public TweenCallback onComplete;

		internal object target;				// what the shortcut animates (safe mode kills the tween once it is destroyed)
		internal object id;					// set by SetId
		internal Ease ease;
		internal int loops = 1;				// -1: forever
		internal LoopType loopType = LoopType.Restart;
		internal TweenCallback onUpdate;
		internal Sequence parent;			// the sequence this tween is nested in
		internal bool active = true;		// false once killed (or completed: tweens kill themselves at the end)
		internal bool broken;				// a getter or setter threw: the tween stops (safe mode)
		internal float position;			// time played, over all loops

		// Length of one loop.
		internal abstract float LoopDuration { get; }

		// Moves the tween to the given time (counted over all loops) and shows it there.
		internal abstract void Goto(float to, bool withCallbacks);

		// Puts the animated values back to their start values.
		internal abstract void Rewind();

		// A tween nested in a sequence plays its loops once even when set to loop forever.
		internal int PlayedLoops
		{
			get { return loops < 0 && parent != null ? 1 : loops; }
		}

		internal float FullDuration
		{
			get { return PlayedLoops < 0 ? float.PositiveInfinity : LoopDuration * PlayedLoops; }
		}

		internal bool TargetDestroyed
		{
			get { return target is UnityEngine.Object o && o == null; }
		}

		// Splits a time over all loops into the loop index and the time inside that loop.
		internal void Split(float time, out int loop, out float inLoop)
		{
			float d = LoopDuration;
			int n = PlayedLoops;
			if (d <= 0f) { loop = 0; inLoop = 0f; return; }
			if (n > 0 && time >= d * n) { loop = n - 1; inLoop = d; return; }
			loop = (int)Math.Floor(time / d);
			inLoop = time - loop * d;
		}

		// The time inside a loop as shown: Yoyo plays every other loop backwards.
		internal float Shown(int loop, float inLoop)
		{
			return loopType == LoopType.Yoyo && (loop & 1) == 1 ? LoopDuration - inLoop : inLoop;
		}

		// Goes to the end of the last loop (endless tweens cannot complete), then ends the tween.
		internal void DoComplete(bool withCallbacks)
		{
			if (!active || parent != null || loops < 0) return;
			Goto(FullDuration, withCallbacks);
			if (active) Finish();
		}

		// The end is reached: OnComplete runs and the tween kills itself (DOTween's autoKill).
		internal void Finish()
		{
			DoKill();
			DOTween.Call(onComplete);
		}

		internal virtual void DoKill()
		{
			active = false;
		}
	}

	// A tween of one value from its value at start to an end value.
	public class Tweener : Tween
	{
		readonly float duration;
		readonly Action capture;			// reads the start values
		readonly Action<float> render;		// writes the value for an eased progress (0 = start, 1 = end)
		bool started;
		internal bool alphaOnly;			// SetOptions(true) on a colour tween

		internal Tweener(object target, float duration, Action capture, Action<float> render)
		{
			this.target = target;
			this.duration = duration < 0f ? 0f : duration;
			this.capture = capture;
			this.render = render;
			ease = Ease.OutQuad;
			DOTween.Register(this);
		}

		internal override float LoopDuration
		{
			get { return duration; }
		}

		internal override void Goto(float to, bool withCallbacks)
		{
			position = to;
			float progress = 1f;
			if (duration > 0f)
			{
				Split(to, out int loop, out float inLoop);
				progress = Shown(loop, inLoop) / duration;
			}
			Render(EaseCurves.Evaluate(ease, progress));
		}

		internal override void Rewind()
		{
			position = 0f;
			if (started) Render(0f);
		}

		void Render(float eased)
		{
			if (broken || TargetDestroyed) return;
			try
			{
				if (!started)
				{
					started = true;
					capture();
				}
				render(eased);
			}
			catch (Exception e)
			{
				// As DOTween's safe mode: a missing target stops the tween instead of the frame.
				broken = true;
				UnityEngine.Debug.LogWarning("DOTween: tween stopped, its target or value failed: " + e.Message);
				return;
			}
			DOTween.Call(onUpdate);
		}
	}
}
