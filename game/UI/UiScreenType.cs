/*
 * Screen kinds, None 0 and UIMainMenu 1; None is the default.
 */
using Data;
using UnityEngine;
using UnityEngine.Events;

namespace UI {
	public enum UiScreenType {
		None,
		UIMainMenu
	}
}
