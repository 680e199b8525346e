/*
 * Checks the game's bridges to push messages, customer support and analytics by starting a
 * GameTestHost and reading the records that AppoxeePlugin, HelpshiftSdk, HelpshiftLog, AppsFlyer,
 * Mixpanel, Answers and Crashlytics keep. Several of these records are static and keep growing
 * from test to test. The tests therefore take their counts first and use Skip to compare only what
 * was added. Prepare callbacks run before start to seed state such as the last push payload or the
 * test group.
 */
using System;
using System.Linq;
using Assets.Dialogs.SettingsDialog.Scripts;
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Fabric.Answers;
using Fabric.Crashlytics;
using Helpshift;
using UnityEngine;
using Xunit;

public class PushSupportAnalyticsTests
{
    [Fact]
    public void PushBridgeIsCreatedAtStartReportsFocusAndHandsTheLastPushDeepLinkOn()
    {
        // A deep link whose query carries a reward, as a push would deliver it.
        const string link = "vegasslots://campaign?c=spring&rwrd=5";
        // LastPush is set in prepare so that start-up reads it as the push the app was opened
        // from.
        using (GameTestHost game = GameTestHost.Start(prepare: () => AppoxeePlugin.LastPush = "{\"apx_dpl\":\"" + link + "\"}"))
        {
            game.RunFor(1f);
            AppoxeePlugin bridge = AppoxeePlugin.Current;
            Assert.Equal("YOUR_APPOXEE_APP_KEY", bridge.AppKey);
            // The link is handed on to GameProperties and is classified as a push bonus.
            Assert.Equal(link, GenericSingleton<GameProperties>.Instance.DeepLinkUrl);
            Assert.Equal(DeepLinkManager.DeepLinkType.PushBonus, DeepLinkManager.CurrentType);

            // Activations are counted from start; losing focus adds one deactivation and regaining
            // it adds one activation.
            int activations = bridge.Activations;
            Assert.True(activations > 0);
            Host.SetFocus(false);
            Assert.Equal(1, bridge.Deactivations);
            Host.SetFocus(true);
            Assert.Equal(activations + 1, bridge.Activations);

            // A payload without the apx_dpl key, or one that is not JSON, yields no link.
            AppoxeePlugin.LastPush = "{\"other\":1}";
            Assert.Null(game.GameManager.Appoxee.GetDeeplinkUrl());
            AppoxeePlugin.LastPush = "not json";
            Assert.Null(game.GameManager.Appoxee.GetDeeplinkUrl());
        }
    }

    [Fact]
    public void SupportLogsTheUserInShowsTheConversationAndItsUnreadCountReachesBothBadges()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            HelpshiftSdk sdk = HelpshiftSdk.getInstance();
            string uid = GenericSingleton<UserDataManager>.Instance.User.Uid;
            Assert.True(sdk.Installed);
            Assert.Equal(uid, sdk.UserIdentifier);

            // Setting the count makes the game log it, which the test waits up to 5 seconds for.
            sdk.NotificationCount = 3;
            Assert.True(game.RunUntilLogged("[Helpshift stand-in] notification count 3", 5f));
            Assert.True(game.GameManager.TopBar.SupportNotificationBadge.activeSelf);
            game.CloseDialogs();
            SettingsDialog settings = SettingsQuitHighscoreTests.OpenSettings(game);
            Assert.True(settings.NotificationBadge.activeSelf);
            Assert.Equal("3", settings.NotificationBadgeText.text);

            // Opening support shows one conversation, passes the user id as metadata and clears
            // the settings badge.
            Assert.Null(game.Press("SettingsDialog.OnSupportPress"));
            Assert.Equal(1, sdk.ConversationsShown);
            Assert.Equal(uid, sdk.MetaData["UserID"]);
            Assert.False(settings.NotificationBadge.activeSelf);

