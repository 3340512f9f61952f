/*
 * Walks the phone window's Photos, Messages and Girls tabs and the photo, gallery-purchase and
 * visit popups for the returning player booted with an optional profile patch. Screen lines are
 * found by text fragments and tapped through their leading number, with TapAfter choosing a button
 * after an anchor so that identical buttons in different rows can be told apart. GalleryOfOne
 * shrinks the gallery to one slot so the second photo is locked, which several tests use to reach
 * the purchase branch. DragPhotos and Swipe drive the photo popup's paging and its swipe-down
 * close through raw input spread over frames.
 */
using System;
using System.Linq;
using Data;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The phone (Photos, Messages, Girls tabs), the photo and gallery popups, for the returning player (photos 31 of Lina, then 11 of Mia).</summary>
public class PhoneTests
{
    /// <summary>Boots the returning player, closes the popups of the start and taps the main menu's Phone tab.</summary>
    static void OpenPhone(Action setup = null)
    {
        Play.Boot(returning: true, setup: setup);
        // Up to five closes while a closeButton is on screen.
        for (int i = 0; i < 5 && Play.Shows("Button closeButton"); i++)
            Play.Tap("closeButton");
        Play.Tap("Phone");
    }

    /// <summary>A gallery of one photo: Mia's photo 11, second in getting order, is locked.</summary>
    static void GalleryOfOne() => GameServer.Profile["max_photo_count"] = 1;

    /// <summary>Taps the button named <paramref name="name"/> that comes <paramref name="skip"/> after the first line holding <paramref name="anchor"/>.</summary>
    static void TapAfter(string anchor, string name, int skip = 0)
    {
        var lines = Play.Lines();
        // The search starts at the anchor line itself, and skip passes over earlier matches: skip
        // 1 takes the second such button, which for the photo list is the locked photo.
        var line = lines.Skip(lines.FindIndex(l => l.Contains(anchor))).Where(l => l.Contains(" Button " + name)).Skip(skip).First();
        Assert.True(Play.Screen.Tap(int.Parse(line.Split(' ')[0])));
        Play.Wait();
    }

    /// <summary>The player's drag from the popup's photo <paramref name="from"/> to <paramref name="to"/>, counted in the screen's order of its three slots (at first left, centre, right).</summary>
    static void DragPhotos(int from, int to)
    {
        var lines = Play.Lines();
        // The first three image lines are the popup's three slots in their current screen order;
        // the drag goes from one slot's line number to another's.
        var photos = lines.Where(l => l.Contains(" Image image")).Take(3).Select(l => int.Parse(l.Split(' ')[0])).ToList();
        Play.Screen.Drag(new[] { photos[from], photos[to] });
        Play.Wait();
    }

    /// <summary>A finger pressed at <paramref name="from"/>, moved to <paramref name="to"/> and lifted, a frame a step.</summary>
    static void Swipe(Vector3 from, Vector3 to)
    {
        // Each phase runs in its own frame: press at the start point, move to the end point, then
        // release there.
        Input.PressMouse(0, from);
        Engine.RunFrame();
        Input.mousePosition = to;
        Engine.RunFrame();
        Input.ReleaseMouse(0, to);
        Play.Wait();
    }

    static void Filter(string option)
    {
        var filter = UnityEngine.Object.FindObjectOfType<Dropdown>();
        // Selects the option by its visible text rather than its index.
        filter.value = filter.options.FindIndex(o => o.text == option);
        Play.Wait();
    }

    static int Count(string fragment) => Play.Lines().Count(l => l.Contains(fragment));

