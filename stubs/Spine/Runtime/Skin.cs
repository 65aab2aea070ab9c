// Stand-in for the Spine runtime's Spine.Skin: a set of attachments keyed by slot index and attachment name.
using System.Collections.Generic;

namespace Spine {
	public class Skin {
		readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

		public void AddAttachment (int slotIndex, string name, Attachment attachment) {
			attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
		}
	}
}
