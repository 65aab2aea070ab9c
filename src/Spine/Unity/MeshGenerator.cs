/*
 * Bundles vertex positions, UVs and colors with a vertex count and the generator for
 * MeshGeneratorDelegate callbacks. The struct is copied by value, but its arrays are shared
 * references.
 */
using UnityEngine;

namespace Spine.Unity {
	public struct MeshGeneratorBuffers {
		public int vertexCount;
		public Vector3[] vertexBuffer;
		public Vector2[] uvBuffer;
		public Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}

	public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
}
