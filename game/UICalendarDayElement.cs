/*
 * Draws one day cell of the daily reward calendar from a DailyRewardInfo and reports clicks on it.
 * Init stores the info and callback and sets the day label. It then shows only the state transform
 * whose number matches the reward state and calls Refresh. Refresh fills the counts, picks the
 * reward icon and enables claiming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UICalendarDayElement : MonoBehaviour
{
	[SerializeField]
	private Button mainButton;

	[SerializeField]
	private GameObject claimButton;

	[SerializeField]
	private Image rewardIcon;

	[SerializeField]
	private Image background;

	[SerializeField]
	private Text rewardCount;

	[SerializeField]
	private Text avaliabeRewardCount;

	[SerializeField]
	private Text claimedRewardCount;

	[SerializeField]
	private Text day;

	[SerializeField]
	private List<UICalendarAssociator> state;

	private DailyRewardInfo info;

	private Action<DailyRewardInfo> callback;

	public void Init(DailyRewardInfo info, Action<DailyRewardInfo> callback)
	{
		this.info = info;
		this.callback = callback;

		day.text = string.Format(Data.Localization.Locale.Get("calendar_day"), info.Day);

		if (state != null)
		{
			foreach (var el in state)
			{
				el.AvailableTransform.gameObject.SetActive(false);
			}

			// The state enum is compared by its integer value; if no entry matches, every state
			// transform stays hidden.
			var associator = state.FirstOrDefault(x => x.State == (int)info.State);
			if (associator != null)
			{
				associator.AvailableTransform.gameObject.SetActive(true);
			}
		}

		this.Refresh();
	}

	public void Refresh()
	{

		// Each of the three count labels is optional and is skipped when unassigned.
		if (rewardCount != null)
		{
			rewardCount.text = string.Format("x {0}", info.Count);
		}
        
		if (avaliabeRewardCount != null)
		{
			avaliabeRewardCount.text = string.Format("x {0}", info.Count);
		}
        
		if (claimedRewardCount != null)
		{
			claimedRewardCount.text = string.Format("x {0}", info.Count);
		}
		

		if (rewardIcon != null)
		{
			// A girl reward hides the icon. In the item case, the previous sprite stays when the
			// item id is not in static data. A type not listed leaves the icon as it was.
			switch (info.Type)
			{
				case DailyRewardType.Girl:
					rewardIcon.gameObject.SetActive(false);
					break;
				case DailyRewardType.Item:
					rewardIcon.gameObject.SetActive(true);
					var itemStaticData = Data.StaticData.Data.Items.FirstOrDefault(x => x.Id == info.Parameter);
					if (itemStaticData != null)
						rewardIcon.sprite =
							(Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(itemStaticData.IconResourceId)
								.GetResource();
					break;
				case DailyRewardType.SoftCurrency:
					rewardIcon.gameObject.SetActive(true);
					rewardIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance
						.GetResource<BaseResourceData>("money").GetResource();
					break;
				case DailyRewardType.HardCurrency:
					rewardIcon.gameObject.SetActive(true);
					rewardIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance
						.GetResource<BaseResourceData>("crystalls").GetResource();
					break;
			}
		}

		// The click handler is set only while the reward is ready to claim. RemoveAllListeners
		// runs first so that repeated refreshes do not add it twice.
		claimButton.SetActive(info.State == DailyRewardState.ReadyForClaim);
		if (info.State == DailyRewardState.ReadyForClaim)
		{
			mainButton.onClick.RemoveAllListeners();
			mainButton.onClick.AddListener(OnMainButtonClick);
		}

	}

	private void OnMainButtonClick()
	{
		if (callback != null)
		{
			callback(info);
		}
	}
}
