// Working replacement of the RSG promise library (generic part), written from the callers: only
// the members the game calls, with the same synchronous semantics as Promise. Then(Action<T>)
// passes the value on; Catch(Action<Exception>) recovers with default(T), so callers of a caught
// chain do not see the rejection.
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// Settles each promise at most once, synchronously: a settle runs the handlers queued while
    /// pending, in the order they were added, and a handler added after settling runs at once
    /// inside AddHandlers, so each Then or Catch chain settles within the call that settles its
    /// source.
    /// </summary>
    public interface IPromise<T>
    {
        IPromise<T> Then(Action<T> onResolved);

        IPromise Then(Func<T, IPromise> onResolved);

        IPromise<TConvert> Then<TConvert>(Func<T, IPromise<TConvert>> onResolved);

        IPromise<TConvert> Then<TConvert>(Func<T, TConvert> transform);

        IPromise<T> Catch(Action<Exception> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        private readonly List<KeyValuePair<Action<T>, Action<Exception>>> _handlers = new List<KeyValuePair<Action<T>, Action<Exception>>>();
        private T _value;
        private Exception _rejection;

        public Promise()
        {
        }

        /// <summary>
        /// Runs the resolver at once with this promise's Resolve and Reject; an exception it throws
        /// rejects the promise.
        /// </summary>
        public Promise(Action<Action<T>, Action<Exception>> resolver)
        {
            try
            {
                resolver(this.Resolve, this.Reject);
            }
            catch (Exception ex)
            {
                this.Reject(ex);
            }
        }

        public PromiseState CurState { get; private set; }

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception ex)
        {
            var promise = new Promise<T>();
            promise.Reject(ex);
            return promise;
        }

        /// <summary>
        /// Resolves with the values in input order when every promise has resolved; rejects with
        /// the first rejection.
        /// </summary>
        public static IPromise<IEnumerable<T>> All(params IPromise<T>[] promises)
        {
            var result = new Promise<IEnumerable<T>>();
            var values = new T[promises.Length];
            var remaining = promises.Length;
            if (remaining == 0)
            {
                result.Resolve(values);
            }
            for (var i = 0; i < promises.Length; i++)
            {
                var index = i;
                ((Promise<T>)promises[i]).AddHandlers(
                    value =>
                    {
                        values[index] = value;
                        remaining--;
                        if (remaining == 0 && result.CurState == PromiseState.Pending)
                        {
                            result.Resolve(values);
                        }
                    },
                    ex =>
                    {
                        if (result.CurState == PromiseState.Pending)
                        {
                            result.Reject(ex);
                        }
                    });
            }
            return result;
        }

        public void Resolve(T value)
        {
            this.Settle(PromiseState.Resolved, value, null);
        }

        public void Reject(Exception ex)
        {
            this.Settle(PromiseState.Rejected, default(T), ex);
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            var result = new Promise<T>();
            this.AddHandlers(
                value =>
                {
                    try
                    {
                        onResolved(value);
                    }
                    catch (Exception ex)
                    {
                        result.Reject(ex);
                        return;
                    }
                    result.Resolve(value);
                },
                result.Reject);
            return result;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var result = new Promise();
            this.AddHandlers(value => Promise.Follow(() => onResolved(value), result), result.Reject);
            return result;
        }

        public IPromise<TConvert> Then<TConvert>(Func<T, IPromise<TConvert>> onResolved)
        {
            var result = new Promise<TConvert>();
            this.AddHandlers(
                value =>
                {
                    IPromise<TConvert> next;
                    try
                    {
                        next = onResolved(value);
                    }
                    catch (Exception ex)
                    {
                        result.Reject(ex);
                        return;
                    }
                    ((Promise<TConvert>)next).AddHandlers(result.Resolve, result.Reject);
                },
                result.Reject);
            return result;
        }

        public IPromise<TConvert> Then<TConvert>(Func<T, TConvert> transform)
        {
            var result = new Promise<TConvert>();
            this.AddHandlers(
                value =>
                {
                    TConvert converted;
                    try
                    {
                        converted = transform(value);
                    }
                    catch (Exception ex)
                    {
                        result.Reject(ex);
                        return;
                    }
                    result.Resolve(converted);
                },
                result.Reject);
            return result;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var result = new Promise<T>();
            this.AddHandlers(
                result.Resolve,
                ex =>
                {
                    try
                    {
                        onRejected(ex);
                    }
                    catch (Exception handlerEx)
                    {
                        result.Reject(handlerEx);
                        return;
                    }
                    result.Resolve(default(T));
                });
            return result;
        }

        internal void AddHandlers(Action<T> onResolved, Action<Exception> onRejected)
        {
            if (this.CurState == PromiseState.Resolved)
            {
                onResolved(this._value);
            }
            else if (this.CurState == PromiseState.Rejected)
            {
                onRejected(this._rejection);
            }
            else
            {
                this._handlers.Add(new KeyValuePair<Action<T>, Action<Exception>>(onResolved, onRejected));
            }
        }

        private void Settle(PromiseState state, T value, Exception ex)
        {
            if (this.CurState != PromiseState.Pending)
            {
                // Settling a promise twice throws InvalidOperationException in this stub, while
                // RSG throws its own PromiseStateException.
                throw new InvalidOperationException("Attempt to settle a promise that is already in state: " + this.CurState);
            }
            this.CurState = state;
            this._value = value;
            this._rejection = ex;
            var handlers = this._handlers.ToArray();
            this._handlers.Clear();
            foreach (var handler in handlers)
            {
                if (state == PromiseState.Resolved)
                {
                    handler.Key(value);
                }
                else
                {
                    handler.Value(ex);
                }
            }
        }
    }
}
