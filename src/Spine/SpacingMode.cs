/*
 * Path constraint spacing between bones: by bone Length, a Fixed distance or a Percent of the
 * path.
 */
namespace Spine {
	public enum SpacingMode { Length, Fixed, Percent }
}
