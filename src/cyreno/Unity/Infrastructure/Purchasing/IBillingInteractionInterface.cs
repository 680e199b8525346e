using System.Collections.Generic;

namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// The requests an observer sends to its engine; the answers come back as observer callbacks.
    /// </summary>
    public interface IBillingInteractionInterface
    {
        void UpdateProductList(IList<string> products);

        void PurchaseProduct(string productId);

        void ConsumeProduct(string productId, string purchaseBillingResponse);
    }
}
