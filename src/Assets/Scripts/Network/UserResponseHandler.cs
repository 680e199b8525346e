/*
 * Turns server replies for login, install, update, sync, update bundles, campaign bonuses and
 * sales into promises and side effects on shared singletons. Login and install can chain into each
 * other: a login failure with the message "InstallNeeded" starts an install request, and a
 * successful install starts a new login request. Sync handling compares server and local sync
 * numbers, then pushes local data through the SyncManager, takes server data into the
 * UserDataManager, or asks the user through a dialog. Most paths lower the SyncManager's pending
 * flag when a round trip ends. Login, update and bundle replies feed the server clock kept by
 * NetworkConnection.
 */
using System;
using Assets.Dialogs.Base.Scripts;
using Assets.Dialogs.BonusCouponDialog.Scripts;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Dialogs.FBLogInBonusDialog.Scripts;
using Assets.Dialogs.SyncDialog.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using System.Text;
using Facebook.Unity;
using ProtocolBuffers.Data;
using RSG;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;

namespace Assets.Scripts.Network
{
    /// <summary>
    /// Holds only static members and no state of its own; all shared state lives in the singletons
    /// reached through GenericSingleton.
    /// </summary>
    public class UserResponseHandler
    {
        /// <summary>
        /// On success, records the server time and resolves with the response. On failure, it
        /// either restarts as an install, or rejects; for a non-guest user it first shows an error,
        /// logs out of Facebook and falls back to guest.
        /// </summary>
        public static IPromise<UserServerMessageResponse> HandleLoginResponse(UserServerMessageResponse response)
        {
            LogMessage.Log("Login response received from server", LogMessage.LogType.Info);
            UserResponseHandler.LogResponse("HandleLoginResponse", response.ToString());
            if (!response.Success)
            {
                if (response.Msg == "InstallNeeded")
                {
                    // Returns the install request's promise, so the caller's chain continues
                    // through the install flow instead of rejecting here.
                    return UserRequestHandler.HandleInstallRequest();
                }
                if (!GenericSingleton<UserDataManager>.Instance.IsGuest)
                {
                    DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Could not connect to Facebook", "OK", null));
                    FB.LogOut();
                    // Because IsGuest is now true, a repeated failure skips this block and only
                    // rejects.
                    GenericSingleton<UserDataManager>.Instance.IsGuest = true;
                }
                return Promise<UserServerMessageResponse>.Rejected(new Exception("Login response failure"));
            }
            // Server time is recorded only for successful logins; a failed reply leaves the
            // previous clock reference untouched.
            NetworkConnection.SetServerTime(Helpers.Helpers.ConvertDateTime(response.Time));
            return Promise<UserServerMessageResponse>.Resolved(response);
        }

        public static IPromise<UserServerMessageResponse> HandleUpdateResponse(UserServerMessageResponse response)
        {
            UserResponseHandler.LogResponse("HandleUpdateResponse", response.ToString());
            // Unlike login, the clock and LastUpdateTime are taken from the reply before Success
            // is checked, so even a failed update moves them forward.
            NetworkConnection.SetServerTime(Helpers.Helpers.ConvertDateTime(response.Time));
            GenericSingleton<UserDataManager>.Instance.User.LastUpdateTime = response.Time;
            if (response.Success)
            {
                // On success the local user is marked clean and queued sync data cleared. On
                // failure both are left intact and only the pending flag is lowered.
                GenericSingleton<UserDataManager>.Instance.Clean();
                GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
                GenericSingleton<SyncManager>.Instance.ClearSync();
                return Promise<UserServerMessageResponse>.Resolved(response);
            }
            GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
            return Promise<UserServerMessageResponse>.Rejected(new Exception("Update response failure"));
        }

