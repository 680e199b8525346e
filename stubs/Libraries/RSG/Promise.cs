// Working replacement of the RSG promise library (non-generic part), written from the callers:
// only the members the game calls. Settlement is synchronous: Resolve/Reject run the handlers at
// once in registration order, a handler added after settlement runs at once, a second
// Resolve/Reject throws, an exception in a handler rejects the derived promise, a rejection passes
// through Then to the next Catch, and Catch recovers (its promise resolves once the handler ran).
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// Then, Catch and All register their callbacks through AddHandlers, which runs them at once on
    /// a settled promise or queues them; Settle sets CurState and _rejection, then drains a
    /// snapshot of that queue.
    /// </summary>
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);

        IPromise Then(Func<IPromise> onResolved);

        IPromise Catch(Action<Exception> onRejected);
    }

    public class Promise : IPromise
    {
        private readonly List<KeyValuePair<Action, Action<Exception>>> _handlers = new List<KeyValuePair<Action, Action<Exception>>>();
        private Exception _rejection;

        public PromiseState CurState { get; private set; }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            var promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        /// <summary>
        /// Resolves when every promise has resolved; rejects with the first rejection.
        /// </summary>
        public static IPromise All(params IPromise[] promises)
        {
            var result = new Promise();
            var remaining = promises.Length;
            if (remaining == 0)
            {
                result.Resolve();
            }
            // Unlike RSG, whose All takes any IPromise, each promise here must be this Promise
            // class or the cast throws InvalidCastException; Follow casts the promise a Then step
            // returns the same way.
            foreach (var promise in promises)
            {
                ((Promise)promise).AddHandlers(
                    () =>
                    {
                        remaining--;
                        if (remaining == 0 && result.CurState == PromiseState.Pending)
                        {
                            result.Resolve();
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

        public void Resolve()
        {
            this.Settle(PromiseState.Resolved, null);
        }

        public void Reject(Exception ex)
        {
            this.Settle(PromiseState.Rejected, ex);
        }

        public IPromise Then(Action onResolved)
        {
            var result = new Promise();
            this.AddHandlers(
                () =>
                {
                    try
                    {
                        onResolved();
                    }
                    catch (Exception ex)
                    {
                        result.Reject(ex);
                        return;
                    }
                    result.Resolve();
                },
                result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            var result = new Promise();
            this.AddHandlers(() => Follow(onResolved, result), result.Reject);
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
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
                    result.Resolve();
                });
            return result;
        }

        /// <summary>
        /// Runs the step and makes result follow the promise it returns (or reject if it throws).
        /// </summary>
        internal static void Follow(Func<IPromise> step, Promise result)
        {
            IPromise next;
            try
            {
                next = step();
            }
            catch (Exception ex)
            {
                result.Reject(ex);
                return;
            }
            ((Promise)next).AddHandlers(result.Resolve, result.Reject);
        }

        internal void AddHandlers(Action onResolved, Action<Exception> onRejected)
        {
            if (this.CurState == PromiseState.Resolved)
            {
                onResolved();
            }
            else if (this.CurState == PromiseState.Rejected)
            {
                onRejected(this._rejection);
            }
            else
            {
                this._handlers.Add(new KeyValuePair<Action, Action<Exception>>(onResolved, onRejected));
            }
        }

        private void Settle(PromiseState state, Exception ex)
        {
            if (this.CurState != PromiseState.Pending)
            {
                throw new InvalidOperationException("Attempt to settle a promise that is already in state: " + this.CurState);
            }
            this.CurState = state;
            this._rejection = ex;
            var handlers = this._handlers.ToArray();
            this._handlers.Clear();
            foreach (var handler in handlers)
            {
                if (state == PromiseState.Resolved)
                {
                    handler.Key();
                }
                else
                {
                    handler.Value(ex);
                }
            }
        }
    }
}
