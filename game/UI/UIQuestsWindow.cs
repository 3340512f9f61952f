/*
 * Lists quests in three tabbed panels, normal, daily and event, reusing one pool of quest elements
 * across all of them. Init needs the controller first, because the tab to show is read from and
 * written back to controller.MenuButtonType. Each Refresh marks every pooled element unused, lets
 * the three per-tab refreshes claim elements in sorted order, then hides whatever was not claimed.
 * A daily or event tab with no quests is made inactive, and if it was open the view falls back to
 * the normal tab.
 */
using Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

namespace UI {
  /// <summary>
  /// Pairs a pooled quest element with a flag saying whether the current Refresh has claimed it.
  /// </summary>
  public class PoolQuestObject {
    public UIQuestElement Element;
    public bool Used;
  }

  public class UIQuestsWindow : UIBaseWindow {
    private UIQuestsController controller;

    [Header("MenuButtons")]
    [SerializeField] private List<UIMenuButton> menuButtons;

    [Header("NormalQuests")]
    [SerializeField] private RectTransform normalQuestsPanel;
    [SerializeField] private RectTransform normalQuestsTransform;

    [Header("DailyQuests")]
    [SerializeField] private RectTransform dailyQuestsPanel;
    [SerializeField] private RectTransform dailyQuestsTransform;

    [Header("EventQuests")]
    [SerializeField] private RectTransform eventQuestsPanel;
    [SerializeField] private RectTransform eventQuestsTransform;

    [Header("Other")]
    [SerializeField] private UIQuestElement questElementPrefab;

    private List<PoolQuestObject> elements;

    public void Init(UIQuestsController controller) {
      this.controller = controller;

      // The pool must exist before Refresh, which iterates over it.
      elements = new List<PoolQuestObject>();

      // Tabs are built before the handler loop so that generated buttons also receive the click
      // handler.
      BuildTabs();
      foreach (UIMenuButton button in menuButtons)
      {
        button.Init(OnMenuButtonClick);
      }

      Refresh();
    }

    /// <summary>
    /// No prefab is drawn here: a window without tab buttons gets one per quest tab, clicked
    /// through its own Button, and each panel takes in its list of quests.
    /// </summary>
    private void BuildTabs() {
      if (menuButtons.Count > 0)
        return;
      foreach (MenuButtonType type in new[] { MenuButtonType.NormalQuests, MenuButtonType.DailyQuests, MenuButtonType.EventQuests }) {
        UIMenuButton tab = new GameObject(type.ToString()).AddComponent<UIMenuButton>();
        tab.transform.SetParent(transform, false);
        tab.Type = type;
        menuButtons.Add(tab);
      }
      normalQuestsTransform.SetParent(normalQuestsPanel, false);
      dailyQuestsTransform.SetParent(dailyQuestsPanel, false);
      eventQuestsTransform.SetParent(eventQuestsPanel, false);
    }

    public override void Refresh() {
      foreach (UIMenuButton button in menuButtons)
      {
        button.SetState(MenuButtonState.NotSelected, false);
      }

      // If no button matches the stored type, none is selected, but the panels are still set from
      // that type.
      UIMenuButton selectedButton = menuButtons.FirstOrDefault(x => x.Type == controller.MenuButtonType);
      if (selectedButton != null)
      {
        selectedButton.SetState(MenuButtonState.Selected, false);
      }

      SetPanels(controller.MenuButtonType);

      // Elements are released here and reclaimed below. Claiming takes the first free element, so
      // an element can move from one tab's list to another between refreshes.
      foreach (PoolQuestObject el in elements) {
        el.Used = false;
      }

      RefreshNormalQuests();
      RefreshDailyQuests();
      RefreshEventQuests();

      foreach (PoolQuestObject element in elements.Where(x => !x.Used)) {
        element.Element.gameObject.SetActive(false);
      }
    }

    public void OnNewQuestTaken(int? id) {
      if (!id.HasValue) return;

      // Every pooled element receives the id, including elements that are currently hidden.
      elements.ForEach(element => {
        element.Element.SetNewLabel(id.Value);
      });
    }

    private void RefreshNormalQuests() {
      // Only complete or in-progress quests are listed. Since true sorts above false, completed
      // quests come first, then higher Group first. For example, A in progress with group 3, B
      // complete with group 1 and C complete with group 2 are listed as C, B, A.
      List<QuestInfo> quests = StaticData.Data.Quests.Where(quest => (quest.CompleteState == QuestCompleteState.Complete
        || quest.CompleteState == QuestCompleteState.InProgress)
        && quest.Type == QuestType.Normal)
        .OrderByDescending(quest => quest.CompleteState == QuestCompleteState.Complete)
        .ThenByDescending(x => x.Group)
        .ToList();

      if (quests.Count == 0) {
        normalQuestsTransform.gameObject.SetActive(false);
        return;
      }

      normalQuestsTransform.gameObject.SetActive(true);

      foreach (QuestInfo info in quests) {
        SetUpFreePoolElement(info);
      }
    }

    private void RefreshDailyQuests() {
      List<QuestInfo> quests = StaticData.Data.Quests.Where(quest => (quest.CompleteState == QuestCompleteState.Complete
        || quest.CompleteState == QuestCompleteState.InProgress)
        && quest.Type == QuestType.Daily)
        .OrderByDescending(quest => quest.CompleteState == QuestCompleteState.Complete)
        .ThenByDescending(x => x.Group)
        .ToList();

      UIMenuButton button = menuButtons.FirstOrDefault(x => x.Type == MenuButtonType.DailyQuests);

      // An empty tab is disabled and, if it was the one shown, the view falls back to the normal
      // tab.
      if (quests.Count == 0) {
        dailyQuestsTransform.gameObject.SetActive(false);

        if (button != null && button.State != MenuButtonState.Inactive)
        {
          button.SetState(MenuButtonState.Inactive);
          if (controller.MenuButtonType == MenuButtonType.DailyQuests)
            SetPanels(MenuButtonType.NormalQuests);
        }
        return;
      }

      // A tab that had been inactive becomes clickable again once it has quests.
      if (button != null && button.State == MenuButtonState.Inactive)
      {
        button.SetState(MenuButtonState.NotSelected, true);
      }

      dailyQuestsTransform.gameObject.SetActive(true);

      foreach (QuestInfo info in quests) {
        SetUpFreePoolElement(info);
      }
    }

