using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Dialog;
using Game.Match3;
using GameServerStandIn;
using UI;
using UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests
{
    /// <summary>
    /// The live player's main data, read after actions to check currency, energy and outfit
    /// changes.
    /// </summary>
    static Maindata Main => MainInterface.Instance.PlayerData.MainData;

    /// <summary>The returning player taps the zone on the map, then Visit in the popup, and hears the greeting.</summary>
    static void Visit(string zone, Action setup = null)
    {
        Play.Boot(returning: true, setup);
        // Closes at most five popups the boot may show over the map; the cap ends the loop if a
        // close button keeps reappearing.
        for (int i = 0; i < 5 && Play.Shows("Button closeButton"); i++)
            Play.Tap("closeButton");
        Play.Tap($"Button {zone}");
        Play.Tap("visitButton");
        // The 300-frame wait gives the greeting time to finish before a test inspects the screen.
        Play.Wait(300);
    }

    /// <summary>Taps the right or a wrong answer of the question on screen; returns the soft currency it paid at once.</summary>
    static int Answer(bool right)
    {
        Play.WaitFor("Button answer_");
        var lines = Play.Lines().Where(l => l.Contains(" Button answer_")).ToList();
        // Word 2 of a dump line is the button name, so stripping answer_ leaves the answer key;
        // e.g. "12 Button answer_sea_yes" yields sea_yes and tap index 12.
        var keys = lines.Select(l => l.Split(' ')[2].Substring("answer_".Length)).ToList();
        // Finds the question by the first shown key, which assumes answer keys are unique across
        // all question groups; First throws if none matches.
        var question = DialogDatabase.Data.QuestionGroups.SelectMany(g => g.Questions).First(q => q.AnswersKeys.Any(a => a.AnswerKey == keys[0]));
        // CorrectAnswer is an index into AnswersKeys.
        string correct = question.AnswersKeys[question.CorrectAnswer].AnswerKey;
        int before = Main.SoftCurrency;
        // (k == correct) == right picks the correct key when right is true and the first wrong key
        // otherwise; that line's leading number is the tap index.
        Assert.True(Play.Screen.Tap(int.Parse(lines[keys.FindIndex(k => (k == correct) == right)].Split(' ')[0])));
        // Measured straight after the tap, so only currency paid at once counts, not anything the
        // rest of the dialog pays.
        return Main.SoftCurrency - before;
    }

    /// <summary>Taps the first button whose line names <paramref name="fragment"/>, without waiting.</summary>
    static void Press(string fragment)
    {
        var line = Play.Lines().First(l => l.Contains(" Button ") && l.Contains(fragment));
        // Taps without any wait, for tests where the timing between two presses matters.
        Assert.True(Play.Screen.Tap(int.Parse(line.Split(' ')[0])));
    }

    /// <summary>Talks, answers right or wrong and waits for the talk to end; returns the soft currency the answer paid.</summary>
    static int Talk(bool right)
    {
        bool ended = false;
        // The handler is attached before the talk tap so the EndDialog stage cannot be missed, and
        // removed afterwards so repeated talks in one test do not stack handlers.
        Action<DialogStageInfo> onStage = stage => ended |= stage.Type == StageType.EndDialog;
        DialogGameplayManager.Instance.OnDialogStageStarted += onStage;
        Play.Tap("talkButton");
        int paid = Answer(right);
        // Allows up to 1200 frames for the dialog to reach EndDialog; the assertion below fails
        // the test if it never does.
        for (int i = 0; i < 1200 && !ended; i++)
            Engine.RunFrame();
        DialogGameplayManager.Instance.OnDialogStageStarted -= onStage;
        Assert.True(ended);
        return paid;
    }

    /// <summary>
    /// Passes only if at least one found component sits on an object active in the hierarchy.
    /// </summary>
    static bool Shown<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Any(c => c.gameObject.activeInHierarchy);

    /// <summary>
    /// Includes inactive children; the tests match the yielded sprite names against asset names
    /// such as girl_3_emotion_neutral_eye.
    /// </summary>
    static IEnumerable<string> Sprites(Component root) => root.GetComponentsInChildren<Image>(true).Where(i => i.sprite != null).Select(i => i.sprite.name);

    // ---- the jobs, from the player ----

    [Fact]
    public void VisitShowsTheGirlInHerOutfitWithHerEmotionsNameHeartsEnergyZoneAndMusic()
    {
        Visit("Square");

        Assert.True(Shown<UIDialogWindow>());
        Play.AssertShows("Text girlName \"Lina\"");
        Play.AssertShows("Text energyText \"18/20\"");
        Play.AssertShows("Text fatigueText \"4/5\"");
        var girl = UnityEngine.Object.FindObjectsOfType<UIGirl>().Single();
        Assert.StartsWith("girl_3_full_standart", girl.name);
        // After her greeting she is back to her neutral face.
        Assert.Contains("girl_3_emotion_neutral_eye", Sprites(girl));
        Assert.Contains("girl_3_emotion_neutral_mouth", Sprites(girl));
        var window = UnityEngine.Object.FindObjectOfType<UIDialogWindow>();
        var hearts = Sprites(window).Where(s => s.EndsWith("_heart")).ToList();
        // Heart images are read in hierarchy order: the first three must be full, and exactly
        // seven must be empty.
        Assert.Equal(new[] { "full_heart", "full_heart", "full_heart" }, hearts.Take(3));
        Assert.Equal(7, hearts.Count(h => h == "empty_heart"));
        Assert.Contains("zone_2_bg", Sprites(window));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == "talk_theme" && s.isPlaying);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TalkTakesEnergyTypesTheLinesAsksAndGoesOnWhenHerEmotionEnds()
    {
        Visit("Beach");
        var log = new List<string>();
        DialogGameplayManager.Instance.OnDialogStageStarted += stage => log.Add(stage.Type.ToString());
        UnityEngine.Object.FindObjectsOfType<UIGirl>().Single().OnEmotionEnded += emotion => log.Add("emotion " + emotion.Type);

        // Seeds Unity's random generator so any random choice made during the talk is the same on
        // every run.
        UnityEngine.Random.InitState(1);
        Press("talkButton");
        // Energy is taken on the press itself, since these checks run before any frame passes.
        Assert.Equal(17, Main.EnergyCount);
        Assert.Equal(4, Main.SelectedGirl.CurrentEnergy);
        Play.Wait();
        Assert.Equal(1, Play.Actions("start_dialog"));

        // The line is typed a letter at a time; a tap on the bubble shows all of it.
        string typed = Play.Lines().Single(l => l.Contains(" Text text ")).Split('"')[1];
        Play.Tap("Button button");
        string full = Play.Lines().Single(l => l.Contains(" Text text ")).Split('"')[1];
        Assert.StartsWith(typed, full);
        Assert.True(typed.Length < full.Length);

        Play.WaitFor("Text text \"Mia: Do you like the sea?\"");
        // 30 is the right-answer pay with no talk gift; the last test expects 36 when gifts add
        // 20%.
        Assert.Equal(30, Answer(right: true));
        for (int i = 0; i < 1200 && !log.Contains("EndDialog"); i++)
            Engine.RunFrame();
        // Matches the tail of the sent JSON, so exactly one complete_dialog carrying a correct
        // answer must have been sent.
        Assert.Equal(1, Play.Sent("\"is_correct\":true},\"type\":\"complete_dialog\""));

        var stages = log.Where(l => !l.StartsWith("emotion")).ToList();
        Assert.Equal(new[] { "ShowGirl", "Dialog", "Dialog", "GirlQuestion", "Dialog", "EndDialog" }, stages);
        int emotionEnded = log.IndexOf("emotion Positive");
        // The positive emotion triggered by the right answer must end after the question and
        // before the final Dialog stage starts, which shows the dialog waits for her emotion
        // before going on.
        Assert.True(emotionEnded > log.IndexOf("GirlQuestion") && emotionEnded < log.LastIndexOf("Dialog"));
        Assert.DoesNotContain(Play.Lines(), l => l.Contains(" Button answer_") || l.Contains(" Text text "));
        // Her talking face on the next line loops until the line ends; the joy's last part does not end it.
        Assert.DoesNotContain("emotion Talking", log);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TalkWithoutEnergyOffersTheRefillThenTheCrystalShop()
    {
        Visit("Beach");
        // Emptying player energy after the visit makes the talk button offer the refill instead of
        // starting a dialog.
        Main.EnergyCount = 0;

        Play.Tap("talkButton");
        Assert.True(Shown<UIBuyEnergyPopup>());
        Play.Tap("buyButton");
        Assert.Equal(1, Play.Actions("refill_energy"));
        Assert.Equal(0, Play.Actions("start_dialog"));

        // With no crystals either, the buy button opens the crystal shop and no second
        // refill_energy is sent.
        Main.EnergyCount = 0;
        Main.HardCurrency = 0;
        Play.Tap("talkButton");
        Play.Tap("buyButton");
        Assert.True(Shown<UICrystallShopPopup>());
        Assert.Equal(1, Play.Actions("refill_energy"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DateStartsTheMatchATiredGirlSaysSoAndSuperDateOpensAfterFiveDates()
    {
        Visit("Square");
        Play.Tap("superDateButton");
        // The girl here has 3 dates (see datesValue 3/10 below), so a super date after five needs
        // 2 more.
        Play.AssertShows("Super dates open after 2 more dates.");
        Assert.False(Shown<UISuperGamePopup>());

        Play.Tap("dateButton");
        Play.Tap("startButton");
        Play.WaitFor("Lina: Let's play!");
        Play.WaitFor(" Gem ");
        Assert.True(Shown<UIMatch3Window>());

        // The profile edit runs before boot, so this girl starts out tired.
        Visit("Square", () => GameServer.Profile["player_girl"]["3"]["available_status"] = (int)GirlState.Tired);
        Play.Tap("dateButton");
        Play.WaitFor("Lina: I'm too tired now...");
        Assert.False(Shown<UIStartMatchPopup>());

        Visit("Beach");
        Play.Tap("superDateButton");
        Assert.True(Shown<UISuperGamePopup>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GirlEnergyRefillCostsHundredSoftAndOutfitArrowsChangeAndSaveHerOutfit()
    {
        Visit("Square", () => GameServer.Profile["player_girl"]["3"]["current_energy"] = 0);
        Play.Tap("refillGirlEnergy");
        Assert.Equal(1, Play.Actions("refill_girl_energy"));

        // Soft currency of 99 is one under the 100 refill price, so the crystal shop opens and
        // refill_girl_energy stays at one.
        StaticData.Data.Profile.SoftCurrency = 99;
        Play.Tap("refillGirlEnergy");
        Assert.True(Shown<UICrystallShopPopup>());
        Assert.Equal(1, Play.Actions("refill_girl_energy"));
        Play.Tap("closeButton");

        Play.AssertShows("Text outfitsValue \"2/4\"");
        Press("rightOutfitArrow");
        // One frame lets the girl view swap to the party outfit before its object name is checked.
        Engine.RunFrame();
        Assert.StartsWith("girl_3_full_party", UnityEngine.Object.FindObjectsOfType<UIGirl>().Single().name);
        Assert.Equal(OutfitType.Party, Main.SelectedGirl.CurrentOutfit.Type);
        Play.Wait();
        // The wait lets the save go out; exactly one message carrying item_id 332 must be sent.
        Assert.Equal(1, Play.Sent("\"item_id\":332"));
        Assert.False(Play.Shows("Button rightOutfitArrow"));

        Play.Tap("leftOutfitArrow");
        Assert.StartsWith("girl_3_full_standart", UnityEngine.Object.FindObjectsOfType<UIGirl>().Single().name);
        // Each arrow press saves once, so the right and the left press give two save_outfit
        // actions.
        Assert.Equal(2, Play.Actions("save_outfit"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GirlMenuUpgradesSkillsShowsFactsBuysGiftsAndTakesAffectionRewards()
    {
        Visit("Square");
        Play.Tap("menuButton");
        Play.AssertShows("Text datesValue \"3/10\"");

        Play.Tap("personalityButton");
        Play.AssertShows("Text description \"I love strawberry cake.\"");
        // A fact the player has not unlocked shows as ???.
        Play.AssertShows("Text description \"???\"");

        // Red needs 2 roses of the 4 owned; Purple needs 4 chocolates of 2, so 2 * 3 crystals.
        Play.Tap("skillsButton");
        Play.AssertShows("Text title \"Purple gem\"");
        Play.AssertShows("Text upgradeButtonForCrystalsText \"6\"");
        Play.Tap("upgradeButtonForCrystals");
        // The crystal button upgrades with is_force true, while the plain button sends gem_id 1
        // with is_force false.
        Assert.Equal(1, Play.Sent("\"gem_id\":4,\"is_force\":true"));
        Play.Tap("upgradeButton");
        Assert.Equal(1, Play.Sent("\"gem_id\":1,\"is_force\":false"));

        Play.Tap("giftsButton");
        // Gift 32 is held by reference so its Owned flag can be checked after the buy updates it.
        var necklace = Main.SelectedGirl.Gifts.Single(g => g.Id == 32);
        // Single holds only while exactly one dump line ends in buyButton; disabled buttons end in
        // (disabled) instead.
        var buy = Play.Lines().Single(l => l.EndsWith(" Button buyButton"));
        Assert.True(Play.Screen.Tap(int.Parse(buy.Split(' ')[0])));
        Play.Wait();
        Assert.True(necklace.Owned);
        Assert.Equal(1, Play.Sent("\"gift_id\":32"));
        // After the purchase, every remaining buy button must be disabled.
        Assert.DoesNotContain(Play.Lines(), l => l.Contains("Button buyButton") && !l.EndsWith("(disabled)"));

        Play.Tap("affectionButton");
        Play.Tap("takeRewardButton");
        Assert.Equal(1, Play.Actions("take_affection_reward"));
        Assert.True(Shown<UINewPhotoPopup>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BackSaysHerEndLineThenGoesToTheMap()
    {
        Visit("Square");
        Play.Tap("backButton");
        Play.WaitFor("Lina: See you later!");
        Play.Tap("talkButton");
        // While her end line plays, the talk tap starts nothing and no start_dialog is sent.
        Assert.Equal(0, Play.Actions("start_dialog"));

        Play.WaitFor("Button Beach");
        Assert.False(Shown<UIDialogWindow>());
        Assert.True(UnityEngine.Object.FindObjectOfType<UIMainMenuController>().IsShow);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NewPlayerPlaysTheFirstScenarioThroughItsMatchToTheMap()
    {
        // Booting without returning: true starts the new player's first scenario instead of the
        // map.
        Play.Boot(frames: 60);
        Play.WaitFor("Text girlName \"Lina\"");
        // Each line follows the one before on the same bubble: her line, the player's reply, her question.
        Play.WaitFor("Text text \"Oh! Sorry, I did not see you there.\"");
        Play.WaitFor("Text text \"No problem. I am the one who bumped into you.\"");
        Play.WaitFor("Text text \"So... are you new in town?\"");
        Answer(right: true);

        Play.WaitFor(" Gem ");
        // The match is won directly through the gameplay manager instead of by playing gems.
        Match3GameplayManager.Instance.ShowGameResults(true);
        Play.Wait(120);
        Play.Tap("confirmButton");
        Assert.True(Shown<UIDialogWindow>());
        Play.WaitFor("That was fun! Find me on the map tomorrow.");

        Play.WaitFor("Button Beach");
        // Finishing the scenario is reported exactly once as complete_girl_start_dialog.
        Assert.Equal(1, Play.Actions("complete_girl_start_dialog"));
        Assert.True(UnityEngine.Object.FindObjectOfType<UIMainMenuController>().IsShow);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALineStartedWhileTheLastOneHidesStaysOnScreen()
    {
        Visit("Square", () => GameServer.Profile["player_girl"]["3"]["available_status"] = (int)GirlState.Tired);
        Press("dateButton");
        Play.WaitFor("Lina: I'm too tired now...");
        // A tap on the shown line hides it, and a date asked at once starts her line again.
        Press("Button button");
        // Pressed without waiting, so the new line starts while the tapped one is still hiding,
        // and it must still end up on screen.
        Press("dateButton");
        Play.WaitFor("Lina: I'm too tired now...");
        Assert.Empty(Engine.Exceptions);
    }

    // ---- the emotion rules ----

    [Fact]
    public void AStoppedEmotionDoesNotEndLater()
    {
        Visit("Beach");
        var girl = UnityEngine.Object.FindObjectsOfType<UIGirl>().Single();
        int ended = 0;
        girl.OnEmotionEnded += emotion => ended++;

        girl.PlayEmotion(Animations.EmotionType.Positive);
        Play.Wait(15);
        // Stopped after 15 frames, the positive emotion must not fire OnEmotionEnded during the
        // next 120 frames.
        girl.StopEmotion();
        Play.Wait(120);
        Assert.Equal(0, ended);
    }

    [Fact]
    public void AnEmotionStartsEveryStageOfItsNextOrder()
    {
        Visit("Beach");
        var girl = UnityEngine.Object.FindObjectsOfType<UIGirl>().Single();
        var positive = ResourceManager.Instance.GetEmotionDatabase().Emotions.First(e => e.Type == Animations.EmotionType.Positive && e.GirlId == Main.SelectedGirl.Id);
        // Builds test stages that all share the emotion's first sprite; the order-0 stage plays
        // once, and every later stage stays on its first frame.
        Animations.EmotionStage Stage(string title, int order, Animations.EmotionTargetType target) => new Animations.EmotionStage
        {
            Title = title, Order = order, TargetType = target, FrameRate = 4, DelayBetweenFrames = 0.1f, Sprite = positive.Stages[0].Sprite,
            Duration = order == 0 ? Animations.EmotionDuration.Onse : Animations.EmotionDuration.StayFirstFrame
        };
        // Replaces the girl's positive emotion stages in the loaded database so the test controls
        // their orders.
        positive.Stages = new List<Animations.EmotionStage>
        {
            Stage("wink", 0, Animations.EmotionTargetType.Eye),
            Stage("eyes", 1, Animations.EmotionTargetType.Eye),
            Stage("smile", 1, Animations.EmotionTargetType.Mouth),
            Stage("brows", 2, Animations.EmotionTargetType.Eyebrows)
        };
        var started = new List<string>();
        UnityEngine.Object.FindObjectsOfType<Animations.EmotionsController>().Single().OnEmotionStageStarted += stage => started.Add(stage.Title);

        girl.PlayEmotion(Animations.EmotionType.Positive);
        Play.Wait(60);
        // After wink (order 0) both order-1 stages start together; brows at order 2 is not
        // reached, since the order-1 stages stay on their first frame.
        Assert.Equal(new[] { "wink", "eyes", "smile" }, started);
        Assert.Empty(Engine.Exceptions);
    }

    // ---- the dialog stage rules ----

    [Fact]
    public void StagesFollowTheirNextIdAndTheDialogEndsWhereNoneFollows()
    {
        Play.Boot(returning: true);
        var manager = DialogGameplayManager.Instance;
        var started = new List<string>();
        int ended = 0;
        manager.OnDialogStageStarted += stage => started.Add(stage.LocalizationKey);
        manager.OnDialogEnded += () => ended++;

        // The dialog starts at the stage keyed by its id; each NextStage follows the next id, so
        // three calls reach the question.
        manager.StartDialog("girl_3_dialog_1");
        for (int i = 0; i < 3; i++)
            manager.NextStage();
        Assert.Equal(new[] { "girl_3_dialog_1", "girl_3_dialog_1_line", "girl_3_dialog_1_question_line", "girl_3_dialog_1_question" }, started);
        Assert.Equal(0, ended);

        // A girl's last stage and a shared last stage both end the dialog.
        manager.StartDialogStage("girl_3_dialog_1_end");
        manager.NextStage();
        Assert.Equal(1, ended);
        manager.StartDialogStage("scenario_start_to_map");
        manager.NextStage();
        Assert.Equal(2, ended);
    }

    [Fact]
    public void AnAnswerPaysThirtyIfRightFifteenIfWrongTimesTheTalkGifts()
    {
        // Lina owns flowers, +20% to talks.
        Visit("Square", () => GameServer.Profile["player_girl"]["3"]["correct_answer_counter"] = 0);

        // Flowers add 20% to the 15 wrong and 30 right pays: 15 * 1.2 = 18 and 30 * 1.2 = 36.
        Assert.Equal(18, Talk(right: false));
        Assert.Equal(36, Talk(right: true));
        // Each talk reports its own answer exactly once.
        Assert.Equal(1, Play.Sent("\"is_correct\":false},\"type\":\"complete_dialog\""));
        Assert.Equal(1, Play.Sent("\"is_correct\":true},\"type\":\"complete_dialog\""));
    }
}
