/*
 * Requests the TripleOfferSaleDialog at a caller-chosen priority, passing the fixed base flags
 * false, false and true.
 */
using Assets.Scripts.Common.Dialogs;
using RSG;

namespace Assets.Dialogs.TripleOfferSaleDialog.Scripts
{
    public class TripleOfferSaleDialogPayload : BaseOpenDialogPayload
    {
        public TripleOfferSaleDialogPayload(DialogPriority priority) : base(nameof(TripleOfferSaleDialog), priority, false, false, true)
        {
        }
    }
}
