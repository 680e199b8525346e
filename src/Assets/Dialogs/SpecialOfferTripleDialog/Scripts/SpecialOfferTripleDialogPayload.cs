/*
 * Requests the dialog named SpecialOfferTripleDialog at a caller-chosen priority, passing the
 * fixed base flags false, false and true.
 */
using Assets.Scripts.Common.Dialogs;
using RSG;

namespace Assets.Dialogs.SpecialOfferTripleDialog.Scripts
{
    public class SpecialOfferTripleDialogPayload : BaseOpenDialogPayload
    {
        public SpecialOfferTripleDialogPayload(DialogPriority priority) : base(nameof(SpecialOfferTripleDialog), priority, false, false, true)
        {
        }
    }
}
