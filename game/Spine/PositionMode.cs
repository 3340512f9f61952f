/*
 * Two choices, Fixed or Percent; Fixed is the default.
 */
namespace Spine {
	public enum PositionMode {
		Fixed,
		Percent
	}
}
