// Stand-in for the Spine runtime's Spine.Skin: a named set of attachments keyed by slot index and attachment name.
using System.Collections.Generic;

namespace Spine {
	public class Skin {
		readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

		readonly string name;

		public Skin (string name) {
			this.name = name;
		}

		public void AddAttachment (int slotIndex, string name, Attachment attachment) {
			attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
		}

		public override string ToString () {
			return name;
		}
	}
}
