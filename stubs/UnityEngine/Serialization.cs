// Stand-in for Unity's serialization: which fields Unity serializes, Instantiate's copy of a whole object
// tree (references inside the copy point at the copies), and JsonUtility with Unity's rules (public and
// [SerializeField] fields, arrays and lists, nested [Serializable] classes, ISerializationCallbackReceiver,
// no constructor run, empty text gives null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        internal static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool CanSerialize(Type t)
        {
            var e = ElementType(t);
            if (e != null) return ElementType(e) == null && CanSerialize(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine") || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t));
        }

        internal static object NewCollection(Type t, int count)
        {
            var e = ElementType(t);
            if (t.IsArray) return Array.CreateInstance(e, count);
            var list = (IList)Activator.CreateInstance(t);
            for (int i = 0; i < count; i++) list.Add(e.IsValueType ? Activator.CreateInstance(e) : null);
            return list;
        }
    }

    internal static class Cloner
    {
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = CreateTree(source, null, map);
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c && !(c is Transform))
                    foreach (var f in Serialized.Fields(c.GetType())) f.SetValue(kv.Value, Copy(f.GetValue(c), map));
            return copy;
        }

        static GameObject CreateTree(GameObject source, RectTransform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false) { m_ActiveSelf = source.m_ActiveSelf, tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            var st = source.transform;
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            go.transform.sizeDelta = st.sizeDelta;
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            else Host.s_Roots.Add(go.transform);
            foreach (var c in source.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                if (nc is MonoBehaviour mb) Host.s_Behaviours.Add(mb);
                map[c] = nc;
            }
            foreach (var child in st.m_Children) CreateTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case IList list:
                    var copy = (IList)Serialized.NewCollection(value.GetType(), list.Count);
                    for (int i = 0; i < list.Count; i++) copy[i] = Copy(list[i], map);
                    return copy;
            }
            var t = value.GetType();
            if (t.IsValueType) return value;
            var n = RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Serialized.Fields(t)) f.SetValue(n, Copy(f.GetValue(value), map));
            return n;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            // Any JSON root type is accepted here, including arrays and plain values, while
            // Unity's JsonUtility only reads a top-level object.
            using (var doc = JsonDocument.Parse(json))
                return (T)Read(doc.RootElement, typeof(T));
        }

        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static object Read(JsonElement e, Type t)
        {
            var elem = Serialized.ElementType(t);
            if (elem != null)
            {
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().ToArray() : new JsonElement[0];
                var list = (IList)Serialized.NewCollection(t, items.Length);
                for (int i = 0; i < items.Length; i++) list[i] = Read(items[i], elem);
                return list;
            }
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            // A MonoBehaviour or ScriptableObject type is built here with no GameObject and no
            // constructor run, unlike Unity's FromJson, which rejects those types and points to
            // FromJsonOverwrite instead.
            var obj = RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Serialized.Fields(t))
            {
                if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(f.Name, out var v)) f.SetValue(obj, Read(v, f.FieldType));
                else if (Serialized.ElementType(f.FieldType) != null) f.SetValue(obj, Serialized.NewCollection(f.FieldType, 0));
            }
            (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return obj;
        }

        static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null: sb.Append("null"); return;
                case string s: sb.Append(JsonSerializer.Serialize(s)); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case Enum en: sb.Append(Convert.ToInt64(en)); return;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i]); }
                    sb.Append(']');
                    return;
                case IFormattable num when v.GetType().IsPrimitive: sb.Append(num.ToString(null, CultureInfo.InvariantCulture)); return;
            }
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            // A UnityEngine.Object reaches this point too and is written out field by field, while
            // Unity writes such a reference as its instance id.
            sb.Append('{');
            bool first = true;
            foreach (var f in Serialized.Fields(v.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(f.Name).Append("\":");
                Write(sb, f.GetValue(v));
            }
            sb.Append('}');
        }
    }
}
