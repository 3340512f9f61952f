/*
 * Drives the quests screen end to end through the booted game, checking both what the screen shows
 * and which requests reach the server through Play.Sent and Play.Actions. Each test boots a
 * returning player, clears the start popups and opens the Quest screen. It then taps by screen
 * text or calls QuestManager directly. The QuestsScreen helpers read the text dump from
 * Play.Lines, whose lines begin with a numeric element id that Play.Screen.Tap takes. Setup
 * callbacks edit GameServer.Profile before the boot loads it, while SetQuest edits it later so
 * that the next profile read reflects a server-side change.
 */
using System;
using System.Linq;
using Data;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Screen helpers of the gacha, quests, calendar, event, cross-promo and rate-us tests.</summary>
static class QuestsScreen
{
    /// <summary>
    /// True while any live object of type T exists in the scene, whether or not it is visible.
    /// </summary>
    public static bool Shown<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>() != null;

    /// <summary>Closes the popups on top (the start's promo and calendar...) until none is left but one of type <paramref name="keep"/>.</summary>
    public static void ClosePopups(Type keep = null)
    {
        // Capped at 10 rounds so that a popup with no close button cannot hang the test. Each
        // round either taps a close button or waits 30 frames for a popup that is still opening.
        // With keep set, popups of that type are not counted, so the loop ends once only they
        // remain; if no popup is up at all, nothing runs.
        for (int i = 0; i < 10 && UnityEngine.Object.FindObjectsOfType<UIBasePopup>().Any(p => keep == null || !keep.IsInstanceOfType(p)); i++)
        {
            if (Play.Shows("Button closeButton"))
                Play.Tap("Button closeButton");
            else
                Play.Wait(30);
        }
    }

    /// <summary>Taps the button that <paramref name="owner"/> shows (its first one), as the finger does.</summary>
    public static void Click(Component owner)
    {
        // Only buttons active in the hierarchy count, and First throws if there are none, which
        // fails the test. The interactable assertion is needed because onClick.Invoke runs the
        // handlers even on a button the player could not press.
        var button = owner.GetComponentsInChildren<Button>().First(b => b.gameObject.activeInHierarchy);
        Assert.True(button.interactable);
        button.onClick.Invoke();
        Play.Wait();
    }

    /// <summary>Taps the last button listed at or above the line holding <paramref name="fragment"/> (a quest's Take, a day's cell), or with <paramref name="below"/> the first one under it; runs no frame.</summary>
    public static void TapNear(string fragment, bool below = false)
    {
        var lines = Play.Lines();
        // Lines look like "7 Button takeRewardButton"; the first space-separated token is the id
        // that is tapped.
        int at = lines.FindIndex(l => l.Contains(fragment));
        Assert.True(at >= 0, $"no \"{fragment}\" on screen:\n{string.Join("\n", lines)}");
        // Both branches include the matched line itself: Take(at + 1) ends at it and Skip(at)
        // starts at it. Example: with "6 Button takeRewardButton" above "7 Text title ...Talk to
        // the girls 3 times...", the default branch taps 6.
        var line = below ? lines.Skip(at).First(l => l.Contains(" Button ")) : lines.Take(at + 1).Last(l => l.Contains(" Button "));
        // Screen.Tap returns false for a disabled element, which fails the assertion here.
        Assert.True(Play.Screen.Tap(int.Parse(line.Split(' ')[0])));
    }

    /// <summary>Runs frames one at a time until the screen shows <paramref name="fragment"/>, for what shows only briefly (income tooltips).</summary>
    public static bool SeenWithin(string fragment, int frames = 120)
    {
        // Checks before each frame, so text already shown returns true without running a frame.
        // Running one frame at a time keeps a brief tooltip from being skipped over, as a
        // multi-frame wait could do.
        for (int i = 0; i < frames; i++)
        {
            if (Play.Shows(fragment))
                return true;
            Engine.RunFrame();
        }
        return false;
    }

    /// <summary>Sets a quest of the server's profile, as the server keeps it.</summary>
    public static void SetQuest(int questId, int state, int goalId, int progress)
    {
        // player_quest is a JObject keyed by strings rather than an array.
        var quests = (JObject)GameServer.Profile["player_quest"];
        // Matched by quest_id rather than by key, since keys need not equal ids.
        var row = quests.Properties().Select(p => p.Value).FirstOrDefault(q => (int)q["quest_id"] == questId);
        if (row == null)
        {
            row = new JObject { ["quest_id"] = questId };
            // The new key is the row count plus one, so with five rows the new row goes under "6".
            quests[(quests.Count + 1).ToString()] = row;
        }
        row["complete_state"] = state;
        // Replaces the whole goals object, so the quest keeps only this one goal.
        row["goals"] = new JObject { [goalId.ToString()] = new JObject { ["quest_goal_id"] = goalId, ["current_progress"] = progress } };
    }
}

