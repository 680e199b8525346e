/*
 * Wraps the Facebook Unity SDK in a singleton that handles lazy initialization, read-permission
 * login, profile picture fetching, a page-like check, purchase and app events, and app-link
 * lookup. Work that needs the SDK is queued with Then on one shared promise, and InitFBIfNeeded
 * starts FB.Init. OnInit resolves that promise, and the queued work then runs. Login outcomes set
 * the guest flag on UserDataManager, and success requests a 128x128 profile picture. Picture
 * changes are announced with a UserPictureUpdatedPayload message. Each callback kind is held in a
 * single field, so a response invokes whichever callback of that kind was stored last.
 */
using System;
using System.Collections.Generic;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.MessengerPayloads;
using Facebook.Unity;
using RSG;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Extensions;
using BRIRENEX.Common.Messaging;
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public class FacebookHelper : GenericSingleton<FacebookHelper>
    {
        /// <summary>
        /// Graph API path segments and permission names used to build requests and login calls.
        /// "me" lets the Graph API resolve the logged-in user.
        /// </summary>
        private const string ProfilePictureRequest = "picture";
        private const string UserLikesRequest = "likes";
        private const string PublicProfilePermission = "public_profile";
        private const string UserEmailPermission = "email";
        private const string UserFriendsPermission = "user_friends";
        private const string UserLikesPermission = "user_likes";
        private const string PublishActionsPermission = "publish_actions";
        private const string CurrentUserId = "me";
        private const string Redirect = "redirect=false";
        private const string AppPageId = "YOUR_FACEBOOK_PAGE_ID";
        private const string FacebookUrl = "http://www.facebook.com/";

        /// <summary>
        /// Written by GetUserProfilePictureAction and invoked by OnProfilePictureResult. All
        /// picture requests share this one slot.
        /// </summary>
        private Action<Sprite> _profilePictureCallback;
        /// <summary>
        /// Written by Login. OnLogin calls it with the login result. LoginAction and the offline
        /// branch of Login call it with null.
        /// </summary>
        private Action<ILoginResult> _onFacebookLoginCompleteAction;
        /// <summary>
        /// Written by UserLikedUs and invoked either there (not logged in) or by
        /// GetPageLikeCallback.
        /// </summary>
        private Action<bool> _onGetPageLikeAction;
        /// <summary>
        /// Resolved by OnInit. With RSG promises, a Then handler added before resolution runs when
        /// the promise resolves, and one added afterwards runs at once.
        /// </summary>
        private Promise _initPromise = new Promise();
        /// <summary>
        /// Set just before FB.Init is called and never cleared here. While the first init is
        /// pending, it stops InitFBIfNeeded from starting a second one.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Last sprite produced by a picture request made through GetUserProfilePicture. It is null
        /// after a failed request, logout or failed login.
        /// </summary>
        public Sprite ProfilePicture;

        /// <summary>
        /// Asks for a preset picture type with no explicit size. For example, Large for "me" builds
        /// "/me/picture?g&amp;type=large". Whatever the outcome, the sprite or null is stored and
        /// then published.
        /// </summary>
        public void GetUserProfilePicture(FacebookPictureType type, string userId = CurrentUserId)
        {
            this.GetUserProfilePictureAction(sprite =>
            {
                this.ProfilePicture = sprite;
                Messenger.Default.Publish<UserPictureUpdatedPayload>(new UserPictureUpdatedPayload());
            }, userId, type);
        }

        /// <summary>
        /// Always asks for type Large together with the given size. For example, 128 by 128 builds
        /// "/me/picture?g&amp;width=128&amp;height=128&amp;type=large".
        /// </summary>
        public void GetUserProfilePicture(int width, int height, string userId = CurrentUserId)
        {
            this.GetUserProfilePictureAction(sprite =>
            {
                this.ProfilePicture = sprite;
                Messenger.Default.Publish<UserPictureUpdatedPayload>(new UserPictureUpdatedPayload());
            }, userId, FacebookPictureType.Large, width, height);
        }

        /// <summary>
        /// When not logged in, reports false without any request. Otherwise it queries the user's
        /// likes for the app page, and GetPageLikeCallback reports the answer through the stored
        /// callback.
        /// </summary>
        public void UserLikedUs(Action<bool> callbackAction, string userId = CurrentUserId)
        {
            this._onGetPageLikeAction = callbackAction;

            if (!FB.IsLoggedIn)
            {
                this._onGetPageLikeAction(false);
                return;
            }

            var url = string.Format("/{0}/{1}/{2}", userId, UserLikesRequest, AppPageId);
            FB.API(url, HttpMethod.GET, this.GetPageLikeCallback);
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// A null callback is replaced by LoginDefaultCallback, so later code can invoke the stored
        /// callback without a null check. When verifyConnection is set and the device is offline,
        /// an error dialog is shown and the callback gets null without initializing the SDK.
        /// </summary>
        public void Login(Action<ILoginResult> callbackAction, bool verifyConnection = true)
        {
            if (callbackAction == null)
            {
                this._onFacebookLoginCompleteAction = LoginDefaultCallback;
            }
            else
            {
                this._onFacebookLoginCompleteAction = callbackAction;
            }

            if (verifyConnection)
            {
                Helpers.VerifyConnectivity(() =>
                {
                    // The login step is queued first and then init is started. If init has already
                    // completed, the queued step runs at once.
                    this._initPromise.Then(() =>
                    {
                        this.LoginAction();
                    });
                    this.InitFBIfNeeded();
                },
                    () =>
                    {
                        DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Connection Error"));
                        this._onFacebookLoginCompleteAction(null);
                    });
            }
            else
            {
                this._initPromise.Then(() =>
                {
                    this.LoginAction();
                });
                this.InitFBIfNeeded();
            }
        }

        /// <summary>
        /// Resets local state even when already logged out: guest mode, no picture, and a message
        /// so listeners drop the old picture.
        /// </summary>
        public void Logout()
        {
            if (FB.IsLoggedIn)
            {
                LogMessage.Log("Logging out from FB...");
                FB.LogOut();
            }
            else
            {
                LogMessage.Log("Already logged out from FB", LogMessage.LogType.Debug);
            }
            UserDataManager.Instance.IsGuest = true;
            this.ProfilePicture = null;

            Messenger.Default.Publish<UserPictureUpdatedPayload>(new UserPictureUpdatedPayload());
        }

        public void OpenFacebookPage()
        {
            // The page address is the base URL followed by the page id, handed to the platform to
            // open.
            var url = FacebookUrl + AppPageId;
            Application.OpenURL(url);
        }

        /// <summary>
        /// Sends the purchase event.
        /// The method invokes the init delegate before the actual report,
        /// to guarantee it has been done (both inits are asynchronous).
        /// </summary>
        /// <param name="amount">Amount.</param>
        /// <param name="currency">Currency.</param>
        /// <param name="parameters">Additional paramter list.</param>
        public void SendPurchaseEvent(float amount, string currency, Dictionary<string, object> parameters = null)
        {
            this._initPromise.Then(() =>
            {
                FB.LogPurchase(amount, currency, parameters);
            });
            this.InitFBIfNeeded();
        }
        
        /// <summary>
        /// Uses the same queue-then-init pattern as SendPurchaseEvent, so events logged before init
        /// completes are held by the promise until OnInit resolves it.
        /// </summary>
        public void SendAppEvent(string eventName, float valueToSum, Dictionary<string, object> parameters = null)
        {
            this._initPromise.Then(() =>
            {
                FB.LogAppEvent(eventName, valueToSum, parameters);
            });
            this.InitFBIfNeeded();
        }
        #region Deep Linking

        /// <summary>
        /// Offline, the callback gets null at once. Online, the app-link URL is passed on once init
        /// resolves, and a rejected chain also ends in null.
        /// </summary>
        public void InitializeDeepLinking(Action<string> onDeeplink)
        {
            bool isConnected = NetworkConnection.CheckConnection();
            if (!isConnected)
            {
                onDeeplink(null);
            }
            else
            {
                this.InitFBIfNeeded();
                this._initPromise.Then(() => 
                {
                    FB.GetAppLink(fbResult => 
                    {
                        onDeeplink(fbResult.Url);
                    });
                })
                .Catch(ex => 
                {
                    onDeeplink(null);
                });
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Skips init when the SDK reports it is initialized or when a call is already pending.
        /// OnHideUnity is handed to the SDK as its visibility callback.
        /// </summary>
        private void InitFBIfNeeded()
        {
            if (!FB.IsInitialized && !this._initializing)
            {
                this._initializing = true;
                FB.Init(this.OnInit, this.OnHideUnity);
            }
        }

        private void OnInit()
        {
            this._initPromise.Resolve();
        }

        /// <summary>
        /// Builds the picture path and adds a query only for the parts given. Zero width or height
        /// and type None are left out, so with all defaults the path is just "/me/picture".
        /// </summary>
        private void GetUserProfilePictureAction(Action<Sprite> callback, string userId, FacebookPictureType type = FacebookPictureType.None, int width = 0, int height = 0)
        {
            var url = string.Format("/{0}/{1}", userId, ProfilePictureRequest);

            var widthRequest = width == 0 ? string.Empty : "&width=" + width;
            var heightRequest = height == 0 ? string.Empty : "&height=" + height;
            var typeRequest = type == FacebookPictureType.None ? string.Empty : "&type=" + type.ToString().ToLower();

            if (widthRequest != string.Empty || heightRequest != string.Empty || typeRequest != string.Empty)
            {
                url += "?g" + widthRequest + heightRequest + typeRequest;
            }
            // The callback is stored before the request is sent, so the response finds the current
            // callback.
            this._profilePictureCallback = callback;
            FB.API(url, HttpMethod.GET, this.OnProfilePictureResult);
        }

        /// <summary>
        /// The callback is invoked on every path. A failed request, a missing texture or an
        /// exception from Sprite.Create all pass null, so listeners are still told.
        /// </summary>
        private void OnProfilePictureResult(IGraphResult result)
        {
            Sprite pictureSprite = null;

            if (!string.IsNullOrEmpty(result.Error) || result.Texture == null)
            {
                LogMessage.Log("Failed to get FB profile picture. Reason:\n" + result.Error, LogMessage.LogType.Error);
            }
            else
            {
                try
                {
                    // The rect is the whole texture, whatever size was requested. If creation
                    // throws, the sprite stays null.
                    pictureSprite = Sprite.Create(result.Texture, new Rect(0f, 0f, result.Texture.width, result.Texture.height), Vector2.zero);
                }
                catch (Exception ex)
                {
                    LogMessage.LogCaughtException(string.Format("Failed to create a sprite for FB profile picture. Reason:\n{0}", ex.Message), ex.StackTrace);
                }
            }

            this._profilePictureCallback(pictureSprite);
        }

        private void OnHideUnity(bool isGameShown)
        {
            LogMessage.Log("Is game showing? " + isGameShown, LogMessage.LogType.Debug);
        }

        /// <summary>
        /// When a session already exists, success handling runs directly and the callback gets null
        /// instead of a login result. Otherwise the user is asked for the four read permissions,
        /// and OnLogin handles the reply.
        /// </summary>
        private void LoginAction()
        {
            if (!FB.IsLoggedIn)
            {
                List<string> perms = new List<string>();
                perms.Add(PublicProfilePermission);
                perms.Add(UserEmailPermission);
                perms.Add(UserFriendsPermission);
                perms.Add(UserLikesPermission);
                FB.LogInWithReadPermissions(perms, this.OnLogin);
            }
            else
            {
                this.OnLoginSuccess();
                this._onFacebookLoginCompleteAction(null);
            }
        }

        /// <summary>
        /// Requests publish permission and routes the reply through the same OnLogin handling and
        /// stored callback as a read login.
        /// </summary>
        private void LoginActionForPublish()
        {
            var perms = new List<string>()
            {
                PublishActionsPermission
            };
            FB.LogInWithPublishPermissions(perms, OnLogin);
        }

        /// <summary>
        /// Has three outcomes. An error string means failure plus a dialog. No error but no session
        /// is treated as a cancel, with failure handling and no dialog. Anything else is success.
        /// The stored callback gets the raw result in every case.
        /// </summary>
        void OnLogin(ILoginResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                LogMessage.Log("FB login error response:\n" + result.Error, LogMessage.LogType.Error);
                this.OnLoginFailed();
                DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Could not connect to Facebook"));
            }
            else if (!FB.IsLoggedIn)
            {
                LogMessage.Log("FB login cancelled by player");
                this.OnLoginFailed();
            }
            else
            {
                LogMessage.Log("FB login was successful!", LogMessage.LogType.Info);
                this.OnLoginSuccess();
            }

            this._onFacebookLoginCompleteAction(result);
        }

        /// <summary>
        /// The picture request is only sent here. The sprite is stored later, when
        /// OnProfilePictureResult runs.
        /// </summary>
        private void OnLoginSuccess()
        {
            UserDataManager.Instance.IsGuest = false;
            // OnProfilePictureResult makes the sprite from the whole picture, whatever its size.
            GetUserProfilePicture(128, 128, CurrentUserId);
            UserDataManager.Instance.OnFacebookLogin();
        }

        /// <summary>
        /// Applies the same state reset as Logout but does not call FB.LogOut.
        /// </summary>
        private void OnLoginFailed()
        {
            UserDataManager.Instance.IsGuest = true;
            this.ProfilePicture = null;
            Messenger.Default.Publish<UserPictureUpdatedPayload>(new UserPictureUpdatedPayload());
        }

        private void LoginDefaultCallback(ILoginResult result)
        {
            LogMessage.Log("Default login callback", LogMessage.LogType.Debug);
        }

        /// <summary>
        /// A non-empty result list is taken to mean the user likes the page, and an empty one means
        /// not.
        /// </summary>
        private void GetPageLikeCallback(IGraphResult result)
        {
            LogMessage.Log("Page like result: " + result.RawResult, LogMessage.LogType.Debug);

            if (result.ResultList.Count > 0)
            {
                this._onGetPageLikeAction(true);
            }
            else
            {
                this._onGetPageLikeAction(false);
            }
        }

        #endregion
    }
}
