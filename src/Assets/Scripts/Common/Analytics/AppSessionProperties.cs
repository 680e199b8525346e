/*
 * Singleton counters for the current app session: spins, credits spent, won and bought, purchases,
 * and collected bonus.
 */
namespace Assets.Scripts.Common.Analytics
{
    using Assets.Scripts.Infra;

    public class AppSessionProperties : GenericSingleton<AppSessionProperties>
    {
        public int SessionSpinCount;

        public int SessionCreditsSpent;

        public int SessionCreditsWon;

        public int SessionCreditsBought;

        public int SessionPurchaseCount;

        public float SessionBonusCollectedSum;
    }
}
