/*
 * Checks a game properties reply and, on success, stores its game data in GameProperties, where
 * bonus and progression code read it.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using ProtocolBuffers.Data;
using Google.ProtocolBuffers;
using RSG;
using UnityEngine;
using Assets.Scripts.Managers;
using Assets.Scripts.Infra;
using Assets.Scripts.Helpers;

namespace Assets.Scripts.Network
{
    public class GameResponseHandler
    {
        public static IPromise<GameServerMessageResponse> HandleGameResponse(GameServerMessageResponse response)
        {
            LogResponse("HandleGameResponse", response.ToString());

            // An unsuccessful reply rejects without touching the stored game data.
            if (!response.Success)
                return Promise<GameServerMessageResponse>.Rejected(new Exception("Game data response failure"));
                
            // The shared game data is replaced before resolving, so code chained after the promise
            // sees the new values.
            GenericSingleton<GameProperties>.Instance.GameData = response.Game;
            return Promise<GameServerMessageResponse>.Resolved(response);
        }
            
        private static void LogResponse(String methodName, String response)
        {
            var responseText = new System.Text.StringBuilder();
            responseText.AppendLine("### RESPONSE ### " + methodName + "<GameServerMessageResponse> ### RESPONSE ###");
            responseText.Append(response);

            LogMessage.Log("Response received from server: " + methodName, LogMessage.LogType.Info);
            LogMessage.Log(responseText.ToString(), LogMessage.LogType.Debug);
        }
    }
}
