/*
 * Shows one promotion as a clickable icon with an hh:mm:ss countdown. Init sets the icon from the
 * resource manager and registers the click, which hands the promotion back through the callback.
 * It then starts a one-second repeating tick that refreshes the timer text and, once the
 * promotion's remaining time reaches zero, asks the server to update it. OnDestroy kills the tick.
 */
using System;
using System.Collections;
using DG.Tweening;
using Data;
using Data.Localization;
using Server;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIPromoElement : MonoBehaviour
    {
        [SerializeField]
        private Button mainButton;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text timer;
        [SerializeField]
        private RectTransform mainTransform;

        private PromoInfo info;
        private Action<PromoInfo> callback;
        private int timerValue;
        private Tween timerDelayedCall;
        private bool isRequested = false;

        public void Init(PromoInfo info, Action<PromoInfo> callback)
        {
            this.info = info;
            this.callback = callback;
            isRequested = false;

            // Splits seconds into fields, e.g. 3725 gives 01:02:05: 3725/3600 = 1 hour, 3725/60 =
            // 62 and 62 mod 60 = 2 minutes, 3725 mod 60 = 5 seconds.
            int hours = info.TimeToEnd / 3600;
            int minutes = (info.TimeToEnd / 60)%60;
            int seconds = info.TimeToEnd % 60;

            timerValue = info.TimeToEnd;

            timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);

            mainButton.onClick.AddListener(OnIconClick);

            icon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(info.IconURL).GetResource() as Sprite;
            
            // A one-second delayed call looped without end acts as a repeating tick; the true flag
            // makes it ignore Time.timeScale.
            timerDelayedCall = DOVirtual.DelayedCall(1.0f, UpdateTimer, true).SetLoops(-1, LoopType.Yoyo);
        }

        

        private void OnIconClick()
        {
            if (callback != null)
                callback.Invoke(info);
        }
        
        private IEnumerator DownloadIcon()
        {
            WWW www = new WWW(this.info.IconURL);
            yield return www.isDone;

            Texture2D tex = new Texture2D(1,1);
            www.LoadImageIntoTexture(tex);
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            icon.sprite = sprite;
            
            mainTransform.gameObject.SetActive(true);
        }

        private void UpdateTimer()
        {
            // The tick can outlive the object; Unity's overloaded null check on this catches a
            // destroyed component, and the loop is then killed.
            if (this == null || timer == null)
            {
                timerDelayedCall?.Kill();
                return;
            }
            timerValue--;
            
            int hours = info.TimeToEnd / 3600;
            int minutes = (info.TimeToEnd / 60)%60;
            int seconds = info.TimeToEnd % 60;

            timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);

            // isRequested limits the server request to one per Init, although the tick keeps
            // running after the time runs out.
            if (info.TimeToEnd <= 0 && !isRequested)
            {
                isRequested = true;
                NewServerManager.Instance.UpdatePromo(info.Id, false, null);
            }
        }

        private void OnDestroy()
        {
            timerDelayedCall?.Kill();
        }
    }
}
