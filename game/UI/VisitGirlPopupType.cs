/*
 * Four visit popup variants; VisitGirl is 0 and the default.
 */
using Data;
using Facebook.Unity.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	public enum VisitGirlPopupType {
		VisitGirl,
		Locked,
		DayTimeLocked,
		NoGirlsAvaliable
	}
}
