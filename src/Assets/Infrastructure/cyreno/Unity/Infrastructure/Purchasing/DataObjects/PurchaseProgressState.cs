/*
 * Stages and outcomes of a purchase, from starting it through authorization, verification and
 * consumption; InitiatePurchase is the zero value, so an unset PurchaseProgressState reads as
 * InitiatePurchase.
 */
namespace Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects
{
    public enum PurchaseProgressState
    {
        InitiatePurchase,
        PurchaseAuth,
        PurchaseStart,
        PurchaseComplete,
        PurchaseCanceled,
        PurchaseError,
        VerificationSuccess,
        VerificationError,
        VerificationFailed,
        VerificationCollectSuccess,
        PurchaseConsumeSuccess,
        PurchaseConsumeError,
        PurchaseUnconsumedPackage
    }
}
