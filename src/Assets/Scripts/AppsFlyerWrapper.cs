/*
 * Maps the game's attribute and event enums to the string keys sent with AppsFlyer events, and
 * passes each call on to the AppsFlyer SDK. Init sets the key and the customer user id on every
 * call, and tracks the app launch only on the first call, through the static _launchTracked flag
 * that all calls share. The two dictionaries hold the strings to pass as TrackRichEvent's event
 * name and value keys, and TrackEvent's name.
 */
using System.Collections.Generic;

namespace Assets.Scripts
{
    /// <summary>
    /// Wraps the AppsFlyer SDK: the attribute and event names of the game's rich events, and the
    /// calls the game makes.
    /// </summary>
    public static class AppsFlyerWrapper
    {
        public enum AttributeTypes
        {
            Currency,
            Revenue,
            Quantity,
            DeepLinkResolutionStatus,
            DeepLinkResolutionError,
            Score,
            BonusType,
            BonusReason,
            BonusFinalReason,
            BonusAmount
        }

        public enum EventTypes
        {
            Purchase,
            HttpHandledByApp,
            CollectBonus
        }

        private const string DevKey = "YOUR_APPSFLYER_DEV_KEY";

        /// <summary>
        /// Stays true for the life of the process once set, so later Init calls only update the key
        /// and the user id.
        /// </summary>
        private static bool _launchTracked;

        /// <summary>
        /// Every one of the ten AttributeTypes members has an entry, so indexing by any member
        /// finds its key, e.g. Attributes[AttributeTypes.Revenue] gives "af_revenue".
        /// </summary>
        public static readonly IDictionary<AttributeTypes, string> Attributes = new Dictionary<AttributeTypes, string>
        {
            { AttributeTypes.Currency, "af_currency" },
            { AttributeTypes.Revenue, "af_revenue" },
            { AttributeTypes.Quantity, "af_quantity" },
            { AttributeTypes.DeepLinkResolutionStatus, "deep_link_resolution_status" },
            { AttributeTypes.DeepLinkResolutionError, "deep_link_resolution_error" },
            { AttributeTypes.Score, "af_score" },
            { AttributeTypes.BonusType, "bonus_type" },
            { AttributeTypes.BonusReason, "bonus_reason" },
            { AttributeTypes.BonusFinalReason, "bonus_final_reason" },
            { AttributeTypes.BonusAmount, "bonus_amount" }
        };

        /// <summary>
        /// Covers all three EventTypes members, so Events[EventTypes.CollectBonus] gives
        /// "collect_bonus".
        /// </summary>
        public static readonly IDictionary<EventTypes, string> Events = new Dictionary<EventTypes, string>
        {
            { EventTypes.Purchase, "af_purchase" },
            { EventTypes.HttpHandledByApp, "http_handled_by_app" },
            { EventTypes.CollectBonus, "collect_bonus" }
        };

        /// <summary>
        /// Called on every user load: the user id is updated each time, the launch is tracked once,
        /// after the first user id is set.
        /// </summary>
        public static void Init(string uid)
        {
            // The key is set again on every call, before the user id, so each user load repeats
            // both in that order.
            AppsFlyer.setAppsFlyerKey(DevKey);
            AppsFlyer.setCustomerUserID(uid);
            if (!_launchTracked)
            {
                _launchTracked = true;
                AppsFlyer.trackAppLaunch();
            }
        }

        public static string GetAppsflyerId()
        {
            return AppsFlyer.getAppsFlyerId();
        }

        public static void TrackEvent(string name, string value)
        {
            AppsFlyer.trackEvent(name, value);
        }

        /// <summary>
        /// The values go to the SDK as given; nothing here checks their keys against Attributes.
        /// </summary>
        public static void TrackRichEvent(string name, Dictionary<string, string> values)
        {
            AppsFlyer.trackRichEvent(name, values);
        }
    }
}
