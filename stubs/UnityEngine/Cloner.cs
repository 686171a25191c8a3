// Stand-in for Unity's Instantiate: copies a GameObject hierarchy with its components' serialized fields
// (public or [SerializeField]), pointing references inside the copied hierarchy at their copies, as Unity does;
// and, like Unity's serializer, gives a new component's serialized fields empty values instead of null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(go, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            clone.name = go.name + "(Clone)";
            if (parent != null) { clone.transform.parentTr = parent; parent.children.Add(clone.transform); }
            foreach (MonoBehaviour mb in clone.GetComponentsInChildren<MonoBehaviour>(true)) PlayerLoop.Added(mb);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(go.name);
            GameObject.all.Remove(clone); GameObject.all.Add(clone);
            clone.tag = go.tag; clone.layer = go.layer;
            if (!go.activeSelf) { clone.SetActive(false); }
            map[go] = clone;
            if (go.transform is RectTransform) clone.AddComponent(typeof(RectTransform));
            map[go.transform] = clone.transform;
            foreach (Component c in go.components)
            {
                if (c is Transform) continue;
                Component cc = clone.AttachComponent(c.GetType());
                map[c] = cc;
            }
            foreach (Transform child in go.transform)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentTr = clone.transform;
                clone.transform.children.Add(cg.transform);
            }
            return clone;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)from).OnBeforeSerialize();
            CopyEach(from, to, map);
            if (to is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)to).OnAfterDeserialize();
        }

        static void CopyEach(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    if (!serialized || !Serializable(f.FieldType)) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
        }

        /// <summary>What Unity's serializer does for a new component: its serialized fields left null get an empty
        /// string, an empty array or list, or a new instance of a serializable class.</summary>
        internal static void InitSerialized(object target, int depth = 0)
        {
            if (depth > 7) return;
            for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    Type ft = f.FieldType;
                    if (!Serializable(ft) || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType || f.GetValue(target) != null) continue;
                    object value;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else { value = Activator.CreateInstance(ft, true); if (!(value is IList)) InitSerialized(value, depth + 1); }
                    f.SetValue(target, value);
                }
        }

        static bool Serializable(Type type)
        {
            if (typeof(System.Delegate).IsAssignableFrom(type)) return false;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            // Here an array of arrays or of lists counts as serializable, since only the element
            // type is checked. Unity serializes neither.
            if (type.IsArray) return Serializable(type.GetElementType());
            // Of the generic types Unity serializes List<T> only, and no other .NET library type (a Dictionary field
            // stays null); the game's own types and the engine's are serialized.
            if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>) && Serializable(type.GetGenericArguments()[0]);
            if (type.IsInterface || type.IsAbstract || type.Assembly == typeof(object).Assembly) return false;
            // Any value type outside the core library counts here, even without [Serializable].
            // Unity serializes a custom struct only when it is marked [Serializable].
            return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object) { object m; return map.TryGetValue(value, out m) ? m : value; }
            if (value is Array)
            {
                Array a = (Array)value, b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
                return b;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object o in (IList)value) l.Add(Copy(o, map));
                return l;
            }
            if (value.GetType().IsValueType && value.GetType().Assembly == typeof(Object).Assembly) return value;
            object copy = value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
            if (copy == null) return value;
            object boxed = copy;
            CopyFields(value, boxed, map);
            return boxed;
        }
    }
}
