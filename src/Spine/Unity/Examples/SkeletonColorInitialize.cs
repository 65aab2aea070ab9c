/*
 * Tints a Spine skeleton once at Start: first the whole skeleton with skeletonColor, then each
 * listed slot with its own colour. Without an ISkeletonComponent on the same GameObject it does
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Spine.Unity.Examples {
	public class SkeletonColorInitialize : MonoBehaviour {
		public Color skeletonColor = Color.white;
		public List<SlotSettings> slotSettings = new List<SlotSettings>();

		[Serializable]
		public class SlotSettings {
			[SpineSlot]
			public string slot = string.Empty;
			public Color color = Color.white;
		}

		void Start () {
			ApplySettings();
		}

		void ApplySettings () {
			ISkeletonComponent skeletonComponent = GetComponent<ISkeletonComponent>();
			if (skeletonComponent == null) return;
			Skeleton skeleton = skeletonComponent.Skeleton;
			skeleton.SetColor(this.skeletonColor);
			foreach (SlotSettings slotSetting in this.slotSettings) {
				// A name that FindSlot does not resolve gives null and is skipped.
				Slot slot = skeleton.FindSlot(slotSetting.slot);
				if (slot != null) {
					slot.SetColor(slotSetting.color);
				}
			}
		}
	}
}
