/*
 * Requests the TomorrowBonusDialog at a caller-chosen priority, passing the fixed base flags
 * false, true and true.
 */
using Assets.Scripts.Common.Dialogs;
using RSG;

namespace Assets.Dialogs.TomorrowBonusDialog.Scripts
{
    public class TomorrowBonusOpenDialogPayload : BaseOpenDialogPayload
    {
        public TomorrowBonusOpenDialogPayload(DialogPriority priority) : base(nameof(TomorrowBonusDialog), priority, false, true, true)
        {
        }
    }
}
