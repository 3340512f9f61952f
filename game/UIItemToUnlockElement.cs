/*
 * Shows one item needed to unlock something: its icon, the owned versus required count, and an
 * unlock button. The button's label and interactable state follow info.Unlocked. A click passes
 * the stored ItemToUnlock back to the callback given to Init.
 */
using System;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

public class UIItemToUnlockElement : MonoBehaviour
{
    [SerializeField] private Image itemIcon;
    [SerializeField] private Text itemCountText;
    [SerializeField] private Button unlockButton;
    [SerializeField] private Text unlockButtonText;

    private Action<ItemToUnlock> callback;
    private ItemToUnlock info;
    public void Init(ItemToUnlock info, Action<ItemToUnlock> callback)
    {
        this.callback = callback;
        this.info = info;
        var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.ItemsId);
        if (item != null)
        {
            itemIcon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(item.IconResourceId).GetResource() as Sprite;
        }

        // Only unlocked entries disable the button; the others stay clickable whether or not
        // enough items are owned.
        if (info.Unlocked)
        {
            unlockButton.interactable = false;
            unlockButtonText.text = LocalizationManager.Instance.GetLocalizedText("unlocked");
        }
        else
        {
            unlockButton.interactable = true;
            unlockButtonText.text = LocalizationManager.Instance.GetLocalizedText("unlock");
        }
        
        // Shown as owned/required, for example "2/5"; an ItemsId missing from static data leaves
        // the count as it was, as the icon step above does.
        if (item != null)
        {
            itemCountText.text = $"{item.Count}/{info.Count}";
        }

        unlockButton.onClick.AddListener(OnButtonClick);
    }

    /// <summary>
    /// With a null callback a click does nothing.
    /// </summary>
    private void OnButtonClick()
    {
        if (callback != null)
        {
            callback(info);
        }
    }
}
