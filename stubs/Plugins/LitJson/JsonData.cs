// Stand-in for the LitJson plug-in's JsonData: one JSON value (object, array, string, natural,
// real, boolean) that can be read, changed and written back out.
using System;
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
    /// <summary>
    /// Holds one JSON value of a single kind at a time. Object keys are kept in a separate list, so
    /// they keep the order they were added in and are written out in that order. A value that is
    /// still untyped becomes an array or an object the first time it is used as one, while using a
    /// value of another kind as a container throws InvalidOperationException. Numbers are stored as
    /// a Natural (a long, with ulong reinterpreted bit for bit) or as a Real (a double).
    /// </summary>
    public class JsonData : IJsonWrapper, IEquatable<JsonData>, IEnumerable
    {
        private JsonType type;
        private List<JsonData> inst_array;
        private List<string> object_keys;
        private Dictionary<string, JsonData> inst_object;
        private string inst_string;
        private long inst_natural;
        private double inst_real;
        private bool inst_boolean;

        public JsonData() { }
        public JsonData(bool boolean) { type = JsonType.Boolean; inst_boolean = boolean; }
        public JsonData(double number) { type = JsonType.Real; inst_real = number; }
        public JsonData(int number) { type = JsonType.Natural; inst_natural = number; }
        public JsonData(long number) { type = JsonType.Natural; inst_natural = number; }
        public JsonData(ulong number) { type = JsonType.Natural; inst_natural = unchecked((long)number); }
        public JsonData(string str) { type = JsonType.String; inst_string = str; }

        public bool IsArray { get { return type == JsonType.Array; } }
        public bool IsBoolean { get { return type == JsonType.Boolean; } }
        public bool IsNatural { get { return type == JsonType.Natural; } }
        public bool IsObject { get { return type == JsonType.Object; } }
        public bool IsReal { get { return type == JsonType.Real; } }
        public bool IsString { get { return type == JsonType.String; } }

        public int Count
        {
            get
            {
                if (type == JsonType.Array) return inst_array.Count;
                if (type == JsonType.Object) return object_keys.Count;
                throw new InvalidOperationException("Instance of JsonData is not a list or a dictionary");
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                EnsureObject();
                return object_keys.AsReadOnly();
            }
        }

        public JsonData this[string prop_name]
        {
            get
            {
                EnsureObject();
                return inst_object[prop_name];
            }
            set
            {
                EnsureObject();
                if (!inst_object.ContainsKey(prop_name)) object_keys.Add(prop_name);
                inst_object[prop_name] = value;
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (type == JsonType.Object) return inst_object[object_keys[index]];
                EnsureArray();
                return inst_array[index];
            }
            set
            {
                if (type == JsonType.Object)
                {
                    inst_object[object_keys[index]] = value;
                    return;
                }
                EnsureArray();
                inst_array[index] = value;
            }
        }

        public int Add(object value)
        {
            EnsureArray();
            inst_array.Add(ToJsonData(value));
            return inst_array.Count - 1;
        }

        public void Clear()
        {
            if (type == JsonType.Array) inst_array.Clear();
            else if (type == JsonType.Object) { inst_object.Clear(); object_keys.Clear(); }
        }

        public bool ContainsKey(string key)
        {
            return type == JsonType.Object && inst_object.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            EnsureObject();
            object_keys.Remove(key);
            return inst_object.Remove(key);
        }

        private void EnsureArray()
        {
            if (type == JsonType.Array) return;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a list");
            type = JsonType.Array;
            inst_array = new List<JsonData>();
        }

        private void EnsureObject()
        {
            if (type == JsonType.Object) return;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            type = JsonType.Object;
            inst_object = new Dictionary<string, JsonData>();
            object_keys = new List<string>();
        }

        private static JsonData ToJsonData(object obj)
        {
            if (obj == null) return null;
            if (obj is JsonData) return (JsonData)obj;
            return new JsonData(obj);
        }

        /// <summary>Wraps a plain value: bool, a whole or fractional number, or a string.</summary>
        public JsonData(object obj)
        {
            if (obj is bool) { type = JsonType.Boolean; inst_boolean = (bool)obj; }
            else if (obj is double || obj is float || obj is decimal) { type = JsonType.Real; inst_real = Convert.ToDouble(obj); }
            else if (obj is ulong) { type = JsonType.Natural; inst_natural = unchecked((long)(ulong)obj); }
            else if (obj is int || obj is long || obj is uint || obj is short || obj is ushort || obj is byte || obj is sbyte)
            { type = JsonType.Natural; inst_natural = Convert.ToInt64(obj); }
            else if (obj is string) { type = JsonType.String; inst_string = (string)obj; }
            else throw new ArgumentException("Unable to wrap the given object with JsonData");
        }

        public static implicit operator JsonData(bool data) { return new JsonData(data); }
        public static implicit operator JsonData(double data) { return new JsonData(data); }
        public static implicit operator JsonData(int data) { return new JsonData(data); }
        public static implicit operator JsonData(long data) { return new JsonData(data); }
        public static implicit operator JsonData(ulong data) { return new JsonData(data); }
        public static implicit operator JsonData(string data) { return new JsonData(data); }

        public static explicit operator bool(JsonData data)
        {
            if (data.type != JsonType.Boolean) throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return data.inst_boolean;
        }

        /// <summary>
        /// A whole number is also accepted here and widened to double. LitJson's cast throws
        /// InvalidCastException unless the value holds a double.
        /// </summary>
        public static explicit operator double(JsonData data)
        {
            if (data.type == JsonType.Real) return data.inst_real;
            if (data.type == JsonType.Natural) return data.inst_natural;
            throw new InvalidCastException("Instance of JsonData doesn't hold a number");
        }

        public static explicit operator int(JsonData data)
        {
            if (data.type != JsonType.Natural) throw new InvalidCastException("Instance of JsonData doesn't hold a whole number");
            return checked((int)data.inst_natural);
        }

        public static explicit operator long(JsonData data)
        {
            if (data.type != JsonType.Natural) throw new InvalidCastException("Instance of JsonData doesn't hold a whole number");
            return data.inst_natural;
        }

        public static explicit operator ulong(JsonData data)
        {
            if (data.type != JsonType.Natural) throw new InvalidCastException("Instance of JsonData doesn't hold a whole number");
            return unchecked((ulong)data.inst_natural);
        }

        public static explicit operator string(JsonData data)
        {
            if (data == null) return null;
            if (data.type != JsonType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return data.inst_string;
        }

        public JsonType GetJsonType() { return type; }

        public void SetJsonType(JsonType type)
        {
            if (this.type == type) return;
            this.type = JsonType.None;
            if (type == JsonType.Object) EnsureObject();
            else if (type == JsonType.Array) EnsureArray();
            else this.type = type;
        }

        public void SetBoolean(bool val) { type = JsonType.Boolean; inst_boolean = val; }
        public void SetNatural(long val) { type = JsonType.Natural; inst_natural = val; }
        public void SetReal(double val) { type = JsonType.Real; inst_real = val; }
        public void SetString(string val) { type = JsonType.String; inst_string = val; }

        /// <summary>The plain value held: bool, long, double or string (null for objects and arrays).</summary>
        internal object Value
        {
            get
            {
                switch (type)
                {
                    case JsonType.Boolean: return inst_boolean;
                    case JsonType.Natural: return inst_natural;
                    case JsonType.Real: return inst_real;
                    case JsonType.String: return inst_string;
                    default: return null;
                }
            }
        }

        internal IList<JsonData> Items { get { EnsureArray(); return inst_array; } }

        public string ToJson()
        {
            var writer = new JsonWriter();
            ToJson(writer);
            return writer.ToString();
        }

        public void ToJson(JsonWriter writer)
        {
            WriteValue(this, writer);
        }

        internal static void WriteValue(JsonData data, JsonWriter writer)
        {
            if (data == null)
            {
                writer.Write((string)null);
                return;
            }
            switch (data.type)
            {
                case JsonType.Object:
                    writer.WriteObjectStart();
                    foreach (var key in data.object_keys)
                    {
                        writer.WritePropertyName(key);
                        WriteValue(data.inst_object[key], writer);
                    }
                    writer.WriteObjectEnd();
                    break;
                case JsonType.Array:
                    writer.WriteArrayStart();
                    foreach (var item in data.inst_array) WriteValue(item, writer);
                    writer.WriteArrayEnd();
                    break;
                case JsonType.String: writer.Write(data.inst_string); break;
                case JsonType.Natural: writer.Write(data.inst_natural); break;
                case JsonType.Real: writer.Write(data.inst_real); break;
                case JsonType.Boolean: writer.Write(data.inst_boolean); break;
                default: writer.Write((string)null); break;
            }
        }

        public IEnumerator GetEnumerator()
        {
            if (type == JsonType.Object)
            {
                foreach (var key in object_keys) yield return new KeyValuePair<string, JsonData>(key, inst_object[key]);
            }
            else
            {
                EnsureArray();
                foreach (var item in inst_array) yield return item;
            }
        }

        public bool Equals(JsonData x)
        {
            if (x == null || x.type != type) return false;
            switch (type)
            {
                case JsonType.None: return true;
                // Objects and arrays count as equal when their written JSON text matches, so two
                // separate copies with the same content are equal. LitJson compares the underlying
                // dictionaries and lists by reference instead.
                case JsonType.Object: return ToJson() == x.ToJson();
                case JsonType.Array: return ToJson() == x.ToJson();
                case JsonType.String: return inst_string == x.inst_string;
                case JsonType.Natural: return inst_natural == x.inst_natural;
                case JsonType.Real: return inst_real == x.inst_real;
                case JsonType.Boolean: return inst_boolean == x.inst_boolean;
            }
            return false;
        }

        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Object: return "JsonData object";
                case JsonType.Array: return "JsonData array";
                case JsonType.Boolean: return inst_boolean.ToString();
                case JsonType.Natural: return inst_natural.ToString();
                case JsonType.Real: return inst_real.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case JsonType.String: return inst_string;
            }
            return "Uninitialized JsonData";
        }
    }
}
