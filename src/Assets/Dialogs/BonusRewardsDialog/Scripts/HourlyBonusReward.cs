/*
 * Hourly bonus row. It multiplies NextHourlyBonusAmount by the number of whole hours since the
 * last collection, clamped to between 1 and HourlyBonusMax. The multiplier is computed once in
 * Start, while texts and button visibility refresh every frame. Collecting logs analytics, credits
 * through the base class, then resets the hourly timer, saves and syncs with reason HOURLYBONUS.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using UnityEngine;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public class HourlyBonusReward : BaseBonusRewardItem
    {
        /// <summary>
        /// Fixed in Start; UpdateTexts multiplies by it every frame, so BonusAmount equals the
        /// amount logged and credited on collect.
        /// </summary>
        private int _bonusAmountMultiplier;
        /// <summary>
        /// Records that the cap was hit, which changes how the hourly time is reset on collect.
        /// </summary>
        private bool hourlyMaxExceeded;

        protected void Start()
        {
            UpdateTexts();
            UpdateButtons();

            TimeSpan time = GenericSingleton<UserDataManager>.Instance.GetHourlyBonusPassedTime();
            int maxMultiplier = GenericSingleton<GameProperties>.Instance.GameData.Bonus.HourlyBonusMax;

            // Compute hourly bonus multiplier based on the user inactivity
            _bonusAmountMultiplier = Mathf.FloorToInt(Mathf.Abs((float)time.TotalHours));

            // Check if it's max multiplier
            if (_bonusAmountMultiplier > maxMultiplier)
            {
                _bonusAmountMultiplier = maxMultiplier;
                hourlyMaxExceeded = true;
            }

            // 1 multiplier is normal bonus
            if (_bonusAmountMultiplier < 1)
            {
                // Less than an hour, such as 0.4 hours flooring to 0, still pays one times the
                // base amount.
                _bonusAmountMultiplier = 1;
            }
        }

        protected void Update()
        {
            UpdateTexts();
            UpdateButtons();
        }

        private void UpdateTexts()
        {
            UpdateBonusValue(GenericSingleton<UserDataManager>.Instance.User.NextHourlyBonusAmount * _bonusAmountMultiplier);
            DynamicDescriptionText.gameObject.SetActive(!GenericSingleton<UserDataManager>.Instance.IsHourlyBonusReady());
            DynamicDescriptionText.text = ReadyStr + Helpers.FormatTime(GenericSingleton<UserDataManager>.Instance.GetHourlyBonusRemainingTime());
        }

        private void UpdateButtons()
        {
            CollectButton.gameObject.SetActive(GenericSingleton<UserDataManager>.Instance.IsHourlyBonusReady());
        }

        public override void CollectBonus()
        {
            LogMessage.Log(name + ": CollectHourlyBonus click");

            // KPIs
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("BonusCollected", 1f,
                true, true,
                GenericSingleton<AnalyticsManager>.Instance.GetBonusEventData(
                    "hourly", GenericSingleton<UserDataManager>.Instance.User.NextHourlyBonusAmount * _bonusAmountMultiplier));

            base.CollectBonus();

            // Reset hourly bonus time
            if (hourlyMaxExceeded)
            {
                // At the cap, no leftover time is kept.
                GenericSingleton<UserDataManager>.Instance.ResetHourlyBonusTime(new TimeSpan());
            }
            else
            {
                // Below the cap, only the minutes and seconds are carried over. For example,
                // 2h15m30s passed becomes a reset with 00:15:30.
                TimeSpan time = GenericSingleton<UserDataManager>.Instance.GetHourlyBonusPassedTime();
                GenericSingleton<UserDataManager>.Instance.ResetHourlyBonusTime(new TimeSpan(0, time.Minutes, time.Seconds));
            }
            GenericSingleton<UserDataManager>.Instance.Save();
            GenericSingleton<SyncManager>.Instance.Sync(UserMessage.Types.Reason.HOURLYBONUS);

            // Later frames show the plain hourly amount until Start runs again.
            _bonusAmountMultiplier = 1;
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.CollectBonus);
            GameManager.Instance.Effects.ShowCoinsRain();
        }
    }
}
