/*
 * Sends a cache command for the current user to the CacheApi endpoint and hands the returned value
 * to a callback. Actions that write a value are refused locally when none is given. Other requests
 * build a Cache message carrying the user's Uid and Sid, post it through MakeDataRequest, and pass
 * the reply to CacheResponseHandler.
 */
using System;
using ProtocolBuffers.Data;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Serialization;
using RSG;
using Assets.Scripts.Managers;

namespace Assets.Scripts.Network
{
    public class CacheRequestHandler : BaseRequestHandler
    {
        /// <summary>
        /// Any value-writing action with a null or empty value is logged and dropped without
        /// calling the callback.
        /// </summary>
        public static void HandleCacheRequest(Cache.Types.Action action, string key, string value = "", int expire = 0, Action<string> callbackAction = null)
        {
            switch (action)
            {
                case Cache.Types.Action.SET:
                case Cache.Types.Action.MOD:
                case Cache.Types.Action.APPEND:
                case Cache.Types.Action.PREPEND:
                    if(String.IsNullOrEmpty(value))
                    {
                        LogMessage.Log(String.Format("Value cannot be null when trying to {0}", action), LogMessage.LogType.Error);
                        return;
                    }

                    break;
            }

            var cacheParam = Cache.CreateBuilder();
                    
            cacheParam.SetUid(UserDataManager.Instance.User.Uid);
            cacheParam.SetSid(UserDataManager.Instance.User.Sid);
            cacheParam.SetAction(action);
            cacheParam.SetExpire(expire);
            cacheParam.SetKey(key);
            if (!String.IsNullOrEmpty(value))
            {
                // MOD sends the value as an integer, so it must be numeric text; Convert.ToInt32
                // throws otherwise.
                if(action == Cache.Types.Action.MOD)
                    cacheParam.SetMod(Convert.ToInt32(value));
                else
                    cacheParam.SetValue(value);
            }

            Cache cache = cacheParam.Build();

            String url = ServerAddress + "CacheApi";

            LogRequest("HandleCacheRequest", cache.ToString(), url);

            MakeDataRequest<Cache, Cache>(url, cache).Then((result) =>
            {
                CacheResponseHandler.HandleCacheResponse(result, callbackAction);
            }).Catch(exception =>
            {
                // A failed request (network error, timeout or bad reply) still calls back, with null.
                if (callbackAction != null)
                    callbackAction(null);
            });
        }

        /// <summary>
        /// The number is turned into text, so a value of 0 becomes "0" and passes the non-empty
        /// check.
        /// </summary>
        public static void HandleCacheRequest(Cache.Types.Action action, string key, int value = 0, int expire = 0, Action<string> callbackAction = null)
        {
            HandleCacheRequest(action, key, value.ToString(), expire, callbackAction);
        }
    }
}
