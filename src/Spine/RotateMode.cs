/*
 * Path constraint rotation modes: Tangent follows the path, and Chain and ChainScale follow the
 * bone chain.
 */
namespace Spine {
	public enum RotateMode { Tangent, Chain, ChainScale }
}
