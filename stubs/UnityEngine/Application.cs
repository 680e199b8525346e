// Unity engine stand-in: a development build of an Android player (Application, Debug, Time, Screen,
// Input, SystemInfo, Network, Handheld, GUI). Debug.Log* print to standard output and raise
// Application.logMessageReceived; OpenURL, Quit and Vibrate are logged (OpenURL and Quit recorded for
// the Host).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        WP8Player = 20
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Raised on the main thread for every Debug.Log*; messages logged on other threads are
        /// raised at the start of the next frame.
        /// </summary>
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return Host.Platform; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string unityVersion
        {
            get { return "5.6.7f1"; }
        }

        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] OpenURL " + url);
            Host.OpenedUrls.Add(url);
        }

        /// <summary>
        /// Saves PlayerPrefs and tells the host to end the player (Host.QuitRequested, Host.QuitCalled).
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Application] Quit");
            PlayerPrefs.Save();
            Host.QuitRequested = true;
            Host.RaiseQuitCalled();
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }
    }

    public static class Debug
    {
        private static readonly ConcurrentQueue<Tuple<string, string, LogType>> OtherThreads = new ConcurrentQueue<Tuple<string, string, LogType>>();

        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message)
        {
            Write(Text(message), string.Empty, LogType.Log);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(string.Format(format, args), string.Empty, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(Text(message), string.Empty, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(Text(message), Environment.StackTrace, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(string message, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    Console.WriteLine(message);
                    break;
                case LogType.Exception:
                    Console.WriteLine("Exception: " + message + Environment.NewLine + stackTrace);
                    break;
                default:
                    Console.WriteLine(type + ": " + message);
                    break;
            }
            if (Environment.CurrentManagedThreadId == PlayerLoop.mainThreadId)
            {
                Application.RaiseLogMessage(message, stackTrace, type);
            }
            else
            {
                OtherThreads.Enqueue(Tuple.Create(message, stackTrace, type));
            }
        }

        internal static void FlushOtherThreads()
        {
            Tuple<string, string, LogType> entry;
            while (OtherThreads.TryDequeue(out entry))
            {
                Application.RaiseLogMessage(entry.Item1, entry.Item2, entry.Item3);
            }
        }
    }

    /// <summary>
    /// Frame time: every Host.RunFrame moves it on by its delta.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// The clock, kept as a double so that many small frames add up exactly enough.
        /// </summary>
        internal static double exact;

        public static float time
        {
            get { return (float)exact; }
        }

        public static float deltaTime { get; private set; }

        public static float realtimeSinceStartup
        {
            // Follows the frame clock and so gives the same value as time, unlike Unity, where it
            // is wall-clock time that keeps moving during a frame.
            get { return (float)exact; }
        }

        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta;
            exact += delta;
        }

        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = 0f;
            exact = 0.0;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString()
        {
            return string.Format("{0} x {1} @ {2}Hz", this.width, this.height, this.refreshRate);
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;

        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width
        {
            // Fixed at 1280 by 720 together with height, where Unity reports the device's actual
            // screen size.
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        /// <summary>
        /// Starts at 0 and is only stored, whereas Unity starts at SleepTimeout.SystemSetting and
        /// applies the value to the device.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public sealed class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Unity stand-in device"; }
        }

        public static string deviceName
        {
            get { return "stand-in"; }
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32
    }

    public enum TouchPhase
    {
        Began = 0,
        Ended = 3
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// No touches and a still mouse; keys come from Host.PressKey, released within the next frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Released = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            // Always the origin, where Unity reports the current mouse position in screen pixels.
            get { return Vector3.zero; }
        }

        public static Touch[] touches
        {
            // Always an empty array, so GetTouch throws for any index; Unity lists the touches of
            // the current frame.
            get { return new Touch[0]; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Released.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        internal static void Press(KeyCode key)
        {
            Pressed.Add(key);
        }

        internal static void BeginFrame()
        {
            Released.Clear();
            Released.UnionWith(Pressed);
            Pressed.Clear();
        }

        internal static void EndFrame()
        {
            Released.Clear();
        }
    }

    public struct NetworkPlayer
    {
        public string ipAddress
        {
            // Always the loopback address, where Unity reports the device's own address.
            get { return "127.0.0.1"; }
        }
    }

    public sealed class Network
    {
        public static NetworkPlayer player
        {
            get { return new NetworkPlayer(); }
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Console.WriteLine("[Handheld] Vibrate");
        }
    }

    public sealed class GUI
    {
        /// <summary>
        /// Nothing is drawn; the text is kept in Host.GuiLabels for this frame.
        /// </summary>
        public static void Label(Rect position, string text)
        {
            Host.GuiLabels.Add(text);
        }
    }
}
