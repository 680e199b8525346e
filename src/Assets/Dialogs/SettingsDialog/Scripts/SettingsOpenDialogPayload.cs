/*
 * Requests the dialog named "SettingsDialog" at the caller's priority, with fixed base flags and
 * no extra data.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.SettingsDialog.Scripts
{
    public class SettingsOpenDialogPayload : BaseOpenDialogPayload
    {
        public SettingsOpenDialogPayload(DialogPriority priority) : base("SettingsDialog", priority, false, true, true)
        {
        }
    }
}
