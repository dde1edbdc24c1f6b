// Stand-in for UnityEngine (Unity 4 engine): GameObject (components, active state, tags, lookups, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_asset, m_keep;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_asset = Engine.s_assetDepth > 0;
            m_transform = (Transform)Engine.NewComponent(this, typeof(Transform));
            Engine.s_objects.Add(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && ((object)m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() => (T)(object)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => Engine.Collect<T>(this, false, false, false);
        public T GetComponentInChildren<T>() { var a = Engine.Collect<T>(this, true, false, true); return a.Length > 0 ? a[0] : default; }
        public T[] GetComponentsInChildren<T>() => Engine.Collect<T>(this, true, false, false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.Collect<T>(this, true, includeInactive, false);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Engine.SendMessage(this, methodName, value, options, false);

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Engine.SendMessage(this, methodName, value, options, true);

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var g in Engine.SceneObjects(false))
            {
                if (g.name != parts[0] || (rooted && (object)g.m_transform.m_parent != null)) continue;
                var t = parts.Length == 1 ? g.m_transform : g.m_transform.Find(parts[1]);
                if ((object)t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag no object carries just gives null here, where Unity throws for a tag that is
            // not defined.
            foreach (var g in Engine.SceneObjects(false)) if (g.tag == tag) return g;
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects(false).FindAll(g => g.tag == tag).ToArray();
    }
}
