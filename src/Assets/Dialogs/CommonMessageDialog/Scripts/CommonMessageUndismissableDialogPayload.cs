/*
 * Carries the title, message, button label and optional click action for the prefab named
 * "CommonMessageUndismissableDialog". The message is looked up in CommonDialogData.Data, using the
 * title as the key.
 */
using System;
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.CommonMessageDialog.Scripts
{
    public class CommonMessageUndismissableDialogPayload: BaseOpenDialogPayload
    {
        /// <summary>
        /// The button label defaults to "OK" and the action defaults to null.
        /// </summary>
        public CommonMessageUndismissableDialogPayload(DialogPriority priority, string dialogTitle, string buttonTitle = "OK", Action action = null) : base("CommonMessageUndismissableDialog", priority, false, true, true)
        {
            DialogTitle = dialogTitle;
            DialogText = CommonDialogData.Data[dialogTitle];
            ButtonTitle = buttonTitle;
            OnClickAction = action;
        }

        public string DialogTitle { get; private set; }

        public string DialogText { get; private set; }

        public string ButtonTitle { get; private set; }

        public Action OnClickAction { get; private set; }
    }
}
