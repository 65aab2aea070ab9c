// Stand-in for the Spine runtime's Spine.Bone: a bone of a skeleton instance (no pose is computed).
namespace Spine {
	public class Bone {
	}
}
