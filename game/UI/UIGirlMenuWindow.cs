/*
 * Builds and redraws the selected girl's tabbed menu. Init takes the girl from the controller and
 * wires the five tab buttons and the back button. It then creates one element per fact, gift and
 * affection under its panel, sets up the skill panels, and finally calls Refresh and starts the
 * overview tutorial. Refresh rewrites the overview texts, re-inits the facts, refreshes gifts and
 * affections, and reapplies the tab stored on the controller. SetPanels alone decides which panel
 * is visible and writes the chosen tab back to the controller. Init must run before Refresh or
 * SetPanels, because the controller and the element lists are set only there.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Sound;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    /// <summary>
    /// The selected girl's menu with five tabs: Overview (portrait, name, description, dates),
    /// Personality (her facts), Gifts (gifts to buy), Skills (gem upgrades) and Affection (affection
    /// quests). The elements are built once per window instance in Init; Refresh redraws them.
    /// </summary>
    public class UIGirlMenuWindow : UIBaseWindow {
        [Header("Top Menu")]
        [SerializeField]
        private UIMenuButton overviewButton;
        [SerializeField]
        private UIMenuButton personalityButton;
        [SerializeField]
        private UIMenuButton giftsButton;
        [SerializeField]
        private UIMenuButton skillsButton;
        [SerializeField]
        private UIMenuButton affectionButton;
        [SerializeField]
        private Button backButton;

        [Header("Overview")]
        [SerializeField]
        private Image girlIcon;
        [SerializeField]
        private Text girlName;
        [SerializeField]
        private Text girlDescription;
        [SerializeField]
        private Text datesValue;

        [Header("Personality")]
        [SerializeField]
        private RectTransform personalityPanel;
        [SerializeField]
        private UIGirlFact factPrefab;

        [Header("Gifts")]
        [SerializeField]
        private RectTransform giftsPanel;
        [SerializeField]
        private UIGiftElement giftPrefab;

        [Header("Skills")]
        [SerializeField]
        private RectTransform skillsPanel;
        /// <summary>
        /// One panel per gem type, each set to its gem in the prefab.
        /// </summary>
        [SerializeField]
        private List<UIGirlUpgrade> upgrades = new List<UIGirlUpgrade>();

        [Header("Affection")]
        [SerializeField]
        private RectTransform affectionPanel;
        [SerializeField]
        private UIAffectionElement affectionPrefab;

        /// <summary>
        /// Supplies the girl, the stored tab and the back and gift-buy handlers.
        /// </summary>
        private UIGirlMenuController controller;
        /// <summary>
        /// May be null; then Init builds no elements and Refresh leaves the overview texts as they
        /// are.
        /// </summary>
        private GirlStaticData girl;

        /// <summary>
        /// SetPanels checks this list to decide whether a tab exists in this menu.
        /// </summary>
        private List<UIMenuButton> menuButtons;
        /// <summary>
        /// These three lists are null until Init runs, so Refresh throws if it is called before
        /// Init.
        /// </summary>
        private List<UIGirlFact> facts;
        private List<UIGiftElement> gifts;
        private List<UIAffectionElement> affections;

        /// <summary>
        /// Listeners are added here, once per window instance: the controller builds a new
        /// instance on each show.
        /// </summary>
        public void Init(UIGirlMenuController controller) {
            this.controller = controller;
            girl = controller.Girl;

            // SetPanels and OnMenuButtonClick compare these types, so each button must get its own
            // type before use.
            overviewButton.Type = MenuButtonType.Overview;
            personalityButton.Type = MenuButtonType.Personality;
            giftsButton.Type = MenuButtonType.Gifts;
            skillsButton.Type = MenuButtonType.Skills;
            affectionButton.Type = MenuButtonType.Affection;
            menuButtons = new List<UIMenuButton> { overviewButton, personalityButton, giftsButton, skillsButton, affectionButton };
            foreach (var button in menuButtons) {
                button.Init(OnMenuButtonClick);
            }

            // Clearing first keeps the back button bound to a single handler even if Init runs
            // twice on the same instance.
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(controller.OnBackButtonClick);

            // Elements are added in the same order as the girl's data, and Refresh pairs facts
            // with girl.Facts by index.
            facts = new List<UIGirlFact>();
            gifts = new List<UIGiftElement>();
            affections = new List<UIAffectionElement>();

            if (girl != null) {
                if (girl.Facts != null) {
                    foreach (var fact in girl.Facts) {
                        var element = Instantiate(factPrefab, personalityPanel, false);
                        // Instantiate copies the prefab's active state, so each copy is switched
                        // on explicitly.
                        element.gameObject.SetActive(true);
                        element.Init(fact);
                        facts.Add(element);
                    }
                }

                if (girl.Gifts != null) {
                    foreach (var gift in girl.Gifts) {
                        var element = Instantiate(giftPrefab, giftsPanel, false);
                        element.gameObject.SetActive(true);
                        // Buy clicks go straight to the controller, not through this window.
                        element.Init(gift, controller.OnGiftBuyClick);
                        gifts.Add(element);
                    }
                }

                if (girl.Affections != null) {
                    foreach (var affection in girl.Affections) {
                        var element = Instantiate(affectionPrefab, affectionPanel, false);
                        element.gameObject.SetActive(true);
                        element.Init(affection);
                        affections.Add(element);
                    }
                }

                // A panel reads the girl's upgrade of its own gem, so panels are set up only for
                // a girl who has upgrades.
                if (girl.GemUpgrades != null && girl.GemUpgrades.Count > 0) {
                    // No prefab is drawn here: a window without panels gets one per gem the girl
                    // upgrades, under the skills panel.
                    if (upgrades.Count == 0) {
                        foreach (var gemUpgrade in girl.GemUpgrades) {
                            // Each created panel is named after its gem type and given that gem.
                            var panel = new GameObject(gemUpgrade.UpgradeType.ToString()).AddComponent<UIGirlUpgrade>();
                            panel.transform.SetParent(skillsPanel, false);
                            panel.gem_type = gemUpgrade.UpgradeType;
                            upgrades.Add(panel);
                        }
                    }
                    foreach (var upgrade in upgrades) {
                        // Passing Refresh lets an upgrade redraw the whole window after it
                        // changes.
                        upgrade.Init(girl, Refresh);
                    }
                }
            }

            // Refresh applies controller.MenuButtonType, so the window opens on the tab stored on
            // the controller.
            Refresh();
            Singleton<TutorialManager>.Instance.StartTutorial(TutorialType.GirlMenuOverview);
        }

        public override void Refresh() {
            if (girl != null) {
                girlName.text = Locale.Get(girl.Name);
                girlDescription.text = Locale.Get(girl.Description);
                // For example, CurrentDate 2 and MaxDateCount 5 show "2/5".
                datesValue.text = string.Format("{0}/{1}", girl.CurrentDate, girl.MaxDateCount);
                // Without an icon id, the prefab's sprite stays in place.
                if (!string.IsNullOrEmpty(girl.IconResourceId)) {
                    girlIcon.sprite = girl.Icon;
                }

                // facts.Count is checked first, so with no fact elements girl.Facts is never read,
                // even if it is null.
                for (int i = 0; i < facts.Count && i < girl.Facts.Count; i++) {
                    facts[i].Init(girl.Facts[i]);
                }
            }

            // This still runs when girl is null, over empty lists.
            foreach (var gift in gifts) {
                gift.Refresh();
            }

            foreach (var affection in affections) {
                affection.Refresh();
            }

            // The stored tab is reapplied on every refresh, including refreshes triggered by
            // upgrades.
            SetPanels(controller.MenuButtonType);
        }

        private void OnMenuButtonClick(UIMenuButton button) {
            // The tap sound plays before the switch, even when the same tab is pressed again.
            Singleton<SoundManager>.Instance.PlaySound("tap_internal_menu");
            SetPanels(button.Type);
        }

        /// <summary>
        /// Shows the tab's panel and selects its button; a tab that this menu lacks opens the
        /// overview. The tab is stored on the controller so a reopen selects it again.
        /// </summary>
        private void SetPanels(MenuButtonType type) {
            // For example, a Sales type, which has no button here, falls back to Overview.
            if (menuButtons.All(x => x.Type != type)) {
                type = MenuButtonType.Overview;
            }
            controller.MenuButtonType = type;

            foreach (var button in menuButtons) {
                button.SetState(button.Type == type ? MenuButtonState.Selected : MenuButtonState.NotSelected);
            }

            // The overview has no panel of its own, so its four widgets are toggled one by one.
            bool isOverview = type == MenuButtonType.Overview;
            girlIcon.gameObject.SetActive(isOverview);
            girlName.gameObject.SetActive(isOverview);
            girlDescription.gameObject.SetActive(isOverview);
            datesValue.gameObject.SetActive(isOverview);
            personalityPanel.gameObject.SetActive(type == MenuButtonType.Personality);
            giftsPanel.gameObject.SetActive(type == MenuButtonType.Gifts);
            skillsPanel.gameObject.SetActive(type == MenuButtonType.Skills);
            // Each upgrade panel is toggled as well as the skills panel.
            foreach (var upgrade in upgrades) {
                upgrade.gameObject.SetActive(type == MenuButtonType.Skills);
            }
            affectionPanel.gameObject.SetActive(type == MenuButtonType.Affection);

            // Because this runs inside SetPanels, the skills tutorial is requested on every show
            // of the tab, including through Refresh.
            if (type == MenuButtonType.Skills) {
                Singleton<TutorialManager>.Instance.StartTutorial(TutorialType.GirlMenuSkills);
            }
        }
    }
}
