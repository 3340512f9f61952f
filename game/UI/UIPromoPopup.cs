/*
 * Shows a promotional offer from a PromoInfo: localized title and description, an image loaded by
 * resource key, a one-time-offer badge for new packs and an HH:MM:SS countdown. Init draws the
 * starting time and then starts a looping DOTween delayed call that drives UpdateTimer. OnDestroy
 * kills that tween. Confirm reports confirm, while close and the shadow both report cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using DG.Tweening;
using Data.Localization;
using System;
using Core;

namespace UI
{
    public class UIPromoPopup : UIBasePopup
    {
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button shadowButton;
        [SerializeField] private Text title;
        [SerializeField] private Text description;
        [SerializeField] private Image image;
        [SerializeField] private Text timer;
        [SerializeField] private Image oneTimeOffer;
        
        private PromoInfo info;
        private int timerValue;
        private Tween call;
        private ShopPackInfo shopPack;

        public override void Init (int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init (weight, data, confirmCallback, cancelCallback, order);

            info = (PromoInfo)data;

            // TimeToEnd is in seconds. Example: 3725 gives 1 h, 2 min, 5 s, shown as 01:02:05.
            // Hours do not wrap at 24, so 90000 shows 25:00:00.
            var timeH = info.TimeToEnd / 60 / 60;
            var timeM = (info.TimeToEnd / 60) % 60;
            var timeS = (info.TimeToEnd) % 60;
            // timerValue holds the remaining seconds that UpdateTimer counts down; it is never
            // read back from info after this.
            timerValue = info.TimeToEnd;

            timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeH, timeM, timeS);

            // The badge is set in both branches, so its visibility always follows the promo type.
            if (info.Type == PromoType.NewPack)
            {
                oneTimeOffer.gameObject.SetActive(true);
            }
            else
            {
                oneTimeOffer.gameObject.SetActive(false);
            }

            title.text = Singleton<LocalizationManager>.Instance.GetLocalizedText (info.TitleKey);
            description.text = Singleton<LocalizationManager>.Instance.GetLocalizedText (info.DescriptionKey);
            confirmButton.onClick.AddListener (OnConfirmButtonButtonClick);
            closeButton.onClick.AddListener (OnCancelButtonClick);
            shadowButton.onClick.AddListener (OnCancelButtonClick);

            // ImageURL is used as a ResourceManager key, and the loaded resource must be a Sprite
            // for this cast to succeed.
            image.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(info.ImageURL).GetResource();

            // A one-second delayed call looped without end ticks the timer about once per second.
            // It keeps running until the popup is destroyed.
            call = DOVirtual.DelayedCall(1f, UpdateTimer)
                .SetLoops(-1, LoopType.Yoyo);
        }

        private void UpdateTimer()
        {
            // Each tick removes exactly one second, whatever time has really passed, down to zero.
            timerValue = Math.Max(timerValue - 1, 0);

            // Uses the same split as Init. Once the time reaches zero, the label stays at 00:00:00
            // while the tween keeps calling.
            var timeH = timerValue / 60 / 60;
            var timeM = (timerValue / 60) % 60;
            var timeS = (timerValue) % 60;

            timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeH, timeM, timeS);
        }

        private void OnConfirmButtonButtonClick ()
        {
            if (confirmCallback != null)
                confirmCallback (this);
        }

        private void OnCancelButtonClick ()
        {
            if (cancelCallback != null)
                cancelCallback (this);
        }

        private void OnDestroy()
        {
            // Kill(false) stops the endless tween without completing it, so UpdateTimer is no
            // longer called on this destroyed popup.
            if (call != null)
                call.Kill(false);
        }
    }
}
