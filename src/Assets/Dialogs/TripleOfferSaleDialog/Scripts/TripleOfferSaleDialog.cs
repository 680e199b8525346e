/*
 * Shows three discounted coin packages, but only after both the offer list and a theme image have
 * arrived. OnEnable hides the content and checks connectivity. On success it starts the theme
 * load, subscribes to product list updates, arms a 15-second timer and initializes billing. Two
 * promises track the list and the theme, and Promise.All reveals the content when both resolve. A
 * timeout, an inactive object or OnDisable rejects whatever is still pending, which leaves the
 * error text up. A buy press closes the dialog and passes the chosen offer to BillingManager.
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
using RSG;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Extensions;
using BRIRENEX.Common.Messaging;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.TripleOfferSaleDialog.Scripts
{
    public class TripleOfferSaleDialog : BaseDialog
    {
        public Image BackgroundImage;
        public Text[] OldPrices;
        public Text[] NewPrices;
        public Text[] CoinValues;
        public Text[] SalePercentValues;

        public GameObject Content;
        public Text InfoText;
        private const string DownloadingDataString = "Downloading Data";
        private const string NoConnectionString = "Could not download data.\nPlease check your internet connection or try again later";
        /// <summary>
        /// Time allowed for the list and theme to arrive before TimerCallback shows the error.
        /// </summary>
        private readonly TimeSpan _timeout = new TimeSpan(0, 0, 0, 15);

        private UnityTimer _timer;

        // callbacks promises
        private Promise _productListPromise;
        private Promise _themeLoadingPromise;

        protected void OnEnable()
        {
            // New promises on every enable, because promises settled during an earlier showing
            // cannot resolve again.
            _productListPromise = new Promise();
            _themeLoadingPromise = new Promise();

            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Show Purchase Dialog", 1f, true, false, new Dictionary<string, object>
            {
                { "DialogName", "sale offer"}
            });

            Content.SetActive(false);
            InfoText.text = DownloadingDataString;
            // The success callback may run after the dialog was hidden, so it checks activeSelf
            // first. The failure path only changes the text and leaves the promises pending until
            // OnDisable rejects them.
            Helpers.VerifyConnectivity(() =>
                                       {
                                           if (!gameObject.activeSelf)
                                           {
                                               return;
                                           }
                                           _themeLoadingPromise = (Promise)GenericSingleton<SalesManager>.Instance.LoadThemeImage();
                                           // OnDisable removes this subscription.
                                           // OnProductListReceived fills the labels and resolves
                                           // the list promise.
                                           Singleton<IMessenger, Messenger>.Default.Subscribe<BillingProductListUpdatedPayload>(OnProductListReceived); 
                                           _timer = UnityTimer.CreateTimer(TimerCallback, _timeout, false, true);
                                           GenericSingleton<BillingManager>.Instance.Initialize(GenericSingleton<BillingManager>.Instance.GetPackages, GenericSingleton<SalesManager>.Instance.InAppProducts);
                                       },
                                       () => { InfoText.text = NoConnectionString; });
            // A rejection of either promise goes to Catch, which shows the error and rejects the
            // other promise if it is still pending.
            Promise.All(_productListPromise, _themeLoadingPromise)
                .Then(() =>
                      {
                          if (!gameObject.activeSelf)
                          {
                              return;
                          }
                          if (_timer != null)
                          {
                              _timer.StopTimer();
                          }
                          if (InfoText != null)
                          {
                              InfoText.text = string.Empty;
                          }
                          // Keeps the scene's own background when no theme sprite was loaded.
                          if (GenericSingleton<SalesManager>.Instance.Theme != null)
                          {
                              BackgroundImage.sprite = GenericSingleton<SalesManager>.Instance.Theme;
                          }
                          Content.SetActive(true);
                      })
                .Catch(ex =>
                       {
                           if (!gameObject.activeSelf)
                           {
                               return;
                           }
                           InfoText.text = NoConnectionString;
                           RejectCallbacks();
                       });
        }

        /// <summary>
        /// offerIndex indexes SalesManager's Offers, in the same order used to fill the labels.
        /// Without a connection it shows an error dialog and closes instead.
        /// </summary>
        public void OnBuyPress(int offerIndex)
        {
            LogMessage.Log($"{name}: Buy click", LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            if (!NetworkConnection.CheckConnection())
            {
                DialogManager.Instance.ShowNewDialog(new CommonMessageDialogPayload(DialogPriority.High, "Connection Error", "OK", null));
                DismissDialog();
                return;
            }

            // Close the auto spin before dialog opens
            GameManager.Instance.Slot.ForceAutoSpinStop();

            // Buy package
            var product = GenericSingleton<SalesManager>.Instance.Offers[offerIndex];
            var productId = product.PackageId;
            // NewPrice is sent as is, in the hundredths unit that OnProductListReceived divides by
            // 100.
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Purchase Requested", product.NewPrice, true, false,
                                                        GenericSingleton<AnalyticsManager>.Instance.GetPurchaseEventData(
                                                            GenericSingleton<BillingManager>.Instance.Currency, 
                                                            GenericSingleton<SalesManager>.Instance.OfferDataToInAppProduct(product.ToBuilder())));
            DialogManager.Instance.ShowNewDialog(new GenericWaitingForDialogPayload(DialogPriority.High, "PURCHASE"));

            // The waiting dialog is shown before this one closes and before the purchase starts.
            DismissDialog();
            GenericSingleton<BillingManager>.Instance.PurchasePackage(productId);
        }

        public override bool IsDismissible()
        {
            return true;
        }

        /// <summary>
        /// Fills the three offer columns from SalesManager's Offers. With fewer than three offers
        /// it returns without resolving, so the promise stays pending until the timer or OnDisable
        /// rejects it.
        /// </summary>
        private void OnProductListReceived(BillingProductListUpdatedPayload productListPayload)
        {
            if (!gameObject.activeSelf)
            {
                _productListPromise.Reject(new Exception("TripleOfferSaleDialog is not active"));
                return;
            }
            var products = GenericSingleton<SalesManager>.Instance.Offers;
            if (products.Count < 3)
            {
                return;
            }
            // Prices are in hundredths: OldPrice 999 and NewPrice 499 are passed as 9.99 and 4.99,
            // and the sale label is 100 - round(499 / 999 * 100) = 100 - 50 = 50%. Each label
            // array needs at least three elements.
            for (var i = 0; i < 3; i++)
            {
                OldPrices[i].text = StringFormatHelper.FormatPriceDollar((double)products[i].OldPrice / 100);
                NewPrices[i].text = StringFormatHelper.FormatPriceDollar((double)products[i].NewPrice / 100);
                CoinValues[i].text = StringFormatHelper.FormatMoneyOverThreshold(products[i].Coins, 1000000000L);
                SalePercentValues[i].text = $"{100 - Math.Round(products[i].NewPrice * 1.0f / products[i].OldPrice * 100f)}%";
            }
            _productListPromise.Resolve();
        }

        /// <summary>
        /// Runs if the timeout elapses first; rejecting the pending promises sends Promise.All to
        /// Catch.
        /// </summary>
        private void TimerCallback()
        {
            LogMessage.Log($"Getting packages has timed out after {_timer.TimeInterval} seconds", LogMessage.LogType.Info);
            InfoText.text = NoConnectionString;
            RejectCallbacks();
        }

        /// <summary>
        /// Stops listening for product updates, destroys the timer's object if one was made, and
        /// rejects pending promises so the Promise.All chain settles.
        /// </summary>
        protected void OnDisable()
        {
            Singleton<IMessenger, Messenger>.Default.Unsubscribe<BillingProductListUpdatedPayload>(OnProductListReceived);
            if (_timer != null)
            {
                _timer.gameObject.Destroy();
            }
            RejectCallbacks();
        }

        /// <summary>
        /// Rejects only promises that are still pending, because rejecting an already settled RSG
        /// promise throws. This lets the timer, Catch and OnDisable each call it.
        /// </summary>
        private void RejectCallbacks()
        {
            if (_productListPromise.CurState == PromiseState.Pending)
            {
                _productListPromise.Reject(new Exception());
            }
            if (_themeLoadingPromise.CurState == PromiseState.Pending)
            {
                _themeLoadingPromise.Reject(new Exception());
            }
        }
    }
}
