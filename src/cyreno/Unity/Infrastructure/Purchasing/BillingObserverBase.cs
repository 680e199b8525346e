/*
 * Callback target for a billing engine, which reports creation, purchases, consumption, product
 * lists and restores through these virtual hooks, while the observer sends its requests back
 * through BillingInterface.
 */
using System.Collections.Generic;

namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// Receives the engine's answers. Every hook does nothing here; subclasses override what they
    /// need. Billing.Create sets BillingInterface before the engine initialises.
    /// </summary>
    public abstract class BillingObserverBase
    {
        /// <summary>
        /// The internal setter lets only this assembly assign it; Billing.Start does so, so it
        /// stays null until Billing.Create picks an engine, and on an unsupported platform it is
        /// never set.
        /// </summary>
        public IBillingInteractionInterface BillingInterface { get; internal set; }

        public virtual void OnBillingCreated()
        {}

        public virtual void OnBillingNotSupported()
        {}

        public virtual void OnBillingEngineIsNotInitialized()
        {}

        public virtual void OnPurchaseSucceded(string productId, string receipt)
        {}

        public virtual void OnPurchaseCanceled(string productId)
        {}

        public virtual void OnPurchaseFailed(string productId)
        {}

        public virtual void OnProductAlreadyOwned(string productId, string receipt)
        {}

        public virtual void OnPurchaseConsumed(string productId)
        {}

        public virtual void OnPurchaseConsumeFailed(string productId)
        {}

        public virtual void OnProductListReceived(IList<string> productsList)
        {}

        public virtual void OnProductListReceivingFailed()
        {}

        public virtual void OnTransactionRestoredSuccess()
        {}

        public virtual void OnTransactionRestoreFailed()
        {}
    }
}