            int entries = HelpshiftLog.Entries.Count;
            // A count that is not a number resets it to 0, hides both badges and logs exactly one
            // caught exception.
            game.GameManager.Support.didReceiveNotificationCount("many");
            Assert.Equal(0, game.GameManager.Support.NotificationCount);
            Assert.False(game.GameManager.TopBar.SupportNotificationBadge.activeSelf);
            Assert.Equal("0", settings.NotificationBadgeText.text);
            Assert.StartsWith("W/CaughtException", HelpshiftLog.Entries.Skip(entries).Single());
        }
    }

    [Fact]
    public void ADevelopmentBuildKeepsEachEventWithTheGlobalPropertiesAndAppsFlyerEventsReachItsSdk()
    {
        // Counts are taken before start; alias events are left out.
        int mixpanel = Mixpanel.SentEvents.Count(sent => sent.Name != "$create_alias");
        int answers = Answers.LoggedEvents.Count;
        int tracked = AppsFlyer.TrackedEvents.Count;
        using (GameTestHost game = GameTestHost.Start(prepare: () => PlayerPrefs.SetInt("ABTestGroup", 2)))
        {
            game.RunFor(1f);
            AnalyticsManager analytics = GenericSingleton<AnalyticsManager>.Instance;
            UserDataManager users = GenericSingleton<UserDataManager>.Instance;
            // Exactly one Install event is kept, and its data holds the global properties: days
            // since install, user id and machine name.
            string install = analytics.EventList.Single(entry => entry.StartsWith("App event [Install]"));
            Assert.Contains("DaysSinceInstall: 0" + Environment.NewLine, install);
            Assert.Contains("UserID: " + users.User.Uid, install);
            Assert.Contains("MachineName: ", install);
            Assert.Single(analytics.EventList, entry => entry.StartsWith("App event [ActivatedApp]"));
            Assert.Equal(1, users.User.Statistics.LifeTimeSessionCount);

            Assert.Equal(users.User.Uid, AppsFlyer.CustomerUserID);
            Assert.Equal(AppsFlyer.getAppsFlyerId(), users.User.AppsflyerId);
            // Exactly one AppsFlyer event is tracked from start: the daily bonus, valued at the
            // initial bonus.
            AppsFlyer.TrackedEvent dailyBonus = AppsFlyer.TrackedEvents.Skip(tracked).Single();
            Assert.Equal("Daily Bonus", dailyBonus.Name);
            Assert.Equal(GenericSingleton<GameProperties>.Instance.GameData.Bonus.InitialBonus.ToString(), dailyBonus.Value);

            analytics.PurchaseTriggerString = AnalyticsManager.PurchaseTriggerName.ButtonBuy;
            // A purchase event is sent directly, with its trigger set first so it appears in the
            // data.
            analytics.SendPurchaseEvent("USD", new InAppProduct { MarketId = "coins_1", Coins = 1000, Price = 0.99f });
            string purchase = analytics.EventList.Last();
            Assert.StartsWith("App event [Purchased]", purchase);
            Assert.Contains("PackageName: coins_1", purchase);
            Assert.Contains("PurchaseTrigger: ButtonBuy", purchase);
            Assert.Contains("UserID: " + users.User.Uid, purchase);

            // The counts are unchanged, so in this run events were kept in EventList and not sent
            // to Mixpanel or Answers.
            Assert.Equal(mixpanel, Mixpanel.SentEvents.Count(sent => sent.Name != "$create_alias"));
            Assert.Equal(answers, Answers.LoggedEvents.Count);
        }
    }

    [Fact]
    public void OfflineEventsAreKeptWithoutGlobalPropertiesAndEachLogLevelReachesCrashlyticsAndHelpshiftAsItSays()
    {
        // Started without a server and without network.
        using (GameTestHost game = GameTestHost.Start(server: false, connected: false))
        {
            game.RunFor(1f);
            // Offline, the Install event is kept with nothing after its header line.
            Assert.Contains("App event [Install] was triggered with data:" + Environment.NewLine, GenericSingleton<AnalyticsManager>.Instance.EventList);

            HelpshiftSdk sdk = HelpshiftSdk.getInstance();
            int crashlytics = Crashlytics.LogLines.Count;
            int helpshift = HelpshiftLog.Entries.Count;
            int crumbs = sdk.BreadCrumbs.Count;
            // Debug goes only to the game log; info, warning and error reach Crashlytics; only
            // info becomes a support breadcrumb; warning, error and caught exceptions reach
            // HelpshiftLog with W/ or E/ prefixes.
            LogMessage.Log("probe debug");
            LogMessage.Log("probe info", LogMessage.LogType.Info);
            LogMessage.Log("probe warning", LogMessage.LogType.Warning);
            LogMessage.Log("probe error", LogMessage.LogType.Error);
            LogMessage.LogCaughtException("probe", "trace");
            Assert.Contains("probe debug", game.Log);
            Assert.Equal(new[] { "probe info", "probe warning", "probe error" }, Crashlytics.LogLines.Skip(crashlytics));
            Assert.Equal(new[] { "probe info" }, sdk.BreadCrumbs.Skip(crumbs));
            Assert.Equal(new[] { "W/CustomLog: probe warning", "E/CustomLog: probe error", "W/CaughtException: Caught exception: [probe]. Stack trace: trace" },
                HelpshiftLog.Entries.Skip(helpshift));
        }
    }
}
