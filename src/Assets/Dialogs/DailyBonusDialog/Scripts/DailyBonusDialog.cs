/*
 * Grants the daily bonus as soon as the dialog starts. When the player taps collect, it plays the
 * collect effects and then moves on to the mini-game. Start pauses the sync timer and works out
 * the amount from the user record. It then credits the balance, sends analytics, resets the bonus
 * time and amount, saves locally, syncs, and restarts the timer. The collect handler only plays
 * sounds and coin effects and syncs user money. One second later it opens the mini-game dialog and
 * dismisses this one.
 */
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine;
using UnityEngine.UI;
using ProtocolBuffers.Data;
using Assets.Dialogs.BonusMiniGame.Scripts;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Analytics;

namespace Assets.Dialogs.DailyBonusDialog.Scripts
{
    public class DailyBonusDialog : BaseDialog
    {
        public GameObject PlayedYesterdayPanel;
        public GameObject PlayedYesterdayPanelGray;
        public Text PlayedYesterdayValue;
        public Text BonusValue;
        public Text TotalBonusValue;

        public GameObject CollectButton;

        protected void Start()
        {
            // The periodic sync is paused while the bonus is applied, and it restarts only after
            // the explicit DAILYBONUS sync below.
            SyncManager.Instance.StopTimer();

            User.Builder user = UserDataManager.Instance.User;

            int bonusAmount = user.NextDailyBonusAmount;
            PlayedYesterdayValue.text = string.Empty;
            BonusValue.text = StringFormatHelper.FormatComma(bonusAmount);
            // A NextDailyBonusAmount of -1 turns on the gray panel and replaces the amount with
            // the configured InitialBonus, so -1 is never credited.
            bool playedYesterdayPanelActive = user.NextDailyBonusAmount != -1;
            PlayedYesterdayPanel.SetActive(playedYesterdayPanelActive);
            PlayedYesterdayPanelGray.SetActive(!playedYesterdayPanelActive);
            if (!playedYesterdayPanelActive)
            {
                bonusAmount = GameProperties.Instance.GameData.Bonus.InitialBonus;
                BonusValue.text = StringFormatHelper.FormatComma(bonusAmount);
            }
            else if (!UserDataManager.Instance.IsDailyBonusExpired() )
            {
                // If the bonus has not expired, the stored amount is doubled and the label shows
                // X2. For example, 500 becomes 1,000. Otherwise the stored amount is paid
                // unchanged.
                PlayedYesterdayValue.text = "X2";
                bonusAmount = user.NextDailyBonusAmount * 2;
                TotalBonusValue.text = StringFormatHelper.FormatComma(bonusAmount);
            }

            // This is written again after the branches so that every path, including the unchanged
            // and initial ones, shows the final amount.
            TotalBonusValue.text = StringFormatHelper.FormatComma(bonusAmount);

            AppsFlyerWrapper.TrackEvent("Daily Bonus", bonusAmount.ToString());

            GenericSingleton<AppSessionProperties>.Instance.SessionBonusCollectedSum += bonusAmount;
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("BonusCollected", 1, true, true, GenericSingleton<AnalyticsManager>.Instance.GetBonusEventData("daily", bonusAmount));

            // Crediting, both resets and the local save all finish before Sync is called, so the
            // sync runs on the updated user.
            MoneySyncManager.Instance.AddBalance(bonusAmount);
            UserDataManager.Instance.ResetDailyBonusTime();
            UserDataManager.Instance.ResetDailyBonusAmount();

            // The user is saved locally before the sync, which does not save.
            UserDataManager.Instance.Save(false);
            SyncManager.Instance.Sync(ProtocolBuffers.Data.UserMessage.Types.Reason.DAILYBONUS);
            SyncManager.Instance.StartTimer();

        }

        public void OnCollcetPress()
        {
            LogMessage.Log(string.Format("{0}: Collect click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.CollectBonus);
            GameManager.Instance.Effects.ShowCoinsToBar(CollectButton.transform);
            UserDataManager.Instance.SyncUserMoney();
            // Disabled so that a second tap cannot queue the mini-game and dismiss again.
            CollectButton.GetComponent<Button>().interactable = false;

            // The one-second delay lets the coin effect play before the mini-game dialog opens and
            // this dialog is dismissed.
            UnityTimer timer = UnityTimer.CreateTimer(() =>
            {
                DialogManager.Instance.ShowNewDialog(new MiniGameOpenDialogPayload(DialogPriority.Normal));
                DismissDialog();

            }, new System.TimeSpan(0, 0, 0, 1), false, false);
            timer.StartTimer();
        }
    }
}
