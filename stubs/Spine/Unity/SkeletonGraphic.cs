// Stand-in for spine-unity's Spine.Unity.SkeletonGraphic: a Spine art shown as a UI Graphic; it owns a Skeleton and an AnimationState and advances the animations each frame (nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity {
	public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, IAnimationStateComponent {
		public SkeletonDataAsset skeletonDataAsset;
		public bool initialFlipX;
		/// <summary>Multiplies the frame time the animations advance by.</summary>
		public float timeScale = 1f;

		readonly SkeletonInstance instance = new SkeletonInstance();

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

		/// <summary>The skeleton instance; asking for it first builds it from skeletonDataAsset when needed.</summary>
		public Skeleton Skeleton {
			get {
				Initialize(false);
				return instance.skeleton;
			}
		}

		/// <summary>The animation state, built as Skeleton is; null without a skeletonDataAsset.</summary>
		public AnimationState AnimationState {
			get {
				Initialize(false);
				return instance.state;
			}
		}

		/// <summary>The name of the animation on track 0, or null.</summary>
		public string AnimationName {
			get {
				TrackEntry entry = instance.state != null ? instance.state.GetCurrent(0) : null;
				return entry != null ? entry.Animation.name : null;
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
			instance.Update(Time.deltaTime * timeScale);
		}
	}
}
