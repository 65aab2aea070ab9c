/*
 * Texture wrap settings an atlas page may declare, with MirroredRepeat as 0.
 */
namespace Spine {
	public enum TextureWrap { MirroredRepeat, ClampToEdge, Repeat }
}
