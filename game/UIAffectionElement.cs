/*
 * Shows one affection quest row. Init builds reward icons, sets the localized title, then calls
 * Refresh, which picks the visuals from the completion state. In progress shows the counter and
 * bar, complete shows the take-reward button, and reward taken shows the collected badge. Taking
 * the reward calls the server, and on success an outfit reward opens the new-photo popup.
 */
using System.Linq;
using Data;
using Data.Localization;
using Server;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class UIAffectionElement : MonoBehaviour
{
    [SerializeField]
    private Image completedBg;

    [SerializeField]
    private Image collectedBg;

    [SerializeField]
    private Image collectedIcon;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Text progressValue;

    [SerializeField]
    private UIAffectionRewardElement rewardPrefab;

    [SerializeField]
    private RectTransform rewardsTransform;

    [SerializeField]
    private Button takeRewardButton;

    [SerializeField]
    private UIProgressBar questProgressBar;

    /// <summary>
    /// Holds the quest data, so Refresh and the reward button read its current progress and state.
    /// </summary>
    private AffectionInfo info;

    public void Init(AffectionInfo info)
    {
        this.info = info;

        // Each Init call adds another set of reward children, so Init is meant to run once per
        // element. Null Rewards gives no icons.
        if (info.Rewards != null)
        foreach (var reward in info.Rewards)
        {
            Instantiate(rewardPrefab, rewardsTransform, false).Init(reward);
        }

        title.text = Locale.Get(info.Title);

        Refresh();
    }

    public void Refresh()
    {
        // For example, 3 of 10 reads "3/10".
        progressValue.text = string.Format("{0}/{1}", info.CurrentProgress, info.MaxProgress);

        switch (info.CompleteState)
        {
            case AffectionCompleteState.InProgress:

                progressValue.gameObject.SetActive(true);
                completedBg.gameObject.SetActive(false);
                collectedBg.gameObject.SetActive(false);
                collectedIcon.gameObject.SetActive(false);
                takeRewardButton.gameObject.SetActive(false);
                rewardsTransform.gameObject.SetActive(true);
                questProgressBar.gameObject.SetActive(true);
                // A fixed colour for the in-progress title; the other two states use white.
                title.color = new Color(0.254901960784314f, 0.372549019607843f, 0.545098039215686f);

                break;

            case AffectionCompleteState.Complete:

                progressValue.gameObject.SetActive(false);
                completedBg.gameObject.SetActive(true);
                collectedBg.gameObject.SetActive(false);
                collectedIcon.gameObject.SetActive(false);
                takeRewardButton.gameObject.SetActive(true);
                rewardsTransform.gameObject.SetActive(true);
                questProgressBar.gameObject.SetActive(false);

                // Clears earlier listeners so that repeated Refresh calls in the Complete state
                // still send one reward request per click.
                takeRewardButton.onClick.RemoveAllListeners();
                takeRewardButton.onClick.AddListener(() =>
                {
                    NewServerManager.Instance.TakeAffectionReward(info.Id, () =>
                    {
                        // Only the first outfit reward is used, and other reward types open no
                        // popup.
                        var reward = info.Rewards?.FirstOrDefault(r => r.Type == ItemType.Outfit);

                        if (reward != null)
                        {
                            GirlOutfitInfo outfitData;
                            GirlStaticData girl;

                            // Both outputs must be non-null before a popup is built, so an
                            // unmatched item id shows nothing.
                            StaticData.Data.GetGirlAndOutfitInfoByItemId(reward.Id, out outfitData, out girl);

                            if (outfitData != null && girl != null)
                            {
                                var popupData = new NewPhotoPopupData()
                                {
                                    girl = girl,
                                    outfitData = outfitData,
                                    type = NewPhotoPopupType.outfit
                                };

                                // The photo popup opens only once the new-photo popup is confirmed
                                // (its view button), and both share the same data.
                                UIPopupManager.Instance.ShowPopup(UIpopupType.NewPhotoPopup, popupData, 
                                    confirmCallback: (popup) =>
                                    {
                                        UIPopupManager.Instance.ShowPopup(UIpopupType.PhotoPopup, popupData);
                                    });
                            }
                        }
                    });
                });

                title.color = Color.white;

                break;

            case AffectionCompleteState.RewardTaken:

                completedBg.gameObject.SetActive(false);
                collectedBg.gameObject.SetActive(true);
                collectedIcon.gameObject.SetActive(true);
                takeRewardButton.gameObject.SetActive(false);
                progressValue.gameObject.SetActive(true);
                rewardsTransform.gameObject.SetActive(false);
                questProgressBar.gameObject.SetActive(false);
                title.color = Color.white;
                // The title moves to a fixed position only in this state, and the other cases do
                // not set its position.
                title.rectTransform.anchoredPosition = new Vector2(95f, 47f);

                break;
        }

        // The float cast makes this a fractional ratio, so 3 of 10 fills the bar to 0.3 instead of
        // 0 from integer division.
        questProgressBar.SetProgress((float)info.CurrentProgress / info.MaxProgress);
    }
}
