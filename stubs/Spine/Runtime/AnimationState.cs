// Stand-in for the Spine runtime's Spine.AnimationState and TrackEntry: tracks of animations on virtual time that raise Event and Complete as Spine does (nothing is posed or drawn).
using System;
using System.Collections.Generic;

namespace Spine {
	public class AnimationState {
		public delegate void TrackEntryDelegate (TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate (TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Complete;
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

		/// <summary>Replaces what the track plays.</summary>
		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			if (animation == null) throw new ArgumentNullException("animation");
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
			TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
			while (tracks.Count <= trackIndex) tracks.Add(null);
			tracks[trackIndex] = entry;
			return entry;
		}

		/// <summary>
		/// Advances every track by delta seconds (times TimeScale), raising Event for each key passed
		/// and Complete at the end of each pass (every pass for a looping entry). A non-looping entry
		/// that has completed stays current, holding its last frame, until it is replaced.
		/// </summary>
		public void Update (float delta) {
			delta *= timeScale;
			int count = tracks.Count;
			for (int i = 0; i < count && i < tracks.Count; i++) {
				TrackEntry entry = tracks[i];
				if (entry != null) Advance(entry, delta);
			}
		}

		bool IsCurrent (TrackEntry entry) {
			return entry.trackIndex < tracks.Count && tracks[entry.trackIndex] == entry;
		}

		void Advance (TrackEntry entry, float delta) {
			if (delta <= 0f) return;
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
						if (Event != null) Event(entry, e);
						if (!IsCurrent(entry)) return;
					}
				}
				entry.trackTime = to;
				if (!completes) break;
				if (Complete != null) Complete(entry);
				if (!IsCurrent(entry)) return;
				if (!entry.loop) break;
				from = passEnd;
				if (from >= to) break;
			}
			entry.trackTime = to;
		}
	}

	/// <summary>One animation playing on a track of an AnimationState.</summary>
	public class TrackEntry {
		internal readonly int trackIndex;
		internal readonly Animation animation;
		internal readonly bool loop;
		internal float trackTime;

		internal TrackEntry (int trackIndex, Animation animation, bool loop) {
			this.trackIndex = trackIndex;
			this.animation = animation;
			this.loop = loop;
		}

		public Animation Animation { get { return animation; } }
	}
}
