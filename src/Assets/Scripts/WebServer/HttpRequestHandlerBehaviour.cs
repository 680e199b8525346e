/*
 * Builds HTML pages for requests handled off Unity's main thread by queueing delegates instead of
 * writing at once. Handle receives the request path and a writer over the response stream. It
 * queues a header-and-sidebar step, one page-body step chosen by the first path segment, and a
 * closing step that ends the document and closes the writer. Update runs the queue on the main
 * thread in insertion order, so the WebPages text is built there. Both sides take _queueLock, so
 * Handle waits while Update is running actions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.WebServer
{
    public class HttpRequestHandlerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Expected first path segments; anything else, including an empty segment, falls back to
        /// the main page.
        /// </summary>
        private const string MainPageCmd = "main";
        private const string SceneViewPageCmd = "scene";
        private const string AnalyticsPageCmd = "analytics";
        private const string ConsolePageCmd = "console";
        private const string GameDataPageCmd = "gamedata";
        private const string BugReportPageCmd = "bugreport";

        public WebPages Pages;
        /// <summary>
        /// Shared between the thread calling Handle and Update, and every access goes through
        /// _queueLock.
        /// </summary>
        private List<Action> _actionQueue = new List<Action>();
        private readonly object _queueLock = new object();

        private void Update()
        {
            lock (_queueLock)
            {
                if (_actionQueue != null && _actionQueue.Count > 0)
                {
                    // Each action has its own try/catch, so a failing page step is logged and the
                    // later steps still run, including the one that closes the response.
                    for (int i = 0; i < _actionQueue.Count; i++)
                    {
                        try
                        {
                            _actionQueue[i].Invoke();
                        }
                        catch (Exception ex)
                        {
                            LogMessage.LogCaughtException("Action invoke failed. Reason:\n" + ex.Message, ex.StackTrace);
                        }
                    }

                    // The whole batch ran under the lock, so nothing was added during the loop and
                    // replacing the list loses no action.
                    _actionQueue = new List<Action>();
                }
            }
        }

        /// <summary>
        /// requestUri is an absolute path such as "/console". All writes happen later in Update, so
        /// the writer must stay open until the final queued action closes it.
        /// </summary>
        public void Handle(string requestUri, StreamWriter response)
        {
            try
            {
                lock (_queueLock)
                {
                    _actionQueue.Add(delegate
                    {
                        response.WriteLine("<!DOCTYPE html>");
                        response.WriteLine(Pages.GetHeader());
                        response.WriteLine(Pages.GetSideBar());
                    });

                    // Without a "/" no body step is queued, and the page holds only the header,
                    // the sidebar and the closing tag.
                    if (requestUri.Contains("/"))
                    {
                        var reqArray = requestUri.Split(new[] {"/"}, StringSplitOptions.None);
                        // Splitting "/scene/extra" gives "", "scene" and "extra", so index 1 is
                        // the first segment. "/" alone gives an empty segment, which takes the
                        // default branch.
                        var pageType = reqArray[1];

                        switch (pageType)
                        {
                            case MainPageCmd: // main
                            {
                                _actionQueue.Add(delegate { response.WriteLine(Pages.GetMainPage()); });
                                break;
                            }
                            case SceneViewPageCmd: // scene
                            {
                                _actionQueue.Add(delegate { response.WriteLine(Pages.GetSceneViewPage()); });
                                break;
                            }
                            case AnalyticsPageCmd: // analytics
                            {
                                _actionQueue.Add(delegate { response.WriteLine(Pages.GetAnalyticsPage()); });
                                break;
                            }
                            case ConsolePageCmd: // console
                            {
                               _actionQueue.Add(delegate { response.WriteLine(Pages.GetConsolePage()); });
                                break;
                            }
                            case GameDataPageCmd: // game data
                            {
                                _actionQueue.Add(delegate { response.WriteLine(Pages.GetGameDataPage()); });
                                break;
                            }
                            case BugReportPageCmd: // bug report
                            {
                                _actionQueue.Add(delegate { response.WriteLine(Pages.GetBugReportPage()); });
                                break;
                            }
                            default: // main
                                _actionQueue.Add(delegate { response.WriteLine(Pages.GetMainPage()); });
                                break;
                        }
                    }

                    // Closing comes last so that every earlier write reaches the response before
                    // it ends.
                    _actionQueue.Add(delegate
                    {
                        response.WriteLine("</html>");
                        response.Close();
                    });
                }
            }
            catch (Exception ex)
            {
                // Only errors raised while queueing are caught here; errors while writing happen
                // later, inside Update.
                LogMessage.LogCaughtException(ex.Message, ex.StackTrace);
            }
        }
    }
}
