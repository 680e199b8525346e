using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.FBLogInBonusDialog.Scripts
{
    /// <summary>
    /// Requests the "FBLoginBonusDialog" prefab at a given priority, with no extra data.
    /// </summary>
    public class FBLoginBonusDialogPayload : BaseOpenDialogPayload
    {
        public FBLoginBonusDialogPayload(DialogPriority priority)
            : base("FBLoginBonusDialog", priority, false, true, true)
        {
        }
    }
}
