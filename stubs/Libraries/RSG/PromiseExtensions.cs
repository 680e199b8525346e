// Working replacement of the two promise members the game calls that the RSG library lacks,
// written from the callers: IPromise.Finally(Func<Exception, IPromise>) and WWW.AsPromise(timeout).
// AsPromise is driven by the engine's frames: a hidden GameObject whose MonoBehaviour polls
// WWW.isDone in Update and counts the timeout with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RSG
{
    public static class PromiseExtensions
    {
        /// <summary>
        /// Runs onComplete when the promise settles, with null on success and the exception on
        /// failure; the returned promise follows the promise onComplete returns.
        /// </summary>
        public static IPromise Finally(this IPromise promise, Func<Exception, IPromise> onComplete)
        {
            var result = new Promise();
            ((Promise)promise).AddHandlers(
                () => Promise.Follow(() => onComplete(null), result),
                ex => Promise.Follow(() => onComplete(ex), result));
            return result;
        }

        /// <summary>
        /// Resolves with the request once it has completed, also when it failed (callers read
        /// www.error); when it has not completed within timeoutSeconds, the request is disposed and
        /// the promise rejects with a TimeoutException.
        /// </summary>
        public static IPromise<WWW> AsPromise(this WWW www, float timeoutSeconds)
        {
            var promise = new Promise<WWW>();
            WWWPromiseHost.Watch(www, timeoutSeconds, promise);
            return promise;
        }
    }

    /// <summary>
    /// Polls the pending requests once a frame.
    /// </summary>
    internal sealed class WWWPromiseHost : MonoBehaviour
    {
        private static WWWPromiseHost _instance;

        private readonly List<PendingRequest> _pending = new List<PendingRequest>();

        internal static void Watch(WWW www, float timeoutSeconds, Promise<WWW> promise)
        {
            if (_instance == null)
            {
                var host = new GameObject("RSG.WWWPromiseHost");
                host.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(host);
                _instance = host.AddComponent<WWWPromiseHost>();
            }
            _instance._pending.Add(new PendingRequest { Www = www, TimeLeft = timeoutSeconds, Promise = promise });
        }

        private void Update()
        {
            foreach (var request in this._pending.ToArray())
            {
                if (request.Www.isDone)
                {
                    this._pending.Remove(request);
                    request.Promise.Resolve(request.Www);
                    continue;
                }
                request.TimeLeft -= Time.deltaTime;
                if (request.TimeLeft <= 0f)
                {
                    this._pending.Remove(request);
                    request.Www.Dispose();
                    request.Promise.Reject(new TimeoutException("WWW request timed out: " + request.Www.url));
                }
            }
        }

        private sealed class PendingRequest
        {
            public WWW Www;
            public float TimeLeft;
            public Promise<WWW> Promise;
        }
    }
}
