/*
 * Carries the prize amount and finishing place to TournamentWinDialog, which copies both in
 * Initialize; both are fixed at construction.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.TournamentWinDialog.Scripts
{
    public class TournamentWinDialogPayload : BaseOpenDialogPayload
    {
        public TournamentWinDialogPayload(DialogPriority priority, long winAmount, int place) : base(nameof(TournamentWinDialog), priority, false, true, true)
        {
            WinAmount = winAmount;
            Place = place;
        }

        public long WinAmount
        {
            get;
            private set;
        }

        /// <summary>
        /// Places 1 to 3 are shown as ordinal words.
        /// </summary>
        public int Place
        {
            get;
            private set;
        }
    }
}
