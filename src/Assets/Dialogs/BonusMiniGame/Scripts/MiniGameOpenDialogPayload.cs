/*
 * Opens the dialog registered as "MiniGameDialog" at the given priority and carries no other data.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.BonusMiniGame.Scripts
{
    public class MiniGameOpenDialogPayload : BaseOpenDialogPayload
    {
        public MiniGameOpenDialogPayload(DialogPriority priority) : base("MiniGameDialog", priority)
        {
        }
    }
}
