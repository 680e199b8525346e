/*
 * Drives the game end to end through GameTestHost to check the coin store, the single and triple
 * special offers and the timed sale. Each test starts a host with Started and clears the starting
 * dialogs with CloseDialogs. It then presses handlers by name or clicks scene paths built from the
 * Store, Offer, Triple and Sale prefixes. A purchase is left unpaid unless
 * GooglePlayBillingEngine.PayNextPurchaseForTest is called just before the click, so the same
 * button leads either to AssertPurchaseFailed or to AssertPaid. AssertPaid returns the logged
 * bundle request so each test can check the package fields that were reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Dialogs.FBLoginDialog.Scripts;
using Assets.Dialogs.PurchaseConfirmationDialog.Scripts;
using Assets.Dialogs.PurchaseDialog.Scripts;
using Assets.Dialogs.SpecialOfferDialog.Scripts;
using Assets.Dialogs.SpecialOfferTripleDialog.Scripts;
using Assets.Dialogs.TripleOfferSaleDialog.Scripts;
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.MessengerPayloads;
using Assets.Scripts.Network;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;
using cyreno.Unity.Infrastructure.Purchasing.Engines.GooglePlay;
using ProtocolBuffers.Data;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
    /// <summary>
    /// Scene path prefix of the store's scroller; each package child is named "packageN
    /// (productId)", as the paths below show.
    /// </summary>
    private const string Store = "MainCanvas/DialogManager/PurchaseDialog(Clone)/ScrollerContent/";
    private const string Offer = "MainCanvas/DialogManager/SpecialOfferDialog(Clone)/";
    private const string Triple = "MainCanvas/DialogManager/SpecialOfferTripleDialog(Clone)/";
    private const string Sale = "MainCanvas/DialogManager/TripleOfferSaleDialog(Clone)/";

    [Fact]
    public void BuyCoinsListsThePackagesUnpaidEndsInPurchaseFailedPaidCreditsReportsConfirmsAndConsumes()
    {
        // The host is disposed when the block ends, so each test gets its own game.
        using (GameTestHost game = Started())
        {
            CloseDialogs(game);
            // The balance is taken before any purchase so both the failed and the paid checks can
            // compare against it.
            long credits = User.Credits;
            OpenStore(game);
            Assert.Equal("$4.99", game.Text(Store + "package1 (player_credit_package)/PriceText"));
            Assert.Equal("60,000", game.Text(Store + "package1 (player_credit_package)/CoinsAmountText"));
            Assert.Equal("Was 700,000", game.Text(Store + "package4 (vip_credit_package)/OldCoinsAmountText"));

            // No payment is armed here, so the store answers unpaid and no coins may arrive.
            Assert.Null(game.Scene.Click(Store + "package1 (player_credit_package)/PurchaseButton"));
            AssertPurchaseFailed(game, credits);

            OpenStore(game);
            // Arms payment for the next purchase only, so it must come right before the click it
            // should pay.
            GooglePlayBillingEngine.PayNextPurchaseForTest();
            Assert.Null(game.Scene.Click(Store + "package1 (player_credit_package)/PurchaseButton"));
            // 60000 coins and 4.99 match the package1 texts checked above: "60,000" and "$4.99".
            string bundle = AssertPaid(game, credits, 60000, 4.99);
            Assert.Contains("packageId: \"player_credit_package\"", bundle);
            // The price is reported in hundredths: 4.99 becomes 499.
            Assert.Contains("price: 499", bundle);
            Assert.Contains("isSpecialOffer: false", bundle);

            // Windows Phone has no packages list: its address is empty, as its store address is.
            Host.Platform = RuntimePlatform.WP8Player;
            Assert.Equal(string.Empty, UrlContainer.GetPackagesJsonUrl());
        }
    }

    [Fact]
    public void SpecialOfferFromTheTopBarShowsItsCountdownReportsOpenedAndAPaidOneCreditsTheOfferAndReportsRedeemed()
    {
        using (GameTestHost game = Started())
        {
            // The login has already loaded one single offer and three triple offers.
            SpecialOffersManager offers = GenericSingleton<SpecialOffersManager>.Instance;
            Assert.Equal("special_offer_package", offers.SingleOfferData.PackageID);
            Assert.Equal(3, offers.TripleOfferData.Count);
            CloseDialogs(game);
            long credits = User.Credits;

            Assert.Null(game.Press("TopBarManager.OnGetSpecialOfferPress"));
            // RunUntil polls for up to 5 seconds; on failure the scene dump from Scene.Show()
            // becomes the assertion message.
            Assert.True(Host.RunUntil(() => game.Text(Offer + "Credits") == "150,000", 5f), game.Scene.Show());
            Assert.Equal("$4.99", game.Text(Offer + "Price"));
            Assert.Equal("$9.99", game.Text(Offer + "OldPrice"));
            // A freshly opened offer counts down from just under an hour, matching the 3600-second
            // limit probed in the expiry test.
            Assert.StartsWith("00:59:", game.Text(Offer + "Timer"));
            Assert.True(game.GameManager.TopBar.SpecialOfferButton.activeSelf);
            Assert.Contains(game.Log, line => line.Contains("HandleSpecialOfferOpenedRequest"));

            GooglePlayBillingEngine.PayNextPurchaseForTest();
            Assert.Null(game.Press("SpecialOfferDialog.OnCollectPress"));
            string bundle = AssertPaid(game, credits, 150000, 4.99);
            Assert.Contains("packageId: \"special_offer_package\"", bundle);
            Assert.Contains("isSpecialOffer: true", bundle);
            // Collecting the paid offer marks it redeemed.
            Assert.True(offers.IsRedeemed());
            Assert.True(game.GameManager.TopBar.CoinsButton.activeSelf);

            // The server keeps what was reported: the next login answers the offer opened and redeemed.
            UserServerMessageResponse login = null;
            // The login answer arrives through Then, so the test polls until the callback has
            // stored it.
            UserRequestHandler.HandleLoginRequest().Then(response => login = response);
            Assert.True(Host.RunUntil(() => login != null, 5f));
            // Single fails if the login returns no record, or more than one record, for this
            // package.
            SpecialOfferData.Builder single = login.SpecialOffersDataList.Select(offer => new SpecialOfferData.Builder(offer)).Single(offer => offer.PackageID == "special_offer_package");
            Assert.False(string.IsNullOrEmpty(single.OpenTime));
            Assert.False(string.IsNullOrEmpty(single.RedeemTime));
        }
    }

    [Fact]
    public void OutOfCoinsTripleOfferShowsThreeDealsReportsThemOpenedAndAPaidDealCreditsItsCoins()
    {
        using (GameTestHost game = Started())
        {
            CloseDialogs(game);
            // With no credits a spin cannot be paid, which brings up the triple offer.
            User.Credits = 0;
            Assert.Null(game.Press("BottomBarManager.OnSpinButtonClick"));
            // The test waits for Content to become active, not just for the dialog to exist.
            Assert.True(Host.RunUntil(() => game.Find<SpecialOfferTripleDialog>()?.Content.activeSelf == true, 5f), game.Scene.Show());
            Assert.Equal("$9.99", game.Text(Triple + "Prices[2]"));
            Assert.Equal("350,000", game.Text(Triple + "CoinValues[2]"));
            // The triple offer's countdown starts under one minute.
            Assert.StartsWith("00:00:", game.Text(Triple + "Timer"));
            Assert.Contains(game.Log, line => line.Contains("HandleSpecialOfferOpenedRequest") && line.Contains("TRIPPLE2"));

            GooglePlayBillingEngine.PayNextPurchaseForTest();
            // The argument "2" picks the same deal whose price and coins were read from Prices[2]
            // and CoinValues[2].
            Assert.Null(game.Press("SpecialOfferTripleDialog.OnBuyPress", "2"));
            // Closing the triple offer prompts a guest of test group 2 to sign in first.
            game.RunFor(0.5f);
            game.Find<FBLoginDialog>().OnSkipPress();
            // Credits were set to 0 above, so the new balance must equal the deal's 350000 coins.
            string bundle = AssertPaid(game, 0, 350000, 9.99);
            Assert.Contains("packageId: \"triple_offer_package_2\"", bundle);
            Assert.Contains("isSpecialOffer: true", bundle);
            Assert.True(GenericSingleton<SpecialOffersManager>.Instance.IsRedeemed());
        }
    }

    [Fact]
    public void TimedSaleShowsItsThemeAndThreeOffersAndBuysThemAtTheSalePrice()
    {
        using (GameTestHost game = Started())
        {
            SalesManager sales = GenericSingleton<SalesManager>.Instance;
            // The login starts a sale, and its top bar button shows at once.
            Assert.True(sales.IsActive());
            Assert.True(game.GameManager.TopBar.SaleButton.activeSelf);
            // The daily bonus comes first; the sale waits behind it.
            game.Find<BaseDialog>().DismissDialog();
            Assert.True(Host.RunUntil(() => game.Find<TripleOfferSaleDialog>()?.Content.activeSelf == true, 5f), game.Scene.Show());
            Assert.NotNull(sales.Theme);
            // The dialog must show the very sprite the manager loaded as the theme.
            Assert.Same(sales.Theme, game.Find<TripleOfferSaleDialog>().BackgroundImage.sprite);
            Assert.Equal("$9.99", game.Text(Sale + "OldPrices[1]"));
            Assert.Equal("$7.49", game.Text(Sale + "NewPrices[1]"));
            Assert.Equal("140,000", game.Text(Sale + "CoinValues[1]"));
            // Worked number: 7.49 against 9.99 is about 75%, shown as "25%".
            Assert.Equal("25%", game.Text(Sale + "SalePercentValues[1]"));
            long credits = User.Credits;

            // Unpaid first, so the balance must not move.
            Assert.Null(game.Press("TripleOfferSaleDialog.OnBuyPress", "1"));
            AssertPurchaseFailed(game, credits);

            // The sale dialog is reopened from the top bar before the paid attempt.
            Assert.Null(game.Press("TopBarManager.OnGetSaleOfferPress"));
            Assert.True(Host.RunUntil(() => game.Find<TripleOfferSaleDialog>()?.Content.activeSelf == true, 5f));
            GooglePlayBillingEngine.PayNextPurchaseForTest();
            Assert.Null(game.Press("TripleOfferSaleDialog.OnBuyPress", "1"));
            // The sale price, not the old price, is credited: 7.49 spent and reported as 749.
            string bundle = AssertPaid(game, credits, 140000, 7.49);
            Assert.Contains("packageId: \"pro_credit_package\"", bundle);
            Assert.Contains("price: 749", bundle);
        }
    }

    [Fact]
    public void ClosingTheStoreOnlineWithoutABuyClickOffersTheSpecialOfferOfflineTheStoreCannotLoad()
    {
        using (GameTestHost game = Started())
        {
            CloseDialogs(game);
            // A first list longer than the six buttons fills them all and ends the wait.
            Assert.Null(game.Press("TopBarManager.OnBuyPress"));
            // Seven products, indices 0 to 6, are one more than the six buttons, so every button
            // gets one; package5 shows package_5 at $1.99.
            List<InAppProduct> products = Enumerable.Range(0, 7).Select(i => new InAppProduct { MarketId = "package_" + i, Price = 1.99f, Coins = 1000 }).ToList();
            // Publishes the list on the default messenger as if billing had delivered it.
            Singleton<IMessenger, Messenger>.Default.Publish(new BillingProductListUpdatedPayload(new PurchasePackagesObj { Regular = new Regular { InAppProducts = products } }));
            Assert.Equal("$1.99", game.Text(Store + "package5 (package_5)/PriceText"));
            // Once a list fills the buttons, no info message is shown.
            Assert.Equal(string.Empty, game.Find<PurchaseDialog>().InfoText.text);
            // The store's own package names return to slot 0 when its regular list arrives.
            Assert.True(Host.RunUntil(() => game.Text(Store + "package0 (rookie_credit_package)/PriceText") == "$1.99", 5f));
            // Closing the store without a buy click brings up the special offer after half a
            // second.
            game.Find<PurchaseDialog>().DismissDialog();
            game.RunFor(0.5f);
            Assert.NotNull(game.Find<SpecialOfferDialog>());
            CloseDialogs(game);

            OpenStore(game);
            Assert.Null(game.Scene.Click(Store + "package0 (rookie_credit_package)/PurchaseButton"));
            AssertPurchaseFailed(game, User.Credits);
            // After a buy click, even a failed one, closing the store does not bring up the offer.
            Assert.Null(game.Find<SpecialOfferDialog>());

            // Offline, the store cannot fetch its packages.
            Host.IsConnectedToNetwork = false;
            Assert.Null(game.Press("TopBarManager.OnBuyPress"));
            game.RunFor(1f);
            Assert.StartsWith("Could not download data.", game.Find<PurchaseDialog>().InfoText.text);
            // Text returns null here: no package price is shown.
            Assert.Null(game.Text(Store + "package0 (rookie_credit_package)/PriceText"));
            game.Find<PurchaseDialog>().DismissDialog();
            game.RunFor(0.5f);
            // Closing the offline store leaves no dialog at all, so no offer follows.
            Assert.Null(game.Find<BaseDialog>());
        }
    }

    [Fact]
    public void APaidPurchaseOfAPackageTheOpenDialogDidNotListIsConsumedWithoutCoins()
    {
        using (GameTestHost game = Started())
        {
            CloseDialogs(game);
            long credits = User.Credits;
            OpenStore(game);
            GooglePlayBillingEngine.PayNextPurchaseForTest();
            // Buys a package directly through BillingManager, bypassing the store buttons; the
            // open store does not list this package.
            GenericSingleton<BillingManager>.Instance.PurchasePackage("special_offer_package");
            game.RunFor(1f);
            Assert.True(game.Logged("Package with product ID special_offer_package not found"));
            Assert.Equal(credits, User.Credits);
            // The payment is neither credited nor counted, no confirmation opens and no purchase
            // record is reported.
            Assert.Equal(0, User.Statistics.LifeTimePurchaseCount);
            Assert.Null(game.Find<PurchaseConfirmDialog>());
            Assert.DoesNotContain(game.Log, line => line.Contains("purchase {"));
        }
    }

    [Fact]
    public void SingleOfferHidesDuringASaleExpiresAfterItsDurationReArmsADayLaterAndAnyRedeemedTripleRedeemsAll()
    {
        using (GameTestHost game = Started())
        {
            SpecialOffersManager offers = GenericSingleton<SpecialOffersManager>.Instance;
            // The login's offer list is the base for the altered copies made below.
            IList<SpecialOfferData> login = LoginFlowMananger.UserDataResponse.SpecialOffersDataList;
            DateTime now = Helpers.GetCurrentTime();
            Assert.True(GenericSingleton<SalesManager>.Instance.IsActive());
            // While the sale runs, the special offers stay inactive.
            Assert.False(offers.IsActive());

            // Worked number: opened 3590 seconds ago is still live, 3610 seconds ago has expired,
            // so the limit lies between them.
            offers.SingleOfferData.OpenTime = Helpers.ConvertDateTime(now.AddSeconds(-3590));
            Assert.False(offers.HasSingleOfferExpired());
            offers.SingleOfferData.OpenTime = Helpers.ConvertDateTime(now.AddSeconds(-3610));
            Assert.True(offers.HasSingleOfferExpired());

            // Opened a day plus 3590 seconds ago keeps a start time; a day plus 3610 seconds
            // clears it to the default.
            offers.UpdateLocalData(WithOpenTime(login, now.AddHours(-24).AddSeconds(-3590)));
            Assert.NotEqual(default(DateTime), offers.SingleOfferStartTime);
            offers.UpdateLocalData(WithOpenTime(login, now.AddHours(-24).AddSeconds(-3610)));
            Assert.Equal(default(DateTime), offers.SingleOfferStartTime);

            Assert.False(offers.IsRedeemed());
            // Redeeming only the third triple offer is enough for IsRedeemed to be true.
            offers.TripleOfferData[2].RedeemTime = Helpers.ConvertDateTime(now);
            Assert.True(offers.IsRedeemed());

            // One record missing its fields invalidates them all.
            offers.UpdateLocalData(login.Concat(new[] { new SpecialOfferData.Builder().Build() }).ToList());
            Assert.Null(offers.SingleOfferData);
            Assert.Null(offers.TripleOfferData);
            Assert.Null(offers.GetSpecialOfferInAppProductList());
        }
    }

    [Fact]
    public void ASaleMarksTheTopBarWhenItStartsAndOneWithAnIncompleteOfferIsDropped()
    {
        using (GameTestHost game = Started())
        {
            SalesManager sales = GenericSingleton<SalesManager>.Instance;
            TopBarManager topBar = game.GameManager.TopBar;
            // The top bar is reset first so that showing the sale button later can only come from
            // the sale starting.
            topBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.Standard);
            SaleData.Builder sale = LoginFlowMananger.UserDataResponse.SaleData.ToBuilder();
            // The sale starts 2 seconds from now: after 1.5 seconds the button is still hidden,
            // after 2.5 seconds it shows.
            sale.StartTime = Helpers.ConvertDateTime(Helpers.GetCurrentTime().AddSeconds(2));
            sale.EndTime = Helpers.ConvertDateTime(Helpers.GetCurrentTime().AddHours(1));
            sales.UpdateLocalData(sale.Build());
            Assert.Equal(3, sales.InAppProducts.Count);
            // The third product carries SalePrice 19.99 and Price 14.99 from the login's sale
            // data.
            Assert.Equal(19.99f, sales.InAppProducts[2].SalePrice);
            Assert.Equal(14.99f, sales.InAppProducts[2].Price);
            game.RunFor(1.5f);
            Assert.False(topBar.SaleButton.activeSelf);
            game.RunFor(1f);
            Assert.True(topBar.SaleButton.activeSelf);

            // An offer with both prices but no coins counts as incomplete.
            SaleOfferData.Builder noCoins = new SaleOfferData.Builder { OldPrice = 100, NewPrice = 50 };
            sale.OffersDataList.Add(noCoins.Build());
            sales.UpdateLocalData(sale.Build());
            // One incomplete offer deactivates the whole sale and empties its offers.
            Assert.False(sales.IsActive());
            Assert.Empty(sales.Offers);
        }
    }

    private static GameTestHost Started()
    {
        // Test group 2: no sign-in prompt before the starting dialogs.
        GameTestHost game = GameTestHost.Start(prepare: () => PlayerPrefs.SetInt("ABTestGroup", 2));
        // One second lets the starting dialogs appear before each test begins.
        game.RunFor(1f);
        return game;
    }

    /// <summary>
    /// Fetched anew from the UserDataManager singleton on every access.
    /// </summary>
    private static User.Builder User
    {
        get { return GenericSingleton<UserDataManager>.Instance.User; }
    }

    private static List<SpecialOfferData> WithOpenTime(IList<SpecialOfferData> offers, DateTime openTime)
    {
        // Each offer is rebuilt with only OpenTime replaced, and all share the same time.
        return offers.Select(offer => new SpecialOfferData.Builder(offer) { OpenTime = Helpers.ConvertDateTime(openTime) }.Build()).ToList();
    }

    /// <summary>
    /// Opens the store from the top bar and waits for its packages.
    /// </summary>
    private static void OpenStore(GameTestHost game)
    {
        Assert.Null(game.Press("TopBarManager.OnBuyPress"));
        // The rookie package price in slot 0 signals that the package list has filled the store.
        Assert.True(Host.RunUntil(() => game.Text(Store + "package0 (rookie_credit_package)/PriceText") == "$1.99", 5f), game.Scene.Show());
    }

    private static void CloseDialogs(GameTestHost game)
    {
        // Dismisses the frontmost dialog until none is found; the 0.1-second run lets a queued
        // dialog take its place before the next search.
        for (BaseDialog dialog = game.Find<BaseDialog>(); dialog != null; dialog = game.Find<BaseDialog>())
        {
            dialog.DismissDialog();
            game.RunFor(0.1f);
        }
    }

    /// <summary>
    /// The store answered unpaid: the waiting dialog gave way to "Purchase Failed", no coins came;
    /// the message is then closed.
    /// </summary>
    private static void AssertPurchaseFailed(GameTestHost game, long credits)
    {
        // Half a second lets the store answer and the message replace the waiting dialog.
        game.RunFor(0.5f);
        Assert.Equal("Purchase Failed", game.Find<CommonMessageDialog>()?.TitleText.text);
        Assert.Equal(credits, User.Credits);
        Assert.Equal(0, User.Statistics.LifeTimePurchaseCount);
        // The message is closed so the next step starts with no dialog open.
        game.Find<CommonMessageDialog>().OnOkButton();
        game.RunFor(0.1f);
    }

    /// <summary>
    /// The paid path to its end: coins and statistics, the confirmation (which waits behind the
    /// waiting dialog that only the consumption closes), and the Purchase record in a UserMsgBundle
    /// that the server answered. Returns that request.
    /// </summary>
    private static string AssertPaid(GameTestHost game, long credits, int coins, double price)
    {
        game.RunFor(0.5f);
        // N0 adds group separators: 60000 becomes "60,000", as the store texts show.
        Assert.Equal(coins.ToString("N0"), game.Find<PurchaseConfirmDialog>()?.CreditsPurchasedText.text);
        Assert.Equal(credits + coins, User.Credits);
        Assert.Equal(1, User.Statistics.LifeTimePurchaseCount);
        // Compared to 3 decimal places, since the spent total is a floating sum.
        Assert.Equal(price, User.Statistics.LifeTimeSpent, 3);
        // The server's answer is awaited before the request line is searched.
        Assert.True(game.RunUntilLogged("HandleUpdateBundleResponse", 5f), "no bundle answered");
        // Single requires that exactly one bundle with a purchase record was sent during this
        // game.
        string bundle = game.Log.Single(line => line.Contains("HandleUpdateBundleRequest") && line.Contains("purchase {"));
        Assert.Contains("reason: PURCHASE", bundle);
        Assert.Contains("amount: " + coins, bundle);
        Assert.Contains("transactionId: \"GPA.", bundle);
        Assert.Contains("lifeTimePurchaseCount: 1", bundle);
        return bundle;
    }
}
