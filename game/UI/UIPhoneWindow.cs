/*
 * Builds a phone-style window with three tabs, for photos, messages and girls, each filled from
 * static or player data with elements instantiated from prefabs. Init stores the controller,
 * creates tabs when none are set in the inspector, fills the photo filter dropdown and calls
 * Refresh. Refresh destroys every element from the previous pass, rebuilds all three lists and
 * reselects the tab stored in the controller. Photos are ranked by getting order, and those at or
 * past the player's PhotoMaxCount are locked; the same running photo count is then reused to lock
 * messages. Clicks on locked items open the gallery purchase flow, which pays from soft or hard
 * currency or sends the player to the shop; other clicks open photo or girl popups and send
 * analytics events.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data.Localization;
using Dialog;
using Map;
using Server;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIPhoneWindow : UIBaseWindow
    {
        /// <summary>
        /// May be left empty in the inspector, in which case BuildTabs fills it. Refresh needs one
        /// button whose Type equals the controller's MenuButtonType, because First throws when none
        /// matches.
        /// </summary>
        [Header("Top Menu")]
        [SerializeField] private List<UIMenuButton> menuButtons;

        [Header("Photos")]
        [SerializeField] private RectTransform photosPanel;
        [SerializeField] private RectTransform photosContentTransform;
        [SerializeField] private UIPhotoElement photoElementPrefab;
        /// <summary>
        /// Option index 0 shows all photos, 1 favorites, 2 animated ones, and 3 and up one girl
        /// each, as built by InitFilters.
        /// </summary>
        [SerializeField] private Dropdown photoFilter;
        [SerializeField] private Button updateGalleryButton;
        /// <summary>
        /// Girl ids in the same order as the girl entries of the dropdown, so dropdown value v (v
        /// &gt;= 3) filters by photoFiltersOrder[v - 3].
        /// </summary>
        private List<int> photoFiltersOrder = new List<int>();
        /// <summary>
        /// The photos that passed the current filter in the last Refresh, in display order; handed
        /// to the photo popup for browsing.
        /// </summary>
        private List<Data.PhotoStaticData> currentPhotos = new List<Data.PhotoStaticData>();

        [Header("Messages")]
        [SerializeField] private RectTransform messagesPanel;
        [SerializeField] private RectTransform messagesContentTransform;
        [SerializeField] private UIMessageElement messageElementPrefab;

        [Header("Girls")]
        [SerializeField] private RectTransform girlsPanel;
        [SerializeField] private RectTransform girlsContentTransform;
        [SerializeField] private UIGirlElement girlElementPrefab;

        /// <summary>
        /// Holds the selected tab across refreshes: SetPanels writes MenuButtonType into it and
        /// Refresh reads it back to reselect that tab.
        /// </summary>
        private UIPhoneController controller;

        /// <summary>
        /// Elements created by the last Refresh; the next Refresh destroys them before building new
        /// ones.
        /// </summary>
        private List<UIPhotoElement> photos;
        private List<UIMessageElement> messages;
        private List<UIGirlElement> girls;

        /// <summary>
        /// Opened photos hidden by the filter while still inside the free slot range; recomputed on
        /// each Refresh and passed to the photo popup.
        /// </summary>
        private int notShowedPhotoCount = 0;
        /// <summary>
        /// After Refresh, true exactly when at least one shown photo is locked.
        /// </summary>
        private bool isLockedExist = false;

        public void Init(UIPhoneController controller, MenuButtonType menuButtonType)
        {
            // Must be set before Refresh, which reads controller.MenuButtonType.
            this.controller = controller;

            BuildTabs();
            InitFilters();

            // Clearing first means calling Init again leaves one purchase handler, not two.
            updateGalleryButton.onClick.RemoveAllListeners();
            updateGalleryButton.onClick.AddListener(UpdateGallerySize);

            Refresh();
            // The photos tutorial starts here; the messages and girls tutorials start when
            // SetPanels switches to those tabs.
            TutorialManager.Instance.StartTutorial(TutorialType.PhonePhotos);
        }

        /// <summary>
        /// No prefab is drawn here: a window without tab buttons gets one per panel, clicked
        /// through its own Button, and each panel takes in the list, filter and button it shows.
        /// </summary>
        private void BuildTabs()
        {
            // Tabs set in the inspector take precedence; generation and reparenting happen only
            // when the list is empty.
            if (menuButtons.Count > 0)
                return;
            foreach (MenuButtonType type in new[] { MenuButtonType.Photos, MenuButtonType.Messages, MenuButtonType.Girls })
            {
                // Passing false to SetParent keeps the new object's local position, rotation and
                // scale instead of its world placement.
                UIMenuButton tab = new GameObject(type.ToString()).AddComponent<UIMenuButton>();
                tab.transform.SetParent(transform, false);
                tab.Type = type;
                menuButtons.Add(tab);
            }
            photoFilter.transform.SetParent(photosPanel, false);
            updateGalleryButton.transform.SetParent(photosPanel, false);
            photosContentTransform.SetParent(photosPanel, false);
            messagesContentTransform.SetParent(messagesPanel, false);
            girlsContentTransform.SetParent(girlsPanel, false);
        }

        private void InitFilters()
        {
            // The id list and dropdown options are rebuilt together so that option index 3 + i
            // always maps to photoFiltersOrder[i].
            photoFiltersOrder.Clear();

            photoFilter.ClearOptions();

            List<string> options = new List<string>();

            options.Add(Locale.Get("phone_all_photos"));

            var openedPhotos = Data.StaticData.Data.Photos.Where(photo => photo.IsOpen).ToList();

            // Girls are taken in Id order and kept only if some opened photo's IconPhotoResId
            // contains "girl_{Id}_"; the trailing underscore keeps girl 1 from matching
            // "girl_12_".
            var girlsOpenedPhotos = Data.StaticData.Data.Girls
                .OrderBy(girl => girl.Id)
                .Where(girl => openedPhotos.FirstOrDefault(p => p.IconPhotoResId.Contains(string.Format("girl_{0}_",girl.Id)))!=null)
                .Select(girl => 
                {
                    // This side effect runs while ToList enumerates, in the same order as the
                    // names are produced. Example: girls 2 and 5 have opened photos, so the ids
                    // are [2, 5] and the options end as All, Favorited, Animated, name of 2, name
                    // of 5.
                    photoFiltersOrder.Add(girl.Id);

                    return LocalizationManager.Instance.GetLocalizedText(girl.Name);
                }).ToList();

            // These two fixed entries sit at indexes 1 and 2, matching the favorite and animated
            // checks in Refresh.
            options.Add(Locale.Get("phone_favorited"));
            options.Add(Locale.Get("phone_animated"));
            options.AddRange(girlsOpenedPhotos);

            photoFilter.AddOptions(options);
            photoFilter.onValueChanged.RemoveAllListeners();
            photoFilter.onValueChanged.AddListener(photoFilterDropdownHandler);
        }
        /// <summary>
        /// Any filter change rebuilds all three lists, not only the photos.
        /// </summary>
        private void photoFilterDropdownHandler(int index)
        {
            Refresh();
        }

        public override void Refresh()
        {
            // Destroyed Unity objects compare equal to null, so the checks skip elements that are
            // already gone.
            if (photos != null)
            {
                foreach (var item in photos)
                {
                    if (item != null)
                    {
                        Destroy(item.gameObject);
                    }
                }
            }
            if (messages != null)
            {
                foreach (var item in messages)
                {
                    if (item != null)
                    {
                        Destroy(item.gameObject);
                    }
                }
            }
            if (girls != null)
            {
                foreach (var item in girls)
                {
                    if (item != null)
                    {
                        Destroy(item.gameObject);
                    }
                }
            }
            photos = new List<UIPhotoElement>();
            messages = new List<UIMessageElement>();
            girls = new List<UIGirlElement>();

            // Position of the current photo in the ranking of all opened photos, counted whether
            // the photo is shown or filtered out; the message pass below reuses the final value.
            int writtenPhotos = 0;

            // If the photo prefab or container is missing, this block is skipped and writtenPhotos
            // stays 0 for the message pass.
            if (photosContentTransform != null && photoElementPrefab != null)
            {
                currentPhotos.Clear();
                
                notShowedPhotoCount = 0;
                isLockedExist = false;

                // Ascending GettingOrder means the earliest received photos take the free slots
                // and later ones become locked.
                var datas = Data.StaticData.Data.Photos.Where(x => x.IsOpen).OrderBy(x => x.GettingOrder);

                foreach (var item in datas)
                {
                    // The three filter checks below share one pattern: a rejected photo still
                    // advances the position, and counts as not shown only while the position is
                    // below PhotoMaxCount.
                    if (photoFilter.value > 2 && !item.IconPhotoResId.Contains(string.Format("girl_{0}_",photoFiltersOrder[photoFilter.value - 3])))
                    {
                        // Example: PhotoMaxCount 3, favorites filter, five photos with favorites
                        // at positions 1 and 4. Positions 0 and 2 raise notShowedPhotoCount to 2,
                        // position 3 adds nothing, position 1 is shown unlocked and position 4 is
                        // shown locked.
                        if (writtenPhotos < MainInterface.Instance.PlayerData.MainData.PhotoMaxCount)
                        {
                            notShowedPhotoCount++;
                        }
                        writtenPhotos++;
                        continue;
                    }
                    if (photoFilter.value == 1 && !item.IsFavorite)
                    {
                        if (writtenPhotos < MainInterface.Instance.PlayerData.MainData.PhotoMaxCount)
                        {
                            notShowedPhotoCount++;
                        }
                        writtenPhotos++;

                        continue;
                    }
                    if (photoFilter.value == 2 && !item.IsAnimated)
                    {
                        if (writtenPhotos < MainInterface.Instance.PlayerData.MainData.PhotoMaxCount)
                        {
                            notShowedPhotoCount++;
                        }
                        writtenPhotos++;
                        continue;
                    }

                    currentPhotos.Add(item);
                    
                    // Shown photos come in rising positions, so keeping the value of the last
                    // shown one tells whether any shown photo is locked.
                    isLockedExist = writtenPhotos >= MainInterface.Instance.PlayerData.MainData.PhotoMaxCount;

                    UIPhotoElement element = Instantiate(photoElementPrefab, photosContentTransform, false);
                    // A photo is locked when PhotoMaxCount or more opened photos come before it.
                    element.Init(item, OnPhotoClick, writtenPhotos >= MainInterface.Instance.PlayerData.MainData.PhotoMaxCount, OnStarClick);
                    photos.Add(element);
                    
                    writtenPhotos++;
                }

                // Only the first element of each list gets its tutorial marker enabled, if the
                // prefab has one.
                if (photos.Count > 0)
                {
                    var tut = photos.First().GetComponent<UITutorialElement>();
                    if (tut != null)
                    {
                        tut.Enabled(true);
                    }
                }
            }
            if (messagesContentTransform != null && messageElementPrefab != null)
            {
                // Messages go newest first, while writtenPhotos still holds the number of opened
                // photos.
                foreach (var item in MainInterface.Instance.PlayerData.Messages.Where(x => x.IsOpen).OrderByDescending(x => x.GettingOrder))
                {
                    UIMessageElement element = Instantiate(messageElementPrefab, messagesContentTransform, false);
                    // GirlIdle messages are always flagged; others are flagged while the remaining
                    // count exceeds PhotoMaxCount. Example: 5 photos, limit 3, three other
                    // messages: the first two are locked (5 > 3, 4 > 3) and the third is not (3 >
                    // 3 is false).
                    element.Init(item, OnMessageClick, (item.Type == Data.MessageType.GirlIdle || writtenPhotos > MainInterface.Instance.PlayerData.MainData.PhotoMaxCount));
                    messages.Add(element);
                    // Only non-idle messages lower the count, so idle messages never unlock later
                    // ones.
                    if (item.Type != Data.MessageType.GirlIdle)
                    {
                        writtenPhotos--;
                    }
                }
                if (messages.Count > 0)
                {
                    var tut = messages.First().GetComponent<UITutorialElement>();
                    if (tut != null)
                    {
                        tut.Enabled(true);
                    }
                }
            }
            if (girlsContentTransform != null && girlElementPrefab != null)
            {
                // Descending order on a boolean puts true first, so girls come Available, then
                // Tired, NotAvaliable, Locked, and any other state last; within a group the data
                // order is kept.
                foreach (var item in Data.StaticData.Data.Girls
                    .OrderByDescending(x => x.State == Data.GirlState.Avaliable)
                        .ThenByDescending(x => x.State == Data.GirlState.Tired)
                        .ThenByDescending(x => x.State == Data.GirlState.NotAvaliable)
                        .ThenByDescending(x => x.State == Data.GirlState.Locked))
                {
                    // The zone is looked up once here and reaches OnGirlClick through the
                    // element's callback.
                    Data.ZoneData zone = MapGameplayManager.Instance.GetGirlZone(item);
                    UIGirlElement element = Instantiate(girlElementPrefab, girlsContentTransform, false);
                    element.Init(item, zone, OnGirlClick);
                    girls.Add(element);
                }
                if (girls.Count > 0)
                {
                    var tut = girls.First().GetComponent<UITutorialElement>();
                    if (tut != null)
                    {
                        tut.Enabled(true);
                    }
                }
            }

            // Every button is re-initialised on each Refresh and reset before the stored tab is
            // selected.
            foreach (var item in menuButtons)
            {
                item.Init(OnMenuButtonClick);
                item.SetState(MenuButtonState.NotSelected);
            }

            menuButtons.First(x => x.Type == controller.MenuButtonType).SetState(MenuButtonState.Selected);

            // Runs on each Refresh, so the activity clearing, tutorial start and analytics event
            // of the current tab repeat on every rebuild.
            SetPanels(controller.MenuButtonType);
        }

        /// <summary>
        /// Opens the gallery size purchase popup; the player's choice is charged in the stated
        /// currency, or the player is sent to the shop while short of funds. Also handed to the
        /// photo popup as its buy slots action.
        /// </summary>
        private void UpdateGallerySize()
        {
            UIPopupManager popupManager = UIManager.Instance.PopupManager;

            UIpopupType popupType = UIpopupType.BuyGalleryPopup;

            BuyPopupInfo info = new BuyPopupInfo();

            info.TitleKey = "resize_photogallery";

            info.DescriptionKey = "resize_photogallery_description";

            info.Cost = Data.StaticData.Data.Consts.PhotoGalleryResizeCost;

            int selectedIndex = 3;

            System.Action<UIBasePopup> confirmAction = (confirmResult)=>
            {
                // The popup shown for BuyGalleryPopup must be a UIBuyGalleryPopup, or this cast
                // throws.
                UIBuyGalleryElement.BuyGalleryData data = ((UIBuyGalleryPopup)confirmResult).SelectedData;

                // No selected option means nothing is bought.
                if (data == null)
                    return;

                System.Action buyAction = ()=>
                {
                    Debug.Log("Gallery buy size: "+ data.price + " / " + data.type.ToString());

                    // The analytics event with the bought size is sent only from the server's
                    // completion callback.
                    NewServerManager.Instance.UpdateGallerySize(data, ()=>
                        {
                            D2D.CreateCustom().Add("size", data.size).Send("buyPhotoMemory");
                        });
                };

                // Currency types other than Soft and Hard fall through both branches and nothing
                // happens.
                if(data.type == Data.CurrencyType.Soft)
                {
                    if(Data.StaticData.Data.Profile.SoftCurrency >= data.price)
                    {
                        buyAction();
                    }
                    else
                    {
                        // Declared as null first so the lambda can call itself after a shop visit.
                        System.Action openShopAction = null;
                        openShopAction = ()=>
                        {
                            // The tooltip shows the shortfall: a price of 100 with 70 soft
                            // currency shows 30.
                            Tooltip.TooltipManager.Instance.ShowFloatingTooltip(string.Format(Data.Localization.Locale.Get("not_enough_cash_description"), data.price - MainInterface.Instance.PlayerData.MainData.SoftCurrency),6);

                            // When the shop popup confirms, the balance is checked again: enough
                            // buys at once, too little shows the tooltip and shop again.
                            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash, 4, (shopConfirm)=>
                                {
                                    if(Data.StaticData.Data.Profile.SoftCurrency >= data.price)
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
                else if(data.type == Data.CurrencyType.Hard)
                {
                    if(Data.StaticData.Data.Profile.HardCurrency >= data.price)
                    {
                        buyAction();
                    }
                    else
                    {
                        // Mirrors the soft currency branch with hard currency, its own tooltip
                        // text and the crystal tab of the shop.
                        System.Action openShopAction = null;
                        openShopAction = ()=>
                        {
                            Tooltip.TooltipManager.Instance.ShowFloatingTooltip(string.Format(Data.Localization.Locale.Get("not_enough_crystalls_description"), data.price - MainInterface.Instance.PlayerData.MainData.HardCurrency),6);

                            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 4, (shopConfirm)=>
                                {
                                    if(Data.StaticData.Data.Profile.HardCurrency >= data.price)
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
            };

            popupManager.ShowPopup(popupType, info, selectedIndex, confirmAction);
        }

        /// <summary>
        /// Sends the favorite toggle to the server and rebuilds the window once it completes, so
        /// star state and the favorites filter update together.
        /// </summary>
        private void OnStarClick(int id, bool isFavorite)
        {
            Server.NewServerManager.Instance.SetFavoritePhoto(id, () =>
            {
                Refresh();
            });
        }

        private void OnPhotoClick(Data.PhotoStaticData info, bool isLocked)
        {
            // The girl is the first one in static data whose "girl_{Id}_" tag appears in the
            // photo's resource id; it may be null, in which case no analytics event is sent.
            var girl = Data.StaticData.Data.Girls
                        .FirstOrDefault(x => info.IconPhotoResId.Contains(string.Format("girl_{0}_", x.Id)));

            // A locked photo opens the gallery purchase popup instead of the photo.
            if (isLocked)
            {
                UpdateGallerySize();

                if (girl != null)
                    D2D.CreateCustom().Add("girl", Data.Localization.Locale.GetDefault(girl.Name)).Add("photoId", info.Id).Add("from", "photo").Send("openPhotoLocked");
                return;
            }

            if (girl != null)
                D2D.CreateCustom().Add("girl", Data.Localization.Locale.GetDefault(girl.Name)).Add("photoId", info.Id).Add("from", "photo").Send("openPhoto");

            Core.Singleton<Sound.SoundManager>.Instance.PlaySound("photo_open");

            // The popup receives the filtered list from the last Refresh, so browsing stays within
            // the current filter, along with the hidden count, locked flag and purchase action.
            NewPhotoPopupData data = new NewPhotoPopupData
            {
                photoData = info,
                type = NewPhotoPopupType.newPhoto,
                photosData = currentPhotos,
                notShowedPhotoCount = notShowedPhotoCount,

                isLockedExist = isLockedExist,
                buySlotsAction = UpdateGallerySize
            };
            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.PhotoPopup, data, 1);
        }
        /// <summary>
        /// Locked messages behave like locked photos; the analytics event needs both girl and
        /// photo.
        /// </summary>
        private void OnMessageClick(Data.MessageStaticData message, Data.GirlStaticData girl, Data.PhotoStaticData photo, bool isLocked)
        {
            if (isLocked)
            {
                UpdateGallerySize();

                if (girl != null && photo != null)
                    D2D.CreateCustom().Add("girl", Data.Localization.Locale.GetDefault(girl.Name)).Add("photoId", photo.Id).Add("from", "message").Send("openPhotoLocked");
                return;
            }

            // An unlocked message without a photo does nothing; one with a photo opens it alone,
            // without the browsing list.
            if (photo != null)
            {

                if (girl != null)
                    D2D.CreateCustom().Add("girl", Data.Localization.Locale.GetDefault(girl.Name)).Add("photoId", photo.Id).Add("from", "message").Send("openPhoto");

                Core.Singleton<Sound.SoundManager>.Instance.PlaySound("photo_open");

                NewPhotoPopupData data = new NewPhotoPopupData
                {
                    photoData = photo,
                    type = NewPhotoPopupType.newPhoto
                };
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.PhotoPopup, data, 1);
            }
        }
        /// <summary>
        /// Opens the visit popup for every girl in the clicked girl's zone with her preselected;
        /// confirming it shows the dialog screen. The zone must not be null, since its ZoneInfo.Id
        /// is read.
        /// </summary>
        private void OnGirlClick(Data.GirlStaticData girl, Data.ZoneData zone)
        {
            Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_1");
            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.VisitGirlPopup,
                new VisitGirlPopupInfo
                {
                    Type = VisitGirlPopupType.VisitGirl,
                    ZoneData = zone,
                    Girls = MapGameplayManager.Instance.GetGirlsAtZone(zone.ZoneInfo.Id),
                    SelectedGirl = girl,
                    From = UIMainMenuButtonType.Phone
                }, 1, (p) => { DialogGameplayManager.Instance.ShowDialogScreen(); });
        }
        /// <summary>
        /// Deselects every tab, selects the clicked one and switches panels, without rebuilding the
        /// lists.
        /// </summary>
        private void OnMenuButtonClick(UIMenuButton button)
        {
            Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_internal_menu");

            foreach (var item in menuButtons)
            {
                item.SetState(MenuButtonState.NotSelected);
            }

            button.SetState(MenuButtonState.Selected);

            SetPanels(button.Type);
        }
        private void SetPanels(MenuButtonType type)
        {
            // Stored first so the next Refresh reopens this tab, even for a type no case below
            // handles.
            controller.MenuButtonType = type;
            switch (type)
            {
                case MenuButtonType.Photos:
                    if (photosPanel != null)
                        photosPanel.gameObject.SetActive(true);
                    if (messagesPanel != null)
                        messagesPanel.gameObject.SetActive(false);
                    if (girlsPanel != null)
                        girlsPanel.gameObject.SetActive(false);
                    // Clears the new item marker of the opened tab each time it is shown.
                    NewActivityManager.Instance.ClearActivityItem(ActivityType.NewPhoto);

                    D2D.Send("openPhotos");
                    break;
                case MenuButtonType.Messages:
                    if (photosPanel != null)
                        photosPanel.gameObject.SetActive(false);
                    if (messagesPanel != null)
                        messagesPanel.gameObject.SetActive(true);
                    if (girlsPanel != null)
                        girlsPanel.gameObject.SetActive(false);
                    NewActivityManager.Instance.ClearActivityItem(ActivityType.NewMessage);

                    TutorialManager.Instance.StartTutorial(TutorialType.PhoneMessages);

                    D2D.Send("openMessages");
                    break;
                case MenuButtonType.Girls:
                    if (photosPanel != null)
                        photosPanel.gameObject.SetActive(false);
                    if (messagesPanel != null)
                        messagesPanel.gameObject.SetActive(false);
                    if (girlsPanel != null)
                        girlsPanel.gameObject.SetActive(true);
                    NewActivityManager.Instance.ClearActivityItem(ActivityType.NewGirl);
                    
                    TutorialManager.Instance.StartTutorial(TutorialType.PhoneGirls);

                    D2D.Send("openGirls");

                    break;
                // An unknown type changes no panel visibility and sends no event.
                default:
                    break;
            }
        }
    }
}
