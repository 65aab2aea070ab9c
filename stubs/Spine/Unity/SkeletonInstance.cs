// Stand-in part of spine-unity: the Skeleton and AnimationState that SkeletonAnimation and SkeletonGraphic each own, built from their SkeletonDataAsset and advanced each frame (nothing is drawn).
namespace Spine.Unity {
	internal class SkeletonInstance {
		internal Skeleton skeleton;
		internal AnimationState state;

		/// <summary>
		/// Builds a new Skeleton and AnimationState from the asset's data (handlers added to the old
		/// state are not carried over). Without overwrite nothing happens while they were built from
		/// that data already. Without an asset nothing happens.
		/// </summary>
		internal void Initialize (SkeletonDataAsset asset, bool overwrite) {
			if (asset == null) return;
			SkeletonData data = asset.GetSkeletonData(false);
			if (skeleton != null && skeleton.data == data && !overwrite) return;
			skeleton = new Skeleton(data);
			state = new AnimationState(data);
		}

		internal void Update (float delta) {
			if (state != null) state.Update(delta);
		}
	}
}
