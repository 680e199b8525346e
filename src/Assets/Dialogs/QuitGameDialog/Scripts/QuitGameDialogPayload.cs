/*
 * Requests the dialog named "ExitDialog" at the caller's priority, with fixed base flags and no
 * extra data.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.QuitGameDialog.Scripts
{
    public class QuitGameDialogPayload : BaseOpenDialogPayload
    {
        public QuitGameDialogPayload(DialogPriority priority) : base("ExitDialog", priority, false, true, true)
        {
        }
    }
}
