// Plain stand-in for the Facebook Unity SDK (Facebook.Unity.FB): Init reports the SDK initialised; the
// logins sign one local stand-in user in with no dialog (a test's own call, NextLoginForTest, makes the
// next one cancel or fail); FB.API answers the Graph queries the game makes (a picture, a page like);
// GetAppLink answers the link the player or a test gives (none by default); app events and purchases are
// recorded and logged. Callbacks run at once, inside the call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public enum LoginOutcome
        {
            Success,
            Cancel,
            Fail
        }

        /// <summary>An app event or purchase the game reported (a purchase is named fb_mobile_purchase).</summary>
        public sealed class LoggedEvent
        {
            public string Name;
            public float? ValueToSum;
            public string Currency;
            public Dictionary<string, object> Parameters;
        }

        /// <summary>Id of the stand-in user that a login signs in.</summary>
        public static string StandInUserId = "100000000000001";

        /// <summary>How the next login ends; it goes back to Success once used.</summary>
        public static LoginOutcome NextLoginForTest = LoginOutcome.Success;

        /// <summary>Whether the signed-in user likes the page a likes query names.</summary>
        public static bool PageLikedForTest;

        /// <summary>The deep link GetAppLink answers; null answers no link.</summary>
        public static string AppLinkUrl;

        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            Debug.Log("[Facebook stand-in] initialised");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("[Facebook stand-in] logged out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = AnswerGraph(query);
            Debug.Log(string.Format("[Facebook stand-in] Graph {0} {1}: {2}", method, query, result.Error ?? result.RawResult));
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            var raw = new Dictionary<string, object>();
            if (AppLinkUrl != null)
            {
                raw["url"] = AppLinkUrl;
            }
            var result = new StandInResult { Url = AppLinkUrl, RawResult = JsonSerializer.Serialize(raw) };
            Debug.Log("[Facebook stand-in] app link: " + (AppLinkUrl ?? "none"));
            callback(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record(new LoggedEvent { Name = logEvent, ValueToSum = valueToSum, Parameters = parameters });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Record(new LoggedEvent { Name = "fb_mobile_purchase", ValueToSum = logPurchase, Currency = currency, Parameters = parameters });
        }

        private static void Record(LoggedEvent loggedEvent)
        {
            LoggedEvents.Add(loggedEvent);
            var parameters = loggedEvent.Parameters ?? new Dictionary<string, object>();
            Debug.Log(string.Format("[Facebook stand-in] app event {0} value {1} {2} {{{3}}}", loggedEvent.Name, loggedEvent.ValueToSum,
                loggedEvent.Currency, string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var outcome = NextLoginForTest;
            NextLoginForTest = LoginOutcome.Success;
            var result = new StandInResult();

            if (outcome == LoginOutcome.Cancel)
            {
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            else if (outcome == LoginOutcome.Fail)
            {
                result.Error = "Stand-in login failed";
                result.RawResult = "{\"error\":\"Stand-in login failed\"}";
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(StandInUserId);
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "user_id", StandInUserId },
                    { "access_token", "stand-in-token-" + StandInUserId },
                    { "granted_permissions", string.Join(",", permissions) }
                });
            }

            Debug.Log(string.Format("[Facebook stand-in] login ({0}): {1}", string.Join(",", permissions), outcome));
            callback(result);
        }

        /// <summary>
        /// "/{id}/picture[?...&amp;width=W&amp;height=H&amp;type=T]" gives a blank picture of that size;
        /// "/{id}/likes/{page}" gives a data list holding the page if PageLikedForTest, else an empty one.
        /// </summary>
        private static StandInResult AnswerGraph(string query)
        {
            var queryParts = query.Split(new[] { '?' }, 2);
            var path = queryParts[0].Trim('/').Split('/');
            var parameters = new Dictionary<string, string>();
            if (queryParts.Length > 1)
            {
                foreach (var pair in queryParts[1].Split('&'))
                {
                    var keyValue = pair.Split(new[] { '=' }, 2);
                    parameters[keyValue[0]] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty;
                }
            }

            if (!IsLoggedIn)
            {
                return new StandInResult { Error = "An active access token must be used to query information about the current user." };
            }

            if (path.Length == 2 && path[1] == "picture")
            {
                int side;
                switch (parameters.ContainsKey("type") ? parameters["type"] : string.Empty)
                {
                    case "large":
                        side = 200;
                        break;
                    case "normal":
                        side = 100;
                        break;
                    default:
                        side = 50;
                        break;
                }
                int width = parameters.ContainsKey("width") ? int.Parse(parameters["width"]) : side;
                int height = parameters.ContainsKey("height") ? int.Parse(parameters["height"]) : side;
                return new StandInResult
                {
                    Texture = new Texture2D(width, height, TextureFormat.RGB24, false),
                    RawResult = string.Empty,
                    ResultList = new List<object>()
                };
            }

            if (path.Length == 3 && path[1] == "likes")
            {
                var data = new List<object>();
                if (PageLikedForTest)
                {
                    data.Add(new Dictionary<string, object> { { "id", path[2] }, { "name", "Stand-in page " + path[2] } });
                }
                var raw = JsonSerializer.Serialize(new Dictionary<string, object> { { "data", data } });
                return new StandInResult { RawResult = raw, ResultList = data };
            }

            return new StandInResult { Error = "Unsupported get request: " + query };
        }
    }
}
