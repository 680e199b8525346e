// Unity engine stand-in: the host API, the part of the Unity player that the console player and the
// tests drive. Frames, time, input, focus, quitting, PlayerPrefs and Resources locations, building a
// scene, and a reset between tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        public const float DefaultFrameTime = 1f / 60f;

        private static string _resourcesRoot;

        /// <summary>
        /// What ConnectionCheckClass.isConnectedToNetwork answers.
        /// </summary>
        public static bool IsConnectedToNetwork = true;

        /// <summary>
        /// Each frame first waits for the WWW requests in flight (up to RequestWaitSeconds).
        /// </summary>
        public static bool WaitForRequests = true;

        public static float RequestWaitSeconds = 30f;

        /// <summary>
        /// Every URL given to Application.OpenURL.
        /// </summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// The texts of the GUI.Label calls of this frame's OnGUI pass.
        /// </summary>
        public static readonly List<string> GuiLabels = new List<string>();

        /// <summary>
        /// Raised when the game calls Application.Quit; the player should then end.
        /// </summary>
        public static event Action QuitCalled;

        public static bool QuitRequested { get; internal set; }

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;

        /// <summary>
        /// The folder Resources.Load reads; by default "Resources" next to the program.
        /// </summary>
        public static string ResourcesRoot
        {
            get { return _resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set
            {
                _resourcesRoot = value;
                Resources.ClearCache();
            }
        }

        /// <summary>
        /// The PlayerPrefs JSON file; setting it reads the file (empty when missing). Null keeps
        /// PlayerPrefs in memory only.
        /// </summary>
        public static string PlayerPrefsPath
        {
            get { return PlayerPrefs.Path; }
            set { PlayerPrefs.Path = value; }
        }

        /// <summary>
        /// One frame: Time moves on by deltaTime; Start, Update, coroutines and Invoke timers, OnGUI,
        /// end-of-frame coroutines, then deferred destroys.
        /// </summary>
        public static void RunFrame(float deltaTime = DefaultFrameTime)
        {
            PlayerLoop.RunFrame(deltaTime);
        }

        public static void RunFor(float seconds, float frameTime = DefaultFrameTime)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / frameTime - 0.0001));
            for (int i = 0; i < frames; i++)
            {
                RunFrame(frameTime);
            }
        }

        /// <summary>
        /// Runs frames until the condition holds (checked before each frame) or maxSeconds of
        /// frame time have passed; tells whether it held.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float frameTime = DefaultFrameTime)
        {
            for (float elapsed = 0f; elapsed <= maxSeconds; elapsed += frameTime)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame(frameTime);
            }
            return condition();
        }

        /// <summary>
        /// The key is pressed and released during the next frame (Input.GetKeyUp answers true).
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>
        /// As Android does: focus lost, then paused; or resumed, then focus back.
        /// </summary>
        public static void SetFocus(bool focus)
        {
            if (focus)
            {
                PlayerLoop.Broadcast("OnApplicationPause", false);
                PlayerLoop.Broadcast("OnApplicationFocus", true);
            }
            else
            {
                PlayerLoop.Broadcast("OnApplicationFocus", false);
                PlayerLoop.Broadcast("OnApplicationPause", true);
            }
        }

        /// <summary>
        /// The player quits: PlayerPrefs are saved.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Does for a scene object what loading a scene does (see Resources.cs): fills the null
        /// serialised references of every script in the hierarchy with child objects, then runs
        /// Awake/OnEnable on what is active. Build the scene under an inactive root, wire what
        /// matters, call this, then activate the root, so Awake sees every reference.
        /// </summary>
        public static void FillSerializedFields(GameObject root)
        {
            PlayerLoop.suspended++;
            try
            {
                Serialization.Fill(root, null);
            }
            finally
            {
                PlayerLoop.suspended--;
            }
            PlayerLoop.Refresh(root);
        }

        /// <summary>
        /// Destroys every object (OnDisable/OnDestroy run), drops coroutines, timers, cached
        /// assets, log listeners and in-memory PlayerPrefs (the path too), and restarts time.
        /// </summary>
        public static void Reset()
        {
            PlayerLoop.mainThreadId = Environment.CurrentManagedThreadId;
            PlayerLoop.Reset();
            Time.Reset();
            Input.BeginFrame();
            Input.EndFrame();
            Resources.ClearCache();
            PlayerPrefs.Path = null;
            Application.ClearLogHandlers();
            Application.targetFrameRate = 0;
            OpenedUrls.Clear();
            GuiLabels.Clear();
            QuitRequested = false;
            Platform = RuntimePlatform.Android;
            IsConnectedToNetwork = true;
        }

        internal static void RaiseQuitCalled()
        {
            Action handler = QuitCalled;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
