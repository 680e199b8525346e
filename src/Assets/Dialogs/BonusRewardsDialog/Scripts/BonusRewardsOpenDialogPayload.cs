/*
 * Opens the dialog registered as "BonusRewardsDialog" at the given priority, with no other data.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public class BonusRewardsOpenDialogPayload : BaseOpenDialogPayload
    {
        public BonusRewardsOpenDialogPayload(DialogPriority priority) : base("BonusRewardsDialog", priority)
        {
        }
    }
}
