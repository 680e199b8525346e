/*
 * Runs an HttpListener on this device's IP address and the configured port, and passes each
 * request's path and a writer over its response to Handler. StartServer registers the prefix,
 * starts listening and waits for one request. Each callback handles that request and then waits
 * for the next, so requests are accepted one after another. StopServer, which also runs from
 * OnDestroy, closes the listener and clears IsRunning, so pending callbacks return without
 * handling anything.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

namespace Assets.Scripts.WebServer
{
    public class ServerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The port text goes into the listener prefix as is, so it must form a valid URL port.
        /// </summary>
        public string Port = "8080";
        public HttpRequestHandlerBehaviour Handler;

        private HttpListener _listener;

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Handler must be assigned first. When HttpListener is unsupported, the whole GameObject
        /// is destroyed.
        /// </summary>
        public void StartServer()
        {
            try
            {
                if (Handler == null)
                {
                    LogMessage.Log("[Web Server] ServerBehaviour: Handler isn't setted.", LogMessage.LogType.Error);
                    return;
                }

                if (!HttpListener.IsSupported)
                {
                    LogMessage.Log("[Web Server] Http listener isn't supported", LogMessage.LogType.Error);
                    Destroy(gameObject);
                    return;
                }

                // The prefix uses the device's network IP rather than localhost, so the listener
                // answers requests addressed to that IP and port.
                var ip = UnityEngine.Network.player.ipAddress;
                var webPage = string.Format("http://{0}:{1}/", ip, Port);

                _listener = new HttpListener();
                _listener.Prefixes.Add(webPage);
                _listener.Start();

                LogMessage.Log("[Web Server] Server started on: " + webPage, LogMessage.LogType.Debug);

                // Set before the first BeginGetContext so that the first callback does not return
                // early.
                IsRunning = true;
                _listener.BeginGetContext(HttpAsyncCallbackHandler, _listener);
            }
            catch (Exception ex)
            {
                LogMessage.LogCaughtException(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing when StartServer never created a listener.
        /// </summary>
        public void StopServer()
        {
            try
            {
                if (_listener != null)
                {
                    _listener.Close();
                    ((IDisposable) _listener).Dispose();
                    IsRunning = false;
                    LogMessage.Log("[Web Server] Server stopped", LogMessage.LogType.Debug);
                }
            }
            catch (Exception ex)
            {
                LogMessage.LogCaughtException(ex.Message, ex.StackTrace);
            }
        }

        private void OnDestroy()
        {
            StopServer();
        }

        /// <summary>
        /// Runs as an HttpListener async callback, which is why Handler queues its work for Update.
        /// The next BeginGetContext is issued only after Handle returns. If anything here throws,
        /// the exception is logged and no further request is awaited.
        /// </summary>
        private void HttpAsyncCallbackHandler(IAsyncResult result)
        {
            try
            {
                var listener = (HttpListener) result.AsyncState;

                // After StopServer has cleared IsRunning, the callback returns without calling
                // EndGetContext on the closed listener.
                if (!IsRunning)
                {
                    return;
                }

                var context = listener.EndGetContext(result);
                var request = context.Request;
                var response = context.Response;

                // Handler's last queued action closes this StreamWriter, which also ends the
                // response.
                Handler.Handle(request.Url.AbsolutePath, new StreamWriter(response.OutputStream));

                _listener.BeginGetContext(HttpAsyncCallbackHandler, _listener);
            }
            catch (Exception ex)
            {
                LogMessage.LogCaughtException(ex.Message, ex.StackTrace);
            }
        }

    }
}
