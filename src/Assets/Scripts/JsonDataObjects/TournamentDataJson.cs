/*
 * Holds tournament configuration as read from JSON and converts it to and from the protocol buffer
 * TournamentData message. ToProtoTournamentData copies every property into a TournamentData
 * builder, adding array items one by one to the repeated fields. FromProtoTournamentData does the
 * reverse: it copies the scalar fields and rebuilds each array from its repeated list. The round
 * trip keeps every scalar but returns each array sorted ascending, so element order from JSON is
 * not preserved. ToString gives a readable dump for logging.
 */
using ProtocolBuffers.Data;
using System;
using System.Collections.Generic;
using System.Text;
using cyreno.Unity.Infrastructure.Serialization.Json;

namespace Assets.Scripts.JsonDataObjects
{
    [JsonDataContract]
    public class TournamentDataJson
    {
        [JsonDataMember(Name = "tournamentDuration")]
        public int TournamentDuration { get; set; }
        [JsonDataMember(Name = "tournamentInterval")]
        public int TournamentInterval { get; set; }
        /// <summary>
        /// TournamentWins, TournamentBotsBalance, TournamentMinBet and
        /// TournamentPrizepoolContribution are iterated without a null check, so conversion to the
        /// message needs all four set, even if only to empty arrays.
        /// </summary>
        [JsonDataMember(Name = "tournamentWins")]
        public double[] TournamentWins { get; set; }
        [JsonDataMember(Name = "tournamentInitialBotsMin")]
        public int TournamentInitialBotsMin { get; set; }
        [JsonDataMember(Name = "tournamentInitialBotsMax")]
        public int TournamentInitialBotsMax { get; set; }
        [JsonDataMember(Name = "tournamentAddedBotsMin")]
        public int TournamentAddedBotsMin { get; set; }
        [JsonDataMember(Name = "tournamentAddedBotsMax")]
        public int TournamentAddedBotsMax { get; set; }
        [JsonDataMember(Name = "tournamentAddedBotsChance")]
        public double TournamentAddedBotsChance { get; set; }
        [JsonDataMember(Name = "tournamentBotsBalance")]
        public int[] TournamentBotsBalance { get; set; }
        [JsonDataMember(Name = "tournamentBotsThreshold")]
        public int TournamentBotsThreshold { get; set; }
        [JsonDataMember(Name = "tournamentMinBet")]
        public int[] TournamentMinBet { get; set; }
        [JsonDataMember(Name = "tournamentPrizepoolContribution")]
        public int[] TournamentPrizepoolContribution { get; set; }
        [JsonDataMember(Name = "tournamentLargestMinSpinInterval")]
        public int TournamentLargestMinSpinInterval { get; set; }
        [JsonDataMember(Name = "tournamentMaxSpinInterval")]
        public int TournamentMaxSpinInterval { get; set; }

        /// <summary>
        /// Scalars print as "name value". The two arrays print in brackets, with each item followed
        /// by ", ", so a list ends with a trailing separator, e.g. [1, 2, ].
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("tournamentDuration " + TournamentDuration);
            builder.AppendLine("tournamentInterval " + TournamentInterval);
            builder.AppendLine("tournamentInitialBotsMin " + TournamentInitialBotsMin);
            builder.AppendLine("tournamentInitialBotsMax " + TournamentInitialBotsMax);
            builder.AppendLine("tournamentAddedBotsMin " + TournamentAddedBotsMin);
            builder.AppendLine("tournamentAddedBotsMax " + TournamentAddedBotsMax);
            builder.AppendLine("tournamentAddedBotsChance " + TournamentAddedBotsChance);
            builder.AppendLine("tournamentLargestMinSpinInterval " + TournamentLargestMinSpinInterval);
            builder.AppendLine("tournamentPrizepoolContribution " + TournamentMaxSpinInterval);

            builder.Append("TournamentWins [");
            foreach (double tournamentWin in TournamentWins)
            {
                builder.Append(tournamentWin + ", ");
            }
            builder.AppendLine("]");

            builder.Append("TournamentBotsBalance [");
            foreach (int balance in TournamentBotsBalance)
            {
                builder.Append(balance + ", ");
            }
            builder.AppendLine("]");
            return builder.ToString();
        }

