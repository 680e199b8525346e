/*
 * Shows the credits just won from the daily bonus and twice that amount as tomorrow's value. Start
 * sends the amount to analytics, and the play button plays a click sound and closes the dialog.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.TomorrowBonusDialog.Scripts
{
    public class TomorrowBonusDialog : BaseDialog
    {
        public Text CreditsWonValue;
        public Text DoubleTommorowValue;

        protected void Start()
        {
            var creditsWon = UserDataManager.Instance.User.NextDailyBonusAmount;
            // Tomorrow's figure is always double the current bonus, so 5000 becomes 10000.
            var doubleTommorow = creditsWon * 2;

            // Print it to the screen
            CreditsWonValue.text = StringFormatHelper.FormatComma(creditsWon);
            DoubleTommorowValue.text = StringFormatHelper.FormatComma(doubleTommorow);

            // Sent from Start, so it fires once for each dialog instance.
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Complete Pick Prize Screen", 1f, true, false, new Dictionary<string, object>
            {
                { "BonusAmount", creditsWon }
            });
        }

        public void OnPlayPress()
        {
            LogMessage.Log($"{name}: Play click", LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            DismissDialog();
        }
    }
}
