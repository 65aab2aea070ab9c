// Stand-in for DOTween's DG.Tweening.Sequence: tweens and callbacks placed on one timeline that
// plays as a single tween (loops, Yoyo, timeScale, Kill and Complete act on the whole).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float at;				// start on the timeline
			public int order;				// order of adding (ties keep it)
			public Tween tween;				// a nested tween, or
			public TweenCallback callback;	// a callback
			public bool applied;			// the tween has been reached (and has its start values)
			public float local;				// the nested tween's own time
			public bool fired;				// the callback ran in this pass
		}

		readonly List<Item> items = new List<Item>();
		float duration;		// one loop
		float lastAt;		// start of the last thing added (Join puts the next one there)
		float local;		// the time shown inside the current loop
		bool sorted = true;
		bool shown;			// rendered once (a sequence without length plays only once)

		internal Sequence()
		{
			ease = Ease.Linear;
			DOTween.Register(this);
		}

		internal override float LoopDuration
		{
			get { return duration; }
		}

		internal float Length
		{
			get { return duration; }
		}

		internal float LastAt
		{
			get { return lastAt; }
		}

		internal void Add(float at, Tween t)
		{
			// Once the sequence has started playing nothing more can be added (DOTween refuses it too).
			if (shown) return;
			// A tween that is killed, or already nested in a sequence, cannot be added (DOTween refuses it too).
			if (t == null || !t.active || t.parent != null || t == this) return;
			t.parent = this;
			AddItem(new Item { at = at, tween = t });
			duration = Math.Max(duration, at + t.FullDuration);
		}

		internal void AddCallback(float at, TweenCallback callback)
		{
			if (callback == null || shown) return;
			AddItem(new Item { at = at, callback = callback });
			duration = Math.Max(duration, at);
		}

		internal void AddInterval(float interval)
		{
			if (shown) return;
			lastAt = duration;
			duration += Math.Max(0f, interval);
		}

		void AddItem(Item item)
		{
			if (item.at < 0f) item.at = 0f;
			item.order = items.Count;
			items.Add(item);
			lastAt = item.at;
			sorted = false;
		}

		internal override void Goto(float to, bool withCallbacks)
		{
			if (duration <= 0f)
			{
				// Nothing takes time: everything happens at once, the first time.
				position = to;
				if (!shown) Render(0f, withCallbacks);
				if (active) DOTween.Call(onUpdate);
				return;
			}
			Split(position, out int fromLoop, out float _);
			Split(to, out int toLoop, out float toInLoop);
			// Far jumps skip whole pairs of loops (a Yoyo pair ends where it began).
			if (toLoop - fromLoop > 64) fromLoop += (toLoop - fromLoop - 2) / 2 * 2;
			while (fromLoop < toLoop)
			{
				// Finish the loop, then start the next: Restart rewinds, Yoyo turns back.
				Render(Shown(fromLoop, duration), withCallbacks);
				if (!active) return;
				fromLoop++;
				if (loopType == LoopType.Restart) RewindItems();
			}
			position = to;
			Render(Shown(toLoop, toInLoop), withCallbacks);
			if (active) DOTween.Call(onUpdate);
		}

		internal override void Rewind()
		{
			position = 0f;
			RewindItems();
		}

		internal override void DoKill()
		{
			base.DoKill();
			foreach (Item item in items)
				if (item.tween != null) item.tween.DoKill();
		}

		void RewindItems()
		{
			Sort();
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Item item = items[i];
				if (item.tween != null && item.applied) item.tween.Rewind();
				item.applied = false;
				item.local = 0f;
				item.fired = false;
			}
			local = 0f;
		}

		// Shows the timeline at the given time inside a loop: nested tweens move in time order
		// (backwards in reverse order), callbacks run when the time passes them going forwards.
		void Render(float to, bool withCallbacks)
		{
			shown = true;
			if (duration > 0f && ease != Ease.Linear)
				to = Math.Min(duration, Math.Max(0f, duration * EaseCurves.Evaluate(ease, to / duration)));
			Sort();
			bool forward = to >= local;
			local = to;
			if (forward)
			{
				for (int i = 0; i < items.Count; i++)
				{
					Item item = items[i];
					if (to < item.at) continue;
					if (item.tween == null)
					{
						if (item.fired) continue;
						item.fired = true;
						if (withCallbacks) DOTween.Call(item.callback);
					}
					else
					{
						float t = Math.Min(to - item.at, item.tween.FullDuration);
						if (item.applied && t == item.local) continue;
						item.applied = true;
						item.local = t;
						item.tween.Goto(t, withCallbacks);
						if (t >= item.tween.FullDuration) DOTween.Call(item.tween.onComplete);
					}
					if (!active) return;
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0; i--)
				{
					Item item = items[i];
					if (item.tween == null)
					{
						if (to < item.at) item.fired = false;
					}
					else if (item.applied)
					{
						if (to < item.at)
						{
							item.applied = false;
							item.local = 0f;
							item.tween.Rewind();
						}
						else
						{
							float t = Math.Min(to - item.at, item.tween.FullDuration);
							if (t == item.local) continue;
							item.local = t;
							item.tween.Goto(t, withCallbacks);
						}
					}
					if (!active) return;
				}
			}
		}

		void Sort()
		{
			if (sorted) return;
			items.Sort((a, b) => a.at != b.at ? a.at.CompareTo(b.at) : a.order.CompareTo(b.order));
			sorted = true;
		}
	}
}
