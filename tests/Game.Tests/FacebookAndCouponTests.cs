/*
 * Drives the game through Facebook sign-in, the like bonus and deep-link coupons, each test on a
 * fresh GameTestHost that talks to the shared test server. A test starts the game through
 * BonusTests.Start and sets values on FB or the push payload before acting. It then presses UI
 * handlers by name and checks credits, dialogs, PlayerPrefs and the log. LeaveAndReturn loses and
 * regains focus, which is when the game settles a like and re-reads links. CacheValue reads a key
 * back from the server cache, so tests can check what was stored on the server side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dialogs.BonusCouponDialog.Scripts;
using Assets.Dialogs.BonusRewardsDialog.Scripts;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Dialogs.DailyBonusDialog.Scripts;
using Assets.Dialogs.FBLogInBonusDialog.Scripts;
using Assets.Dialogs.FBLoginDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.Network;
using Facebook.Unity;
using ProtocolBuffers.Data;
using UnityEngine;
using Xunit;

public class FacebookAndCouponTests
{
    /// <summary>
    /// The coupon test expects this link's reward of 700 to be shown and paid. The last test uses
    /// it twice and expects only one campaign report from the two.
    /// </summary>
    private const string Link = "https://fb.me/vegasslots?campaign=spring&rwrd=700";

    /// <summary>
    /// Listed as expired in the server stand-in's data file.
    /// </summary>
    private const string ExpiredLink = "https://fb.me/vegasslots?campaign=launch&rwrd=1000";

    private static UserDataManager Users
    {
        get { return GenericSingleton<UserDataManager>.Instance; }
    }

    private static BonusData Bonus
    {
        // Bonus amounts come from the loaded game data, so the assertions compare against them
        // rather than fixed numbers.
        get { return GenericSingleton<GameProperties>.Instance.GameData.Bonus; }
    }

    /// <summary>
    /// A Facebook account the shared server stand-in has not seen yet.
    /// </summary>
    private static void NewFacebookAccount()
    {
        // A "1" followed by 14 hex characters of a new GUID gives a 15-character id. The shared
        // server keeps its users for the whole run, so a fresh id makes sure this test signs in as
        // a user that server has not seen.
        FB.StandInUserId = "1" + Guid.NewGuid().ToString("N").Substring(0, 14);
    }

    /// <summary>
    /// The player leaves the game (to Facebook, or a link) and comes back.
    /// </summary>
    private static void LeaveAndReturn(GameTestHost game)
    {
        // Losing and then regaining focus is what the tests below rely on to make the game settle
        // a like or read a link.
        Host.SetFocus(false);
        Host.SetFocus(true);
        // Half a second of frames lets the return handlers and any server replies finish before
        // the caller asserts.
        game.RunFor(0.5f);
    }

    private static string CacheValue(string key)
    {
        string answer = null;
        // A null value is turned into an empty string, so null keeps meaning "no reply yet" for
        // the wait below. A key with no value therefore reads as "".
        CacheRequestHandler.HandleCacheRequest(Cache.Types.Action.GET, key, string.Empty, 0, value => answer = value ?? string.Empty);
        // Runs frames for up to five seconds of game time. If no reply arrives in that time, the
        // method returns null.
        Host.RunUntil(() => answer != null, 5f);
        return answer;
    }

    [Fact]
    public void SigningInAtTheFirstPromptMakesAFacebookUserThatTheServerInstallsWithTheConnectBonus()
    {
        // Group 1's starting dialog is the login prompt, as the next assertions show. The prepare
        // step gives the account a fresh id before the scene is built.
        using (GameTestHost game = BonusTests.Start(group: 1, prepare: NewFacebookAccount))
        {
            game.RunFor(0.3f);
            Assert.Equal("FB_Log_In_1(Clone)", game.Find<FBLoginDialog>().name);
            long credits = Users.User.Credits;
            // Marks where the log stood before the press, so the later checks only see messages
            // that came after the sign-in.
            int logged = game.Log.Count;
            Assert.Null(game.Press("FBLoginDialog.OnSignInPress"));
            Assert.True(Host.RunUntil(() => game.Log.Skip(logged).Contains("Initial flow completed"), 10f));

            List<string> log = game.Log.Skip(logged).ToList();
            int install = log.IndexOf("Install response received from server");
            // The install reply must fall between the first and the last login reply; for example,
            // indices 3, 5 and 8 pass. If no install reply is logged, its index is -1, and -1 can
            // never be above the first login index, so the check fails.
            Assert.True(log.IndexOf("Login response received from server") < install && install < log.LastIndexOf("Login response received from server"));
            Assert.False(Users.IsGuest);
            Assert.Equal(FB.StandInUserId, Users.User.FbId);
            game.RunFor(0.3f);
            Assert.NotNull(game.Find<FBLoginBonusDialog>());
            // The connect bonus is the only credit change expected between the press and the bonus
            // dialog.
            Assert.Equal(credits + Bonus.FacebookConnectBonus, Users.User.Credits);
            Sprite picture = GenericSingleton<FacebookHelper>.Instance.ProfilePicture;
            Assert.NotNull(picture);
            // The tournament's current user holds the very same Sprite instance, which lets the
            // sign-out step below check the picture by reference.
            Assert.Same(picture, game.GameManager.Tournament.CurrentTournament.TournamentData.CurrentUser.Picture);
            // A picture of another size is shown whole.
            GenericSingleton<FacebookHelper>.Instance.GetUserProfilePicture(FacebookPictureType.Small);
            Sprite small = GenericSingleton<FacebookHelper>.Instance.ProfilePicture;
            // "Whole" means the sprite's rect spans its full texture; for example, a 50x50 texture
            // with a 50x50 rect, not a cropped part of it.
            Assert.Equal((small.texture.width, small.texture.height), ((int)small.rect.width, (int)small.rect.height));

            // Signing out in the settings makes a guest again, without the picture.
            game.CloseDialogs();
            // Once the player is signed in, the hub no longer offers the sign-in bonus panel.
            Assert.False(BonusTests.OpenHub(game).SignInBonusPanel.gameObject.activeSelf);
            game.CloseDialogs();
            Assert.Null(game.Press("TopBarManager.OnSettingsPress"));
            game.RunFor(0.3f);
            // The same settings button signs out when it is pressed while the player is signed in.
            Assert.Null(game.Press("SettingsDialog.OnFacebookLoginPress"));
            Assert.True(Users.IsGuest);
            Assert.Null(GenericSingleton<FacebookHelper>.Instance.ProfilePicture);
            Assert.NotSame(picture, game.GameManager.Tournament.CurrentTournament.TournamentData.CurrentUser.Picture);
        }
    }

    [Fact]
    public void ASkippedCancelledFailedOrOfflineSignInLeavesAGuest()
    {
        using (GameTestHost game = BonusTests.Start(group: 1, prepare: NewFacebookAccount))
        {
            game.RunFor(0.3f);
            int logged = game.Log.Count;
            // Each sign-in attempt below takes the outcome set just before it. Here the player
            // cancels at the first prompt.
            FB.NextLoginForTest = FB.LoginOutcome.Cancel;
            Assert.Null(game.Press("FBLoginDialog.OnSignInPress"));
            game.RunFor(0.5f);
            // The prompt closes and the starting dialogs follow, as after Skip.
            Assert.Null(game.Find<FBLoginDialog>());
            Assert.NotNull(game.Find<DailyBonusDialog>());
            Assert.True(Users.IsGuest);
            Assert.False(FB.IsLoggedIn);
            game.CloseDialogs();

            FB.NextLoginForTest = FB.LoginOutcome.Fail;
            BonusTests.OpenHub(game);
            // Pressing the hub's sign-in bonus with a failing login shows an error message instead
            // of the rewards dialog.
            Assert.Null(game.Press("LoginBonusReward.CollectBonus"));
            game.RunFor(0.5f);
            Assert.Null(game.Find<BonusRewardsDialog>());
            Assert.Equal("Could not connect to Facebook", game.Find<CommonMessageDialog>().TitleText.text);
            Assert.True(Users.IsGuest);
            game.CloseDialogs();

            // With the connection check answering false, the same press ends in a connection
            // error.
            Host.IsConnectedToNetwork = false;
            BonusTests.OpenHub(game);
            Assert.Null(game.Press("LoginBonusReward.CollectBonus"));
            game.RunFor(0.5f);
            Assert.Equal("Connection Error", game.Find<CommonMessageDialog>().TitleText.text);
            Assert.True(Users.IsGuest);
            // Across all three attempts, no login reply came back from the server and no Facebook
            // id was stored.
            Assert.DoesNotContain("Login response received from server", game.Log.Skip(logged));
            Assert.True(string.IsNullOrEmpty(Users.User.FbId));
        }
    }

    [Fact]
    public void TheLikeBonusIsPaidOnceOnReturnFromTheLikedPageAndStoredOnTheServer()
    {
        using (GameTestHost game = BonusTests.Start())
        {
            game.CloseDialogs();
            // Signs the player in, so that opening the hub queries the likes endpoint and shows
            // the like panel.
            GenericSingleton<FacebookHelper>.Instance.Login(null);
            BonusRewardsDialog hub = BonusTests.OpenHub(game);
            Assert.True(game.Logged("Graph GET /me/likes/"));
            GenericBonusReward like = (GenericBonusReward)hub.MiscBonusPanel;
            Assert.True(like.gameObject.activeSelf);
            Assert.Equal(Bonus.FacebookLikeBonus, like.BonusAmount);

            long credits = Users.User.Credits;
            FB.PageLikedForTest = true;
            // The press only opens the page in the browser; credits stay the same until the player
            // comes back.
            Assert.Null(game.Press("GenericBonusReward.CollectBonus"));
            Assert.Equal("http://www.facebook.com/YOUR_FACEBOOK_PAGE_ID", Host.OpenedUrls.Last());
            Assert.Equal(credits, Users.User.Credits);
            // On return, with the page reported as liked, the bonus is paid once and the panel
            // hides.
            LeaveAndReturn(game);
            Assert.Equal(credits + Bonus.FacebookLikeBonus, Users.User.Credits);
            Assert.False(like.gameObject.activeSelf);
            // The like is recorded as 1 both in PlayerPrefs and in the server cache.
            Assert.Equal(1, PlayerPrefs.GetInt("UserLikedUs"));
            Assert.Equal("1", CacheValue("UserLikedUs"));

            // Stored on both sides: the panel stays hidden and Facebook is not asked again.
            game.CloseDialogs();
            int logged = game.Log.Count;
            hub = BonusTests.OpenHub(game);
            Assert.False(hub.MiscBonusPanel.gameObject.activeSelf);
            // Once the like is stored, opening the hub makes no new likes query.
            Assert.DoesNotContain(game.Log.Skip(logged), line => line.Contains("Graph GET /me/likes/"));
            LeaveAndReturn(game);
            // A second return pays nothing more.
            Assert.Equal(credits + Bonus.FacebookLikeBonus, Users.User.Credits);
        }
    }

    [Fact]
    public void TheLikePanelPaysNothingWithoutALikeAndStaysHiddenWhenFacebookSaysLiked()
    {
        using (GameTestHost game = BonusTests.Start())
        {
            game.CloseDialogs();
            GenericSingleton<FacebookHelper>.Instance.Login(null);
            BonusRewardsDialog hub = BonusTests.OpenHub(game);
            long credits = Users.User.Credits;
            // Without a like, the press and the return pay nothing and store nothing, either
            // locally or on the server.
            Assert.Null(game.Press("GenericBonusReward.CollectBonus"));
            LeaveAndReturn(game);
            Assert.Equal(credits, Users.User.Credits);
            Assert.True(hub.MiscBonusPanel.gameObject.activeSelf);
            Assert.False(PlayerPrefs.HasKey("UserLikedUs"));
            // An empty string here means the server cache holds no value for the key.
            Assert.Equal(string.Empty, CacheValue("UserLikedUs"));

            // Liked elsewhere (nothing stored on this device): the panel is not offered.
            game.CloseDialogs();
            FB.PageLikedForTest = true;
            hub = BonusTests.OpenHub(game);
            // Opening the hub logs the liked state it found, here true, with nothing stored on the
            // device.
            Assert.True(game.Logged("UserLikedUs: True"));
            Assert.False(hub.MiscBonusPanel.gameObject.activeSelf);
            Assert.Equal(credits, Users.User.Credits);
        }
    }

    [Fact]
    public void ADeepLinkCouponIsPaidOnceThenShownRedeemedOrExpiredAsTheServerAnswers()
    {
        // The app link is set before the scene is built, so it is present from the very first
        // start.
        using (GameTestHost game = BonusTests.Start(prepare: () => FB.AppLinkUrl = Link))
        {
            // This log line marks the coupon as reported to the server and credited.
            Assert.True(game.RunUntilLogged("Campaign bonus from"));
            game.RunFor(0.3f);
            Assert.True(game.Logged("browserURL: \"" + Link + "\""));
            BonusCouponDialog coupon = game.Find<BonusCouponDialog>();
            Assert.True(coupon.NormalDialog.activeSelf && !coupon.ExpiredDialog.activeSelf);
            Assert.Equal("700", coupon.CreditsText.text);
            // A fresh coupon cannot be dismissed; only its collect button closes it.
            Assert.False(coupon.IsDismissible());
            // The reward is already in the balance before collect is pressed.
            Assert.Equal(700, Users.User.Credits);
            Assert.Null(game.Press("BonusCouponDialog.OnCollcetPress"));
            game.RunFor(0.5f);
            // The starting dialogs waited for the link.
            Assert.NotNull(game.Find<DailyBonusDialog>());
            game.CloseDialogs();
            long credits = Users.User.Credits;

            // A push with the same link is re-read at every return to the game.
            AppoxeePlugin.LastPush = "{\"apx_dpl\":\"" + Link + "\"}";
            LeaveAndReturn(game);
            coupon = game.Find<BonusCouponDialog>();
            // The coupon is already redeemed: the dialog shows the collected text instead of the
            // normal view, and it can now be closed.
            Assert.True(coupon.CollectedText.activeSelf && !coupon.ExpiredText.activeSelf && !coupon.NormalDialog.activeSelf);
            Assert.True(coupon.IsDismissible());
            Assert.Equal(credits, Users.User.Credits);
            game.CloseDialogs();

            FB.AppLinkUrl = ExpiredLink;
            // Clears the push so that it takes no part in this return.
            AppoxeePlugin.LastPush = null;
            LeaveAndReturn(game);
            coupon = game.Find<BonusCouponDialog>();
            // The server lists this link as expired, so the dialog shows the expired text and
            // credits do not change.
            Assert.True(coupon.ExpiredText.activeSelf && !coupon.CollectedText.activeSelf && !coupon.NormalDialog.activeSelf);
            Assert.Equal(credits, Users.User.Credits);
        }
    }

    [Fact]
    public void LinksWithoutAPositiveRewardOrAlreadyReportedSendNothingAndTheStartGoesOn()
    {
        // A reward of 0 is not positive, so no coupon appears and the start goes on to the daily
        // bonus.
        using (GameTestHost game = BonusTests.Start(prepare: () => FB.AppLinkUrl = "https://fb.me/vegasslots?campaign=spring&rwrd=0"))
        {
            game.RunFor(0.5f);
            Assert.NotNull(game.Find<DailyBonusDialog>());
            game.CloseDialogs();
            // In turn: a reward that is not a number, a link with no reward, then the valid link
            // twice.
            foreach (string link in new[] { "https://fb.me/vegasslots?rwrd=abc", "https://fb.me/vegasslots?campaign=spring", Link, Link })
            {
                FB.AppLinkUrl = link;
                LeaveAndReturn(game);
                game.CloseDialogs();
            }
            // The whole run logs exactly one campaign line, and it reports the credit, so only the
            // first valid link was paid.
            Assert.EndsWith("was added to user", Assert.Single(game.Log, line => line.StartsWith("Campaign bonus from")));
        }
    }
}
