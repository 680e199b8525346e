/*
 * Wraps the callback-based billing layer in RSG promises. Create builds one process-wide instance
 * on its first call, handing a PromisedBillingObserver to Billing.Create. It returns a shared
 * promise that resolves with that observer once billing is created, or rejects if billing is not
 * supported. The resolved observer is then the entry point: each request method stores a fresh
 * promise for its kind of operation before calling the engine, and the matching callbacks settle
 * whichever promise is stored.
 */
using cyreno.Unity.Infrastructure.Core;
using cyreno.Unity.Infrastructure.Purchasing.Exceptions;
using RSG;
using System;
using System.Collections.Generic;

namespace cyreno.Unity.Infrastructure.Purchasing 
{
	public class PromisedBilling
	{
        /// <summary>
        /// Static singleton; once it is set, later Create calls reuse it and their handler argument
        /// is ignored.
        /// </summary>
        private static PromisedBilling _current;
        /// <summary>
        /// Shared by every Create call, so all callers get the same promise and its single outcome.
        /// </summary>
        private static Promise<IPromisedBillingInterface> _billingCreatedPromise;

        private bool _initializationResult;

		/// <summary>
		/// Private, so instances only come from Create.
		/// </summary>
		private PromisedBilling(Action<PurchaseProductResult> unconsumedPackagesHandler)
        {
            // Reads the static promise, so Create must assign it before constructing this
            // instance.
            Billing.Create(new PromisedBillingObserver(_billingCreatedPromise, unconsumedPackagesHandler));
        }

        public bool IsSuccessfullyInitialized
        {
            get
            {
                return _initializationResult;   
            }
        }

        public static Promise<IPromisedBillingInterface> Create(Action<PurchaseProductResult> unconsumedPackagesHandler)
		{
            // The two null checks are independent, so repeated calls return the first promise even
            // after it has settled.
            if(_billingCreatedPromise == null)
            {
                _billingCreatedPromise = new Promise<IPromisedBillingInterface>();
            }

            if(_current == null)
            {
                _current = new PromisedBilling(unconsumedPackagesHandler);
            }

            return _billingCreatedPromise;
        }

        internal class PromisedBillingObserver : BillingObserverBase, IPromisedBillingInterface
        {
            /// <summary>
            /// The same promise that Create returns; this observer resolves it with itself.
            /// </summary>
            readonly Promise<IPromisedBillingInterface> _billingCreatedPromise;
            /// <summary>
            /// Only the most recently started purchase is tracked: a new PurchaseProduct call
            /// replaces this field, and callbacks then settle only the new promise.
            /// </summary>
            Promise<PurchaseProductResult> _purchaseProductPromise;
            Promise<ConsumeProductResult> _consumeProductPromise;
            Promise<UpdateProductListResult> _updateProductListPromise;
            /// <summary>
            /// Receives purchase successes that arrive while no purchase promise exists.
            /// </summary>
            readonly Action<PurchaseProductResult> _unconsumedPackagesHander;
            bool _billingInitializationResult;

            /// <summary>
            /// Takes the creation promise from Create; with a null handler, successes that arrive
            /// with no purchase promise are only logged.
            /// </summary>
            public PromisedBillingObserver(Promise<IPromisedBillingInterface> billingCreatedPromise, 
                                           Action<PurchaseProductResult> unconsumedPackagesHandler)
            {
                _billingCreatedPromise = billingCreatedPromise;
                _unconsumedPackagesHander = unconsumedPackagesHandler;
            }

	        public override void OnBillingCreated ()
	        {
                base.OnBillingCreated();
                _billingInitializationResult = true;

	            // RSG promises throw when settled twice, so each callback checks for Pending and
	            // logs instead of settling again.
	            if(_billingCreatedPromise.CurState == PromiseState.Pending)
                {
                    // Resolving with this observer gives callers the IPromisedBillingInterface
                    // they use for purchases, consumption and list updates.
                    _billingCreatedPromise.Resolve(this);
                }
                else
                {
                    Logger.Log("_billingCreatedPromise can not be resolved. It's already resolved");    
                }
	        }
            
            public override void OnBillingNotSupported ()
            {
                base.OnBillingNotSupported();
                // Unlike OnBillingCreated, this path tolerates a missing creation promise by
                // logging and returning.
                if(_billingCreatedPromise == null)
                {
                    Logger.Log("BillingCreatedPromise == null");
                    return;
                }

                if(_billingCreatedPromise.CurState == PromiseState.Pending)
                {
                    _billingCreatedPromise.Reject(new Exception("Billing not supported"));
                }
                else
                {
                    Logger.Log("_billingCreatedPromise can not be rejected. It's already rejected");  
                }
            }

            public override void OnPurchaseSucceded(string productId, string receipt)
            {
                base.OnPurchaseSucceded(productId, receipt);
                // Until a purchase has been started through PurchaseProduct, a success goes to the
                // handler instead. The promise field is never cleared, so after the first purchase
                // every later success takes the promise path.
                if(_purchaseProductPromise == null && _unconsumedPackagesHander != null)
                {   
                    _unconsumedPackagesHander(new PurchaseProductResult(productId, receipt, false, false));
                        return;
                }

                // Reached with no promise only when the handler is null; the success is logged and
                // dropped.
                if(_purchaseProductPromise == null)
                {
                    Logger.Log("PurchaseProductPromise == null");    
                    return;
                }

                if(_purchaseProductPromise.CurState == PromiseState.Pending)
                {
                    _purchaseProductPromise.Resolve(new PurchaseProductResult(productId, receipt, false, false));
                }
                else
                {
                    Logger.Log("_purchaseProductPromise can not be resolved. It's already resolved");    
                }
            }

