/*
 * Shows one reward's icon and count. When a button is wired, a click shows a tooltip with the
 * reward's localized title, anchored to this element.
 */
using Data;
using Data.Localization;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UIAffectionRewardElement : MonoBehaviour
{
    [SerializeField]
    private Image rewardIcon;

    [SerializeField]
    private Text rewardCount;

    [SerializeField]
    private Button button;

    private ItemStaticData info;

    public void Init(ItemStaticData info)
    {
        rewardIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(info.IconResourceId).GetResource();
        rewardCount.text = info.Count.ToString();

        // The button is optional, and without it the element only displays.
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClick);
        }

        // Stored for the click handler, which reads the title key at click time.
        this.info = info;
    }

    private void OnButtonClick()
    {
        TooltipManager.Instance.ShowTooltip(LocalizationManager.Instance.GetLocalizedText(info.TitleKey), GetComponent<RectTransform>());
    }
}
