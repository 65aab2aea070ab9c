// Stand-in for the Spine runtime's Spine.Animation: a named animation with a length and the events keyed on its timeline (no bone timelines; nothing is drawn).
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		internal string name;
		/// <summary>Seconds one pass takes; always above zero, so a loop advances.</summary>
		internal float duration;
		/// <summary>Event keys sorted by time, read from the skeleton JSON when there is one.</summary>
		internal readonly List<Event> events = new List<Event>();

		public Animation (string name, float duration) {
			this.name = name;
			this.duration = duration;
		}

		public string Name { get { return name; } }
	}
}
