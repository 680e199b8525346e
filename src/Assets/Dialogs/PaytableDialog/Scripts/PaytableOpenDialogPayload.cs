/*
 * The prefab name is "PaytableDialog" plus the machine name, so each machine needs its own
 * paytable prefab.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.PaytableDialog.Scripts
{
    public class PaytableOpenDialogPayload : BaseOpenDialogPayload
    {
        public PaytableOpenDialogPayload(DialogPriority priority, string machineName)
            : base("PaytableDialog" + machineName, priority, false, true, true)
        {
        }
    }
}
