/*
 * Immutable product-list outcome; the failure result built by UpdateProductListFailedException has
 * null Products and IsFailed set to true.
 */
using System.Collections.Generic;

namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// Contains updated store catalog
    /// </summary>
    public class UpdateProductListResult
    {
        public IList<string> Products { get; private set; }
        public bool IsFailed { get; private set; }

        /// <summary>
        /// The single-argument form always marks the result as not failed.
        /// </summary>
        public UpdateProductListResult(IList<string> products)
            : this(products, false)
        {
        }

        public UpdateProductListResult(IList<string> products, bool isFailed)
        {
            Products = products;
            IsFailed = isFailed;
        }
    }
}
