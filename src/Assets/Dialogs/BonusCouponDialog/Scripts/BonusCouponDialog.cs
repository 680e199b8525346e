/*
 * Shows the outcome of opening a campaign bonus link, and credits the bonus when it is still
 * valid. Initialize picks one of three cases from the payload. Expired coupons get the expired
 * panel and text, and already redeemed ones get the same panel with the collected text; both can
 * be dismissed. Otherwise the coupon's credits are added to the balance, saved and synced, and the
 * collect panel is shown. Each case sends a CollectBonus AppsFlyer event with bonus type, reason,
 * link source and amount, then logs the result. The Collect button only plays effects, resyncs
 * money and closes, because the credit already happened in Initialize.
 */
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.BonusCouponDialog.Scripts
{
    public class BonusCouponDialog : BaseDialog
    {
        public GameObject NormalDialog;
        public GameObject ExpiredDialog;
        public GameObject ExpiredText;
        public GameObject CollectedText;
        public Text CreditsText;
        /// <summary>
        /// Only the expired and redeemed cases set this to true. In the collect case IsDismissible
        /// keeps returning false, so the dialog waits for the Collect button.
        /// </summary>
        bool _isDismissible = false;

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);

            // Link source label for analytics and logs. A facebook bonus link gives "FB link", a
            // push bonus link gives "Push link", and any other current type gives "Unknown".
            var deepLinkType = DeepLinkManager.CurrentType ==
                               DeepLinkManager.DeepLinkType.FacebookBonus
                ? "FB link"
                : DeepLinkManager.CurrentType ==
                  DeepLinkManager.DeepLinkType.PushBonus
                      ? "Push link"
                      : "Unknown";
            var couponPayload = (BonusCouponDialogPayload) payload;
            // IsExpired is checked before IsRedeemed, so a payload with both flags set is reported
            // as expired.
            if (couponPayload.IsExpired)
            {
                ExpiredDialog.SetActive(true);
                NormalDialog.SetActive(false);
                ExpiredText.SetActive(true);
                CollectedText.SetActive(false);
                _isDismissible = true;

                Dictionary<string, string> bonusData = new Dictionary<string, string>
                {
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusType], "not_collected" },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusReason], "Expired" },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusFinalReason], deepLinkType },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusAmount], couponPayload.Credits.ToString() }
                };
                AppsFlyerWrapper.TrackRichEvent(AppsFlyerWrapper.Events[AppsFlyerWrapper.EventTypes.CollectBonus], bonusData);
                LogMessage.Log(string.Format("Campaign bonus from {0} has expired", deepLinkType));
            }
            else if (couponPayload.IsRedeemed)
            {
                ExpiredDialog.SetActive(true);
                NormalDialog.SetActive(false);
                ExpiredText.SetActive(false);
                CollectedText.SetActive(true);
                _isDismissible = true;

                Dictionary<string, string> bonusData = new Dictionary<string, string>
                {
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusType], "not_collected" },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusReason], "Redeemed" },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusFinalReason], deepLinkType },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusAmount], couponPayload.Credits.ToString() }
                };
                AppsFlyerWrapper.TrackRichEvent(AppsFlyerWrapper.Events[AppsFlyerWrapper.EventTypes.CollectBonus], bonusData);
                LogMessage.Log(string.Format("Campaign bonus from {0} is already redeemed", deepLinkType));
            }
            else
            {
                // The sync timer stays stopped while the balance changes and is saved. It restarts
                // only after the explicit COLLECTCAMPAIGNBONUS sync below.
                GenericSingleton<SyncManager>.Instance.StopTimer();
                ExpiredDialog.SetActive(false);
                NormalDialog.SetActive(true);

                CreditsText.text = couponPayload.Credits.ToString();

                Dictionary<string, string> bonusData = new Dictionary<string, string>
                {
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusType], "collected" },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusReason], "Collected" },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusFinalReason], deepLinkType },
                    { AppsFlyerWrapper.Attributes[AppsFlyerWrapper.AttributeTypes.BonusAmount], couponPayload.Credits.ToString() }
                };
                AppsFlyerWrapper.TrackRichEvent(AppsFlyerWrapper.Events[AppsFlyerWrapper.EventTypes.CollectBonus], bonusData);

                // The session total counts the bonus alongside the other bonuses collected in this
                // session.
                GenericSingleton<AppSessionProperties>.Instance.SessionBonusCollectedSum += couponPayload.Credits;
                // KPIs
                GenericSingleton<AnalyticsManager>.Instance.SendEvent("BonusCollected", 1f, true, true, GenericSingleton<AnalyticsManager>.Instance.GetBonusEventData("campaign", couponPayload.Credits));
                // The credit lands here, once per Initialize call, before the user presses
                // anything.
                GenericSingleton<MoneySyncManager>.Instance.AddBalance(couponPayload.Credits);
                GenericSingleton<UserDataManager>.Instance.Save();

                GenericSingleton<SyncManager>.Instance.Sync(UserMessage.Types.Reason.COLLECTCAMPAIGNBONUS);
                GenericSingleton<SyncManager>.Instance.StartTimer();
                LogMessage.Log(string.Format("Campaign bonus from {0} was added to user", deepLinkType));
            }
        }

        /// <summary>
        /// The credits are not added here: Initialize already did that. This handler only plays the
        /// click sound and coin rain, syncs user money and dismisses.
        /// </summary>
        public void OnCollcetPress()
        {
            LogMessage.Log(name + ": Collect click");
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            GameManager.Instance.Effects.ShowCoinsRain();
            GenericSingleton<UserDataManager>.Instance.SyncUserMoney();
            DismissDialog();
        }

        public override bool IsDismissible()
        {
            return _isDismissible;
        }
    }
}
