// Google Play store stand-in: the Android billing engine that Billing.Create hands the observer on
// Android. No store is reached. It lists the products it is asked for, answers every purchase
// unpaid (the observer hears the purchase failed) and confirms every consumption. Only a test's own
// call to PayNextPurchaseForTest makes the next purchase pay, with a receipt in the Google Play
// shape {"json":"{...orderId...purchaseToken...}","signature":"..."}.
// It implements src/ interfaces, so it compiles into the Game assembly (src/Game.csproj), not Stubs.
using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts;
using cyreno.Unity.Infrastructure.Serialization.Json;
using UnityEngine;

namespace cyreno.Unity.Infrastructure.Purchasing.Engines.GooglePlay
{
    public class GooglePlayBillingEngine : IBillingEngine, IBillingInteractionInterface
    {
        private const string PackageName = "com.example.vegasslots";

        private static int _payNextPurchase;
        private static int _orderCount;

        private BillingObserverBase _observer;

        /// <summary>
        /// For tests only: the next PurchaseProduct (of any engine instance) succeeds, once.
        /// </summary>
        public static void PayNextPurchaseForTest()
        {
            Interlocked.Exchange(ref _payNextPurchase, 1);
        }

        public void Initialize(BillingObserverBase observer)
        {
            this._observer = observer;
            this._observer.OnBillingCreated();
        }

        public void UpdateProductList(IList<string> products)
        {
            this._observer.OnProductListReceived(new List<string>(products));
        }

        public void PurchaseProduct(string productId)
        {
            if (Interlocked.Exchange(ref _payNextPurchase, 0) == 0)
            {
                Debug.Log("Google Play stand-in: purchase of " + productId + " is not paid");
                this._observer.OnPurchaseFailed(productId);
                return;
            }

            // As the Android engine does with the store's reply: the product id comes from the
            // purchase JSON inside it, and the whole reply is the receipt.
            string billingResponse = CreateBillingResponse(productId);
            string purchaseJson = BillingResponseHelper.AndroidExtractJson(billingResponse);
            this._observer.OnPurchaseSucceded(BillingResponseHelper.AndroidExtractProductId(purchaseJson), billingResponse);
        }

        public void ConsumeProduct(string productId, string purchaseBillingResponse)
        {
            this._observer.OnPurchaseConsumed(productId);
        }

        private static string CreateBillingResponse(string productId)
        {
            int order = Interlocked.Increment(ref _orderCount);
            var purchase = new ReceiptJsonInner
            {
                OrderId = string.Format("GPA.0000-0000-0000-{0:D5}", order),
                PackageName = PackageName,
                ProductId = productId,
                PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                PurchaseState = 0,
                PurchaseToken = Guid.NewGuid().ToString("N")
            };
            var response = new ReceiptJson
            {
                Json = JsonMapper.Default.ToJson(purchase),
                Signature = "unsigned-stand-in"
            };
            return JsonMapper.Default.ToJson(response);
        }
    }
}
