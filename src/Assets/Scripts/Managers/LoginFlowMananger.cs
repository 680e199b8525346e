/*
 * Runs the steps after login. It applies the server's user data, handles a pending deep-link
 * campaign bonus, sends the install and activation analytics, and shows the starting dialogs.
 * StartInitialFlow handles the response already stored in UserDataResponse, then waits for the
 * first deep-link callback before finishing. Relogin requests a fresh login and runs the same
 * chain. Any failure goes to OnFailFlow, which still sends events and shows dialogs.
 */
using Assets.Dialogs.Base.Scripts;
using Assets.Dialogs.BonusMiniGame.Scripts;
using Assets.Dialogs.DailyBonusDialog.Scripts;
using Assets.Dialogs.FBLoginDialog.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Network;
using ProtocolBuffers.Data;
using RSG;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Managers
{
	public static class LoginFlowMananger
	{
		public static UserServerMessageResponse UserDataResponse;
		public static GameServerMessageResponse GameDataResponse;

		/// <summary>
		/// Static, so the activation event and the session count increment happen once per process,
		/// even across Relogin.
		/// </summary>
		private static bool _isFirstLogin = true;

		public static void StartInitialFlow()
		{
			LogMessage.Log("Initial flow started", LogMessage.LogType.Info);
			// Handling of the login response starts at once. The deep-link callback below only
			// chains further steps onto this promise.
			IPromise handleLoginResponse = HandleLoginResponse(UserDataResponse);

			bool finishedInitialCheck = false;

			DeepLinkManager.SetupDeeplinkCallback((DeepLinkManager.Resolution resolution) =>
			{
				GenericSingleton<GameProperties>.Instance.DeepLinkUrl = resolution.url;
				GenericSingleton<GameProperties>.Instance.IsFromDeepLink = resolution.type != DeepLinkManager.DeepLinkType.None;

				// The first callback completes the initial flow. It collects any deep-link bonus,
				// then shows dialogs on success or runs the failure path on error. The flag is
				// captured by the closure, so later callbacks skip this.
				if (!finishedInitialCheck)
				{
					finishedInitialCheck = true;
					handleLoginResponse = handleLoginResponse.Finally((Exception ex) =>
					{
						return HandleAppResumeDeepLink().Then(() =>
						{
							if (ex == null)
							{
								SendInitialAppEvents();
								ShowStartingDialogs(true);
							}
							else
							{
								OnFailFlow(ex);
							}

							return Promise.Resolved();
						});
					});
				}
				else
				{
					// Later callbacks, such as those on app resume, only collect the deep-link
					// bonus once login handling has settled.
					handleLoginResponse.Finally((Exception ex) =>
					{
						return HandleAppResumeDeepLink();
					});
				}
			});
		}

		public static void Relogin()
		{
			GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.Standard);

			UserRequestHandler
				.HandleLoginRequest()
				.Then(result =>
				{
					return HandleLoginResponse(result);
				})
				.Then(() =>
				{
					SendInitialAppEvents();
				})
				.Then(() =>
				{
					ShowStartingDialogs(true);
				})
				.Catch(OnFailFlow);
		}

		private static IPromise HandleLoginResponse(UserServerMessageResponse userDataResponse)
		{
			// A missing response rejects the promise, so callers reach their failure path instead
			// of the sync.
			if (userDataResponse == null)
			{
				return Promise.Rejected(new Exception("User data response is null"));
			}

			UserDataResponse = userDataResponse;
			GenericSingleton<UserDataManager>.Instance.Sync(false);

			return UserResponseHandler
				.HandleSyncResponse(userDataResponse, true)
				.Then(unused =>
				{
					return Promise.Resolved();
				});
		}

		private static void ShowStartingDialogs(bool showFBLoginDialog = false)
		{
			// Guests in A/B group 1 get the Facebook login prompt instead of any other starting
			// dialog. Its result decides what follows, so the rest of this method is skipped.
			if (showFBLoginDialog &&
				GenericSingleton<AnalyticsManager>.Instance.ABTestGroup == 1 &&
				GenericSingleton<UserDataManager>.Instance.IsGuest)
			{
				var fBLoginDialogPayload = new GenericOpenDialogPayload(DialogPriority.High, "FB_Log_In_1");
				DialogManager.Instance.ShowNewDialog(fBLoginDialogPayload);
				HandleFacebookDialogUserResponse(fBLoginDialogPayload);
				return;
			}
			else if (GenericSingleton<UserDataManager>.Instance.User.NextDailyBonusAmount == 0)
			{
				// A next daily bonus of zero shows the mini-game. The daily bonus dialog is shown
				// only when that amount is non-zero and the bonus is ready.
				DialogManager.Instance.ShowNewDialog(new MiniGameOpenDialogPayload(DialogPriority.Normal));
			}
			else if (GenericSingleton<UserDataManager>.Instance.IsDailyBonusReady())
			{
				DialogManager.Instance.ShowNewDialog(new DailyBonusOpenDialogPayload(DialogPriority.Normal));
			}

			// Sale offers are handled only for a successful response. Errors there are logged and
			// do not stop the flow.
			if (UserDataResponse != null &&
				!string.IsNullOrEmpty(UserDataResponse.ToString()) &&
				UserDataResponse.Success)
			{
				UserResponseHandler
					.HandleSaleOffers(UserDataResponse)
					.Catch((error) =>
					{
						LogMessage.Log(error.Message, LogMessage.LogType.Error);
					});
			}

			GenericSingleton<SyncManager>.Instance.StartTimer();

			LogMessage.Log("Initial flow completed", LogMessage.LogType.Info);
		}

		public static void HandleFacebookDialogUserResponse(BaseOpenDialogPayload openDialogPayload)
		{
			openDialogPayload.CompletionPromise.Then(response =>
			{
				var dialogResult = (FBLoginDialogResult)response;
				if (dialogResult == FBLoginDialogResult.LoginSuccess)
				{
					Relogin();
				}
				else if (openDialogPayload.DialogPrefabName == "FB_Log_In_1")
				{
					// Declining the first prompt re-runs the starting dialogs without it, which
					// moves on to the mini-game or daily-bonus checks.
					ShowStartingDialogs();
				}
			});
		}

		private static IPromise HandleAppResumeDeepLink()
		{
			if (GenericSingleton<GameProperties>.Instance.IsFromDeepLink)
			{
				return UserRequestHandler
					.HandleUpdateRequest(UserMessage.Types.Reason.COLLECTCAMPAIGNBONUS)
					.Then(result =>
					{
						return UserResponseHandler.HandleCampaignBonus(result);
					})
					.Then(result =>
					{
						return Promise.Resolved();
					});
			}

			return Promise.Resolved();
		}

		private static void OnFailFlow(Exception error)
		{
			LogMessage.Log("InitialFlow failed!\n" + error.Message, LogMessage.LogType.Warning);
			GenericSingleton<UserDataManager>.Instance.Sync(false);
			SendInitialAppEvents();

			// A deep-link launch whose flow failed is reported to AppsFlyer as not collected, with
			// a score of 0.
			if (GenericSingleton<GameProperties>.Instance.IsFromDeepLink)
			{
				var eventData = new Dictionary<string, string>();
				eventData.Add(AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.DeepLinkResolutionStatus], "not_collected");
				eventData.Add(AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.DeepLinkResolutionError], "Error");
				eventData.Add(AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.Score], "0");
				AppsFlyerWrapper.TrackRichEvent(AppsFlyerWrapper.Events[AppsFlyerWrapper.EventTypes.HttpHandledByApp], eventData);
			}

			// The Facebook prompt is not offered after a failed flow.
			ShowStartingDialogs(false);
		}

		private static void SendInitialAppEvents()
		{
			var installDate = GenericSingleton<LocalSettingsManager>.Instance.LocalData.InstallDate;
			// A default DateTime means no install date has been stored. The Install event is then
			// sent once, and the date is saved so later launches skip it.
			if (installDate.Equals(new DateTime()))
			{
				GenericSingleton<LocalSettingsManager>.Instance.LocalData.InstallDate = Helpers.Helpers.GetCurrentTime();
				GenericSingleton<LocalSettingsManager>.Instance.Save();
				GenericSingleton<AnalyticsManager>.Instance.SendEvent("Install", 1f, true, true, null);
			}

			if (_isFirstLogin)
			{
				GenericSingleton<AnalyticsManager>.Instance.SendEvent("ActivatedApp", 1f, true, true, null);

				// The statistics message is rebuilt through its builder and reassigned, and the
				// user is then saved.
				var statistics = GenericSingleton<UserDataManager>.Instance.User.Statistics.ToBuilder();
				statistics.LifeTimeSessionCount += 1;
				GenericSingleton<UserDataManager>.Instance.User.Statistics = statistics.Build();
				GenericSingleton<UserDataManager>.Instance.Save(false);

				_isFirstLogin = false;
			}
		}
	}
}
