using System;

namespace cyreno.Unity.Infrastructure.Purchasing.Exceptions
{
    /// <summary>
    /// Occurs when product catalog fails to be updated
    /// Do not see this exception under release on real device. Do use Logcat or Xcode
    /// </summary>
    public class UpdateProductListFailedException : Exception
    {
        public UpdateProductListResult Result { get; private set; }

        public UpdateProductListFailedException(string message)
                : base(message)
        {
            // Carries a null product list marked as failed.
            Result = new UpdateProductListResult(null, true);
        }
    }
}
