// Stand-in for the LitJson plug-in's JsonMapper: JSON text to JsonData or to typed objects
// (public fields and settable properties, by name) and back. Tokens are read by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// Maps JSON text to JsonData trees or typed objects and writes objects back through
    /// JsonWriter. ToObject first parses the whole text into a JsonData tree, then Import walks
    /// that tree against the target type. ToJson walks the object graph recursively and counts the
    /// depth as it goes. Registered exporters and importers live in static tables that every call
    /// shares.
    /// </summary>
    public static class JsonMapper
    {
        private static readonly Dictionary<Type, ExporterFunc> customExporters = new Dictionary<Type, ExporterFunc>();
        private static readonly Dictionary<Type, Dictionary<Type, ImporterFunc>> customImporters = new Dictionary<Type, Dictionary<Type, ImporterFunc>>();

        public static void RegisterExporter<T>(ExporterFunc<T> exporter)
        {
            customExporters[typeof(T)] = (obj, writer) => exporter((T)obj, writer);
        }

        public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
        {
            Dictionary<Type, ImporterFunc> table;
            if (!customImporters.TryGetValue(typeof(TJson), out table))
            {
                table = new Dictionary<Type, ImporterFunc>();
                customImporters[typeof(TJson)] = table;
            }
            table[typeof(TValue)] = input => importer((TJson)input);
        }


        //------------------------------------------------------------------ reading

        public static JsonData ToObject(string json)
        {
            return Parse(json);
        }

        public static T ToObject<T>(string json)
        {
            return (T)ToObject(typeof(T), json);
        }

        public static object ToObject(Type type, string json)
        {
            return Import(type, Parse(json));
        }

        private static JsonData Parse(string json)
        {
            if (json == null) throw new ArgumentNullException("json");
            // Blank text holds no value: the library's reader ends at once and reads null.
            if (json.Trim().Length == 0) return null;
            var bytes = Encoding.UTF8.GetBytes(json);
            // Unlike LitJson's own reader, which accepts single-quoted strings by default,
            // System.Text.Json rejects them, so such text fails here with a JsonException.
            var reader = new System.Text.Json.Utf8JsonReader(bytes, new System.Text.Json.JsonReaderOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = System.Text.Json.JsonCommentHandling.Skip,
            });
            try
            {
                if (!reader.Read()) throw new JsonException("No JSON text to read");
                var result = ReadValue(ref reader);
                if (reader.Read()) throw new JsonException("Text after the JSON value");
                return result;
            }
            catch (System.Text.Json.JsonException e)
            {
                throw new JsonException("Invalid JSON text: " + e.Message, e);
            }
        }

        private static JsonData ReadValue(ref System.Text.Json.Utf8JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case System.Text.Json.JsonTokenType.StartObject:
                {
                    var data = new JsonData();
                    data.SetJsonType(JsonType.Object);
                    while (reader.Read() && reader.TokenType != System.Text.Json.JsonTokenType.EndObject)
                    {
                        string name = reader.GetString();
                        reader.Read();
                        data[name] = ReadValue(ref reader);
                    }
                    return data;
                }
                case System.Text.Json.JsonTokenType.StartArray:
                {
                    var data = new JsonData();
                    data.SetJsonType(JsonType.Array);
                    while (reader.Read() && reader.TokenType != System.Text.Json.JsonTokenType.EndArray)
                    {
                        data.Add(ReadValue(ref reader));
                    }
                    return data;
                }
                case System.Text.Json.JsonTokenType.String:
                    return new JsonData(reader.GetString());
                case System.Text.Json.JsonTokenType.Number:
                {
                    long l;
                    if (reader.TryGetInt64(out l)) return new JsonData(l);
                    ulong ul;
                    if (reader.TryGetUInt64(out ul)) return new JsonData(ul);
                    return new JsonData(reader.GetDouble());
                }
                case System.Text.Json.JsonTokenType.True: return new JsonData(true);
                case System.Text.Json.JsonTokenType.False: return new JsonData(false);
                case System.Text.Json.JsonTokenType.Null: return null;
            }
            throw new JsonException("Unexpected token " + reader.TokenType);
        }

        /// <summary>The type a plain JSON value is first read as: int when a whole number fits, else long; double; string; bool.</summary>
        private static object ReadAs(JsonData data)
        {
            object value = data.Value;
            if (value is long)
            {
                long l = (long)value;
                if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
            }
            return value;
        }

        private static object Import(Type type, JsonData data)
        {
            if (type == typeof(JsonData) || type == typeof(IJsonWrapper)) return data;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (data == null)
            {
                if (type.IsValueType && underlying == null) throw new JsonException("Can't assign null to an instance of type " + type);
                return null;
            }
            if (underlying != null) type = underlying;

            if (data.IsArray) return ImportArray(type, data);
            if (data.IsObject) return ImportObject(type, data);

            object value = ReadAs(data);
            Type valueType = value.GetType();
            if (type == typeof(object) || type.IsAssignableFrom(valueType)) return value;

            Dictionary<Type, ImporterFunc> table;
            ImporterFunc importer;
            if (customImporters.TryGetValue(valueType, out table) && table.TryGetValue(type, out importer))
            {
                return importer(value);
            }
            if (type.IsEnum)
            {
                if (value is string) return Enum.Parse(type, (string)value, true);
                return Enum.ToObject(type, value);
            }
            if (data.IsNatural || data.IsReal)
            {
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    if (data.IsNatural && type == typeof(ulong)) return (ulong)data;
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }
            if (data.IsString)
            {
                if (type == typeof(DateTime)) return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
                if (type == typeof(char) && ((string)value).Length == 1) return ((string)value)[0];
            }
            throw new JsonException(string.Format("Can't assign value '{0}' (type {1}) to type {2}", value, valueType, type));
        }

        private static object ImportArray(Type type, JsonData data)
        {
            if (type == typeof(object)) return data;
            if (type.IsArray)
            {
                Type elem = type.GetElementType();
                Array array = Array.CreateInstance(elem, data.Count);
                for (int i = 0; i < data.Count; i++) array.SetValue(Import(elem, data[i]), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                Type elem = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                var list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < data.Count; i++) list.Add(Import(elem, data[i]));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return ImportArray(typeof(List<>).MakeGenericType(type.GetGenericArguments()), data);
            }
            throw new JsonException("Type " + type + " can't act as an array");
        }

        private static object ImportObject(Type type, JsonData data)
        {
            if (type == typeof(object)) return data;
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                Type keyType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(string);
                Type valueType = type.IsGenericType ? type.GetGenericArguments()[1] : typeof(object);
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (var key in data.Keys)
                {
                    object k = keyType == typeof(string) ? key : (keyType.IsEnum ? Enum.Parse(keyType, key) : Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture));
                    dict[k] = Import(valueType, data[key]);
                }
                return dict;
            }
            object instance = Activator.CreateInstance(type, true);
            foreach (var key in data.Keys)
            {
                FieldInfo field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    if (field.IsInitOnly || IsIgnored(field, JsonIgnoreWhen.Deserializing)) continue;
                    field.SetValue(instance, Import(field.FieldType, data[key]));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && prop.GetIndexParameters().Length == 0 && prop.CanWrite && prop.GetSetMethod() != null
                    && !IsIgnored(prop, JsonIgnoreWhen.Deserializing))
                {
                    prop.SetValue(instance, Import(prop.PropertyType, data[key]), null);
                }
                // Members the type doesn't have are skipped.
            }
            return instance;
        }

        private static bool IsIgnored(MemberInfo member, JsonIgnoreWhen when)
        {
            var attr = (JsonIgnore)Attribute.GetCustomAttribute(member, typeof(JsonIgnore), true);
            return attr != null && (attr.Usage & when) == when;
        }

        //------------------------------------------------------------------ writing

        public static string ToJson(object obj)
        {
            var writer = new JsonWriter();
            WriteValue(obj, writer, 0);
            return writer.ToString();
        }

        public static void ToJson(object obj, JsonWriter writer)
        {
            WriteValue(obj, writer, 0);
        }

        private const int MaxNesting = 100;

        private static void WriteValue(object obj, JsonWriter writer, int depth)
        {
            if (depth > MaxNesting) throw new JsonException("Max allowed object depth reached while trying to export from type " + obj.GetType());
            if (obj == null) { writer.Write((string)null); return; }
            if (obj is IJsonWrapper)
            {
                ((IJsonWrapper)obj).ToJson(writer);
                return;
            }
            Type type = obj.GetType();
            ExporterFunc exporter;
            if (customExporters.TryGetValue(type, out exporter)) { exporter(obj, writer); return; }

            if (obj is string) { writer.Write((string)obj); return; }
            if (obj is bool) { writer.Write((bool)obj); return; }
            if (obj is double) { writer.Write((double)obj); return; }
            if (obj is float) { writer.Write((double)(float)obj); return; }
            if (obj is decimal) { writer.Write((decimal)obj); return; }
            if (obj is ulong) { writer.Write((ulong)obj); return; }
            if (obj is int || obj is long || obj is uint || obj is short || obj is ushort || obj is byte || obj is sbyte)
            {
                writer.Write(Convert.ToInt64(obj));
                return;
            }
            if (obj is char) { writer.Write(obj.ToString()); return; }
            // DateTime is written in the round-trip "o" form, whereas LitJson's base exporter
            // writes Convert.ToString with invariant date formatting.
            if (obj is DateTime) { writer.Write(((DateTime)obj).ToString("o", CultureInfo.InvariantCulture)); return; }
            if (obj is Enum)
            {
                Type u = Enum.GetUnderlyingType(type);
                if (u == typeof(ulong)) writer.Write(Convert.ToUInt64(obj));
                else writer.Write(Convert.ToInt64(obj));
                return;
            }
            if (obj is IDictionary)
            {
                writer.WriteObjectStart();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(entry.Value, writer, depth + 1);
                }
                writer.WriteObjectEnd();
                return;
            }
            if (obj is IEnumerable)
            {
                writer.WriteArrayStart();
                foreach (object item in (IEnumerable)obj) WriteValue(item, writer, depth + 1);
                writer.WriteArrayEnd();
                return;
            }

            writer.WriteObjectStart();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (IsIgnored(field, JsonIgnoreWhen.Serializing)) continue;
                writer.WritePropertyName(field.Name);
                WriteValue(field.GetValue(obj), writer, depth + 1);
            }
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanRead || prop.GetGetMethod() == null || prop.GetIndexParameters().Length > 0) continue;
                if (IsIgnored(prop, JsonIgnoreWhen.Serializing)) continue;
                writer.WritePropertyName(prop.Name);
                WriteValue(prop.GetValue(obj, null), writer, depth + 1);
            }
            writer.WriteObjectEnd();
        }
    }
}
