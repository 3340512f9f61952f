/*
 * Shows the calendar icon with a countdown to the next daily reward and passes clicks to the
 * callback given to Init. Init formats the starting seconds and starts a repeating one-second
 * tween that decrements and reformats them. Refresh sets visibility and reloads the seconds
 * without restarting the tween. UICalendarAssociator pairs a reward-state number with the
 * transform shown for that state.
 */
using System;
using System.Linq;
using Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UICalendar : MonoBehaviour
{
	[SerializeField]
	private Button mainButton;

	[SerializeField]
	private Text timer;

	private int timerValue;

	private Tween timerDelayedCall;

	private Action callback;

	public void Init(Action callback)
	{
		this.callback = callback;

		timerValue = Data.StaticData.Data.Profile.TimeToNextCalendarReward;
		// Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
		var hours = timerValue / 3600;
		var minutes = timerValue / 60 % 60;
		var seconds = timerValue % 60;
		timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);

		mainButton.onClick.RemoveAllListeners();
		mainButton.onClick.AddListener(OnCalendarClick);
		
		// Ticks once a second, ignoring Time.timeScale, looped without end.
		timerDelayedCall = DOVirtual.DelayedCall(1f, UpdateTimer, true).SetLoops(-1, LoopType.Yoyo);
	}

	public void Refresh()
	{
		// The icon is visible only if the calendar is available, at least one reward is unclaimed,
		// and the ShowCalendarIcon preference is 1.
		if (Data.StaticData.Data.Profile.IsCalendarAvaliable &&
			Data.StaticData.Data.DailyRewards.Count(x => x.State == Data.DailyRewardState.Claimed) != Data.StaticData.Data.DailyRewards.Count &&
		    PlayerPrefs.GetInt("ShowCalendarIcon") == 1)
		{
			this.gameObject.SetActive(true);
		}
		else
		{
			this.gameObject.SetActive(false);
		}

		timerValue = Data.StaticData.Data.Profile.TimeToNextCalendarReward;
	}

	private void OnCalendarClick()
	{
		if (callback != null)
		{
			callback();
		}
	}

	void UpdateTimer()
	{
		timerValue--;
		var hours = timerValue / 3600;
		var minutes = timerValue / 60 % 60;
		var seconds = timerValue % 60;
		timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);

		if (timerValue <= 0)
		{
			timer.text = Data.Localization.Locale.Get("claim");
		}
	}


	void OnDestroy()
	{
		timerDelayedCall.Kill(true);
	}
}

[Serializable]
public class UICalendarAssociator
{
	public int State;
	public RectTransform AvailableTransform;
}
