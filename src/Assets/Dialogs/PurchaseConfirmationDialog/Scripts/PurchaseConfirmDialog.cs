/*
 * Shows how many credits a purchase gave. On collect, it syncs the user with Sync(false) and
 * dismisses the dialog.
 */
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.PurchaseConfirmationDialog.Scripts
{
    public class PurchaseConfirmDialog : BaseDialog
    {
        public Text CreditsPurchasedText;

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            // The cast throws InvalidCastException if any other payload type is passed.
            PurchaseConfirmOpenDialogPayload purchaseConfirmOpenDialogPayload = (PurchaseConfirmOpenDialogPayload) payload;
            CreditsPurchasedText.text = StringFormatHelper.FormatComma(purchaseConfirmOpenDialogPayload.PurchasedAmount);
        }

        public void OnCollcetPress()
        {
            LogMessage.Log(string.Format("{0}: Collect click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            GenericSingleton<UserDataManager>.Instance.Sync(false);
            DismissDialog();
        }

    }
}
