/*
 * Carries the request to open the dialog named "PurchaseDialog" at the caller's priority with
 * fixed base flags, plus an out-of-coins flag that defaults to false.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.PurchaseDialog.Scripts
{
    public class PurchaseOpenDialogPayload : BaseOpenDialogPayload
    {
        public PurchaseOpenDialogPayload(DialogPriority priority, bool isOutOfCoins = false)
                : base("PurchaseDialog", priority, false, false, true)
        {
            IsOutOfCoins = isOutOfCoins;
        }

        public bool IsOutOfCoins { get; private set; }
    }
}
