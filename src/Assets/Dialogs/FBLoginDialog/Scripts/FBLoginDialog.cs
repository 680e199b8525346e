/*
 * Offers Facebook sign-in and answers the opener through the payload's PromiseResolver with
 * Skipped, LoginFail or LoginSuccess. Initialize keeps the payload and fills the bonus label when
 * one is assigned. Sign-in disables both buttons and starts the Facebook login. The login callback
 * or the skip button resolves the promise and dismisses the dialog.
 */
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.FBLoginDialog.Scripts
{
    public class FBLoginDialog : BaseDialog
    {
        private const string LastSave = "Last save: ";
        private const string Credits = " credits";
        private const string Level = "Level ";

        public Text LoginBonusValue;
        public Button SignInButton;
        public Button SkipButton;

        private BaseOpenDialogPayload _payload;
        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            _payload = payload;

            if (LoginBonusValue != null)
            {
                LoginBonusValue.text = StringFormatHelper.FormatComma(GenericSingleton<GameProperties>.Instance.GameData.Bonus.FacebookConnectBonus);
            }
        }

        public void OnSignInPress()
        {
            LogMessage.Log(string.Format("{0}: Connect click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            // Both buttons stay disabled until dismissal, so a second tap cannot start another
            // login or a skip.
            SignInButton.interactable = false;
            SkipButton.interactable = false;

            // Only the prefab named "FB_Log_In_1" stops the sync timer and forces auto-spin off
            // before login. Other prefab names skip both steps.
            if (_payload.DialogPrefabName == "FB_Log_In_1")
            {
                SyncManager.Instance.StopTimer();
                GameManager.Instance.Slot.ForceAutoSpinStop();
            }

            FacebookHelper.Instance.Login(OnFacebookLogin, true);

        }

        public void OnSkipPress()
        {
            LogMessage.Log(string.Format("{0}: Skip click", name), LogMessage.LogType.Info);
            _payload.PromiseResolver(FBLoginDialogResult.Skipped);
            DismissDialog();
        }

        private void OnFacebookLogin(ILoginResult result)
        {
            // Success is judged by whether the user is still a guest after login, not by the
            // ILoginResult passed in.
            if (UserDataManager.Instance.IsGuest)
            {
                _payload.PromiseResolver(FBLoginDialogResult.LoginFail);
            }
            else
            {
                _payload.PromiseResolver(FBLoginDialogResult.LoginSuccess);
            }

            DismissDialog();
        }
    }
}
