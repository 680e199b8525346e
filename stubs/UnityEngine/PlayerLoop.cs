// Unity engine stand-in: the player loop. It keeps every object, runs the lifecycle (Awake, OnEnable,
// Start, Update, OnGUI, OnDisable, OnDestroy), coroutines, Invoke timers and deferred destroys, one frame per
// Host.RunFrame call. Exceptions thrown by scripts are logged and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<WWW> Requests = new List<WWW>();

        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> Invocations = new List<Invocation>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly HashSet<GameObject> BeingDestroyed = new HashSet<GameObject>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Messages = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// While above zero, activation runs no lifecycle (used while a hierarchy is being built).
        /// </summary>
        internal static int suspended;

        internal static int mainThreadId = Environment.CurrentManagedThreadId;

        private static bool _focusSent;

        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
        }

        internal static void RunFrame(float deltaTime)
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            // Unity never holds a frame back for a WWW to finish, but this stub can wait here for
            // the requests in flight before the frame begins. A request can therefore finish after
            // fewer frames than it would in Unity.
            WWW.WaitForRequests();
            Time.Advance(deltaTime);
            Input.BeginFrame();
            Debug.FlushOtherThreads();

            MonoBehaviour[] behaviours = Behaviours.ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && behaviour.enabledCalled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    object result = Send(behaviour, "Start");
                    if (result is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started && behaviour.enabledCalled && !behaviour.destroyed)
                {
                    Send(behaviour, "Update");
                }
            }

            // Unity also sends LateUpdate after Update each frame, and FixedUpdate on its own
            // fixed time step. This loop sends neither, so those methods never run here.
            RunInvocations();
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (!coroutine.done && !(coroutine.waitingFor is WaitForEndOfFrame) && IsReady(coroutine))
                {
                    Step(coroutine);
                }
            }
            Host.GuiLabels.Clear();
            // Unity may call OnGUI several times in a frame, once for each GUI event such as
            // layout and repaint. This stub calls it once per frame.
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour.started && behaviour.enabledCalled && !behaviour.destroyed)
                {
                    Send(behaviour, "OnGUI");
                }
            }
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.waitingFor is WaitForEndOfFrame)
                {
                    Step(coroutine);
                }
            }

            if (!_focusSent)
            {
                // Unity tells every script once, at start-up, that the application has focus.
                _focusSent = true;
                Broadcast("OnApplicationFocus", true);
            }

            while (PendingDestroys.Count > 0)
            {
                Object target = PendingDestroys[0];
                PendingDestroys.RemoveAt(0);
                DestroyNow(target);
            }
            Behaviours.RemoveAll(behaviour => behaviour.destroyed);
            Coroutines.RemoveAll(coroutine => coroutine.done);
            Input.EndFrame();
        }

        // ---- lifecycle ----

        /// <summary>
        /// Brings the lifecycle of a hierarchy up to date with its active state.
        /// </summary>
        internal static void Refresh(GameObject gameObject)
        {
            if (suspended > 0 || gameObject.destroyed)
            {
                return;
            }
            bool active = gameObject.activeInHierarchy;
            foreach (Component component in gameObject.components.ToArray())
            {
                RefreshComponent(component, active);
                if (!active && component is MonoBehaviour behaviour)
                {
                    StopCoroutines(behaviour, null);
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Refresh(child.owner);
            }
        }

        internal static void RefreshComponent(Component component)
        {
            if (suspended == 0)
            {
                RefreshComponent(component, component.owner.activeInHierarchy);
            }
        }

        private static void RefreshComponent(Component component, bool active)
        {
            if (component.destroyed)
            {
                return;
            }
            if (active)
            {
                if (!component.awoken)
                {
                    component.awoken = true;
                    component.Awoken();
                    if (component.destroyed || !component.owner.activeInHierarchy)
                    {
                        return;
                    }
                }
                bool enabled = component.IsEnabled();
                if (enabled && !component.enabledCalled)
                {
                    component.enabledCalled = true;
                    component.Enabled();
                }
                else if (!enabled && component.enabledCalled)
                {
                    component.enabledCalled = false;
                    component.Disabled();
                }
            }
            else if (component.enabledCalled)
            {
                component.enabledCalled = false;
                component.Disabled();
            }
        }

        // ---- destroy ----

        internal static void DestroyLater(Object target)
        {
            if (target != null && !PendingDestroys.Contains(target))
            {
                PendingDestroys.Add(target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if ((object)target == null || target.destroyed)
            {
                return;
            }
            if (target is GameObject gameObject)
            {
                if (BeingDestroyed.Contains(gameObject))
                {
                    return;
                }
                Transform parent = gameObject.transform.parentTransform;
                if ((object)parent != null)
                {
                    parent.children.Remove(gameObject.transform);
                    gameObject.transform.parentTransform = null;
                }
                TearDown(gameObject);
            }
            else if (target is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (target is Component component)
            {
                DestroyComponent(component);
                component.owner.components.Remove(component);
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void TearDown(GameObject gameObject)
        {
            BeingDestroyed.Add(gameObject);
            foreach (Component component in gameObject.components.ToArray())
            {
                DestroyComponent(component);
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                TearDown(child.owner);
            }
            gameObject.destroyed = true;
            GameObjects.Remove(gameObject);
            BeingDestroyed.Remove(gameObject);
        }

        private static void DestroyComponent(Component component)
        {
            if (component.destroyed)
            {
                return;
            }
            if (component.enabledCalled)
            {
                component.enabledCalled = false;
                component.Disabled();
            }
            if (component.awoken)
            {
                component.Destroying();
            }
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour, null);
                CancelInvokes(behaviour, null);
            }
            component.destroyed = true;
        }

        // ---- messages ----

        /// <summary>
        /// Calls the named engine message on a script if its class (or a base class) declares
        /// it, public or not; returns what it returned.
        /// </summary>
        internal static object Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            var key = (type, message, arguments.Length);
            MethodInfo method;
            if (!Messages.TryGetValue(key, out method))
            {
                Type[] parameterTypes = arguments.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
                for (Type declaring = type; method == null && declaring != null && declaring != typeof(MonoBehaviour); declaring = declaring.BaseType)
                {
                    method = declaring.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameterTypes, null);
                }
                Messages[key] = method;
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
                return null;
            }
        }

        /// <summary>
        /// Sends a message with one bool to every active and enabled script.
        /// </summary>
        internal static void Broadcast(string message, bool argument)
        {
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour.enabledCalled && !behaviour.destroyed)
                {
                    Send(behaviour, message, argument);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner) && (routine == null || ReferenceEquals(coroutine.routine, routine)))
                {
                    coroutine.done = true;
                }
            }
        }

        private static bool IsReady(Coroutine coroutine)
        {
            object waitingFor = coroutine.waitingFor;
            if (waitingFor is Coroutine other)
            {
                return other.done;
            }
            if (Time.frameCount <= coroutine.yieldFrame)
            {
                return false;
            }
            return !(waitingFor is WaitForSeconds) || Time.exact >= coroutine.resumeTime - 1e-6;
        }

        /// <summary>
        /// Runs a coroutine to its next yield. A yielded IEnumerator runs nested, at once.
        /// </summary>
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    coroutine.done = true;
                    return;
                }
                if (coroutine.done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = yielded;
                coroutine.yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                {
                    coroutine.resumeTime = Time.exact + wait.seconds;
                }
                return;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            Invocations.Add(new Invocation { Owner = owner, Method = method, Due = Time.exact + time, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            Invocations.RemoveAll(invocation => ReferenceEquals(invocation.Owner, owner) && (method == null || invocation.Method == method));
        }

        private static void RunInvocations()
        {
            foreach (Invocation invocation in Invocations.ToArray())
            {
                if (!Invocations.Contains(invocation) || Time.exact < invocation.Due - 1e-6)
                {
                    continue;
                }
                if (invocation.Repeat > 0f)
                {
                    invocation.Due += invocation.Repeat;
                }
                else
                {
                    Invocations.Remove(invocation);
                }
                if (!invocation.Owner.destroyed)
                {
                    Send(invocation.Owner, invocation.Method);
                }
            }
        }

        // ---- reset ----

        internal static void Reset()
        {
            foreach (GameObject gameObject in GameObjects.ToArray())
            {
                if ((object)gameObject.transform.parentTransform == null)
                {
                    DestroyNow(gameObject);
                }
            }
            GameObjects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invocations.Clear();
            PendingDestroys.Clear();
            Requests.Clear();
            suspended = 0;
            _focusSent = false;
        }
    }
}
