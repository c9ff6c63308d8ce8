// Stand-in for the Unity engine: Object.Instantiate (cloning a hierarchy with its components' serialized fields)
// and the blank placeholders for empty serialized UI and art fields of instantiated prefabs and loaded scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // An object that is neither a GameObject nor a Component is copied here only if it
            // implements ICloneable, and the cast throws otherwise, whereas Unity clones any
            // Object.
            if (source == null) return (Object)((ICloneable)original).Clone();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = null;
            Engine.Deferred(() =>
            {
                clone = CloneObject(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
                else Engine.AddRoot(clone);
            }, new List<GameObject>());
            // While an outer Deferred build is running, Awake and OnEnable for the clone wait
            // until that build ends, whereas Unity calls them inside Instantiate.
            if (!Engine.Deferring) { FillPlaceholders(clone); Engine.ActivateTree(clone); }
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source._components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._go = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            foreach (Component c in go._components) if (!(c is Transform)) Engine.ComponentAdded(c);
            return go;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsNotSerialized || f.IsStatic || f.IsInitOnly && !engineType) return false;
            return engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f, engineType)) f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object found;
            if (value is Object o) return map.TryGetValue(o, out found) ? found : o;
            if (value is UnityEventBase e) return e.CloneWith(target => target is Object t && map.TryGetValue(t, out found) ? found : target);
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            Type type = value == null ? null : value.GetType();
            if (type != null && !type.IsPrimitive && !type.IsEnum && type.IsSerializable && type.Assembly != typeof(object).Assembly
                && type.Assembly != typeof(Object).Assembly && !(value is Delegate))
            {
                // Every field of a nested serializable object is copied, including private ones
                // without [SerializeField], whereas Unity copies only the fields it serializes.
                object copy = Activator.CreateInstance(type, true);
                for (Type t = type; t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (!f.IsNotSerialized) f.SetValue(copy, Remap(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        static bool IsPlaceholderType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(type)
                && !typeof(Transform).IsAssignableFrom(type) && !type.IsAbstract;
        }

        /// A public or [SerializeField] field of an engine UI or art component type left empty gets a blank child holding that component.
        internal static void FillPlaceholders(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c == null || c.GetType().Assembly == typeof(Object).Assembly) continue;
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (Serialized(f, false) && IsPlaceholderType(f.FieldType) && !(f.GetValue(c) as Object))
                        {
                            // Unity leaves such an empty field null; this stub fills it with a new
                            // child object named after the field.
                            GameObject blank = new GameObject(f.Name, typeof(RectTransform));
                            blank.transform.SetParent(go.transform, false);
                            f.SetValue(c, blank.AddComponent(f.FieldType));
                        }
            }
            foreach (Transform child in go.transform._children.ToArray()) FillPlaceholders(child.gameObject);
        }
    }
}
