/*
 * Shows three special offers side by side. On enable it checks connectivity, subscribes to the
 * billing product list message, starts a 10 second timeout and asks billing to load packages. The
 * product list fills all three prices and coin amounts and starts a 30 second countdown that
 * Update shows each frame; the timeout shows a no-connection text instead. Each buy button passes
 * its index to OnBuyPress to purchase that offer. OnDisable tears down the listener and timer and
 * may prompt guests to log in.
 */
using System;
using System.Collections.Generic;
using Assets.Dialogs.Base.Scripts;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.MessengerPayloads;
using ProtocolBuffers.Data;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Extensions;
using BRIRENEX.Common.Messaging;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine;
using UnityEngine.UI;
using LogMessage = Assets.Scripts.LogMessage;

namespace Assets.Dialogs.SpecialOfferTripleDialog.Scripts
{
    public class SpecialOfferTripleDialog : BaseDialog
    {
        /// <summary>
        /// Length in seconds of the countdown started when the product list arrives.
        /// </summary>
        private const int OfferDuration = 30;
        private const string DownloadingDataString = "Downloading Data";
        private const string NoConnectionString = "Could not download data.\nPlease check your internet connection or try again later";

        public Text Timer;
        public Text[] Prices;
        public Text[] CoinValues;
        public GameObject Content;
        public Text InfoText;

        private DateTime _openTime;
        private UnityTimer _timer;
        private TimeSpan _timeout = new TimeSpan(0, 0, 0, 10);
        private Animator _timerAnimator;

        protected void OnEnable()
        {
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Show Purchase Dialog", 1f, true, false, new Dictionary<string, object>
            {
                { "DialogName", "triple offer" }
            });

            Content.SetActive(false);
            InfoText.text = DownloadingDataString;
            _timerAnimator = Timer.GetComponent<Animator>();

            Helpers.VerifyConnectivity(() =>
            {
                // Skips setup when the dialog was closed before the connectivity check finished.
                if (!gameObject.activeSelf)
                    return;

                // The listener and timeout are in place before the load request, so the reply is
                // handled and the wait is bounded.
                Singleton<IMessenger, Messenger>.Default.Subscribe<BillingProductListUpdatedPayload>(OnProductListReceived);
                _timer = UnityTimer.CreateTimer(TimerCallback, _timeout);

                GenericSingleton<BillingManager>.Instance.Initialize(GenericSingleton<BillingManager>.Instance.GetPackages,
                                                                     GenericSingleton<SpecialOffersManager>.Instance
                                                                                                           .GetSpecialOfferInAppProductList());
            },
            () =>
            {
                InfoText.text = NoConnectionString;
            });
        }

        protected void Update()
        {
            // Remaining time is the local open time minus now: an offer opened at 12:00:00 with 30
            // seconds has 20 seconds left at 12:00:10.
            TimeSpan closeTime = _openTime - Helpers.GetCurrentTime();
            Timer.text = Helpers.FormatTime(closeTime);

            if (closeTime.TotalSeconds <= 0)
            {
                // The state check keeps the loop animation from restarting every frame after the
                // countdown reaches zero.
                if (!_timerAnimator.GetCurrentAnimatorStateInfo(0).IsName("ScaleLoop"))
                    _timerAnimator.Play("ScaleLoop");
            }
        }

        /// <summary>
        /// offerIndex selects an entry of TripleOfferData, so each button must pass an index within
        /// that list.
        /// </summary>
        public void OnBuyPress(int offerIndex)
        {
            LogMessage.Log(String.Format("{0}: Buy click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

            if (!NetworkConnection.CheckConnection())
            {
                DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Connection Error", "OK",
                                                                                    null));
                DismissDialog();
            }
            else
            {
                // The purchase path stops auto-spin, logs the request, shows the waiting dialog,
                // closes this one, and then buys the package id.
                GameManager.Instance.Slot.ForceAutoSpinStop();

                SpecialOfferData.Builder offerData =
                        GenericSingleton<SpecialOffersManager>.Instance.TripleOfferData[offerIndex];
                GenericSingleton<AnalyticsManager>.Instance
                                                  .SendEvent("Purchase Requested", offerData.NewPrice,
                                                             extraEvents: GenericSingleton<AnalyticsManager>.Instance
                                                                                                          .
                                                                                                          GetPurchaseEventData(GenericSingleton<BillingManager>.Instance.Currency,
                                                                                                                               GenericSingleton<SpecialOffersManager>.Instance
                                                                                                                                                                     .GetSpecialOfferInAppProduct(offerData.PackageID)));

                DialogManager.Instance.ShowNewDialog(new GenericWaitingForDialogPayload(DialogPriority.High, "PURCHASE", 15));
                DismissDialog();
                GenericSingleton<BillingManager>.Instance.PurchasePackage(offerData.PackageID);
            }
        }

        public override bool IsDismissible()
        {
            return true;
        }

        private void OnProductListReceived(BillingProductListUpdatedPayload productListPayload)
        {
            if (!gameObject.activeSelf)
                return;

            if (InfoText != null)
                InfoText.text = String.Empty;

            // Stopping the timer keeps the timeout from replacing the filled offers with the
            // failure text.
            if (_timer != null)
                _timer.StopTimer();

            List<SpecialOfferData.Builder> offerData = GenericSingleton<SpecialOffersManager>.Instance.TripleOfferData;
            DateTime now = Helpers.GetCurrentTime();

            // The open time is stored in the manager and also used locally for the 30 second
            // countdown.
            GenericSingleton<SpecialOffersManager>.Instance.SetTripleOfferOpenTime(now);
            _openTime = now.AddSeconds(OfferDuration);

            // Exactly three slots are filled, so Prices, CoinValues and TripleOfferData each need
            // at least three entries or indexing throws; prices are divided by 100, so 1999 shows
            // as 19.99.
            for (int i = 0; i < 3; ++i)
            {
                Prices[i].text = StringFormatHelper.FormatPriceDollar(offerData[i].NewPrice / 100.0);
                CoinValues[i].text = StringFormatHelper.FormatMoneyOverThreshold(offerData[i].Coins, numberThreshold: 1000000000);
            }

            Content.SetActive(true);
        }

        private void TimerCallback()
        {
            // Runs when no product list arrived within the timeout; the content stays hidden.
            LogMessage.Log("Getting packages has timed out after " + _timer.TimeInterval + " seconds",
                           LogMessage.LogType.Info);
            InfoText.text = NoConnectionString;
        }

        protected void OnDisable()
        {
            // The listener and the timer object are removed on every disable, so neither acts on
            // the closed dialog.
            Singleton<IMessenger, Messenger>.Default.Unsubscribe<BillingProductListUpdatedPayload>(OnProductListReceived);
            
            if (_timer != null)
            {
                _timer.gameObject.Destroy();
            }

            // The login prompt opens for guests in analytics test group 2 on any disable, whether
            // or not an offer was bought; the payload then goes to the login flow.
            if (GenericSingleton<AnalyticsManager>.Instance.ABTestGroup == 2 && GenericSingleton<UserDataManager>.Instance.IsGuest)
            {
                GenericOpenDialogPayload payload = new GenericOpenDialogPayload(DialogPriority.High, dialogName: "FB_Log_In_2");
                DialogManager.Instance.ShowNewDialog(payload);
                LoginFlowMananger.HandleFacebookDialogUserResponse(payload);
            }
        }
    }
}
