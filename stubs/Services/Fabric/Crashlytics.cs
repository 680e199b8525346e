// Plain stand-in for the Fabric Unity SDK's Crashlytics (Fabric.Crashlytics.Crashlytics): records the user,
// keys and log lines the game gives it (public fields a test can read); no crash reports are sent. Log
// lines are recorded only, as the game has printed them already; the rest is also logged.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static string UserIdentifier;
        public static readonly Dictionary<string, string> Keys = new Dictionary<string, string>();
        public static readonly List<string> LogLines = new List<string>();

        public static void Log(string message)
        {
            LogLines.Add(message);
        }

        public static void SetUserIdentifier(string identifier)
        {
            UserIdentifier = identifier;
            Debug.Log("[Crashlytics stand-in] user " + identifier);
        }

        public static void SetKeyValue(string key, string value)
        {
            Keys[key] = value;
            Debug.Log("[Crashlytics stand-in] " + key + " = " + value);
        }
    }
}
