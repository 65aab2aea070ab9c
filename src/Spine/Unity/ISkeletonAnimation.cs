/*
 * Skeleton animation components raise three bone-update events, each passed the component itself,
 * and expose LateUpdate and their Skeleton.
 */
namespace Spine.Unity {
	public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;

		void LateUpdate();
		Skeleton Skeleton { get; }
	}
}
