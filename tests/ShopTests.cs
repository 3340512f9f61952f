/*
 * Tests the shop popup, the promo popups and the in-app purchase flow, reading the prices and
 * titles the screen lists. TestStore decides whether the next purchase succeeds and with which
 * receipt. Only a Google Play receipt leads to a check_google_purchase request, after which the
 * game reloads the profile to pick up what the server granted. Helpers find texts and buttons by
 * position in the Play.Lines dump, whose lines begin with the element id.
 */
using System.Linq;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    /// <summary>The returning player, past the promo popup (and any other popup the start shows).</summary>
    static void BootToMainMenu(System.Action setup = null)
    {
        Play.Boot(returning: true, setup: setup);
        // Taps close buttons until none are shown, with no cap on the rounds.
        while (Play.Shows("Button closeButton"))
            Play.Tap("closeButton");
    }

    /// <summary>The texts shown whose name is <paramref name="name"/>, top to bottom.</summary>
    static string[] Texts(string name) =>
        Play.Lines().Where(l => l.Contains($" Text {name} \"")).Select(l => l.Substring(l.IndexOf('"')).Trim('"')).ToArray();

    /// <summary>Taps the last button above the line showing <paramref name="fragment"/> (a card's or a tile's own button).</summary>
    static void TapAbove(string fragment)
    {
        var lines = Play.Lines();
        int at = lines.FindIndex(l => l.Contains(fragment));
        Assert.True(at >= 0, $"no {fragment} on screen:\n{string.Join("\n", lines)}");
        // Take(at) stops before the matched line, so the button must appear strictly above it.
        Assert.True(Play.Screen.Tap(int.Parse(lines.Take(at).Last(l => l.Contains(" Button ")).Split(' ')[0])));
        Play.Wait();
    }

    /// <summary>The promo popup's countdown, in seconds.</summary>
    static int PromoPopupSecondsLeft()
    {
        // Takes the first timer text after the promo title, so timers of other elements listed
        // earlier are skipped.
        string line = Play.Lines().SkipWhile(l => !l.Contains("\"Crystal sale!\"")).First(l => l.Contains(" Text timer \""));
        // Parses the hh:mm:ss text into seconds; "00:10:05" gives 605.
        return (int)System.TimeSpan.Parse(line.Substring(line.IndexOf('"')).Trim('"')).TotalSeconds;
    }

    /// <summary>A Google Play receipt as Unity IAP writes it: Payload holds the purchase's json and signature.</summary>
    static string GoogleReceipt(string productId)
    {
        // The purchase json is nested as a string in Payload, which is itself a string in the
        // receipt; compact formatting keeps each layer on one line.
        string json = new JObject { ["packageName"] = "com.example.game", ["productId"] = productId, ["purchaseToken"] = "token-1" }.ToString(Newtonsoft.Json.Formatting.None);
        string payload = new JObject { ["json"] = json, ["signature"] = "signature-1" }.ToString(Newtonsoft.Json.Formatting.None);
        return new JObject { ["Store"] = "GooglePlay", ["TransactionID"] = "order-1", ["Payload"] = payload }.ToString(Newtonsoft.Json.Formatting.None);
    }

    /// <summary>The main menu's add-energy path with too few crystals, up to the crystal shop popup.</summary>
    static void OpenCrystalShopFromNotEnoughCrystals()
    {
        // Zero crystals makes the energy purchase fall short, which opens the crystal shop.
        BootToMainMenu(() => GameServer.Profile["hard_currency_count"] = 0);
        Play.Tap("addEnergyButton");
        Play.Tap("buyButton");
        Assert.True(Object.FindObjectOfType<UICrystallShopPopup>() != null);
    }

    [Fact]
    public void ShopTabsListTheActivePacksByPriceWithTheStorePrices()
    {
        BootToMainMenu();

        Play.Tap("addCrystalsButton");
        // $2, $5 (the discount pack that replaces the $5 one while the sale runs), $10.
        Assert.Equal(new[] { "20 crystals", "120 crystals", "130 crystals" }, Texts("value"));
        Assert.Equal(new[] { "0.99 USD", "0.99 USD", "0.99 USD" }, Texts("priceValue"));
        // Only the discount pack shows an old price.
        Assert.Equal(new[] { "1.98 USD" }, Texts("discountOldPriceValue"));

        Play.Tap("Button Cash");
        Assert.Equal(new[] { "1000 coins", "3000 coins" }, Texts("value"));

        Play.Tap("Button Sales");
        Assert.Equal(new[] { "Starter pack", "Zoe's pack" }, Texts("mainTitle"));
        Assert.Equal(new[] { "0.99 USD", "0.99 USD" }, Texts("priceValue"));
        Assert.Equal(new[] { "x3" }, Texts("count")); // the starter pack's item besides its currencies
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NotEnoughCrystalsOpensTheCrystalShopWhereTheUnpaidPurchaseGrantsNothing()
    {
        OpenCrystalShopFromNotEnoughCrystals();
        Assert.Equal(new[] { "20 crystals", "120 crystals", "130 crystals" }, Texts("value"));
        Assert.Equal(new[] { "0.99 USD", "0.99 USD", "0.99 USD" }, Texts("priceValue"));
        Play.Tap("Button Cash");
        Assert.Equal(new[] { "1000 coins", "3000 coins" }, Texts("value"));
        Play.Tap("Button Crystals");

        // No successful purchase is queued, so the store fails it: pay_start is sent with success
        // false, and nothing is checked or granted.
        TapAbove("\"20 crystals\"");

        Assert.Equal(1, Play.Sent("\"pay_start\""));
        // The quotes are escaped because the flag sits inside json that was itself stringified
        // into the request.
        Assert.Equal(1, Play.Sent("\\\"success\\\":false"));
        Assert.Equal(0, Play.Sent("check_google_purchase"));
        Assert.Equal(0, Play.Sent("refill_energy"));
        Assert.Equal(new[] { "0" }, Texts("crystallValue"));
        // Still too few crystals: the caller opens the crystal shop again.
        Assert.True(Object.FindObjectOfType<UICrystallShopPopup>() != null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APaidPurchaseIsCheckedByTheServerAndGrantsThroughTheProfile()
    {
        OpenCrystalShopFromNotEnoughCrystals();

        // A receipt of another store is not the server's to check: the purchase fails.
        TestStore.SucceedNextPurchase(new JObject { ["Store"] = "AppleAppStore", ["TransactionID"] = "t-0", ["Payload"] = "x" }.ToString());
        TapAbove("\"20 crystals\"");
        Assert.Equal(0, Play.Sent("check_google_purchase"));
        Assert.Equal(new[] { "0" }, Texts("crystallValue"));

        TestStore.SucceedNextPurchase(GoogleReceipt("pack_crystals_small"));
        GameServer.Profile["hard_currency_count"] = 20; // what the server grants once it has checked the purchase
        // The request count is kept so that only requests sent after this tap are inspected.
        int before = GameServer.Requests.Count;
        TapAbove("\"20 crystals\"");
        Play.Wait(120);

        var sent = GameServer.Requests.Skip(before).ToList();
        int check = sent.FindIndex(r => r.Contains("check_google_purchase"));
        Assert.True(check >= 0, string.Join("\n", sent));
        Assert.Contains("signature-1", sent[check]);
        Assert.Contains("pack_crystals_small", sent[check]);
        // The profile reload has to come after the purchase check.
        Assert.Contains(sent.Skip(check), r => r.StartsWith("GET /api/profile/"));
        Assert.Equal(new[] { "20" }, Texts("crystallValue"));
        // The caller's success path: enough crystals now, so the energy is bought.
        Assert.Equal(1, Play.Sent("refill_energy"));
        // The profile reloads, but the promo popup was for the start only.
        Assert.False(Play.Shows("Crystal sale!"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APaidStarterPackLeavesTheSalesTab()
    {
        BootToMainMenu();
        Play.Tap("addCrystalsButton");
        Play.Tap("Button Sales");

        TapAbove("\"Starter pack\"");
        Assert.Equal(new[] { "Starter pack", "Zoe's pack" }, Texts("mainTitle"));

        TestStore.SucceedNextPurchase(GoogleReceipt("pack_starter"));
        TapAbove("\"Starter pack\"");
        Play.Wait(120);

        Assert.Equal(1, Play.Sent("check_google_purchase"));
        Assert.Equal(new[] { "Zoe's pack" }, Texts("mainTitle"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PromoPopupShowsAfterConnectCountsDownAndItsConfirmOpensTheCrystalShop()
    {
        Play.Boot(returning: true);

        Play.AssertShows("\"Crystal sale!\"");
        int seconds = PromoPopupSecondsLeft();
        // At the 60 frames a second these tests assume, 120 frames is two seconds off the
        // countdown.
        Play.Wait(120);
        Assert.Equal(seconds - 2, PromoPopupSecondsLeft());

        Play.Tap("confirmButton");

        Assert.False(Play.Shows("\"Crystal sale!\""));
        Assert.Equal(1, Play.Sent("use_promo"));
        Assert.Equal(new[] { "20 crystals", "120 crystals", "130 crystals" }, Texts("value"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PromoTileAtZeroAsksTheServerToUpdateThePromo()
    {
        // frames: 0 boots without running frames, so the test can wait for the tile's timer to
        // read zero itself.
        Play.Boot(returning: true, setup: () => GameServer.Profile["player_promo"]["1"]["time_to_end"] = 0, frames: 0);
        Play.WaitFor("Text timer \"00:00:00\"");
        Assert.Single(Object.FindObjectsOfType<UIPromoElement>());
        // Emptied so that the profile reload after update_promo no longer lists the promo and its
        // tile goes away.
        GameServer.Profile["player_promo"] = new JObject(); // the server ends the promo

        Play.Wait(120);

        Assert.Equal(1, Play.Sent("\"update_promo\""));
        Assert.Equal(1, Play.Sent("\"current_promo_id\":1"));
        Assert.Empty(Object.FindObjectsOfType<UIPromoElement>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PromoPopupLeftOpenKeepsCountingDownPastItsFirstThreeHours()
    {
        Play.Boot(returning: true, setup: () => GameServer.Profile["player_promo"]["1"]["time_to_end"] = 20000);
        // 600,000 frames is 10,000 seconds at 60 frames a second, still under the 20,000 seconds
        // left on the promo.
        Play.Wait(10000 * 60);

        int seconds = PromoPopupSecondsLeft();
        Play.Wait(120);

        Assert.Equal(seconds - 2, PromoPopupSecondsLeft());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NewPackPromoConfirmBuysItsPack()
    {
        Play.Boot(returning: true, setup: () => GameServer.Profile["player_promo"] = JObject.Parse("{\"2\": {\"promo_id\": 2, \"time_to_end\": 3600}}"));
        Play.AssertShows("\"One-time offer!\"");

        Play.Tap("confirmButton");

        Assert.Single(GameServer.Requests, r => r.Contains("\"pay_start\"") && r.Contains("pack_one_time_offer"));
        // No successful purchase is queued, so the pay_start is the only purchase request and
        // nothing is checked.
        Assert.Equal(0, Play.Sent("check_google_purchase"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithoutTheStoreTheDiscountPackShowsItsConfiguredPriceAndTwiceIt()
    {
        BootToMainMenu();
        // Without store products the configured prices show, and the discount pack's old price is
        // twice its own: 5 and 10.
        Shop.ShopManager.Instance.Reset(); // no store connection: no store products

        Play.Tap("addCrystalsButton");

        Assert.Equal(new[] { "20 crystals", "120 crystals", "130 crystals" }, Texts("value"));
        Assert.Equal(new[] { "$2", "5", "$10" }, Texts("priceValue"));
        Assert.Equal(new[] { "10" }, Texts("discountOldPriceValue"));
        Assert.Empty(Engine.Exceptions);
    }
}
