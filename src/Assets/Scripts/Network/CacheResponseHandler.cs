/*
 * Logs a cache reply and passes its value to the optional callback.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using ProtocolBuffers.Data;
using Google.ProtocolBuffers;
using RSG;
using Assets.Scripts.Managers;
using Assets.Scripts.Infra;

namespace Assets.Scripts.Network
{
    public class CacheResponseHandler
    {
        public static void HandleCacheResponse(Cache response, Action<string> callbackAction)
        {
            LogResponse("HandleCacheResponse", response.ToString());

            // A missing value only logs a warning; the callback is still called with whatever
            // Value returns.
            if (!response.HasValue)
                LogMessage.Log("Cache response value is null", LogMessage.LogType.Warning);

            if(callbackAction != null)
                callbackAction(response.Value);
        }

        /// <summary>
        /// Logs a short info line and the full reply at debug level.
        /// </summary>
        private static void LogResponse(String methodName, String response)
        {
            var responseText = new System.Text.StringBuilder();
            responseText.AppendLine("### RESPONSE ### " + methodName + "<CacheServerMessageResponse> ### RESPONSE ###");
            responseText.Append(response);

            LogMessage.Log("Response received from server: " + methodName, LogMessage.LogType.Info);
            LogMessage.Log(responseText.ToString(), LogMessage.LogType.Debug);
        }
    }
}
