/*
 * Three button states; NotSelected is 0 and the default.
 */
using UnityEngine;

namespace UI {
	public enum MenuButtonState {
		NotSelected,
		Selected,
		Inactive
	}
}
