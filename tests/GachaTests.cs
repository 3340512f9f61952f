/*
 * Drives the Mall's gacha popup through whole-game UI tests. Each test boots the returning player
 * with a server profile patched in setup, opens the Mall through OpenMall, taps a roll button,
 * then checks the request the client sent and what the screen shows. The roll timer in the profile
 * decides whether a roll is free (run out) or paid in crystals, so tests vary it with the crystal
 * count to reach each branch. Listed rewards are counted through Rewards, and tests end by
 * asserting that no engine exception was raised.
 */
using System.Linq;
using Data;
using GameServerStandIn;
using Spine.Unity;
using UI;
using UnityEngine;
using Xunit;

public class GachaTests
{
    /// <summary>The returning player on the map, a Mall timer that has run out unless <paramref name="rollTimer"/> says otherwise, then the Mall tapped.</summary>
    static void OpenMall(int rollTimer = 0, int crystals = 120)
    {
        Play.Boot(returning: true, setup: () =>
        {
            // Patched through setup so the booted game reads these values; 0 leaves the free roll
            // ready, while the 3600 used below keeps the timer running so rolls cost crystals.
            GameServer.Profile["gacha_roll_next_time"] = rollTimer;
            GameServer.Profile["hard_currency_count"] = crystals;
        });
        // The start's popups are closed first so the Mall tap reaches the map.
        QuestsScreen.ClosePopups();
        Play.Tap("Button Mall");
        Assert.True(QuestsScreen.Shown<UIGatchaPopup>());
    }

    /// <summary>
    /// Counts only reward items parented directly to rewardsTransform, so the UIGatchaRewardItem
    /// copies inside the group tooltip are left out.
    /// </summary>
    static int Rewards() => Object.FindObjectsOfType<UIGatchaRewardItem>().Count(item => item.transform.parent.name == "rewardsTransform");

    [Fact]
    public void FreeRollFromTheMallOpensTheBoxThenListsTheReward()
    {
        OpenMall();
        // No cost label is shown while the free roll is ready.
        Assert.False(Play.Shows("oneTimeOpenCost"));

        Play.Tap("oneTimeOpenButton");
        // is_force false marks the free roll; the paid rolls in the other tests send true.
        Assert.Equal(1, Play.Sent("\"times\":1,\"is_force\":false"));
        Assert.Equal("open", Object.FindObjectOfType<SkeletonGraphic>().startingAnimation);
        // Right after the tap the box plays its open animation and no reward is listed yet.
        Assert.Equal(0, Rewards());

        // After 120 frames the animation has given way to idle and exactly one reward is listed.
        Play.Wait(120);
        Assert.Equal("idle", Object.FindObjectOfType<SkeletonGraphic>().startingAnimation);
        Assert.Equal(1, Rewards());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SingleRollsOpenTheNewPhotoOutfitAndGirlPopupsAndTenRollsOpenNone()
    {
        OpenMall();
        var popups = new System.Collections.Generic.List<string>();
        for (int roll = 0; roll < 5; roll++)
        {
            Play.Tap("oneTimeOpenButton");
            Play.Wait(180);
            // Records "girl", the title line of the photo popup (which also carries the outfit
            // title), or "none" for each of the five rolls.
            popups.Add(QuestsScreen.Shown<UINewGirlPopup>() ? "girl" : QuestsScreen.Shown<UINewPhotoPopup>() ? Play.Lines().First(l => l.Contains("Text title")) : "none");
            // Clears the reward popups but keeps the gacha open so the next roll can be tapped.
            QuestsScreen.ClosePopups(keep: typeof(UIGatchaPopup));
        }
        // The stand-in's rewards in order: two items, photo 12, outfit 132, girl 2.
        Assert.Equal(new[] { "none", "none" }, popups.Take(2));
        Assert.Contains("new photo", popups[2]);
        Assert.Contains("new outfit", popups[3]);
        Assert.Equal("girl", popups[4]);

        // Ten rolls go out as one forced request, list all ten rewards at once and raise no
        // new-girl or new-photo popup.
        Play.Tap("tenTimesOpenButton");
        Play.Wait(360);
        Assert.Equal(1, Play.Sent("\"times\":10,\"is_force\":true"));
        Assert.Equal(10, Rewards());
        Assert.False(QuestsScreen.Shown<UINewGirlPopup>() || QuestsScreen.Shown<UINewPhotoPopup>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RollsCostCrystalsWhileTheMallTimerRunsAndTooFewOpenTheTooltipAndTheShop()
    {
        OpenMall(rollTimer: 3600);
        // With 3600 s left on the timer a single roll costs 9 crystals.
        Play.AssertShows("Text oneTimeOpenCost \"9\"");
        Play.Tap("oneTimeOpenButton");
        Assert.Equal(1, Play.Sent("\"times\":1,\"is_force\":true"));

        // At 60 crystals the ten-roll is refused locally: no roll_gacha request leaves and the
        // message asks for 9 more, so the ten-roll costs 60 + 9 = 69 here.
        OpenMall(rollTimer: 3600, crystals: 60);
        Play.Tap("tenTimesOpenButton");
        Assert.Equal(0, Play.Sent("roll_gacha"));
        Play.AssertShows("You need 9 more crystals.");
        Assert.True(QuestsScreen.Shown<UICrystallShopPopup>());

        // 5 crystals against the single roll's 9 leaves 9 − 5 = 4 short.
        OpenMall(rollTimer: 3600, crystals: 5);
        Play.Tap("oneTimeOpenButton");
        Assert.Equal(0, Play.Sent("roll_gacha"));
        Play.AssertShows("You need 4 more crystals.");
        Assert.True(QuestsScreen.Shown<UICrystallShopPopup>());

        // Once the timer has run out the single roll is free even at 5 crystals.
        OpenMall(crystals: 5);
        Play.Tap("oneTimeOpenButton");
        Assert.Equal(1, Play.Sent("\"times\":1,\"is_force\":false"));
    }

    [Fact]
    public void GroupIconOpensTheGroupTooltipWithThatGroupsRewards()
    {
        OpenMall();
        // The group icons come in reward-type order; the first is the items' group.
        QuestsScreen.Click(Object.FindObjectsOfType<UIGatchaRewardGroupElement>().First());
        // Gives the tooltip time to open.
        Play.Wait(60);

        var tooltip = Object.FindObjectOfType<UIGatchaGroupTooltip>();
        Assert.True(tooltip != null);
        Play.AssertShows("\"Items\"");
        // The tooltip lists every reward of type Item in the static data, not only a sample.
        Assert.Equal(StaticData.Data.GatchaRewards.Count(r => r.Type == GatchaRewardType.Item), tooltip.GetComponentsInChildren<UIGatchaRewardItem>().Length);
        Assert.Empty(Engine.Exceptions);
    }
}
