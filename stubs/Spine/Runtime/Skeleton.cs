// Stand-in for the Spine runtime's Spine.Skeleton: one instance of a SkeletonData with its own bones, slots and tint.
using System.Collections.Generic;

namespace Spine {
	public class Skeleton {
		internal readonly SkeletonData data;
		readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
		readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
		internal float r = 1, g = 1, b = 1, a = 1;

		public Skeleton (SkeletonData data) {
			this.data = data;
		}

		/// <summary>
		/// The art's bone list is not read, so every name the code asks for is taken as a bone of the
		/// art (the real data had it); an empty name finds nothing.
		/// </summary>
		public Bone FindBone (string boneName) {
			if (string.IsNullOrEmpty(boneName)) return null;
			Bone bone;
			if (!bones.TryGetValue(boneName, out bone)) {
				bone = new Bone();
				bones[boneName] = bone;
			}
			return bone;
		}

		/// <summary>As FindBone: the slot is made on first ask and kept for this instance.</summary>
		public Slot FindSlot (string slotName) {
			if (string.IsNullOrEmpty(slotName)) return null;
			Slot slot;
			if (!slots.TryGetValue(slotName, out slot)) {
				slot = new Slot();
				slots[slotName] = slot;
			}
			return slot;
		}
	}
}
