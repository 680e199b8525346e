/*
 * Carries the request to open the dialog named "SpecialOfferDialog" at the caller's priority, plus
 * an out-of-coins flag, defaulting to false, that the dialog reads in Initialize.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.SpecialOfferDialog.Scripts
{
    public class SpecialOfferDialogPayload: BaseOpenDialogPayload
    {
        public SpecialOfferDialogPayload(DialogPriority priority, bool isOutOfCoins = false)
                : base("SpecialOfferDialog", priority, false, false, true)
        {
            IsOutOfCoins = isOutOfCoins;
        }

        public bool IsOutOfCoins { get; private set; }
    }
}
