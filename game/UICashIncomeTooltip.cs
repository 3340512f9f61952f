/*
 * Builds and animates a short-lived income popup that shows either a signed amount with an
 * optional icon or a plain message. A caller runs one of the Init overloads, which fills the texts
 * and leaves the object inactive, and then Show. Show activates the object and floats it upward in
 * two halves of lifeTime, fading it out during the second half. It destroys the GameObject at the
 * end.
 */
using System;
using System.Runtime.CompilerServices;
using Core;
using DG.Tweening;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UICashIncomeTooltip : MonoBehaviour, IToolTip {
    [SerializeField] private Text incomeValue;
    [SerializeField] private Image incomeIcon;
    [SerializeField] private Image background;
    [SerializeField] private float lifeTime = 2f;
    [SerializeField] private float positionOffset = 100f;
    [SerializeField] private Text messageText;

    private Tween destroyDelayedCall;
    private Tweener movingTweener;
    private Tweener bgTweener;
    private Tweener iconTweener;
    private Tweener valueTweener;
    private Tweener messageTweener;

    public void Init(IncomeTooltipType type, string value, Sprite sprite)
    {
        gameObject.SetActive(false);

        // Colours are reset to opaque white because Show fades all four graphics to zero alpha.
        incomeValue.color = Color.white;
        incomeIcon.color = Color.white;
        background.color = Color.white;

        switch (type)
        {
            case IncomeTooltipType.Value:

                incomeValue.gameObject.SetActive(true);
                messageText.gameObject.SetActive(false);

                // In the Value case, value must parse as an Int32, since Convert.ToInt32 throws
                // FormatException otherwise; the parsed number is used only to pick the sign
                // prefix.
                var amount = Convert.ToInt32(value);

                if (sprite != null)
                {
                    incomeIcon.gameObject.SetActive(true);
                    incomeIcon.sprite = sprite;
                }

                // Only positive amounts get a plus: "50" shows "+50", while "-20" and "0" show as
                // given.
                if (amount > 0)
                {
                    incomeValue.text = $"+{value}";
                }
                else
                {
                    incomeValue.text = $"{value}";
                }

                break;
            case IncomeTooltipType.Message:

                messageText.text = value;
                incomeValue.gameObject.SetActive(false);
                messageText.gameObject.SetActive(true);
                incomeValue.text = value;
                incomeIcon.gameObject.SetActive(false);
                
                break;
        }
    }

    public void Init(IncomeTooltipType type, string value, Sprite sprite, float duration)
    {
        // lifeTime is set before Init so that the following Show uses this duration instead of the
        // serialized one.
        lifeTime = duration;
        Init(type, value, sprite);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // DOLocalMoveY targets an absolute local y. With lifeTime 2 and positionOffset 100, the
        // object reaches y 50 after 1 second. The second tween then carries it to 100 while every
        // graphic fades, and the object is destroyed at 2 seconds.
        movingTweener = transform.DOLocalMoveY(positionOffset / 2, lifeTime / 2);

        movingTweener.onComplete = () =>
        {
            bgTweener = background.DOFade(0, lifeTime / 2);
            iconTweener = incomeIcon.DOFade(0, lifeTime / 2);
            valueTweener = incomeValue.DOFade(0, lifeTime / 2);
            messageTweener = messageText.DOFade(0, lifeTime / 2);
            
            movingTweener = transform.DOLocalMoveY(positionOffset, lifeTime / 2);

            movingTweener.onComplete = () => { Destroy(gameObject); };
        };
    }
}
