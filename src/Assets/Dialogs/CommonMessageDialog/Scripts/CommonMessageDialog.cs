/*
 * Shows a title, message and button label taken from a CommonMessageDialogPayload. OK runs the
 * payload's optional action, then dismisses the dialog, and the back button may also dismiss it.
 */
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using UnityEngine.UI;

namespace Assets.Dialogs.CommonMessageDialog.Scripts
{
    public class CommonMessageDialog : BaseDialog
    {
        public Text TitleText;
        public Text MessageText;
        public Button OkButton;
        private CommonMessageDialogPayload _payload;

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            _payload = (CommonMessageDialogPayload) payload;

            TitleText.text = _payload.DialogTitle;
            MessageText.text = _payload.DialogText;
            OkButton.GetComponentInChildren<Text>().text = _payload.ButtonTitle;
        }

        public virtual void OnOkButton()
        {
            // The action runs before dismissal, and the click is logged only when an action
            // exists.
            if (_payload.OnClickAction != null)
            {
                _payload.OnClickAction();
                LogMessage.Log(string.Format("{0}: OK click", _payload.DialogTitle));
            }
            DismissDialog();
        }

        public override bool IsDismissible()
        {
            return true;
        }

    }
}
