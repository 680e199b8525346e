// Plain stand-in for the Fabric Unity SDK's Answers (Fabric.Answers.Answers): records the custom events and
// purchases the game reports (public list a test can read) and logs them; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public sealed class LoggedEvent
        {
            public string Name;
            public decimal? Price;
            public string Currency;
            public bool? Success;
            public string ItemName;
            public string ItemType;
            public string ItemId;
            public Dictionary<string, object> Attributes;
        }

        /// <summary>Custom events and purchases, in order (a purchase is named "Purchase").</summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            Record(new LoggedEvent { Name = eventName, Attributes = customAttributes });
        }

        public static void LogPurchase(decimal? purchasePrice, string currency, bool? success, string itemName, string itemType,
            string itemId, Dictionary<string, object> customAttributes)
        {
            Record(new LoggedEvent
            {
                Name = "Purchase", Price = purchasePrice, Currency = currency, Success = success, ItemName = itemName,
                ItemType = itemType, ItemId = itemId, Attributes = customAttributes
            });
        }

        private static void Record(LoggedEvent loggedEvent)
        {
            LoggedEvents.Add(loggedEvent);
            var attributes = loggedEvent.Attributes ?? new Dictionary<string, object>();
            Debug.Log(string.Format("[Answers stand-in] {0} {1} {2} {3} {{{4}}}", loggedEvent.Name, loggedEvent.Price, loggedEvent.Currency,
                loggedEvent.ItemId, string.Join(", ", attributes.Select(p => p.Key + "=" + p.Value))));
        }
    }
}
