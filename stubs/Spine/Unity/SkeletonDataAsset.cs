// Stand-in for spine-unity's Spine.Unity.SkeletonDataAsset: the asset of one Spine art, whose skeleton JSON is read into one shared SkeletonData.
using System;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		[NonSerialized] SkeletonData skeletonData;

		/// <summary>
		/// Reads the data once and keeps it. No asset bundle carries the skeleton JSON here, so the
		/// asset named N reads Resources "Spine/N" (Resources/Spine/N.json) when there is one: the
		/// asset of "CharacterSpine/101.asset", named "101", reads Resources/Spine/101.json. Without
		/// one, the shared Resources/Spine/_default.json stands for it; without that too, every
		/// animation lasts SkeletonData.DefaultDuration and has no event keys.
		/// </summary>
		public SkeletonData GetSkeletonData (bool quiet) {
			if (skeletonData == null) {
				TextAsset json = string.IsNullOrEmpty(name) ? null : Resources.Load<TextAsset>("Spine/" + name);
				if (json == null) json = Resources.Load<TextAsset>("Spine/_default");
				skeletonData = SkeletonData.ReadJson(name, json != null ? json.text : null);
			}
			return skeletonData;
		}
	}
}