        public static IPromise<UserServerMessageResponse> HandleInstallResponse(UserServerMessageResponse response)
        {
            LogMessage.Log("Install response received from server", LogMessage.LogType.Info);
            UserResponseHandler.LogResponse("HandleInstallResponse", response.ToString());
            // On success, a non-guest user sees the Facebook login bonus dialog and an InitialSync
            // analytics event is sent; every successful install then chains a login request. The
            // failure branch mirrors HandleLoginResponse.
            if (response.Success)
            {
                if (!GenericSingleton<UserDataManager>.Instance.IsGuest)
                {
                    DialogManager.Instance.ShowNewDialog(new FBLoginBonusDialogPayload(DialogPriority.High));
                    GenericSingleton<AnalyticsManager>.Instance.SendEvent("InitialSync", 1f, true, true, null);
                }
                return UserRequestHandler.HandleLoginRequest();
            }
            if (!GenericSingleton<UserDataManager>.Instance.IsGuest)
            {
                DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Could not connect to Facebook", "OK", null));
                FB.LogOut();
                GenericSingleton<UserDataManager>.Instance.IsGuest = true;
            }
            return Promise<UserServerMessageResponse>.Rejected(new Exception("Install response failure"));
        }

        public static IPromise<UserServerMessageResponse> HandleSyncResponse(UserServerMessageResponse response, bool isInitialSync = false)
        {
            UserResponseHandler.LogResponse("HandleSyncResponse", response.ToString());
            // With isInitialSync, Success is not checked. A user record without a sync number
            // triggers a full push (SendUpdate(true)); otherwise the pending flag is lowered and
            // the reply resolved without comparing data.
            if (isInitialSync)
            {
                if (!response.User.HasSyncNumber)
                {
                    return GenericSingleton<SyncManager>.Instance.SendUpdate(true);
                }
                GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
                return Promise<UserServerMessageResponse>.Resolved(response);
            }
            else
            {
                // The timer is restarted before Success is looked at, so it restarts whether or
                // not the reply succeeded.
                GenericSingleton<SyncManager>.Instance.StartTimer();
                if (!response.Success)
                {
                    GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
                    return Promise<UserServerMessageResponse>.Rejected(new Exception("Sync response failure"));
                }
                // A user with no sync number is answered with an incremental update
                // (SendUpdate(false)) instead of a comparison.
                if (!response.User.HasSyncNumber)
                {
                    return GenericSingleton<SyncManager>.Instance.SendUpdate(false);
                }
                return HandleSyncResponseData(response);
            }
        }

