/*
 * Daily bonus row, refreshed every frame. It shows NextDailyBonusAmount, doubled while the daily
 * bonus has not expired, shows the countdown only while the bonus is not ready, and shows the
 * collect button only when it is ready. Collecting credits nothing here; it opens DailyBonusDialog
 * at high priority and closes the rewards dialog through DismissAction.
 */
using Assets.Dialogs.DailyBonusDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public class DailyBonusReward : BaseBonusRewardItem
    {
        protected void Start()
        {
            UpdateTexts();
            UpdateButtons();
        }

        protected void Update()
        {
            UpdateTexts();
            UpdateButtons();
        }

        private void UpdateTexts()
        {
            var val = GenericSingleton<UserDataManager>.Instance.User.NextDailyBonusAmount;
            DynamicDescriptionText.gameObject.SetActive(!GenericSingleton<UserDataManager>.Instance.IsDailyBonusReady());

            if (!GenericSingleton<UserDataManager>.Instance.IsDailyBonusExpired())
            {
                // For example, a stored amount of 1,000 is shown as 2,000 while the bonus is
                // unexpired.
                val *= 2;
            }

            UpdateBonusValue(val);
            DynamicDescriptionText.text = ReadyStr + Helpers.FormatTime(GenericSingleton<UserDataManager>.Instance.GetDailyBonusRemainingTime());
        }

        private void UpdateButtons()
        {
            CollectButton.gameObject.SetActive(GenericSingleton<UserDataManager>.Instance.IsDailyBonusReady());
        }

        public override void CollectBonus()
        {
            LogMessage.Log(name + ": CollectDailyBonus click");
            DialogManager.Instance.ShowNewDialog(new DailyBonusOpenDialogPayload(DialogPriority.High));
            DismissAction();
        }
    }
}
