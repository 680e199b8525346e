using System;

namespace cyreno.Unity.Infrastructure.Purchasing.Exceptions
{
    /// <summary>
    /// Occurs when product fails to be purchased.
    /// Do not see this exception under release on real device. Do use Logcat or Xcode
    /// </summary>
    public class ProductPurchaseFailedException : Exception
    {
        public PurchaseProductResult PurchaseResult { get; private set; }

        /// <summary>
        /// Builds a result with an empty receipt, not canceled and not already owned.
        /// </summary>
        public ProductPurchaseFailedException(string productId, string message)
                : this (new PurchaseProductResult(productId, string.Empty, false, false), message)
        {
        }

        /// <summary>
        /// Keeps the given result so handlers can read what was attempted.
        /// </summary>
        public ProductPurchaseFailedException(PurchaseProductResult purchaseResult, string message)
            : base(message)
        {
            PurchaseResult = purchaseResult;
        }
    }
}
