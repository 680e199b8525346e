using cyreno.Unity.Infrastructure.Purchasing.Engines.Fake;
using cyreno.Unity.Infrastructure.Purchasing.Engines.GooglePlay;
using cyreno.Unity.Infrastructure.Purchasing.Engines.iOS;
using UnityEngine;

namespace cyreno.Unity.Infrastructure.Purchasing
{
    public static class Billing
    {
        /// <summary>
        /// Picks the engine for the platform: the fake engine in the editor, StoreKit on an iPhone,
        /// Google Play on Android; elsewhere billing is not supported. The observer gets its
        /// interface before the engine initialises, since an engine may report creation at once.
        /// </summary>
        public static void Create(BillingObserverBase observer)
        {
            if (Application.isEditor)
            {
                Start(new FakeBillingEngine(), observer);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Start(new iOSBillingEngine(), observer);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                Start(new GooglePlayBillingEngine(), observer);
            }
            else
            {
                observer.OnBillingNotSupported();
            }
        }

        private static void Start<TEngine>(TEngine engine, BillingObserverBase observer)
            where TEngine : IBillingEngine, IBillingInteractionInterface
        {
            observer.BillingInterface = engine;
            engine.Initialize(observer);
        }
    }
}
