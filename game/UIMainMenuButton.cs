/*
 * A main-menu tab. Init resets it to unselected and wires the click. A click plays the tap sound
 * for its Type, selects the tab and passes it to the callback. SetState moves the icon between a
 * resting height and a raised height and shows or hides the label and glow.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenuButton : MonoBehaviour
{
    [SerializeField]
    private Button button;

    [SerializeField]
    private Text text;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private float defaultPosition;

    [SerializeField]
    private float offset;

    [SerializeField]
    private Image glow;

    public UIMainMenuButtonType Type;

    /// <summary>
    /// The latest requested state, checked by the callbacks of the selection tweens.
    /// </summary>
    private UIMenuButtonState currentState;

    private Action<UIMainMenuButton> callback;
    
    public void Init(Action<UIMainMenuButton> callback)
    {
        this.callback = callback;

        SetState(UIMenuButtonState.NotSelected);
        // Clearing first means a repeated Init leaves exactly one click listener.
        button.onClick.RemoveAllListeners();
        
        button.onClick.AddListener(OnButtonClick);
    }

    public void SetState(UIMenuButtonState state)
    {
        currentState = state;

        // Lowering hides the label and glow immediately. Selecting shows them only after the icon
        // has settled, unless the tab was lowered in the meantime.
        if (state == UIMenuButtonState.NotSelected)
        {
            icon.transform.DOLocalMoveY(defaultPosition, 0.1f);
            text.gameObject.SetActive(false);
            glow.gameObject.SetActive(false);
        }

        else if (state == UIMenuButtonState.Selected)
        {
            // Overshoots to 1.2 times offset in 0.1 s, then settles at offset in 0.05 s, so an
            // offset of 50 goes to 60 and then 50.
            var tween = icon.transform.DOLocalMoveY(offset * 1.2f, 0.1f);
            tween.onComplete = () =>
            {
                if (currentState != UIMenuButtonState.Selected)
                    return;
                tween = icon.transform.DOLocalMoveY(offset, 0.05f);
                tween.onComplete = () =>
                {
                    if (currentState != UIMenuButtonState.Selected)
                        return;
                    text.gameObject.SetActive(true);
                    glow.gameObject.SetActive(true);
                };
            };
        }
    }

    private void OnButtonClick()
    {
        // Types without a case play no sound.
        switch (Type)
        {
            case UIMainMenuButtonType.Map:
                Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_map");
                break;
            case UIMainMenuButtonType.Phone:
                Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_phone");
                break;
            case UIMainMenuButtonType.Profile:
                Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_book");
                break;
            case UIMainMenuButtonType.Quest:
                Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_quest");
                break;
            case UIMainMenuButtonType.Shop:
                Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_shop");
                break;
        }

        // Selected before the callback runs, so the callback already finds this tab in the
        // Selected state.
        SetState(UIMenuButtonState.Selected);

        if (callback != null)
            callback(this);
    }

}
