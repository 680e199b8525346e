/*
 * Holds the analytics property keys as string constants. Each value is spelled exactly like its
 * identifier, unlike several event names in AppEventNames. The keys are grouped into regions for
 * user state, likes, jackpot ranks, session totals, bets, identity, purchase, tournament results,
 * jackpot resets and bonuses. The whole class sits inside one outer region, with the other regions
 * nested in it. Renaming a value changes the property key that is recorded. Renaming an identifier
 * only affects the code that refers to it.
 */
namespace Assets.Scripts.Common.Analytics
{
	public static class AppEventPropertyNames
	{
		#region App Event Property Names

        /// <summary>
        /// Current balance, experience, level and user type, describing the player's present state.
        /// </summary>
        public const string CreditsBalance = "CreditsBalance";
        public const string XPPoints = "XPPoints";
        public const string Level = "Level";
        public const string UserType = "UserType";
        /// <summary>
        /// The keys with the LT prefix form one group, covering session count, credits spent, won
        /// and bought, purchase count and amount spent. Use the prefix as it stands.
        /// </summary>
        public const string LTSessionCount = "LTSessionCount";
        public const string LTCreditsSpent = "LTCreditsSpent";
        public const string LTCreditsWon = "LTCreditsWon";
        public const string LTCreditsBought = "LTCreditsBought";
        public const string LTPurchaseCount = "LTPurchaseCount";
        public const string LTSpent = "LTSpent";
        public const string DaysSinceLastPurchase = "DaysSinceLastPurchase";
        public const string ABTestGroup = "ABTestGroup";
        /// <summary>
        /// The last-purchase keys are separate from PackageName, PackageAmount and PackagePrice in
        /// the Purchase region, so the two groups can carry different packages.
        /// </summary>
        public const string LastPurchasePackageName = "LastPurchasePackageName";
        public const string LastPurchasePackageAmount = "LastPurchasePackageAmount";
        public const string LastPurchasePackagePrice = "LastPurchasePackagePrice";
        /// <summary>
        /// Keys for the data versions of tournament, jackpot, game, bonus and progression are
        /// spread across this block. NextDailyBonusAmount and PlayedYesterday sit between them.
        /// </summary>
        public const string TournamentDataVersion = "TournamentDataVersion";
        public const string NextDailyBonusAmount = "NextDailyBonusAmount";
        public const string PlayedYesterday = "PlayedYesterday";
        public const string JackpotDataVersion = "JackpotDataVersion";
        public const string GameDataVersion = "GameDataVersion";
        public const string BonusDataVersion = "BonusDataVersion";
        public const string ProgressionDataVersion = "ProgressionDataVersion";
        #region User Liked

        /// <summary>
        /// LikedUs and LikedUsDateTime form a pair for the user-liked state and the time it was
        /// set.
        /// </summary>
        public const string LikedUs = "LikedUs";
        public const string LikedUsDateTime = "LikedUsDateTime";

        #endregion
        #region Jackpot

        /// <summary>
        /// There is one amount key for each of jackpot ranks 1 to 3. Adding a fourth rank needs its
        /// own constant.
        /// </summary>
        public const string JackpotRank1Amount = "JackpotRank1Amount";
        public const string JackpotRank2Amount = "JackpotRank2Amount";
        public const string JackpotRank3Amount = "JackpotRank3Amount";

        #endregion

        public const string DaysSinceInstall = "DaysSinceInstall";

        #region Session Data
        /// <summary>
        /// The session keys mirror the LT-prefixed group, plus a spin count and the sum of bonuses
        /// collected in the session.
        /// </summary>
        public const string SessionSpinCount = "SessionSpinCount";
        public const string SessionCreditsSpent = "SessionCreditsSpent";
        public const string SessionCreditsWon = "SessionCreditsWon";
        public const string SessionCreditsBought = "SessionCreditsBought";
        public const string SessionPurchaseCount = "SessionPurchaseCount";
        public const string SessionBonusCollectedSum = "SessionBonusCollectedSum";
        #endregion

        /// <summary>
        /// MachineName, Bet and PreviousBet describe the machine and the bet values.
        /// </summary>
        public const string MachineName = "MachineName";
        public const string Bet = "Bet";
        public const string PreviousBet = "PreviousBet";


        public const string CurrentTournamentLevel = "CurrentTournamentLevel";

        public const string CurrentJackpotAmount = "CurrentJackpotAmount";

        /// <summary>
        /// There are three identity keys: the general user ID, the FB ID and the guest ID. Platform
        /// and Currency follow as device and money context.
        /// </summary>
        public const string UserID = "UserID";
        public const string UserFBID = "UserFBID";
        public const string UserGuestID = "UserGuestID";
        public const string Platform = "Platform";
        public const string LevelBonusAmount = "LevelBonusAmount";
        public const string Currency = "Currency";
         #region Purchase

        public const string PackageName = "PackageName";
        public const string PackageAmount = "PackageAmount";
        public const string PackagePrice = "PackagePrice";

        /// <summary>
        /// FTD and PurchaseTrigger belong to the Purchase region. Use FTD as it stands.
        /// </summary>
        public const string FTD = "FTD";
        public const string PurchaseTrigger = "PurchaseTrigger";

        #endregion

        #region Tournament

        /// <summary>
        /// Tournament result keys cover prize, place, pot, bots, out-of-coins, total bets, points
        /// and average bet.
        /// </summary>
        public const string TournamentPrizeWon = "TournamentPrizeWon";
        public const string TournamentPlace = "TournamentPlace";
        public const string TournamentPot = "TournamentPot";
        public const string TournamentBots = "TournamentBots";
        public const string TournamentOutOfCoins = "TournamentOutOfCoins";
        public const string TournamentTotalBets = "TournamentTotalBets";
        public const string TournamentPoints = "TournamentPoints";
        public const string TournamentAverageBet = "TournamentAverageBet";
        #endregion

        #region Jacpot

        /// <summary>
        /// The jackpot reset keys cover time since reset, amount, level and the new amount after a
        /// reset.
        /// </summary>
        public const string JackpotTimeSinceReset = "JackpotTimeSinceReset";
        public const string JackpotResetAmount = "JackpotResetAmount";
        public const string JackpotResetLevel = "JackpotResetLevel";
        public const string JackpotResetNewAmount = "JackpotResetNewAmount";

        #endregion
        /// <summary>
        /// BonusType and BonusAmount describe a collected bonus. DialogName names a dialog.
        /// </summary>
        public const string BonusType = "BonusType";
        public const string BonusAmount = "BonusAmount";
        public const string DialogName = "DialogName";

        /// <summary>
        /// SecondsToLoad is the last key, outside any inner region but still inside the outer one.
        /// </summary>
        public const string SecondsToLoad = "SecondsToLoad";
        #endregion
	}
}
