/*
 * Five text states from Showing, 0, through Printing and FullText to Hidden, 4.
 */
using UnityEngine;

namespace UI {
	public enum PrintingState {
		Showing,
		Printing,
		FullText,
		Hiding,
		Hidden
	}
}
