/*
 * Requests the "PurchaseConfirmationDialog" prefab and carries the purchased credit amount as a
 * long.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.PurchaseConfirmationDialog.Scripts
{
    public class PurchaseConfirmOpenDialogPayload : BaseOpenDialogPayload
    {
        public PurchaseConfirmOpenDialogPayload(DialogPriority priority, long purchasedAmount)
            : base("PurchaseConfirmationDialog", priority, false, true, true)
        {
            PurchasedAmount = purchasedAmount;
        }

        public long PurchasedAmount { get; private set; }
    }
}
