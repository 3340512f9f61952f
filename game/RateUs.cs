/*
 * Decides after a win whether to show the rate-us popup, and keeps its state in PlayerPrefs. That
 * state is a win counter until the first showing, then the time of the next showing, then a marker
 * once the player has rated. Check runs per win and Complete runs once rating is done.
 */
using UI;
using UnityEngine;

/// <summary>
/// Вызов попапа с приглашением оценить игру
/// </summary>
public class RateUs
{

    /// <summary>
    /// Holds -1 when absent, meaning wins are still being counted, and -2 once rated. Any other
    /// value is the timestamp after which the popup may be shown again.
    /// </summary>
    const string nextRateKey = "nextRateKey";

    const string winsKey = "winsKey";

    /// <summary>
    /// 24 * 60 = 1440 minutes, so one day passes between showings.
    /// </summary>
    const int minutesRepeat = 24 * 60;

    const int winsCount = 4;

    /// <summary>
    /// Провеока показа попапа
    /// </summary>
    /// <param name="isShow">показывать ли попап</param>
    public static void Check(bool isShow) {
        int nextWinShow = PlayerPrefs.GetInt(nextRateKey, -1);
        Debug.Log(nextWinShow - DateDimeUtil.ConvertToUnixTimestamp(System.DateTime.UtcNow));
        if (nextWinShow == -2) {
            return;
        }
        if (nextWinShow == -1) {
            int winsCounter = PlayerPrefs.GetInt(winsKey, 0);
            winsCounter++;
            PlayerPrefs.SetInt(winsKey, winsCounter);
            PlayerPrefs.Save();
            // The counter rises even when isShow is false. Five calls give 1 to 5, and the fifth
            // (5 > 4) shows the popup if isShow is true.
            if (winsCounter > winsCount && isShow)
            {
                UIPopupManager.Instance.ShowPopup(UIpopupType.RateUsPopup);
                PlayerPrefs.SetInt(nextRateKey, DateDimeUtil.ConvertToUnixTimestamp(System.DateTime.UtcNow.AddMinutes(minutesRepeat)));
                // With the counter removed and a timestamp stored, every later call takes the
                // timed branch.
                PlayerPrefs.DeleteKey(winsKey);
                PlayerPrefs.Save();
                Server.NewServerManager.Instance.SendEvent(new Server.AnalyticShowRateMeData());
            }
            return;
        }
        else {
            if (nextWinShow > DateDimeUtil.ConvertToUnixTimestamp(System.DateTime.UtcNow)) {
                return;
            }
            if (!isShow) {
                return;
            }
            UIPopupManager.Instance.ShowPopup(UIpopupType.RateUsPopup);
            PlayerPrefs.SetInt(nextRateKey, DateDimeUtil.ConvertToUnixTimestamp(System.DateTime.UtcNow.AddMinutes(minutesRepeat)));
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Заполнить данные о том, что игрок оценил игру
    /// </summary>
    public static void Complete() {
        // -2 makes every later Check return at once.
        PlayerPrefs.SetInt(nextRateKey, -2);
    }
}
