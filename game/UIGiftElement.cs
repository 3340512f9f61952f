/*
 * Shows one shop gift. Init fills the title, icon, currency icon and cost, applies the owned state
 * through Refresh, builds the modifier rows and wires the buy button to pass this gift to the
 * caller's callback. Refresh can run again later to switch between the owned and buyable looks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

public class UIGiftElement : MonoBehaviour
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private Image buyCurrencyIcon;

    [SerializeField]
    private Text buyCostValue;

    [SerializeField]
    private Text buyButtonOwnedText;

    [SerializeField]
    private RectTransform modifiersTransform;

    [SerializeField]
    private UIGifModifierElement modifierPrefab;

    private GiftStaticData info;

    private Action<GiftStaticData> callback;

    private List<UIGifModifierElement> modifiers;

    public void Init(GiftStaticData info, Action<GiftStaticData> callback)
    {
        this.info = info;
        this.callback = callback;

        title.text = LocalizationManager.Instance.GetLocalizedText(info.TitleKey);
        icon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(info.IconResourceId).GetResource();

        // Only soft and hard currency set an icon, and other types keep the prefab sprite.
        switch (info.CurrencyCostType)
        {
            case CurrencyType.Soft:
                buyCurrencyIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("money").GetResource();
                break;

            case CurrencyType.Hard:
                buyCurrencyIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("crystalls").GetResource();
                break;
        }

        buyCostValue.text = info.CurrencyCostValue.ToString();

        Refresh();

        SetModifiers();

        // Added on each Init call, so the element expects a single Init.
        buyButton.onClick.AddListener(OnBuyButtonClick);
    }

    public void Refresh()
    {
        // Owned gifts hide the price and currency icon, show the owned label and disable the
        // button; unowned gifts get the reverse.
        if (info.Owned)
        {
            buyCurrencyIcon.gameObject.SetActive(false);
            buyButton.interactable = false;
            buyButtonOwnedText.gameObject.SetActive(true);
            buyCostValue.gameObject.SetActive(false);
        }

        else
        {
            buyCurrencyIcon.gameObject.SetActive(true);
            buyButton.interactable = true;
            buyButtonOwnedText.gameObject.SetActive(false);
            buyCostValue.gameObject.SetActive(true);
        }
    }

    private void SetModifiers()
    {
        // Destroys rows from an earlier call before building new ones.
        if (modifiers != null)
        {
            foreach (var modifier in modifiers)
            {
                Destroy(modifier.gameObject);
            }
        }

        modifiers = new List<UIGifModifierElement>();

        // Rows follow ascending Value, so 20, 5, 10 show as 5, 10, 20, and equal values keep their
        // data order.
        foreach (var modifer in info.Modifiers.OrderBy(mod => mod.Value))
        {
            var modifierElement = Instantiate(modifierPrefab, modifiersTransform, false);
            modifierElement.Init(modifer);
            modifiers.Add(modifierElement);
        }
    }

    private void OnBuyButtonClick()
    {
        if (callback != null)
            callback(info);
    }
}
