/*
 * Immutable outcome of one purchase: product id, receipt, and two flags the billing observer sets
 * to mark cancellation or an already-owned product.
 */
namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// Contains consumed product receipt data
    /// </summary>
    public sealed class PurchaseProductResult
    {
        public string ProductId { get; private set; }
        public string Receipt { get; private set; }
        public bool IsCanceled { get; private set; }
        public bool IsAlreadyOwned { get; private set; }

        /// <summary>
        /// A plain success passes both flags as false.
        /// </summary>
        public PurchaseProductResult(string productId, string receipt, bool canceled, bool alreadyOwned)
        {
            ProductId = productId;
            Receipt = receipt;
            IsCanceled = canceled;
            IsAlreadyOwned = alreadyOwned;
        }
    }
}
