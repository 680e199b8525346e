/*
 * Exercises how the game keeps the user's copy in step with the server: start-up sync with the
 * daily bonus, the periodic sync timer, taking a newer server copy, the conflict dialog, bundled
 * queued messages and an offline start. Each test drives a GameTestHost and counts requests by
 * matching marker strings in its log. Post reaches the server directly over HTTP with protobuf
 * commands, both to read its copy and to change it as another device would. Stored user data and
 * the test group are written to PlayerPrefs in the prepare callback, before the game starts. The
 * server keeps its copy across host instances within a test, which Installed relies on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Assets.Dialogs.DailyBonusDialog.Scripts;
using Assets.Dialogs.SyncDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Serialization;
using ProtocolBuffers.Data;
using UnityEngine;
using Xunit;
using CommandType = ProtocolBuffers.Data.Enums.Types.CommandType;

public class SyncTests
{
    /// <summary>
    /// Log markers that Count and the Single lookup match by substring, so each request kind is
    /// identified only by these prefixes.
    /// </summary>
    private const string SyncRequest = "### REQUEST ### HandleSyncRequest";
    private const string UpdateRequest = "### REQUEST ### HandleUpdateRequest";
    private const string BundleRequest = "### REQUEST ### HandleUpdateBundleRequest";
    private const string MoneyText = "MainCanvas/MainSceneObjectsHolder/TopBar/MoneyText";

    /// <summary>
    /// Looked up on every access rather than kept in a field.
    /// </summary>
    private static UserDataManager Users
    {
        get { return GenericSingleton<UserDataManager>.Instance; }
    }

    [Fact]
    public void AfterStartUpTheTimerAsksTheServerEveryThreeSecondsAndTheDailyBonusIsPushedAsAnUpdateWithItsReason()
    {
        using (GameTestHost game = StartSynced())
        {
            Assert.NotNull(game.Find<DailyBonusDialog>());
            Assert.Contains(game.Log, line => line.Contains(UpdateRequest) && line.Contains("reason: DAILYBONUS"));
            User server = ServerCopy(Users.User.Build());
            Assert.Equal(GenericSingleton<GameProperties>.Instance.GameData.Bonus.InitialBonus, server.Credits);
            Assert.Equal(Users.User.SyncNumber, server.SyncNumber);
            Assert.Equal(server.Credits, Users.GetLocalUserData("UserData").Credits);

            // Waiting up to 3.1 s for one more sync, then 6.05 s for two more, gives syncs + 3; if
            // syncs was 1, it reaches 2 and then 4.
            int syncs = Count(game, SyncRequest);
            Assert.True(Host.RunUntil(() => Count(game, SyncRequest) > syncs, 3.1f));
            game.RunFor(6.05f);
            Assert.Equal(syncs + 3, Count(game, SyncRequest));
            Assert.Equal(server.SyncNumber, Users.User.SyncNumber);
        }
    }

    [Fact]
    public void ANewerServerCopyIsTakenWhenNothingChangedHereAndAnUnchangedUserSendsNothing()
    {
        using (GameTestHost game = StartSynced())
        {
            int updates = Count(game, UpdateRequest);
            game.RunFor(3.1f);
            Assert.Equal(updates, Count(game, UpdateRequest));

            // A copy one sync number ahead with other credits, posted as UPDATE the way another
            // device would; the next timer cycle should pull it in.
            User.Builder other = Users.User.Build().ToBuilder();
            other.SyncNumber += 1;
            other.Credits = 123456;
            Post(CommandType.UPDATE, other.Build());
            game.RunFor(3.1f);

            Assert.Equal(123456, Users.User.Credits);
            Assert.Equal(other.SyncNumber, Users.User.SyncNumber);
            Assert.False(Users.IsDirty);
            Assert.Equal(123456, Users.GetLocalUserData("UserData").Credits);
            // The top bar shows credits with a thousands separator, so 123456 reads "123,456".
            Assert.Equal("123,456", game.Text(MoneyText));
            // An unchanged local user must not trigger an update request.
            Assert.Equal(updates, Count(game, UpdateRequest));
            Assert.Null(game.Find<SyncDialog>());
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ALocalChangeAgainstANewerServerCopyOpensTheSyncDialogAndTheChoiceDecidesWhichCopyStays(bool takeServer)
    {
        // Runs and disposes a full first start; the server keeps that user, and the next host
        // starts against it.
        User installed = Installed();
        User.Builder newer = installed.ToBuilder();
        // Puts the server five sync numbers ahead with different credits.
        newer.SyncNumber += 5;
        newer.Credits = 123456;
        Post(CommandType.UPDATE, newer.Build());

        // This device still holds the older copy, with the daily bonus to collect.
        using (GameTestHost game = StartWith(BonusReady(installed), connected: true))
        {
            // With a stored user there is no install request; the bonus makes the local copy dirty
            // while the server is newer.
            Assert.False(game.Logged("Install response received from server"));
            Assert.True(game.RunUntilLogged("The server is newer but user is dirty"));
            long local = Users.User.Credits;
            // local is the stored credits plus InitialBonus.
            Assert.Equal(installed.Credits + GenericSingleton<GameProperties>.Instance.GameData.Bonus.InitialBonus, local);

            Assert.Null(game.Press("DailyBonusDialog.OnCollcetPress"));
            // Gives the sync dialog time to open after the bonus dialog closes.
            game.RunFor(1.1f);
            SyncDialog dialog = game.Find<SyncDialog>();
            Assert.Equal("123,456 credits", dialog.ServerCreditsText.text);
            // N0 with the invariant culture matches the dialog's format, e.g. 123456 becomes
            // "123,456".
            Assert.Equal(local.ToString("N0", CultureInfo.InvariantCulture) + " credits", dialog.LocalCreditsText.text);

            int updates = Count(game, UpdateRequest);
            Assert.Null(game.Press(takeServer ? "SyncDialog.ServerUserClicked" : "SyncDialog.LocalUserClicked"));
            game.RunFor(3.1f);

            User server = ServerCopy(installed);
            Assert.Null(game.Find<SyncDialog>());
            Assert.False(Users.IsDirty);
            Assert.Equal(takeServer ? 123456 : local, Users.User.Credits);
            // Taking the server keeps its number; keeping the local copy sends one update that
            // advances it, so with a server at 8 the local choice ends on 9.
            Assert.Equal(takeServer ? newer.SyncNumber : newer.SyncNumber + 1, Users.User.SyncNumber);
            Assert.Equal(Users.User.Credits, server.Credits);
            Assert.Equal(Users.User.SyncNumber, server.SyncNumber);
            // Only the local choice sends an update request.
            Assert.Equal(takeServer ? updates : updates + 1, Count(game, UpdateRequest));
        }
    }

    [Fact]
    public void QueuedMessagesGoAsOneUserMsgBundleThatAdvancesTheSyncNumberPerMessageAndIsClearedOnSuccess()
    {
        using (GameTestHost game = StartSynced())
        {
            // Two purchases in a row, as BillingManager reports them.
            int syncNumber = Users.User.SyncNumber;
            // Each purchase raises credits and queues a PURCHASE message through SyncManager.Sync.
            foreach (int coins in new[] { 5000, 7000 })
            {
                Users.User.Credits += coins;
                GenericSingleton<SyncManager>.Instance.Sync(UserMessage.Types.Reason.PURCHASE,
                    UserMessage.CreateBuilder().SetPurchase(Purchase.CreateBuilder().SetAmount(coins).Build()));
            }
            // The bundle is expected within 0.2 s, before the three-second timer fires.
            game.RunFor(0.2f);

            // Single requires exactly one bundle request, carrying both purchases.
            string bundle = game.Log.Single(line => line.Contains(BundleRequest));
            Assert.True(bundle.Contains("amount: 5000") && bundle.Contains("amount: 7000"), bundle);
            // Splitting on the marker gives one more piece than it has matches, so two reasons
            // give three pieces.
            Assert.Equal(2, bundle.Split("reason: PURCHASE").Length - 1);
            // The sync number advances once per message: N becomes N + 2.
            Assert.Equal(syncNumber + 2, Users.User.SyncNumber);
            Assert.False(Users.IsDirty);
            User server = ServerCopy(Users.User.Build());
            Assert.Equal(Users.User.Credits, server.Credits);
            Assert.Equal(syncNumber + 2, server.SyncNumber);

            // After another timer cycle no second bundle is sent and the number stays, so the
            // queue was cleared.
            game.RunFor(3.1f);
            Assert.Equal(1, Count(game, BundleRequest));
            Assert.Equal(syncNumber + 2, Users.User.SyncNumber);
        }
    }

    [Fact]
    public void WithTheServerDownTheGameOpensOnTheStoredUserAndItsChangeIsPushedOnceTheServerAnswers()
    {
        User installed = Installed();
        // The host starts without the server while connected is true.
        using (GameTestHost game = StartWith(BonusReady(installed), connected: true, server: false))
        {
            // Start-up still completes after the failed initial flow.
            Assert.True(game.RunUntilLogged("Initial flow completed"));
            game.RunFor(0.1f);
            Assert.True(game.Logged("InitialFlow failed"));
            Assert.Equal(installed.ToBuilder().Uid, Users.User.Uid);
            long credits = installed.Credits + GenericSingleton<GameProperties>.Instance.GameData.Bonus.InitialBonus;
            Assert.Equal(credits, Users.User.Credits);

            // The timer still tries to sync, but the change stays dirty with no sync pending, and
            // the server copy keeps the stored credits.
            game.RunFor(3.1f);
            Assert.True(game.Logged(SyncRequest));
            Assert.True(Users.IsDirty);
            Assert.False(GenericSingleton<SyncManager>.Instance.IsSyncPending);
            Assert.Equal(installed.Credits, ServerCopy(installed).Credits);

            // The server is back (here: the address the admin panel sets).
            LocalSettingsManager settings = GenericSingleton<LocalSettingsManager>.Instance;
            // Saving ServerUrl as the remote address lets the next cycle reach the server and push
            // the bonus credits.
            settings.LocalData.RemoteServerAddress = GameTestHost.ServerUrl + "/VegasSlots/";
            settings.Save();
            game.RunFor(3.1f);
            Assert.False(Users.IsDirty);
            Assert.Equal(credits, ServerCopy(installed).Credits);
        }
    }

    /// <summary>
    /// A first start: the new user installs, collects the daily bonus and is in step with the server.
    /// </summary>
    private static GameTestHost StartSynced()
    {
        GameTestHost game = GameTestHost.Start(prepare: () => PlayerPrefs.SetInt("ABTestGroup", 2));
        // Ready once the bonus update is logged, the user is clean and no sync is pending, within
        // 10 s.
        Assert.True(Host.RunUntil(() => game.Logged("reason: DAILYBONUS") && !Users.IsDirty && !GenericSingleton<SyncManager>.Instance.IsSyncPending, 10f));
        return game;
    }

    private static User Installed()
    {
        // The host is disposed before returning; the built User outlives it.
        using (StartSynced())
        {
            return Users.User.Build();
        }
    }

    /// <summary>
    /// Starts with that user stored on the device, as last synced (test group 2: no login prompt).
    /// </summary>
    private static GameTestHost StartWith(User stored, bool connected, bool server = true)
    {
        // The stored user is serialised to JSON before start, and the same text goes into UserData
        // and LastSyncedGuestUser.
        JsonFormatWriter json = JsonFormatWriter.CreateInstance();
        json.WriteMessage(stored);
        return GameTestHost.Start(server, connected, () =>
        {
            PlayerPrefs.SetInt("ABTestGroup", 2);
            PlayerPrefs.SetString("UserData", json.ToString());
            PlayerPrefs.SetString("LastSyncedGuestUser", json.ToString());
        });
    }

    private static User BonusReady(User user)
    {
        User.Builder builder = user.ToBuilder();
        // new DateTime() is DateTime.MinValue, so the last collect time lies far in the past; the
        // tests expect InitialBonus to be added on start.
        builder.LastDailyBonusCollectTime = new DateTime().ToString();
        builder.NextDailyBonusAmount = -1;
        return builder.Build();
    }

    private static User ServerCopy(User user)
    {
        return Post(CommandType.GETUSERDATA, user).User;
    }

    /// <summary>
    /// What another device of the same user sends the server stand-in.
    /// </summary>
    private static UserServerMessageResponse Post(CommandType command, User user)
    {
        // The command carries the user's Uid and Sid, and the user itself is attached.
        User.Builder builder = user.ToBuilder();
        UserMessage.Builder message = UserMessage.CreateBuilder()
            .SetCmd(Command.CreateBuilder().SetType(command).SetUid(builder.Uid).SetSid(builder.Sid).Build())
            .SetUser(builder);
        using (HttpClient client = new HttpClient())
        {
            // Blocks on .Result; the reply bytes are parsed through the weak builder API, and
            // WeakBuildPartial builds without enforcing required fields.
            byte[] answer = client.PostAsync(GameTestHost.ServerUrl + "/VegasSlots/UserMsg", new ByteArrayContent(message.Build().ToByteArray()))
                .Result.Content.ReadAsByteArrayAsync().Result;
            UserServerMessageResponse response = (UserServerMessageResponse)MessageUtil.GetDefaultMessage(typeof(UserServerMessageResponse))
                .WeakCreateBuilderForType().WeakMergeFrom(CodedInputStream.CreateInstance(answer)).WeakBuildPartial();
            // A failed reply fails the test with the server's Msg as the text.
            Assert.True(response.Success, response.Msg);
            return response;
        }
    }

    private static int Count(GameTestHost game, string request)
    {
        return game.Log.Count(line => line.Contains(request));
    }
}
