using UnityEngine;

namespace cyreno.Unity.Infrastructure.Purchasing
{
    /// <summary>
    /// Base of the engines whose store answers through a behaviour on a named GameObject.
    /// </summary>
    public abstract class BillingEngineBase
    {
        protected BillingObserverBase Observer { get; set; }

        protected GameObject BillingEngineBehaviourHolder { get; private set; }

        /// <summary>
        /// Reuses the existing behaviour of type T, or creates it on a new GameObject named
        /// gameObjectName (the name the native side sends its callbacks to).
        /// </summary>
        protected void ProvideBillingBehaviour<T>(string gameObjectName) where T : MonoBehaviour
        {
            T behaviour = Object.FindObjectOfType<T>();
            if (behaviour == null)
            {
                behaviour = new GameObject(gameObjectName).AddComponent<T>();
            }
            this.BillingEngineBehaviourHolder = behaviour.gameObject;
        }
    }
}
