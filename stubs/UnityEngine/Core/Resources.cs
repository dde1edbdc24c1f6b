// Stand-in for UnityEngine (Unity 4 engine): Resources, loading text assets and view files (prefabs as text) from the host's Resources folders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static Object Load(string path) => Views.Load(path, typeof(Object));
        public static T Load<T>(string path) => Views.Load(path, typeof(T)) is T t ? t : default;
        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.FindAll(type, true).ToArray();
    }

    /// <summary>The view file format: see the README of the engine stand-in.</summary>
    internal static partial class Views
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxBlankDepth = 3;
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        sealed partial class ViewException : Exception { internal ViewException(string m) : base(m) { } }

        internal static void Reset() => s_cache.Clear();

        /// <summary>
        /// Looks through each of the host's Resources folders, trying the extensions .txt, .json
        /// and .bytes, then no extension, and takes the first file that exists.
        /// </summary>
        internal static Object Load(string path, Type type)
        {
            type = type ?? typeof(Object);
            string file = null;
            foreach (var folder in Host.ResourcesFolders)
                foreach (var ext in new[] { ".txt", ".json", ".bytes", "" })
                    if (file == null && File.Exists(Path.Combine(folder, path + ext))) file = Path.Combine(folder, path + ext);
            var asset = file == null ? null : Cached(path, () => Read(file));
            string last = path.Substring(path.LastIndexOf('/') + 1);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (asset is GameObject && type == typeof(TextAsset)) return Cached(path + "|text", () => new TextAsset { m_bytes = File.ReadAllBytes(file), name = last });
            if (asset != null && type.IsInstanceOfType(asset)) return asset;
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type)) return null;
            // When no file matches, a type other than Object, GameObject, TextAsset or a component
            // gets a blank object named after the last path part, where Unity returns null.
            return Cached(path + "|" + type.FullName, () => Engine.Blank(type, last));
        }

        static Object Cached(string key, Func<Object> make)
        {
            if (s_cache.TryGetValue(key, out var o) && !Object.IsNull(o)) return o;
            return s_cache[key] = make();
        }

        static Object Read(string file)
        {
            var lines = File.ReadAllLines(file);
            var first = lines.Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0 && l[0] != '#');
            if (first != null && (first == "view" || first.StartsWith("view "))) return Build(lines, file);
            return new TextAsset { m_bytes = File.ReadAllBytes(file), name = Path.GetFileNameWithoutExtension(file) };
        }

        /// <summary>
        /// Builds a prefab from an indented text file, with one line per child object or component,
        /// rather than from Unity's serialized prefab data. Any error is thrown again with the file
        /// name and the line number.
        /// </summary>
        static GameObject Build(string[] lines, string file)
        {
            Engine.s_assetDepth++;
            int n = 0;
            try
            {
                GameObject root = null;
                var stack = new List<GameObject>();
                var values = new List<(Component c, string field, string value, int line)>();
                var listed = new HashSet<Component>(ReferenceEqualityComparer.Instance);
                for (; n < lines.Length; n++)
                {
                    var raw = lines[n].TrimEnd();
                    var s = raw.TrimStart();
                    if (s.Length == 0 || s[0] == '#') continue;
                    if (root == null) { stack.Add(root = new GameObject(Unquote(s.Substring(4).Trim()))); continue; }
                    int depth = (raw.Length - s.Length) / 2;
                    if (depth >= stack.Count) throw new ViewException("indented deeper than its parent");
                    var owner = stack[depth];
                    var tokens = Tokens(s);
                    if (s[0] == ':')
                    {
                        var type = Engine.FindType(tokens[0].Substring(1)) ?? throw new ViewException("unknown type " + tokens[0].Substring(1));
                        var c = type == typeof(Transform) ? owner.transform : owner.m_components.Find(k => k.GetType() == type && !listed.Contains(k)) ?? owner.AddComponent(type);
                        listed.Add(c);
                        foreach (var tok in tokens.Skip(1))
                        {
                            int eq = tok.IndexOf('=');
                            if (eq <= 0) throw new ViewException("expected field=value: " + tok);
                            values.Add((c, tok.Substring(0, eq), tok.Substring(eq + 1), n));
                        }
                        continue;
                    }
                    var nested = tokens.Skip(1).FirstOrDefault(t => t.StartsWith("<"));
                    var child = nested == null ? new GameObject() : (GameObject)Cloner.Instantiate(Prefab(nested));
                    child.name = Unquote(tokens[0]);
                    child.transform.SetParent(owner.transform, false);
                    foreach (var tok in tokens.Skip(1))
                    {
                        if (tok == "inactive") child.m_activeSelf = false;
                        else if (tok.StartsWith("layer=")) child.layer = int.TryParse(tok.Substring(6), out var l) ? l : LayerMask.NameToLayer(tok.Substring(6));
                        else if (tok.StartsWith("tag=")) child.tag = Unquote(tok.Substring(4));
                        else if (!tok.StartsWith("<")) throw new ViewException("unknown option " + tok);
                    }
                    stack.RemoveRange(depth + 1, stack.Count - depth - 1);
                    stack.Add(child);
                }
                if (root == null) throw new ViewException("empty view");
                foreach (var v in values)
                {
                    n = v.line;
                    Set(v.c, v.field, v.value, root);
                }
                // a field given as null stays null, as a prefab's field set to None
                Fill(root, new HashSet<(object, string)>(values.Where(v => v.value == "null").Select(v => ((object)v.c, v.field))));
                return root;
            }
            catch (Exception e) when (!(e is ViewException && e.Message.StartsWith(file)))
            {
                throw new ViewException(file + ":" + (n + 1) + ": " + e.Message);
            }
            finally { Engine.s_assetDepth--; }
        }

        static GameObject Prefab(string reference) =>
            Load(reference.Trim('<', '>'), typeof(GameObject)) as GameObject ?? throw new ViewException("no view " + reference);

        static List<string> Tokens(string s) => Split(s, ' ').FindAll(t => t.Length > 0);

        static List<string> SplitList(string s)
        {
            var items = Split(s, ',').ConvertAll(x => x.Trim());
            return items.Count == 1 && items[0].Length == 0 ? new List<string>() : items;
        }

        // The parts of s between the separators that stand outside quotes and brackets.
        static List<string> Split(string s, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted) { if (c == '\\') i++; else if (c == '"') quoted = false; }
                else if (c == '"') quoted = true;
                else if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
                else if (c == separator && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(s.Substring(Math.Min(start, s.Length)));
            return parts;
        }

        static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') return s;
            var sb = new System.Text.StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length - 1) { i++; sb.Append(s[i] == 'n' ? '\n' : s[i]); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        static void Set(object target, string field, string value, GameObject root)
        {
            int dot = field.IndexOf('.');
            if (dot > 0)
            {
                // a field of a [Serializable] class held in a field: Group.Field=value
                FieldInfo holder = null;
                for (var t = target.GetType(); t != null && holder == null; t = t.BaseType) holder = t.GetField(field.Substring(0, dot), Members);
                if (holder == null) throw new ViewException(target.GetType().Name + " has no field " + field);
                var inner = holder.GetValue(target) ?? Activator.CreateInstance(holder.FieldType);
                Set(inner, field.Substring(dot + 1), value, root);
                holder.SetValue(target, inner);
                return;
            }
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Members);
                if (f != null) { f.SetValue(target, Parse(value, f.FieldType, root)); return; }
                var p = t.GetProperty(field, Members);
                if (p != null && p.CanWrite) { p.SetValue(target, Parse(value, p.PropertyType, root)); return; }
            }
            throw new ViewException(target.GetType().Name + " has no field " + field);
        }

        static object Parse(string v, Type type, GameObject root)
        {
            if (v == "null" && !type.IsValueType) return null;
            if (type == typeof(string)) return Unquote(v);
            var element = Element(type);
            if (element != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (var item in SplitList(v.Substring(1, v.Length - 2))) list.Add(Parse(item, element, root));
                if (!type.IsArray) return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type.IsEnum) return Enum.Parse(type, Unquote(v), true);
            if (type == typeof(bool)) return bool.Parse(v);
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = v.StartsWith("<") ? Prefab(v) : v == "." ? root : root.transform.Find(Unquote(v))?.m_gameObject;
                if ((object)go == null) throw new ViewException("no object " + v);
                if (type == typeof(GameObject)) return go;
                return (object)go.GetComponent(type) ?? throw new ViewException("no " + type.Name + " on " + v);
            }
            // An asset field named in a view gets a new empty object of that type with the given
            // name, not a loaded asset as a Unity prefab would hold.
            if (typeof(Object).IsAssignableFrom(type)) return Engine.Blank(type, Unquote(v));
            if (v.StartsWith("#"))
            {
                var hex = v.Substring(1);
                var b = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToList();
                if (b.Count == 3) b.Add(255);
                var ctor = type.GetConstructors().First(c => c.GetParameters().Length == 4);
                return ctor.Invoke(ctor.GetParameters()[0].ParameterType == typeof(byte) ? b.Cast<object>().ToArray() : b.Select(x => (object)(x / 255f)).ToArray());
            }
            if (v.StartsWith("("))
            {
                var f = SplitList(v.Substring(1, v.Length - 2)).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                if (type == typeof(Quaternion) && f.Length == 3) return Quaternion.Euler(f[0], f[1], f[2]);
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == f.Length && c.GetParameters().All(p => p.ParameterType == typeof(float)));
                if (ctor != null) return ctor.Invoke(f.Cast<object>().ToArray());
                var o = Activator.CreateInstance(type);
                var names = type == typeof(Rect) ? new[] { "x", "y", "width", "height" } : new[] { "x", "y", "z", "w" };
                for (int i = 0; i < f.Length; i++) Set(o, names[i], f[i].ToString(CultureInfo.InvariantCulture), root);
                return o;
            }
            throw new ViewException("cannot read " + v + " as " + type.Name);
        }

        // ---- blank filling of null serialized fields, as a prefab would hold them ----

        static void Fill(GameObject root, HashSet<(object, string)> keepNull)
        {
            var queue = new Queue<(GameObject, int)>();
            void Add(GameObject g) { queue.Enqueue((g, 0)); foreach (var t in g.transform.m_children) Add(t.m_gameObject); }
            Add(root);
            while (queue.Count > 0)
            {
                var (g, depth) = queue.Dequeue();
                foreach (var c in g.m_components.ToArray()) FillFields(c, g, depth, queue, 0, keepNull);
            }
        }

        static void FillFields(object target, GameObject owner, int depth, Queue<(GameObject, int)> queue, int nest, HashSet<(object, string)> keepNull)
        {
            for (var t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t.Assembly != typeof(object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(Members))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    bool hidden = f.IsDefined(typeof(HideInInspector), true);
                    var v = f.GetValue(target);
                    if (v == null)
                    {
                        if (keepNull.Contains((target, f.Name))) continue;
                        v = Blank(f.FieldType, f.Name, owner, depth, hidden, queue);
                        if (v == null) continue;
                        f.SetValue(target, v);
                    }
                    var element = Element(f.FieldType);
                    if (v is IList list && element != null && typeof(Object).IsAssignableFrom(element) && !hidden)
                    {
                        for (int i = 0; i < list.Count; i++)
                            if (Object.IsNull(list[i] as Object)) list[i] = Blank(element, f.Name + i, owner, depth, false, queue);
                    }
                    else if (element == null && !(v is Object) && !(v is string) && v.GetType().IsClass && v.GetType().IsSerializable && nest < 4)
                        FillFields(v, owner, depth, queue, nest + 1, keepNull);
                }
        }

        static object Blank(Type type, string name, GameObject owner, int depth, bool hidden, Queue<(GameObject, int)> queue)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (IsList(type)) return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                // An unset asset field (a ScriptableObject, a texture, a clip) stays null, as in Unity.
                if (hidden || depth >= MaxBlankDepth || type.IsAbstract || (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))) return null;
                // A null GameObject or component field is filled with a new child object, and a
                // component of that type is added when one is asked for. Unity leaves such a field
                // null (None). The child goes on the queue one level deeper, so nested fields stop
                // at MaxBlankDepth.
                var child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                queue.Enqueue((child, depth + 1));
                return type == typeof(GameObject) ? child : (object)child.AddComponent(type);
            }
            if (type.IsClass && type.IsSerializable && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }
    }
}
