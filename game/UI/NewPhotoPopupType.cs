/*
 * Two popup variants, outfit and newPhoto; outfit is 0 and the default.
 */
using Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	public enum NewPhotoPopupType {
		outfit,
		newPhoto
	}
}