            public override void OnPurchaseCanceled(string productId)
            {
                base.OnPurchaseCanceled(productId);
                if(_purchaseProductPromise == null)
                {
                    Logger.Log("PurchaseProductPromise == null");    
                    return;
                }

                if(_purchaseProductPromise.CurState == PromiseState.Pending)
                {
                    // A cancellation resolves rather than rejects; callers tell it apart by
                    // IsCanceled being true and an empty receipt.
                    _purchaseProductPromise.Resolve(new PurchaseProductResult(productId, string.Empty, true, false));
                }
                else
                {
                    Logger.Log("_purchaseProductPromise can not be resolved. It's already resolved");    
                }
            }

            public override void OnPurchaseFailed (string productId)
            {
                base.OnPurchaseFailed(productId);
                if(_purchaseProductPromise == null)
                {
                    Logger.Log("PurchaseProductPromise == null");    
                    return;
                }

                if(_purchaseProductPromise.CurState == PromiseState.Pending)
                {
                    // Failure rejects, and the exception carries a PurchaseProductResult with an
                    // empty receipt and both flags false.
                    _purchaseProductPromise.Reject(new ProductPurchaseFailedException(productId, "Purchase failed"));
                }
                else
                {
                    Logger.Log("_purchaseProductPromise can not be rejected. It's already rejected");    
                }
            }

            public override void OnProductAlreadyOwned (string productId, string receipt)
            {
                base.OnProductAlreadyOwned (productId, receipt);
                
                if(_purchaseProductPromise == null)
                {
                    Logger.Log("PurchaseProductPromise == null");    
                    return;
                }

                if(_purchaseProductPromise.CurState == PromiseState.Pending)
                {
                    // An already-owned product resolves with IsAlreadyOwned true and the receipt
                    // supplied.
                    _purchaseProductPromise.Resolve(new PurchaseProductResult(productId, receipt, false, true));
                }
                else
                {
                    Logger.Log("_purchaseProductPromise can not be resolved. It's already resolved");    
                }
            }

            public override void OnPurchaseConsumed(string productId)
            {
               base.OnPurchaseConsumed(productId);

               // A consumed callback that arrives before any ConsumeProduct call is only logged.
               if(_consumeProductPromise == null)
                {
                    Logger.Log("ConsumeProductPromise == null");    
                    return;
                }

                if(_consumeProductPromise.CurState == PromiseState.Pending)
                {
                    _consumeProductPromise.Resolve(new ConsumeProductResult(productId, false));
                }
                else
                {
                    Logger.Log("_consumeProductPromise can not be resolved. It's already resolved");    
                }
            }

            public override void OnPurchaseConsumeFailed(string productId)
            {
                base.OnPurchaseConsumeFailed(productId);
                if(_consumeProductPromise == null)
                {
                    Logger.Log("ConsumeProductPromise == null");    
                    return;
                }

                if(_consumeProductPromise.CurState == PromiseState.Pending)
                {
                    _consumeProductPromise.Reject(new ConsumeProductFailedException(productId, "Consumption failed"));
                }
                else
                {
                    Logger.Log("_consumeProductPromise can not be rejected. It's already rejected");    
                }
            }

            public override void OnProductListReceived(IList<string> productsList)
            {
                base.OnProductListReceived(productsList);
                if(_updateProductListPromise == null)
                {
                    Logger.Log("UpdateProductListPromise == null");    
                    return;
                }

                if(_updateProductListPromise.CurState == PromiseState.Pending)
                {
                    // The engine's list is passed through unchanged.
                    _updateProductListPromise.Resolve(new UpdateProductListResult(productsList, false));
                }
                else
                {
                    Logger.Log("_updateProductListPromise can not be resolved. It's already resolved");    
                }
            }

            public override void OnProductListReceivingFailed ()
            {
                base.OnProductListReceivingFailed ();
                if(_updateProductListPromise == null)
                {
                    Logger.Log("UpdateProductListPromise == null");    
                    return;
                }

                if(_updateProductListPromise.CurState == PromiseState.Pending)
                {
                    // The exception's Result has null products and IsFailed set.
                    _updateProductListPromise.Reject(new UpdateProductListFailedException("Updating product list failed"));
                }
                else
                {
                    Logger.Log("_updateProductListPromise can not be rejected. It's already rejected");    
                }
            }

            public Promise<PurchaseProductResult> PurchaseProduct (string productId)
            {
                // The promise is stored before the engine call because an engine may report back
                // synchronously, inside the call, as the fake engine does; storing it afterwards
                // would miss that result.
                _purchaseProductPromise = new Promise<PurchaseProductResult>();                
                BillingInterface.PurchaseProduct(productId);
                return _purchaseProductPromise;
            }

            public Promise<ConsumeProductResult> ConsumeProduct (string productId, string receipt)
            {
                // Same pattern as PurchaseProduct: a second call before the first settles leaves
                // the first promise pending.
                _consumeProductPromise = new Promise<ConsumeProductResult>();   
                BillingInterface.ConsumeProduct(productId, receipt);
                return _consumeProductPromise;
            }

            public Promise<UpdateProductListResult> UpdateProductList (IList<string> products)
            {
                // Product ids go to the engine unchanged, and the resulting list comes from the
                // engine's callback.
                _updateProductListPromise = new Promise<UpdateProductListResult>();   
                BillingInterface.UpdateProductList(products);
                return _updateProductListPromise;
            }

            /// <summary>
            /// True once OnBillingCreated has run, and never reset to false.
            /// </summary>
            public bool IsSuccessfullyInitialized
            {
                get
                {
                    return _billingInitializationResult;
                }
            }
        }
	}
}
