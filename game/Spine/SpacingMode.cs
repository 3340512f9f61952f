/*
 * Three spacing choices; Length is 0 and the default.
 */
namespace Spine {
	public enum SpacingMode {
		Length,
		Fixed,
		Percent
	}
}
