/*
 * Animation states; None is 0, so a default value means no animation.
 */
namespace UI {
	public enum UIAnimationType {
		None,
		Showing,
		Closing,
		Changing
	}
}
