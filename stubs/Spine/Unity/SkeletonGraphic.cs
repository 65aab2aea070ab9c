// Stand-in for spine-unity's Spine.Unity.SkeletonGraphic: a Spine art shown as a UI Graphic; it owns a Skeleton and an AnimationState and advances the animations each frame (nothing is drawn).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity {
	public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, IAnimationStateComponent {
		public SkeletonDataAsset skeletonDataAsset;
		public bool initialFlipX;
		/// <summary>Multiplies the frame time the animations advance by.</summary>
		public float timeScale = 1f;

		[NonSerialized] Skeleton skeleton;
		[NonSerialized] AnimationState state;

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		/// <summary>The skeleton instance; asking for it first builds it from skeletonDataAsset when needed.</summary>
		public Skeleton Skeleton {
			get {
				Initialize(false);
				return skeleton;
			}
		}

		/// <summary>The animation state; null until a skeletonDataAsset has been set and initialized.</summary>
		public AnimationState AnimationState {
			get {
				Initialize(false);
				return state;
			}
		}

		/// <summary>Whether the skeleton was built from the data of the current skeletonDataAsset.</summary>
		bool IsValid {
			get { return skeleton != null && skeletonDataAsset != null && skeletonDataAsset.GetSkeletonData(true) == skeleton.data; }
		}

		/// <summary>The name of the animation on track 0, or null.</summary>
		public string AnimationName {
			get {
				TrackEntry entry = state != null ? state.GetCurrent(0) : null;
				return entry != null ? entry.Animation.name : null;
			}
		}

		/// <summary>
		/// Builds a new Skeleton and AnimationState from skeletonDataAsset (handlers added to the old
		/// state are not carried over). Without overwrite nothing happens while IsValid. Without a
		/// skeletonDataAsset nothing happens.
		/// </summary>
		public void Initialize (bool overwrite) {
			if (IsValid && !overwrite) return;
			if (skeletonDataAsset == null) return;
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;
			skeleton = new Skeleton(data);
			state = new AnimationState(data);
		}

		void Awake () {
			if (skeletonDataAsset != null) Initialize(false);
		}

		void Update () {
			if (state == null) return;
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
