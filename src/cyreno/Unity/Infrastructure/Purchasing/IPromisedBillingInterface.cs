/*
 * Promise-based counterpart of IBillingInteractionInterface: each request returns a promise of its
 * result type instead of answering through observer callbacks.
 */
using System.Collections.Generic;
using RSG;

namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// Billing requests answered by promises.
    /// </summary>
    public interface IPromisedBillingInterface
    {
        bool IsSuccessfullyInitialized { get; }

        Promise<PurchaseProductResult> PurchaseProduct(string productId);

        Promise<ConsumeProductResult> ConsumeProduct(string productId, string receipt);

        Promise<UpdateProductListResult> UpdateProductList(IList<string> products);
    }
}