        /// <summary>
        /// Picks the winning side by sync number. With server 5 and local 5 or 6, local data is
        /// kept and pushed only if dirty. With server 7 and local 5, server data is taken when the
        /// user is clean; when dirty, the user is asked.
        /// </summary>
        public static IPromise<UserServerMessageResponse> HandleSyncResponseData(UserServerMessageResponse response)
        {
            int serverSyncNumber = response.User.SyncNumber;
            int localSyncNumber = GenericSingleton<UserDataManager>.Instance.User.SyncNumber;
            bool isDirty = GenericSingleton<UserDataManager>.Instance.IsDirty;
            if (serverSyncNumber <= localSyncNumber)
            {
                if (isDirty)
                {
                    LogMessage.Log("User matches or higher then server but is dirty , updating server ...", LogMessage.LogType.Debug);
                    return GenericSingleton<SyncManager>.Instance.SendUpdate(false);
                }
                LogMessage.Log("User matches or higher then server and not dirty , doing nothing ...", LogMessage.LogType.Debug);
                GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
                // Resolves with null, not the response, as every branch here that does not return
                // SendUpdate's promise does.
                return Promise<UserServerMessageResponse>.Resolved(null);
            }
            else
            {
                if (isDirty)
                {
                    LogMessage.Log("The server is newer but user is dirty, showing dialog ...", LogMessage.LogType.Info);
                    var syncDialogPayload = new SyncDialogPayload(DialogPriority.High, response);
                    DialogManager.Instance.ShowNewDialog(syncDialogPayload);
                    syncDialogPayload.CompletionPromise.Then(delegate(object o)
                    {
                        // The dialog's completion value is cast to bool; true means the user
                        // picked the server data.
                        var takeServerData = (bool) o;
                        if (takeServerData)
                        {
                            LogMessage.Log("User chose to take server data, updating from server ...",
                                LogMessage.LogType.Info);
                            GenericSingleton<UserDataManager>.Instance.UpdateUserData(response.User);
                            GenericSingleton<UserDataManager>.Instance.Sync(false);
                            GenericSingleton<UserDataManager>.Instance.User.LastUpdateTime = response.Time;
                            GenericSingleton<UserDataManager>.Instance.Clean();
                            GenericSingleton<UserDataManager>.Instance.Save(false);
                            GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
                            return Promise.Resolved();
                        }
                        LogMessage.Log("User chose to keep local data, updating server ...", LogMessage.LogType.Info);
                        // The local user first takes the server's sync number, and only then does
                        // SendUpdate push the local data.
                        GenericSingleton<UserDataManager>.Instance.User.SyncNumber = response.User.SyncNumber;
                        return GenericSingleton<SyncManager>.Instance.SendUpdate(false).Then(delegate(UserServerMessageResponse unused)
                        {
                            return Promise.Resolved();
                        });
                    });
                    // Resolves immediately with null. The user's choice is handled in the callback
                    // above, and the caller does not wait for it.
                    return Promise<UserServerMessageResponse>.Resolved(null);
                }
                LogMessage.Log("The localy saved user is too old and not dirty, updating from server ...", LogMessage.LogType.Debug);
                // Same steps as the take-server branch of the dialog callback, except that Save
                // runs before Clean here.
                GenericSingleton<UserDataManager>.Instance.UpdateUserData(response.User);
                GenericSingleton<UserDataManager>.Instance.Sync(false);
                GenericSingleton<UserDataManager>.Instance.User.LastUpdateTime = response.Time;
                GenericSingleton<UserDataManager>.Instance.Save(false);
                GenericSingleton<UserDataManager>.Instance.Clean();
                GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
                return Promise<UserServerMessageResponse>.Resolved(null);
            }
        }

        public static IPromise<UserUpdateBundleResponse> HandleUpdateBundleResponse(UserUpdateBundleResponse response)
        {
            UserResponseHandler.LogResponse("HandleUpdateBundleResponse", response.ToString());
            NetworkConnection.SetServerTime(Helpers.Helpers.ConvertDateTime(response.Time));
            // Time, LastUpdateTime and the pending flag are updated before any inner result is
            // checked.
            GenericSingleton<UserDataManager>.Instance.User.LastUpdateTime = response.Time;
            GenericSingleton<SyncManager>.Instance.IsSyncPending = false;
            bool allSucceeded = true;
            // The bundle succeeds only if every inner response succeeded. An empty ResponsesList
            // leaves allSucceeded true and counts as success.
            foreach (UserServerMessageResponse userServerMessageResponse in response.ResponsesList)
            {
                if (!userServerMessageResponse.Success)
                {
                    allSucceeded = false;
                }
            }
            if (allSucceeded)
            {
                GenericSingleton<UserDataManager>.Instance.Clean();
                GenericSingleton<SyncManager>.Instance.ClearSync();
                return Promise<UserUpdateBundleResponse>.Resolved(response);
            }
            return Promise<UserUpdateBundleResponse>.Rejected(new Exception("Update bundle response failure"));
        }

