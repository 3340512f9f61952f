/*
 * Drives the game's tutorials end to end through the Play harness and checks the hints shown, the
 * tutorial manager's state and the server messages sent. Each test first calls Boot, which deletes
 * the chosen entries from the profile's player_tutorial_step object so those tutorials count as
 * not complete, then closes the start popups. The helpers find targets by reading Play.Lines(),
 * whose lines begin with the index that Play.Screen.Tap and Drag take. The match helpers (Gems,
 * Chain, Drag) only work after StartDate has dealt a board. All state is shared through the game's
 * singletons, MainInterface, TutorialManager and UIManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Game.Match3;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using Tutorial;
using UI;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// Read through the singleton on every use, so it always reflects the player data of the
    /// current boot.
    /// </summary>
    static Data.Match3Data Match => MainInterface.Instance.PlayerData.Match3Data;

    /// <summary>The returning player (0-18 complete) with <paramref name="types"/> not complete yet, then the start's popups closed.</summary>
    static void Boot(params TutorialType[] types) => Boot(600, types);

    /// <summary>
    /// The setup lambda edits the profile handed to Play.Boot; with no types nothing is removed and
    /// every tutorial stays complete.
    /// </summary>
    static void Boot(int frames, params TutorialType[] types)
    {
        Play.Boot(returning: true, frames: frames, setup: () =>
        {
            var steps = (JObject)GameServer.Profile["player_tutorial_step"];
            // ToList copies the properties first, since removing a property while enumerating
            // Properties() directly would break the enumeration.
            foreach (var step in steps.Properties().ToList())
                if (types.Contains((TutorialType)(int)step.Value["tutorial_step"]))
                    step.Remove();
        });
        // Taps at most five close buttons, and stops as soon as none shows or a tutorial has
        // become active, so that a tutorial's own dialog is never closed.
        for (int i = 0; i < 5 && Play.Shows("Button closeButton") && !TutorialManager.Instance.IsTutorialActive; i++)
            Play.Tap("closeButton");
    }

    /// <summary>Waits until the hint has printed <paramref name="line"/> in full, then taps it.</summary>
    static void ReadHint(string line)
    {
        // The line with the quoted text only appears once the whole line has printed, which is why
        // the tap waits for it.
        Play.WaitFor($"Text text \"{line}\"");
        var lines = Play.Lines();
        int at = lines.FindIndex(l => l.Contains($"Text text \"{line}\""));
        // The hint's button is taken to be the first Button line at or after its text; the leading
        // token of that line is its tap index.
        var button = lines.Skip(at).First(l => l.Contains(" Button button"));
        Assert.True(Play.Screen.Tap(int.Parse(button.Split(' ')[0])));
        Play.Wait(10);
    }

    /// <summary>Taps the first button named <paramref name="name"/> at once, without Play.Tap's second of waiting.</summary>
    static void Press(string name)
    {
        var line = Play.Lines().First(l => l.Contains(" Button " + name));
        Assert.True(Play.Screen.Tap(int.Parse(line.Split(' ')[0])));
        Play.Wait(2);
    }

    /// <summary>
    /// Counts sent messages that contain this JSON fragment; the doubled braces are literal braces.
    /// A count rather than a bool lets tests catch a step completed twice as well as not at all.
    /// </summary>
    static int Completed(TutorialType type) => Play.Sent($"{{\"tutorial_step_id\":{(int)type}}},\"type\":\"complete_tutorial_step\"");

    /// <summary>Whether the gem's line on the player's screen reads lit: its tutorial highlight shows.</summary>
    static bool Lit(GemElement gem) => Play.Shows($"({gem.Row},{gem.Column}) {gem.GemColor} {gem.Info.Type} lit");

    /// <summary>Mia's dialog screen: the map's beach, then Visit.</summary>
    static void VisitMia()
    {
        Play.Tap("Beach");
        Play.Tap("visitButton");
    }

    /// <summary>Date, then Start; the board is dealt from <paramref name="seed"/>, as Match3Tests.Date does.</summary>
    static void StartDate(int seed = 1)
    {
        VisitMia();
        Play.Tap("dateButton");
        // Seeding just before Start fixes the dealt board, so a given seed always yields the same
        // gems.
        UnityEngine.Random.InitState(seed);
        Play.Tap("startButton");
        Play.WaitFor("Gem ");
        Play.Wait(120);
    }

    /// <summary>
    /// Keeps only active gems that are the current gem of their cell, leaving out gems that are
    /// hidden or no longer held by a cell.
    /// </summary>
    static List<GemElement> Gems() => UnityEngine.Object.FindObjectsOfType<GemElement>().Where(g => g.gameObject.activeInHierarchy && g.Cell != null && g.Cell.CurrentGem == g).ToList();

    /// <summary>A path of <paramref name="length"/> neighbouring gems of one colour among <paramref name="gems"/>.</summary>
    static List<GemElement> Chain(int length, List<GemElement> gems)
    {
        // Depth-first search. Each step tries the last gem's neighbours (SubCells values, which
        // may be null), keeping those in gems, not yet on the path and of the same colour as the
        // first gem. Append(...).ToList() builds a fresh list per branch, so a dead end needs no
        // undo. It returns the first path of exactly length gems, or null.
        List<GemElement> Extend(List<GemElement> path)
        {
            if (path.Count == length)
                return path;
            foreach (var next in path[^1].Cell.SubCells.Values.Select(c => c?.CurrentGem))
                if (next != null && gems.Contains(next) && !path.Contains(next) && next.GemColor == path[0].GemColor)
                    if (Extend(path.Append(next).ToList()) is List<GemElement> found)
                        return found;
            return null;
        }
        // Tries every gem as a start; the result is null when no start yields a full chain.
        return gems.Select(g => Extend(new List<GemElement> { g })).FirstOrDefault(p => p != null);
    }

    static List<GemElement> Playable() => Gems().Where(g => g.Info.IsInteractable).ToList();

    /// <summary>The playable gems of the four scoring colours: no hearts, whose chains score nothing and make no super gem.</summary>
    static List<GemElement> Colours() => Playable().Where(g => g.Info.Type >= GemType.Red && g.Info.Type <= GemType.Purple).ToList();

    /// <summary>Drags the finger over the gems on the player's screen, then waits for the board to settle.</summary>
    static void Drag(IEnumerable<GemElement> gems, bool settle = true)
    {
        var lines = Play.Lines();
        // Each gem becomes the index of its screen line, found by its (row,column); a gem with no
        // such line gives -1.
        Play.Screen.Drag(gems.Select(g => lines.FindIndex(l => l.Contains(" Gem ") && l.Contains($"({g.Row},{g.Column})"))).ToList());
        Play.Wait(30);
        // Polls for up to 60 waits of 5 frames until the board is interactable again; settle false
        // skips this for drags that should be refused.
        for (int i = 0; settle && i < 60 && !Match.Interactable; i++)
            Play.Wait(5);
    }

    [Fact]
    public void MapTutorialShowsEachStepAndMovesOnWhenThePlayerTapsIt()
    {
        // A shorter boot than the default 600 frames, so the map hint can be read as it appears.
        Boot(60, TutorialType.Map);

        ReadHint("This is the town map.");
        Assert.False(Play.Shows("This is the town map."));
        ReadHint("Girls wait for you in the open places.");
        // Completion is only sent after the last page, not while earlier pages are read.
        Assert.Equal(0, Completed(TutorialType.Map));
        ReadHint("Tap a place to visit her.");

        Assert.False(Play.Shows("Tap a place"));
        Assert.False(TutorialManager.Instance.IsTutorialActive);
        Assert.Equal(1, Completed(TutorialType.Map));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MatchStartTutorialLetsOnlyTheHighlightedChainBePlayed()
    {
        Boot(TutorialType.Match3StartMatch);
        StartDate();

        ReadHint("Let's go on a date! Chain gems of one colour to win her heart.");
        ReadHint("Reach the goal score before the turns run out.");
        Play.WaitFor("Text text \"Drag over three or more gems of one colour.\"");
        var lit = Gems().Where(Lit).ToList();
        Assert.True(lit.Count >= 3);
        // While the drag hint shows, the lit gems exist but the board does not report itself
        // interactable.
        Assert.False(Match.Interactable);

        int turns = Match.TurnsLeft;
        // A chain made only of unlit gems must be refused: the turn count stays the same.
        Drag(Chain(3, Playable().Except(lit).ToList()), settle: false);
        Assert.Equal(turns, Match.TurnsLeft);
        Drag(Chain(3, lit));
        Assert.Equal(turns - 1, Match.TurnsLeft);
        // Once the lit chain has been played, no gem keeps its highlight.
        Assert.DoesNotContain(Gems(), Lit);

        Play.Wait(180);
        Assert.False(TutorialManager.Instance.IsTutorialActive);
        Assert.Equal(1, Completed(TutorialType.Match3StartMatch));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FirstColumnGemOnTheBoardStartsItsTutorialAndIsHighlightedUntilItEnds()
    {
        Boot(TutorialType.Match3DestroyFiveGems);
        StartDate();

        // Up to twenty three-gem chains are played to change the board until a six-gem chain of
        // scoring colours exists; that longer chain then makes the column gem.
        for (int i = 0; i < 20 && Chain(6, Colours()) == null; i++)
            Drag(Chain(3, Playable()));
        Drag(Chain(6, Colours()));

        Play.WaitFor("Text text \"A long chain made a column gem. Hit it to clear the column!\"");
        var column = Gems().Single(g => g.Info.Type == GemType.RemoveColumn);
        // The column gem is lit while its hint shows and loses the highlight once the hint is
        // tapped.
        Assert.True(Lit(column));
        ReadHint("A long chain made a column gem. Hit it to clear the column!");
        Assert.False(Lit(column));
        Assert.Equal(1, Completed(TutorialType.Match3DestroyFiveGems));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PhoneTutorialHighlightsTheFirstRowAndTheMessagesOneWaitsItsTurn()
    {
        Boot(TutorialType.PhonePhotos, TutorialType.PhoneMessages);
        Play.Tap("Phone");

        Play.WaitFor("Text text \"Her photos are kept here.\"");
        Assert.Single(Play.Lines(), l => l.Contains("Image highlight"));
        // Exactly one tutorial arrow exists; it is parented to the first photo, and its local y
        // changes over twenty frames, so it is animated.
        var arrow = UnityEngine.Object.FindObjectsOfType<UITutorialArrowTweener>().Single().transform;
        Assert.Same(UnityEngine.Object.FindObjectsOfType<UIPhotoElement>().First().transform, arrow.parent);
        float y = arrow.localPosition.y;
        Play.Wait(20);
        Assert.NotEqual(y, arrow.localPosition.y);
        // Pressing Messages while the photos hint shows does not switch the running tutorial.
        Press("Messages");
        Assert.Equal(TutorialType.PhonePhotos, TutorialManager.Instance.CurrentTutorial);
        ReadHint("Her photos are kept here.");
        Play.WaitFor("Text text \"Her messages come here.\"");
        Assert.Same(UnityEngine.Object.FindObjectsOfType<UIMessageElement>().First().transform, UnityEngine.Object.FindObjectsOfType<UITutorialArrowTweener>().Single().transform.parent);
        ReadHint("Her messages come here.");

        Assert.False(Play.Shows("Image highlight"));
        Assert.Equal(1, Completed(TutorialType.PhonePhotos));
        Assert.Equal(1, Completed(TutorialType.PhoneMessages));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATypeMissingFromTheDatabaseNeitherHoldsNorBreaksTheTutorialsAfterIt()
    {
        Boot(TutorialType.PhonePhotos, TutorialType.PhoneMessages);
        // Starting a type with no database entry leaves no tutorial active, both before and during
        // another tutorial.
        TutorialManager.Instance.StartTutorial(TutorialType.Match3GemHighlight);
        Assert.False(TutorialManager.Instance.IsTutorialActive);
        Play.Tap("Phone");

        Play.WaitFor("Text text \"Her photos are kept here.\"");
        TutorialManager.Instance.StartTutorial(TutorialType.Match3GemHighlight);
        ReadHint("Her photos are kept here.");
        Press("Messages");
        ReadHint("Her messages come here.");
        Assert.Equal(1, Completed(TutorialType.PhoneMessages));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ProfileTutorialsRunOnTheSkillsAndTheInventoryTabs()
    {
        Boot(TutorialType.UserSkills, TutorialType.Inventory);
        Play.Tap("Profile");

        Play.WaitFor("Text text \"Upgrade your skills with coins.\"");
        Assert.Single(Play.Lines(), l => l.Contains("Image highlight"));
        ReadHint("Upgrade your skills with coins.");
        Assert.Equal(1, Completed(TutorialType.UserSkills));

        Play.Tap("Inventory");
        ReadHint("Your items are kept here.");
        ReadHint("Tap an item to see where to find it.");
        Assert.Equal(1, Completed(TutorialType.Inventory));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GirlDialogPrintsBothLinesThenTheGirlMenuTutorialIsFollowedByTheOneItNames()
    {
        // GirlMenuSkills is made incomplete too, so that the overview can hand over to it.
        Boot(TutorialType.GirlDialog, TutorialType.GirlMenuOverview, TutorialType.GirlMenuSkills);
        VisitMia();

        ReadHint("Talk to her to learn more about her.");
        ReadHint("Date her to get closer.");
        Assert.Equal(1, Completed(TutorialType.GirlDialog));
        Assert.False(TutorialManager.Instance.IsTutorialActive);

        Play.Tap("menuButton");
        ReadHint("Here you see everything about her.");
        ReadHint("Gifts and facts make her like you more.");
        Assert.Equal(1, Completed(TutorialType.GirlMenuOverview));
        // After the overview completes, the skills tutorial is already current, yet its text has
        // not shown after 50 frames.
        Assert.Equal(TutorialType.GirlMenuSkills, TutorialManager.Instance.CurrentTutorial);
        Play.Wait(50);
        Assert.False(Play.Shows("Upgrade her gems"));
        ReadHint("Upgrade her gems with the items you find.");
        Assert.Equal(1, Completed(TutorialType.GirlMenuSkills));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CompleteTutorialsAreSkippedAndANextOneAlreadyCompleteEndsTheChain()
    {
        // Only the overview is incomplete, so visiting shows Mia's dialog with no tutorial.
        Boot(TutorialType.GirlMenuOverview);
        VisitMia();
        Assert.False(TutorialManager.Instance.IsTutorialActive);
        Play.AssertShows("Mia: ");

        Play.Tap("menuButton");
        ReadHint("Here you see everything about her.");
        ReadHint("Gifts and facts make her like you more.");
        Play.Wait(120);

        Assert.False(TutorialManager.Instance.IsTutorialActive);
        Assert.False(Play.Shows("Upgrade her gems"));
        // One completion in total: the skills tutorial after the overview is already complete, so
        // the chain stops there.
        Assert.Equal(1, Play.Sent("complete_tutorial_step"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ExtraTutorialAfterALostMatchTurnsItsPagesAndAnyButtonClosesIt()
    {
        // With no types removed, every tutorial counts as complete, yet a lost match still opens
        // the extra tutorial popup.
        Boot();
        StartDate();
        // Plays chains until no turns are left; the first close then reveals the extra tutorial.
        while (Match.TurnsLeft > 0)
            Drag(Chain(3, Playable()));
        Play.Tap("closeButton");

        Play.AssertShows("Out of turns?");
        Play.Tap("nextPage");
        Play.AssertShows("Long chains make special gems");
        Assert.False(Play.Shows("Out of turns?"));
        Play.Tap("nextPage");
        Play.AssertShows("Upgrade your skills and her gems");
        // The last page has no next button.
        Assert.False(Play.Shows("nextPage"));
        Play.Tap("previousPage");
        Play.AssertShows("Long chains make special gems");

        Play.Tap("closeButton");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIExtraTutorialPopup>());
        Play.AssertShows("You lost");

        // Both the confirm button and the shadow behind the popup close it.
        foreach (var button in new[] { "confirmButton", "shadowButton" })
        {
            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.ExtraTutorialPopup, null, 10);
            Play.Wait();
            Play.Tap(button);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIExtraTutorialPopup>());
        }
        Assert.Empty(Engine.Exceptions);
    }
}
