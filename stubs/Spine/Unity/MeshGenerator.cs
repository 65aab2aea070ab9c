// Stand-in for spine-unity's Spine.Unity.MeshGenerator, named by MeshGeneratorBuffers in src/Spine/Unity/MeshGenerator.cs (no mesh is generated here).
namespace Spine.Unity {
	public class MeshGenerator {
	}
}
