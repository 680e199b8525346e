using UnityEngine;

namespace cyreno.Unity.Infrastructure.Purchasing.Verification.Interfaces
{
    /// <summary>
    /// Builds the request that sends an item to the verification server.
    /// </summary>
    public interface IVerificationRequestBuilder
    {
        WWW Build(VerificationItem item, bool isSandbox);
    }
}
