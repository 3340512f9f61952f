/*
 * A popup for one character's super date levels. Init builds a level entry for each SuperDateData
 * element and shows the list panel. Clicking an open level confirms right away. Clicking a closed
 * level switches to the info panel, which lists that level's items to unlock and enables the start
 * button only when all of them are unlocked. Each item can be unlocked with owned items or bought
 * with crystals. Both paths call the server and then rebuild the panel through
 * GenerateItemsToUnlock, which reads selectedSuperGameLevel, so that field must be set before any
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Server;
using Sound;
using UI;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UISuperGamePopup : UIBasePopup
{
    #region Inspector

    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button shadow;
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private RectTransform mainPanel;
    [SerializeField]
    private RectTransform infoPanel;

    [Header("Super Date Levels")]
    [SerializeField]
    private RectTransform superGameLevelsContainer;
    [SerializeField]
    private UISuperGameLevel superGameLevelPrefab;

    [Header("Super Date Info")]
    [SerializeField]
    private RectTransform itemsToUnlockContainer;
    [SerializeField]
    private UIItemToUnlockElementNew unlockItemPrefab;
    [SerializeField]
    private Image photoImage;
    [SerializeField]
    private Image blurImage;
    [SerializeField]
    private Button startMatchButton;

    #endregion
    
    private GirlStaticData girlInfo;

    /// <summary>
    /// Holds the last level clicked. GenerateItemsToUnlock dereferences it, so it must be non-null
    /// by the time the info panel is built.
    /// </summary>
    private SuperDateStaticData selectedSuperGameLevel;

    /// <summary>
    /// Holds the item widgets on the current info panel. It is null until the first build and is
    /// replaced on every rebuild.
    /// </summary>
    private List<UIItemToUnlockElementNew> itemsToUnlockGOs;

    public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
    {
        base.Init(weight, data, confirmCallback, cancelCallback, order);

        girlInfo = (GirlStaticData) data;

        GenerateSuperGameItems();

        closeButton.onClick.AddListener(OnCloseButtonClick);
        shadow.onClick.AddListener(OnCloseButtonClick);

        // The localized name is placed into the localized "super_date_with" template, and the
        // whole result is then uppercased.
        titleText.text = string.Format(LocalizationManager.Instance.GetLocalizedText("super_date_with"),
                LocalizationManager.Instance.GetLocalizedText(girlInfo.Name)).ToUpper();

        mainPanel.gameObject.SetActive(true);
        infoPanel.gameObject.SetActive(false);

        startMatchButton.onClick.AddListener(OnStartMatchButtonClick);
    }

    private void GenerateSuperGameItems()
    {
        foreach (SuperDateStaticData superGameData in girlInfo.SuperDateData)
        {
            var superGameLevelGO = Instantiate(superGameLevelPrefab, superGameLevelsContainer, false);
            // Each level widget reports its clicks back through OnSuperGameButtonClick.
            superGameLevelGO.Init(girlInfo, superGameData, OnSuperGameButtonClick);
        }
    }

    private void OnSuperGameButtonClick(SuperDateStaticData data)
    {
        // The selection is stored before either branch runs, so the confirm callback and the
        // rebuild both see the clicked level.
        selectedSuperGameLevel = data;
        
        if (data.IsOpen)
        {
            if (confirmCallback != null)
            {
                confirmCallback(this);
            }
        }
        else
        {
            GenerateItemsToUnlock();
        }
    }

    private void GenerateItemsToUnlock()
    {
        mainPanel.gameObject.SetActive(false);

        // The photo record only decides whether the image is updated. The sprite itself comes from
        // a key built from the ids: girl Id 3 at Level 2 gives "girl_3_super_date_2_image". Blur
        // is shown while the level is still closed.
        PhotoStaticData photo = StaticData.Data.Photos.FirstOrDefault(x => x.Id == selectedSuperGameLevel.PhotoId);
        if (photo != null)
        {
            photoImage.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("girl_" + girlInfo.Id +
                "_super_date_" + selectedSuperGameLevel.Level + "_image").GetResource();
            blurImage.gameObject.SetActive(!selectedSuperGameLevel.IsOpen);
        }

        bool canStartGame = true;
        // The previous widgets are destroyed before new ones are built, so repeated rebuilds after
        // each unlock do not stack duplicate rows.
        if (itemsToUnlockGOs != null)
        {
            foreach (var item in itemsToUnlockGOs)
            {
                Destroy(item.gameObject);
            }
        }

        itemsToUnlockGOs = new List<UIItemToUnlockElementNew>();

        foreach (ItemToUnlock itemToUnlock in selectedSuperGameLevel.ItemsToUnlock)
        {
            var unlockItemGO = Instantiate(unlockItemPrefab, itemsToUnlockContainer, false);
            unlockItemGO.Init(itemToUnlock, OnItemUnlockButtonClick, OnCrystallUnlockButtonClick);
            // The AND keeps the flag true only if every item is unlocked. For items with Unlocked
            // true and then false, the result is false. An empty ItemsToUnlock leaves it true,
            // which enables the start button.
            canStartGame &= itemToUnlock.Unlocked;

            itemsToUnlockGOs.Add(unlockItemGO);
        }

        startMatchButton.interactable = canStartGame;

        infoPanel.gameObject.SetActive(true);

        if (canStartGame)
        {
            // This fires on every rebuild that finds all items unlocked, not only the first one.
            // The level it reports is girlInfo.CurrentSuperDate.
            NewServerManager.Instance.SendEvent(new AnalyticUnlockSuperDateData { girl_id = girlInfo.Id, super_date_level = girlInfo.CurrentSuperDate });
        }
    }

    private void OnCloseButtonClick()
    {
        if (cancelCallback != null)
        {
            cancelCallback(this);
        }
    }

    /// <summary>
    /// Start is only clickable when the last rebuild found every item unlocked.
    /// </summary>
    private void OnStartMatchButtonClick()
    {
        if (confirmCallback != null)
        {
            confirmCallback(this);
        }
    }

    /// <summary>
    /// Buys the missing amount of an item with crystals. If the item id has no static record,
    /// nothing happens.
    /// </summary>
    private void OnCrystallUnlockButtonClick(ItemToUnlock info)
    {
        ItemStaticData item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.ItemsId);
        int cost = 0;

        if (item != null)
        {
            // The price is the missing count times the unit cost. For example, needing 5 and
            // holding 2 costs 3 × COLLECTABLE_ITEM_COST. If enough are already held, the price is
            // zero or negative, which passes the balance check below.
            cost = (info.Count - item.Count) * StaticConsts.COLLECTABLE_ITEM_COST;
            // The purchase logs analytics and plays a sound, then asks the server to open the item
            // with the crystal flag set. Only in the server callback does it rebuild the panel and
            // log the unlock. Currency is not changed locally here.
            System.Action buyAction = delegate ()
            {
                NewServerManager.Instance.SendEvent(new AnalyticPurchaseItemData
                {
                    item_id = info.ItemsId,
                    item_count = info.Count - item.Count,
                    currency_type = 1,
                    s_crystals = cost,
                    s_soft = 0,
                });

                SoundManager.Instance.PlaySound("buy");

                NewServerManager.Instance.OpenGirlSuperGame(girlInfo.Id, info, true, delegate ()
                {
                    GenerateItemsToUnlock();

                    NewServerManager.Instance.SendEvent(new AnalyticUnlockPartOfSuperDateData
                    {
                        girl_id = girlInfo.Id,
                        item_count = info.Count,
                        item_id = info.ItemsId,
                        super_date_level = girlInfo.CurrentSuperDate,
                        opened_for_crystals = true,
                        s_crystals = cost
                    });
                });
            };

            // With enough crystals the purchase runs at once. Otherwise the shop loop below
            // starts.
            if (MainInterface.Instance.PlayerData.MainData.HardCurrency >= cost)
            {
                buyAction();
            }
            else
            {
                //хак, так как действие выполняется внутри тельца попапа, нудно объявить переменную вне обэкта, иначе исполняющая сторона не видит метод
                System.Action openShopAction = null;
                // Each pass shows the shortfall and opens the crystal shop. When the shop
                // confirms, the balance is checked again: the purchase runs if it is now enough,
                // and otherwise the pass repeats. Only a confirm callback is passed to the shop.
                openShopAction = delegate ()
                {
                    // The shortfall is the price minus the current balance. A price of 30 with a
                    // balance of 12 shows 18, for 6 seconds.
                    TooltipManager.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_crystalls_description"),
                        cost - MainInterface.Instance.PlayerData.MainData.HardCurrency), 6f);

                    UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 2, delegate (UIBasePopup shopConfirm)
                    {
                        if (MainInterface.Instance.PlayerData.MainData.HardCurrency >= cost)
                        {
                            buyAction();
                        }
                        else
                        {
                            openShopAction();
                        }
                    });
                };

                openShopAction();
            }
        }
    }

    /// <summary>
    /// Unlocks an item using held items. It acts only when the static count covers the required
    /// count, so a shortfall makes the click do nothing.
    /// </summary>
    private void OnItemUnlockButtonClick(ItemToUnlock info)
    {
        ItemStaticData item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.ItemsId);

        if (item != null && item.Count >= info.Count)
        {
            // The server callback is the rebuild itself. The analytics event below is sent
            // immediately, without waiting for that callback.
            NewServerManager.Instance.OpenGirlSuperGame(girlInfo.Id, info, false, GenerateItemsToUnlock);
            NewServerManager.Instance.SendEvent(new AnalyticUnlockPartOfSuperDateData
            {
                girl_id = girlInfo.Id,
                item_count = info.Count,
                item_id = info.ItemsId,
                super_date_level = girlInfo.CurrentSuperDate,
                opened_for_crystals = false,
                s_crystals = 0
            });
        }
    }
}
