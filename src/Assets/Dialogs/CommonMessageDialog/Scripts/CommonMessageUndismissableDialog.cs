/*
 * Shows a title, a message and one button from a CommonMessageUndismissableDialogPayload, and
 * returns false from IsDismissible. Initialize copies the payload's strings into the labels, and
 * OnOkButton runs the payload's action, if there is one, and logs the click.
 */
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.CommonMessageDialog.Scripts
{
    public class CommonMessageUndismissableDialog : BaseDialog
    {
        public Text TitleText;
        public Text MessageText;
        public Button OkButton;

        private CommonMessageUndismissableDialogPayload _payload;
        public override void Initialize(BaseOpenDialogPayload payload)
        {
            _payload = (CommonMessageUndismissableDialogPayload)payload;
            TitleText.text = _payload.DialogTitle;
            MessageText.text = _payload.DialogText;
            OkButton.GetComponentInChildren<Text>().text = _payload.ButtonTitle;
        }

        public virtual void OnOkButton()
        {
            // With no action, the click does nothing and is not logged. This method never calls
            // DismissDialog itself.
            if (_payload.OnClickAction != null)
            {
                _payload.OnClickAction();
                LogMessage.Log(string.Format("{0}: OK click", _payload.DialogTitle), LogMessage.LogType.Info);
            }
        }

        public override bool IsDismissible()
        {
            return false;
        }
    }
}
