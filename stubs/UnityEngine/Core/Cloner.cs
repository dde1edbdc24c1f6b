// Stand-in for UnityEngine (Unity 4 engine): Instantiate, a deep clone of a hierarchy with references inside it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject go) return CloneTree(go, map, position, rotation);
            if (original is Component c) { CloneTree(c.m_gameObject, map, position, rotation); return (Object)map[c]; }
            var o = Engine.Blank(original.GetType(), original.name + "(Clone)");
            CopyFields(original, o, map, 0);
            return o;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map, Vector3? position, Quaternion? rotation)
        {
            GameObject root;
            var pairs = new List<(Component, Component)>();
            Engine.s_suspend++;
            try
            {
                root = Copy(original, null, map, pairs);
                root.name = original.name + "(Clone)";
                root.transform.localPosition = position ?? original.transform.position;
                root.transform.localRotation = rotation ?? original.transform.rotation;
                foreach (var (from, to) in pairs) CopyFields(from, to, map, 0);
            }
            finally { Engine.s_suspend--; }
            Engine.RefreshTree(root);
            return root;
        }

        static GameObject Copy(GameObject o, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(o.name) { tag = o.tag, layer = o.layer };
            g.m_activeSelf = o.m_activeSelf;
            map[o] = g;
            map[o.transform] = g.transform;
            g.transform.SetParent(parent, false);
            g.transform.localPosition = o.transform.localPosition;
            g.transform.localRotation = o.transform.localRotation;
            g.transform.localScale = o.transform.localScale;
            foreach (var c in o.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var k = Engine.NewComponent(g, c.GetType());
                if (c is Behaviour b) ((Behaviour)k).m_enabled = b.m_enabled;
                map[c] = k;
                pairs.Add((c, k));
            }
            foreach (var t in o.transform.m_children) Copy(t.m_gameObject, g.transform, map, pairs);
            return g;
        }

        static bool IsCore(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        /// <summary>Copies every instance field below the engine's base classes.</summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            // Every instance field is copied, including private and [NonSerialized] ones. Unity's
            // Instantiate copies only serialized fields and leaves the others with the values from
            // the clone's constructor and field initializers.
            for (var t = from.GetType(); t != null && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    f.SetValue(to, CopyValue(f.GetValue(from), f.GetValue(to), map, depth));
        }

        // Objects are remapped to their clones; arrays, lists, the game's [Serializable] classes and engine helpers are copied;
        // delegates are not carried over; other references are shared unless the clone's constructor made its own.
        static object CopyValue(object v, object own, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object || depth > 8) return v;
            if (v is Delegate) return own;
            var type = v.GetType();
            if (v is Array a)
            {
                var n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), null, map, depth + 1), i);
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) n.Add(CopyValue(e, null, map, depth + 1));
                return n;
            }
            if ((type.IsSerializable || type.Assembly == typeof(Object).Assembly) && type.Assembly != typeof(object).Assembly)
            {
                var n = RuntimeHelpers.GetUninitializedObject(type);
                // Mapping the original to its copy means two fields that share one [Serializable]
                // object also share that object's copy. Unity serializes such plain classes
                // inline, so its clone gets a separate copy for each field.
                map[v] = n;
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return own ?? v;
        }
    }
}
