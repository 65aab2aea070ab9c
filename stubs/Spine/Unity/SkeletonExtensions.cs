// Stand-in for spine-unity's Spine.Unity.SkeletonExtensions: Unity Color helpers on Skeleton and Slot.
using UnityEngine;

namespace Spine.Unity {
	public static class SkeletonExtensions {
		public static void SetColor (this Skeleton skeleton, Color color) {
			skeleton.r = color.r;
			skeleton.g = color.g;
			skeleton.b = color.b;
			skeleton.a = color.a;
		}

		public static void SetColor (this Slot slot, Color color) {
			slot.r = color.r;
			slot.g = color.g;
			slot.b = color.b;
			slot.a = color.a;
		}
	}
}