        /// <summary>
        /// Acts only when the app was opened from a deep link, and clears that flag so one link
        /// yields one dialog. Each of the three outcomes shows a BonusCouponDialog and then
        /// publishes a CloseGenericWaitingForPayload message.
        /// </summary>
        public static IPromise<UserServerMessageResponse> HandleCampaignBonus(UserServerMessageResponse response)
        {
            BonusCouponDialogPayload bonusCouponDialogPayload = null;
            if (!GenericSingleton<GameProperties>.Instance.IsFromDeepLink)
            {
                // Resolves with null rather than the response when no deep link is pending.
                return Promise<UserServerMessageResponse>.Resolved(null);
            }
            GenericSingleton<GameProperties>.Instance.IsFromDeepLink = false;
            CampaignBonusData campaignBonusData = response.CampaignBonusData;
            // No bonus data gives zero coins with the last flag set. A redeemed coupon sets the
            // third flag instead. Otherwise the coin count is passed with both flags false.
            if (!response.HasCampaignBonusData)
            {
                bonusCouponDialogPayload = new BonusCouponDialogPayload(DialogPriority.High, 0, false, true);
                DialogManager.Instance.ShowNewDialog(bonusCouponDialogPayload);
                Singleton<IMessenger, Messenger>.Default.Publish(new CloseGenericWaitingForPayload(), false);
                return Promise<UserServerMessageResponse>.Resolved(response);
            }
            if (campaignBonusData.Redeemed)
            {
                bonusCouponDialogPayload = new BonusCouponDialogPayload(DialogPriority.High, 0, true, false);
                DialogManager.Instance.ShowNewDialog(bonusCouponDialogPayload);
                Singleton<IMessenger, Messenger>.Default.Publish(new CloseGenericWaitingForPayload(), false);
                return Promise<UserServerMessageResponse>.Resolved(response);
            }
            bonusCouponDialogPayload = new BonusCouponDialogPayload(DialogPriority.High, campaignBonusData.Coins, false, false);
            DialogManager.Instance.ShowNewDialog(bonusCouponDialogPayload);
            Singleton<IMessenger, Messenger>.Default.Publish(new CloseGenericWaitingForPayload(), false);
            return Promise<UserServerMessageResponse>.Resolved(response);
        }

        /// <summary>
        /// Resolves with the response whether or not any offer is shown.
        /// </summary>
        public static IPromise<UserServerMessageResponse> HandleSaleOffers(UserServerMessageResponse response)
        {
            SalesManager salesManager = GenericSingleton<SalesManager>.Instance;
            SpecialOffersManager specialOffersManager = GenericSingleton<SpecialOffersManager>.Instance;
            SaleData.Builder saleBuilder = response.SaleData.ToBuilder();
            saleBuilder.ThemeID = "theme1";
            saleBuilder.StartTime = Helpers.Helpers.GetCurrentTime().AddSeconds(-10d).ToString();
            saleBuilder.EndTime = Helpers.Helpers.GetCurrentTime().AddSeconds(10d).ToString();
            SaleOfferData.Builder offerBuilder = SaleOfferData.DefaultInstance.ToBuilder();
            offerBuilder.Coins = 5000;
            offerBuilder.OldPrice = 499;
            offerBuilder.NewPrice = 374;
            saleBuilder.OffersDataList.Add(offerBuilder.Build());
            offerBuilder.PackageId = "rookie_credit_package";
            saleBuilder.OffersDataList.Add(offerBuilder.Build());
            saleBuilder.OffersDataList.Add(offerBuilder.Build());
            // Both managers receive their data before IsActive is queried, so each check reads
            // what was just stored.
            salesManager.UpdateLocalData(saleBuilder.Build());
            specialOffersManager.UpdateLocalData(response.SpecialOffersDataList);

            // Sale and special offer are checked independently, so one reply can show both.
            if (GenericSingleton<SalesManager>.Instance.IsActive())
            {
                GenericSingleton<SalesManager>.Instance.ShowSaleOffer();
            }
            if (GenericSingleton<SpecialOffersManager>.Instance.IsActive())
            {
                GenericSingleton<SpecialOffersManager>.Instance.ShowSpecialOffer();
            }
            return Promise<UserServerMessageResponse>.Resolved(response);
        }

        /// <summary>
        /// Logs a header line naming the handler, followed by the response text, at Debug level.
        /// </summary>
        private static void LogResponse(string methodName, string response)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Concat(new string[]
			{
				"### RESPONSE ### ",
				methodName,
				"<UserServerMessageResponse> ### RESPONSE ###"
			}));
            stringBuilder.Append(response);
            LogMessage.Log(stringBuilder.ToString(), LogMessage.LogType.Debug);
        }
    }
}
