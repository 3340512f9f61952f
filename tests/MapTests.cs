/*
 * Checks the main menu's top bar and the map for a booted returning player. BootToMap boots with
 * an optional profile patch and taps closeButton while any UIBasePopup remains, after which the
 * helpers find zones in the scene by ZoneType. Zone state is read from named children of each zone
 * (lockTransform, warning, profitTimer, profitComplete), and girl placement is read both from
 * MapGameplayManager and from the GirlMapElement children in the scene, so the data and the view
 * must agree. Several tests boot twice with different patches to cover both sides of one rule.
 */
using System;
using System.Linq;
using Data;
using GameServerStandIn;
using Map;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The main menu, the map and its zones, driven from the returning player's map.</summary>
public class MapTests
{
    /// <summary>Boots the returning player and closes the popups the start shows over the map.</summary>
    static void BootToMap(Action setup = null)
    {
        Play.Boot(returning: true, setup: setup);
        // At most five closes, so a popup that will not close lets the later assertions fail
        // instead of looping forever.
        for (int i = 0; i < 5 && Object.FindObjectOfType<UIBasePopup>() != null; i++)
            Play.Tap("closeButton");
    }

    /// <summary>
    /// Single throws when a zone type has no zone or more than one in the scene, so a missing or
    /// duplicated zone fails here.
    /// </summary>
    static Zone ZoneOf(ZoneType type) => Object.FindObjectsOfType<Zone>().Single(z => z.Type == type);

    /// <summary>
    /// activeSelf reads the child's own flag regardless of its parents; Find returns null and this
    /// line throws when the zone has no child of that name.
    /// </summary>
    static bool Shown(ZoneType type, string part) => ZoneOf(type).transform.Find(part).gameObject.activeSelf;

    static int GirlsShownAt(ZoneType type) => ZoneOf(type).GetComponentsInChildren<GirlMapElement>().Length;

    /// <summary>Taps the first button holding <paramref name="fragment"/> below the zone's own button.</summary>
    static void TapInZone(ZoneType type, string fragment)
    {
        var lines = Play.Lines();
        // The zone's own button is the line ending in "Button" plus the zone type name; if none is
        // found FindIndex gives -1, and Skip(-1) starts from the first line.
        int zone = lines.FindIndex(l => l.EndsWith("Button " + type));
        // Takes the first matching button at or after the zone's line, so a same-named button of a
        // zone listed earlier is passed over.
        var line = lines.Skip(zone).First(l => l.Contains(" Button ") && l.Contains(fragment));
        // Each screen line starts with the number Screen.Tap expects; for a line "7 Button
        // profileComplete" this taps 7.
        Assert.True(Play.Screen.Tap(int.Parse(line.Split(' ')[0])));
    }

