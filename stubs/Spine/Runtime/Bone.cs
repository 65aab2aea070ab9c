// Stand-in for the Spine runtime's Spine.Bone: a named bone of a skeleton instance (no pose is computed).
namespace Spine {
	public class Bone {
		internal readonly string name;

		public Bone (string name) {
			this.name = name;
		}

		public override string ToString () {
			return name;
		}
	}
}
