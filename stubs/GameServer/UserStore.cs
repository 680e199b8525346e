// The game server stand-in: what it remembers (users, the Facebook ids installed, offer open/redeem
// times, campaign links seen, cache keys) and its answers to each UserMsg command and each CacheApi
// action, in memory only.
// Messages are handled in their protobuf JSON form (.proto field names, only the fields that are set),
// so the stand-in needs no message members beyond those the client uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
    public class UserStore
    {
        // The client's UserDataManager.SecretKey: Sid = MD5(Uid + SecretKey) in lowercase hex.
        private const string SecretKey = "SECRET_KEY_PLACEHOLDER";

        private readonly object _lock = new object();
        private readonly Dictionary<string, JsonObject> _users = new Dictionary<string, JsonObject>();
        private readonly Dictionary<string, JsonObject> _offerTimes = new Dictionary<string, JsonObject>();
        private readonly HashSet<string> _campaignLinks = new HashSet<string>();
        private readonly HashSet<string> _facebookIds = new HashSet<string>();
        private readonly Dictionary<string, string> _cache = new Dictionary<string, string>();
        private readonly JsonObject _offers;

        /// <summary>
        /// The special offers and the sale that LOGIN answers, and the campaign links that have expired,
        /// come from the given file (Data/offers.json).
        /// </summary>
        public UserStore(string offersFile)
        {
            this._offers = JsonNode.Parse(File.ReadAllText(offersFile)).AsObject();
        }

        /// <summary>
        /// The time as the client writes and reads it (Helpers.ConvertDateTime).
        /// </summary>
        public static string Now(double secondsFromNow = 0)
        {
            return DateTime.Now.AddSeconds(secondsFromNow).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// What the request line prints: command, uid and outcome.
        /// </summary>
        public static string Describe(JsonObject message, JsonObject response)
        {
            return (string)message["cmd"]?["type"] + " " + (string)message["cmd"]?["uid"] + " " +
                ((bool)response["success"] ? "ok" : (string)response["msg"]);
        }

        /// <summary>
        /// Answers a UserMessage with a UserServerMessageResponse.
        /// </summary>
        public JsonObject Handle(JsonObject message)
        {
            string time = Now();
            var response = new JsonObject { ["success"] = true, ["time"] = time };
            string uid = (string)message["cmd"]?["uid"] ?? string.Empty;
            if ((string)message["cmd"]?["sid"] != Sid(uid))
            {
                return Fail(response, "InvalidSid");
            }

            lock (this._lock)
            {
                JsonObject user;
                bool known = this._users.TryGetValue(uid, out user);
                // A Facebook user is keyed by the Facebook id too: the first LOGIN that carries it
                // needs an INSTALL, as a new user does.
                string fbId = (string)message["user"]?["fbId"] ?? string.Empty;
                switch ((string)message["cmd"]["type"])
                {
                    case "INSTALL":
                        this._users[uid] = Copy(message["user"]);
                        if (fbId.Length > 0)
                        {
                            this._facebookIds.Add(fbId);
                        }
                        break;

                    case "LOGIN":
                        if (!known || (fbId.Length > 0 && !this._facebookIds.Contains(fbId)))
                        {
                            return Fail(response, "InstallNeeded");
                        }
                        response["user"] = Copy(user);
                        response["saleData"] = this.Sale();
                        response["specialOffersData"] = this.OffersFor(uid);
                        break;

                    case "GETUSERDATA":
                        if (!known)
                        {
                            return Fail(response, "UnknownUser");
                        }
                        response["user"] = Copy(user);
                        break;

                    case "UPDATE":
                        // The client takes the answered time as its LastUpdateTime; so does the
                        // stored copy.
                        user = Copy(message["user"]);
                        user["lastUpdateTime"] = time;
                        this._users[uid] = user;
                        if ((bool?)message["isReferredFromCampaign"] == true)
                        {
                            this.AddCampaignBonus(uid, (string)message["browserURL"], response);
                        }
                        break;

                    case "SPECIALOFFERSOPENED":
                    case "SPECIALOFFERREDEEMED":
                        JsonObject times;
                        if (!this._offerTimes.TryGetValue(uid, out times))
                        {
                            this._offerTimes[uid] = times = new JsonObject();
                        }
                        foreach (JsonNode offer in message["specialOfferData"]?.AsArray() ?? new JsonArray())
                        {
                            times[offer["id"]?.ToString() ?? "0"] = Copy(offer);
                        }
                        break;

                    case "DELETEUSER":
                        this._users.Remove(uid);
                        this._offerTimes.Remove(uid);
                        this._campaignLinks.RemoveWhere(link => link.StartsWith(uid + " ", StringComparison.Ordinal));
                        break;

                    default:
                        return Fail(response, "UnknownCommand");
                }
            }
            return response;
        }

        /// <summary>
        /// Answers a Cache request with the key's value after the action (SET, MOD, APPEND, PREPEND;
        /// GET leaves it); keys are kept per user.
        /// </summary>
        public JsonObject HandleCache(JsonObject request)
        {
            var response = new JsonObject { ["action"] = request["action"]?.DeepClone(), ["key"] = request["key"]?.DeepClone() };
            string uid = (string)request["uid"] ?? string.Empty;
            if ((string)request["sid"] != Sid(uid))
            {
                return response;
            }

            string key = uid + " " + (string)request["key"];
            lock (this._lock)
            {
                string value;
                this._cache.TryGetValue(key, out value);
                switch ((string)request["action"] ?? "SET")
                {
                    case "SET":
                        value = (string)request["value"];
                        break;
                    case "MOD":
                        long number;
                        long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
                        value = (number + ((int?)request["mod"] ?? 0)).ToString(CultureInfo.InvariantCulture);
                        break;
                    case "APPEND":
                        value = value + (string)request["value"];
                        break;
                    case "PREPEND":
                        value = (string)request["value"] + value;
                        break;
                }

                if (value != null)
                {
                    this._cache[key] = value;
                    response["value"] = value;
                }
            }
            return response;
        }

        private static JsonObject Fail(JsonObject response, string msg)
        {
            response["success"] = false;
            response["msg"] = msg;
            return response;
        }

        private static JsonObject Copy(JsonNode node)
        {
            return node == null ? new JsonObject() : node.DeepClone().AsObject();
        }

        private static string Sid(string uid)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(uid + SecretKey)));
        }

        /// <summary>
        /// The sale of the data file, its start and end given there in seconds from now.
        /// </summary>
        private JsonObject Sale()
        {
            JsonObject sale = Copy(this._offers["saleData"]);
            sale["startTime"] = Now((double)sale["startInSeconds"]);
            sale["endTime"] = Now((double)sale["endInSeconds"]);
            return sale;
        }

        /// <summary>
        /// The special offers of the data file with the open and redeem times this user reported.
        /// </summary>
        private JsonArray OffersFor(string uid)
        {
            JsonObject times;
            this._offerTimes.TryGetValue(uid, out times);
            var offers = new JsonArray();
            foreach (JsonNode node in this._offers["specialOffersData"].AsArray())
            {
                JsonObject offer = Copy(node);
                JsonNode reported = times?[offer["id"]?.ToString() ?? "0"];
                foreach (string field in new[] { "openTime", "redeemTime" })
                {
                    if (!string.IsNullOrEmpty((string)reported?[field]))
                    {
                        offer[field] = (string)reported[field];
                    }
                }
                offers.Add(offer);
            }
            return offers;
        }

        /// <summary>
        /// The coins of the link's rwrd value; Redeemed when this user sent that link before. A link
        /// without a positive rwrd, or listed in expiredCampaignLinks, gets no bonus data (the client
        /// shows the coupon as expired).
        /// </summary>
        private void AddCampaignBonus(string uid, string link, JsonObject response)
        {
            Match reward = Regex.Match(link ?? string.Empty, @"rwrd=(\d+)");
            int coins;
            JsonArray expired = this._offers["expiredCampaignLinks"]?.AsArray() ?? new JsonArray();
            if (!reward.Success || !int.TryParse(reward.Groups[1].Value, out coins) || coins <= 0 || expired.Any(entry => (string)entry == link))
            {
                return;
            }

            bool seen = !this._campaignLinks.Add(uid + " " + link);
            response["campaignBonusData"] = new JsonObject { ["coins"] = coins, ["redeemed"] = seen };
        }
    }
}
