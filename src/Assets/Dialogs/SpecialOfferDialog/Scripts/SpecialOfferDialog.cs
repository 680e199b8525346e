/*
 * Shows the single special offer dialog. On each enable it hides its content and checks
 * connectivity. When online, it listens for the billing product list message, starts a 10 second
 * timeout and asks billing to load packages together with the special offer products. Whichever
 * comes first decides the screen: the product list fills price, credits and the offer window,
 * while the timeout shows a no-connection text. Collect starts a purchase through billing, and
 * OnDisable removes the listener and timer and may open a Facebook login dialog for guests who
 * turned the offer down while out of coins.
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

namespace Assets.Dialogs.SpecialOfferDialog.Scripts
{
    public class SpecialOfferDialog : BaseDialog
    {
        private const string DownloadingDataString = "Downloading Data";
        private const string NoConnectionString = "Could not download data.\nPlease check your internet connection or try again later";

        public GameObject TitleSpecialOffer;
        public GameObject TitleFTD;
        public GameObject Content;
        public Text Timer;
        public Text Credits;
        public Text Price;
        public Text OldPrice;
        public Text InfoText;

        private DateTime _openTime;
        private UnityTimer _timer;
        /// <summary>
        /// Ten seconds is the wait for the product list before TimerCallback reports a failed
        /// download.
        /// </summary>
        private TimeSpan _timeout = new TimeSpan(0, 0, 0, 10);
        private bool _isDismissible;
        private Animator _timerAnimator;
        
        private bool _isOutOfCoins;
        /// <summary>
        /// Set true on each enable and cleared only by OnCollectPress, so closing the dialog any
        /// other way counts as a rejection in OnDisable.
        /// </summary>
        private bool _isRejected;

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);

            // The cast throws for any payload that is not a SpecialOfferDialogPayload, so this
            // dialog must be opened with that type.
            SpecialOfferDialogPayload specialOfferPayload = (SpecialOfferDialogPayload) payload;
            _isOutOfCoins = specialOfferPayload.IsOutOfCoins;
        }

        protected void OnEnable()
        {
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Show Purchase Dialog", 1f, true, false, new Dictionary<string, object>
            {
                { "DialogName", "special offer" }
            });

            // State is reset here, so every enable starts from a rejected, hidden, downloading
            // state.
            _isRejected = true;
            _isDismissible = false;
            Content.SetActive(false);
            TitleSpecialOffer.SetActive(!GenericSingleton<UserDataManager>.Instance.IsFTD());
            TitleFTD.SetActive(GenericSingleton<UserDataManager>.Instance.IsFTD());
            InfoText.text = DownloadingDataString;
            _timerAnimator = Timer.GetComponent<Animator>();

            Helpers.VerifyConnectivity(() =>
            {
                // The connectivity check completes later, so a dialog closed in the meantime skips
                // the subscription and the load request.
                if (!gameObject.activeSelf)
                    return;

                // The listener and timeout are set up before billing is asked to load, so the
                // reply has a handler and the wait is bounded.
                Singleton<IMessenger, Messenger>.Default.Subscribe<BillingProductListUpdatedPayload>(OnProductListReceived);
                _timer = UnityTimer.CreateTimer(TimerCallback, _timeout);
                
                GenericSingleton<BillingManager>.Instance.Initialize(GenericSingleton<BillingManager>.Instance.GetPackages,
                                                                     GenericSingleton<SpecialOffersManager>.Instance
                                                                                                           .GetSpecialOfferInAppProductList());
            },
            () =>
            {
                InfoText.text = NoConnectionString;
                _isDismissible = true;
            });
        }

        protected void Update()
        {
            TimeSpan closeTime = GenericSingleton<SpecialOffersManager>.Instance.TimeToSingleOfferEnd();
            Timer.text = Helpers.FormatTime(closeTime);

            // Once the manager reports no time left, the loop animation starts; the state check
            // keeps it from restarting every frame.
            if (closeTime.TotalSeconds <= 0)
            {
                if (!_timerAnimator.GetCurrentAnimatorStateInfo(0).IsName("ScaleLoop"))
                    _timerAnimator.Play("ScaleLoop");
            }
        }

        public void OnRejectPress()
        {
            LogMessage.Log(String.Format("{0}: Reject click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            DismissDialog();
        }

        public void OnCollectPress()
        {
            LogMessage.Log(String.Format("{0}: Collect click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

            // Cleared first, so the rejection case in OnDisable does not apply once the player has
            // pressed collect, whichever branch follows.
            _isRejected = false;

            if (!NetworkConnection.CheckConnection())
            {
                DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Connection Error", "OK",
                                                                                    null));
                DismissDialog();
            }
            else
            {
                // The purchase path stops auto-spin, logs the request with the offer's NewPrice,
                // shows a waiting dialog, closes this one, and only then asks billing to buy the
                // package id.
                GameManager.Instance.Slot.ForceAutoSpinStop();

                SpecialOfferData.Builder offerData = GenericSingleton<SpecialOffersManager>.Instance.SingleOfferData;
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

        public override CloseButtonType CloseType
        {
            get
            {
                return CloseButtonType.Yellow;
            }
        }

        private void OnProductListReceived(BillingProductListUpdatedPayload productListPayload)
        {
            // Product list messages can arrive after the dialog is hidden, and those are ignored.
            if (!gameObject.activeSelf)
                return;

            if (InfoText != null)
                InfoText.text = String.Empty;

            // Stopping the timer keeps the timeout callback from replacing the offer with the
            // no-connection text.
            if (_timer != null)
                _timer.StopTimer();

            SpecialOfferData.Builder offerData = GenericSingleton<SpecialOffersManager>.Instance.SingleOfferData;
            DateTime now = Helpers.GetCurrentTime();
            DateTime startTime = GenericSingleton<SpecialOffersManager>.Instance.SingleOfferStartTime;

            // A default start time means the offer has not been started yet: now becomes its start
            // and the window runs Duration seconds, so a Duration of 3600 set at 12:00 ends at
            // 13:00.
            if (startTime.Equals(default(DateTime)))
            {
                GenericSingleton<SpecialOffersManager>.Instance.SingleOfferStartTime = now;
                _openTime = now.AddSeconds(offerData.Duration);
            }
            else if (GenericSingleton<SpecialOffersManager>.Instance.HasSingleOfferExpired())
            {
                // An expired offer gets a fresh window of the second-chance duration from game
                // data, counted from now.
                _openTime = now.AddSeconds(
                                           GenericSingleton<GameProperties>.Instance.GameData.SpecialOfferSecondChanceDuration);
            }
            else
            {
                // A running offer keeps its original end, which is start plus Duration, and the
                // top bar purchase button switches to its special offer state.
                _openTime = GenericSingleton<SpecialOffersManager>.Instance.SingleOfferStartTime
                                                                  .AddSeconds(offerData.Duration);
                GameManager.Instance.TopBar.UpdatePurchaseButtonState(TopBarManager.PurchaseButtonState.SpecialOffer);
            }

            Credits.text = StringFormatHelper.FormatMoneyOverThreshold(offerData.Coins, numberThreshold: 1000000000);
            // Prices are divided by 100, so a NewPrice of 499 is formatted as 4.99.
            Price.text = StringFormatHelper.FormatPriceDollar(offerData.NewPrice / 100.0);
            OldPrice.text = StringFormatHelper.FormatPriceDollar(offerData.OldPrice / 100.0);
            // The content is revealed only after every text above is filled.
            Content.SetActive(true);
        }

        private void TimerCallback()
        {
            // Runs when no product list arrived within the timeout; the content stays hidden and
            // the failure text replaces the downloading text.
            LogMessage.Log("Getting packages has timed out after " + _timer.TimeInterval + " seconds",
                           LogMessage.LogType.Info);
            InfoText.text = NoConnectionString;
            _isDismissible = true;
        }

        protected void OnDisable()
        {
            // The listener and the timer object are torn down on every disable, so the product
            // list handler and the timeout no longer act on the closed dialog.
            Singleton<IMessenger, Messenger>.Default.Unsubscribe<BillingProductListUpdatedPayload>(OnProductListReceived);
            
            if (_timer != null)
            {
                _timer.gameObject.Destroy();
            }

            // The login prompt appears only when the offer was rejected, the dialog was opened as
            // out of coins, the analytics test group is 2 and the user is a guest; the payload is
            // then handed to the login flow.
            if (_isRejected && _isOutOfCoins && GenericSingleton<AnalyticsManager>.Instance.ABTestGroup == 2 && GenericSingleton<UserDataManager>.Instance.IsGuest)
            {
                GenericOpenDialogPayload payload = new GenericOpenDialogPayload(DialogPriority.High, dialogName: "FB_Log_In_2");
                DialogManager.Instance.ShowNewDialog(payload);
                LoginFlowMananger.HandleFacebookDialogUserResponse(payload);
            }
        }
    }
}
