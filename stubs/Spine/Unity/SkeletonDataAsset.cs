// Stand-in for spine-unity's Spine.Unity.SkeletonDataAsset: the asset holding a Spine art's skeleton JSON, read into one shared SkeletonData.
using System;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		/// <summary>The skeleton JSON the Spine editor exported; only animation lengths and event keys are used.</summary>
		public TextAsset skeletonJSON;

		[NonSerialized] SkeletonData skeletonData;

		/// <summary>
		/// Reads the data once and keeps it. With no skeletonJSON set, a TextAsset of the same name as
		/// this asset is looked up in Resources (an asset loaded from "Spine/101" reads
		/// Resources/Spine/101.json when it exists). Without any JSON every animation lasts
		/// SkeletonData.DefaultDuration and has no event keys.
		/// </summary>
		public SkeletonData GetSkeletonData (bool quiet) {
			if (skeletonData == null) {
				TextAsset json = skeletonJSON;
				if (json == null && !string.IsNullOrEmpty(name))
					json = Resources.Load<TextAsset>(name);
				skeletonData = SkeletonData.ReadJson(name, json != null ? json.text : null);
			}
			return skeletonData;
		}
	}
}
