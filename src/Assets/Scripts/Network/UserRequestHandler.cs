/*
 * Builds protobuf UserMessage requests for login, update, sync, install, bundled updates,
 * special-offer events and user deletion, and posts them through MakeDataRequest to the server's
 * UserMsg or UserMsgBundle endpoint. Every message carries a Command from CreateProtoCommand,
 * which reads uid and sid from the shared UserDataManager user. The promise-returning methods pass
 * the server reply to the matching UserResponseHandler method. The void methods fire the request
 * and drop its promise. Update, sync and bundle requests first stamp the user's LastUpdateTime
 * from server time and save it, so the user sent carries that stamp.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using static ProtocolBuffers.Data.Enums.Types;

namespace Assets.Scripts.Network
{
    public class UserRequestHandler : BaseRequestHandler
    {
        public static IPromise<UserServerMessageResponse> HandleLoginRequest()
        {
            // Offline is reported as a rejected promise rather than a thrown exception, so callers
            // handle it in the same chain as network errors.
            if (!NetworkConnection.CheckConnection())
            {
                return Promise<UserServerMessageResponse>.Rejected(new Exception("Login request failure: No connection"));
            }

            var userMessageBuilder = UserMessage.CreateBuilder();
            userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.LOGIN));
            userMessageBuilder.SetUser(UserDataManager.Instance.User);
            // Login sends the full current user plus the deep-link flag; no reason field is set.
            userMessageBuilder.SetIsReferredFromCampaign(GameProperties.Instance.IsFromDeepLink);

            var userMessage = userMessageBuilder.Build();
            var url = ServerAddress + "UserMsg";

            LogRequest("HandleLoginRequest", userMessage.ToString(), url);

            // The raw reply goes through HandleLoginResponse, and its outcome becomes the promise
            // callers receive.
            return MakeDataRequest<UserMessage, UserServerMessageResponse>(url, userMessage).Then(result =>
            {
                return UserResponseHandler.HandleLoginResponse(result);
            });
        }


        /// <summary>
        /// Callers may pass a builder with extra fields already filled; its Cmd, User and Reason
        /// are overwritten below, and null means a fresh builder.
        /// </summary>
        public static IPromise<UserServerMessageResponse> HandleUpdateRequest(
            UserMessage.Types.Reason reason, UserMessage.Builder userMessageBuilder = null
        )
        {
            if (!NetworkConnection.CheckConnection())
            {
                return Promise<UserServerMessageResponse>.Rejected(new Exception("Update request failure: No connection"));
            }

            if (userMessageBuilder == null)
            {
                userMessageBuilder = UserMessage.CreateBuilder();
            }

            // The timestamp is stored and saved before SetUser, so the sent user and the local
            // save agree even if the request later fails.
            UserDataManager.Instance.User.LastUpdateTime = Helpers.Helpers.ConvertDateTime(NetworkConnection.CurrentServerTime);
            UserDataManager.Instance.Save();

            userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.UPDATE));
            userMessageBuilder.SetUser(UserDataManager.Instance.User);

            // COLLECTCAMPAIGNBONUS is never sent as a reason. It instead marks the message as
            // campaign-referred with the deep-link URL, and the reason goes out as OTHER.
            if (reason == UserMessage.Types.Reason.COLLECTCAMPAIGNBONUS)
            {
                userMessageBuilder.SetIsReferredFromCampaign(true);
                userMessageBuilder.SetBrowserURL(GameProperties.Instance.DeepLinkUrl);
                reason = UserMessage.Types.Reason.OTHER;
            }

            userMessageBuilder.SetReason(reason);
            

            UserMessage userMessage = userMessageBuilder.Build();
            string url = ServerAddress + "UserMsg";

            LogRequest("HandleUpdateRequest", userMessage.ToString(), url);

            return MakeDataRequest<UserMessage, UserServerMessageResponse>(url, userMessage).Then(result =>
            {
                return UserResponseHandler.HandleUpdateResponse(result);
            });
        }


        public static IPromise<UserServerMessageResponse> HandleSyncRequest(bool isInitialSync)
        {
            if (!NetworkConnection.CheckConnection())
            {
                return Promise<UserServerMessageResponse>.Rejected(new Exception("Sync request failure: No connection"));
            }

            // A sync already pending makes this call resolve at once with null, so callers of
            // HandleSyncRequest must accept a null response. This method sets the flag but does
            // not clear it.
            if (SyncManager.Instance.IsSyncPending)
            {
                return Promise<UserServerMessageResponse>.Resolved(null);
            }
            SyncManager.Instance.IsSyncPending = true;

            var userMessageBuilder = UserMessage.CreateBuilder();

            UserDataManager.Instance.User.LastUpdateTime = Helpers.Helpers.ConvertDateTime(NetworkConnection.CurrentServerTime);
            UserDataManager.Instance.Save();

            // Sync sends only the command and the SYNC reason, with no user attached;
            // isInitialSync is used only by the response handler.
            userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.GETUSERDATA));
            userMessageBuilder.SetReason(UserMessage.Types.Reason.SYNC);

            UserMessage userMessage = userMessageBuilder.Build();
            string url = ServerAddress + "UserMsg";

            LogRequest("HandleSyncRequest", userMessage.ToString(), url);

            return MakeDataRequest<UserMessage, UserServerMessageResponse>(url, userMessage).Then(result =>
            {
                return UserResponseHandler.HandleSyncResponse(result, isInitialSync);
            });
        }


        public static IPromise<UserServerMessageResponse> HandleInstallRequest()
        {
            if (!NetworkConnection.CheckConnection())
            {
                return Promise<UserServerMessageResponse>.Rejected(new Exception("Install request failure: No connection"));
            }

            var userMessageBuilder = UserMessage.CreateBuilder();
            // Install sends the current user with no reason and no deep-link fields.
            userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.INSTALL));
            userMessageBuilder.SetUser(UserDataManager.Instance.User);


            UserMessage userMessage = userMessageBuilder.Build();
            string url = ServerAddress + "UserMsg";

            LogRequest("HandleInstallRequest", userMessage.ToString(), url);

            return MakeDataRequest<UserMessage, UserServerMessageResponse>(url, userMessage).Then(result =>
            {
                return UserResponseHandler.HandleInstallResponse(result);
            });
        }


        public static IPromise<UserUpdateBundleResponse> HandleUpdateBundleRequest(UserMessage.Builder[] messages = null)
        {
            if (!NetworkConnection.CheckConnection())
            {
                return Promise<UserUpdateBundleResponse>.Rejected(new Exception("Update bundle failure: No connection"));
            }

            var userUpdateBundleMessageBuilder = UserUpdateBundleMessage.CreateBuilder();
            // One millisecond, added per bundled message to keep their timestamps distinct and
            // increasing.
            var interval = new TimeSpan(0, 0, 0, 0, 1);

            // The saved LastUpdateTime is server time T. The loop below advances only the
            // in-memory copy, with no further save.
            UserDataManager.Instance.User.LastUpdateTime = Helpers.Helpers.ConvertDateTime(NetworkConnection.CurrentServerTime);
            UserDataManager.Instance.Save();

            // Each supplied builder becomes an UPDATE message. Its own Cmd and User are
            // overwritten, while any reason it carries is kept.
            if (messages != null)
            {
                foreach (UserMessage.Builder msg in messages)
                {
                    msg.SetCmd(CreateProtoCommand(CommandType.UPDATE));

                    // Worked example: with T = 12:00:00.000 and three builders, the messages carry
                    // 12:00:00.001, .002 and .003, and the in-memory user ends at .003.
                    DateTime updateTime = Helpers.Helpers.ConvertDateTime(UserDataManager.Instance.User.LastUpdateTime);
                    updateTime += interval;

                    UserDataManager.Instance.User.LastUpdateTime = Helpers.Helpers.ConvertDateTime(updateTime);

                    msg.SetUser(UserDataManager.Instance.User);
                    msg.SetIsReferredFromCampaign(GameProperties.Instance.IsFromDeepLink);

                    // The browser URL is added only when the app was opened from a deep link; the
                    // flag itself is always set.
                    if (GameProperties.Instance.IsFromDeepLink)
                    {
                        msg.SetBrowserURL(GameProperties.Instance.DeepLinkUrl);
                    }

                    UserMessage userMessage = msg.Build();
                    userUpdateBundleMessageBuilder.AddMessages(userMessage);
                }
            }
            else
            {
                // With no builders, the bundle holds exactly one plain UPDATE message with no
                // reason and the current LastUpdateTime T.
                var userMessageBuilder = UserMessage.CreateBuilder();
                userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.UPDATE));
                userMessageBuilder.SetUser(UserDataManager.Instance.User);
                userMessageBuilder.SetIsReferredFromCampaign(GameProperties.Instance.IsFromDeepLink);

                if (GameProperties.Instance.IsFromDeepLink)
                {
                    userMessageBuilder.SetBrowserURL(GameProperties.Instance.DeepLinkUrl);
                }

                UserMessage userMessage = userMessageBuilder.Build();
                userUpdateBundleMessageBuilder.AddMessages(userMessage);
            }

            UserUpdateBundleMessage userUpdateBundleMessage = userUpdateBundleMessageBuilder.Build();
            string url = ServerAddress + "UserMsgBundle";

            LogRequest("HandleUpdateBundleRequest", userUpdateBundleMessage.ToString(), url);

            // Bundles use their own endpoint and response type; HandleUpdateBundleResponse
            // processes the reply.
            return MakeDataRequest<UserUpdateBundleMessage, UserUpdateBundleResponse>(url, userUpdateBundleMessage).Then(result =>
            {
                return UserResponseHandler.HandleUpdateBundleResponse(result);
            });
        }


        public static void HandleSpecialOfferOpenedRequest(List<SpecialOfferData.Builder> specialOfferData)
        {
            // Gated on the offers data being valid instead of on connectivity, so this request is
            // attempted even when offline.
            if (!SpecialOffersManager.Instance.IsDataValid())
            {
                return;
            }

            var userMessageBuilder = UserMessage.CreateBuilder();
            userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.SPECIALOFFERSOPENED));
            userMessageBuilder.SetUser(UserDataManager.Instance.User);

            // An empty list still sends a message, just with no offer entries.
            foreach (SpecialOfferData.Builder sod in specialOfferData)
            {
                userMessageBuilder.AddSpecialOfferData(sod);
            }

            UserMessage userMessage = userMessageBuilder.Build();
            string url = ServerAddress + "UserMsg";

            LogRequest("HandleSpecialOfferOpenedRequest", userMessage.ToString(), url);

            // The returned promise is discarded, so neither the reply nor any failure is observed
            // here.
            MakeDataRequest<UserMessage, UserServerMessageResponse>(url, userMessage);
        }


        public static void HandleSpecialOfferRedeemedRequest(SpecialOfferData.Builder specialOfferData)
        {
            if (!SpecialOffersManager.Instance.IsDataValid())
            {
                return;
            }

            var userMessageBuilder = UserMessage.CreateBuilder();
            userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.SPECIALOFFERREDEEMED));
            userMessageBuilder.SetUser(UserDataManager.Instance.User);
            // Exactly one offer is sent per redeem call.
            userMessageBuilder.AddSpecialOfferData(specialOfferData);

            UserMessage userMessage = userMessageBuilder.Build();
            string url = ServerAddress + "UserMsg";

            LogRequest("HandleSpecialOfferRedeemedRequest", userMessage.ToString(), url);

            // As with the opened event, this is fire-and-forget: no response handler runs.
            MakeDataRequest<UserMessage, UserServerMessageResponse>(url, userMessage);
        }


        public static void HandleDeleteUserRequest(User.Builder user = null)
        {
            // Offline calls return silently; nothing is queued or retried.
            if (!NetworkConnection.CheckConnection())
            {
                return;
            }

            var userMessageBuilder = UserMessage.CreateBuilder();
            userMessageBuilder.SetCmd(CreateProtoCommand(CommandType.DELETEUSER));

            // Deletes the current user by default, or another user whose builder the caller
            // supplies.
            if (user == null)
            {
                userMessageBuilder.SetUser(UserDataManager.Instance.User);
            }
            else
            {
                userMessageBuilder.SetUser(user);
            }

            UserMessage userMessage = userMessageBuilder.Build();
            string url = ServerAddress + "UserMsg";

            LogRequest("HandleDeleteUserRequest", userMessage.ToString(), url);

            // The result is discarded, so local user data is not changed by this method.
            MakeDataRequest<UserMessage, UserServerMessageResponse>(url, userMessage);
        }


        /// <summary>
        /// Uid and sid are read from the current user at call time. During login they are whatever
        /// the user held before the server replies.
        /// </summary>
        private static Command CreateProtoCommand(CommandType commandType)
        {
            var commandBuilder = Command.CreateBuilder();
            commandBuilder.SetType(commandType);

            commandBuilder.SetUid(UserDataManager.Instance.User.Uid);
            commandBuilder.SetSid(UserDataManager.Instance.User.Sid);
            // The platform value comes from the shared helper, so every request type reports the
            // same platform.
            commandBuilder.SetPlatform(Helpers.Helpers.GetPlatformForProto());

            return commandBuilder.Build();
        }
    }
}
