/*
 * Runs the settings screen. Start fills the login label, the sound toggle pair and the support
 * badge from shared game state, and keeps the badge current through the support notification event
 * until OnDestroy removes that subscription. Button methods toggle sound, open the store and
 * policy pages, open support, and log in or out with Facebook. The login path pauses the sync
 * timer and auto-spin and relies on OnFacebookLogin to restart the session or the timer. OnGUI
 * draws a build info label while the dialog exists.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;
using LogMessage = Assets.Scripts.LogMessage;

namespace Assets.Dialogs.SettingsDialog.Scripts
{
    public class SettingsDialog : BaseDialog
    {
        private const string LoginWithFacebookText = "Connect to Facebook";

        private const string LogoutFromFacebookText = "Sign out from Facebook";

        public GameObject SoundOn;

        public GameObject SoundOff;

        public Button RateUsButton;

        public Button LoginFacebookButton;

        public Text LoginButtonTitle;

        public Button TermsButton;

        public Button PrivacyButton;

        public GameObject NotificationBadge;

        public Text NotificationBadgeText;

        private void Start()
        {
            // The label is set only when both the button and its title are assigned; a guest sees
            // the connect text and a logged-in user sees the sign-out text.
            if (LoginFacebookButton != null && LoginButtonTitle != null)
            {
                LoginButtonTitle.text = GenericSingleton<UserDataManager>.Instance.IsGuest
                        ? LoginWithFacebookText
                        : LogoutFromFacebookText;
            }

            SoundOn.SetActive(GameManager.Instance.Sound.IsSoundOn);
            SoundOff.SetActive(!GameManager.Instance.Sound.IsSoundOn);

            UpdateNotificationBadgeStatus();
            // Subscribing after the first update keeps the badge in step with later count changes.
            GameManager.Instance.Support.OnHelpshiftNotificationCountChanged += UpdateNotificationBadgeStatus;
        }

        private void OnDestroy()
        {
            // Removing the handler stops the support object from calling into a destroyed dialog.
            GameManager.Instance.Support.OnHelpshiftNotificationCountChanged -= UpdateNotificationBadgeStatus;
            UpdateNotificationBadgeStatus();
        }

        private void UpdateNotificationBadgeStatus()
        {
            // The badge is visible only for a positive count: 3 shows it with "3", while 0 hides
            // it even though its text still becomes "0".
            NotificationBadge.SetActive(GameManager.Instance.Support.NotificationCount > 0);
            NotificationBadgeText.text = GameManager.Instance.Support.NotificationCount.ToString();
        }

        public void OnSoundPress()
        {
            LogMessage.Log(String.Format("{0}: Sound click", name), LogMessage.LogType.Info);

            if (GameManager.Instance.Sound.IsSoundOn)
            {
                GameManager.Instance.Sound.IsSoundOn = false;
            }
            else
            {
                GameManager.Instance.Sound.IsSoundOn = true;
            }

            // Both objects follow the new flag, so exactly one of them is active.
            SoundOn.SetActive(GameManager.Instance.Sound.IsSoundOn);
            SoundOff.SetActive(!GameManager.Instance.Sound.IsSoundOn);

            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
        }

        public void OnRateUsPress()
        {
            LogMessage.Log(String.Format("{0}: RateUs click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

            Application.OpenURL(UrlContainer.GetAppStoreUrl());
        }

        public void OnFacebookLoginPress()
        {
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

            // Sync and auto-spin stop before any login change; the logout branch restarts the
            // timer at once, while the login branch leaves that to OnFacebookLogin.
            GenericSingleton<SyncManager>.Instance.StopTimer();
            GameManager.Instance.Slot.ForceAutoSpinStop();

            if (GenericSingleton<UserDataManager>.Instance.IsGuest)
            {
                LogMessage.Log(String.Format("{0}: FB Login click", name), LogMessage.LogType.Info);
                GenericSingleton<FacebookHelper>.Instance.Login(OnFacebookLogin, true);
            }
            else
            {
                LogMessage.Log(String.Format("{0}: FB Logout click", name), LogMessage.LogType.Info);
                GenericSingleton<FacebookHelper>.Instance.Logout();
                GenericSingleton<SyncManager>.Instance.StartTimer();
            }

            // The dialog closes in both branches right after the request, without waiting for the
            // login callback.
            DismissDialog();
        }

        public void OnTermsPress()
        {
            LogMessage.Log(String.Format("{0}: Terms click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

            Application.OpenURL("http://gamestudio.example/termsofservice.php");
        }

        public void OnPrivacyPress()
        {
            LogMessage.Log(String.Format("{0}: Privacy click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

            Application.OpenURL("http://gamestudio.example/privacy.php");
        }

        public void OnSupportPress()
        {
            LogMessage.Log(String.Format("{0}: Support click", name), LogMessage.LogType.Info);
            GameManager.Instance.Support.ShowConversation();
            // Only the local badge is hidden; the next count-changed event sets it again from the
            // support count.
            NotificationBadge.SetActive(false);
        }

        public override bool IsDismissible()
        {
            return true;
        }

        protected void OnGUI()
        {
            // A 500 by 25 rectangle placed 15 pixels from the left and 30 pixels above the bottom
            // edge.
            Rect labelRect = new Rect(15, Screen.height - 30, 500, 25);
            string gameVersion = GenericSingleton<GameProperties>.Instance.Settings.GameVersion;
            // Only the first seven characters of the commit string are shown.
            string gitCommit = GenericSingleton<GameProperties>.Instance.Settings.LatestCommitVersion.Substring(0, 7);
            GUI.Label(labelRect,
                      String.Format("{0} {1} ({2}) [{3}]", Application.platform, gameVersion, Application.unityVersion, gitCommit));
        }

        private void OnFacebookLogin(Facebook.Unity.ILoginResult result)
        {
            // The outcome is judged by guest status after the attempt: a user who is no longer a
            // guest goes through a relogin, and otherwise the sync timer stopped before login is
            // restarted.
            if (!GenericSingleton<UserDataManager>.Instance.IsGuest)
            {
                LoginFlowMananger.Relogin();
            }
            else
            {
                GenericSingleton<SyncManager>.Instance.StartTimer();
            }
        }
    }
}
