/*
 * Popup that lists the daily rewards as day cells ordered by day; day 7 is built from its own
 * prefab into a separate area. Clicking a cell to claim asks the server to take that reward. The
 * callback then shows an income tooltip for the reward type, or a new-girl popup for girl rewards,
 * refreshes the cells and calls cancelCallback. The close and shadow buttons both cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Game;
using Server;
using UI.Popups;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UICalendarPopup : UI.UIBasePopup {
	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Button shadowButton;

	[SerializeField]
	private RectTransform daysTransform;

	[SerializeField]
	private RectTransform lastDayTransform;

	[SerializeField]
	private UICalendarDayElement calendarDayPrefab;

	[SerializeField]
	private UICalendarDayElement lastCalendarDayPrefab;

	private List<UICalendarDayElement> dayElements;

	public override void Init(int weight, object data, Action<UI.UIBasePopup> confirmCallback, Action<UI.UIBasePopup> cancelCallback, int? order = null) {
		base.Init(weight, data, confirmCallback, cancelCallback, order);

		closeButton.onClick.AddListener(OnCancelButtonClick);
		shadowButton.onClick.AddListener(OnCancelButtonClick);

		dayElements = new List<UICalendarDayElement>();
		// Cells are created on every Init into the given containers; dayElements keeps them so
		// Refresh can redraw them all.
		foreach (var dailyRewardInfo in StaticData.Data.DailyRewards.OrderBy(x => x.Day))
			if (dailyRewardInfo.Day == 7) {
				var element = GameObject.Instantiate(lastCalendarDayPrefab, lastDayTransform, false);
				element.Init(dailyRewardInfo, OnClaimReward);
				dayElements.Add(element);
			}
			else {
				var element = GameObject.Instantiate(calendarDayPrefab, daysTransform, false);
				element.Init(dailyRewardInfo, OnClaimReward);
				dayElements.Add(element);
			} 
	}

	private void OnClaimReward(DailyRewardInfo info)
	{
		// The reward type goes to the server as its enum name, together with the day. The tooltips
		// and the refresh run inside the callback passed to TakeDailyReward.
		NewServerManager.Instance.TakeDailyReward(info.Type.ToString(), info.Day,
			() => {
				switch (info.Type)
				{
					case DailyRewardType.Girl :
						var girl = StaticData.Data.Girls.FirstOrDefault(g => g.Id == info.Parameter);
						TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Message, Data.Localization.Locale.Get("new_girl_calendar"), null);
						UI.UIPopupManager.Instance.ShowPopup(UI.UIpopupType.NewGirlPopup, girl, 2);
						break;
					case DailyRewardType.HardCurrency :
						TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, info.Count.ToString(), (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("crystalls").GetResource());
						break;
					case DailyRewardType.SoftCurrency :
						TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, info.Count.ToString(), (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("money").GetResource());
						break;
					case DailyRewardType.Item :
						var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.Parameter);
						if (item != null) {
							TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, info.Count.ToString(), (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(item.IconResourceId)
						.GetResource());							
						}
						break;
				}

				// Refresh runs before the close so the cells show the claimed state; it has already
				// closed the popup when the calendar is no longer available.
				Refresh();

				if (cancelCallback != null && Data.StaticData.Data.Profile.IsCalendarAvaliable)
				{
					cancelCallback(this);
				}
				
			});
	}

	private void Refresh()
	{
		// When the calendar is unavailable, the popup closes through cancelCallback, yet the cells
		// below are still refreshed.
		if (!Data.StaticData.Data.Profile.IsCalendarAvaliable)
		{
			if (cancelCallback != null)
			{
				cancelCallback(this);
			}
		}
		
		if (dayElements != null)
		{
			foreach (var el in dayElements)
			{
				el.Refresh();
			}
		}
	}

	private void OnCancelButtonClick()
	{
		if (cancelCallback != null)
		{
			cancelCallback(this);
		}
	}
}
