/*
 * Tests when RateUs.Check raises the rate-us popup and how the popup handles low and high star
 * ratings. Win calls Check once per win, as the result popup does. ADayPasses moves the
 * next-prompt time kept in PlayerPrefs into the past, so a test can cross the daily limit without
 * waiting.
 */
using System.Linq;
using UI;
using UnityEngine;
using Xunit;

public class RateUsTests
{
    /// <summary>The returning player on the map, then RateUs.Check after each of <paramref name="wins"/> wins, as the result popup calls it.</summary>
    static void Win(int wins, bool boot = true)
    {
        if (boot)
        {
            Play.Boot(returning: true);
            QuestsScreen.ClosePopups();
        }
        for (int i = 0; i < wins; i++)
            RateUs.Check(true);
        Play.Wait();
    }

    /// <summary>The time of the next prompt that RateUs keeps (a Unix time) comes to pass.</summary>
    static void ADayPasses()
    {
        // Rewrites the key only when it holds a positive time, setting it one minute before now so
        // the next Check finds the prompt due.
        if (PlayerPrefs.GetInt("nextRateKey", -1) > 0)
            PlayerPrefs.SetInt("nextRateKey", DateDimeUtil.ConvertToUnixTimestamp(System.DateTime.UtcNow.AddMinutes(-1)));
    }

    static void Type(string text)
    {
        var line = Play.Lines().First(l => l.Contains("Input input"));
        // Types into the first input field listed, by its id.
        Assert.True(Play.Screen.Type(int.Parse(line.Split(' ')[0]), text));
    }

    [Fact]
    public void RateUsAsksAfterTheFifthWinThenOnceADay()
    {
        // Four wins bring no prompt; the fifth does.
        Win(4);
        Assert.False(QuestsScreen.Shown<UIRateUsPopup>());
        Win(1, boot: false);
        Assert.True(QuestsScreen.Shown<UIRateUsPopup>());
        Play.Tap("closeButton");

        // Three more wins on the same day bring no prompt, while one more win after the time has
        // passed does.
        Win(3, boot: false);
        Assert.False(QuestsScreen.Shown<UIRateUsPopup>());
        ADayPasses();
        Win(1, boot: false);
        Assert.True(QuestsScreen.Shown<UIRateUsPopup>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OneToThreeStarsAskForATextAndSendItThenNoMorePrompts()
    {
        Win(5);
        Play.Tap("star2");
        Play.AssertShows("Button confirmButton (disabled)");
        Type("Too hard");
        Play.Tap("confirmButton");

        Assert.Equal(1, Play.Actions("send_email"));
        Assert.Equal(1, Play.Sent("⭐⭐\\nToo hard"));
        Assert.Equal(1, Play.Sent("stars\\\":2"));
        Play.Tap("confirmButton");
        Assert.False(QuestsScreen.Shown<UIRateUsPopup>());

        ADayPasses();
        // Once a rating has been sent, even a passed day and five more wins bring no prompt.
        Win(5, boot: false);
        Assert.False(QuestsScreen.Shown<UIRateUsPopup>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FourOrFiveStarsOpenTheStorePageThenNoMorePrompts()
    {
        Win(5);
        Play.Tap("star5");
        // A high rating opens the store page directly and sends no email.
        Assert.StartsWith("market://details?id=", Application.LastOpenedUrl);
        Assert.Equal(0, Play.Actions("send_email"));
        Assert.Equal(1, Play.Sent("stars\\\":5"));
        Play.Tap("confirmButton");
        Assert.False(QuestsScreen.Shown<UIRateUsPopup>());

        ADayPasses();
        Win(5, boot: false);
        Assert.False(QuestsScreen.Shown<UIRateUsPopup>());
        Assert.Empty(Engine.Exceptions);
    }
}
