// Stand-in for spine-unity's Spine.Unity.SkeletonAnimation: a Spine art in the scene (not UI); it owns a Skeleton and an AnimationState and advances the animations each frame (nothing is drawn).
using System;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonAnimation : MonoBehaviour, ISkeletonComponent, IAnimationStateComponent {
		public SkeletonDataAsset skeletonDataAsset;
		/// <summary>Multiplies the frame time the animations advance by.</summary>
		public float timeScale = 1f;

		[NonSerialized] Skeleton skeleton;
		[NonSerialized] AnimationState state;

		/// <summary>A new GameObject "New Spine GameObject" carrying a SkeletonAnimation built from the asset.</summary>
		public static SkeletonAnimation NewSkeletonAnimationGameObject (SkeletonDataAsset skeletonDataAsset) {
			GameObject go = new GameObject("New Spine GameObject");
			SkeletonAnimation skeletonAnimation = go.AddComponent<SkeletonAnimation>();
			skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
			skeletonAnimation.Initialize(false);
			return skeletonAnimation;
		}

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		public Skeleton Skeleton {
			get {
				Initialize(false);
				return skeleton;
			}
		}

		public AnimationState AnimationState {
			get {
				Initialize(false);
				return state;
			}
		}

		bool IsValid {
			get { return skeleton != null && skeletonDataAsset != null && skeletonDataAsset.GetSkeletonData(true) == skeleton.data; }
		}

		/// <summary>As SkeletonGraphic.Initialize.</summary>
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
