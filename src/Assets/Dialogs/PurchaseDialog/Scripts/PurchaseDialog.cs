/*
 * Lists purchasable credit packages, starts a purchase, and may open a follow-up dialog when it
 * closes. On every enable it disables its item buttons, shows a downloading message and checks
 * connectivity. If the check passes, it subscribes to product-list updates, starts a ten-second
 * timeout and asks the billing manager to initialize and then fetch packages. Arriving products
 * fill and enable the buttons by index, and the timeout shows the no-connection text instead.
 * Choosing a package hands off to a waiting dialog and the billing manager. Disabling the dialog
 * unsubscribes and destroys the timer, and if no purchase was started it may offer a special offer
 * or a Facebook login.
 */
using System;
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.MessengerPayloads;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine;
using UnityEngine.UI;
using BRIRENEX.Common.Extensions;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;
using Assets.Scripts.Analytics;

namespace Assets.Dialogs.PurchaseDialog.Scripts
{
    public class PurchaseDialog : BaseDialog
    {
        private const string DownloadingDataString = "Downloading Data";
        private const string NoConnectionString = "Could not download data.\nPlease check your internet connection or try again later";

        private TimeSpan _timeout = new TimeSpan(0, 0, 0, 10);
        private UnityTimer _timer;

        public GameObject PurchaseItemPrefab;
        public RectTransform ScrollerContent;

        public Text InfoText;
        
        /// <summary>
        /// These are collected once in Awake from the prefab's children. No buttons are created at
        /// runtime, so their count caps how many packages can appear.
        /// </summary>
        private PurchaseDialogItem[] _purchaseButtons;

        /// <summary>
        /// Set from the payload and used by OnDisable to choose between the special offer and the
        /// Facebook login dialog.
        /// </summary>
        private bool _isOutOfCoins;
        /// <summary>
        /// Cleared on every enable and set when a package is clicked. When it is set, OnDisable
        /// opens no follow-up dialog.
        /// </summary>
        private bool _hasInitiatedPurchase;

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            PurchaseOpenDialogPayload purchaseOpenDialogPayload = (PurchaseOpenDialogPayload)payload;
            _isOutOfCoins = purchaseOpenDialogPayload.IsOutOfCoins;
        }

        public override void Awake()
        {
            base.Awake();
            _purchaseButtons = GetComponentsInChildren<PurchaseDialogItem>();
        }

        protected void OnEnable()
        {
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Show Purchase Dialog", valueToSum: 1, sendToFB: true, sendToMixpanel: false, extraEvents: new System.Collections.Generic.Dictionary<string, object> { { "DialogName", "regular" } });
            
            _hasInitiatedPurchase = false;

            foreach (var purchaseButton in _purchaseButtons)
            {
                // Each button gets the purchase handler but stays disabled until CreateButtons
                // enables it with package data.
                purchaseButton.SetHandlers(PurchasePackage);
                purchaseButton.Disable();
            }

            InfoText.text = DownloadingDataString;
                        
            Helpers.VerifyConnectivity(() =>
            {
                if (!gameObject.activeSelf) //In case the user closes the dialog while we verify the connection. 
                    return;

                // Subscribing happens only after connectivity passes, and OnDisable removes the
                // subscription on every close.
                Singleton<IMessenger, Messenger>.Default.Subscribe<BillingProductListUpdatedPayload>(OnProductListReceived, null, false);

                // The timer starts before packages are requested. CreateButtons stops it only when
                // a non-empty list arrives.
                _timer = UnityTimer.CreateTimer(TimerCallback, _timeout, false, true);
                GenericSingleton<BillingManager>.Instance.Initialize(() =>
                {
                    GenericSingleton<BillingManager>.Instance.GetPackages();
                }, null);
              
            }, 
            () =>
            {
                // If connectivity fails, no subscription or timer is created, so this message is
                // all the dialog shows.
                InfoText.text = NoConnectionString;
            });

           

        }

        void OnProductListReceived(BillingProductListUpdatedPayload productListPayload)
        {
            if (!gameObject.activeSelf)
                return;

            CreateButtons(productListPayload.Packages);
        }

        public override CloseButtonType CloseType
        {
            get { return CloseButtonType.Yellow; }
        }

