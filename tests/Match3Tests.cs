// The match-3 jobs driven as the player drives them (the dialog's Date button, the start popup,
// drags over the gems), then the board's rules on painted boards with a seeded Random.
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Dialog;
using Game.Match3;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UI;
using UnityEngine;
using Xunit;

public class Match3Tests
{
    static Data.Match3Data Match => MainInterface.Instance.PlayerData.Match3Data;

    static Maindata Main => MainInterface.Instance.PlayerData.MainData;

    /// <summary>The returning player, the popups of the start closed, visits Mia on the beach (as the map's visit popup does) and sees the dialog screen.</summary>
    static void VisitGirl(Action setup = null)
    {
        Play.Boot(returning: true, setup);
        for (int i = 0; i < 5 && Play.Shows("Button closeButton"); i++)
            Play.Tap("closeButton");
        Main.SelectedGirl = StaticData.Data.Girls.First(g => g.Id == 1);
        Main.SelectedZone = MainInterface.Instance.PlayerData.ZonesData[ZoneType.Beach];
        DialogGameplayManager.Instance.ShowDialogScreen();
        Play.Wait();
    }

    /// <summary>Date, then Start in the start popup; the board is dealt from <paramref name="seed"/>, after <paramref name="setup"/>.</summary>
    static void StartDate(Action setup = null, int seed = 1)
    {
        VisitGirl();
        setup?.Invoke();
        Date(seed);
    }

    static void Date(int seed = 1)
    {
        Play.Tap("dateButton");
        UnityEngine.Random.InitState(seed);
        Play.Tap("startButton");
        Play.WaitFor(" Gem ");
        Play.Wait(120);
    }

    static List<GemElement> Gems() => UnityEngine.Object.FindObjectsOfType<GemElement>().Where(g => g.gameObject.activeInHierarchy && g.Cell != null && g.Cell.CurrentGem == g).ToList();

    static GemElement At(int row, int column) => Gems().Single(g => g.Row == row && g.Column == column);

    static readonly Dictionary<char, GemType> Letters = new Dictionary<char, GemType>
    {
        ['R'] = GemType.Red, ['G'] = GemType.Green, ['B'] = GemType.Blue, ['P'] = GemType.Purple, ['H'] = GemType.Heart,
        ['+'] = GemType.AdditionalTurn, ['-'] = GemType.RemoveTurn, ['W'] = GemType.PowerUpRainbowGem,
        ['c'] = GemType.RemoveColumn, ['x'] = GemType.RemoveCross, ['k'] = GemType.RemoveBlock,
    };

    /// <summary>
    /// Paints the board, one string a row from the top, one letter a column: R G B P (colours),
    /// H (heart), + and - (turn gems), W (rainbow), c x k (red column, cross and block super gems);
    /// '.' keeps the dealt gem.
    /// </summary>
    static void Paint(params string[] rows)
    {
        foreach (var gem in Gems())
        {
            char letter = gem.Row < rows.Length && gem.Column < rows[gem.Row].Length ? rows[gem.Row][gem.Column] : '.';
            if (letter == '.')
                continue;
            var type = Letters[letter];
            gem.Init(StaticData.Data.Gems.First(x => x.Type == type).Copy(), char.IsLower(letter) ? GemColor.Red : GemColor.None);
        }
    }

    /// <summary>Drags the finger over the gems at (row, column) on the player's screen, then waits for the board to settle.</summary>
    static void Drag(params (int row, int column)[] path) => Drag(300, path);

    static void Drag(int frames, params (int row, int column)[] path)
    {
        var lines = Play.Lines();
        var numbers = path.Select(p => lines.FindIndex(l => l.Contains(" Gem ") && l.Contains($"({p.row},{p.column})"))).ToList();
        Assert.DoesNotContain(-1, numbers);
        Play.Screen.Drag(numbers);
        Play.Wait(frames);
    }

