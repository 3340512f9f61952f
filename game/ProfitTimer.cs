/*
 * Counts down a number of seconds on a Text and raises OnTimerComplete once when time runs out;
 * StartTimer starts or restarts the countdown from the current game time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProfitTimer : MonoBehaviour
{
	[SerializeField]
	private Text timerText;

	private int timerMaxValue;

	private int startTime;

	private bool isTick;

	public event Action OnTimerComplete;

	public void StartTimer(int time)
	{
		startTime = (int)Time.time;
		timerMaxValue = time;
		isTick = true;
	}

	private void Update()
	{
		if (!isTick)
			return;

		// Works in whole seconds from truncated Time.time: 3700 seconds left shows 01:01:40, and
		// under an hour shows MM:SS. After completion, ticking stops until StartTimer is called
		// again.
		int worktime = (int)(Time.time - startTime);

		if (worktime < timerMaxValue)
		{
			TimeSpan t = TimeSpan.FromSeconds(timerMaxValue - worktime);
			
			if (t.Hours > 0)
				timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
			else
				timerText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
		}
		else
		{
			isTick = false;
			OnTimerComplete?.Invoke();
		}
	}
}
