// Unity engine stand-in: what Unity's serialisation does for Instantiate (copy the serialised fields of
// a hierarchy, pointing references inside it at the clones) and for loading a prefab or scene (the
// "fill": a null serialised reference to a component or GameObject gets a child object named after
// the field; null strings, arrays, lists, UnityEvents and [Serializable] classes become empty values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>
        /// Unity stops serialising nested values at a depth of 10; this stub stops both the copy
        /// and the fill at 6 nested levels.
        /// </summary>
        private const int MaxDepth = 6;

        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Unity's rule: public or [SerializeField], not static, readonly or [NonSerialized], of a
        /// type Unity keeps.
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (!FieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> found = new List<FieldInfo>();
                for (Type declaring = type; declaring != null && declaring != typeof(Object) && declaring != typeof(object); declaring = declaring.BaseType)
                {
                    foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType))
                        {
                            found.Add(field);
                        }
                    }
                }
                fields = found.ToArray();
                FieldCache[type] = fields;
            }
            return fields;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray || IsList(type))
            {
                Type element = ElementType(type);
                return !element.IsArray && !IsList(element) && IsSerializable(element);
            }
            if (type.IsValueType)
            {
                return (type.Namespace ?? string.Empty).StartsWith("UnityEngine") || type.IsDefined(typeof(SerializableAttribute), false);
            }
            return IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && !typeof(Delegate).IsAssignableFrom(type)
                && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && !(type.Namespace ?? string.Empty).StartsWith("System");
        }

        internal static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        /// <summary>
        /// A new instance, as Unity makes one: with its parameterless constructor when it has one.
        /// </summary>
        internal static object New(Type type)
        {
            bool constructible = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return constructible ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>
        /// A project script, not an engine type.
        /// </summary>
        private static bool IsScript(Type type)
        {
            return !(type.Namespace ?? string.Empty).StartsWith("UnityEngine");
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Vector3? position)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)source == null)
            {
                // Unity can instantiate any Object, a material or mesh for example; this stub
                // throws unless the original is a ScriptableObject, a GameObject or a Component.
                throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported.");
            }
            GameObject root;
            PlayerLoop.suspended++;
            try
            {
                root = CreateClones(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component)
                    {
                        CopyFields(pair.Key, pair.Value, map, 0);
                    }
                }
                root.name = source.name + "(Clone)";
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                }
            }
            finally
            {
                PlayerLoop.suspended--;
            }
            PlayerLoop.Refresh(root);
            return map[original];
        }

        private static GameObject CreateClones(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.activeSelfFlag = source.activeSelfFlag;
            map[source] = clone;
            if (source.transform is RectTransform)
            {
                clone.AddComponent(typeof(RectTransform));
            }
            map[source.transform] = clone.transform;
            foreach (Component component in source.components.Skip(1))
            {
                if (!component.destroyed)
                {
                    map[component] = clone.AddComponentRaw(component.GetType());
                }
            }
            if ((object)parent != null)
            {
                clone.transform.parentTransform = parent;
                parent.children.Add(clone.transform);
            }
            foreach (Transform child in source.transform.children)
            {
                CreateClones(child.owner, clone.transform, map);
            }
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CloneValue(field.GetValue(source), map, depth));
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object reference)
            {
                Object clone;
                return map.TryGetValue(reference, out clone) ? clone : reference;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map, depth));
                }
                return copy;
            }
            object instance = New(value.GetType());
            if (!(value is UnityEventBase) && depth < MaxDepth)
            {
                // Listeners added at run time are not serialised, so a UnityEvent starts empty.
                CopyFields(value, instance, map, depth + 1);
            }
            return instance;
        }

        // ---- fill ----

        /// <summary>
        /// Fills the serialised fields of every component in the hierarchy; explicitNulls are the
        /// fields a file set to null on purpose. Lifecycle must be suspended by the caller.
        /// </summary>
        internal static void Fill(GameObject root, HashSet<Tuple<object, FieldInfo>> explicitNulls)
        {
            foreach (Component component in root.GetComponentsInChildren<Component>(true))
            {
                FillComponent(component, new List<Component> { component }, 0, explicitNulls);
            }
        }

        private static void FillComponent(Component component, List<Component> chain, int depth, HashSet<Tuple<object, FieldInfo>> explicitNulls)
        {
            Selectable selectable = component as Selectable;
            if (selectable != null && selectable.targetGraphic == null)
            {
                // What the editor does when a Selectable is added next to a Graphic.
                selectable.targetGraphic = component.GetComponent<Graphic>();
            }
            if (IsScript(component.GetType()))
            {
                FillObject(component, component.gameObject, chain, depth, explicitNulls);
            }
        }

        internal static void FillObject(object target, GameObject host, List<Component> chain, int depth, HashSet<Tuple<object, FieldInfo>> explicitNulls)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (explicitNulls != null && explicitNulls.Contains(Tuple.Create(target, field)))
                {
                    continue;
                }
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (type.IsArray || IsList(type))
                {
                    Type elementType = ElementType(type);
                    IList items = (IList)value ?? (type.IsArray ? (IList)Array.CreateInstance(elementType, 0) : (IList)Activator.CreateInstance(type));
                    for (int i = 0; i < items.Count; i++)
                    {
                        items[i] = FillValue(items[i], elementType, host, field.Name + "[" + i + "]", chain, depth, explicitNulls);
                    }
                    field.SetValue(target, items);
                }
                else
                {
                    field.SetValue(target, FillValue(value, type, host, field.Name, chain, depth, explicitNulls));
                }
            }
        }

        private static object FillValue(object value, Type type, GameObject host, string name, List<Component> chain, int depth, HashSet<Tuple<object, FieldInfo>> explicitNulls)
        {
            bool isNull = value == null || (value is Object reference && reference.destroyed);
            if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
            {
                return isNull && (object)host != null ? MakeChild(host, name, type, chain, depth, explicitNulls) : value;
            }
            if (type == typeof(string))
            {
                return value ?? string.Empty;
            }
            if (IsSerializableClass(type))
            {
                if (isNull)
                {
                    value = New(type);
                }
                if (depth < MaxDepth && !(value is UnityEventBase))
                {
                    FillObject(value, host, chain, depth + 1, explicitNulls);
                }
            }
            return value;
        }

        /// <summary>
        /// A child named after the field with the component; a script type already on the chain
        /// of objects being filled is referenced instead (no cycles), and nesting is bounded.
        /// </summary>
        private static object MakeChild(GameObject host, string name, Type type, List<Component> chain, int depth, HashSet<Tuple<object, FieldInfo>> explicitNulls)
        {
            if (IsScript(type))
            {
                foreach (Component link in chain)
                {
                    if (type.IsInstanceOfType(link))
                    {
                        return link;
                    }
                }
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            GameObject child = NewChild(host, name);
            if (type == typeof(GameObject))
            {
                return child;
            }
            Component component = child.AddComponent(type);
            if (component is Button)
            {
                // As the editor makes a button: an Image to show it and a child Text for its label.
                if (child.GetComponent<Graphic>() == null)
                {
                    child.AddComponent(typeof(Image));
                }
                NewChild(child, "Text").AddComponent(typeof(Text));
            }
            FillComponent(component, new List<Component>(chain) { component }, depth + 1, explicitNulls);
            return component;
        }

        /// <summary>
        /// A child object (with a RectTransform under a RectTransform, as in a UI).
        /// </summary>
        internal static GameObject NewChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.asset = parent.asset;
            child.hideFlags = parent.hideFlags;
            if (parent.transform is RectTransform)
            {
                child.AddComponent(typeof(RectTransform));
            }
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
