using Core;
using Data;
using Data.Localization;
using Dialog;
using Server;
using Sound;
using UI.Tooltip;
using UnityEngine;

namespace UI {
    /// <summary>
    /// The selected girl's menu, opened from the dialog screen: overview, facts, gifts, skills and
    /// affection tabs. The back button returns to the dialog screen.
    /// </summary>
    public class UIGirlMenuController : UIBaseController {
        [Header("UI Animation")]
        [SerializeField]
        private UIAnimation animation;

        private UIGirlMenuWindow window;

        /// <summary>
        /// The open tab; it is kept between shows, so the menu reopens on the last tab.
        /// </summary>
        [HideInInspector]
        public MenuButtonType MenuButtonType = MenuButtonType.Overview;

        protected override UIBaseWindow Window { get { return window; } }

        public GirlStaticData Girl {
            get { return Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl; }
        }

        public override void InitWindow(GameObject windowInst) {
            window = windowInst.GetComponent<UIGirlMenuWindow>();
            window.Init(this);

            animation = window.GetComponent<UIAnimation>();
            if (animation != null) {
                animation.Init();
            }
        }

        public override void OnInit() {
        }

        /// <summary>
        /// The first argument, when present, is the tab to open (a MenuButtonType).
        /// </summary>
        public override void SendData(params object[] args) {
            base.SendData(args);

            if (args != null && args.Length > 0) {
                MenuButtonType = (MenuButtonType)args[0];
            }
        }

        /// <summary>
        /// Currency changes refresh the window only while it is shown; OnHideWindow unhooks it.
        /// </summary>
        public override void OnShowWindow() {
            Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged += window.Refresh;

            if (animation != null) {
                animation.PlayAnimation(UIAnimationType.Showing);
            }
        }

        public override void OnHideWindow() {
            Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged -= window.Refresh;
        }

        public void OnBackButtonClick() {
            Singleton<SoundManager>.Instance.PlaySound("tap_1");
            Singleton<DialogGameplayManager>.Instance.ShowDialogScreen();
        }

        /// <summary>
        /// Buys a gift for the selected girl with the currency it costs. The gift and the balance
        /// change at once and the server is told after; when the balance is short, the shop opens
        /// on that currency and the purchase is tried again once the shop is confirmed.
        /// </summary>
        public void OnGiftBuyClick(GiftStaticData gift) {
            if (gift == null || gift.Owned) {
                return;
            }

            Maindata mainData = Singleton<MainInterface>.Instance.PlayerData.MainData;
            bool isHard = gift.CurrencyCostType == CurrencyType.Hard;
            int balance = isHard ? mainData.HardCurrency : mainData.SoftCurrency;

            if (balance >= gift.CurrencyCostValue) {
                GirlStaticData girl = Girl;
                gift.Owned = true;
                if (isHard) {
                    mainData.HardCurrency -= gift.CurrencyCostValue;
                }
                else {
                    mainData.SoftCurrency -= gift.CurrencyCostValue;
                }

                Singleton<SoundManager>.Instance.PlaySound("take_money");
                Singleton<NewServerManager>.Instance.UnlockGirlGift(girl.Id, gift.Id, () => {
                    RefreshWindow();
                });
                RefreshWindow();
                return;
            }

            // For example, a gift of 50 crystals with 20 owned shows 30.
            Singleton<TooltipManager>.Instance.ShowFloatingTooltip(
                string.Format(Locale.Get(isHard ? "not_enough_crystalls_description" : "not_enough_cash_description"),
                    gift.CurrencyCostValue - balance), 6f);

            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup,
                isHard ? MenuButtonType.Crystals : MenuButtonType.Cash, 1,
                shopConfirm => {
                    int newBalance = isHard ? mainData.HardCurrency : mainData.SoftCurrency;
                    if (newBalance >= gift.CurrencyCostValue) {
                        OnGiftBuyClick(gift);
                    }
                });
        }
    }
}
