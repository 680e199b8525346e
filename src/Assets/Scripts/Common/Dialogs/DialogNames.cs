/*
 * Maps dialog identifiers to the string names used to look dialogs up. Several values differ from
 * their identifiers: PurchaseConfirmDialog is "PurchaseConfirmationDialog", QuitGameDialog is
 * "ExitDialog", CouponDialog is "BonusCouponDialog", and the two FB login variants are
 * "FB_Log_In_1" and "FB_Log_In_2". Search by value, not by identifier, when matching names.
 */
namespace Assets.Scripts.Common.Dialogs
{
	public static class DialogNames
	{
		public const string PurchaseDialog =		"PurchaseDialog";
		public const string BonusRewardsDialog =	"BonusRewardsDialog";
		public const string MiniGameDialog =		"MiniGameDialog";
		public const string LevelupDialog =			"LevelupDialog";
		public const string SettingsDialog =		"SettingsDialog";
		public const string DailyBonusDialog =		"DailyBonusDialog";
        public const string TomorrowBonusDialog =   "TomorrowBonusDialog";
		public const string PaytableDialog =		"PaytableDialog";
		public const string PurchaseConfirmDialog =	"PurchaseConfirmationDialog";
		public const string QuitGameDialog =		"ExitDialog";
		public const string TournamentWinDialog =	"TournamentWinDialog";
		public const string GenericWaitForDialog =  "GenericWaitForDialog";
		public const string JackpotWinDialog = "JackpotWinDialog";
		public const string CommonMessageDialog = "CommonMessageDialog";
        public const string CommonMessageUndismissableDialog = "CommonMessageUndismissableDialog";
        /// <summary>
        /// The A and B login dialogs are two separate variants with distinct names.
        /// </summary>
        public const string FBLogInDialogA = "FB_Log_In_1";
        public const string FBLogInDialogB = "FB_Log_In_2";
        public const string CouponDialog = "BonusCouponDialog";
        public const string SpecialOfferDialog = "SpecialOfferDialog";
        public const string SpecialOfferTripleDialog = "SpecialOfferTripleDialog";
        public const string SyncDialog = "SyncDialog";
        public const string FBLoginBonusDialog = "FBLoginBonusDialog";
        public const string TripleOfferSaleDialog = "TripleOfferSaleDialog";
	}
}
