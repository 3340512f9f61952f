/*
 * Shows an event icon with a countdown. Init formats the time left, routes clicks to the caller's
 * callback, loads the icon and starts a one-second ticker. The ticker redraws the timer and hides
 * the element once no time is left. Destroying the element kills the ticker.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Data;

public class UIEventElement : MonoBehaviour
{
    [SerializeField]
    private Button mainButton;

    [SerializeField]
    private Image icon;
    
    [SerializeField]
    private Text timer;

    [SerializeField]
    private RectTransform mainTransform;

    private EventInfo info;
    private Action<EventInfo> callback;
    private int timerValue;
    private Tween timerDelayedCall;
    bool isRequested;

    public void Init(EventInfo info, Action<EventInfo> callback)
    {
        this.info = info;
        this.callback = callback;
        this.isRequested = false;

        // Splits seconds into hours, minutes and seconds, so 3725 gives 01:02:05. Hours do not
        // wrap, so 90000 gives 25:00:00.
        int h = info.TimeToEnd / 3600;
        int m = (info.TimeToEnd / 60) % 60;
        int s = info.TimeToEnd % 60;

        timerValue = info.TimeToEnd;
        timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);

        // Adds a listener on every call, so Init is meant to run once per element.
        mainButton.onClick.AddListener(OnIconClick);

        icon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(info.IconURL).GetResource();

        // A one-second delayed call looped without end acts as a repeating ticker, independent of
        // frame rate.
        timerDelayedCall = DOVirtual.DelayedCall(1f, UpdateTimer).SetLoops(-1, LoopType.Yoyo);

        // An event with no time left starts hidden.
        gameObject.SetActive(this.info.TimeToEnd > 0);
    }

    private void OnIconClick()
    {
        if (callback != null)
            callback(info);
    }

    private IEnumerator DownloadIcon()
    {
        // Loads the image at the icon URL into a placeholder texture, wraps it in a sprite with a
        // centre pivot and shows the main transform.
        var www = new WWW(info.IconURL);

        yield return www.isDone;

        var texture = new Texture2D(1, 1);

        www.LoadImageIntoTexture(texture);

        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

        icon.sprite = sprite;

        mainTransform.gameObject.SetActive(true);
    }

    private void UpdateTimer()
    {
        // Unity's overloaded equality is true once the component is destroyed, and the ticker then
        // kills itself instead of touching destroyed objects.
        if (this == null)
        {
            if (timerDelayedCall != null)
                timerDelayedCall.Kill();

            return;
        }

        timerValue--;

        int h = info.TimeToEnd / 3600;
        int m = (info.TimeToEnd / 60) % 60;
        int s = info.TimeToEnd % 60;

        timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);

        gameObject.SetActive(info.TimeToEnd > 0);

        if (info.TimeToEnd <= 0 && !isRequested)
        {
            // Set once when the time reaches zero; Init clears it.
            isRequested = true;
        }
    }

    private void OnDestroy()
    {
        timerDelayedCall.Kill();
    }
}