        private void CreateButtons(PurchasePackagesObj packages)
        {
            try
            {
                // A null or empty list returns before the timer is stopped, so TimerCallback can
                // still replace the downloading text.
                if (packages.Regular.InAppProducts == null || packages.Regular.InAppProducts.Count == 0)
                {
                    return;
                }
                
    
                for (int i = 0; i < packages.Regular.InAppProducts.Count && i < _purchaseButtons.Length; i++)
                {
                    var package = packages.Regular.InAppProducts[i];
                    if (_purchaseButtons[i] != null)
                    {
                        // Buttons are filled by index, product i going to the i-th button found in
                        // Awake; products past the last button are not shown.
                        _purchaseButtons[i].Name = $"package{i} ({package.MarketId})";
                        _purchaseButtons[i].UpdatePackageData(package.Price, package.Coins, package.SaleCoins, package.MarketId);
                        _purchaseButtons[i].Enable();
                    }
                }

                if (InfoText != null)
                {
                    InfoText.text = string.Empty;
                }

                if (_timer != null)
                {
                    _timer.StopTimer();
                }
                StartCoroutine(SetScrollbar());
            }
            catch (Exception exception)
            {
                // An exception while filling the buttons is logged and swallowed. Any buttons not
                // yet reached stay disabled.
                LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
            }
        }

        private void PurchasePackage(string packageId)
        {
            LogMessage.Log(string.Format("{0}: Purchase package click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            // The flag is set before the checks below, so OnDisable sees it on every path,
            // including the failed ones.
            _hasInitiatedPurchase = true;

            // When there is no connection or the package id is unknown, an error dialog opens and
            // this one closes without starting a purchase.
            if (!NetworkConnection.CheckConnection())
            {
                DialogManager.Instance.ShowNewDialog(new Dialogs.CommonMessageDialog.Scripts.CommonMessageDialogPayload(
                DialogPriority.High,
                "Connection Error", "OK", null));
                DismissDialog();
                return;
            }

            GameManager.Instance.Slot.ForceAutoSpinStop();
            
            var package = GenericSingleton<BillingManager>.Instance.GetPackageById(packageId);

            if (package == null)
            {
                DialogManager.Instance.ShowNewDialog(new Dialogs.CommonMessageDialog.Scripts.CommonMessageDialogPayload(
                DialogPriority.High,
                "Purchase Failed", "OK", null));
                DismissDialog();
                return;
            }

            // The waiting dialog is shown and this one dismissed before PurchasePackage is called.
            DialogManager.Instance.ShowNewDialog(new Dialogs.Base.Scripts.GenericWaitingForDialogPayload(DialogPriority.High, "PURCHASE", 15));
            DismissDialog();

            GenericSingleton<BillingManager>.Instance.PurchasePackage(packageId);
        }
        
        private void TimerCallback()
        {
            LogMessage.Log("Getting packages has timed out after " + _timer.TimeInterval + " seconds", LogMessage.LogType.Info);
            if (InfoText != null)
            {
                InfoText.text = NoConnectionString;
            }
        }

        public override bool IsDismissible()
        {
            return true;
        }

        protected void OnDisable()
        {
            Singleton<IMessenger, Messenger>.Default.Unsubscribe<BillingProductListUpdatedPayload>(OnProductListReceived);
            if (_timer != null)
            {
                // The timer's game object is destroyed here. OnEnable creates a new timer after
                // the next successful connectivity check.
                _timer.gameObject.Destroy();
            }

            var specialOffersManager = GenericSingleton<SpecialOffersManager>.Instance;
            // Follow-ups are offered only when no package was clicked and the network is up. A
            // special offer opens when the dialog was not opened for lack of coins and an
            // unredeemed offer exists. Otherwise, a guest who ran out of coins and is in AB test
            // group 2 gets the Facebook login dialog.
            if (!_hasInitiatedPurchase && NetworkConnection.CheckConnection())
            {
                if (!_isOutOfCoins && specialOffersManager.SingleOfferData != null && !specialOffersManager.IsRedeemed())
                {
                    GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "PopupSpecialOffer";
                    DialogManager.Instance.ShowNewDialog(new Dialogs.SpecialOfferDialog.Scripts.SpecialOfferDialogPayload(DialogPriority.High, isOutOfCoins: false));
                }
                else if (_isOutOfCoins && GenericSingleton<AnalyticsManager>.Instance.ABTestGroup == 2 && GenericSingleton<UserDataManager>.Instance.IsGuest)
                {
                    var facebookDialogPayload = new Dialogs.Base.Scripts.GenericOpenDialogPayload(DialogPriority.High, "FB_Log_In_2");
                    DialogManager.Instance.ShowNewDialog(facebookDialogPayload);
                    LoginFlowMananger.HandleFacebookDialogUserResponse(facebookDialogPayload);
                }
            }
        }
    }
}
