// The start: the main scene as Unity's scene file would hold it. Only what the serialised-field fill
// (Host.FillSerializedFields) cannot supply is set here: array lengths, ids and values, the assets the
// scene names, and the objects two fields must share.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Asset.Scripts;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Highscore;
using Assets.Scripts.Infra;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.Managers;
using Assets.Scripts.ScriptableDataObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class MainScene
    {
        public const int ReelCount = 3;
        public const int CellsPerReel = 6;

        /// <summary>
        /// One child of the lines parent a line: as many as the most lines a machine plays.
        /// </summary>
        public const int LineCount = 5;

        private MainScene(GameObject root, GameManager gameManager)
        {
            this.Root = root;
            this.GameManager = gameManager;
        }

        /// <summary>
        /// The scene root; object paths (show, click) are taken below it.
        /// </summary>
        public GameObject Root { get; private set; }

        public GameManager GameManager { get; private set; }

        /// <summary>
        /// Builds the scene under an inactive root, fills it, then activates it, so Awake runs as when
        /// Unity loads the scene.
        /// </summary>
        public static MainScene Build()
        {
            GameObject root = new GameObject("MainScene");
            root.SetActive(false);
            Add<Camera>(root, "Main Camera");
            RectTransform canvas = Add<RectTransform>(root, "MainCanvas");
            canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
            GameObject holder = Add<RectTransform>(canvas.gameObject, "MainSceneObjectsHolder").gameObject;
            holder.SetActive(false);

            GameManager gameManager = Add<GameManager>(root, "GameManager");
            gameManager.MainCanvas = canvas.gameObject;
            gameManager.MainSceneObjectsHolder = holder;
            gameManager.TopBar = Add<TopBarManager>(holder, "TopBar");
            gameManager.BottomBar = Add<BottomBarManager>(holder, "BottomBar");
            gameManager.Jackpot = Add<JackpotManager>(holder, "Jackpot");
            gameManager.Jackpot.JackpotBar = gameManager.BottomBar.JackpotBar = Add<JackpotBarManager>(holder, "JackpotBar");

            SlotManager slot = gameManager.Slot = Add<SlotManager>(holder, "Slot");
            slot.LinesParent = Add<RectTransform>(slot.gameObject, "Lines").gameObject;
            for (int i = 0; i < LineCount; i++)
            {
                Add<RectTransform>(slot.LinesParent, "Line" + (i + 1));
            }
            slot.Reels = new ReelManager[ReelCount];
            for (int i = 0; i < ReelCount; i++)
            {
                ReelManager reel = slot.Reels[i] = Add<ReelManager>(slot.gameObject, "Reel" + (i + 1));
                reel.Speed = 50f;
                // Each reel spins longer than the one before: the first stops by itself, and
                // SlotManager.OnReelStop then stops the next, so they stop one after another.
                reel.SpinSymbolMax = 20 + 10 * i;
                reel.StartSpinDuration = 0.3f;
                reel.StopSpinDuration = 0.3f;
                reel.ReelAnimator = reel.gameObject.AddComponent<Animator>();
                reel.Cells = new Image[CellsPerReel];
                for (int j = 0; j < CellsPerReel; j++)
                {
                    // 100-unit cells, one above the other; the middle row (index 3) at 0.
                    reel.Cells[j] = Add<Image>(reel.gameObject, "Cell" + (j + 1));
                    reel.Cells[j].rectTransform.anchoredPosition = new Vector2(0f, (3 - j) * 100f);
                    reel.Cells[j].gameObject.AddComponent<Animator>();
                }
            }

            TournamentBarManager tournamentBar = Add<TournamentBarManager>(holder, "TournamentBar");
            tournamentBar.Users = new TournamentUserViewManager[3];
            tournamentBar.CompleteVisuals = new TournamentVisualData();
            TournamentManager tournaments = gameManager.Tournament = Add<TournamentManager>(root, "Tournament");
            Set(tournaments, "_tournamentBarManager", tournamentBar);
            Set(tournaments, "_tournaments", Enum.GetValues(typeof(BestVegasTournament.TournamentType)).Cast<BestVegasTournament.TournamentType>().Select(type =>
            {
                BestVegasTournament tournament = Add<BestVegasTournament>(tournaments.gameObject, type.ToString());
                Set(tournament, "_tournamentId", type.ToString());
                Set(tournament, "_tournamentType", type);
                Set(tournament, "_visualData", new TournamentVisualData());
                return tournament;
            }).ToArray());

            CanvasElementScaler scaler = slot.gameObject.AddComponent<CanvasElementScaler>();
            scaler.TopBar = (RectTransform)gameManager.TopBar.transform;
            scaler.TournamentBar = (RectTransform)tournamentBar.transform;
            scaler.Jackpot = (RectTransform)gameManager.Jackpot.JackpotBar.transform;
            Add<SwipeArea>(holder, "SwipeArea");

            gameManager.Sound = Add<SoundManager>(root, "Sound");
            gameManager.Sound.SoundsMapping = Enum.GetValues(typeof(SoundManager.SoundType)).Cast<SoundManager.SoundType>()
                .Select(type => new SoundManager.SoundsMapper { SoundClip = BlankClip(type.ToString()), Type = type }).ToList();

            gameManager.Effects = Add<EffectsManager>(canvas.gameObject, "Effects");
            gameManager.Effects.CoinsRainEffect = Resources.Load<GameObject>("Prefabs/CoinsRainEffect");
            gameManager.Effects.CoinsToBarEffect = Resources.Load<GameObject>("Prefabs/CoinsToBarEffect");

            // GameManager.Init shows it in admin builds.
            gameManager.AdminSettings = Add<AdminSettingsManager>(root, "AdminSettings");
            gameManager.AdminSettings.gameObject.SetActive(false);
            gameManager.AdminSettings.AdminPanelPrefab = Resources.Load<GameObject>("Prefabs/AdminPanel");
            gameManager.AdminSettings.WebServerPrefab = Resources.Load<GameObject>("Prefabs/WebServer");

            Add<HardwareInputManager>(root, "HardwareInputManager");
            Add<HighscoreController>(canvas.gameObject, "Highscore");

            // Every other scene object wakes first: offline, GameManager.Awake runs Init at once.
            gameManager.transform.SetAsLastSibling();
            // The rest (LoaderCanvas, Appoxee, Support, Events, the bars' texts and buttons, ...) is
            // made by the fill.
            Host.FillSerializedFields(root);
            root.SetActive(true);
            return new MainScene(root, gameManager);
        }

        /// <summary>
        /// Points the game at a server on this machine, as the admin panel would: the stored
        /// AppLocalData.RemoteServerAddress, when empty, becomes serverUrl + "/VegasSlots/"; unless
        /// the environment names a proxy, HTTP to other hosts (the fixed package host) goes
        /// through serverUrl, while loopback goes direct.
        /// </summary>
        public static void UseServer(string serverUrl)
        {
            LocalSettingsManager settings = GenericSingleton<LocalSettingsManager>.Instance;
            AppLocalData localData = settings.LocalData;
            if (string.IsNullOrEmpty(localData.RemoteServerAddress))
            {
                localData.RemoteServerAddress = serverUrl.TrimEnd('/') + "/VegasSlots/";
                settings.Save();
            }
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTP_PROXY")))
            {
                // Changed in place: the engine's HttpClient keeps the proxy it first saw.
                WebProxy proxy = HttpClient.DefaultProxy as WebProxy ?? new WebProxy { BypassProxyOnLocal = true };
                proxy.Address = new Uri(serverUrl);
                HttpClient.DefaultProxy = proxy;
            }
        }

        /// <summary>
        /// The object path below the root, as show prints it and click takes it.
        /// </summary>
        public string PathOf(Transform transform)
        {
            string path = transform.name;
            for (Transform parent = transform.parent; parent != null && parent != this.Root.transform; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            return path;
        }

        /// <summary>
        /// The first active and enabled component of that type in the scene, or null.
        /// </summary>
        public T Find<T>() where T : Component
        {
            return this.Root.GetComponentsInChildren<T>().FirstOrDefault(component => !(component is Behaviour behaviour) || behaviour.isActiveAndEnabled);
        }

        /// <summary>
        /// The value of the Text at that path, or null when there is none or it is not active.
        /// </summary>
        public string TextAt(string path)
        {
            Transform found = this.Root.transform.Find(path);
            Text text = found != null ? found.GetComponent<Text>() : null;
            return text != null && text.isActiveAndEnabled ? text.text : null;
        }

        /// <summary>
        /// What the EventSystem does for a button wired in the Inspector to "Type.Method": calls that
        /// public method on the active component of that type, with arg parsed to its parameter.
        /// Returns null when it ran, else why not (nothing is then changed).
        /// </summary>
        public string Press(string handler, string arg = null)
        {
            int dot = handler.LastIndexOf('.');
            if (dot <= 0)
            {
                return "press takes Component.Method";
            }
            string typeName = handler.Substring(0, dot);
            MonoBehaviour target = this.Root.GetComponentsInChildren<MonoBehaviour>()
                .FirstOrDefault(component => component.isActiveAndEnabled && (component.GetType().Name == typeName || component.GetType().FullName == typeName));
            if (target == null)
            {
                return "no active " + typeName;
            }
            int arity = arg == null ? 0 : 1;
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(candidate => candidate.Name == handler.Substring(dot + 1) && candidate.GetParameters().Length == arity);
            if (method == null)
            {
                return "no public handler " + handler + (arg == null ? "()" : "(arg)");
            }
            object[] arguments = new object[arity];
            if (arity == 1)
            {
                Type type = method.GetParameters()[0].ParameterType;
                try
                {
                    arguments[0] = type.IsEnum ? Enum.Parse(type, arg, true) : Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is ArgumentException || exception is OverflowException)
                {
                    return "\"" + arg + "\" is not a " + type.Name;
                }
            }
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException exception)
            {
                // As Unity's event system: the exception is logged and the frame goes on.
                Debug.LogException(exception.InnerException);
            }
            return null;
        }

        /// <summary>
        /// Invokes the onClick of the active, interactable Button at that path. Returns null when
        /// it ran, else why not.
        /// </summary>
        public string Click(string path)
        {
            Transform found = this.Root.transform.Find(path);
            Button button = found != null ? found.GetComponent<Button>() : null;
            if (button == null || !button.isActiveAndEnabled)
            {
                return "no active button at " + path;
            }
            if (!button.IsInteractable())
            {
                return "button " + path + " is not interactable";
            }
            try
            {
                button.onClick.Invoke();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return null;
        }

        /// <summary>
        /// Every active Text as "path: value", the GUI labels, then the dialog DialogManager shows.
        /// </summary>
        public string Show()
        {
            StringBuilder lines = new StringBuilder();
            foreach (Text text in this.Root.GetComponentsInChildren<Text>().Where(text => text.isActiveAndEnabled))
            {
                lines.AppendLine(this.PathOf(text.transform) + ": " + text.text);
            }
            foreach (string label in Host.GuiLabels)
            {
                lines.AppendLine("label: " + label);
            }
            DialogManager dialogs = (DialogManager)typeof(DialogManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            BaseDialog dialog = dialogs != null ? (BaseDialog)typeof(DialogManager).GetField("_currentDisplayedDialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialogs) : null;
            lines.Append("dialog: " + (dialog != null ? this.PathOf(dialog.transform) : "none"));
            return lines.ToString();
        }

        private static T Add<T>(GameObject parent, string name) where T : Component
        {
            GameObject child = new GameObject(name);
            if (parent.transform is RectTransform || typeof(T) == typeof(RectTransform))
            {
                child.AddComponent<RectTransform>();
            }
            child.transform.SetParent(parent.transform, false);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// A blank clip, as an imported silent sound would be.
        /// </summary>
        private static AudioClip BlankClip(string name)
        {
            AudioClip clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
            clip.name = name;
            return clip;
        }
    }
}
