/*
 * Shows a popup that promotes another app. The open button reports confirm and then opens a store
 * page through the platform URL handler. The close button also goes to the confirm callback stored
 * at Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIPolPopup : UIBasePopup
    {
        private Action<UIBasePopup> callback;

        [SerializeField]
        private Image shadow;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button openButton;

        /// <summary>
        /// Store page address opened by the open button; its query carries referral parameters.
        /// </summary>
        private string store = "https://play.google.com/store/apps/details?id=com.Lantevo.Saga&referrer=utm_campaign%3Dpassionpuzzle%26utm_medium%3Dpopup";

        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);

            callback = confirmCallback;

            closeButton.onClick.AddListener(OnCloseButtonClick);
            openButton.onClick.AddListener(OnOpenButtonClick);
        }

        private void OnOpenButtonClick()
        {
            // The callback runs before the URL is opened, and a null callback is skipped.
            if (callback != null)
                callback(this);

            Application.OpenURL(store);
        }

        private void OnCloseButtonClick()
        {
            if (callback != null)
                callback(this);
        }
    }
}
