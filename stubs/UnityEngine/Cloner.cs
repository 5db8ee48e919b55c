// Stand-in for the Unity engine: what Object.Instantiate does. A hierarchy is copied with its
// serialized fields (public or [SerializeField], not [NonSerialized]); [Serializable] classes, arrays
// and lists are copied by value; references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Pose? pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // an asset such as a ScriptableObject or a Material: its fields, by value
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceComparer.Instance);
            bool asset = EngineHost.BuildingAsset;
            GameObject rootCopy;
            List<GameObject> made = new List<GameObject>();
            {
                rootCopy = CopyTree(srcGo, map, made);
                foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
                rootCopy.name = srcGo.name + "(Clone)";
                rootCopy.m_ActiveSelf = srcGo.m_ActiveSelf;
                if (parent != null)
                {
                    object layout = srcGo.transform.SnapshotLayout();
                    EngineHost.RemoveRoot(rootCopy);
                    rootCopy.transform.m_Parent = parent;
                    parent.m_Children.Add(rootCopy.transform);
                    rootCopy.transform.RestoreLayout(layout, !worldSpace && !pose.HasValue);
                }
                Transform t = rootCopy.transform;
                if (pose.HasValue)
                {
                    t.position = pose.Value.position;
                    t.rotation = pose.Value.rotation;
                }
                else if (worldSpace && parent != null)
                {
                    t.position = srcGo.transform.position;
                    t.rotation = srcGo.transform.rotation;
                }
            }
            if (!asset) EngineHost.Activate(made);
            return original is GameObject ? rootCopy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject go = new GameObject(src.name);
            made.Add(go);
            go.layer = src.layer;
            go.tag = src.tag;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            if (src.transform is RectTransform && !(go.transform is RectTransform)) go.AddComponent(typeof(RectTransform));
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyTree(child.gameObject, map, made);
                EngineHost.RemoveRoot(cc);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                List<FieldInfo> list;
                if (s_Fields.TryGetValue(type, out list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                        if (!IsSerializable(f.FieldType)) continue;
                        list.Add(f);
                    }
                s_Fields[type] = list;
                return list;
            }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A jagged array passes here because its element type is itself checked as a one-rank
            // array, whereas Unity does not serialize arrays of arrays.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            // A list of lists or of arrays passes the same way, whereas Unity does not serialize
            // nested containers, so such a field is copied here but Unity would leave it out.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
            if (dst is MonoBehaviour) FillDefaults(dst, 0);
        }

        /// <summary>A new object of a serialized class, as Unity's serializer makes it: a class without a
        /// parameterless constructor is made without one.</summary>
        static object NewInstance(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>As Unity's serialization leaves a new or copied script: a serialized string, array, list or
        /// [Serializable] class field is never null.</summary>
        internal static void FillDefaults(object o, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                object v;
                if (t == typeof(string)) v = string.Empty;
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else
                {
                    v = NewInstance(t);
                    FillDefaults(v, depth + 1);
                }
                f.SetValue(o, v);
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object)
            {
                object m;
                return map.TryGetValue(v, out m) ? m : v;
            }
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
                return n;
            }
            if (v is IList && t.IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, t.GetGenericArguments()[0], map));
                return n;
            }
            // A struct is returned as it stands, so a list, array or object reference inside a
            // [Serializable] struct stays shared with the original and is not pointed at the copy,
            // whereas Unity copies a struct's fields and remaps their references like any other
            // serialized data.
            if (t.IsValueType) return v;
            // as Unity's serializer: a class without a parameterless constructor is made without one
            object copy = NewInstance(t);
            foreach (FieldInfo f in SerializedFields(t))
                f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map));
            if (copy is ICloneCallbacks cc) cc.AfterCopy(v, map);
            return copy;
        }
    }

    /// <summary>A [Serializable] stand-in class that holds more than its fields (UnityEvent's calls) copies it here.</summary>
    internal interface ICloneCallbacks
    {
        void AfterCopy(object source, Dictionary<object, object> map);
    }

    internal sealed class ReferenceComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();
        public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
    }
}
