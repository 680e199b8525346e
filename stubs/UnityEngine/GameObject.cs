// Unity engine stand-in: GameObject and its components (Component, Behaviour, MonoBehaviour with the
// engine messages, coroutines and Invoke). The lifecycle itself is driven by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        internal bool activeSelfFlag = true;

        /// <summary>
        /// Part of a loaded prefab asset: never awake, never found by FindObjectOfType.
        /// </summary>
        internal bool asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Transform transform = new Transform();
            transform.owner = this;
            this.components.Add(transform);
            PlayerLoop.GameObjects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)this.components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return this.activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get { return !this.asset && !this.destroyed && this.ActiveChain(); }
        }

        /// <summary>
        /// This object and all its parents are active (assets included).
        /// </summary>
        internal bool ActiveChain()
        {
            Transform parent = this.transform.parentTransform;
            return this.activeSelfFlag && ((object)parent == null || parent.owner.ActiveChain());
        }

        public void SetActive(bool value)
        {
            if (this.activeSelfFlag == value)
            {
                return;
            }
            this.activeSelfFlag = value;
            PlayerLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components named by [RequireComponent] first; a RectTransform replaces the
        /// Transform. On an active object the new component is awake (and enabled) on return.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(this.transform is RectTransform))
                {
                    this.ReplaceTransform();
                }
                // Asking for a Transform again returns the existing one here, whereas Unity logs
                // an error and returns null.
                return this.transform;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is read, while Unity also adds the
                // second and third types the attribute can name.
                Type requiredType = required.m_Type0;
                if (requiredType != null && !requiredType.IsAbstract && this.GetComponent(requiredType) == null)
                {
                    this.AddComponent(requiredType);
                }
            }
            Component component = this.AddComponentRaw(componentType);
            PlayerLoop.RefreshComponent(component);
            return component;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return this.AddComponent(componentType);
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            this.components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                PlayerLoop.Behaviours.Add(behaviour);
            }
            return component;
        }

        private void ReplaceTransform()
        {
            Transform old = this.transform;
            RectTransform replacement = new RectTransform();
            replacement.owner = this;
            replacement.parentTransform = old.parentTransform;
            if ((object)old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = replacement;
            }
            replacement.children.AddRange(old.children);
            foreach (Transform child in replacement.children)
            {
                child.parentTransform = replacement;
            }
            replacement.localScale = old.localScale;
            replacement.localPosition = old.localPosition;
            this.components[0] = replacement;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in this.components)
            {
                if (component is T found && !component.destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in this.components)
            {
                if (type.IsInstanceOfType(component) && !component.destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// This object first, then active descendants depth-first; only on active objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            if (this.ActiveChain())
            {
                this.Collect(found, false, true);
            }
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || this.ActiveChain())
            {
                this.Collect(found, includeInactive, false);
            }
            return found.ToArray();
        }

        private bool Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            foreach (Component component in this.components)
            {
                if (component is T match && !component.destroyed)
                {
                    found.Add(match);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in this.transform.children)
            {
                if ((includeInactive || child.owner.activeSelfFlag) && child.owner.Collect(found, includeInactive, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        internal bool awoken;

        internal bool enabledCalled;

        public GameObject gameObject
        {
            get { return this.owner; }
        }

        public Transform transform
        {
            get { return this.owner.transform; }
        }

        internal override string GetName()
        {
            return (object)this.owner != null ? this.owner.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if ((object)this.owner != null)
            {
                this.owner.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>()
        {
            return this.owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return this.owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return this.owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return this.owner.GetComponentsInChildren<T>(includeInactive);
        }

        internal virtual bool IsEnabled()
        {
            return true;
        }

        // What the engine does at each lifecycle step; scripts get their messages from MonoBehaviour.
        internal virtual void Awoken()
        {
        }

        internal virtual void Enabled()
        {
        }

        internal virtual void Disabled()
        {
        }

        internal virtual void Destroying()
        {
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        /// <summary>
        /// Changing it on an active object raises OnEnable/OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return this.m_Enabled; }
            set
            {
                if (this.m_Enabled != value)
                {
                    this.m_Enabled = value;
                    PlayerLoop.RefreshComponent(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return this.enabledCalled && !this.destroyed; }
        }

        internal override bool IsEnabled()
        {
            return this.m_Enabled;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield; it then resumes from the frames. Yields
        /// understood: null, WaitForSeconds, WaitForEndOfFrame, Coroutine, CustomYieldInstruction
        /// (WWW) and a nested IEnumerator.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine);
        }

        /// <summary>
        /// Stops the coroutine started with this same enumerator instance.
        /// </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            PlayerLoop.StopCoroutines(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            PlayerLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.CancelInvokes(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void Awoken()
        {
            PlayerLoop.Send(this, "Awake");
        }

        internal override void Enabled()
        {
            PlayerLoop.Send(this, "OnEnable");
        }

        internal override void Disabled()
        {
            PlayerLoop.Send(this, "OnDisable");
        }

        internal override void Destroying()
        {
            PlayerLoop.Send(this, "OnDestroy");
        }
    }
}
