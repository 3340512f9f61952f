/*
 * Shows a purchase popup. Init casts the popup data to BuyPopupInfo, fills the title and
 * description from localization, and wires each offer element. Picking an offer records its data
 * in SelectedData and then runs the confirm callback, while the close button runs the cancel
 * callback. A confirm handler can therefore read SelectedData to learn which offer was just
 * picked.
 */
using System.Collections.Generic;
using Data.Localization;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIBuyGalleryPopup : UIBasePopup
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button shadowButton;

    [SerializeField] private Text descriptionText;
    [SerializeField] private Text title;
    
    [SerializeField] private List<UIBuyGalleryElement> items;
    
    private BuyPopupInfo info;

    /// <summary>
    /// Set only by an offer's click, just before the confirm callback, so it keeps its default
    /// until something is picked.
    /// </summary>
    public UIBuyGalleryElement.BuyGalleryData SelectedData { get; private set; }
    
    public override void Init(int weight, object data, System.Action<UIBasePopup> confirmCallback,
        System.Action<UIBasePopup> cancelCallback, int? order = null)
    {
        base.Init(weight, data, confirmCallback, cancelCallback, order);
        // An object of another type makes this cast throw.
        info = (BuyPopupInfo)data;
        // With a positive Count, the localized description is used as a format string whose {0}
        // takes the count; for example, Count 3 puts 3 in place of {0}. Otherwise the text is
        // shown unchanged.
        if (info.Count > 0)
        {
            descriptionText.text = string.Format(Data.Localization.Locale.Get(info.DescriptionKey), info.Count);
        }
        else
        {
            descriptionText.text = Data.Localization.Locale.Get(info.DescriptionKey);
        }

        title.text = LocalizationManager.Instance.GetLocalizedText(info.TitleKey);
        
        closeButton.onClick.AddListener(OnCancel);

        // No prefab is drawn here: a popup without offers gets the one the caller prices, Cost
        // crystals for PhotoGalleryResizeValue more photos.
        if (items.Count == 0)
        {
            UIBuyGalleryElement item = new GameObject("buyGalleryItem").AddComponent<UIBuyGalleryElement>();
            item.transform.SetParent(transform, false);
            item.Data = new UIBuyGalleryElement.BuyGalleryData { price = info.Cost, type = Data.CurrencyType.Hard, size = Data.StaticData.Data.Consts.PhotoGalleryResizeValue };
            items.Add(item);
        }
        
        items.ForEach(item =>
        {
            // Each element hands its own data to this callback, which stores it before confirming.
            item.Init(itemData =>
            {
                SelectedData = itemData;
                OnConfirm();
            });
        
        });
    }

    private void OnConfirm()
    {
        if (confirmCallback != null)
        {
            confirmCallback(this);
        }
    }
    
    private void OnCancel()
    {
        if (cancelCallback != null)
        {
            cancelCallback(this);
        }
    }
    
}