public class QuestsTests
{
    [Fact]
    public void QuestTabsShowTheirQuestsWithProgress()
    {
        Play.Boot(returning: true);
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");

        // The default tab shows normal quests only; the daily and event texts must be absent.
        Play.AssertShows("Talk to the girls 3 times");
        Play.AssertShows("Text progress \"3/3\"");
        Play.AssertShows("Button takeRewardButton");
        Assert.False(Play.Shows("Spend 10 energy") || Play.Shows("Collect 5 pumpkins"));

        Play.Tap("DailyQuests");
        Play.AssertShows("Spend 10 energy");
        Play.AssertShows("Text progress \"4/10\"");
        Play.AssertShows("Answer 2 questions right");
        Assert.False(Play.Shows("Talk to the girls"));

        Play.Tap("EventQuests");
        Play.AssertShows("Collect 5 pumpkins");
        Play.AssertShows("Text progress \"2/5\"");
        Play.AssertShows("Button skipButton");
        Assert.False(Play.Shows("Spend 10 energy"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnEmptyTabIsSwitchedOffAndATapOnItKeepsTheNormalQuests()
    {
        // Removing profile row "5" leaves the event tab with no quests, as the assertions below
        // expect.
        Play.Boot(returning: true, setup: () => ((JObject)GameServer.Profile["player_quest"]).Remove("5"));
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");

        var tab = Play.Lines().Single(l => l.Contains(" Button EventQuests"));
        Assert.EndsWith("(disabled)", tab);
        // A tap on the disabled tab is refused, and after a frame the normal quests must still be
        // listed.
        Assert.False(Play.Screen.Tap(int.Parse(tab.Split(' ')[0])));
        Play.Wait();
        Play.AssertShows("Talk to the girls 3 times");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TakeSendsTakeQuestRewardShowsTheRewardsAndTheNextQuestComes()
    {
        Play.Boot(returning: true);
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");

        QuestsScreen.TapNear("Talk to the girls 3 times");
        // What the server keeps after the take: quest 2 done, its next quest (3) begun.
        QuestsScreen.SetQuest(2, 3, 201, 3);
        QuestsScreen.SetQuest(3, 1, 301, 0);
        // The reward texts show only briefly, so SeenWithin watches frame by frame instead of
        // waiting.
        Assert.True(QuestsScreen.SeenWithin("\"+5\""));
        Assert.True(QuestsScreen.SeenWithin("\"+2\""));
        // is_force false marks an ordinary take rather than a paid skip.
        Assert.Equal(1, Play.Sent("\"quest_id\":2,\"is_force\":false"));

        // Gives the screen 60 frames to reload and replace the taken quest with quest 3.
        Play.Wait(60);
        Play.AssertShows("Open the beach");
        Play.AssertShows("Text progress \"0/1\"");
        Assert.False(Play.Shows("Talk to the girls"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EventQuestIsSkippedForCrystalsThroughTheBuyPopup()
    {
        Play.Boot(returning: true);
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");
        Play.Tap("EventQuests");

        // Three pumpkins left at 9 crystals each.
        Play.Tap("skipButton");
        Play.AssertShows("Text skipCostText \"27\"");
        Play.Tap("buyButton");
        // is_force true marks the paid skip, and the request carries the 27-crystal cost.
        Assert.Equal(1, Play.Sent("\"quest_id\":71,\"is_force\":true"));
        Assert.Equal(1, Play.Sent("s_crystals\\\":27"));

        // Rebooting with 20 crystals against the 27 cost leaves 27 - 20 = 7 short, so no take is
        // sent and the crystal shop opens instead.
        Play.Boot(returning: true, setup: () => GameServer.Profile["hard_currency_count"] = 20);
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");
        Play.Tap("EventQuests");
        Play.Tap("skipButton");
        Play.Tap("buyButton");
        Assert.Equal(0, Play.Sent("take_quest_reward"));
        Play.AssertShows("You need 7 more crystals.");
        Assert.True(QuestsScreen.Shown<UICrystallShopPopup>());
    }

    [Fact]
    public void EventStripOpensItsPopupWhoseConfirmShowsTheEventQuests()
    {
        Play.Boot(returning: true);
        QuestsScreen.ClosePopups();

        QuestsScreen.Click(UnityEngine.Object.FindObjectOfType<UIEventElement>());
        Play.AssertShows("Text popupTitle \"Halloween\"");
        Play.Tap("confirmButton");

        // Confirming the event popup must switch the quests controller to its EventQuests tab.
        Assert.Equal(MenuButtonType.EventQuests, UnityEngine.Object.FindObjectOfType<UIQuestsController>().MenuButtonType);
        Play.AssertShows("Collect 5 pumpkins");
        Assert.False(Play.Shows("Talk to the girls"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ProgressGoesToTheMatchingGoalsOfQuestsInProgressOnly()
    {
        // Quest 35 is put in progress, with goal 3501 at progress 3, so that the all-quests goal
        // can be counted below.
        Play.Boot(returning: true, setup: () => QuestsScreen.SetQuest(35, 1, 3501, 3));
        // Counts the sent requests that name the given goal id.
        int Updates(string goal) => Play.Sent("\"goal_id\":" + goal);

        QuestManager.Instance.UpdateQuestProgress(QuestGoalType.SpendEnergy, 4);
        QuestManager.Instance.UpdateQuestProgress(QuestGoalType.Dialog, 1, 3);
        // Item 101 matches no goal in progress, so this call sends nothing.
        QuestManager.Instance.UpdateQuestProgress(QuestGoalType.CollectItem, 2, 101);
        Play.Wait();
        Assert.Equal(1, Play.Sent("\"goal_id\":5101,\"goal_progress\":4"));
        // Quests 2 and 52 count dialogs but are complete; quest 71 counts pumpkins (104) only.
        Assert.Equal(0, Updates("201") + Updates("5201") + Updates("7101"));

        QuestManager.Instance.UpdateQuestProgress(QuestGoalType.CollectItem, 2, 104);
        // A CollectItem update with no item argument also reaches goal 7101, which makes two
        // updates together with the item-104 call.
        QuestManager.Instance.UpdateQuestProgress(QuestGoalType.CollectItem, 1);
        Play.Wait();
        Assert.Equal(2, Updates("7101"));

        // Taking a daily quest moves the all-daily-quests goal; taking that one (57) does not.
        QuestManager.Instance.TakeQuestReward(52);
        Play.Wait();
        Assert.Equal(1, Play.Sent("\"goal_id\":5701,\"goal_progress\":1"));
        // Taking quest 57 itself must not move its own goal, so the count stays at 1.
        QuestManager.Instance.TakeQuestReward(57);
        Play.Wait();
        Assert.Equal(1, Updates("5701"));

        // Only a normal quest moves the all-quests goal: not a daily one (above), not an event one.
        QuestManager.Instance.TakeQuestReward(71);
        Play.Wait();
        // Taking event quest 71 must leave goal 3501 untouched.
        Assert.Equal(0, Updates("3501"));
        QuestManager.Instance.TakeQuestReward(2);
        Play.Wait();
        Assert.Equal(1, Play.Sent("\"goal_id\":3501,\"goal_progress\":1"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RewardsOpenTheGirlAndPhotoPopupsAndAFullGalleryOffersMorePlaces()
    {
        Play.Boot(returning: true);
        QuestsScreen.ClosePopups();

        // Quest 3's reward brings a new girl and quest 4's reward brings a photo, each opening its
        // own popup.
        QuestManager.Instance.TakeQuestReward(3);
        Play.Wait();
        Assert.True(QuestsScreen.Shown<UINewGirlPopup>());
        QuestsScreen.ClosePopups();

        QuestManager.Instance.TakeQuestReward(4);
        Play.Wait();
        Play.AssertShows("You got a new photo!");
        QuestsScreen.ClosePopups();

        // With max_photo_count at 1 the gallery has no room for the photo, so the buy-gallery
        // popup asks for 1 more place.
        Play.Boot(returning: true, setup: () => GameServer.Profile["max_photo_count"] = 1);
        QuestsScreen.ClosePopups();
        QuestManager.Instance.TakeQuestReward(4);
        Play.Wait();
        Assert.True(QuestsScreen.Shown<UIBuyGalleryPopup>());
        Play.AssertShows("Your gallery needs 1 more places.");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLastQuestShowsItsSecretRewardAndEndsTheQuests()
    {
        int newQuests = 0;
        // State 2 with progress 5 makes quest 35 ready to take. The handler counts OnNewQuestTaken
        // events, and the count must stay 0 because no quest follows the last one.
        Play.Boot(returning: true, setup: () => QuestsScreen.SetQuest(35, 2, 3501, 5));
        QuestManager.Instance.OnNewQuestTaken += id => newQuests++;
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");

        // The secret reward button sits below the quest line, hence below: true.
        QuestsScreen.TapNear("Complete all the tasks", below: true);
        Assert.True(QuestsScreen.SeenWithin("Reward for all tasks"));

        QuestManager.Instance.TakeQuestReward(35);
        Play.Wait();
        Play.AssertShows("All tasks done");
        Assert.Equal(0, newQuests);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APhotoRewardMissingFromThePhotosStillOpensItsTooltip()
    {
        Play.Boot(returning: true, setup: () => QuestsScreen.SetQuest(4, 1, 401, 0));
        // Points the photo reward at id 999 after the boot, so the tooltip has to open for a photo
        // that is not in the loaded photos.
        StaticData.Data.Quests.First(q => q.Id == 4).Rewards[0].IntParameter = 999;
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");

        QuestsScreen.TapNear("Get a new photo", below: true);
        Play.Wait(6);
        Play.AssertShows("Text mainText");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheEventTabStaysShownWhenItRefreshesWithNoDailyQuests()
    {
        // Rows 2, 3 and 4 are removed before the boot loads the profile.
        Play.Boot(returning: true, setup: () =>
        {
            var quests = (JObject)GameServer.Profile["player_quest"];
            quests.Remove("2");
            quests.Remove("3");
            quests.Remove("4");
        });
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");
        Play.Tap("EventQuests");

        // This progress update makes the screen refresh, and the screen must stay on the event tab
        // rather than fall back to normal quests.
        QuestManager.Instance.UpdateQuestProgress(QuestGoalType.CollectItem, 1, 104);
        Play.Wait();
        Assert.Equal(1, Play.Sent("\"goal_id\":7101"));
        Assert.Equal(MenuButtonType.EventQuests, UnityEngine.Object.FindObjectOfType<UIQuestsController>().MenuButtonType);
        Play.AssertShows("Collect 5 pumpkins");
        Assert.False(Play.Shows("Talk to the girls"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARefusedQuestRewardUnlocksTheScreen()
    {
        // The server refuses every take_quest_reward request in this test.
        Play.Boot(returning: true, setup: () => GameServer.RefusedAction = "take_quest_reward");
        QuestsScreen.ClosePopups();
        Play.Tap("Button Quest");

        QuestsScreen.TapNear("Talk to the girls 3 times");
        Play.Wait();
        Assert.Equal(1, Play.Actions("take_quest_reward"));
        // After the refusal, the lock overlay must be gone and the take button must be back.
        Assert.False(Play.Shows("lockedSprite"));
        Play.AssertShows("Button takeRewardButton");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AffectionRewardRefusedUnlocksTheScreenAndOneWithoutRewardsIsTaken()
    {
        Play.Boot(returning: true, setup: () => GameServer.RefusedAction = "take_affection_reward");
        QuestsScreen.ClosePopups();
        Play.Tap("Button Square");
        Play.Tap("visitButton");
        // Gives the visit 300 frames to load before opening the affection menu.
        Play.Wait(300);
        // Clears the rewards of every affection of the selected girl, so the accepted take below
        // has nothing to show.
        MainInterface.Instance.PlayerData.MainData.SelectedGirl.Affections.ForEach(a => a.Rewards = null);
        Play.Tap("menuButton");
        Play.Tap("affectionButton");

        Play.Tap("takeRewardButton");
        Assert.Equal(1, Play.Actions("take_affection_reward"));
        Assert.False(Play.Shows("lockedSprite"));

        // With the refusal cleared, the second take is accepted; it must not open a photo popup
        // and must not leave the screen locked.
        GameServer.RefusedAction = null;
        Play.Tap("takeRewardButton");
        Assert.Equal(2, Play.Actions("take_affection_reward"));
        Assert.False(Play.Shows("lockedSprite"));
        Assert.False(QuestsScreen.Shown<UINewPhotoPopup>());
        Assert.Empty(Engine.Exceptions);
    }
}
