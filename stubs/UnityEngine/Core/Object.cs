// Stand-in for UnityEngine (Unity 4 engine): Object, the base of every engine object (identity, destroy, instantiate, find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_nextId;
        string m_name;
        int m_id;
        internal bool m_destroyed, m_destroyPending;

        public Object() { m_id = ++s_nextId; }

        public string name
        {
            get { return this is Component c && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set { if (this is Component c && (object)c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        public int GetInstanceID()
        {
            if (m_id == 0) m_id = ++s_nextId;
            return m_id;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object x ? this == x : o == null && m_destroyed;
        public override int GetHashCode() => GetInstanceID();

        internal static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Engine.DestroyLater(obj);
        public static void DestroyObject(Object obj) => Engine.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.m_gameObject;
            if ((object)go != null) go.m_keep = true;
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);

        public static T FindObjectOfType<T>() => (T)(object)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            var all = Engine.FindAll(type, false);
            return all.Count > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() => Engine.FindAll(typeof(T), false).ConvertAll(o => (T)(object)o).ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type, false).ToArray();
    }
}
