/*
 * A popup that fills its title, description and button labels from a StandartPopupInfo passed as
 * the data argument and forwards button clicks to the confirm and cancel callbacks. SingleButton
 * hides the cancel button, while DoubleButton wires it to the cancel callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    [Serializable]
    public class StandartPopupInfo {
        public StandartPopupType Type;
        public string ConfirmButtonText;
        public string CancelButtonText;
        public string TitleText;
        public string DescriptionText;
    }

    public class UIStandartPopup : UIBasePopup {
        [SerializeField]
        Button confirmButton;
        [SerializeField]
        Button cancelButton;
        [SerializeField]
        Button shadowButton;      
        [SerializeField]
        Text titleText;
        [SerializeField]
        Text descriptionText;
        [SerializeField]
        Text confirmText;
        [SerializeField]
        Text cancelText;

        StandartPopupInfo info;

        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null) {
            base.Init(weight, data, confirmCallback, cancelCallback, order);
            // The cast throws InvalidCastException for other data types, and null data makes the
            // text assignments below throw NullReferenceException.
            info = ((StandartPopupInfo)data);
            // Listeners are added on each Init, so initializing one instance twice fires confirm
            // twice per click.
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
            titleText.text = info.TitleText;
            descriptionText.text = info.DescriptionText;
            confirmText.text = info.ConfirmButtonText;
            cancelText.text = info.CancelButtonText;

            switch (info.Type) {
                case (StandartPopupType.SingleButton):
                    cancelButton.gameObject.SetActive(false);
                    break;
                case (StandartPopupType.DoubleButton):
                    cancelButton.onClick.AddListener(OnCancelButtonClick);
                    break;
            }
        }

        private void OnConfirmButtonClick() {
            // Does nothing when no confirm callback was given.
            if (confirmCallback != null) {
                confirmCallback(this);
            }
        }

        private void OnCancelButtonClick() {
            if (cancelCallback != null) {
                cancelCallback(this);
            }
        }
    }
}
