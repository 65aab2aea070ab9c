// Stand-in for the Spine runtime's Spine.Slot: a named slot of a skeleton instance with its tint and the attachment it shows.
namespace Spine {
	public class Slot {
		internal readonly string name;
		internal float r = 1, g = 1, b = 1, a = 1;

		public Slot (string name) {
			this.name = name;
		}

		/// <summary>What the slot shows on this skeleton instance; null shows nothing.</summary>
		public Attachment Attachment { get; set; }

		public override string ToString () {
			return name;
		}
	}
}