    [Fact]
    public void PhotosTabListsThePhotosByGirlWithThosePastTheGallerySizeLocked()
    {
        OpenPhone(GalleryOfOne);

        // Two photos, one of them locked by the one-slot gallery.
        Assert.Equal(2, Count("Image photo"));
        Assert.Equal(1, Count("Image lockedShadow"));
        // Lina's photo 31 comes first in getting order and stays unlocked; Mia's photo 11 is the
        // locked one.
        Filter("Lina");
        Assert.Equal(1, Count("Image photo"));
        Assert.Equal(0, Count("Image lockedShadow"));
        Filter("Mia");
        Assert.Equal(1, Count("Image photo"));
        Assert.Equal(1, Count("Image lockedShadow"));
        // This profile has no animated photos.
        Filter("Animated");
        Assert.Equal(0, Count("Image photo"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AGirlsFilterLeavesOutThePhotosOfAGirlWhoseIdStartsWithHers()
    {
        // Photo 101 is of a girl with id 10; Mia's id is 1.
        OpenPhone(() => GameServer.Profile["player_photo"]["3"] = new JObject { ["photo_id"] = 101, ["getting_order"] = 3, ["is_favourite"] = false });
        // Three photos in all; filtering to Mia keeps only hers and drops photo 101 even though
        // its girl id 10 begins with her 1.
        Assert.Equal(3, Count("Image photo"));
        Filter("Mia");
        Assert.Equal(1, Count("Image photo"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StarSetsTheFavouritePhoto()
    {
        OpenPhone();
        Filter("Favourites");
        Assert.Equal(1, Count("Image photo"));

        // Patched before the tap so the reply shows the photo no longer a favourite, after which
        // the Favourites filter lists none.
        GameServer.Profile["player_photo"]["1"]["is_favourite"] = false;
        Play.Tap("starButton");

        Assert.Equal(1, Play.Sent("{\"photo_id\":31},\"type\":\"set_favorite_photo\""));
        Assert.Equal(0, Count("Image photo"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PhotoTapOpensThePopupWhereASwipePagesAndASwipeDownCloses()
    {
        OpenPhone();
        // Opens the first photo, Lina's, in the popup.
        TapAfter("updateGalleryButton", "button");
        Play.AssertShows("messageText \"Lina: A photo for you!\"");

        // Dragging the right slot onto the left pages forward to Mia's photo.
        DragPhotos(2, 0);
        Play.AssertShows("messageText \"Mia: A photo for you!\"");
        // The slots have turned: the second now stands left, the first right.
        DragPhotos(1, 0);
        Play.AssertShows("messageText \"Lina: A photo for you!\"");

        // A downward swipe from y 1500 to y 500 closes the popup.
        Swipe(new Vector3(500, 1500), new Vector3(500, 500));
        Assert.False(Play.Shows("messageText"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARefusedSwipeOffersMoreRoomOnlyTowardALockedPhoto()
    {
        OpenPhone(GalleryOfOne);
        TapAfter("updateGalleryButton", "button");

        // From the first photo, paging the other way is refused without offering a purchase.
        DragPhotos(1, 2);
        Assert.False(Play.Shows("priceText"));
        // Paging forward onto the locked photo is refused too, but it offers more gallery room for
        // 9 crystals.
        DragPhotos(2, 0);
        Play.AssertShows("priceText \"9\"");
        // Closing the offer leaves the popup on Lina's photo.
        Play.Tap("closeButton");
        Play.AssertShows("messageText \"Lina: A photo for you!\"");
    }

    [Fact]
    public void LockedPhotoBuysABiggerGalleryOrWithTooFewCrystalsOpensTheShop()
    {
        OpenPhone(GalleryOfOne);
        // skip 1 opens the second photo, the locked one, whose offer raises the gallery to 5.
        TapAfter("updateGalleryButton", "button", 1);
        Play.AssertShows("sizeText \"5\"");
        TapAfter("priceText", "button");
        Assert.Equal(1, Play.Sent("{\"size\":5},\"type\":\"update_gallery_size\""));
        // Once the purchase is made the price offer is gone.
        Assert.False(Play.Shows("priceText"));

        // With 5 crystals against the price of 9 the client sends nothing and shows the shortfall
        // of 4 with a button to the crystal shop.
        OpenPhone(() => { GalleryOfOne(); GameServer.Profile["hard_currency_count"] = 5; });
        TapAfter("updateGalleryButton", "button", 1);
        TapAfter("priceText", "button");
        Play.AssertShows("You need 4 more crystals.");
        Play.AssertShows("Button Crystals");
        Assert.Equal(0, Play.Sent("update_gallery_size"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MessagesTabPhotoMessageOpensItsPhotoOrTheGalleryPurchaseWhenLocked()
    {
        OpenPhone(GalleryOfOne);
        Play.Tap("Messages");
        var texts = Play.Lines().Where(l => l.Contains("Text messageText")).ToList();
        // Five message lines with Mia's photo message first; three rows have a disabled next
        // button.
        Assert.Equal(5, texts.Count);
        Assert.Contains("Mia: A photo for you!", texts[0]);
        Assert.Equal(3, Count("Button nextButton (disabled)"));

        // Mia's photo is locked, so her message's next button opens the purchase offer instead of
        // the photo.
        TapAfter("Mia: A photo for you!", "nextButton");
        Play.AssertShows("priceText \"9\"");
        Play.Tap("closeButton");
        // Lina's message opens her photo in the popup along with its shadow image.
        TapAfter("Lina: A photo for you!", "nextButton");
        Play.AssertShows("messageText \"Lina: A photo for you!\"");
        Play.AssertShows("Image shadow");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GirlsTabOpensTheVisitPopupForHerZoneAndVisitOpensHerDialog()
    {
        OpenPhone();
        Play.Tap("Girls");
        // Zoe's row shows the condition for meeting her.
        Play.AssertShows("girlOpenConditions \"Unlock the airport to meet Zoe\"");

        // Lina's next button opens the visit popup for her zone, the Square, and visiting then
        // opens her dialog.
        TapAfter("girlName \"Lina\"", "nextButton");
        Play.AssertShows("mainTitle \"SQUARE\"");
        Play.Tap("visitButton");
        Play.AssertShows("Button talkButton");
        Play.AssertShows("girlName \"Lina\"");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GirlsTabShowsTheSleepBackgroundOfAGirlWhoIsNotAvailable()
    {
        OpenPhone(() => GameServer.Profile["player_girl"]["3"]["available_status"] = (int)GirlState.NotAvaliable);
        Play.Tap("Girls");
        var lines = Play.Lines();
        // For a girl marked NotAvaliable, the line just above her name is the zoneBackground
        // image.
        Assert.Contains("Image zoneBackground", lines[lines.FindIndex(l => l.Contains("girlName \"Lina\"")) - 1]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NewPhotoPopupOpensThePhotoAndTheNewOutfitIsShownOnTheGirl()
    {
        OpenPhone();
        // Granting quest 4's reward directly raises the new photo popup, and its view button opens
        // that photo.
        QuestManager.Instance.TakeQuestReward(4, true);
        Play.Wait();
        Play.AssertShows("title \"You got a new photo!\"");
        Play.AssertShows("text \"Lina: Do you like this one?\"");
        Play.Tap("viewButton");
        Play.AssertShows("messageText \"Lina: Do you like this one?\"");
        Play.Tap("closeButton");

        // Quest 71's reward is an outfit; viewing it leaves one active UIGirl, the halloween
        // instance of girl 3.
        QuestManager.Instance.TakeQuestReward(71, true);
        Play.Wait();
        Play.AssertShows("title \"You got a new outfit!\"");
        Play.Tap("viewButton");
        var girl = UnityEngine.Object.FindObjectsOfType<UIGirl>().Single(g => g.gameObject.activeInHierarchy);
        Assert.Equal("girl_3_full_halloween(Clone)", girl.name);
        Assert.Empty(Engine.Exceptions);
    }
}
