/*
 * Requests the "DailyBonusDialog" prefab at a given priority, with no extra data.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.DailyBonusDialog.Scripts
{
    public class DailyBonusOpenDialogPayload : BaseOpenDialogPayload
    {
        public DailyBonusOpenDialogPayload(DialogPriority priority)
            : base("DailyBonusDialog", priority, false, true, true)
        {
        }
    }
}
