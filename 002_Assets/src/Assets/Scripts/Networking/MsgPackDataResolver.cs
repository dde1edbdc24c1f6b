/*
 * Supplies a MessagePack formatter that writes an object as a map of member name to value and
 * reads it back by name. Options puts this resolver after the built-in, enum, generic and
 * primitive resolvers, so only the types those cannot handle reach MapFormatter. Each type's
 * formatter is built once, through the generic static Cache<T>, by reflecting over the type and
 * its base types up to object. Serialize and Deserialize then use the same member list, so the
 * names written and the names read always agree.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

/// <summary>
/// クラスと構造体をメンバー名(public フィールドとプロパティ)をキーにしたマップで読み書きする。
/// 派生クラスのメンバーが同名の基底クラスのメンバーより優先される(モデルの name など)。
/// 知らないキーは読み飛ばし、オブジェクトは public な引数なしコンストラクタで作る
/// </summary>
public class MsgPackDataResolver : IFormatterResolver {

    public static readonly MsgPackDataResolver Instance = new MsgPackDataResolver();

    /// <summary>
    /// The composite asks the resolvers in order, so a type that any earlier resolver covers is
    /// never given a MapFormatter.
    /// </summary>
    public static readonly MessagePackSerializerOptions Options = MessagePackSerializerOptions.Standard.WithResolver(
        CompositeResolver.Create(
            BuiltinResolver.Instance,
            DynamicEnumResolver.Instance,
            DynamicGenericResolver.Instance,
            PrimitiveObjectResolver.Instance,
            Instance));

    public IMessagePackFormatter<T> GetFormatter<T>() {
        return Cache<T>.Formatter;
    }

    private static class Cache<T> {
        /// <summary>
        /// Static initialization runs the MapFormatter&lt;T&gt; constructor, and so the reflection,
        /// once per T, the first time GetFormatter&lt;T&gt; asks for it.
        /// </summary>
        public static readonly IMessagePackFormatter<T> Formatter = new MapFormatter<T>();
    }

    private class Member {
        public string Name;
        public Type Type;
        public FieldInfo Field;
        public PropertyInfo Property;

        public object Get(object obj) {
            return Field != null ? Field.GetValue(obj) : Property.GetValue(obj, null);
        }

        public void Set(object obj, object value) {
            if (Field != null) {
                Field.SetValue(obj, value);
            } else {
                Property.SetValue(obj, value, null);
            }
        }
    }

    private class MapFormatter<T> : IMessagePackFormatter<T> {

        private readonly List<Member> members = new List<Member>();
        private readonly Dictionary<string, Member> byName = new Dictionary<string, Member>();

        public MapFormatter() {
            Assembly engine = typeof(UnityEngine.Object).Assembly;
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            // Walking from T toward object, together with add keeping the first name it sees, is
            // what lets a derived member hide a base member with the same name.
            for (Type type = typeof(T); type != null && type != typeof(object); type = type.BaseType) {
                foreach (FieldInfo f in type.GetFields(flags)) {
                    // Readonly fields, fields marked [NonSerialized] and fields of delegate type
                    // are left out.
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) {
                        add(new Member { Name = f.Name, Type = f.FieldType, Field = f });
                    }
                }
                // Fields are collected at every level, but properties declared in the UnityEngine
                // assembly (such as name and hideFlags on UnityEngine.Object) are not.
                if (type.Assembly == engine) {
                    continue;
                }
                foreach (PropertyInfo p in type.GetProperties(flags)) {
                    // A property needs a public getter and a public setter and no index
                    // parameters, because Serialize reads it and Deserialize sets it with no
                    // arguments.
                    if (p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                        && !typeof(Delegate).IsAssignableFrom(p.PropertyType)) {
                        add(new Member { Name = p.Name, Type = p.PropertyType, Property = p });
                    }
                }
            }
        }

        private void add(Member member) {
            // A later entry with a name already taken is dropped.
            if (!byName.ContainsKey(member.Name)) {
                byName.Add(member.Name, member);
                members.Add(member);
            }
        }

        public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }
            // Every collected member is written, in collection order, so the derived type's
            // members come first.
            writer.WriteMapHeader(members.Count);
            foreach (Member m in members) {
                writer.Write(m.Name);
                // The formatter is chosen from the declared member type, so an instance stored in
                // a base-typed member is written with the base type's members only.
                MessagePackSerializer.Serialize(m.Type, ref writer, m.Get(value), options);
            }
        }

        public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options) {
            // A nil map becomes default(T), which is null for a class.
            if (reader.TryReadNil()) {
                return default(T);
            }
            // obj is held as object so that, for a struct T, the reflection setters change the
            // boxed copy, which is unboxed on return.
            object obj = Activator.CreateInstance(typeof(T));
            int count = reader.ReadMapHeader();
            for (int i = 0; i < count; i++) {
                string key = reader.ReadString();
                Member m;
                // A nil or unknown key still has its value skipped, which keeps the reader lined
                // up on the next key.
                if (key != null && byName.TryGetValue(key, out m)) {
                    m.Set(obj, MessagePackSerializer.Deserialize(m.Type, ref reader, options));
                } else {
                    reader.Skip();
                }
            }
            return (T)obj;
        }
    }
}
