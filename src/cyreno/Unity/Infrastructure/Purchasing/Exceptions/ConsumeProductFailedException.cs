using System;

namespace cyreno.Unity.Infrastructure.Purchasing.Exceptions
{
    /// <summary>
    /// Occurs when product consumption fails.
    /// Do not see this exception under release on real device. Do use Logcat or Xcode
    /// </summary>
    public class ConsumeProductFailedException : Exception
    {
        /// <summary>
        /// Holds the product id with the failure flag set.
        /// </summary>
        public ConsumeProductResult ConsumeResult { get; private set; }

        /// <summary>
        /// Builds a result marked as failed for the given product.
        /// </summary>
        public ConsumeProductFailedException(string productId, string message)
                : this (new ConsumeProductResult(productId, true), message)
        {
        }

        public ConsumeProductFailedException(ConsumeProductResult exceptionedResult, string message)
                : base(message)
        {
            ConsumeResult = exceptionedResult;
        }
    }
}
