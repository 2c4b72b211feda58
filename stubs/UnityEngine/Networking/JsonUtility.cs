// Stand-in for UnityEngine's JsonUtility: Unity's field rules over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Public and [SerializeField] fields of the object and of [Serializable] classes and structs inside it;
    /// arrays and List&lt;T&gt;; enums as numbers; no properties or dictionaries. Missing nested objects, arrays and
    /// lists are read as empty ones, as Unity does. A UnityEngine.Object field is written as its name, and a
    /// name read into an art or audio field gives a blank placeholder of that name.</summary>
    public static class JsonUtility
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { object o = FromJson(json, typeof(T)); return o == null ? default(T) : (T)o; }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object o = Create(type);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                Fill(doc.RootElement, objectToOverwrite);
        }

        static FieldInfo[] Fields(Type t)
        {
            return fieldCache.GetOrAdd(t, type =>
            {
                var chain = new List<Type>();
                for (Type b = type; b != null && b != typeof(object) && b != typeof(ValueType) && !(b.Namespace == "UnityEngine" && typeof(Object).IsAssignableFrom(b)); b = b.BaseType) chain.Insert(0, b);
                return chain.SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly
                        && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType)).ToArray();
            });
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static Type Element(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }
        static bool Serializable(Type t)
        {
            if (t.IsArray && t.GetArrayRank() != 1) return false;
            if (t.IsArray || IsList(t)) { Type e = Element(t); return !e.IsArray && !IsList(e) && Serializable(e); }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsGenericType || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") || t.IsValueType && t.Namespace == "UnityEngine";
        }

        static object Create(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            // Unity's FromJson throws an ArgumentException for MonoBehaviour and ScriptableObject
            // types, which it will only fill through FromJsonOverwrite. This stub makes the
            // ScriptableObject through CreateInstance, so its Awake and OnEnable run, and then
            // fills it.
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(t);
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
        /// <summary>Unity has no null for nested objects, arrays and lists: they read as empty ones.</summary>
        static object OrBlank(object v, Type t) { return v ?? (t == typeof(string) || typeof(Object).IsAssignableFrom(t) ? null : Create(t)); }

        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
                foreach (FieldInfo f in Fields(o.GetType())) { w.WritePropertyName(f.Name); Write(w, f.GetValue(o), f.FieldType, depth + 1); }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, inv));
            else if (typeof(Object).IsAssignableFrom(t)) { if ((Object)v) w.WriteStringValue(((Object)v).name); else w.WriteNullValue(); }
            else if (t.IsArray || IsList(t))
            {
                w.WriteStartArray();
                if (v != null) foreach (object e in (IEnumerable)v) Write(w, e, Element(t), depth + 1);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Create(t), depth);
        }

        static void Fill(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object old = f.GetValue(target);
                f.SetValue(target, OrBlank(e.TryGetProperty(f.Name, out JsonElement p) ? Read(p, f.FieldType, old) : old, f.FieldType));
            }
        }

        static object Read(JsonElement p, Type t, object old)
        {
            if (p.ValueKind == JsonValueKind.Null) return t.IsValueType ? old : null;
            string s = p.ValueKind == JsonValueKind.String ? p.GetString() : p.GetRawText();
            if (t == typeof(string)) return s;
            if (t == typeof(bool)) return p.ValueKind == JsonValueKind.True || s == "true" || p.ValueKind == JsonValueKind.Number && p.GetDouble() != 0;
            if (t.IsPrimitive || t.IsEnum)
            {
                if (p.ValueKind == JsonValueKind.True || p.ValueKind == JsonValueKind.False) s = p.ValueKind == JsonValueKind.True ? "1" : "0";
                if (t.IsEnum && Enum.GetNames(t).Contains(s)) return Enum.Parse(t, s);
                if (s.Length == 0) s = "0";
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(double.Parse(s, NumberStyles.Float, inv), t, inv);
                long l = long.TryParse(s, NumberStyles.Integer, inv, out long n) ? n : (long)double.Parse(s, NumberStyles.Float, inv);
                return t.IsEnum ? Enum.ToObject(t, l) : Convert.ChangeType(l, t, inv);
            }
            if (typeof(Object).IsAssignableFrom(t))
                return p.ValueKind == JsonValueKind.String && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) ? Resources.Placeholder(t, s) : old;
            if (t.IsArray || IsList(t))
            {
                if (p.ValueKind != JsonValueKind.Array) return old;
                Type et = Element(t);
                object[] items = p.EnumerateArray().Select(x => OrBlank(Read(x, et, null), et)).ToArray();
                if (t.IsArray) { Array a = Array.CreateInstance(et, items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (p.ValueKind != JsonValueKind.Object) return old;
            object o = old ?? Create(t);
            Fill(p, o);
            return o;
        }
    }
}