    private void RefreshEventQuests() {
      // Event quests are ordered by descending Id after completion state, not by Group.
      List<QuestInfo> quests = StaticData.Data.Quests.Where(quest => (quest.CompleteState == QuestCompleteState.Complete
        || quest.CompleteState == QuestCompleteState.InProgress)
        && quest.Type == QuestType.Event)
        .OrderByDescending(quest => quest.CompleteState == QuestCompleteState.Complete)
        .ThenByDescending(x => x.Id)
        .ToList();

      UIMenuButton button = menuButtons.FirstOrDefault(x => x.Type == MenuButtonType.EventQuests);

      if (quests.Count == 0) {
        eventQuestsTransform.gameObject.SetActive(false);

        if (button != null && button.State != MenuButtonState.Inactive)
        {
          button.SetState(MenuButtonState.Inactive);
          if (controller.MenuButtonType == MenuButtonType.EventQuests)
            SetPanels(MenuButtonType.NormalQuests);
        }
        return;
      }

      if (button != null && button.State == MenuButtonState.Inactive)
      {
        button.SetState(MenuButtonState.NotSelected, true);
      }

      eventQuestsTransform.gameObject.SetActive(true);

      foreach (QuestInfo info in quests) {
        SetUpFreePoolElement(info);
      }
    }

    private void SetUpFreePoolElement(QuestInfo info) {
      // Takes the first element not yet claimed in this Refresh. A new one is instantiated only
      // when all are claimed, so the pool grows to the largest total shown at once and is never
      // shrunk here.
      var freeElement = elements.FirstOrDefault(x => !x.Used);

      // Quest types outside the three cases below are placed under the normal list.
      RectTransform rt = normalQuestsTransform;

      switch (info.Type) {
        case QuestType.Normal: {
          rt = normalQuestsTransform;
          break;
        }
        case QuestType.Daily: {
          rt = dailyQuestsTransform;
          break;
        }
        case QuestType.Event: {
          rt = eventQuestsTransform;
          break;
        }
      }

      if (freeElement != null) {
        freeElement.Element.Init(info);

        // A reused element may sit under another tab's list, so it is reparented every time.
        // Passing false keeps its local layout values instead of its world position.
        freeElement.Element.transform.SetParent(rt, false);
        freeElement.Used = true;

        freeElement.Element.gameObject.SetActive(true);

        return;
      }

      var newElement = Instantiate(questElementPrefab, rt, false);
      newElement.Init(info);

      elements.Add(new PoolQuestObject {Element = newElement, Used = true});

      newElement.gameObject.SetActive(true);
    }

    private void OnMenuButtonClick(UIMenuButton button) {
      Core.Singleton<Sound.SoundManager>.Instance.PlaySound("tap_internal_menu");

      // Inactive tabs keep their state; all other tabs are deselected before the clicked one is
      // selected.
      foreach (UIMenuButton menuButton in menuButtons)
      {
        if (menuButton.State != MenuButtonState.Inactive)
        {
          menuButton.SetState(MenuButtonState.NotSelected, false);
        }
      }
      button.SetState(MenuButtonState.Selected, false);

      SetPanels(button.Type);
    }
    
    /// <summary>
    /// Shows exactly one panel and stores the type on the controller, so the choice lasts until the
    /// next SendData. Missing panels are skipped, and a type outside the three cases changes
    /// nothing.
    /// </summary>
    private void SetPanels(MenuButtonType type)
    {
      switch (type)
      {
        case MenuButtonType.NormalQuests:
          if (normalQuestsPanel != null) normalQuestsPanel.gameObject.SetActive(true);
          if (dailyQuestsPanel != null) dailyQuestsPanel.gameObject.SetActive(false);
          if (eventQuestsPanel != null) eventQuestsPanel.gameObject.SetActive(false);
          controller.MenuButtonType = MenuButtonType.NormalQuests;
        break;
        case MenuButtonType.DailyQuests:
          if(normalQuestsPanel != null) normalQuestsPanel.gameObject.SetActive(false);
          if(dailyQuestsPanel != null) dailyQuestsPanel.gameObject.SetActive(true);
          if (eventQuestsPanel != null) eventQuestsPanel.gameObject.SetActive(false);
          controller.MenuButtonType = MenuButtonType.DailyQuests;
          break;
        case MenuButtonType.EventQuests:
          if (normalQuestsPanel != null) normalQuestsPanel.gameObject.SetActive(false);
          if (dailyQuestsPanel != null) dailyQuestsPanel.gameObject.SetActive(false);
          if (eventQuestsPanel != null) eventQuestsPanel.gameObject.SetActive(true);
          controller.MenuButtonType = MenuButtonType.EventQuests;
          break;
      }
    }

    /// <summary>
    /// Removes the same window handlers the controller adds on show, so a destroyed window is not
    /// left subscribed to the quest manager.
    /// </summary>
    private void OnDestroy() {
      Core.Singleton<QuestManager>.Instance.OnQuestsChanged -= Refresh;
      Core.Singleton<QuestManager>.Instance.OnNewQuestTaken -= OnNewQuestTaken;
    }
  }
}
