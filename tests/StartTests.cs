/*
 * Tests the start-up flow: a new player's first dialog, a returning player's main menu with the
 * profile's currencies, the offline popup, the forced-update popup, and the wait indicator shown
 * while requests are pending. Play.Boot sets up the server state in its setup callback and runs
 * the given number of frames before the checks.
 */
using System.Linq;
using GameServerStandIn;
using Server;
using UI;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerReachesTheFirstScenarioDialog()
    {
        Play.Boot();

        Assert.True(Object.FindObjectOfType<UIDialogWindow>() != null);
        // A new player starts with girl 3 selected.
        Assert.Equal(3, MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id);
        Play.WaitFor("Button answer_scenario_start");
        Assert.Equal(1, Play.Sent("/api/session/"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ReturningPlayerReachesTheMainMenuWithTheProfilesCurrencies()
    {
        Play.Boot(returning: true);

        Play.AssertShows("Button Map");
        Play.AssertShows($"dollarsValue \"{GameServer.Profile["soft_currency_count"]}\"");
        Play.AssertShows($"crystallValue \"{GameServer.Profile["hard_currency_count"]}\"");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OfflineStartShowsTheInternetPopupAndGoesOnWhenBackOnline()
    {
        // The network stays down for 5 seconds; confirming while still offline keeps the warning
        // up and sends no version request.
        Play.Boot(setup: () => Application.OfflineSeconds = 5, frames: 60);

        Play.AssertShows("Text title \"Warning\"");
        Play.AssertShows("Text descriptionText \"Check your internet connection.\"");
        Play.Tap("confirmButton");
        Play.AssertShows("Check your internet connection.");
        Assert.Equal(0, Play.Sent("/api/version/"));

        // After 300 frames the network is back, so a second confirm lets start-up go on to the
        // session request.
        Play.Wait(300);
        Play.Tap("confirmButton");
        Play.Wait(600);

        Assert.Equal(1, Play.Sent("/api/session/"));
        Play.WaitFor("Button answer_scenario_start");
    }

    [Fact]
    public void OlderClientGetsTheUpdatePopup()
    {
        // A server version above the client's blocks the session and shows the update popup;
        // confirming opens the store page, and closing instead quits.
        Play.Boot(setup: () => GameServer.ClientVersion = "99.0.0", frames: 120);

        Play.AssertShows("Text descriptionText \"A new version is out. Please update the game.\"");
        Assert.Equal(0, Play.Sent("/api/session/"));
        Play.Tap("confirmButton");
        Assert.Contains("play.google.com", Application.LastOpenedUrl);

        Play.Boot(setup: () => GameServer.ClientVersion = "99.0.0", frames: 120);
        Play.Tap("closeButton");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void EachRequestRaisesTheWaitIndicatorUntilItsAnswer()
    {
        Play.Boot(frames: 0);
        Assert.False(Play.Shows("Image lockedSprite"));
        int shown = 0;
        for (int frame = 0; frame < 600; frame++)
        {
            Play.Wait(1);
            if (Play.Shows("Image serverWaiting"))
                shown++;
        }

        // The indicator must show on more than 3 of the 600 frames and be hidden once the data has
        // loaded.
        Assert.True(shown > 3);
        Assert.False(Play.Shows("Image serverWaiting"));
        Assert.Equal(ServerManagerStatus.DataLoaded, NewServerManager.Instance.Status);
    }
}
