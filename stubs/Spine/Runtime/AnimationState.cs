// Stand-in for the Spine runtime's Spine.AnimationState and TrackEntry: tracks of animations on virtual time that raise Start, Event, Complete and End as Spine does (nothing is posed or drawn).
using System;
using System.Collections.Generic;

namespace Spine {
	public class AnimationState {
		public delegate void TrackEntryDelegate (TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate (TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Start, End, Complete;
		public event TrackEntryEventDelegate Event;

		const float Epsilon = 1e-4f;

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		float timeScale = 1f;

		public AnimationState (SkeletonData data) {
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
		}

		/// <summary>Multiplies the time every track advances by; 0 holds all tracks.</summary>
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		/// <summary>The entry playing on the track, or null.</summary>
		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			Animation animation = data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return SetAnimation(trackIndex, animation, loop);
		}

		/// <summary>
		/// Replaces what the track plays (and drops what was queued on it): the old entry gets End,
		/// the new one Start, both at once.
		/// </summary>
		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
			Animation animation = data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return AddAnimation(trackIndex, animation, loop, delay);
		}

		/// <summary>
		/// Queues the animation after the last one on the track. It starts once the one before has
		/// played delay seconds; a delay of 0 or less counts from the end of the one before (the end of
		/// its current pass when it loops). On an empty track it starts after delay seconds.
		/// </summary>
		public TrackEntry AddAnimation (int trackIndex, Animation animation, bool loop, float delay) {
			if (animation == null) throw new ArgumentNullException("animation");
			TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) {
				entry.delay = Math.Max(0f, delay);
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			if (delay <= 0f) {
				float duration = last.animation.duration;
				if (last.loop)
					delay += duration * (1 + (int)(Math.Max(0f, last.trackTime) / duration));
				else
					delay += Math.Max(duration, last.trackTime);
			}
			entry.delay = delay;
			last.next = entry;
			return entry;
		}

		void SetCurrent (int trackIndex, TrackEntry entry) {
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry old = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (old != null) {
				old.next = null;
				OnEnd(old);
			}
			// A handler of End may already have replaced the entry again.
			if (tracks[trackIndex] == entry) OnStart(entry);
		}

		/// <summary>
		/// Advances every track by delta seconds (times TimeScale and each entry's TimeScale), raising
		/// Event for each key passed, Complete at the end of each pass (every pass for a looping
		/// entry), and moving on to a queued entry when its delay is reached. A non-looping entry that
		/// has completed stays current, holding its last frame, until it is replaced or cleared.
		/// </summary>
		public void Update (float delta) {
			delta *= timeScale;
			int count = tracks.Count;
			for (int i = 0; i < count && i < tracks.Count; i++) {
				TrackEntry entry = tracks[i];
				if (entry != null) Advance(entry, delta * entry.timeScale);
			}
		}

		bool IsCurrent (TrackEntry entry) {
			return entry.trackIndex < tracks.Count && tracks[entry.trackIndex] == entry;
		}

		void Advance (TrackEntry entry, float delta) {
			if (delta <= 0f) return;
			if (entry.delay > 0f) {
				entry.delay -= delta;
				if (entry.delay > 0f) return;
				delta = -entry.delay;
				entry.delay = 0f;
			}
			float duration = entry.animation.duration;
			float from = entry.trackTime, to = from + delta;
			// One pass at a time, so keys and completions are raised in order even across passes.
			for (int pass = 0; pass < 10000; pass++) {
				float passStart = entry.loop ? (float)Math.Floor((from + Epsilon) / duration) * duration : 0f;
				if (!entry.loop && from >= duration) break;
				float passEnd = passStart + duration;
				// Frame times summed in float fall a hair short of round marks; within Epsilon counts
				// as reached, and the time is moved on to the mark.
				bool completes = to + Epsilon >= passEnd;
				if (completes && to < passEnd) to = passEnd;
				float localFrom = from - passStart, localTo = (completes ? passEnd : to) - passStart;
				foreach (Event e in entry.animation.events.ToArray()) {
					bool after = localFrom <= 0f ? e.time >= 0f : e.time >= localFrom + Epsilon;
					if (after && (completes ? e.time <= localTo : e.time < localTo + Epsilon)) {
						OnEvent(entry, e);
						if (!IsCurrent(entry)) return;
					}
				}
				entry.trackTime = to;
				if (!completes) break;
				OnComplete(entry);
				if (!IsCurrent(entry)) return;
				if (!entry.loop) break;
				from = passEnd;
				if (from >= to) break;
			}
			entry.trackTime = to;
			TrackEntry next = entry.next;
			if (next != null && entry.trackTime >= next.delay) {
				next.delay = 0f;
				SetCurrent(entry.trackIndex, next);
			}
		}

		void OnStart (TrackEntry entry) {
			entry.RaiseStart();
			if (Start != null) Start(entry);
		}

		void OnEnd (TrackEntry entry) {
			entry.RaiseEnd();
			if (End != null) End(entry);
		}

		void OnComplete (TrackEntry entry) {
			entry.RaiseComplete();
			if (Complete != null) Complete(entry);
		}

		void OnEvent (TrackEntry entry, Event e) {
			entry.RaiseEvent(e);
			if (Event != null) Event(entry, e);
		}
	}

	/// <summary>One animation playing (or queued) on a track of an AnimationState.</summary>
	public class TrackEntry {
		internal readonly int trackIndex;
		internal readonly Animation animation;
		internal bool loop;
		internal float timeScale = 1f, trackTime, delay;
		internal TrackEntry next;

		public event AnimationState.TrackEntryDelegate Start, End, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		internal TrackEntry (int trackIndex, Animation animation, bool loop) {
			this.trackIndex = trackIndex;
			this.animation = animation;
			this.loop = loop;
		}

		public Animation Animation { get { return animation; } }
		public int TrackIndex { get { return trackIndex; } }
		public bool Loop { get { return loop; } set { loop = value; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		internal void RaiseStart () { if (Start != null) Start(this); }
		internal void RaiseEnd () { if (End != null) End(this); }
		internal void RaiseComplete () { if (Complete != null) Complete(this); }
		internal void RaiseEvent (Event e) { if (Event != null) Event(this, e); }

		public override string ToString () {
			return animation == null ? "<none>" : animation.name;
		}
	}
}
