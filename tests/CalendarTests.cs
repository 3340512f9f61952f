using System.Linq;
using GameServerStandIn;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CalendarTests
{
    /// <summary>
    /// Reads the calendar icon's child Text named timer, which holds either a TimeSpan-parsable
    /// countdown or the word Claim; First throws if no such child exists.
    /// </summary>
    static string IconTimer() => Object.FindObjectOfType<UICalendar>().GetComponentsInChildren<Text>().First(t => t.name == "timer").text;

    [Fact]
    public void CalendarIconCountsDownAndClaimingSendsTakeDailyRewardAndShowsTheReward()
    {
        Play.Boot(returning: true);
        // The returning player's day 3 is ready: the calendar opens by itself behind the promo.
        QuestsScreen.ClosePopups(keep: typeof(UICalendarPopup));
        Assert.True(QuestsScreen.Shown<UICalendarPopup>());
        string before = IconTimer();
        Play.Wait(180);
        // The assertion expects Play.Wait(180) to advance exactly three seconds of game time, so
        // 00:10:05 must read 00:10:02 afterwards.
        Assert.Equal(System.TimeSpan.Parse(before) - System.TimeSpan.FromSeconds(3), System.TimeSpan.Parse(IconTimer()));

        QuestsScreen.TapNear("\"Day 3\"");
        Assert.True(QuestsScreen.SeenWithin("\"+1\""));
        Assert.Equal(1, Play.Actions("take_daily_reward"));
        Assert.False(QuestsScreen.Shown<UICalendarPopup>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void IconShowsClaimAtZeroAndOnlyTheReadyDayClaimsItsReward()
    {
        Play.Boot(returning: true, setup: () =>
        {
            // Two seconds run out inside the 180-frame wait below, so the icon must switch to
            // Claim; setting day 7 as next makes day 6 an already claimed day.
            GameServer.Profile["time_to_next_reward"] = 2;
            GameServer.Profile["daily_reward_next_day"] = 7;
        });
        QuestsScreen.ClosePopups(keep: typeof(UICalendarPopup));
        Play.Wait(180);
        Assert.Equal("Claim", IconTimer());

        // Days before the next one are claimed: tapping them sends nothing.
        QuestsScreen.TapNear("\"Day 6\"");
        Play.Wait();
        Assert.Equal(0, Play.Actions("take_daily_reward"));
        // Day 7 brings a girl: her popup opens.
        QuestsScreen.TapNear("\"Day 7\"");
        Assert.True(QuestsScreen.SeenWithin("A new girl!"));
        Assert.True(QuestsScreen.Shown<UINewGirlPopup>());

        // A fresh boot where the server says the reward cannot be taken: the popup still opens
        // from the icon, but tapping the ready day sends no take_daily_reward.
        Play.Boot(returning: true, setup: () => GameServer.Profile["can_get_daily_reward"] = false);
        QuestsScreen.ClosePopups();
        QuestsScreen.Click(Object.FindObjectOfType<UICalendar>());
        Assert.True(QuestsScreen.Shown<UICalendarPopup>());
        QuestsScreen.TapNear("\"Day 3\"");
        Play.Wait();
        Assert.Equal(0, Play.Actions("take_daily_reward"));
        Assert.Empty(Engine.Exceptions);
    }
}

public class CrossPromoTests
{
    [Fact]
    public void CrossPromoOpenGoesToTheStorePage()
    {
        Play.Boot(returning: true);
        QuestsScreen.ClosePopups();

        QuestsScreen.Click(Object.FindObjectOfType<UIPolPromo>());
        Assert.True(QuestsScreen.Shown<UIPolPopup>());
        Play.Tap("openButton");

        // Only the store URL prefix is checked, and the open tap must also close the popup.
        Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.LastOpenedUrl);
        Assert.False(QuestsScreen.Shown<UIPolPopup>());
        Assert.Empty(Engine.Exceptions);
    }
}
