/*
 * Builds the "CommonMessageDialog" payload. The body text is not passed in but looked up in
 * CommonDialogData.Data, using dialogTitle as the key, so each title needs an entry there. The
 * button label defaults to "OK" and the click action is optional.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.CommonMessageDialog.Scripts
{
    public class CommonMessageDialogPayload : BaseOpenDialogPayload
    {
        public CommonMessageDialogPayload(DialogPriority priority, string dialogTitle, string buttonTitle = "OK", System.Action action = null) : base("CommonMessageDialog", priority)
        {
            DialogTitle = dialogTitle;
            DialogText = CommonDialogData.Data[dialogTitle];
            ButtonTitle = buttonTitle;
            OnClickAction = action;
        }

        public string DialogTitle { get; private set; }
        public string DialogText { get; private set; }
        public string ButtonTitle { get; private set; }
        public System.Action OnClickAction { get; private set; }
    }
}
