/*
 * Drives StoreKit through native functions linked into the app and routes results back through a
 * Unity component that forwards native callbacks to the observer. Initialize stores the observer,
 * attaches that component, then initializes StoreKit, and only if payments are available does it
 * mark itself initialized and report creation. Until then every request is refused with
 * OnBillingEngineIsNotInitialized; afterwards requests go to StoreKit and are answered
 * asynchronously through the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using cyreno.Unity.Infrastructure.Purchasing.Exceptions;
using System.Collections;

namespace cyreno.Unity.Infrastructure.Purchasing.Engines.iOS
{
	internal class iOSBillingEngine : BillingEngineBase, IBillingEngine, IBillingInteractionInterface
	{
		private bool _initialized;
		private bool _wasUpdateProductListCalled;
		/// <summary>
		/// Name passed to ProvideBillingBehaviour when the component is provided.
		/// </summary>
		readonly string MonoBehaviourName = "IOSBillingBehaviour";

		[DllImport("__Internal")]
		private static extern void _storeKitInitialize();

		[DllImport("__Internal")]
		private static extern bool _storeKitPaymentsAvailable();

		[DllImport("__Internal")]
		private static extern void _storeKitRequestProductData(string productIdentifiers);

		[DllImport("__Internal")]
		private static extern void _storeKitPurchaseProduct(string productId);
		
		[DllImport("__Internal")]
		private static extern void _storeKitRestoreTransactions();
		
		[DllImport("__Internal")]
		private static extern void _storeKitFinishTransaction(string productId);

		void InternalInitialize(BillingObserverBase observer)
		{
			ProvideBillingBehaviour<iOSBillingBehaviour>(MonoBehaviourName);
			var iOSBillingBehaviour = BillingEngineBehaviourHolder.GetComponent<iOSBillingBehaviour>();
			// The observer must reach the component before native initialization starts, or
			// callbacks guarded by its null-observer check would be discarded.
			iOSBillingBehaviour.SetBillingObserver(observer);
			InitializeNativeSide();
		}

		/// <summary>
		/// Initializes the native mobile billing.
		/// </summary>
		void InitializeNativeSide()
		{
			// Any exception from the native calls is treated the same as payments being
			// unavailable.
			try
			{
				_storeKitInitialize();
				bool canMakePayments = _storeKitPaymentsAvailable();
				if (canMakePayments)
				{
					Observer.OnBillingCreated ();
					_initialized = true;
				}
				else
				{
					Observer.OnBillingNotSupported ();
					_initialized = false;
				}
			}
			catch (Exception)
			{
				Observer.OnBillingNotSupported ();
				_initialized = false;
			}
		}

		/// <summary>
		/// Joins ids with commas: a and b become "a,b", and an empty list gives an empty string.
		/// </summary>
		string GetSplitedAppProductsList(IEnumerable<string> products)
		{
            string[] stringArray = products.ToArray();
            return String.Join(",", stringArray);
		}

		bool CheckIfProductListWasUpdated()
		{
			// Once true, the cached flag is returned without asking the component again.
			if(_wasUpdateProductListCalled == true)
			{
				return true;   
			}

			var iOSBillingBehaviour = BillingEngineBehaviourHolder.GetComponent<iOSBillingBehaviour>();
			_wasUpdateProductListCalled = iOSBillingBehaviour.WasUpdateProductListCalled;
			return _wasUpdateProductListCalled;
		}

		public void Initialize(BillingObserverBase observer)
		{
			Observer = observer;
			InternalInitialize(Observer);
		}

		public void UpdateProductList(IList<string> products)
		{
			if(_initialized == false)
            {
            	Observer.OnBillingEngineIsNotInitialized();
            	return;
			}
			string splitedProducts = GetSplitedAppProductsList(products);
			_storeKitRequestProductData(splitedProducts);
		}

		public void PurchaseProduct (string productId)
		{
			if(_initialized == false)
            {
            	Observer.OnBillingEngineIsNotInitialized();
            	return;
			}
			_storeKitPurchaseProduct(productId);
		}

		public void ConsumeProduct(string productId, string purchaseBillingResponse)
		{
			if(_initialized == false)
            {
            	Observer.OnBillingEngineIsNotInitialized();
            	return;
			}
			// StoreKit finishes the transaction by product id; the receipt argument is not used
			// here.
			_storeKitFinishTransaction(productId);
		}

		public IEnumerable<string> GetAllPackageNames()
		{
			return new List<string>();
		}
	}
}
