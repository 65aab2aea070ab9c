namespace Spine {
	/// <summary>
	/// Values run from Normal = 0 to Screen = 3, so reordering changes the number each mode maps
	/// to.
	/// </summary>
	public enum BlendMode {
		/// <summary>Normal blending mode. This corresponds to `UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha` in UnityEngine.</summary>
		Normal,
		/// <summary>Additive blending. This corresponds to `UnityEngine.Rendering.BlendMode.One` in UnityEngine.</summary>
		Additive,
		/// <summary>Multiply blending. This corresponds to `UnityEngine.Rendering.BlendMode.DstColor` in UnityEngine.</summary>
		Multiply,
		/// <summary>Screen blending. This corresponds to `UnityEngine.Rendering.BlendMode.OneMinusDstColor` in UnityEngine.</summary>
		Screen
	}
}
