/*
 * Checks the in-game web server on port 8080, the cache request API and user deletion against a
 * running game. Get fetches a page over loopback while running frames, since the server writes its
 * answer from its Update. CacheCall sends one request on the key "probe" and waits up to a second
 * of frames for the callback; Login runs a second of frames and returns a task that completes only
 * if the log-in resolved. Two games are started one after the other to show the server serves the
 * current game and is released when its game ends.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.Network;
using ProtocolBuffers.Data;
using UnityEngine;
using Xunit;

public class AdminWebAndCacheTests
{
    /// <summary>
    /// Counting this log line counts install responses from the server, so a rise means a new
    /// install took place.
    /// </summary>
    private const string InstallResponse = "Install response received from server";

    [Fact]
    public void TheWebServerAnswersEachPageWithTheCurrentGameAndIsStoppedWithTheGame()
    {
        string firstUid;
        using (GameTestHost game = GameTestHost.Start())
        {
            game.RunFor(0.1f);
            // The message lists any caught exception lines, so a failed server start explains
            // itself.
            Assert.True(game.GameManager.AdminSettings.WebServer.IsRunning, string.Join("\n", game.Log.FindAll(line => line.StartsWith("Caught exception"))));
            firstUid = GenericSingleton<UserDataManager>.Instance.User.Uid;
            Debug.Log("page probe");

            string main = Get("main");
            Assert.Contains("<h1>Main</h1>", main);
            Assert.Contains(firstUid, main);
            Assert.Contains(BaseRequestHandler.ServerAddress, main);
            // An unknown page falls back to the main page.
            Assert.Contains("<h1>Main</h1>", Get("no-such-page"));
            Assert.Contains("MainSceneObjectsHolder", Get("scene"));
            Assert.Contains("Loader Complete", Get("analytics"));
            Assert.Contains("page probe", Get("console"));
            Assert.Contains("sid: " + GenericSingleton<UserDataManager>.Instance.User.Sid, Get("gamedata"));
            // The bug report embeds a base64 PNG and the console log and must run to the closing
            // html tag.
            string report = Get("bugreport");
            Assert.Contains("data:image/png;base64,", report);
            Assert.Contains("page probe", report);
            Assert.EndsWith("</html>", report.TrimEnd());
        }

        // The second game must bind the same port and show its new user's uid, not the first
        // one's.
        using (GameTestHost game = GameTestHost.Start())
        {
            game.RunFor(0.1f);
            Assert.True(game.GameManager.AdminSettings.WebServer.IsRunning, string.Join("\n", game.Log.FindAll(line => line.StartsWith("Caught exception"))));
            string main = Get("main");
            Assert.Contains(GenericSingleton<UserDataManager>.Instance.User.Uid, main);
            Assert.DoesNotContain(firstUid, main);
        }
    }

    [Fact]
    public void TheCacheApiSetsModifiesAppendsAndPrependsAndRefusesAnEmptyValue()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            // SET "lo", APPEND "!" gives "lo!", PREPEND "hel" gives "hello!"; each answer is the
            // value after the action.
            Assert.Equal("lo", CacheCall(Cache.Types.Action.SET, "lo"));
            Assert.Equal("lo!", CacheCall(Cache.Types.Action.APPEND, "!"));
            Assert.Equal("hello!", CacheCall(Cache.Types.Action.PREPEND, "hel"));

            // An empty value is refused for every write action: the callback gets nothing, so
            // CacheCall returns null after its second, and the APPEND below yields "hello!?",
            // showing the value was kept.
            foreach (Cache.Types.Action action in new[] { Cache.Types.Action.SET, Cache.Types.Action.MOD, Cache.Types.Action.APPEND, Cache.Types.Action.PREPEND })
            {
                Assert.Null(CacheCall(action, string.Empty));
                Assert.True(game.Logged("Value cannot be null when trying to " + action));
            }
            Assert.Equal("hello!?", CacheCall(Cache.Types.Action.APPEND, "?"));

            Assert.Equal("5", CacheCall(Cache.Types.Action.SET, "5"));
            // MOD adds as a number: 5 plus 3 is 8, then 8 plus -10 is -2, passed as an int with a
            // 5 s wait.
            Assert.Equal("8", CacheCall(Cache.Types.Action.MOD, "3"));
            string answer = null;
            CacheRequestHandler.HandleCacheRequest(Cache.Types.Action.MOD, "probe", -10, 0, value => answer = value);
            Host.RunUntil(() => answer != null, 5f);
            Assert.Equal("-2", answer);

            // A server that does not answer: the request times out and still calls back, with null.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port; the saved server address then points there,
            // so the next request goes to a listener that never answers.
            silent.Start();
            LocalSettingsManager settings = GenericSingleton<LocalSettingsManager>.Instance;
            settings.LocalData.RemoteServerAddress = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/VegasSlots/";
            settings.Save();
            bool called = false;
            CacheRequestHandler.HandleCacheRequest(Cache.Types.Action.GET, "probe", string.Empty, 0, value => called = value == null);
            // Waiting is off so frames do not stall on the unanswered request; it is turned back
            // on and the listener stopped before the assert, so a failure leaves the host as it
            // was.
            Host.WaitForRequests = false;
            bool calledBack = Host.RunUntil(() => called, 25f);
            Host.WaitForRequests = true;
            silent.Stop();
            Assert.True(calledBack);
        }
    }

    [Fact]
    public void DeleteUserRemovesTheUserOnTheServerAndSendsNothingOffline()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            // The sync timer is stopped so timed syncs do not mix with the requests counted below.
            GenericSingleton<SyncManager>.Instance.StopTimer();
            int installs = game.Log.FindAll(line => line == InstallResponse).Count;

            // Offline, the delete sends nothing: the next log-in still resolves and the install
            // count stays the same.
            Host.IsConnectedToNetwork = false;
            UserRequestHandler.HandleDeleteUserRequest();
            game.RunFor(0.5f);
            Host.IsConnectedToNetwork = true;
            Assert.True(Login(game).IsCompleted);
            Assert.Equal(installs, game.Log.FindAll(line => line == InstallResponse).Count);

            // Online, the delete removes the user on the server, so the next log-in logs one more
            // install response.
            UserRequestHandler.HandleDeleteUserRequest();
            game.RunFor(0.5f);
            Login(game);
            Assert.Equal(installs + 1, game.Log.FindAll(line => line == InstallResponse).Count);
        }
    }

    /// <summary>
    /// A log-in as the game makes it; the task ends when it resolves.
    /// </summary>
    private static Task Login(GameTestHost game)
    {
        var done = new TaskCompletionSource<bool>();
        // SetResult runs only when the log-in promise resolves; the second of frames gives it
        // time, so IsCompleted tells whether it did.
        UserRequestHandler.HandleLoginRequest().Then(response => done.SetResult(true));
        game.RunFor(1f);
        return done.Task;
    }

    /// <summary>
    /// One cache request on the key "probe"; the value handed to the callback, or null when none was.
    /// </summary>
    private static string CacheCall(Cache.Types.Action action, string value)
    {
        string answer = null;
        CacheRequestHandler.HandleCacheRequest(action, "probe", value, 0, result => answer = result);
        // RunUntil stops once the answer is non-null or after one second, so a null result and no
        // result both return null.
        Host.RunUntil(() => answer != null, 1f);
        return answer;
    }

    /// <summary>
    /// A page from the in-game web server, frames running meanwhile (the handler writes it from
    /// its Update).
    /// </summary>
    private static string Get(string page)
    {
        // The proxy is off so proxy settings in the environment do not take the loopback request.
        using (var client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) })
        {
            Task<string> answer = client.GetStringAsync("http://127.0.0.1:8080/" + page);
            // Waits in 10 ms slices with a frame after each, for at most 1000 rounds; the assert
            // below fails when no answer came.
            for (int i = 0; i < 1000 && !answer.Wait(10); i++)
            {
                Host.RunFrame();
            }
            Assert.True(answer.IsCompleted, "no answer from /" + page);
            return answer.Result;
        }
    }
}
