/*
 * Yes quits the whole application, No only dismisses the dialog, and the dialog always reports
 * itself as dismissible.
 */
using Assets.Scripts.Common.Dialogs;

using UnityEngine;

namespace Assets.Dialogs.QuitGameDialog.Scripts
{
    public class QuitGameDialog : BaseDialog
    {
        public void OnYesButton()
        {
            Application.Quit();
        }

        public void OnNoButton()
        {
            DismissDialog();
        }

        public override bool IsDismissible()
        {
            return true;
        }
    }
}
