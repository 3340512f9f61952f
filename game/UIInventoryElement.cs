/*
 * Shows one inventory cell with an item's icon and count, or an empty cell when given null.
 * Clicking a filled cell opens a tooltip with the item's localized title, followed by text built
 * from the zones that list the item among their rewards.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Core;
using Data;
using Data.Localization;
using Sound;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryElement : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text countText;
    [SerializeField] private Button tooltipButton;

    private ItemStaticData info;

    public void Init(ItemStaticData info)
    {
        this.info = info;

        // A null info hides the count and icon and adds no click listener, so empty cells never
        // open a tooltip.
        if (info != null)
        {
            countText.text = info.Count.ToString();
            icon.sprite = (Sprite) Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(info.IconResourceId)
                .GetResource();

            tooltipButton.onClick.AddListener(OnItemClick);
        }
        else
        {
            countText.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
        }
    }

    private void OnItemClick()
    {
        // A zone matches when any of its rewards has this item's id. If the built string is empty,
        // only the title is shown; otherwise the tooltip is the title, a newline, then that
        // string.
        var stringForTooltip = StaticData.Data.Zones.Where(zone => zone.ZoneRewards.FirstOrDefault(reward => reward.ItemId == info.Id) != null).ToList().GetStringForTooltip();
        if (stringForTooltip != "")
        {
            stringForTooltip = Singleton<LocalizationManager>.Instance.GetLocalizedText(info.TitleKey) + "\n" + stringForTooltip;
        }
        else
        {
            stringForTooltip = Singleton<LocalizationManager>.Instance.GetLocalizedText(info.TitleKey);
        }
        Singleton<TooltipManager>.Instance.ShowTooltip(stringForTooltip, tooltipButton.GetComponent<RectTransform>());
    }           
}
