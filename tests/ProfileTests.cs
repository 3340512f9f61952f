/*
 * Covers the Profile window's Skills, Inventory and Settings tabs. OpenProfile boots the returning
 * player on a fresh device by deleting all PlayerPrefs before the optional profile patch, closes
 * up to three start popups and opens Profile. Actions are checked through counts of requests sent
 * and through the reply then shown on screen, while local settings such as sound and language are
 * checked in PlayerPrefs. Buttons repeated in several rows are tapped through TapAfter, which
 * takes the first match after an anchor line and fails with the whole screen listed when there is
 * none.
 */
using System.Linq;
using Data;
using Data.Localization;
using GameServerStandIn;
using GooglePlayGames;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests
{
    /// <summary>A returning player's game on a fresh device, with the popups of the start closed, then the main menu's Profile tab.</summary>
    static void OpenProfile(System.Action setup = null)
    {
        Play.Boot(returning: true, setup: () =>
        {
            // Cleared before setup runs, so a test's own setup can still seed PlayerPrefs while
            // nothing saved by an earlier test carries over.
            PlayerPrefs.DeleteAll();
            setup?.Invoke();
        });
        for (int i = 0; i < 3 && Play.Shows("Button closeButton"); i++)
            Play.Tap("closeButton");
        Play.Tap("Profile");
    }

    /// <summary>Taps the first button named <paramref name="button"/> that comes after the line holding <paramref name="anchor"/>.</summary>
    static void TapAfter(string anchor, string button)
    {
        var lines = Play.Lines();
        int from = lines.FindIndex(l => l.Contains(anchor));
        // The search begins after the anchor line, so a button on the anchor line itself is never
        // taken.
        var line = lines.Skip(from + 1).FirstOrDefault(l => l.Contains(" Button " + button));
        // On failure the message lists every screen line, showing what was there instead.
        Assert.True(from >= 0 && line != null, $"no button {button} after {anchor}:\n{string.Join("\n", lines)}");
        Assert.True(Play.Screen.Tap(int.Parse(line.Split(' ')[0])));
        Play.Wait();
    }

    /// <summary>Types <paramref name="text"/> into the input field whose line names <paramref name="field"/>.</summary>
    static void Type(string field, string text)
    {
        var line = Play.Lines().First(l => l.Contains(" Input " + field + " "));
        Assert.True(Play.Screen.Type(int.Parse(line.Split(' ')[0]), text));
        Play.Wait(6);
    }


    [Fact]
    public void ProfileOpensOnSkillsAndEachTabShowsItsPanel()
    {
        OpenProfile();

        Play.AssertShows("Text skillTitle \"Red gems\"");
        Play.AssertShows("Text skillProgressText \"1/3\"");
        // The Settings panel's user id is not shown while Skills is open.
        Assert.False(Play.Shows("userIdText"));

        Play.Tap("Inventory");
        Assert.False(Play.Shows("Red gems"));
        Play.AssertShows("Text countText \"4\"");

        Play.Tap("Settings");
        Assert.False(Play.Shows("countText"));
        // Alex is the returning player's name; after a reset the new player shows as Player.
        Play.AssertShows("Text userIdText \"Alex\"");
        Play.AssertShows($"Text clientVersionText \"{Application.version}\"");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkillUpgradeSendsTheRequestAndRaisesTheLevelOrOpensTheShopWhenTooPoor()
    {
        OpenProfile();

        Play.Tap("upgradeButton");

        // One upgrade_user_skill action goes out and the skill rises from 1/3 to 2/3.
        Assert.Equal(1, Play.Actions("upgrade_user_skill"));
        Play.AssertShows("Text skillProgressText \"2/3\"");

        // With 50 coins the upgrade is refused locally, the level stays 1/3 and the message asks
        // for 250 more, so the upgrade costs 50 + 250 = 300.
        OpenProfile(() => GameServer.Profile["soft_currency_count"] = 50);

        Play.Tap("upgradeButton");

        Assert.Equal(0, Play.Actions("upgrade_user_skill"));
        Play.AssertShows("Text skillProgressText \"1/3\"");
        Play.AssertShows("You need 250 more coins.");
        Assert.True(Object.FindObjectOfType<UICrystallShopPopup>() != null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InventoryListsTheItemsAndTheTooltipNamesTheZonesDroppingThem()
    {
        OpenProfile(() => GameServer.Profile["player_item"]["8"]["count"] = 0);
        Play.Tap("Inventory");

        // Power-ups by currency then cost, even at zero, padded to rows of four; then the
        // collectables held (the pumpkin, at zero, is left out).
        var counts = Play.Lines().Where(l => l.Contains(" Text countText ")).Select(l => l.Split('"')[1]);
        Assert.Equal(new[] { "2", "1", "0", "0", "0", "0", "1", "4", "2", "1" }, counts);
        // The 12 tooltip buttons exceed the 10 counts by the two padding slots that fill out the
        // power-ups' second row of four.
        Assert.Equal(12, Play.Lines().Count(l => l.Contains(" Button tooltipButton")));

        // Opens the tooltip of the item held four times.
        TapAfter("Text countText \"4\"", "tooltipButton");

        // The tooltip joins the item's name and the zones dropping it, one per line.
        Play.AssertShows("\"Rose\nBeach\nSquare\nHotel\"");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SoundToggleIsSavedAndMutesTheSoundManager()
    {
        OpenProfile();
        Play.Tap("Settings");
        // true includes inactive sources; the list is taken once and checked after both toggles.
        var sources = SoundManager.Instance.GetComponentsInChildren<AudioSource>(true);

        // The button after the on image turns sound off: SoundOn is saved as 0 and every source
        // under the manager is muted.
        TapAfter("Image onImage", "button");

        Assert.Equal(0, PlayerPrefs.GetInt("SoundOn"));
        Assert.NotEmpty(sources);
        Assert.All(sources, source => Assert.True(source.mute));
        Play.AssertShows("Image offImage");

        TapAfter("Image offImage", "button");

        Assert.Equal(1, PlayerPrefs.GetInt("SoundOn"));
        Assert.All(sources, source => Assert.False(source.mute));
    }

    [Fact]
    public void LanguageListChangesTheTextsLanguage()
    {
        OpenProfile();
        Play.Tap("Settings");

        // The language list stays closed until the main button after resetProgressButton opens it,
        // and choosing a language closes it again.
        Assert.False(Play.Shows("rusLanguageButton"));
        TapAfter("resetProgressButton", "mainButton");
        Play.Tap("rusLanguageButton");
        Assert.False(Play.Shows("rusLanguageButton"));
        Play.Tap("Skills");

        Play.AssertShows("Text skillTitle \"Красные камни\"");
        // Locale.Current changes at once, and the English choice is also saved under
        // LocalizationLanguage in PlayerPrefs.
        Assert.Equal(LocalizationLanguage.Russian, Locale.Current);

        Play.Tap("Settings");
        TapAfter("resetProgressButton", "mainButton");
        Play.Tap("engLanguageButton");
        Play.Tap("Skills");

        Play.AssertShows("Text skillTitle \"Red gems\"");
        Assert.Equal((int)LocalizationLanguage.English, PlayerPrefs.GetInt("LocalizationLanguage"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GooglePlayButtonSignsInAndLinksTheAccount()
    {
        // The sign-in at boot is declined, so the button offers to log in.
        OpenProfile(() => PlayGamesPlatform.DeclinesSignIn = true);
        Play.Tap("Settings");
        Play.AssertShows("Button logInToGPButton \"Log in to Google Play\"");

        // Sign-in now succeeds; the link request carries the local player id and the button turns
        // disabled with the connected label.
        PlayGamesPlatform.DeclinesSignIn = false;
        Play.Tap("logInToGPButton");

        Assert.Equal(1, Play.Actions("link_google_play"));
        Assert.Contains(GameServer.Requests, r => r.Contains(PlayGamesPlatform.LocalPlayerId) && r.Contains("link_google_play"));
        Play.AssertShows("Button logInToGPButton \"Google Play connected\" (disabled)");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FeedbackSendsAValidEmailAndTextAndMarksABadEmail()
    {
        OpenProfile();
        Play.Tap("Settings");
        Play.Tap("feedBackButton");

        Type("input", "The game is nice");
        // An invalid email sends nothing and turns on the email field's outline as a mark.
        Type("emailInput", "not an email");
        Play.Tap("confirmButton");

        Assert.Equal(0, Play.Actions("send_email"));
        var emailInput = Object.FindObjectsOfType<InputField>().Single(field => field.name == "emailInput");
        Assert.True(emailInput.GetComponent<Outline>().enabled);

        // A valid email clears the mark even before confirm; the send request then carries both
        // the text and the email, and the form closes.
        Type("emailInput", "player@example.com");
        Assert.False(emailInput.GetComponent<Outline>().enabled);
        Play.Tap("confirmButton");

        Assert.Equal(1, Play.Actions("send_email"));
        Assert.Contains(GameServer.Requests, r => r.Contains("The game is nice") && r.Contains("player@example.com"));
        Assert.False(Play.Shows("emailInput"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResetProgressReloadsContentAndProfileAndRebuildsTheMap()
    {
        OpenProfile();
        Play.Tap("Settings");
        // Request counts taken before the reset, so the later assertions measure only what the
        // reset adds.
        int contents = Play.Sent("GET /api/content/"), profiles = Play.Sent("GET /api/profile/");

        Play.Tap("resetProgressButton");
        Play.AssertShows("Reset progress?");
        // The server's part of a reset: it serves a new player's profile from now on.
        GameServer.ReturningPlayer = false;
        Play.Tap("confirmButton");
        // After 120 frames content has been fetched once more and the profile at least twice more.
        Play.Wait(120);

        Assert.Equal(1, Play.Actions("reset_progress"));
        Assert.Equal(contents + 1, Play.Sent("GET /api/content/"));
        Assert.True(Play.Sent("GET /api/profile/") >= profiles + 2);
        Play.AssertShows("Progress reset.");
        Play.AssertShows("Text userIdText \"Player\"");
        Play.AssertShows("Text dollarsValue \"500\"");
        // The map data is rebuilt from the new player's profile, in which the Beach is not yet
        // available.
        Assert.False(MainInterface.Instance.PlayerData.ZonesData[ZoneType.Beach].IsAvaliable);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATabLeftWhileItRisesShowsNoGlow()
    {
        OpenProfile();

        // Phone, then Map at once: Phone is lowered before its raise settles.
        var lines = Play.Lines();
        // Both taps use line numbers read before either tap, so the second lands with no frame in
        // between.
        foreach (var tab in new[] { "Phone", "Map" })
            Assert.True(Play.Screen.Tap(int.Parse(lines.First(l => l.EndsWith(" Button " + tab)).Split(' ')[0])));
        Play.Wait();

        lines = Play.Lines();
        // For each glow image, the name of the nearest button line above it, taken as the third
        // word of a line shaped "number Button name".
        var glowing = lines.Where(l => l.EndsWith(" Image glow")).Select(glow => lines.Take(lines.IndexOf(glow)).Last(l => l.Contains(" Button ")).Split(' ')[2]);
        // Only the Map tab glows; Phone, lowered while still rising, shows no glow.
        Assert.Equal(new[] { "Map" }, glowing);
        Assert.Empty(Engine.Exceptions);
    }
}