        /// <summary>
        /// Returns a new message built from the current property values; this object itself is not
        /// changed.
        /// </summary>
        public TournamentData ToProtoTournamentData()
        {
            // CreateBuilder gives a mutable builder and Build at the end produces the message, so
            // all setters and adds must come before Build.
            var protoTournamentData = TournamentData.CreateBuilder();

            protoTournamentData.SetTournamentDuration(TournamentDuration);
            protoTournamentData.SetTournamentInterval(TournamentInterval);
            protoTournamentData.SetTournamentInitialBotsMin(TournamentInitialBotsMin);
            protoTournamentData.SetTournamentInitialBotsMax(TournamentInitialBotsMax);
            protoTournamentData.SetTournamentAddedBotsMin(TournamentAddedBotsMin);
            protoTournamentData.SetTournamentAddedBotsMax(TournamentAddedBotsMax);
            // TournamentAddedBotsChance is the only scalar passed as a double; the others are
            // ints.
            protoTournamentData.SetTournamentAddedBotsChance(TournamentAddedBotsChance);
            protoTournamentData.SetTournamentBotsThreshold(TournamentBotsThreshold);
            protoTournamentData.SetTournamentLargestMinSpinInterval(TournamentLargestMinSpinInterval);
            protoTournamentData.SetTournamentMaxSpinInterval(TournamentMaxSpinInterval);

            // Items are added in array order, so the message keeps the order they had here.
            foreach (double tournamentWin in TournamentWins)
            {
                protoTournamentData.AddTournamentWin(tournamentWin);
            }

            foreach (int tournamentBotsBalance in TournamentBotsBalance)
            {
                protoTournamentData.AddTournamentBotsBalance(tournamentBotsBalance);
            }

            foreach (int bet in TournamentMinBet)
            {
                protoTournamentData.AddTournamentMinBet(bet);
            }

            foreach (int prizepool in TournamentPrizepoolContribution)
            {
                protoTournamentData.AddTournamentPrizepoolContribution(prizepool);
            }

            return protoTournamentData.Build();
        }

        /// <summary>
        /// Overwrites every property of this instance from the message; nothing is merged with
        /// earlier values.
        /// </summary>
        public void FromProtoTournamentData(TournamentData tournamentData)
        {
            TournamentDuration = tournamentData.TournamentDuration;
            TournamentInterval = tournamentData.TournamentInterval;
            TournamentInitialBotsMin = tournamentData.TournamentInitialBotsMin;
            TournamentInitialBotsMax = tournamentData.TournamentInitialBotsMax;
            TournamentAddedBotsMin = tournamentData.TournamentAddedBotsMin;
            TournamentAddedBotsMax = tournamentData.TournamentAddedBotsMax;
            TournamentAddedBotsChance = tournamentData.TournamentAddedBotsChance;
            TournamentBotsThreshold = tournamentData.TournamentBotsThreshold;
            TournamentLargestMinSpinInterval = tournamentData.TournamentLargestMinSpinInterval;
            TournamentMaxSpinInterval = tournamentData.TournamentMaxSpinInterval;

            // Repeated fields are copied into lists so they can be sorted: wins of 3, 1, 2 end up
            // stored as 1, 2, 3.
            var tournamentWins = new List<double>();
            foreach (double win in tournamentData.TournamentWinList)
            {
                tournamentWins.Add(win);
            }
            // The sort is ascending and keeps duplicates; an empty list yields an empty array
            // rather than null.
            tournamentWins.Sort();

            var tournamentBotsBalances = new List<int>();
            foreach (int balance in tournamentData.TournamentBotsBalanceList)
            {
                tournamentBotsBalances.Add(balance);
            }
            tournamentBotsBalances.Sort();

            var tournamentMinBet = new List<int>();
            foreach (int bet in tournamentData.TournamentMinBetList)
            {
                tournamentMinBet.Add(bet);
            }
            tournamentMinBet.Sort();

            var tournamentPrizepoolContribution = new List<int>();
            foreach (int prizepool in tournamentData.TournamentPrizepoolContributionList)
            {
                tournamentPrizepoolContribution.Add(prizepool);
            }
            tournamentPrizepoolContribution.Sort();

            // Arrays are assigned only after all four lists are built. An exception while reading
            // the message therefore leaves these arrays unchanged, though the scalars above have
            // already been overwritten.
            TournamentWins = tournamentWins.ToArray();
            TournamentBotsBalance = tournamentBotsBalances.ToArray();
            TournamentMinBet = tournamentMinBet.ToArray();
            TournamentPrizepoolContribution = tournamentPrizepoolContribution.ToArray();
        }
    }
}