    /// <summary>A path of three neighbouring gems of one of the four scoring colours on the dealt board.</summary>
    static (int, int)[] FindChain()
    {
        foreach (var a in Gems().Where(g => g.Info.Type >= GemType.Red && g.Info.Type <= GemType.Purple))
            foreach (var b in Neighbours(a).Where(n => n.GemColor == a.GemColor))
                foreach (var c in Neighbours(b).Where(n => n != a && n.GemColor == a.GemColor))
                    return new[] { (a.Row, a.Column), (b.Row, b.Column), (c.Row, c.Column) };
        throw new InvalidOperationException("no chain on the board");
    }

    static IEnumerable<GemElement> Neighbours(GemElement gem) => gem.Cell.SubCells.Values.Where(c => c != null && c.CurrentGem != null && c.CurrentGem.Info.IsInteractable).Select(c => c.CurrentGem);

    // ---- the jobs, from the player ----

    [Fact]
    public void DateButtonStartsTheMatchFromTheStartPopup()
    {
        VisitGirl();
        Play.Tap("dateButton");

        Play.AssertShows("Text title \"Date with Mia\"");
        Play.AssertShows($"Text hardCurrencyValue \"{Main.HardCurrency}\"");
        Play.AssertShows($"Text softCurrencyValue \"{Main.SoftCurrency}\"");
        Assert.Equal(Main.SelectedZone.ZoneInfo.ZoneRewards.Count, UnityEngine.Object.FindObjectsOfType<RewardElement>().Count(r => r.gameObject.activeInHierarchy));
        Play.Tap("startButton");
        Play.WaitFor(" Gem ");
        Play.Wait(120);

        Assert.Equal(56, Gems().Count);
        Assert.Equal(1, Play.Sent("start_game"));
        // Mia's date 5: 1.0 * (1250 + 4 wins * 50) = 1450; 20 turns and 1 of the moves skill.
        Play.AssertShows("Text scoreText \"0/1450\"");
        Play.AssertShows("Text turnsLeftText \"21\"");
        Play.AssertShows("Text passionLevelProgressText \"0/20\"");
        Play.AssertShows("Image girlImage");
        Play.AssertShows("Button backButton");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StartPopupInitAgainShowsEachRewardOnceAndAClickCallsBackOnce()
    {
        VisitGirl();
        Play.Tap("dateButton");
        // The same popup is set up once more.
        var popup = UnityEngine.Object.FindObjectOfType<UI.Popups.UIStartMatchPopup>();
        int starts = 0;
        popup.Init(1, new UI.Popups.StartMatchPopupData(MatchGameMode.Game), p => starts++, null);
        Play.Wait();

        Assert.Equal(Main.SelectedZone.ZoneInfo.ZoneRewards.Count, UnityEngine.Object.FindObjectsOfType<RewardElement>().Count(r => r.gameObject.activeInHierarchy));
        TapPowerUp("power_up_0", "activatePowerUpButton");
        Assert.Equal(PowerUpType.PowerUp250Points, Main.SelectedPowerUp);
        Play.Tap("startButton");
        Assert.Equal(1, starts);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DraggingAChainDestroysItScoresItAndSpendsATurn()
    {
        StartDate();
        var chain = FindChain();

        // Back over the first gem undoes the link: one gem is no chain.
        Drag(chain[0], chain[1], chain[0]);
        Assert.Equal(0, Match.Score);
        Assert.Equal(21, Match.TurnsLeft);

        Drag(chain);
        Assert.True(Match.Score > 0);
        Assert.Equal(20, Match.TurnsLeft);
        Assert.Equal(56, Gems().Count);
        Play.AssertShows($"Text scoreText \"{Match.Score}/1450\"");
        Play.AssertShows("Text turnsLeftText \"20\"");
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Taps a button of a power-up slot of the start popup.</summary>
    static void TapPowerUp(string title, string button)
    {
        var slot = UnityEngine.Object.FindObjectsOfType<UI.Popups.UIPowerUpElement>().Single(p => p.name == "powerUp_" + title);
        var tap = slot.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == button);
        Assert.True(tap.interactable && tap.gameObject.activeInHierarchy);
        tap.onClick.Invoke();
        Play.Wait();
    }

    [Fact]
    public void PowerUpsAreChosenBoughtOrWatchedForInTheStartPopupAndJoinTheMatch()
    {
        // The player has no video power-up left.
        VisitGirl(setup: () => ((JObject)GameServer.Profile["player_item"]).Remove("11"));
        Play.Tap("dateButton");
        Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<UI.Popups.UIPowerUpElement>().Count(p => p.gameObject.activeInHierarchy));

        TapPowerUp("power_up_0", "activatePowerUpButton");   // two owned: chosen
        TapPowerUp("power_up_3", "buyItemButton");           // none owned: bought for 5 crystals
        TapPowerUp("power_up_5", "buyItemButton");           // the rainbow is for super dates
        TapPowerUp("ads_power_up", "buyItemButton");         // none owned: a video
        Assert.Equal(PowerUpType.PowerUp250Points | PowerUpType.DisableUnfavoriteGem | PowerUpType.AdsPowerUp, Main.SelectedPowerUp);
        Assert.Equal(1, Play.Sent("{\"item_id\":204,\"count\":1},\"type\":\"purchase_item\""));
        Assert.Equal(1, Play.Sent("{\"item_id\":207,\"count\":1},\"type\":\"purchase_item\""));

        UnityEngine.Random.InitState(1);
        Play.Tap("startButton");
        Play.WaitFor(" Gem ");
        Play.Wait(120);
        Assert.Equal(1, Play.Sent("{\"item_id\":201,\"count\":1},\"type\":\"use_item\""));
        Assert.Equal(new[] { PowerUpType.PowerUp250Points, PowerUpType.DisableUnfavoriteGem, PowerUpType.AdsPowerUp }, Match.PowerUps.Keys);
        Assert.Contains(Gems(), g => g.Info.Type == GemType.PowerUp250Points && g.Row < 4);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PowerUpSlotWhoseItemTheContentLacksStaysInertWhenTheChoiceChanges()
    {
        // The content has no video power-up, but the popup holds its slot, as a prefab's would.
        VisitGirl();
        StaticData.Data.Items.RemoveAll(i => i.PowerUpType == PowerUpType.AdsPowerUp);
        Play.Tap("dateButton");
        var slot = new GameObject("powerUp_ads_power_up").AddComponent<UI.Popups.UIPowerUpElement>();
        slot.transform.SetParent(UnityEngine.Object.FindObjectOfType<UI.Popups.UIStartMatchPopup>().transform, false);
        slot.SetPowerUpType(PowerUpType.AdsPowerUp);
        slot.Init(MatchGameMode.Game);

        TapPowerUp("power_up_0", "activatePowerUpButton");
        Assert.Equal(PowerUpType.PowerUp250Points, Main.SelectedPowerUp);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ComplimentShowsOnACellAndAChainThroughItScoresItsColourGemsTwice()
    {
        StartDate(setup: () => Main.SelectedPowerUp = PowerUpType.Compliment);
        var line = Play.Lines().Single(l => l.EndsWith(" compliment"));
        var gem = Gems().Single(g => line.Contains($" ({g.Row},{g.Column}) "));
        var next = Neighbours(gem).First();
        var path = new[] { gem, next, Neighbours(next).First(n => n != gem) }.Select(g => (g.Row, g.Column)).ToArray();
        // Green is neither Mia's favourite nor her unfavourite: 10 a gem, 20 through the compliment.
        Paint(Enumerable.Range(0, 8).Select(r => new string(Enumerable.Range(0, 7).Select(c => path.Contains((r, c)) ? 'G' : '.').ToArray())).ToArray());
        Drag(path);

        Assert.Equal(60, Match.Score);
        Assert.False(Play.Shows(" compliment"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OutOfTurnsOffersFiveTurnsForCrystalsOneForAVideoOrGivingUp()
    {
        StartDate();
        Match.TurnsLeft = 1;
        Drag(FindChain());
        Play.AssertShows("Text buyButtonText \"9\"");
        Assert.False(Match.Interactable);

        Play.Tap("buyButton");
        Assert.Equal(1, Play.Sent("buy_extra_turns"));
        Assert.Equal(5, Match.TurnsLeft);
        Assert.True(Match.Interactable);

        Match.TurnsLeft = 1;
        Drag(FindChain());
        Play.Tap("adsButton");
        Play.Wait(120);
        Assert.Equal(1, Match.TurnsLeft);

        // Too few crystals: the crystal shop opens; leaving it gives the match up.
        Match.TurnsLeft = 1;
        Main.HardCurrency = 0;
        Drag(FindChain());
        Play.Tap("buyButton");
        Assert.Equal(1, Play.Sent("buy_extra_turns"));
        Assert.True(UnityEngine.Object.FindObjectsOfType<UICrystallShopPopup>().Any(p => p.gameObject.activeInHierarchy));
        Assert.Equal(0, Play.Sent("complete_game"));
        Play.Tap("closeButton");
        Assert.Equal(1, Play.Sent("\"is_win\":false"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ExtraTurnsBoughtCountTheirPriceTowardsSpendingCrystals()
    {
        // The daily quest's goal counts crystals spent.
        StartDate(() => StaticData.Data.Quests.First(q => q.Id == 51).Goals[0].Type = QuestGoalType.SpendHardCurrency);
        Match.TurnsLeft = 1;
        Drag(FindChain());
        Play.Tap("buyButton");

        Assert.Equal(1, Play.Sent("buy_extra_turns"));
        Assert.Equal(1, Play.Sent("\"goal_id\":5101,\"goal_progress\":9"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WinningShowsTheResultWhoseVideoDoublesTheGoldThenGoesToTheMap()
    {
        StartDate();
        PlayerPrefs.SetInt("winsKey", 4);
        Match.Score = Match.GoalScore - 1;
        Drag(FindChain());

        Assert.Equal(1, Play.Sent("\"is_win\":true"));
        // The gold cell: the win's 120 soft currency, which the video doubles.
        Play.AssertShows("Text count \"120\"");
        Play.AssertShows("Text adsButtonText \"X2\"");
        Play.AssertShows("Text winGirlReplica");
        Play.Tap("adsButton");
        Play.Wait(120);

        Assert.Equal(1, Play.Sent("{\"count\":120},\"type\":\"add_additional_currency_for_win_and_ads\""));
        Assert.False(UnityEngine.Object.FindObjectOfType<UIMatch3Controller>().IsShow);
        Assert.True(UnityEngine.Object.FindObjectOfType<UIMainMenuController>().IsShow);
        // The fifth win asks for a rating, under the new photo's popup.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UIRateUsPopup>(true));
        Assert.Equal(0, PlayerPrefs.GetInt("winsKey", 0));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResultPopupKeepsOneGirlWhenTheMainDataChanges()
    {
        StartDate();
        Match.Score = Match.GoalScore - 1;
        Drag(FindChain());
        var popup = UnityEngine.Object.FindObjectOfType<UI.Popups.UIMatch3ResultPopup>();
        Main.InvokeDataChanged();
        Play.Wait();

        Assert.Equal(1, popup.transform.Find("girlTransform").childCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResultWithoutTheServersItemShowsThePopupThatGoesToTheMap()
    {
        StartDate();
        // The server's answer to the lost match comes without its item.
        typeof(Match3GameplayManager).GetMethod("OnCompleteGame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(Match3GameplayManager.Instance, new object[] { new Server.ServerCompleteGameResponse(), false, false });
        Play.Wait();
        Play.Tap("closeButton");

        Play.AssertShows("Text titleText \"You lost\"");
        Play.Tap("confirmButton");
        Assert.True(UnityEngine.Object.FindObjectOfType<UIMainMenuController>().IsShow);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResultWithoutZoneRewardsClosesOnConfirm()
    {
        VisitGirl();
        bool confirmed = false;
        UIManager.Instance.PopupManager.ShowPopup(UIpopupType.Match3ResultPopup, new UI.Popups.Match3ResultPopupInfo { IsWin = true, Mode = MatchGameMode.Game, Girl = Main.SelectedGirl }, 1, p => confirmed = true);
        Play.Wait();

        Play.Tap("confirmButton");
        Assert.True(confirmed);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Spends the last turn on a chain and gives up in the extra moves popup, then closes the tips after a loss.</summary>
    static void Lose()
    {
        Match.TurnsLeft = 1;
        Drag(FindChain());
        Play.Tap("closeButton");
        Play.Tap("closeButton");
    }

    [Fact]
    public void LosingShowsTheResultWhoseVideoGivesFourEnergyThreeTimesADay()
    {
        StartDate();
        var refills = Ads.AdsManager.Instance.GetLoseRefillTimeData();
        refills.increase();
        refills.increase();
        Lose();

        Assert.Equal(1, Play.Sent("\"is_win\":false"));
        Play.AssertShows("Text count \"20\"");
        Play.AssertShows("Text adsButtonText \"4\"");
        Play.Tap("adsButton");
        Assert.Equal(1, Play.Sent("{\"value\":4},\"type\":\"add_energy\""));
        Assert.Equal(3, refills.refillCount);
        Assert.True(UnityEngine.Object.FindObjectOfType<UIMainMenuController>().IsShow);

        DialogGameplayManager.Instance.ShowDialogScreen();
        Play.Wait();
        Date();
        Lose();
        Play.Tap("adsButton");
        Assert.Equal(1, Play.Sent("add_energy"));
        Play.Tap("confirmButton");
        Assert.True(UnityEngine.Object.FindObjectOfType<UIMainMenuController>().IsShow);
        Assert.Equal(0, PlayerPrefs.GetInt("winsKey", 0));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LossVideoRefusedAtTheLimitLeavesNoHandlerForTheNextLoss()
    {
        StartDate();
        var refills = Ads.AdsManager.Instance.GetLoseRefillTimeData();
        for (int i = 0; i < 3; i++)
            refills.increase();
        Lose();
        Play.Tap("adsButton");
        Play.Tap("confirmButton");

        // A new day: the refills count again from zero.
        refills.Reset();
        DialogGameplayManager.Instance.ShowDialogScreen();
        Play.Wait();
        Date();
        Lose();
        Play.Tap("adsButton");

        Assert.Equal(1, Play.Actions("add_energy"));
        Assert.Equal(1, refills.refillCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BackButtonLeavesTheMatchWithoutAResult()
    {
        StartDate();
        Play.Tap("backButton");

        Assert.Empty(Gems());
        Assert.True(UnityEngine.Object.FindObjectOfType<UIMainMenuController>().IsShow);
        Assert.Equal(0, Play.Sent("complete_game"));
        Assert.Equal(PowerUpType.None, Main.SelectedPowerUp);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ScriptedMatchGoesBackIntoTheDialogAfterTheResult()
    {
        VisitGirl();
        UnityEngine.Random.InitState(1);
        Match3GameplayManager.Instance.StartGame(MatchGameMode.FirstGame, "scenario_start");
        Play.Wait(120);
        Match.Score = Match.GoalScore - 1;
        Drag(FindChain());
        Play.Tap("confirmButton");

        Assert.True(UnityEngine.Object.FindObjectOfType<UIDialogController>().IsShow);
        Assert.False(UnityEngine.Object.FindObjectOfType<UIMatch3Controller>().IsShow);
        Assert.Equal(1, PlayerPrefs.GetInt("winsKey", 0));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SuperDateLevelIsUnlockedWithItemsThenPlayed()
    {
        VisitGirl();
        Play.Tap("superDateButton");
        Play.AssertShows("Text buttonText \"UNLOCK\"");
        Play.Tap("Button button");
        Play.AssertShows("Text itemCountText \"4/3\"");
        Play.AssertShows("Button startMatchButton (disabled)");

        // The server's answer to the unlock: the roses are spent on level 1.
        GameServer.Profile["player_super_dating_item"] = JObject.Parse("{\"1\": {\"girl_id\": 1, \"level\": 1, \"item_id\": 101}}");
        Play.Tap("unlockItemButton");
        Assert.Equal(1, Play.Sent("\"is_force\":false},\"type\":\"open_girl_super_game\""));
        Play.Tap("startMatchButton");
        Play.AssertShows("Text title \"Super date with Mia\"");
        UnityEngine.Random.InitState(1);
        Play.Tap("startButton");
        Play.WaitFor(" Gem ");
        Play.Wait(120);

        Assert.Equal(MatchGameMode.SuperGame, Match.GameMode);
        Assert.DoesNotContain(Gems(), g => g.Info.Type == GemType.Heart);
        Assert.Equal(1, Play.Sent("start_game"));
        Assert.Empty(Engine.Exceptions);
    }

    // ---- the board's rules ----

    [Fact]
    public void ChainsLinkNeighboursOfOneColourTheRainbowJoinsAnyAndDraggingBackUndoes()
    {
        StartDate(setup: () => Main.SelectedPowerUp = PowerUpType.RainbowGem);
        Paint("RRGRG..",
              "RWGGB..",
              "BRRBG..",
              "GGPRP..");

        Drag((0, 0), (0, 1), (0, 2));          // red, red, green: the green does not link
        Drag((0, 0), (0, 1), (2, 2));          // (2,2) is red but no neighbour of (0,1)
        Assert.Equal(21, Match.TurnsLeft);

        Drag((2, 1), (2, 2), (2, 1));          // back over (2,1) undoes the link to (2,2)
        Assert.Equal(21, Match.TurnsLeft);

        Drag((1, 0), (2, 1), (2, 2), (3, 3), (2, 2));  // three linked, the fourth undone: red 20 each for Mia
        Assert.Equal(60, Match.Score);
        Assert.Equal(20, Match.TurnsLeft);

        // Red, red, the rainbow, then green, green: the rainbow switches the chain's colour.
        Paint("RRGRG..",
              "RWGGB..");
        int score = Match.Score;
        Drag((0, 0), (1, 0), (1, 1), (1, 2), (1, 3));
        Assert.Equal(score + 20 + 20 + 10 + 10 + 10, Match.Score);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Three of <paramref name="gems"/> in an order where each is the neighbour of the one before.</summary>
    static (int, int)[] Path(List<GemElement> gems)
    {
        foreach (var a in gems)
            foreach (var b in Neighbours(a).Where(gems.Contains))
                foreach (var c in Neighbours(b).Where(n => n != a && gems.Contains(n)))
                    return new[] { (a.Row, a.Column), (b.Row, b.Column), (c.Row, c.Column) };
        throw new InvalidOperationException("no path through the gems");
    }

    [Fact]
    public void GemsOfTheTutorialsChainComeBackNoLongerTouchableWhileTheBoardIsNot()
    {
        VisitGirl(setup: () => ((JObject)GameServer.Profile["player_tutorial_step"]).Properties()
            .Where(s => (int)s.Value["tutorial_step"] == (int)Tutorial.TutorialType.Match3StartMatch).ToList().ForEach(s => s.Remove()));
        Date();
        // The tutorial's two hints, each tapped once printed; then it lights a chain, the only one to play.
        for (int i = 0; i < 2; i++)
        {
            Play.Wait(300);
            Play.Tap("Button button");
        }
        Play.WaitFor(" lit");
        var path = Path(Gems().Where(g => Play.Shows($" ({g.Row},{g.Column}) {g.GemColor} {g.Info.Type} lit")).ToList());
        var chain = path.Select(p => At(p.Item1, p.Item2)).ToList();
        Drag(path);
        Assert.All(chain, g => Assert.True(g.gameObject.activeInHierarchy));

        // The tutorial's gems come back from the pool; the board takes no touches, as while a popup shows.
        foreach (var gem in chain)
            gem.Init(StaticData.Data.Gems.First(x => x.Type == GemType.Red).Copy());
        Match.Interactable = false;
        int turns = Match.TurnsLeft;
        Drag(Path(chain));
        Assert.Equal(turns, Match.TurnsLeft);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ScoringDoublesTheFavouriteHalvesTheUnfavouriteAndAddsSkillUpgradeAndPassion()
    {
        StartDate();
        // Mia likes red and dislikes blue; a colour gem's base value is 10.
        Paint("RRRBBBG",
              "GGPPPGG");
        Drag((0, 0), (0, 1), (0, 2));
        Assert.Equal(60, Match.Score);
        Drag((0, 3), (0, 4), (0, 5));
        Assert.Equal(60 + 15, Match.Score);
        Drag((1, 2), (1, 3), (1, 4));
        Assert.Equal(60 + 15 + 30, Match.Score);

        // The power-up against the unfavourite colour scores blue in full, chosen alone or with another.
        Main.SelectedPowerUp = PowerUpType.DisableUnfavoriteGem | PowerUpType.PowerUp250Points;
        Paint("BBB....");
        Drag((0, 0), (0, 1), (0, 2));
        Assert.Equal(105 + 30, Match.Score);

        // Red skill +50%, Mia's red upgrade at 1.5 and passion level 2 with the passion skill's
        // 75% a level: 20 + 10 + 10 + 30 a gem.
        StaticData.Data.GetUserSkill(UserSkillType.Red).CurrentUpgradeLevel.ScoreMultiplyer = 50;
        Main.SelectedGirl.GemUpgrades.First(u => u.UpgradeType == GemType.Red).CurrentUpgradeLevel = 3;
        Match.PassionLevel = StaticData.Data.Match3Data.PassionLevels.First(l => l.Level == 2);
        Paint("RRR....");
        Drag((0, 0), (0, 1), (0, 2));
        Assert.Equal(135 + 3 * 70, Match.Score);

        // Hearts score nothing but fill the passion bar, which moves up a level at its threshold.
        Match.PassionLevel = StaticData.Data.Match3Data.PassionLevels.First(l => l.Level == 0);
        Match.PassionLevelProgress = 18;
        Paint("HHH....");
        Drag((0, 0), (0, 1), (0, 2));
        Assert.Equal(345, Match.Score);
        Assert.Equal(1, Match.PassionLevel.Level);
        Play.AssertShows("Text passionLevelProgressText \"21/30\"");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DestroyedGemsValueShowsInTheGemsColour()
    {
        StartDate();
        Paint("RRRBBBG");
        var colours = new List<Color>();
        Drag(0, (0, 0), (0, 1), (0, 2));
        for (int i = 0; i < 300; i++)
        {
            Engine.RunFrame();
            colours.AddRange(UnityEngine.Object.FindObjectsOfType<UIGemRewardText>().Select(t => t.transform.Find("text").GetComponent<UnityEngine.UI.Text>().color));
        }

        Assert.Contains(Color.red, colours);
        Assert.DoesNotContain(Color.white, colours);
        Assert.Empty(Engine.Exceptions);
    }

    static int Count(GemType type) => Gems().Count(g => g.Info.Type == type);

    [Fact]
    public void LongChainsMakeColumnCrossAndBlockGemsThatFireWhenLinked()
    {
        StartDate();
        string[] snake = { "RRRRRRR", "GGGGGGR", "RRRRRRR", "GGGGGGG", "BPBPBPB", "PBPBPBP", "BPBPBPB", "PBPBPBP" };
        var path = Enumerable.Range(0, 7).Select(c => (0, c)).Append((1, 6)).Concat(Enumerable.Range(0, 7).Reverse().Select(c => (2, c))).ToArray();

        Paint(snake);
        Drag(path.Take(6).ToArray());
        Assert.Equal(1, Count(GemType.RemoveColumn));
        Paint(snake);
        Drag(path.Take(9).ToArray());
        Assert.Equal(1, Count(GemType.RemoveCross));
        Paint(snake);
        Drag(path.Take(12).ToArray());
        Assert.Equal(1, Count(GemType.RemoveBlock));

        // A red column gem linked after two reds clears its column once the chain is gone:
        // the seven hearts above it fill the passion bar by seven.
        Paint("...H...", "...H...", "...H...", "...H...", "...H...", "...H...", "..RH...", "..Rc...");
        Match.PassionLevelProgress = 0;
        Drag((6, 2), (7, 2), (7, 3));
        Assert.Equal(7, Match.PassionLevelProgress);
        Assert.Equal(0, Count(GemType.RemoveColumn));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SuperGemSetOffByAnotherBlastIsDestroyedOnce()
    {
        StartDate();
        int destroyed = 0;
        Match3GameplayManager.Instance.OnTurnEnded += count => destroyed = count;
        // The column gem's blast reaches the block gem, whose blast clears the whole board.
        Paint("GPGPGPG", "PGPGPGP", "GPGPGPG", "PGPGPGP", "GPGPGPG", "PGPGPGP", "GPRcGPG", "PGPkPGP");
        Drag((6, 2), (6, 3), (7, 3));
        Assert.Equal(56, destroyed);
        Assert.Equal(56, Gems().Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GemsFallIntoTheGapsTheTopRefillsAndTurnGemsActOnReachingTheBottom()
    {
        StartDate();
        Paint("BPGPPPG", "HGPGGGP", "GPGPHPG", "PGPGRGP", "+PGP-PG", "RGBGBGP", "RGBPBGP", "RGBGBGP");
        Drag((5, 0), (6, 0), (7, 0));

        // Column 0 fell by three, the extra turn gem was collected at the bottom and the column
        // fell once more: a turn won and the turn spent.
        Assert.Equal(new[] { GemType.Blue, GemType.Heart, GemType.Green, GemType.Purple }, Enumerable.Range(4, 4).Select(r => At(r, 0).Info.Type));
        Assert.Equal(21, Match.TurnsLeft);
        Assert.Equal(56, Gems().Count);

        // The turn taking gem reaching the bottom costs a turn.
        Drag((5, 4), (6, 4), (7, 4));
        Assert.Equal(new[] { GemType.Purple, GemType.Green, GemType.Heart, GemType.Red }, Enumerable.Range(4, 4).Select(r => At(r, 4).Info.Type));
        Assert.Equal(19, Match.TurnsLeft);
        Assert.Equal(56, Gems().Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BoardWithoutAMoveLeftIsDealtAgain()
    {
        StartDate();
        // Four colours, no two neighbours alike, and three hearts down the first column.
        var rows = Enumerable.Range(0, 8).Select(r => new string(Enumerable.Range(0, 7).Select(c => c == 0 && r < 3 ? 'H' : (c % 2 == 0 ? "RG" : "BP")[r % 2]).ToArray())).ToArray();
        Paint(rows);
        var oldCell = At(7, 6).Cell;

        // Only extra turn gems come to fill the hearts' cells, which leaves no move.
        var pool = Match.Gems;
        Match.Gems = new List<Gem> { StaticData.Data.Gems.First(g => g.Type == GemType.AdditionalTurn).Copy() };
        Drag(0, (0, 0), (1, 0), (2, 0));
        for (int i = 0; i < 600 && Count(GemType.AdditionalTurn) < 3; i++)
            Engine.RunFrame();
        Assert.Equal(3, Count(GemType.AdditionalTurn));
        Match.Gems = pool;
        Play.Wait(300);

        Assert.True(oldCell == null);
        Assert.Equal(56, Gems().Count);
        Assert.Equal(0, Count(GemType.AdditionalTurn));
        FindChain();
        Assert.Equal(20, Match.TurnsLeft);
        Assert.Empty(Engine.Exceptions);
    }
}
