// Part of the plain Unity stand-in: Unity's serialization rules, used by Instantiate (deep copy of
// a hierarchy) and by JsonUtility (handed on to Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050 // IsNotSerialized and TypeAttributes.Serializable: Unity's own rules

namespace UnityEngine
{
    /// <summary>
    /// Picks the fields that count as serialized, caches them per type, and puts that list to two
    /// uses. Instantiate builds an empty copy of a GameObject tree and records each
    /// original-to-copy pair. It then copies each component's fields, re-targeting references that
    /// point into the tree. JsonUtility limits Newtonsoft.Json to the same fields and writes null
    /// strings, arrays and lists as empty.
    /// </summary>
    static class Serialization
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>The serialized fields, base class first: public ones without [NonSerialized] and
        /// [SerializeField] ones, not readonly, of a type Unity serializes.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            return s_Fields.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                for (; t != null && t != typeof(object); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(Host.Declared).Where(f => !f.IsInitOnly && !f.IsNotSerialized
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType)));
                return list.ToArray();
            });
        }

        /// <summary>Primitives, enums, strings, Unity structs, Objects, UnityEvents, [Serializable]
        /// classes and structs, and one-level arrays and List&lt;T&gt; of these. Not: interfaces,
        /// delegates, System collections such as Dictionary, classes without [Serializable] (Time).</summary>
        static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t))
                return IsElement(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
                return true;
            if ((t.Namespace ?? "").StartsWith("System") || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
                return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsElement(Type e) => !e.IsArray && !IsList(e) && CanSerialize(e);
        internal static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : t;

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            var src = original is Component c ? c.m_GameObject : original as GameObject;
            // Unity's Instantiate also copies other Objects such as ScriptableObjects, while this
            // stub throws for anything but a GameObject or Component.
            if (original is null || src is null)
                throw new ArgumentException("The Object you want to instantiate is null or not a GameObject or Component.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(src, map);
            Func<object, object> remap = o => o is Object u && map.TryGetValue(u, out var copy) ? copy : o;
            foreach (var pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, remap, 0);
            root.m_Name = src.m_Name + "(Clone)";
            var t = root.transform;
            t.m_Parent = parent;
            if (parent is null)
                Host.s_Roots.Add(root);
            else
                parent.m_Children.Add(t);
            Host.RefreshTree(t);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.m_Name, src.transform is RectTransform) { m_Active = src.m_Active };
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                dst.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.m_Children)
            {
                var ct = CloneTree(child.m_GameObject, map).transform;
                ct.m_Parent = dst.transform;
                dst.transform.m_Children.Add(ct);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Func<object, object> remap, int depth)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), remap, depth));
        }

        /// <summary>Objects are remapped, containers and [Serializable] classes copied (10 levels, as
        /// Unity), UnityEvents keep their persistent listeners re-targeted.</summary>
        static object Copy(object v, Func<object, object> remap, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return remap(o);
                case UnityEventBase e: return e.CopyWith(remap);
                case string _: return v;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(Copy(a.GetValue(i), remap, depth), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l)
                        list.Add(Copy(x, remap, depth));
                    return list;
            }
            var type = v.GetType();
            // A struct is returned as it is, so Object references inside a [Serializable] struct
            // keep pointing at the original hierarchy, while Unity re-targets them to the copies.
            if (type.IsValueType)
                return v;
            if (depth >= 10)
                return null;
            var copy = type.GetConstructor(Host.Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, remap, depth + 1);
            return copy;
        }
    }

    /// <summary>Unity's rules on Newtonsoft.Json: public and [SerializeField] fields of serializable
    /// types (no properties, no Object references), enums as numbers, missing keys keep the field
    /// initialisers, null strings and containers written empty, the top level must be an object.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);

        public static T FromJson<T>(string json) => FromJson(json, typeof(T)) is T t ? t : default(T);

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (!json.TrimStart().StartsWith("{"))
                throw new ArgumentException("JSON must represent an object type.");
            try { return JsonConvert.DeserializeObject(json, type, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        sealed class FieldResolver : DefaultContractResolver
        {
            /// <summary>
            /// Fields holding Objects, or arrays and lists of them, are left out entirely, while
            /// Unity's JsonUtility writes such references as an instanceID entry.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Serialization.Fields(objectType)
                .Where(f => !typeof(Object).IsAssignableFrom(Serialization.ElementOf(f.FieldType)) && !typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new EmptyForNull(p.ValueProvider, p.PropertyType);
                return p;
            }
        }

        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider m_Inner;
            readonly Type m_Type;

            public EmptyForNull(IValueProvider inner, Type type) { m_Inner = inner; m_Type = type; }

            public void SetValue(object target, object value) => m_Inner.SetValue(target, value);

            public object GetValue(object target) => m_Inner.GetValue(target) ?? (m_Type == typeof(string) ? ""
                : m_Type.IsArray ? Array.CreateInstance(m_Type.GetElementType(), 0)
                : m_Type.IsGenericType && m_Type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(m_Type) : null);
        }
    }
}
