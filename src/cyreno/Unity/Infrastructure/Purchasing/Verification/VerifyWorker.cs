/*
 * Sends a purchase receipt to a verification server and reports the outcome to an observer,
 * resending on errors the observer accepts as retryable. Verify stores the item and sends it. Each
 * response then ends in OnPurchaseVerificationEnd or an error report, or triggers another send of
 * the same item until the retry budget is spent.
 */
using RSG;
using cyreno.Unity.Infrastructure.Purchasing.Verification.Interfaces;
using UnityEngine;
using cyreno.Unity.Infrastructure.Purchasing;

namespace cyreno.Unity.Infrastructure.Purchasing.Verification
{
	class VerifyWorker
	{
		readonly VerificationObserverBase _observer;
		readonly bool _isSandbox;
		/// <summary>
		/// Kept so that resends and the final report use the same item.
		/// </summary>
		VerificationItem _lastVerificationItem;
		readonly IVerificationRequestBuilder _requestBuilder;
        readonly IVerificationResponseHandler _responseHandler;
		readonly uint _retriesCount;
		uint _currentRetryCount;

        public VerifyWorker(VerificationObserverBase observer, bool isSandbox, uint retriesCount, IVerificationRequestBuilder builder,
			                IVerificationResponseHandler responseHandler)
		{
			_observer = observer;
			_isSandbox = isSandbox;
			this._retriesCount = retriesCount;
			_requestBuilder = builder;
            _responseHandler = responseHandler;
		}

		public void Verify(VerificationItem item)
		{
            _lastVerificationItem = item;
			SendVerificationData();
		}

		void SendVerificationData()
		{
			var request = _requestBuilder.Build(_lastVerificationItem, _isSandbox);
			request.AsPromise(20f).Then(www => {
					OnVerificationResponse(www.text, www.error);
			});
		}

		void OnVerificationResponse(string response, string error)
		{
			Debug.Log ("VerifyWorker::OnVerificationResponse(). Response: "  + response + ", error: " + error);

			// A non-empty transport error takes priority over the response body.
			if (!string.IsNullOrEmpty (error)) 
			{
				if(_observer.NeedRetry(error))
				{
					ReSendVerificationData();
					_observer.OnRetry(_currentRetryCount, _retriesCount);
				}
				else
				{
					ResetResendCounters();
					_observer.OnPurchaseVerificationError (error, VerificationError.ServerRespondWithError);   
				}
			} 
			else 
			{
				// Any response without an error clears the counter, so a later item starts with
				// the full retry budget.
				ResetResendCounters ();
				if (string.IsNullOrEmpty (response)) 
				{
					Debug.Log ("VerifyWorker:: Verification response is empty: " + response + ", error: " + error);
					_observer.OnPurchaseVerificationError ("Verification response is empty", VerificationError.ResponseIsEmpty);
				} 
				else 
				{
					HandleVerificationResponse(response);
				}
			}
		}

		void ReSendVerificationData()
		{
			// The increment happens after the comparison: with a budget of 2, errors at counts 0
			// and 1 resend, and the third error, at count 2, ends with RetriesEnded and a reset.
			if (_currentRetryCount++ < _retriesCount) 
			{
				Verify (_lastVerificationItem);
			} 
			else 
			{
				_observer.OnPurchaseVerificationError ("Retries has ended", VerificationError.RetriesEnded);
				ResetResendCounters ();
			}
		}

		void ResetResendCounters()
		{
			_currentRetryCount = 0;
		}

		void HandleVerificationResponse(string response)
		{
            VerificationResult result = _responseHandler.Handle(response);
            _observer.OnPurchaseVerificationEnd(response, result, _lastVerificationItem);
		}
	}
}
