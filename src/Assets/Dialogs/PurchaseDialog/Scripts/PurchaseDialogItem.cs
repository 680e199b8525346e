/*
 * Drives one purchasable package entry in a purchase list. The owner pushes price, credit amounts
 * and a market id through UpdatePackageData, and registers a callback through SetHandlers. Awake
 * wires the button so that each click first sends a purchase-requested analytics event and then
 * passes the stored market id to that callback. The fields set by UpdatePackageData are the only
 * state the click path reads, so they must be filled before the button is pressed.
 */
using System;

using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;

using UnityEngine;
using UnityEngine.UI;

using LogMessage = Assets.Scripts.LogMessage;

namespace Assets.Dialogs.PurchaseDialog.Scripts
{
    public class PurchaseDialogItem : MonoBehaviour
    {
        public Button PurchaseButton;
        public Text PriceText;
        public Text CoinsAmountText;
        public Text OldCoinsAmountText;

        private float _price;
        private long _credits;
        private long _crossedOutCredits;
        private string _packageMarketId;
        private Action<string> _purchaseRequestHandler;

        private void Awake()
        {
            // Without an assigned button, the error is logged and no click handler is attached, so
            // this entry can never raise a purchase.
            if (PurchaseButton == null)
            {
                LogMessage.Log(String.Format("Button object isn't set in purchase dialog for: {0}", gameObject.name),
                               LogMessage.LogType.Error);
                return;
            }

            // Clearing first leaves OnButtonClick as the single listener, so one click cannot fire
            // the analytics event or the handler twice.
            PurchaseButton.onClick.RemoveAllListeners();
            PurchaseButton.onClick.AddListener(OnButtonClick);
        }

        public string Name
        {
            get
            {
                return gameObject.name;
            }
            set
            {
                gameObject.name = value;
            }
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Replaces any earlier handler; with null, a click sends only the analytics event.
        /// </summary>
        public void SetHandlers(Action<string> purchaseRequestHandler)
        {
            _purchaseRequestHandler = purchaseRequestHandler;
        }

        public void UpdatePackageData(float price, long credits, long crossedOutCredits, string packageMarketId)
        {
            _price = price;
            _credits = credits;
            _crossedOutCredits = crossedOutCredits;
            _packageMarketId = packageMarketId;

            // The old amount is cleared first, so a reused entry does not keep a stale "Was" line
            // when the new package has no discount.
            OldCoinsAmountText.text = string.Empty;
            PriceText.text = StringFormatHelper.FormatPriceDollar(_price);
            CoinsAmountText.text = StringFormatHelper.FormatComma(_credits);

            // Example: credits 5000 with crossed-out 4000 shows a "Was" line for 4000; an equal or
            // larger crossed-out value leaves the line empty.
            if (_crossedOutCredits < _credits)
            {
                OldCoinsAmountText.text = "Was " + StringFormatHelper.FormatComma(_crossedOutCredits);
            }
        }

        private void OnButtonClick()
        {
            SendCheckoutAppEvent();
            RaisePurchaseRequest();
        }

        private void SendCheckoutAppEvent()
        {
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Purchase Requested",
                                                     _price,
                                                     extraEvents: GenericSingleton<AnalyticsManager>.Instance
                                                                                                  .
                                                                                                  GetPurchaseEventData(GenericSingleton<BillingManager>.Instance.Currency,
                                                                                                                       GenericSingleton<BillingManager>.Instance.GetPackageById(_packageMarketId)));
        }

        private void RaisePurchaseRequest()
        {
            if (_purchaseRequestHandler == null)
                return;

            _purchaseRequestHandler(_packageMarketId);
        }
    }
}
