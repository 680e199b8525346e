/*
 * Represents one tournament participant. Ranking data (points, wins, balance, spin interval) is
 * mapped to JSON, while the picture, machine and last bet time are runtime-only members excluded
 * from JSON. CompareTo orders users for a leaderboard, and SpinIntervalMiliseconds converts the
 * interval from seconds into milliseconds.
 */
using ProtocolBuffers.Data;
using System;
using System.Text;
using cyreno.Unity.Infrastructure.Serialization.Json;
using UnityEngine;

namespace Assets.Scripts.JsonDataObjects
{
    [JsonDataContract]
    public class LiveTournamentUser : IComparable<LiveTournamentUser>
    {
        [JsonDataMember(Name = "Id")]
        public string Id { get; set; }
        [JsonDataMember(Name = "Name")]
        public string Name { get; set; }
        [JsonDataMember(Name = "Position")]
        public int Position { get; set; }
        [JsonDataMember(Name = "Points")]
        public long Points { get; set; }
        [JsonDataMember(Name = "Wins")]
        public int Wins { get; set; }
        [JsonDataMember(Name = "Balance")]
        public double Balance { get; set; }
        [JsonDataMember(Name = "SpinInterval")]
        public double SpinInterval { get; set; }
        [JsonDataMemberIgnore]
        public Sprite Picture { get; set; }
        [JsonDataMemberIgnore]
        public MachineData Machine { get; set; }
        [JsonDataMemberIgnore]
        public DateTime LastBetTime { get; set; }
        /// <summary>
        /// Seconds and fraction are split so the TimeSpan can take whole milliseconds: 2.75 gives 2
        /// s and 750 ms, so the result is 2750. Digits past the third decimal are dropped by the
        /// int cast.
        /// </summary>
        [JsonDataMemberIgnore]
        public double SpinIntervalMiliseconds
        {
            get
            {
                double decimalPart = SpinInterval - Mathf.Floor((float) SpinInterval);
                return new TimeSpan(0, 0, 0, (int) SpinInterval, (int) (decimalPart*1000)).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Sorts in descending order: more points come first, then more wins, then higher balance,
        /// because each comparison swaps its operands to invert the order. Equal users return 0,
        /// and a null other throws.
        /// </summary>
        public int CompareTo(LiveTournamentUser other)
        {
            if (Points == other.Points)
            {
                return Wins == other.Wins ? other.Balance.CompareTo(Balance) : other.Wins.CompareTo(Wins);
            }
            return other.Points.CompareTo(Points);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("id: " + Id);
            builder.AppendLine("name: " + Name);
            builder.AppendLine("position: " + Position);
            builder.AppendLine("points: " + Points);
            builder.AppendLine("balance: " + Balance);
            // The picture and machine lines appear only when those members are set.
            if (Picture != null)
            {
                builder.AppendLine("picture: " + Picture.name);
            }
            if (Machine != null)
            {
                builder.AppendLine("machine: " + Machine.Name);
            }
            return builder.ToString();
        }
    }
}
