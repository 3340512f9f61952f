/*
 * Fades and pops in the four graphics of a reward tile. Show fades them to opaque over half the
 * time, shrinks them to 0.8 scale over two thirds of it, then grows them back to 1 over the last
 * third. For 0.5 seconds that is a 0.25 s fade, a 0.333 s shrink and a 0.167 s grow. Hide only
 * fades to transparent.
 */
using Core;
using Data;
using Data.Localization;
using DG.Tweening;
using Server;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UIGatchaRewardElement : MonoBehaviour {

    [SerializeField] Image rewardIcon = null;
    [SerializeField] Image background = null;
    [SerializeField] Image frame = null;
    [SerializeField] Text countText = null;
    [SerializeField] Button button = null;

    ServerRollGatchaResponseReward info;
    ItemStaticData item = null;

    public void Show(float timeToShow) {
        rewardIcon.DOFade(1, timeToShow / 2f);
        background.DOFade(1, timeToShow / 2f);
        frame.DOFade(1, timeToShow / 2f);
        countText.DOFade(1, timeToShow / 2f);

        rewardIcon.transform.DOScale(Vector3.one * 0.8f, timeToShow * 2 / 3f);
        background.transform.DOScale(Vector3.one * 0.8f, timeToShow * 2 / 3f);
        frame.transform.DOScale(Vector3.one * 0.8f, timeToShow * 2 / 3f);
        countText.transform.DOScale(Vector3.one * 0.8f, timeToShow * 2 / 3f);

        // The third argument true runs this delay in unscaled time, so the grow-back starts
        // exactly when the shrink ends.
        DOVirtual.DelayedCall(timeToShow * 2 / 3f, () => {

            rewardIcon.transform.DOScale(Vector3.one, timeToShow / 3f);
            background.transform.DOScale(Vector3.one, timeToShow / 3f);
            frame.transform.DOScale(Vector3.one, timeToShow / 3f);
            countText.transform.DOScale(Vector3.one, timeToShow / 3f);

        }, true);
    }

    public void Hide(float timeToHide) {
        rewardIcon.DOFade(0, timeToHide);
        background.DOFade(0, timeToHide);
        frame.DOFade(0, timeToHide);
        countText.DOFade(0, timeToHide);

    }

    void OnButtonClick() {
        Singleton<TooltipManager>.Instance.ShowTooltip(Locale.Get(item.TitleKey), GetComponent<RectTransform>());
    }
}
