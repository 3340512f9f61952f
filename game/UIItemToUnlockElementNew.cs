/*
 * Shows one required item with two ways to unlock it: with the items themselves when enough are
 * held, or with crystals for the shortfall. Init stores the entry and both callbacks, then Refresh
 * sets the icon, count, cell color and which button is visible. Each unlock click runs its
 * callback and then calls Refresh, so the view picks up counts or unlock state the callback
 * changed. The tooltip button lists the zones whose rewards include the item.
 */
using System;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UIItemToUnlockElementNew : MonoBehaviour
{
    [SerializeField] private Image itemIcon;
    [SerializeField] private Image cellImage;
    [SerializeField] private Text itemCountText;
    [SerializeField] private Button unlockItemButton;
    [SerializeField] private Text unlockItemButtonText;
    [SerializeField] private Button unlockCrystallButton;
    [SerializeField] private Text unlockCrystallButtonText;
    [SerializeField] private Button tooltipButton;

    private Action<ItemToUnlock> itemUnlockCallback;
    private Action<ItemToUnlock> crystallUnlockCallback;
    private ItemToUnlock info;
    public void Init(ItemToUnlock info, Action<ItemToUnlock> itemUnlockCallback, Action<ItemToUnlock> crystallUnlockCallback)
    {
        this.itemUnlockCallback = itemUnlockCallback;
        this.crystallUnlockCallback = crystallUnlockCallback;
        this.info = info;
        Refresh();

        unlockItemButton.onClick.AddListener(OnItemsUnlockButtonClick);
        unlockCrystallButton.onClick.AddListener(OnCrystallUnlockButtonClick);
        tooltipButton.onClick.AddListener(OnItemClick);
    }

    /// <summary>
    /// Rebuilds the view from the current static item data; an unknown ItemsId leaves every element
    /// as it was.
    /// </summary>
    private void Refresh()
    {
        var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.ItemsId);
        if (item != null)
        {
            itemIcon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(item.IconResourceId).GetResource() as Sprite;
            itemCountText.text = $"{item.Count}/{info.Count}";
            // An unlocked entry shows only the item button, disabled and labelled "unlocked"; the
            // cell color is left untouched.
            if (info.Unlocked)
            {
                unlockItemButton.gameObject.SetActive(true);
                unlockCrystallButton.gameObject.SetActive(false);
                unlockItemButton.interactable = false;
                unlockItemButtonText.text = Locale.Get("unlocked");
            }
            else
            {
                // A green cell marks that enough items are owned. Otherwise the crystal price is
                // the shortfall times COLLECTABLE_ITEM_COST; for example, 2 owned of 5 required at
                // a cost of 10 gives 30.
                if (item.Count >= info.Count)
                {
                    cellImage.color = Color.green;
                }
                else
                {
                    cellImage.color = Color.white;
                    unlockCrystallButtonText.text = ((info.Count - item.Count) * StaticConsts.COLLECTABLE_ITEM_COST).ToString();
                }
                // Exactly one button is visible: the item button when owned is at least required,
                // the crystal button otherwise.
                unlockItemButton.gameObject.SetActive(item.Count >= info.Count);
                unlockCrystallButton.gameObject.SetActive(item.Count < info.Count);
                unlockItemButton.interactable = true;
                unlockItemButtonText.text = LocalizationManager.Instance.GetLocalizedText("unlock");
            }
        }
    }

    private void OnCrystallUnlockButtonClick()
    {
        if (crystallUnlockCallback != null)
        {
            crystallUnlockCallback(info);
        }
        // Refreshing after the callback shows whatever it changed, such as a lower crystal price
        // or the unlocked state.
        Refresh();
    }

    private void OnItemsUnlockButtonClick()
    {
        if (itemUnlockCallback != null)
        {
            itemUnlockCallback(info);
        }
        Refresh();
    }
    
    private void OnItemClick()
    {
        var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.ItemsId);
        // An unknown ItemsId has no title or zones to show.
        if (item == null)
        {
            return;
        }
        
        // Lists the zones whose rewards include this item.
        var tooltipString = StaticData.Data.Zones.Where(zone => zone.ZoneRewards.FirstOrDefault(reward => reward.ItemId == item.Id) != null).ToList().GetStringForTooltip();
        
        // With no matching zones, the tooltip is just the item title; otherwise the title sits on
        // the first line above the zone list.
        if (tooltipString != "")
        {
            tooltipString = LocalizationManager.Instance.GetLocalizedText(item.TitleKey) + "\n" + tooltipString;
        }
        else
        {
            tooltipString = LocalizationManager.Instance.GetLocalizedText(item.TitleKey);
        }
        TooltipManager.Instance.ShowTooltip(tooltipString, tooltipButton.GetComponent<RectTransform>());
    }
}
