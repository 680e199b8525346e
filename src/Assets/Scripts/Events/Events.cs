/*
 * Static events for high score updates and bet changes, each with a Dispatch method that invokes
 * subscribers only when at least one exists.
 */
namespace Assets.Scripts.Events
{
    public static class Events
    {
        public delegate void UpdateHighscore(double newValue);
        public static event UpdateHighscore onHighscoreUpdate;
        public static void DispatchUpdateHighscore(double newScore) { if (onHighscoreUpdate != null) onHighscoreUpdate(newScore); }

        public delegate void BetChanged(int currentBet);
        public static event BetChanged onBetChanged;
        /// <summary>
        /// The argument is passed straight through as currentBet.
        /// </summary>
        public static void DispatchBetChanged(int currentBet) { if (onBetChanged != null) onBetChanged(currentBet); }
    }
}
