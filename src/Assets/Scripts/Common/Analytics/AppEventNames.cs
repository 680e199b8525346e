/*
 * Holds the custom analytics event names as string constants, so every caller uses one spelling.
 * The string value, not the identifier, is the name. Several values contain spaces where the
 * identifiers have none: PurchaseRequested is "Purchase Requested" and Session1stSpin is "Session
 * 1st Spin". Changing a value therefore changes the stored event name, while code that refers to
 * the identifier keeps compiling.
 */
namespace Assets.Scripts.Common.Analytics
{
	public static class AppEventNames
	{
		#region Custom Analytics Event Names

		public const string Install = "Install";
		public const string AchievedLevel = "AchievedLevel";
		public const string ActivatedApp = "ActivatedApp";
		/// <summary>
		/// The spaced names start here and make up most of the later entries, from LoaderStarted
		/// on; the others are identical to their identifiers.
		/// </summary>
		public const string PurchaseRequested = "Purchase Requested";
		public const string Purchased = "Purchased";
		public const string NotEnoughCoins = "NotEnoughCoins";    
		public const string ChangedBet = "ChangedBet";
		public const string ChangedBetMax = "ChangedBetMax";
		public const string TournamentOver = "TournamentOver";
		public const string JackpotWon = "JackpotWon";
		public const string JackpotReset = "JackpotReset";   
        public const string BonusCollected = "BonusCollected";
        public const string InitialSync = "InitialSync";
        public const string LoaderStarted = "Loader Started";
        public const string LoaderComplete = "Loader Complete";
        public const string ShowPickPrizeScreen = "Show Pick Prize Screen";
        public const string CompletePickPrizeScreen = "Complete Pick Prize Screen";
        public const string ShowPurchaseDialog = "Show Purchase Dialog";
        /// <summary>
        /// The session spin names mark the 1st, 3rd, 5th and 20th spins only; no other spin counts
        /// have a name here.
        /// </summary>
        public const string Session1stSpin = "Session 1st Spin";
        public const string Session3rdSpin = "Session 3rd Spin";
        public const string Session5thSpin = "Session 5th Spin";
        public const string Session20thSpin = "Session 20th Spin";
        public const string SwitchedTheme = "Switched Theme";
		#endregion
	}
}
