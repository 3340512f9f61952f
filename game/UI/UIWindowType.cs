/*
 * Window kinds, Main 0 and Additional 1; Main is the default.
 */
namespace UI {
	public enum UIWindowType {
		Main = 0,
		Additional = 1,
	}
}
