// Stand-in for the Spine runtime's Spine.Slot: a slot of a skeleton instance with its tint and the attachment it shows.
namespace Spine {
	public class Slot {
		internal float r = 1, g = 1, b = 1, a = 1;

		/// <summary>What the slot shows on this skeleton instance; null shows nothing.</summary>
		public Attachment Attachment { get; set; }
	}
}
