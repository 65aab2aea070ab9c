// Stand-in for the Spine runtime's Spine.Attachment and RegionAttachment: named images a slot can show (only the name is kept; nothing is drawn).
namespace Spine {
	public abstract class Attachment {
		protected Attachment (string name) {
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class RegionAttachment : Attachment {
		public RegionAttachment (string name) : base(name) {
		}
	}
}
