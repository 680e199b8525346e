/*
 * Describes one live jackpot as read from JSON: its id, rank, bet range, prize, duration, start
 * time and a step value. ToString lists the fields from Id through StartTime for logging.
 */
using System;
using System.Text;
using cyreno.Unity.Infrastructure.Serialization.Json;

namespace Assets.Scripts.JsonDataObjects {
    public class LiveJackpotData {
        [JsonDataMember(Name = "Id")]
        public string Id { get; set; }
        [JsonDataMember(Name = "Rank")]
        public int Rank { get; set; }
        [JsonDataMember(Name = "BetMin")]
        public int BetMin { get; set; }
        [JsonDataMember(Name = "BetMax")]
        public int BetMax { get; set; }
        [JsonDataMember(Name = "Prize")]
        public long Prize { get; set; }
        [JsonDataMember(Name = "Duration")]
        public long Duration { get; set; }
        [JsonDataMember(Name = "StartTime")]
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Excluded from JSON, so it is only ever set in code and keeps its default of 0 after
        /// deserialization.
        /// </summary>
        [JsonDataMemberIgnore]
        public long OldPrize { get; set; }
        [JsonDataMember(Name = "MexBetStep")]
        public int MaxBetStep { get; set; }

        /// <summary>
        /// Duration is printed as a raw number, with no unit conversion.
        /// </summary>
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("id: " + Id);
            builder.AppendLine("rank: " + Rank);
            builder.AppendLine("betMin: " + BetMin);
            builder.AppendLine("betMax: " + BetMax);
            builder.AppendLine("prize: " + Prize);
            builder.AppendLine("duration: " + Duration);
            builder.AppendLine("startTime: " + StartTime);
            return builder.ToString();
        }
    }
}