    [Fact]
    public void TopBarShowsTheProfileAndTabsAndPlusButtonsOpenTheirWindows()
    {
        BootToMap();

        // Values from the returning player's profile: 2500 dollars, 120 crystals, 18 of 20 energy,
        // day 4.
        Play.AssertShows("dollarsValue \"2500\"");
        Play.AssertShows("crystallValue \"120\"");
        Play.AssertShows("energyValue \"18/20\"");
        Play.AssertShows("dayText \"Day 4\"");
        // The day icon's sprite follows the time of day; the night boot in another test expects
        // the sprite named Night.
        Assert.Equal("Day", Object.FindObjectOfType<UIMainMenuWindow>().transform.Find("dayIcon").GetComponent<Image>().sprite.name);

        Play.Tap("Button Phone");
        Assert.True(Object.FindObjectOfType<UIPhoneWindow>() != null);
        Play.Tap("Button Profile");
        Assert.True(Object.FindObjectOfType<UIPersonalWindow>() != null);
        Play.Tap("Button Quest");
        Assert.True(Object.FindObjectOfType<UIQuestsWindow>() != null);
        Play.Tap("Button Shop");
        Assert.True(Object.FindObjectOfType<UIShopWindow>() != null);
        // Returning to the map closes the phone and shop windows.
        Play.Tap("Button Map");
        Assert.True(Object.FindObjectOfType<UIPhoneWindow>() == null && Object.FindObjectOfType<UIShopWindow>() == null);

        Play.Tap("addDollarsButton");
        // The plus buttons open the purchase windows whose texts end in "coins" and "crystals".
        Play.AssertShows(" coins\"");
        Play.Tap("addCrystalsButton");
        Play.AssertShows(" crystals\"");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnergyPlusRefillsForCrystalsOrOpensTheCrystalShop()
    {
        BootToMap();
        Play.Tap("addEnergyButton");
        Play.AssertShows("energyRefillCostText \"20\"");
        // What the server does on refill_energy: full energy for 20 crystals.
        GameServer.Profile["current_energy"] = 20;
        GameServer.Profile["hard_currency_count"] = 100;
        // The profile is patched before the tap so the reply the client reads after refill_energy
        // already shows full energy and 120 − 20 = 100 crystals.
        Play.Tap("buyButton");

        Assert.Equal(1, Play.Sent("refill_energy"));
        Play.AssertShows("energyValue \"20/20\"");
        Play.AssertShows("crystallValue \"100\"");
        // At full energy the plus button is hidden.
        Assert.False(Play.Shows("addEnergyButton"));

        // With 5 crystals against the refill's 20 the client sends nothing and asks for 20 − 5 =
        // 15 more.
        BootToMap(() => GameServer.Profile["hard_currency_count"] = 5);
        Play.Tap("addEnergyButton");
        Play.Tap("buyButton");

        Assert.Equal(0, Play.Sent("refill_energy"));
        Assert.True(Object.FindObjectOfType<UICrystallShopPopup>() != null);
        Play.AssertShows("You need 15 more crystals.");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MapShowsEachZonesLockAndTheGirlsPlacedThereForTheTimeOfDay()
    {
        BootToMap();

        // Every zone type but None has a map button, and only the Airport and the Hotel start
        // locked.
        foreach (ZoneType type in Enum.GetValues(typeof(ZoneType)).Cast<ZoneType>().Where(t => t != ZoneType.None))
        {
            Play.AssertShows("Button " + type);
            Assert.Equal(type == ZoneType.Airport || type == ZoneType.Hotel, Shown(type, "lockTransform"));
        }
        // By day: Mia (1) at the Beach, Lina (3) at the Square; Zoe is not yet available.
        Assert.Equal(new[] { 1 }, MapGameplayManager.Instance.GetGirlsAtZone(ZoneType.Beach).ToArray());
        Assert.Equal(new[] { 3 }, MapGameplayManager.Instance.GetGirlsAtZone(ZoneType.Square).ToArray());
        // One girl marker each at the Beach and the Square and none elsewhere, matching the
        // manager's lists above.
        Assert.Equal(new[] { 1, 0, 1, 0, 0, 0 }, new[] { ZoneType.Beach, ZoneType.NightClub, ZoneType.Square, ZoneType.Airport, ZoneType.Hotel, ZoneType.Mall }.Select(GirlsShownAt));

        // At night the Beach is closed: Mia is off the map, Lina stays at the Square.
        BootToMap(() => GameServer.Profile["time_of_day"] = (int)DayTimeType.Night);
        Assert.Equal(0, GirlsShownAt(ZoneType.Beach));
        Assert.Equal(1, GirlsShownAt(ZoneType.Square));
        Assert.Empty(MapGameplayManager.Instance.GetGirlsAtZone(ZoneType.Beach));
        // The day icon switches to the Night sprite.
        Assert.Equal("Night", Object.FindObjectOfType<UIMainMenuWindow>().transform.Find("dayIcon").GetComponent<Image>().sprite.name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OpenZoneOffersItsGirlAndVisitOpensTheDialogWithHerAndTheMallOpensTheGacha()
    {
        BootToMap();
        Play.Tap("Button Beach");
        Play.AssertShows("mainTitle \"BEACH\"");
        Play.AssertShows("girlName \"Mia\"");
        Play.Tap("visitButton");

        Assert.True(Object.FindObjectOfType<UIDialogWindow>() != null);
        // Visiting stores both the chosen girl and the chosen zone in the player data.
        Assert.Equal(1, MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id);
        Assert.Equal(ZoneType.Beach, MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id);
        // With the map hidden, no zone's warning goes on jumping.
        int logged = Debug.Lines.Count;
        Play.Wait(240);
        // Only log lines written after the visit are checked, which is why the count was taken
        // before the wait.
        Assert.DoesNotContain(Debug.Lines.Skip(logged), l => l.StartsWith("[Error]"));

        BootToMap();
        Play.Tap("Button Mall");
        // The Mall opens the gacha straight away instead of the visit popup that the other zones
        // show.
        Assert.True(Object.FindObjectOfType<UIGatchaPopup>() != null);
        Assert.True(Object.FindObjectOfType<UIVisitGirlPopup>() == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void UnlockingALockedZoneSendsUnlockRebuildsTheMapAndIntroducesItsGirl()
    {
        BootToMap();
        Play.Tap("Button Airport");
        // A locked zone's popup turns the visit button into UNLOCK and shows the condition and the
        // girl waiting there.
        Play.AssertShows("mainButtonText \"UNLOCK\"");
        Play.AssertShows("\"Reach a day\"");
        Play.AssertShows("Airport is open, and Zoe waits for you there!");
        Play.Tap("visitButton");

        // The unlock request carries zone_id 3 for the Airport; the map is then rebuilt without
        // the lock and Zoe is introduced in the new girl popup.
        Assert.Equal(1, Play.Sent("\"zone_id\":3},\"type\":\"unlock_zone\""));
        Assert.False(Shown(ZoneType.Airport, "lockTransform"));
        Assert.True(Object.FindObjectOfType<UINewGirlPopup>() != null);
        Play.AssertShows("Zoe loves long walks and good company.");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ClosedOrEmptyZoneShowsThePopupWhoseOkOnlyClosesIt()
    {
        // Lina stands at the Beach with Mia, so the Square is empty.
        BootToMap(() => GameServer.Profile["player_girl"]["3"]["current_zone_id"] = (int)ZoneType.Beach);

        // The NightClub is closed by day; its popup's visit button only closes the popup.
        Play.Tap("Button NightClub");
        Play.AssertShows("Closed at this time of day.");
        Play.Tap("visitButton");
        Assert.True(Object.FindObjectOfType<UIVisitGirlPopup>() == null);

        // After the patch the Square is empty, so its popup says nobody is here and the visit
        // button opens no dialog.
        Play.Tap("Button Square");
        Play.AssertShows("Nobody is here right now.");
        Play.Tap("visitButton");
        Assert.True(Object.FindObjectOfType<UIVisitGirlPopup>() == null);
        Assert.True(Object.FindObjectOfType<UIDialogWindow>() == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ZoneConditionsGateTheUnlockAndAZoneWithNoGirlUnlocksWithoutOne()
    {
        // Day 4 meets the Airport's day 4; one of the three items 103 falls short of the Hotel's.
        BootToMap();
        // warning shows on a zone whose unlock conditions are met: the Airport but not the Hotel.
        Assert.True(Shown(ZoneType.Airport, "warning"));
        Assert.False(Shown(ZoneType.Hotel, "warning"));
        Play.Tap("Button Hotel");
        Play.AssertShows("visitButton (disabled)");
        Play.AssertShows("\"Bring items\"");

        BootToMap(() =>
        {
            // Day 3 falls short of the Airport's day, while a count of 3 under player_item 7 meets
            // the Hotel's item condition, so the two warnings swap.
            GameServer.Profile["days_from_start"] = 3;
            GameServer.Profile["player_item"]["7"]["count"] = 3;
        });
        Assert.False(Shown(ZoneType.Airport, "warning"));
        Assert.True(Shown(ZoneType.Hotel, "warning"));
        Play.Tap("Button Airport");
        Play.AssertShows("visitButton (disabled)");
        Play.Tap("closeButton");
        Play.Tap("Button Hotel");
        Play.Tap("visitButton");

        Assert.Equal(1, Play.Sent("\"zone_id\":4},\"type\":\"unlock_zone\""));
        Assert.False(Shown(ZoneType.Hotel, "lockTransform"));
        // The Hotel has no girl, so unlocking it shows no new girl popup.
        Assert.True(Object.FindObjectOfType<UINewGirlPopup>() == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ZoneRevenueCountsDownThenCollectAddsItShowsTheIncomeAndRestarts()
    {
        // The Square (50 every 300 s) was last collected 280 s ago.
        BootToMap(() => GameServer.Profile["player_zone"]["2"]["last_update_time"] = DateTime.UtcNow.AddSeconds(-280));
        Assert.True(Shown(ZoneType.Square, "profitTimer"));
        Assert.False(Shown(ZoneType.Square, "profitComplete"));
        // Waits in steps of 60 frames, for at most 30 × 60 frames in all, until the collect mark
        // replaces the timer.
        for (int i = 0; i < 30 * 60 && !Shown(ZoneType.Square, "profitComplete"); i += 60)
            Play.Wait(60);
        Assert.False(Shown(ZoneType.Square, "profitTimer"));

        // Taps the collect button inside the Square, not a same-named one in another zone.
        TapInZone(ZoneType.Square, "profitComplete");
        Play.Wait(2);

        Assert.Equal(1, Play.Sent("\"zone_id\":2},\"type\":\"get_zone_revenue\""));
        // 2500 + 50 = 2550 after collecting the Square's 50, and the timer restarts just under 300
        // s, at 04:59.
        Play.AssertShows("dollarsValue \"2550\"");
        Play.AssertShows("incomeValue \"+50\"");
        Play.AssertShows("timerText \"04:59\"");
        Assert.False(Shown(ZoneType.Square, "profitComplete"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AProfileWithNoSuperDatingItemListStillPlacesTheGirls()
    {
        // The key is removed entirely, so girl placement must not depend on that list being
        // present.
        BootToMap(() => GameServer.Profile.Remove("player_super_dating_item"));

        Assert.Equal(new[] { 1 }, MapGameplayManager.Instance.GetGirlsAtZone(ZoneType.Beach).ToArray());
        Assert.Equal(1, GirlsShownAt(ZoneType.Square));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AZoneTapSoundWithAnOffsetStartsAfterItAndStaysPausedWhenPaused()
    {
        BootToMap();
        SoundResourceData tap = ResourceManager.Instance.GetResource<SoundResourceData>("tap_1");
        // A 1 s offset is set on the shared tap_1 resource before the tap, so the sound played by
        // the tap picks it up.
        tap.Offset = 1f;
        var line = Play.Lines().First(l => l.EndsWith("Button Beach"));
        // Taps the Beach button by its line number to play the tap sound.
        Assert.True(Play.Screen.Tap(int.Parse(line.Split(' ')[0])));
        Play.Wait(1);
        // The sound started by this tap is the only source whose start time lies in the future.
        var sound = SoundManager.Instance.GetComponentsInChildren<SoundSource>().Single(s => s.StartTimestamp > Time.time);

        // 30 frames after the tap the offset has not yet run out; after 66 in all the sound plays.
        Play.Wait(30);
        Assert.False(sound.source.isPlaying);
        Play.Wait(36);
        Assert.True(sound.source.isPlaying);

        // When paused the sound stops playing but its source stays taken, so IsFree is false.
        sound.Pause();
        Play.Wait(6);
        Assert.False(sound.source.isPlaying);
        Assert.False(sound.IsFree);
        Assert.Empty(Engine.Exceptions);
    }
}
