// Stand-in for UnityEngine (Unity 4 engine): ScriptableObject and TextAsset.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static T CreateInstance<T>() => (T)(object)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className) => CreateInstance(Engine.FindType(className));

        public static ScriptableObject CreateInstance(Type type)
        {
            // Returns null without the message Unity logs when it cannot create the instance.
            if (type == null || type.IsAbstract) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Message(so, "Awake");
            Engine.Message(so, "OnEnable");
            return so;
        }
    }

    public partial class TextAsset : Object
    {
        internal byte[] m_bytes;
        internal TextAsset() { }
        public string text => System.Text.Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
    }
}
