// Stand-in for UnityEngine (Unity 4 engine): the scene registry, script messages and the frame loop that Host steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal sealed partial class Invocation
        {
            internal readonly MonoBehaviour owner;
            internal readonly string name;
            internal float at;
            internal readonly float rate;
            internal Invocation(MonoBehaviour owner, string name, float at, float rate) { this.owner = owner; this.name = name; this.at = at; this.rate = rate; }
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static int s_assetDepth, s_suspend;
        internal static GameObject s_constructingFor;
        internal static string s_pendingLevel;
        internal static bool s_inFixed;
        static float s_fixedAcc;

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // ---- objects and components ----

        internal static Component NewComponent(GameObject go, Type type)
        {
            var prev = s_constructingFor;
            s_constructingFor = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { s_constructingFor = prev; }
            c.m_gameObject = go;
            go.m_components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && !t.IsAbstract && (object)go.GetComponent(t) == null) AddComponent(go, t);
            var c = NewComponent(go, type);
            if (c is MonoBehaviour b) Refresh(b);
            return c;
        }

        internal static List<GameObject> SceneObjects(bool includeInactive) =>
            s_objects.FindAll(g => !g.m_destroyed && !g.m_asset && (includeInactive || g.activeInHierarchy));

        internal static List<Object> FindAll(Type type, bool all)
        {
            var found = new List<Object>();
            foreach (var g in s_objects.ToArray())
            {
                if (g.m_destroyed || (!all && (g.m_asset || !g.activeInHierarchy))) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (var c in g.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        internal static T[] Collect<T>(GameObject go, bool children, bool includeInactive, bool firstOnly)
        {
            var found = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && children && !g.activeInHierarchy) return;
                foreach (var c in g.m_components)
                    if (!c.m_destroyed && c is T t) { found.Add(t); if (firstOnly) return; }
                if (children)
                    foreach (var ch in g.transform.m_children) { Walk(ch.m_gameObject); if (firstOnly && found.Count > 0) return; }
            }
            Walk(go);
            return found.ToArray();
        }

        // ---- life cycle ----

        internal static void Refresh(MonoBehaviour b)
        {
            var go = b.m_gameObject;
            if (s_suspend > 0 || (object)go == null || go.m_asset) return;
            bool active = !b.m_destroyed && !go.m_destroyed && go.activeInHierarchy;
            if (active && !b.m_awoken)
            {
                b.m_awoken = true;
                s_behaviours.Add(b);
                Message(b, "Awake");
                if (b.m_destroyed || !go.activeInHierarchy) return;
            }
            if (active && b.m_enabled && !b.m_live)
            {
                b.m_live = true;
                Message(b, "OnEnable");
                if (!b.m_started && !b.m_startQueued) { b.m_startQueued = true; s_pendingStart.Add(b); }
            }
            else if ((!active || !b.m_enabled) && b.m_live)
            {
                b.m_live = false;
                Message(b, "OnDisable");
            }
            if (!go.activeInHierarchy) Coroutines.Stop(b, c => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (s_suspend > 0) return;
            foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour b && !b.m_destroyed) Refresh(b);
            foreach (var t in go.transform.m_children.ToArray()) RefreshTree(t.m_gameObject);
        }

        internal static void DestroyLater(Object o)
        {
            if (Object.IsNull(o) || o.m_destroyPending) return;
            o.m_destroyPending = true;
            s_pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                void Flatten(GameObject g) { all.Add(g); foreach (var t in g.transform.m_children) Flatten(t.m_gameObject); }
                Flatten(go);
                foreach (var g in all)
                    foreach (var c in g.m_components.ToArray())
                        if (c is MonoBehaviour b && b.m_live) { b.m_live = false; Message(b, "OnDisable"); }
                foreach (var g in all)
                {
                    foreach (var c in g.m_components.ToArray()) Kill(c);
                    g.m_destroyed = true;
                }
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                return;
            }
            if (o is MonoBehaviour mb && mb.m_live) { mb.m_live = false; Message(mb, "OnDisable"); }
            if (o is Component comp) { Kill(comp); comp.m_gameObject?.m_components.Remove(comp); }
            o.m_destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Coroutines.Stop(b, k => true);
                s_invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
                if (b.m_awoken) Message(b, "OnDestroy");
            }
            c.m_destroyed = true;
        }

        // ---- messages by name ----

        static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Methods(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var ms)) return ms;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var m in t.GetMethods(Members))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
            return s_methods[(type, name)] = list.ToArray();
        }

        internal static MethodInfo Pick(Type type, string name, object value)
        {
            var ms = Methods(type, name);
            if (value != null)
                foreach (var m in ms)
                    if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) return m;
            foreach (var m in ms) if (m.GetParameters().Length == 0) return m;
            if (value == null)
                foreach (var m in ms) if (!m.GetParameters()[0].ParameterType.IsValueType) return m;
            return null;
        }

        internal static object Call(object target, MethodInfo m, object value)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        /// <summary>Calls a parameterless message (Awake, Update, ...) if the object's class declares it.</summary>
        internal static object Message(object target, string name)
        {
            foreach (var m in Methods(target.GetType(), name))
                if (m.GetParameters().Length == 0) return Call(target, m, null);
            return null;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
        {
            bool received = false;
            void Deliver(GameObject g)
            {
                if (g.m_destroyed || !g.activeInHierarchy) return;
                foreach (var c in g.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.m_destroyed) continue;
                    var m = Pick(b.GetType(), name, value);
                    if (m == null) continue;
                    received = true;
                    Call(b, m, value);
                }
                if (broadcast) foreach (var t in g.transform.m_children.ToArray()) Deliver(t.m_gameObject);
            }
            Deliver(go);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- types and blank objects ----

        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> s_indexed = new HashSet<Assembly>();

        internal static Type FindType(string name)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!s_indexed.Add(asm)) continue;
                    var n = asm.GetName().Name;
                    if (asm.IsDynamic || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib") continue;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        s_types[t.FullName.Replace('+', '.')] = t;
                        if (typeof(Object).IsAssignableFrom(t)) s_types.TryAdd(t.Name, t);
                    }
                }
                if (s_types.TryGetValue(name, out var found)) return found;
                if (pass == 0)
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().ToArray())
                        foreach (var r in asm.GetReferencedAssemblies())
                            try { AppDomain.CurrentDomain.Load(r); } catch (Exception) { }
            }
            return null;
        }

        internal static Object Blank(Type type, string name)
        {
            if (type.IsAbstract)
                type = type.Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t));
            if (type == null) return null;
            var o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? (Object)Activator.CreateInstance(type, true) : (Object)RuntimeHelpers.GetUninitializedObject(type);
            o.name = name;
            return o;
        }

        // ---- the frame ----

        static void Each(string message)
        {
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_live && b.m_started) Message(b, message);
        }

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            WWW.PollAll();

            while (s_pendingStart.Count > 0)
            {
                var starts = s_pendingStart.ToArray();
                s_pendingStart.Clear();
                foreach (var b in starts)
                {
                    b.m_startQueued = false;
                    if (b.m_destroyed || !b.m_live || b.m_started) continue;
                    b.m_started = true;
                    if (Message(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            }

            s_fixedAcc += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && s_fixedAcc >= Time.fixedDeltaTime)
            {
                s_fixedAcc -= Time.fixedDeltaTime;
                s_inFixed = true;
                try
                {
                    Each("FixedUpdate");
                    try { Physics2D.Step(); } catch (Exception e) { Debug.LogException(e); }
                }
                finally { s_inFixed = false; }
            }

            Each("Update");
            RunInvokes();
            Coroutines.Run(false);
            Each("LateUpdate");
            GUI.BeginFrame();
            // OnGUI is sent once per frame in this stub, while Unity calls it several times a
            // frame, once for each GUI event such as layout and repaint.
            Each("OnGUI");
            GUI.EndFrame();
            Coroutines.Run(true);

            for (int round = 0; round < 10 && s_pendingDestroy.Count > 0; round++)
            {
                var list = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (s_pendingLevel != null) LoadLevel();
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
                if (Time.time < i.at || !s_invokes.Contains(i)) continue;
                if (i.rate > 0f) i.at += i.rate; else s_invokes.Remove(i);
                foreach (var m in Methods(i.owner.GetType(), i.name))
                    if (m.GetParameters().Length == 0) { Call(i.owner, m, null); break; }
            }
        }

        static void LoadLevel()
        {
            var name = s_pendingLevel;
            s_pendingLevel = null;
            // This stub only tears down the old scene and loads nothing for the named level,
            // unlike Unity, which creates the objects saved in that level.
            foreach (var g in SceneObjects(true))
                if ((object)g.transform.m_parent == null && !g.m_keep) DestroyNow(g);
            Application.loadedLevelName = name;
            Host.RaiseLevelLoaded(name);
        }

        internal static void Reset()
        {
            foreach (var g in s_objects)
            {
                foreach (var c in g.m_components) c.m_destroyed = true;
                g.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingStart.Clear();
            s_invokes.Clear();
            s_pendingDestroy.Clear();
            Coroutines.s_all.Clear();
            s_pendingLevel = null;
            s_fixedAcc = 0f;
            s_assetDepth = s_suspend = 0;
        }
    }
}
