// Part of the engine stand-in: Object.Instantiate. A GameObject is copied with its children and components;
// serialized fields are copied deeply, and references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = (T)Cloner.Clone(original, parent);
            var go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (go != null)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return copy;
        }
    }

    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent)
        {
            var component = original as Component;
            var go = original as GameObject ?? component?.gameObject;
            if (go == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            EngineLoop.building++;
            try
            {
                root = CopyTree(go, map);
                root.name = go.name + "(Clone)";
                foreach (var pair in map)
                    if (!(pair.Key is GameObject)) CopyFields(pair.Key, pair.Value, map);
                if (parent != null) root.transform.SetParent(parent, false);
            }
            finally
            {
                EngineLoop.building--;
            }
            EngineLoop.Built(root);
            return component != null ? map[component] : root;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            foreach (var c in original.components)
            {
                if (c.destroyed) continue;
                var t = c as Transform;
                Component target;
                if (t != null)
                {
                    target = copy.AddComponent(t.GetType(), false);
                    var ct = (Transform)target;
                    ct.localPosition = t.localPosition;
                    ct.localRotation = t.localRotation;
                    ct.localScale = t.localScale;
                }
                else target = copy.AddComponent(c.GetType(), false);
                map[c] = target;
            }
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        /// <summary>Copies the serialized fields, calling ISerializationCallbackReceiver around it as the engine's
        /// serialization does.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            var receiver = from as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(Fields))
                    if (Serialized(f, engineType)) f.SetValue(to, Copy(f.GetValue(from), map, engineType));
            }
            receiver = to as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        static object Copy(object value, Dictionary<Object, Object> map, bool engineType)
        {
            // A null field stays null in the copy here, while Unity's serialization fills a null
            // field of a plain serializable class (one not marked SerializeReference) with a new
            // instance.
            if (value == null || value is string || value.GetType().IsValueType) return value;
            // Delegates are copied here, and rebound to the copy when their target lies in the
            // copied hierarchy; Unity does not serialize delegate fields, so its copy keeps what
            // the constructor and field initializers set.
            var call = value as Delegate;
            if (call != null)
            {
                var target = call.Target as Object;
                Object mapped;
                return target != null && map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method) : call;
            }
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, engineType), i);
                return copy;
            }
            var type = value.GetType();
            // Dictionaries with a parameterless constructor are copied entry by entry here,
            // although Unity does not serialize dictionary fields at all.
            var dictionary = value as IDictionary;
            if (dictionary != null && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) copy[Copy(entry.Key, map, engineType)] = Copy(entry.Value, map, engineType);
                return copy;
            }
            if (value is IList && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Copy(item, map, engineType));
                return list;
            }
            // A value of a user type not marked Serializable is shared with the original here,
            // while Unity skips such a field, so its copy keeps the initialized value.
            if (!engineType && !type.IsSerializable) return value;
            var clone = type.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
