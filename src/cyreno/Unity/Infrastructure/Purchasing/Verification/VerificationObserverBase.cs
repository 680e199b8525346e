namespace cyreno.Unity.Infrastructure.Purchasing.Verification
{
    /// <summary>
    /// Purchase verification observer.
    /// Inherite from this class to react on purchase verification events.
    /// </summary>
    public abstract class VerificationObserverBase : IVerificationObserver
	{
        /// <summary>
        /// Called when verification server error occurs
        /// </summary>
        /// <param name="errorMessage">Error message</param>  
        /// <param name="errorType">Verification error type</param>  
        public abstract void OnPurchaseVerificationError(string errorMessage, VerificationError errorType);
        
        /// <summary>
        /// Called to verification process finished: no matter verification is succedded or not
        /// </summary>
        /// <param name="verificationResponse">Server response</param>
        /// <param name="result">Verification result</param>
        /// <param name="item">Verification item - productData and receipt</param>
        public abstract void OnPurchaseVerificationEnd (string verificationResponse, VerificationResult result, VerificationItem item);

        /// <summary>
        /// Called after a retry is scheduled, with the incremented attempt number and the
        /// configured maximum.
        /// </summary>
        public virtual void OnRetry(uint retry, uint retriesCount)
        {}

        /// <summary>
        /// A no-op hook; VerifyWorker never calls it.
        /// </summary>
        public virtual void OnVerificationProcessEnded()
        {}

        /// <summary>
        /// Should be overriden is purchase verification retries should be supported.
        /// Determines can resend be executed or not.
        /// Server must return errors in strict specified format to identify can resend be perfrormed.
        /// </summary>
        /// <returns><c>true</c>if send again, <c>false</c> if resend should be skipped.</returns>
        /// <param name="serverError">Server error.</param>
        public abstract bool NeedRetry(string serverError);
    }
}
