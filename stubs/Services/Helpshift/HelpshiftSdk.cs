// Plain stand-in for the Helpshift Unity SDK (Helpshift.HelpshiftSdk, Helpshift.HelpshiftLog): records
// what the game tells it (public fields a test can read) and logs it; there is no support desk behind it.
// The unread count is NotificationCount (0 unless the player or a test sets it). Asked for it
// asynchronously, the SDK answers as the native one does through UnitySendMessage: it calls
// didReceiveNotificationCount(string) on the scene's behaviours that have that method.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static HelpshiftSdk _instance;

        public bool Installed;
        public string UserIdentifier;
        public Dictionary<string, object> MetaData;
        public int ConversationsShown;
        public int NotificationCount;
        public readonly List<string> BreadCrumbs = new List<string>();

        private HelpshiftSdk()
        {
        }

        public static HelpshiftSdk getInstance()
        {
            if (_instance == null)
            {
                _instance = new HelpshiftSdk();
            }
            return _instance;
        }

        public void install()
        {
            this.Installed = true;
            Debug.Log("[Helpshift stand-in] installed");
        }

        public void login(string identifier, string name, string email)
        {
            this.UserIdentifier = identifier;
            Debug.Log("[Helpshift stand-in] login " + identifier);
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            this.MetaData = metaData;
            Debug.Log("[Helpshift stand-in] meta data {" + string.Join(", ", metaData.Select(p => p.Key + "=" + p.Value)) + "}");
        }

        public void showConversation()
        {
            this.ConversationsShown++;
            Debug.Log("[Helpshift stand-in] conversation shown");
        }

        public int getNotificationCount(bool isAsync)
        {
            if (isAsync)
            {
                this.SendNotificationCount();
            }
            return this.NotificationCount;
        }

        /// <summary>Recorded only: the text is a copy of a message the game has already logged.</summary>
        public void leaveBreadCrumb(string breadCrumb)
        {
            this.BreadCrumbs.Add(breadCrumb);
        }

        private void SendNotificationCount()
        {
            var count = this.NotificationCount.ToString();
            Debug.Log("[Helpshift stand-in] notification count " + count);
            var roots = Resources.FindObjectsOfTypeAll<GameObject>()
                .Where(go => go.hideFlags == HideFlags.None && go.transform.parent == null).ToList();
            foreach (var root in roots)
            {
                foreach (var behaviour in root.transform.GetComponentsInChildren<MonoBehaviour>())
                {
                    var method = behaviour.GetType().GetMethod("didReceiveNotificationCount", new[] { typeof(string) });
                    if (method != null)
                    {
                        method.Invoke(behaviour, new object[] { count });
                    }
                }
            }
        }
    }

    /// <summary>Records the log lines the game sends to support; not printed again, as the game has printed them.</summary>
    public static class HelpshiftLog
    {
        public static readonly List<string> Entries = new List<string>();

        public static void w(string tag, string message)
        {
            Entries.Add("W/" + tag + ": " + message);
        }

        public static void e(string tag, string message)
        {
            Entries.Add("E/" + tag + ": " + message);
        }
    }
}
