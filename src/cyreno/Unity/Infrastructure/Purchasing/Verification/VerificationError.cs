/*
 * Kinds of failure passed to OnPurchaseVerificationError with its message.
 */
namespace cyreno.Unity.Infrastructure.Purchasing.Verification
{
    public enum VerificationError
    {
        ServerRespondWithError,
        ResponseIsEmpty,
        RetriesEnded
    }
}
