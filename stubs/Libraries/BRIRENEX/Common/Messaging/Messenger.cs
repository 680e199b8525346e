// Working replacement of the BRIRENEX.Common (also known as TMS.Common) library, written from the
// callers: the message bus. Subscriptions are keyed by the payload type; Publish delivers
// synchronously, in subscription order, to the subscribers of that type; Unsubscribe removes by
// delegate equality (target and method), so a fresh method-group delegate matches.
using System;
using System.Collections.Generic;
using BRIRENEX.Common.Core;

namespace BRIRENEX.Common.Messaging
{
    public interface IMessenger
    {
        void Subscribe<T>(Action<T> callback, Predicate<T> filter = null, bool keepAlive = false);

        void Unsubscribe<T>(Action<T> callback);

        void Publish<T>(T payload, bool async = false);
    }

    public class Messenger : Singleton<IMessenger, Messenger>, IMessenger
    {
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        /// <summary>
        /// The filter, when given, is asked for each payload. Unless keepAlive, the bus does not keep
        /// its subscriber alive: a subscription whose target is a destroyed Unity object is dropped.
        /// </summary>
        public void Subscribe<T>(Action<T> callback, Predicate<T> filter = null, bool keepAlive = false)
        {
            List<Subscription> list;
            if (!this._subscriptions.TryGetValue(typeof(T), out list))
            {
                list = new List<Subscription>();
                this._subscriptions.Add(typeof(T), list);
            }
            list.Add(new Subscription(callback, filter, keepAlive));
        }

        public void Unsubscribe<T>(Action<T> callback)
        {
            List<Subscription> list;
            if (this._subscriptions.TryGetValue(typeof(T), out list))
            {
                list.RemoveAll(subscription => subscription.Callback.Equals(callback));
            }
        }

        /// <summary>
        /// Delivers on the caller's thread before returning (async is accepted for the callers'
        /// signature). A subscriber removed during delivery is not called afterwards.
        /// </summary>
        public void Publish<T>(T payload, bool async = false)
        {
            List<Subscription> list;
            if (!this._subscriptions.TryGetValue(typeof(T), out list))
            {
                return;
            }
            foreach (var subscription in list.ToArray())
            {
                if (!list.Contains(subscription))
                {
                    continue;
                }
                if (!subscription.KeepAlive && subscription.Callback.Target is UnityEngine.Object target && target == null)
                {
                    list.Remove(subscription);
                    continue;
                }
                var filter = (Predicate<T>)subscription.Filter;
                if (filter == null || filter(payload))
                {
                    ((Action<T>)subscription.Callback)(payload);
                }
            }
        }

        private sealed class Subscription
        {
            public Subscription(Delegate callback, Delegate filter, bool keepAlive)
            {
                this.Callback = callback;
                this.Filter = filter;
                this.KeepAlive = keepAlive;
            }

            public Delegate Callback { get; private set; }

            public Delegate Filter { get; private set; }

            public bool KeepAlive { get; private set; }
        }
    }
}
