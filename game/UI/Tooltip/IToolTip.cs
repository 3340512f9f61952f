/*
 * Components that can be shown as a tooltip implement this one method.
 */
namespace UI.Tooltip {
	public interface IToolTip {
		void Show ();
	}
}
