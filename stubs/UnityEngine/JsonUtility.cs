// Stand-in for the engine's JsonUtility: the engine's serialization rules (public fields and fields
// marked SerializeField; enums as numbers; arrays, lists, nested serializable classes and structs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return Read(JsonNode.Parse(json), type, null);
        }
        public static void FromJsonOverwrite(string json, object target)
        {
            if (JsonNode.Parse(json) is JsonObject o) ReadFields(o, target);
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
        }

        static void ReadFields(JsonObject o, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (o.TryGetPropertyValue(f.Name, out JsonNode n)) f.SetValue(target, Read(n, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonNode n, Type type, object existing)
        {
            if (n == null) return type.IsValueType ? Activator.CreateInstance(type) : (type == typeof(string) ? "" : existing);
            if (type == typeof(string)) return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(Number(n), CultureInfo.InvariantCulture));
            if (type == typeof(bool)) return n.GetValueKind() == JsonValueKind.True || (n.GetValueKind() == JsonValueKind.Number && Number(n) != 0);
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(Number(n), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                JsonArray a = n as JsonArray ?? new JsonArray();
                Array result = Array.CreateInstance(e, a.Count);
                for (int i = 0; i < a.Count; i++) result.SetValue(Read(a[i], e, null), i);
                return result;
            }
            // Lists or arrays whose elements are themselves lists or arrays are read and written
            // here, while the engine's serializer does not support such nested collections and
            // skips those fields.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (n is JsonArray a) foreach (JsonNode item in a) list.Add(Read(item, e, null));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (!(n is JsonObject o)) return existing;
            // Any class or struct is filled field by field whether or not its type carries the
            // Serializable attribute, while the engine skips fields whose custom class or struct
            // type lacks that attribute.
            object target = existing ?? Activator.CreateInstance(type, true);
            ReadFields(o, target);
            return target;
        }

        static double Number(JsonNode n)
        {
            switch (n.GetValueKind())
            {
                case JsonValueKind.Number: return n.GetValue<double>();
                case JsonValueKind.True: return 1;
                case JsonValueKind.String: return double.Parse(n.GetValue<string>(), CultureInfo.InvariantCulture);
                default: return 0;
            }
        }

        static JsonNode Write(object v, Type type)
        {
            if (v == null) return type == typeof(string) ? JsonValue.Create("") : null;
            if (v is string s) return JsonValue.Create(s);
            if (v is Enum) return JsonValue.Create(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (v is bool b) return JsonValue.Create(b);
            if (type.IsPrimitive || v is decimal) return JsonNode.Parse(Convert.ToString(v, CultureInfo.InvariantCulture) is string t && (t.Contains("E") || t == "NaN" || t.Contains("Infinity")) ? Convert.ToDouble(v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture));
            if (v is IList list)
            {
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var a = new JsonArray();
                foreach (object item in list) a.Add(Write(item, e));
                return a;
            }
            // A field holding an engine Object is written as JSON null here and keeps its current
            // value on read, while the engine writes such a reference as an object holding its
            // instance id.
            if (v is Object) return null;
            var o = new JsonObject();
            foreach (FieldInfo f in Fields(v.GetType())) o[f.Name] = Write(f.GetValue(v), f.FieldType);
            return o;
        }
    }
}
