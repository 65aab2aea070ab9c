/*
 * Exposes a component's SkeletonDataAsset and its Skeleton, both read-only.
 */
namespace Spine.Unity {
	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
