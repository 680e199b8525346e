/*
 * Verification reports here: errors with a kind, the result with its item, retry progress;
 * NeedRetry decides from a server error whether to retry.
 */
namespace cyreno.Unity.Infrastructure.Purchasing.Verification
{
    /// <summary>
    /// What the verify worker tells its observer.
    /// </summary>
    public interface IVerificationObserver
    {
        void OnPurchaseVerificationError(string errorMessage, VerificationError errorType);

        void OnPurchaseVerificationEnd(string verificationResponse, VerificationResult result, VerificationItem item);

        void OnRetry(uint retry, uint retriesCount);

        bool NeedRetry(string serverError);
    }
}
