/*
 * Unity component that receives the native store's string callbacks and forwards them to the
 * observer set through SetBillingObserver, splitting purchase responses into product id and
 * receipt. It also records whether a product list has arrived, a flag the iOS engine reads back.
 */
using UnityEngine;
using cyreno.Unity.Infrastructure.Purchasing.Exceptions;

namespace cyreno.Unity.Infrastructure.Purchasing.Engines.iOS
{
	/// <summary>
	/// An empty menu path keeps this component out of Unity's Add Component menu.
	/// </summary>
	[AddComponentMenu("")]
	public class iOSBillingBehaviour: MonoBehaviour
	{
		BillingObserverBase _billingObserver;
		
		bool _wasUpdateProductListCalled;

		public bool WasUpdateProductListCalled 
		{
			get
			{
				return _wasUpdateProductListCalled;   
			}
		}

		/// <summary>
		/// If this isn't called from Awake than it's an instance of moved ios billing behaviour
		/// </summary>
		public void Awake()
		{
			// Keeps the component alive across scene loads so later callbacks still find it.
			DontDestroyOnLoad(this);
		}

		public void SetBillingObserver(BillingObserverBase observer)
		{
			_billingObserver = observer;
		}
		
		public void onProductListReceived(string productList)
		{
			// A list callback arriving before an observer is set is dropped, and the flag below
			// stays unset.
			if(_billingObserver == null)
			{
				return;
			}

			_wasUpdateProductListCalled = true;
			_billingObserver.OnProductListReceived(new System.Collections.Generic.List<string>());
		}
		
		public void onFailedToRetrieveProductList(string nop)
		{
			if(_billingObserver == null)
			{
				return;
			}

			_billingObserver.OnProductListReceivingFailed();
		}

		public void onProductPurchaseSuccess(string nativeBillingResponse)
		{
			if(_billingObserver == null)
			{
				return;
			}

			// Receipt and product id are both extracted from the same raw response string.
			var receipt = BillingResponseHelper.iOSExtractReceipt(nativeBillingResponse);
			var productId = BillingResponseHelper.iOSExtractProductId(nativeBillingResponse);
			_billingObserver.OnPurchaseSucceded(productId, receipt);
		}
		
		public void onTransactionFinished(string productId)
		{
			_billingObserver.OnPurchaseConsumed(productId);
		}
		
		public void onProductPurchaseFailed(string billingResponse)
		{
			_billingObserver.OnPurchaseFailed(billingResponse);
		}

		public void onProductPurchaseCancelled(string productId)
		{
			_billingObserver.OnPurchaseCanceled(productId);
		}

		public void onTransactionsRestoredSuccess(string empty)
		{
			_billingObserver.OnTransactionRestoredSuccess();
		}

		public void onTransactionsRestoredFail(string error)
		{
			_billingObserver.OnTransactionRestoreFailed();
		} 
	}
}
