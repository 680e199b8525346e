/*
 * Shared HTTP layer for server calls. It picks a base address by build role, posts a protocol
 * buffer message, and parses the reply into the expected message type as a promise. It also writes
 * debug logs for outgoing requests. Request handlers inherit these static members.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using ProtocolBuffers.Data;
using Google.ProtocolBuffers;
using UnityEngine;
using RSG;
using Assets.Scripts.Managers;
using Assets.Scripts.Infra;
using Assets.Scripts.Helpers;

namespace Assets.Scripts.Network
{
    public class BaseRequestHandler
    {
        /// <summary>
        /// Admin builds use the address from local settings when one is set, else a fixed address.
        /// All other builds use a fixed address.
        /// </summary>
        public static String ServerAddress
        {
            get
            {
                if (Helpers.Helpers.IsAdmin())
                {
                    if (!String.IsNullOrEmpty(GenericSingleton<LocalSettingsManager>.Instance.LocalData.RemoteServerAddress))
                        return GenericSingleton<LocalSettingsManager>.Instance.LocalData.RemoteServerAddress;

                    return "http://10.0.0.231:8080/VegasSlots/";
                }
                else
                {
                    return "http://sc10.slots-server.example:8080/VegasSlots/";
                }
            }
        }

        /// <summary>
        /// Posts the serialised message as an octet stream and resolves with the reply parsed as
        /// TResponse. The timeout is handed to AsPromise.
        /// </summary>
        public static IPromise<TResponse> MakeDataRequest<TRequest, TResponse>(String url, TRequest param, float timeout = 20f)
            where TRequest : IMessageLite
            where TResponse : IMessageLite
        {
            byte[] buffer = param.ToByteArray();

            var requestHeaders = new Dictionary<String, String>();
            requestHeaders.Add("Content-type", "application/octet-stream");

            WWW www = new WWW(url, buffer, requestHeaders);
            return www.AsPromise(timeout).Then<TResponse>((result) =>
            {
                // The response type is known only as a type parameter, so parsing goes through the
                // builder of its default instance.
                IMessageLite defaultInstance = MessageUtil.GetDefaultMessage(typeof(TResponse));
                IBuilderLite builder = defaultInstance.WeakCreateBuilderForType();

                var input = CodedInputStream.CreateInstance(result.bytes);
                input.CheckLastTagWas(0);

                // WeakBuildPartial builds without checking required fields, so a reply that lacks
                // them still resolves.
                return (TResponse) builder.WeakMergeFrom(input).WeakBuildPartial();
            });
        }

        /// <summary>
        /// Writes the method name, URL and message text as one debug entry.
        /// </summary>
        public static void LogRequest(String methodName, String request, String url)
        {
            StringBuilder message = new StringBuilder();
            message.AppendLine("### REQUEST ### " + methodName + " ### REQUEST ###");
            message.AppendLine("~~~ URL ~~~ " + url + " ~~~ URL ~~~");
            message.Append(request);

            LogMessage.Log(message.ToString(), LogMessage.LogType.Debug);
        }
    }
}
