// Plain stand-in for the AppsFlyer Unity SDK (global static class AppsFlyer), behind the game's
// AppsFlyerWrapper: keeps the dev key and customer user id, answers a stable local AppsFlyer id (made from
// this machine and user), and records the app launch and the events it is told (public fields a test can
// read) and logs them; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class AppsFlyer
{
    public sealed class TrackedEvent
    {
        public string Name;
        /// <summary>A plain event's value (null for a rich event).</summary>
        public string Value;
        /// <summary>A rich event's values (null for a plain event).</summary>
        public Dictionary<string, string> Values;
    }

    public static string DevKey;
    public static string CustomerUserID;
    public static int AppLaunches;
    public static readonly List<TrackedEvent> TrackedEvents = new List<TrackedEvent>();

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setCustomerUserID(string id)
    {
        CustomerUserID = id;
        Debug.Log("[AppsFlyer stand-in] customer user id " + id);
    }

    public static void trackAppLaunch()
    {
        AppLaunches++;
        Debug.Log("[AppsFlyer stand-in] app launch");
    }

    /// <summary>Like the SDK's install id: the same on every call and run on this machine.</summary>
    public static string getAppsFlyerId()
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
        return string.Format("{0:D13}-{1:D19}", BitConverter.ToUInt64(hash, 0) % 10000000000000UL, BitConverter.ToUInt64(hash, 8) % 10000000000000000000UL);
    }

    public static void trackEvent(string eventName, string eventValue)
    {
        TrackedEvents.Add(new TrackedEvent { Name = eventName, Value = eventValue });
        Debug.Log(string.Format("[AppsFlyer stand-in] event {0} {1}", eventName, eventValue));
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(new TrackedEvent { Name = eventName, Values = eventValues });
        Debug.Log(string.Format("[AppsFlyer stand-in] event {0} {{{1}}}", eventName, string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value))));
    }
}
