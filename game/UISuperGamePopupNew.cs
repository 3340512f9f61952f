/*
 * A super date popup that skips the level list and opens straight on the info panel for one level.
 * Init picks the level after girlInfo.CurrentSuperDate if one exists, and otherwise the current
 * level, then builds its unlock item widgets. The start button becomes usable only when all items
 * are unlocked. Unlocking an item with owned items or with crystals goes through the server and
 * then rebuilds the panel through GenerateItemsToUnlock, which reads selectedSuperGameLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using DG.Tweening;
using Data;
using Data.Localization;
using Server;
using Sound;
using UI;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UISuperGamePopupNew : UIBasePopup
{
    #region Inspector

    [SerializeField]
    private Button closeButton;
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
    private Button startMatchButton;

    #endregion

    private GirlStaticData girlInfo;

    private SuperDateStaticData selectedSuperGameLevel;

    /// <summary>
    /// Holds the item widgets currently shown. It is null before the first build and replaced on
    /// every rebuild.
    /// </summary>
    private List<UIItemToUnlockElementNew> itemsToUnlockGOs;

    public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
    {
        base.Init(weight, data, confirmCallback, cancelCallback, order);

        girlInfo = (GirlStaticData)data;

        closeButton.onClick.AddListener(OnCloseButtonClick);

        // Unlike the title text elsewhere, this title keeps the casing of the localized strings.
        titleText.text = string.Format(LocalizationManager.Instance.GetLocalizedText("super_date_with"),
                LocalizationManager.Instance.GetLocalizedText(girlInfo.Name));

        mainPanel.gameObject.SetActive(true);
        infoPanel.gameObject.SetActive(false);

        startMatchButton.onClick.AddListener(OnStartMatchButtonClick);

        // With CurrentSuperDate 2 this looks for Level 3. If no such level exists, it falls back
        // to Level 2. If neither exists the selection is null, and GenerateItemsToUnlock then
        // throws when it reads PhotoId.
        SuperDateStaticData superGameData = girlInfo.SuperDateData.FirstOrDefault(x => x.Level == girlInfo.CurrentSuperDate + 1);
        if (superGameData != null)
        {
            selectedSuperGameLevel = superGameData;
            GenerateItemsToUnlock();
            // The return keeps the fallback lookup below from overwriting the next level chosen
            // here.
            return;
        }

        superGameData = girlInfo.SuperDateData.FirstOrDefault(x => x.Level == girlInfo.CurrentSuperDate);
        selectedSuperGameLevel = superGameData;
        GenerateItemsToUnlock();
    }

    private void GenerateSuperGameItems()
    {
        foreach (SuperDateStaticData superGameData in girlInfo.SuperDateData)
        {
        }
    }

    private void OnSuperGameButtonClick(SuperDateStaticData data)
    {
        // The selection is stored first, so a later rebuild reads the clicked level.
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

        // When no photo record matches, the image keeps whatever sprite it already had.
        PhotoStaticData photo = StaticData.Data.Photos.FirstOrDefault(x => x.Id == selectedSuperGameLevel.PhotoId);
        if (photo != null)
        {
            // The sprite resource key comes from the photo record's IconPhotoResId rather than
            // from the girl and level ids.
            photoImage.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(photo.IconPhotoResId).GetResource();
        }

        bool canStartGame = true;
        // Old rows are destroyed first, so each unlock's rebuild replaces the list instead of
        // appending to it.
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
            // All items must be unlocked for the flag to stay true. With no items at all, the
            // start button stays enabled.
            canStartGame &= itemToUnlock.Unlocked;

            itemsToUnlockGOs.Add(unlockItemGO);
        }

        startMatchButton.interactable = canStartGame;

        infoPanel.gameObject.SetActive(true);

        if (canStartGame)
        {
            // This is sent on every rebuild where all items are unlocked, and it reports
            // girlInfo.CurrentSuperDate as the level.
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

    private void OnStartMatchButtonClick()
    {
        if (confirmCallback != null)
        {
            confirmCallback(this);
        }
    }

    /// <summary>
    /// Buys the missing quantity of an item with crystals. When the item id has no static record,
    /// the click has no effect.
    /// </summary>
    private void OnCrystallUnlockButtonClick(ItemToUnlock info)
    {
        ItemStaticData item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.ItemsId);
        int cost = 0;

        if (item != null)
        {
            // For example, needing 4 and holding 1 gives 3 × COLLECTABLE_ITEM_COST. Holding enough
            // already yields zero or less, and that amount passes the balance check.
            cost = (info.Count - item.Count) * StaticConsts.COLLECTABLE_ITEM_COST;
            // The purchase sends analytics and plays the buy sound, then asks the server to open
            // the item with the crystal flag. The rebuild and the unlock analytics wait for the
            // server callback.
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

            if (MainInterface.Instance.PlayerData.MainData.HardCurrency >= cost)
            {
                buyAction();
            }
            else
            {
                //хак, так как действие выполняется внутри тельца попапа, нудно объявить переменную вне обэкта, иначе исполняющая сторона не видит метод
                System.Action openShopAction = null;
                // The shop loop shows the shortfall, opens the crystal shop and, on confirm,
                // checks the balance again. It buys if the balance now suffices and otherwise
                // repeats.
                openShopAction = delegate ()
                {
                    // The shortfall shown is the price minus the balance: a price of 20 against a
                    // balance of 5 shows 15, for 6 seconds.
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

    private void OnItemUnlockButtonClick(ItemToUnlock info)
    {
        ItemStaticData item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.ItemsId);

        // Acts only when the static count covers the requirement. The server later rebuilds the
        // panel via GenerateItemsToUnlock, while the analytics go out right away.
        if (item != null && item.Count >= info.Count)
        {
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
