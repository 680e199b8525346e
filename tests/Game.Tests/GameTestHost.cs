// Test fixture shared by the job tests: a fresh engine and game state, the server stand-in on a loopback
// port, the main scene as the player builds it, and start-up run until GameManager's init completes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Managers;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

// The engine and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameTestHost : IDisposable
{
    public const string InitCompleted = "GameManager init completed";

    private static GameServerStandIn _server;

    /// <summary>
    /// The mutable static fields of the game and the stand-ins (not the engine's: Host.Reset
    /// does those), with the values they start with.
    /// </summary>
    private static readonly Dictionary<FieldInfo, object> InitialStatics = StaticFields().ToDictionary(field => field, field => field.GetValue(null));

    private GameTestHost()
    {
        Host.Reset();
        foreach (KeyValuePair<FieldInfo, object> field in InitialStatics)
        {
            Type type = field.Key.FieldType;
            field.Key.SetValue(null, type.IsValueType || type == typeof(string) ? field.Value : null);
        }
        this.PrefsPath = Path.Combine(Path.GetTempPath(), "vegas-prefs-" + Guid.NewGuid().ToString("N") + ".json");
        Host.PlayerPrefsPath = this.PrefsPath;
        Application.logMessageReceived += (message, stackTrace, type) => this.Log.Add(message);
    }

    /// <summary>
    /// The server stand-in, started on a free loopback port on first use and shared by every
    /// test of the run (its users live as long as it does).
    /// </summary>
    public static GameServerStandIn Server
    {
        get
        {
            if (_server == null)
            {
                _server = new GameServerStandIn();
                _server.Start(0);
            }
            return _server;
        }
    }

    public static string ServerUrl
    {
        get { return "http://127.0.0.1:" + Server.Port; }
    }

    /// <summary>
    /// Every message logged since the start (Debug.Log*, and so LogMessage).
    /// </summary>
    public List<string> Log { get; } = new List<string>();

    public string PrefsPath { get; private set; }

    public MainScene Scene { get; private set; }

    public GameManager GameManager
    {
        get { return this.Scene.GameManager; }
    }

    /// <summary>
    /// A fresh start: engine and game statics reset, an empty PlayerPrefs file, the game pointed
    /// (as the player does) at the server stand-in, or, without it, at a closed loopback port;
    /// connected says what the Android connection check answers. prepare runs before the scene
    /// is built (e.g. to store PlayerPrefs). Frames run until GameManager's init completes.
    /// </summary>
    public static GameTestHost Start(bool server = true, bool connected = true, Action prepare = null)
    {
        GameTestHost host = new GameTestHost();
        Host.IsConnectedToNetwork = connected;
        MainScene.UseServer(server ? ServerUrl : "http://127.0.0.1:" + ClosedPort());
        if (prepare != null)
        {
            prepare();
        }
        host.Scene = MainScene.Build();
        Assert.True(host.RunUntilLogged(InitCompleted, 30f), "start-up did not complete:\n" + string.Join("\n", host.Log));
        return host;
    }

    /// <summary>
    /// Dismisses every dialog shown or queued, as their close buttons would.
    /// </summary>
    public void CloseDialogs()
    {
        RunFor(0.5f);
        for (int i = 0; i < 10 && DialogManager.Instance.IsDisplayingDialog(); i++)
        {
            Find<BaseDialog>().DismissDialog();
            RunFor(0.5f);
        }
        Assert.False(DialogManager.Instance.IsDisplayingDialog());
    }

    public void RunFor(float seconds)
    {
        Host.RunFor(seconds);
    }

    /// <summary>
    /// Runs frames until the message (a part of it) is logged, at most maxSeconds of game time.
    /// </summary>
    public bool RunUntilLogged(string message, float maxSeconds = 10f)
    {
        return Host.RunUntil(() => this.Logged(message), maxSeconds);
    }

    public bool Logged(string message)
    {
        return this.Log.Any(line => line.Contains(message));
    }

    /// <summary>
    /// The first active and enabled component of that type in the scene, or null.
    /// </summary>
    public T Find<T>() where T : Component
    {
        return this.Scene.Find<T>();
    }

    /// <summary>
    /// The value of the active Text at that path (as `show` prints it), or null.
    /// </summary>
    public string Text(string path)
    {
        return this.Scene.TextAt(path);
    }

    /// <summary>
    /// As the player's `press Component.Method [arg]`; null when it ran, else why not.
    /// </summary>
    public string Press(string handler, string arg = null)
    {
        return this.Scene.Press(handler, arg);
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(this.PrefsPath);
    }

    private static int ClosedPort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Static fields that are neither constant nor readonly, nor tables (collections), in the
    /// game and stand-in types and in the closed generic singleton bases they derive from.
    /// </summary>
    private static IEnumerable<FieldInfo> StaticFields()
    {
        IEnumerable<Type> types = typeof(GameManager).Assembly.GetTypes().Concat(typeof(Host).Assembly.GetTypes())
            .Where(type => !type.Name.StartsWith("<") && !(type.Namespace ?? string.Empty).StartsWith("UnityEngine"));
        return types.SelectMany(type => new[] { type }.Concat(Bases(type)))
            .Where(type => !type.ContainsGenericParameters)
            .Distinct()
            .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(field => !field.IsLiteral && !field.IsInitOnly && (field.FieldType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(field.FieldType)))
            .ToList();
    }

    private static IEnumerable<Type> Bases(Type type)
    {
        for (Type parent = type.BaseType; parent != null; parent = parent.BaseType)
        {
            yield return parent;
        }
    }
}
