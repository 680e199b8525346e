namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// A store engine; it reports everything through the observer given to Initialize.
    /// </summary>
    public interface IBillingEngine
    {
        void Initialize(BillingObserverBase observer);
    }
}
