/*
 * Chooses a popup with one button or with two; SingleButton is the default.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	public enum StandartPopupType {
		SingleButton,
		DoubleButton
	}
}
