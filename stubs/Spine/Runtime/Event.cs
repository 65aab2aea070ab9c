// Stand-in for the Spine runtime's Spine.Event and Spine.EventData: a named key on an animation's timeline, raised through AnimationState.Event.
namespace Spine {
	public class EventData {
		internal string name;

		public EventData (string name) {
			this.name = name;
		}

		public string Name { get { return name; } }
	}

	public class Event {
		internal readonly EventData data;
		/// <summary>Seconds from the start of the animation.</summary>
		internal readonly float time;

		public Event (float time, EventData data) {
			this.time = time;
			this.data = data;
		}

		public EventData Data { get { return data; } }
	}
}
