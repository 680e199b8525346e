/*
 * Result of one consume request: the product id and whether consuming it failed, both set once by
 * the constructor.
 */
namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// Contains consumed product data
    /// </summary>
    public sealed class ConsumeProductResult
    {
        public string ProductId { get; private set; }
        public bool IsFailed { get; private set; }

        public ConsumeProductResult(string productId, bool isFailed)
        {
            ProductId = productId;
            IsFailed = isFailed;
        }
    }
}
