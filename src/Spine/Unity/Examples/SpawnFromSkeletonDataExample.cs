/*
 * Spawns count SkeletonAnimation objects from one SkeletonDataAsset, one every 0.125 seconds, each
 * scattered within 6 units of this object. Start is a coroutine that loads the skeleton data,
 * waits one second, then looks up the starting animation once. It reuses that animation for every
 * instance, looping on track 0.
 */
using System.Collections;
using UnityEngine;

namespace Spine.Unity.Examples {
	public class SpawnFromSkeletonDataExample : MonoBehaviour {

		public SkeletonDataAsset skeletonDataAsset;
		[SpineAnimation(dataField: "skeletonDataAsset")]
		public string startingAnimation;
		[Range(0, 100)]
		public int count = 20;

		IEnumerator Start () {
			if (skeletonDataAsset == null) yield break;
			// Loads the skeleton data before the wait; the result is discarded and fetched again
			// below.
			skeletonDataAsset.GetSkeletonData(false);
			yield return new WaitForSeconds(1f);

			Spine.Animation spineAnimation = skeletonDataAsset.GetSkeletonData(false).FindAnimation(startingAnimation);
			for (int i = 0; i < count; i++) {
				SkeletonAnimation sa = SkeletonAnimation.NewSkeletonAnimationGameObject(skeletonDataAsset);
				DoExtraStuff(sa, spineAnimation);
				sa.gameObject.name = i.ToString();
				yield return new WaitForSeconds(0.125f);
			}
		}

		void DoExtraStuff (SkeletonAnimation sa, Spine.Animation spineAnimation) {
			// A random point within radius 6; SetParent with false keeps it as a local offset from
			// this object.
			sa.transform.localPosition = Random.insideUnitCircle * 6;

			sa.transform.SetParent(this.transform, false);
			// When no animation was found the instance stays without one; otherwise
			// Initialize(false) runs before AnimationState is used.
			if (spineAnimation != null) {
				sa.Initialize(false);
				sa.AnimationState.SetAnimation(0, spineAnimation, true);
			}
		}
	}
}
