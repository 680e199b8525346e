/*
 * Renders the HTML pages of an in-game debug web view. Each public Get method parses one DotLiquid
 * template from a TextAsset field, gathers live data from game singletons and renders the template
 * with an anonymous object wrapped by Hash.FromAnonymousObject. The private Get*Info helpers
 * return string dictionaries. ConvertToDataObjects turns them into Key/Value objects whose strings
 * pass through ConvertDataToLegalString. The scene view builds nested list HTML by recursion into
 * the shared _sceneViewHtml field, which GetSceneViewPage clears before each walk, so two scene
 * renders must not run at once. The bug report page also captures the screen as a base64 PNG.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.WebServer;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.Analytics;
using UnityEngine;
using System.Text.RegularExpressions;
using DotLiquid;


namespace Assets.Scripts.WebServer
{
	/// <summary>
	/// Holds the pages that will be shown on a browser 
	/// </summary>
	public class WebPages : ScriptableObject
	{
	    /// <summary>
	    /// The template sources. Each one is parsed anew on every request, so a field must be
	    /// assigned before its page is asked for, or reading .text throws a NullReferenceException.
	    /// </summary>
	    public TextAsset Header;
	    public TextAsset SideBar;
	    public TextAsset Main;
	    public TextAsset SceneView;
	    public TextAsset AnalyticsPage;
        public TextAsset ConsolePage;
        public TextAsset GameData;
        public TextAsset BugReport;
        
	    /// <summary>
	    /// Collects the scene tree markup. Traverse appends to it and GetSceneViewPage resets it,
	    /// so it only holds valid data during one scene render.
	    /// </summary>
	    private string _sceneViewHtml;

        #region GetData

        /// <summary>
        /// Returns game data comprehensive  dictionary
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetGameDataSnapshot()
        {
            // Builds a snapshot at call time, with one string per source. "Local User" reads
            // "None" when PlayerPrefs has no UserDataKey; otherwise it rebuilds the stored user.
            // Both the game data page and the bug report use this, so a key added here shows up on
            // both.
            return new Dictionary<string, string>
            {
                { "User", Assets.Scripts.Infra.GenericSingleton<UserDataManager>.Instance.User.Build().ToString() },
                { "Local User", !PlayerPrefs.HasKey(PlayerPrefsKeys.UserDataKey) ? "None" : Assets.Scripts.Infra.GenericSingleton<UserDataManager>.Instance.GetLocalUserData(PlayerPrefsKeys.UserDataKey).Build().ToString() },
                { "Sync Data", Assets.Scripts.Infra.GenericSingleton<UserDataManager>.Instance.GetSyncDataString() },
                { "Special Offers", Assets.Scripts.Infra.GenericSingleton<SpecialOffersManager>.Instance.DataToString() },
                { "Sale Offers", Assets.Scripts.Infra.GenericSingleton<SalesManager>.Instance.DataToString() },
                { "Game Properties", Assets.Scripts.Infra.GenericSingleton<GameProperties>.Instance.GameData.ToString() },
                { "Local Settings", Assets.Scripts.Infra.GenericSingleton<LocalSettingsManager>.Instance.LocalData.ToString() },
                { "Tournament Info", GameManager.Instance.Tournament.DataToString() },
                { "Jackpot Info", GameManager.Instance.Jackpot.CurrentJackpot.ToString() }
            };
        }

        /// <summary>
        /// Returns device info comprehensive dictionary
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetDeviceInfo()
        {
            // Device model, runtime platform and the current screen resolution, each as a string.
            var deviceName = SystemInfo.deviceModel;

            return new Dictionary<string, string> {
                { "Device Name", deviceName },
                { "Platform", Application.platform.ToString() },
                { "Resolution", Screen.currentResolution.ToString() }
            };
        }

        /// <summary>
        /// Returns game data comprehensive  dictionary
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetAppInfo()
        {
            // Keeps only the first seven characters of LatestCommitVersion. The value must be at
            // least seven characters long, or Substring throws an ArgumentOutOfRangeException.
            var version = GameProperties.Instance.Settings.LatestCommitVersion.Substring(0, 7);

            return new Dictionary<string, string> {
                { "App Version", GameProperties.Instance.Settings.GameVersion },
                { "Commit number", version },
                { "Unity Version", Application.unityVersion },
                { "Current Time", Helpers.Helpers.GetCurrentTime().ToString() }
            };
        }

        /// <summary>
        /// Returns user basic info as a comprehensive dictionary
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetUserBasicInfo()
        {
            // The user summary. Type is "FB" when the user is not a guest and "GUEST" otherwise,
            // and the last update time goes through Helpers.ConvertDateTime before being turned
            // into a string.
            return new Dictionary<string, string> {
                { "User Id", Assets.Scripts.Infra.GenericSingleton<UserDataManager>.Instance.User.Uid },
                { "Type", !Assets.Scripts.Infra.GenericSingleton<UserDataManager>.Instance.IsGuest ? "FB" : "GUEST" },
                { "IsFTD", Assets.Scripts.Infra.GenericSingleton<UserDataManager>.Instance.IsFTD().ToString() },
                { "Last Update Time", Helpers.Helpers.ConvertDateTime (Assets.Scripts.Infra.GenericSingleton<UserDataManager>.Instance.User.LastUpdateTime).ToString() }
            };
        }

        /// <summary>
        /// Returns server info comprehensive dictionary
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetServerInfo()
        {
            // The server address from BaseRequestHandler and the current server time.
            return new Dictionary<string, string> {
                { "Address", Network.BaseRequestHandler.ServerAddress },
                { "Server Time", NetworkConnection.CurrentServerTime.ToString() }
            };
        }

        /// <summary>
        /// Convert dictionary to object array
        /// </summary>
        /// <param name="dataDictionary"></param>
        /// <returns></returns>
        private object[] ConvertToDataObjects(Dictionary<string, string> dataDictionary)
        {
            // Sizes the array to the entry count and fills it in enumeration order. Each element
            // is an anonymous object with Key and Value, and both go through
            // ConvertDataToLegalString with newline conversion on.
            var dataObjects = new object[dataDictionary.Count];
            var i = 0;
            
            foreach (var pair in dataDictionary)
            {
                dataObjects[i] = new
                {
                    Key = ConvertDataToLegalString (pair.Key),
                    Value = ConvertDataToLegalString(pair.Value)
                };
                i++;
            }
            return dataObjects;
        }

        /// <summary>
        /// Convert string to software readable one
        /// </summary>
        /// <param name="data"></param>
        /// <param name="convertNewLine"></param>
        /// <returns></returns>
        private string ConvertDataToLegalString(string data, bool convertNewLine = true)
        {

            // Strips tabs, carriage returns, double quotes and single quotes before any newline
            // handling. This means no quote characters reach the rendered page.
            data = Regex.Replace(data, @"\t|\r|\""|'", string.Empty);

            if (convertNewLine)
            {
                // With convertNewLine, each line feed becomes "&", then Environment.NewLine does,
                // then each "&&" pair collapses to "&". Example: "a\r\n\r\nb" loses its \r to give
                // "a\n\nb", then becomes "a&&b", then "a&b".
                data = Regex.Replace(data, @"\n", "&");
                data = Regex.Replace(data, Environment.NewLine, "&");
                data = Regex.Replace(data, "&&", "&");
            }
            else
            {
                // Without conversion, Environment.NewLine becomes the two characters backslash and
                // n. Because \r was already removed, this only matches where Environment.NewLine
                // is a bare line feed.
                data = Regex.Replace(data, Environment.NewLine, @"\n");
            }
            return data;
        }

        /// <summary>
        /// Traverses a Game Object and its children
        /// </summary>
        /// <param name="obj"></param>
        private void Traverse(GameObject obj)
        {
		  
            // Produces one list item per object, depth first, appended to _sceneViewHtml.
            var pos = obj.transform.position;
            // The onclick attribute passes the name, the active flag as lowercase "true" or
            // "false", and the x, y and z world position to a page-side inspect function.
            var onClickEvent = string.Format("onclick='inspect(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\");'", obj.name, obj.activeSelf.ToString().ToLower(), pos.x, pos.y, pos.z);
            // An object with children becomes a collapsible link whose data-target is its instance
            // ID. Its children are rendered recursively into a ul with that same ID, which links
            // the toggle to its sublist. A childless object becomes a plain item. The recursion
            // goes as deep as the hierarchy.
            if (obj.transform.childCount > 0)
            {
                _sceneViewHtml += string.Format("<li><a href='javascript:;' data-toggle='collapse' data-target='#{0}' {1}> {2} <b class='caret'></b></a>", obj.GetInstanceID(), onClickEvent, obj.name);
                _sceneViewHtml += "<ul id='" + obj.GetInstanceID() + "' class='collapse'>";
                foreach (Transform child in obj.transform)
                    Traverse(child.gameObject);

                _sceneViewHtml += "</ul></li>";
            }
            else 
            {
                _sceneViewHtml += string.Format("<li><a {0}>{1}</a></li>", onClickEvent, obj.name);
            }
        }
        #endregion
        /// <summary>
        /// Returns Header HTML
        /// </summary>
        /// <returns></returns>
	    public string GetHeader()
	    {
	        // The header template receives only the fixed value Header = "Header".
	        var header = Template.Parse(Header.text);
	        return header.Render(Hash.FromAnonymousObject(new
	        {
                Header = "Header"
	        }));
	    }
        /// <summary>
        /// Returns SideBar HTML
        /// </summary>
        /// <returns></returns>
	    public string GetSideBar()
	    {
	        var sideBar = Template.Parse(SideBar.text);
	        // The base URL uses this device's IP address from UnityEngine.Network.player and the
	        // fixed port "8080". Each sidebar link appends one path: scene, analytics, console,
	        // gamedata or bugreport. Descrp is the link label.
	        var baseUrl = String.Format("http://{0}:{1}/", UnityEngine.Network.player.ipAddress, "8080");
	        return sideBar.Render(Hash.FromAnonymousObject(new
	        {
	            BaseUrl = baseUrl,
	            WebHandlers = new[]
	            {
	                new
	                {
	                    Url = baseUrl + "scene",
	                    Descrp = "Scene View"
	                },
                    new
	                {
	                    Url = baseUrl + "analytics",
	                    Descrp = "Analytics"
	                },
                    new
	                {
	                    Url = baseUrl + "console",
	                    Descrp = "Console"
	                },
                    new
	                {
	                    Url = baseUrl + "gamedata",
	                    Descrp = "Game Data"
	                },
                    new
	                {
	                    Url = baseUrl + "bugreport",
	                    Descrp = "Bug Report"
	                }
	            }
	        }));
	    }
        /// <summary>
        /// Returns Main HTML
        /// </summary>
        /// <returns></returns>
	    public string GetMainPage()
	    {
	        // The main page gets four sections of device, app, user and server data, all converted
	        // to sanitized Key/Value objects.
	        var main = Template.Parse(Main.text);

	        return main.Render(
                Hash.FromAnonymousObject(new
	            {
	                DeviceData = ConvertToDataObjects(GetDeviceInfo()),
                    AppData = ConvertToDataObjects(GetAppInfo()),
	                UserData = ConvertToDataObjects(GetUserBasicInfo()),
	                ServerData = ConvertToDataObjects(GetServerInfo())
	            }));
	    }
        /// <summary>
        /// Returns SceneView HTML
        /// </summary>
        /// <returns></returns>
	    public string GetSceneViewPage()
	    {
	        var sceneView = Template.Parse(SceneView.text);

            // Resources.FindObjectsOfTypeAll returns every loaded GameObject. The filter keeps
            // only root objects with no hide flags, so each hierarchy is walked once, from its
            // root.
            GameObject[] gameObjs = Resources.FindObjectsOfTypeAll<GameObject>();

            // Clearing the field before the walk stops a second request from repeating the
            // previous tree.
            _sceneViewHtml = string.Empty;

            foreach (var go in gameObjs)
                if (go.hideFlags == HideFlags.None && go.transform.parent == null)
                    Traverse(go);
                
	        return sceneView.Render(
	            Hash.FromAnonymousObject(new
	            {
                    GameObjects = _sceneViewHtml
	            }));
	    }
        /// <summary>
        /// Returns Console HTML
        /// </summary>
        /// <returns></returns>
	    public string GetConsolePage()
	    {
            var consolePage = Template.Parse(ConsolePage.text);

            // Each console log entry supplies a Message and a LogType.
            var consoleLogs = GameManager.Instance.AdminSettings.ConsoleLogs;

            var consoleLogObjects = new object[consoleLogs.Count];
            var consoleLogsCount = consoleLogs.Count;
            var numOfWarnings = 0;
            var numOfErrors = 0;

            for (int i = 0; i < consoleLogsCount; i++)
            {
                var msg = consoleLogs[i].Message;
                var shortDescrp = string.Empty;
                var typeAsString = string.Empty;

                // A message longer than 150 characters gets a short form of its first 150
                // characters plus " ...", and keeps the full text as the long form. A
                // 200-character message gives a 154-character short form and a 200-character long
                // form. Shorter messages become the short form, and the long form is left empty.
                if (msg.Length > 150)
                {
                    shortDescrp = msg.Substring(0, 150) + " ...";
                }
                else
                {
                    shortDescrp = msg;
                    msg = string.Empty;
                }

                // Log maps to "success" and Warning to "warning", which is counted. Every other
                // LogType, such as Error, Assert or Exception, maps to "danger" and counts as an
                // error.
                if (consoleLogs[i].Type == LogType.Log)
                {
                    typeAsString = "success";
                }
                else if (consoleLogs[i].Type == LogType.Warning)
                {
                    typeAsString = "warning";
                    numOfWarnings++;

                } else 
                {
                    typeAsString = "danger";
                    numOfErrors++;
                }

                // Ids start at 1, so entry index 0 is shown as 1.
                consoleLogObjects[i] = new
                {
                    Id = i+1,
                    Type = typeAsString,
                    ShortDescription = shortDescrp,
                    LongDescription = msg
                };
            }

	        return consolePage.Render(
	            Hash.FromAnonymousObject(new
	            {
	                ConsoleLogs = consoleLogObjects,
                    LogCount = consoleLogsCount,
                    NumOfWarnings = numOfWarnings,
                    NumOfErrors = numOfErrors
	            }));
	    }
        /// <summary>
        /// Return Analytics HTML
        /// </summary>
        /// <returns></returns>
	    public string GetAnalyticsPage()
	    {
	        var analyticsPage = Template.Parse(AnalyticsPage.text);

            // The analytics events are plain strings from AnalyticsManager.EventList.
            var analyticsEventList = GenericSingleton<AnalyticsManager>.Instance.EventList;

            var analyticsEventObjects = new object[analyticsEventList.Count];
            var eventCount = analyticsEventList.Count;

            for (int i = 0; i < eventCount; i++)
            {
                var msg = analyticsEventList[i];
                var shortDescrp = string.Empty;
                var typeAsString = string.Empty;

                // This uses the same 150-character split as the console page. The long form then
                // goes through ConvertDataToLegalString with convertNewLine false, so its line
                // breaks become the literal characters backslash and n rather than "&".
                if (msg.Length > 150)
                {
                    shortDescrp = msg.Substring(0, 150) + " ...";
                }
                else
                {
                    shortDescrp = msg;
                    msg = string.Empty;
                }

               
                analyticsEventObjects[i] = new
                {
                    Id = i + 1,
                    Type = typeAsString,
                    ShortDescription = shortDescrp,
                    LongDescription = ConvertDataToLegalString(msg, false)
                };
            }

            return analyticsPage.Render(
                Hash.FromAnonymousObject(new
                {
                    Events = ConvertDataToLegalString(GenericSingleton<AnalyticsManager>.Instance.DataToString(null)),
                    AnalyticsEvents = analyticsEventObjects,
                    EventCount = eventCount
                }));
        }

        /// <summary>
        /// Return GameData HTML
        /// </summary>
        /// <returns></returns>
	    public string GetGameDataPage()
	    {
            // The game data page renders the same snapshot the bug report uses, as sanitized
            // Key/Value objects.
            var gameDataPage = Template.Parse(GameData.text);

	        return gameDataPage.Render(
	            Hash.FromAnonymousObject(new
	            {
                    GameData = ConvertToDataObjects(GetGameDataSnapshot())
	            }));
	    }

        /// <summary>
        /// Return BugReport HTML
        /// </summary>
        /// <returns></returns>
        public string GetBugReportPage()
        {
            var bugReport = Template.Parse(BugReport.text);

            var consoleLogs = GameManager.Instance.AdminSettings.ConsoleLogs;

            // The console log text starts with a banner line between newlines. Entries are
            // appended after it.
            string consoleLogString = Environment.NewLine +"***************************** CONSOLE LOGS *****************************"+ Environment.NewLine;
            string dataString = string.Empty;

            // Copies the screen into an RGB24 texture of screen size with no mipmaps. ReadPixels
            // reads from the active render target, and the PNG bytes are taken before the texture
            // is destroyed, which releases its native memory.
            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);

            byte[] imageBytes = screenshot.EncodeToPNG();
            Destroy(screenshot);

            // Each snapshot entry becomes a block of a dashed line, "Key:", another dashed line
            // and then the value.
            foreach (KeyValuePair<string, string> data in GetGameDataSnapshot())
            {
                dataString += "----------------------------------------" + Environment.NewLine;
                dataString += data.Key + ":" + Environment.NewLine;
                dataString += "----------------------------------------" + Environment.NewLine;
                dataString += data.Value + Environment.NewLine;
            }

            var consoleLogsCount = consoleLogs.Count;

            for (int i = 0; i < consoleLogsCount; i++)
            {
                var msg = consoleLogs[i].Message;

                // Messages are capped at 600 characters plus " ...". Each entry is written as "[n]
                // message" followed by two newlines, with n counted from 1, so the third entry "x"
                // becomes "[3] x" and a blank line.
                if (msg.Length > 600)
                {
                    msg = msg.Substring(0, 600) + " ...";
                }

                consoleLogString += string.Format("[{0}] {1}", i + 1, msg + Environment.NewLine + Environment.NewLine);

            }

            // The screenshot is passed as raw base64. The console log and game data strings pass
            // through ConvertDataToLegalString with newline conversion, so their line breaks
            // arrive as "&" separators.
            return bugReport.Render(Hash.FromAnonymousObject(new
            {
                Screenshot = Convert.ToBase64String(imageBytes),
                ConsoleLogs = ConvertDataToLegalString(consoleLogString),
                GameData = ConvertDataToLegalString(dataString)
            }));
        }
    }
}
