/*
 * Holds the list of jackpot entries read from JSON under the "Jackpots" key.
 */
using System.Collections.Generic;
using cyreno.Unity.Infrastructure.Serialization.Json;

namespace Assets.Scripts.JsonDataObjects
{
    [JsonDataContract]
    public class LiveJackpots
    {
        [JsonDataMember(Name = "Jackpots")] public List<LiveJackpotData> Jackpots { get; set; }
    }
}
