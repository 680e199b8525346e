/*
 * Startup coordinator and scene-wide access point to the sub-managers. Awake loads user data, then
 * either logs in to Facebook first or goes straight to GetServerData, which requests game
 * properties and the user login in parallel. Init runs once both requests finish, or as soon as
 * either fails. It activates the main scene, starts the chain of version check, A/B group choice
 * and initial login flow, and initialises the slot, tournaments and jackpots.
 */
using System;
using System.Collections.Generic;
using Asset.Scripts;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Events;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Network;
using Facebook.Unity;
using ProtocolBuffers.Data;
using RSG;
using UnityEngine;

namespace Assets.Scripts.Managers
{
	public class GameManager : MonoBehaviour
	{
		public GameObject MainSceneObjectsHolder;
		public GameObject MainCanvas;
		public GameObject LoaderCanvas;

		public TournamentManager Tournament;
		public JackpotManager Jackpot;
		public AdminSettingsManager AdminSettings;
		public AppoxeeManager Appoxee;
		public HelpshiftWrapper Support;
		public UnityEventDispatcher Events;

		public EffectsManager Effects;
		public SlotManager Slot;
		public SoundManager Sound;
		public TopBarManager TopBar;
		public BottomBarManager BottomBar;

		private static GameManager _instance;
		/// <summary>
		/// Found in the scene on first access and cached. While no GameManager exists it returns
		/// null and searches again on each access.
		/// </summary>
		public static GameManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
				}
				return _instance;
			}
		}

		protected void Awake()
		{
			Application.targetFrameRate = 60;

			Mixpanel.Token = "YOUR_MIXPANEL_TOKEN";

			// User data must be loaded first, because IsGuest is read from it on the next step.
			GenericSingleton<UserDataManager>.Instance.Load();
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Loader Started", 1f, true, false, null);

			// before we move to the game, we should request the game data and facebook
			if (!GenericSingleton<UserDataManager>.Instance.IsGuest && NetworkConnection.CheckConnection())
			{
				// handle facebook initial login and then get server data. Wait for this to complete before moving into the game
				GenericSingleton<FacebookHelper>.Instance.Login(GetServerData, false);
			} else
			{
				// no facebook, get server data only
				GetServerData(null);
			}
		}

		protected void Start()
		{
		}

		/// <summary>
		/// The Facebook login result is not read; the method only needs to run after login
		/// finishes.
		/// </summary>
		private void GetServerData(ILoginResult result)
		{
			// Each request stores its response in LoginFlowMananger for later steps to read.
			var gameDataPromise = GameRequestHandler.HandleGamePropertiesRequest().Then(response =>
				{
					LoginFlowMananger.GameDataResponse = response;
					return Promise.Resolved();
				});

			var loginPromise = UserRequestHandler.HandleLoginRequest().Then(response =>
				{
					LoginFlowMananger.UserDataResponse = response;
					return Promise.Resolved();
				});

			Promise.All(gameDataPromise, loginPromise)
				.Then(() =>
				{
					Init();
				})
				.Catch((ex) =>
				{
					LogMessage.Log(ex.Message, LogMessage.LogType.Warning);
					Init();
				});
		}

		/// <summary>
		/// RSG runs Then handlers at once on an already-settled promise, and CheckForVersionUpdate
		/// returns settled promises. So StartInitialFlow can run before the slot, tournament and
		/// jackpot setup below. A rejected version check skips the A/B step and the login flow, and
		/// goes to the logging Catch.
		/// </summary>
		private void Init()
		{
			GenericSingleton<MachinesManager>.Instance.CurrentMachine = GenericSingleton<MachinesManager>.Instance.GetInitialMachine();

			MainSceneObjectsHolder.SetActive(true);
			LoaderCanvas.SetActive(false);
			// realtimeSinceStartup counts from application start, not from when the loader
			// appeared.
			GenericSingleton<AnalyticsManager>.Instance.SendEvent("Loader Complete", 1f, true, false, new Dictionary<string, object>{ {"SecondsToLoad", Time.realtimeSinceStartup} });

			// Version check and FB group AB test
			CheckForVersionUpdate()
				.Then(InitFacebookABTestGroup)
                .Then(() => { LoginFlowMananger.StartInitialFlow(); })
				.Catch((ex) => { LogMessage.Log(ex.Message, LogMessage.LogType.Warning); });
			
			// The steps below run however the promise chain above settles.
			LogMessage.Log("GameManager init started", LogMessage.LogType.Info);
			// The admin settings object is active only when Helpers.IsAdmin returns true.
			AdminSettings.gameObject.SetActive(Helpers.Helpers.IsAdmin());
			LogMessage.Log("SlotManager init", LogMessage.LogType.Info);
			Slot.Init(GenericSingleton<MachinesManager>.Instance.CurrentMachine);
			LogMessage.Log("Tournaments init", LogMessage.LogType.Info);
			Tournament.HandleTournaments();
			LogMessage.Log("Jackpots init", LogMessage.LogType.Info);
			Jackpot.Load();
			LogMessage.Log("GameManager init completed", LogMessage.LogType.Info);
		}

		/// <summary>
		/// Versions are compared with System.Version. For example, a minimum of 1.2.0 against a
		/// current 1.1.5 shows an undismissable update dialog and rejects. A recommended 1.3.0
		/// against 1.2.5 shows a dismissable dialog and still resolves.
		/// </summary>
		private IPromise CheckForVersionUpdate()
		{
			Version minVersion = Helpers.Helpers.ParseVersionWithFallback(GenericSingleton<GameProperties>.Instance.GameData.MinVersion);
			Version recommendedMinVersion = Helpers.Helpers.ParseVersionWithFallback(GenericSingleton<GameProperties>.Instance.GameData.RecommendedUpdatedMinVersion);
			Version currentVersion = Helpers.Helpers.ParseVersionWithFallback(GenericSingleton<GameProperties>.Instance.Settings.GameVersion);

			if (minVersion > currentVersion)
			{
				var payload = new CommonMessageUndismissableDialogPayload(DialogPriority.High, "Update Needed", "UPDATE", () =>
				{
					//open the app page
					Application.OpenURL(UrlContainer.GetAppStoreUrl());
				});
				DialogManager.Instance.ShowNewDialog(payload);
				return Promise.Rejected(new Exception("Current app version is lower than the minimal version"));
			}

			if (recommendedMinVersion > currentVersion)
			{
				var payload = new CommonMessageDialogPayload(DialogPriority.High, "Update Available", "UPDATE", () =>
				{
					//open the app page
					Application.OpenURL(UrlContainer.GetAppStoreUrl());
				});
				DialogManager.Instance.ShowNewDialog(payload);
			}

			return Promise.Resolved();
		}

		/// <summary>
		/// A nonzero group from the server always wins. Otherwise an existing group is kept, and if
		/// none is set, Random.Range(1, 3) picks 1 or 2 because its integer upper bound is
		/// exclusive.
		/// </summary>
		private IPromise InitFacebookABTestGroup()
		{
            if (GenericSingleton<GameProperties>.Instance.GameData.FacebookLoginDialogType != 0)
            {
                GenericSingleton<AnalyticsManager>.Instance.ABTestGroup = GenericSingleton<GameProperties>.Instance.GameData.FacebookLoginDialogType;
            }
            else if (GenericSingleton<AnalyticsManager>.Instance.ABTestGroup == 0)
            {
                GenericSingleton<AnalyticsManager>.Instance.ABTestGroup = UnityEngine.Random.Range(1, 3);
            }
			return Promise.Resolved();
		}
	}
}
