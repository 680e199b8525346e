using System;

namespace cyreno.Unity.Infrastructure.Purchasing.Verification
{
    /// <summary>
    /// Object wich describes the item for verification.
    /// Contains purchased product id and valid receipt to perform verification.
    /// </summary>
    public sealed class VerificationItem
    {
        /// <summary>
        /// Keeps the id and receipt exactly as given; the verify worker resends this same item on
        /// each retry.
        /// </summary>
        public VerificationItem(string productId, string receipt)
        {
            ProductId = productId;
            Receipt = receipt;
        }

        public string ProductId { get; private set; }
        public string Receipt { get; private set; }
    }
}
