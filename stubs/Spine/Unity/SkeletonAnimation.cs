// Stand-in for spine-unity's Spine.Unity.SkeletonAnimation: a Spine art in the scene (not UI); it owns a Skeleton and an AnimationState and advances the animations each frame (nothing is drawn).
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonAnimation : MonoBehaviour, ISkeletonComponent, IAnimationStateComponent {
		public SkeletonDataAsset skeletonDataAsset;

		readonly SkeletonInstance instance = new SkeletonInstance();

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
				return instance.skeleton;
			}
		}

		public AnimationState AnimationState {
			get {
				Initialize(false);
				return instance.state;
			}
		}

		/// <summary>As SkeletonInstance.Initialize.</summary>
		public void Initialize (bool overwrite) {
			instance.Initialize(skeletonDataAsset, overwrite);
		}

		void Awake () {
			Initialize(false);
		}

		void Update () {
			instance.Update(Time.deltaTime);
		}
	}
}
