/*
 * Requests game properties from the server. Without a connection the promise is rejected at once.
 * Otherwise a GameMessage with the current time and a NONE command is posted to GameMsg with a
 * timeout of 10. GameResponseHandler then checks and stores the reply.
 */
using System;
using ProtocolBuffers.Data;
using Google.ProtocolBuffers;
using RSG;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers;
using Assets.Scripts.Infra;

namespace Assets.Scripts.Network
{
    public class GameRequestHandler : BaseRequestHandler
    {
        public static IPromise<GameServerMessageResponse> HandleGamePropertiesRequest()
        {
            if(!NetworkConnection.CheckConnection())
                return Promise<GameServerMessageResponse>.Rejected(new Exception("Game data request failure: No connection"));

            var gameParam = GameMessage.CreateBuilder();

            gameParam.SetTime(Helpers.Helpers.ConvertDateTime(Helpers.Helpers.GetCurrentTime()));
            gameParam.SetCmd(CreateProtoCommand(Enums.Types.CommandType.NONE));

            GameMessage game = gameParam.Build();
            String url = ServerAddress + "GameMsg";

            LogRequest("HandleGamePropertiesRequest", game.ToString(), url);

            // The returned promise follows GameResponseHandler's promise, so an unsuccessful reply
            // also rejects it.
            return MakeDataRequest<GameMessage, GameServerMessageResponse>(url, game, 10f).Then((result) =>
            {
                return GameResponseHandler.HandleGameResponse(result);
            });
        }

        /// <summary>
        /// Wraps the command type with the platform and the client game version from settings.
        /// </summary>
        private static Command CreateProtoCommand(Enums.Types.CommandType commandType)
        {
            var cmdParam = Command.CreateBuilder();
            
            cmdParam.SetType(commandType);
            cmdParam.SetPlatform(Helpers.Helpers.GetPlatformForProto());
            cmdParam.SetClientVersion(GenericSingleton<GameProperties>.Instance.Settings.GameVersion);

            return cmdParam.Build();
        }
    }
}
