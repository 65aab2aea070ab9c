/*
 * Path constraint position as a Fixed distance or a Percent of the path; Fixed is 0.
 */
namespace Spine {
	public enum PositionMode { Fixed, Percent }
}
