// Plain stand-in for the Mixpanel Unity SDK (global static class Mixpanel): keeps the token and the
// distinct id, and records the events the game sends (public list a test can read) and logs them; nothing
// is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Mixpanel
{
    public sealed class SentEvent
    {
        public string Name;
        public string DistinctID;
        public IDictionary<string, object> Properties;
    }

    public static string Token;
    public static string DistinctID;
    public static readonly List<SentEvent> SentEvents = new List<SentEvent>();

    public static void SendEvent(string eventName, IDictionary<string, object> properties = null)
    {
        SentEvents.Add(new SentEvent { Name = eventName, DistinctID = DistinctID, Properties = properties });
        var shown = properties ?? new Dictionary<string, object>();
        Debug.Log(string.Format("[Mixpanel stand-in] {0} for {1} {{{2}}}", eventName, DistinctID,
            string.Join(", ", shown.Select(p => p.Key + "=" + p.Value))));
    }
}
