/*
 * Singleton holding per-rank tournament data for the session, with three slots indexed by rank
 * from 0 to 2.
 */
namespace Assets.Scripts.Common.Analytics
{
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Scripts.Infra;

    public class TournamentSessionStatistics : GenericSingleton<TournamentSessionStatistics>
    {
        private const int Ranks = 3;

        private TournamentProperties[] _tournamentData;

        /// <summary>
        /// Builds the three slots on first access, or again if the array is empty, so callers never
        /// see null entries. Any rank outside 0 to 2 throws IndexOutOfRangeException.
        /// </summary>
        public TournamentProperties[] TournamentData
        {
            get
            {
                if (this._tournamentData == null || this._tournamentData.Length == 0)
                {
                    this._tournamentData = new TournamentProperties[Ranks];

                    for (int i = 0; i < Ranks; i++)
                    {
                        this._tournamentData[i] = new TournamentProperties();
                    }
                }

                return this._tournamentData;
            }
        }

        /// <summary>
        /// Replaces the slot for this rank with a fresh entry, which clears its bets and
        /// out-of-coins count.
        /// </summary>
        public void Init(int rank)
        {
            this.TournamentData[rank] = new TournamentProperties();
        }

        /// <summary>
        /// Uses integer division, so bets 5 and 6 give 11/2 = 5. No bets gives 0. LINQ's int Sum
        /// throws OverflowException if the total passes int.MaxValue.
        /// </summary>
        public int GetAverageBet(int rank)
        {
            int result = 0;

            var bets = this.TournamentData[rank].Bets;

            if (bets != null && bets.Count > 0)
            {
                result = bets.Sum() / bets.Count;
            }

            return result;
        }

        public class TournamentProperties
        {
            public int OutOfCoins;

            public List<int> Bets;

            public TournamentProperties()
            {
                this.Bets = new List<int>();
            }
        }
    }
}
