/*
 * Drives a three-tab profile window with skills, inventory and settings tabs. Init wires the tab
 * buttons and settings controls. Refresh rebuilds the skill rows and inventory groups from
 * StaticData and reselects the tab stored on the controller, so the controller's MenuButtonType is
 * the shared state that survives each rebuild. Tab clicks and Refresh both go through SetPanels,
 * which shows one panel, hides the others and writes the chosen tab back to the controller.
 * Resetting progress locks the screen behind a shadow, runs the server reset and then a profile
 * reload, and reinitialises several managers before unlocking.
 */
using System.Collections.Generic;
using System.Linq;
using Ads;
using Core;
using Data;
using DG.Tweening;
using Map;
using Server;
using Shop;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Window half of the personal screen. Init must receive the controller before Refresh runs,
    /// because Refresh reads controller.MenuButtonType.
    /// </summary>
    public class UIPersonalWindow : UIBaseWindow
    {
        /// <summary>
        /// Tab buttons. If this list is left empty in the inspector, BuildTabs fills it with one
        /// generated button per tab, in Skills, Inventory, Settings order.
        /// </summary>
        [Header("Top Menu")]
        [SerializeField]
        private List<UIMenuButton> menuButtons;

        [Header("Profile")]
        [SerializeField]
        private RectTransform skillsPanel;
        [SerializeField]
        private RectTransform skillsTransform;
        [SerializeField]
        private UIUserSkillElement skillPrefab;

        [Header("Inventory")]
        [SerializeField]
        private RectTransform inventoryPanel;
        [SerializeField]
        private UIInventoryGroup powerUpsGroup;
        [SerializeField]
        private UIInventoryGroup collectableItemsGroup;

        [Header("Settings")]
        [SerializeField]
        private RectTransform settingsPanel;
        [SerializeField]
        private UIToggleButton soundMuteButton;
        [SerializeField]
        private Text userIdText;
        [SerializeField]
        private Text dataVersionText;
        [SerializeField]
        private Text clientVersionText;
        [SerializeField]
        private Button logInToGPButton;
        [SerializeField]
        private LocalizedText logInToGPButtonText;
        [SerializeField]
        private Button resetProgressButton;
        /// <summary>
        /// Overlay that LockScreen shows while a progress reset runs. Init hides it.
        /// </summary>
        [SerializeField]
        private Image lockedShadow;
        [SerializeField]
        private UILanguageComboBox languageComboBox;
        [SerializeField]
        private Button feedBackButton;

		/// <summary>
		/// Pending DOTween call that hides lockedShadow after a delay. It is killed on unlock and
		/// in OnDestroy so it cannot fire on a destroyed window.
		/// </summary>
		private DG.Tweening.Tween disableLockScreenDelayedCall;

        private UIPersonalController controller;
        /// <summary>
        /// Skill rows spawned by the last Refresh. They are kept so the next Refresh can destroy
        /// them before building new ones.
        /// </summary>
        private List<UIUserSkillElement> skills;

        /// <summary>
        /// Listeners are added here, not replaced, so calling Init a second time on the same
        /// instance would fire each handler twice.
        /// </summary>
        public void Init(UIPersonalController controller, MenuButtonType menuButtonType)
        {
            Singleton<TutorialManager>.Instance.StartTutorial(Tutorial.TutorialType.UserSkills);

            this.controller = controller;
            // BuildTabs runs before the loop so that generated tabs also receive
            // OnMenuButtonClick.
            BuildTabs();
            foreach (var item in menuButtons)
                item.Init(OnMenuButtonClick);

            languageComboBox.Init();

            // The toggle starts from the saved sound setting and reports each flip to
            // controller.OnSoundMute.
            soundMuteButton.Init(StaticData.Data.SettingsData.IsSoundOn, controller.OnSoundMute);
            dataVersionText.text = string.Format("v{0}", StaticData.Data.SettingsData.DataVersion);
            clientVersionText.text = Application.version;
            logInToGPButton.onClick.AddListener(OnLinkGPButtonClick);
            resetProgressButton.onClick.AddListener(OnResetProgressButtonClick);
            feedBackButton.onClick.AddListener(OnFeedbackButtonClick);
            // The window starts unlocked; only the reset flow shows the shadow.
            lockedShadow.gameObject.SetActive(false);
            // Refresh fills the content and selects the tab, which is why it needs the controller
            // assigned above.
            Refresh();
            D2D.Send("openProfile");
        }

        /// <summary>
        /// No prefab is drawn here: a window without tab buttons gets one per panel, clicked
        /// through its own Button, and each panel takes in the rows and controls it shows.
        /// </summary>
        private void BuildTabs()
        {
            // A list supplied in the inspector wins: in that case nothing is generated or
            // reparented.
            if (menuButtons.Count > 0)
                return;
            foreach (MenuButtonType type in new[] { MenuButtonType.Skills, MenuButtonType.Inventory, MenuButtonType.Settings })
            {
                UIMenuButton tab = new GameObject(type.ToString()).AddComponent<UIMenuButton>();
                // Passing false to SetParent keeps the local layout values instead of preserving
                // the world position.
                tab.transform.SetParent(transform, false);
                tab.Type = type;
                menuButtons.Add(tab);
            }
            skillsTransform.SetParent(skillsPanel, false);
            powerUpsGroup.transform.SetParent(inventoryPanel, false);
            collectableItemsGroup.transform.SetParent(inventoryPanel, false);
            logInToGPButtonText.transform.SetParent(logInToGPButton.transform, false);
            // Every settings control is moved under settingsPanel, so hiding that panel hides them
            // all at once.
            foreach (Component item in new Component[] { soundMuteButton, userIdText, dataVersionText, clientVersionText, logInToGPButton, resetProgressButton, languageComboBox, feedBackButton })
                item.transform.SetParent(settingsPanel, false);
        }

		/// <summary>
		/// Rebuilds content on every call: skill rows are destroyed and recreated rather than
		/// updated, and the tab selection is reapplied from the controller.
		/// </summary>
		public override void Refresh()
        {
            userIdText.text = Singleton<MainInterface>.Instance.PlayerData.MainData.Nickname;
			SpawnPowerUps();
            SpawnInventoryItems();

            SpawnUserSkills();


            foreach (var item in menuButtons)
                item.SetState(MenuButtonState.NotSelected);

            // First throws if no button matches the controller's tab, so menuButtons must hold a
            // button for every type the controller can carry.
            menuButtons.First(x => x.Type == controller.MenuButtonType).SetState(MenuButtonState.Selected);
            SetPanels(controller.MenuButtonType);

            // On iOS the Google Play button is hidden and the auth state is not checked at all.
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                logInToGPButton.gameObject.SetActive(false);
                return;
            }

            // Once authenticated, the button stays visible but disabled and shows the connected
            // label instead.
            logInToGPButton.interactable = !Singleton<GooglePlayManager>.Instance.IsAuth;
            logInToGPButtonText.SetLocalizationKey(!Singleton<GooglePlayManager>.Instance.IsAuth ? "log_in_to_gp" : "gp_connected");
            logInToGPButton.gameObject.SetActive(true);
        }

        private void SpawnInventoryItems()
        {
            // Lists only collectables the player holds at least one of, in StaticData order.
            collectableItemsGroup.Init(StaticData.Data.Items
                .Where(x => x.Type == ItemType.Collectable && x.Count > 0).ToList());
        }

        private void SpawnPowerUps()
        {
            // Power-ups are listed even at zero count, sorted by currency enum value and then by
            // cost. For example, two items of the same currency costing 50 and 20 appear as 20
            // then 50, ahead of any item whose currency has a higher enum value.
            powerUpsGroup.Init(StaticData.Data.Items.Where(x => x.Type == ItemType.PowerUp).OrderBy(p => (int)p.CostCurrencyType).ThenBy(p=>p.Cost).ToList());
        }

        private void SpawnUserSkills()
        {
            // skills is null only before the first Refresh.
            if (skills != null)
            {
                foreach (var item in skills)
                    Destroy(item.gameObject);
            }

            skills = new List<UIUserSkillElement>();
            foreach (var item in StaticData.Data.UserSkills)
            {
                var skillInst = Instantiate(skillPrefab, skillsTransform, false);
                skillInst.Init(item);
                skills.Add(skillInst);
            }

            // Only the first skill row gets its tutorial marker enabled, and only if that instance
            // carries a UITutorialElement.
            if (skills.Count > 0)
            {
                var tutElement = skills.First().GetComponent<UITutorialElement>();
                if (tutElement != null)
                    tutElement.Enabled(true);
            }
        }

        /// <summary>
        /// Every button is reset before the clicked one is marked, so exactly one tab ends up
        /// Selected.
        /// </summary>
        private void OnMenuButtonClick(UIMenuButton menuButton)
        {
            Singleton<SoundManager>.Instance.PlaySound("tap_internal_menu");
            foreach (var item in menuButtons)
                item.SetState(MenuButtonState.NotSelected);

            menuButton.SetState(MenuButtonState.Selected);
            SetPanels(menuButton.Type);
        }

        /// <summary>
        /// Each case null-checks the panels, so a missing panel reference is simply skipped. A type
        /// with no case changes nothing, including the controller's tab.
        /// </summary>
        private void SetPanels(MenuButtonType type)
        {
            switch (type)
            {
                case MenuButtonType.Skills:
                    if (skillsPanel != null)
                    {
                        skillsPanel.gameObject.SetActive(true);
                    }
                    if (inventoryPanel != null)
                    {
                        inventoryPanel.gameObject.SetActive(false);
                    }
                    if (settingsPanel != null)
                    {
                        settingsPanel.gameObject.SetActive(false);
                    }

                    controller.MenuButtonType = MenuButtonType.Skills;
                    break;
                case MenuButtonType.Inventory:
                    if (skillsPanel != null)
                    {
                        skillsPanel.gameObject.SetActive(false);
                    }
                    if (inventoryPanel != null)
                    {
                        inventoryPanel.gameObject.SetActive(true);
                    }
                    if (settingsPanel != null)
                    {
                        settingsPanel.gameObject.SetActive(false);
                    }
                    // Every switch to Inventory, whether by click or by Refresh, starts the
                    // inventory tutorial and sends the openInventory event.
                    Singleton<TutorialManager>.Instance.StartTutorial(Tutorial.TutorialType.Inventory);
                    controller.MenuButtonType = MenuButtonType.Inventory;
                    D2D.Send("openInventory");
                    break;
                case MenuButtonType.Settings:
                    if (skillsPanel != null)
                    {
                        skillsPanel.gameObject.SetActive(false);
                    }
                    if (inventoryPanel != null)
                    {
                        inventoryPanel.gameObject.SetActive(false);
                    }
                    if (settingsPanel != null)
                    {
                        settingsPanel.gameObject.SetActive(true);
                    }
                    
                    controller.MenuButtonType = MenuButtonType.Settings;
                    break;
            }
        }

        private void OnFeedbackButtonClick()
        {
            Singleton<UIPopupManager>.Instance.ShowPopup(UIpopupType.FeedbackPopup);
        }

        /// <summary>
        /// The Refresh right after Link reads IsAuth as it stands at that moment, which sets the
        /// button's label and whether it is interactable.
        /// </summary>
        private void OnLinkGPButtonClick()
        {
            Singleton<GooglePlayManager>.Instance.Link();
            Refresh();
        }

        /// <summary>
        /// Passing true shows the blocking shadow and schedules a 50-second call that hides it
        /// anyway. Passing false kills that call and hides the shadow at once.
        /// </summary>
        private void LockScreen(bool state = true)
        {
            if (state)
            {
                lockedShadow.gameObject.SetActive(true);
                disableLockScreenDelayedCall = DG.Tweening.DOVirtual.DelayedCall(50f,()=> { lockedShadow.gameObject.SetActive(false); });
            }
            else
            {
                if (disableLockScreenDelayedCall != null)
                    disableLockScreenDelayedCall.Kill();
                lockedShadow.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the confirm callback acts. The order is analytics event, lock, server reset, then
        /// profile reload, and all local work waits for the GetProfile callback so that Refresh and
        /// the managers read the reloaded profile.
        /// </summary>
        private void OnResetProgressButtonClick()
        {
            var popupManager = Singleton<UIManager>.Instance.PopupManager;
            popupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo {
                TitleKey = "warning",
                DescriptionKey = "clear_progress"
            }, 1, confirmP =>
            {
				Singleton<NewServerManager>.Instance.SendEvent(new AnalyticResetData{message = "Reset"});
                // The screen is locked before the server call and stays locked until
                // LockScreen(false) at the end of the chain.
                LockScreen();
                Singleton<NewServerManager>.Instance.ResetProgress(() =>
                {
                    
                    Singleton<NewServerManager>.Instance.GetProfile(false, () =>
                    {
                        
                        Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo
                        {
                            TitleKey = "warning",
                            DescriptionKey = "progress_reseted"
                        }, 1);
                        Refresh();
                        Singleton<NewActivityManager>.Instance.ClearActivityItem(ActivityType.NewGirl);
                        Singleton<NewActivityManager>.Instance.ClearActivityItem(ActivityType.NewMessage);
                        Singleton<NewActivityManager>.Instance.ClearActivityItem(ActivityType.NewPhoto);
                        Singleton<NewActivityManager>.Instance.ClearActivityItem(ActivityType.NewGirl);
                        Singleton<NewActivityManager>.Instance.ClearActivityItem(ActivityType.NewQuest);
                        
                        // ShopManager is reset here and initialised again only after the map and
                        // quests have been prepared.
                        Singleton<ShopManager>.Instance.Reset();
                        Singleton<AdsManager>.Instance.ResetTimer();

                        Singleton<MapGameplayManager>.Instance.PrepareMap();

                        Singleton<QuestManager>.Instance.Init();
                        Singleton<ShopManager>.Instance.Init();
                        // Raising the data-changed event lets every MainData listener redraw with
                        // the reset values.
                        Singleton<MainInterface>.Instance.PlayerData.MainData.InvokeDataChanged();

                        // Deleting each zone's key lets that zone's warning show again. The key is
                        // the prefix plus the zone id as an int, so zone id 3 gives
                        // is_need_warning_showed_zone_3.
                        foreach (var item in Singleton<MainInterface>.Instance.PlayerData.ZonesData)
                        {
                            PlayerPrefs.DeleteKey("is_need_warning_showed_zone_" + (int)item.Value.ZoneInfo.Id);
                        }

                        // The screen unlocks only once every step has run; if the callbacks never
                        // arrive, the 50-second delayed call clears the shadow instead.
                        LockScreen(false);
                    });
                });
            }, cancelP =>
            {
                return;
            });
        }

		/// <summary>
		/// Kills the pending unlock tween so it cannot touch lockedShadow after the window is
		/// destroyed.
		/// </summary>
		private void OnDestroy()
		{
            if (disableLockScreenDelayedCall != null)
                disableLockScreenDelayedCall.Kill();
		}
	}
}
