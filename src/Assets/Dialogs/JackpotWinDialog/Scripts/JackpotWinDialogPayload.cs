using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.JackpotWinDialog.Scripts
{
    /// <summary>
    /// Requests the "JackpotWinDialog" prefab at a given priority and carries the amount won as a
    /// long.
    /// </summary>
    public class JackpotWinDialogPayload:BaseOpenDialogPayload
    {
        public JackpotWinDialogPayload(DialogPriority priority, long winAmount) : base("JackpotWinDialog", priority, false, true, true)
        {
            WinAmount = winAmount;
        }

        public long WinAmount { get; private set; }
    }
}
