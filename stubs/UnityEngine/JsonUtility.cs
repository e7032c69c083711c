// Stand-in for the Unity engine's JsonUtility: Unity's field rules (public or [SerializeField] fields, [Serializable] nested types, enums as numbers), filled by AssetReader.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                WriteObject(writer, obj, 0);
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsArray || typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object result = AssetReader.New(type);
            AssetReader.FillFromJson(result, Parse(json));
            return result;
        }

        static JObject Parse(string json)
        {
            JToken token;
            try { token = AssetReader.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (!(token is JObject obj)) throw new ArgumentException("JSON must represent an object type.");
            return obj;
        }

        static void WriteObject(JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            Type type = obj.GetType();
            if (depth <= 10 && !(obj is IEnumerable))
                foreach (FieldInfo f in AssetReader.Fields(type).Values)
                {
                    if (!AssetReader.UnitySerializable(f.FieldType)) continue;
                    writer.WritePropertyName(AssetReader.JsonName(type, f.Name));
                    WriteValue(writer, f.FieldType, f.GetValue(obj), depth + 1);
                }
            writer.WriteEndObject();
        }

        static void WriteValue(JsonWriter writer, Type type, object value, int depth)
        {
            Type element = AssetReader.Element(type);
            if (type == typeof(string)) writer.WriteValue((string)value ?? "");
            else if (type.IsEnum) writer.WriteValue(Convert.ToInt64(value));
            else if (type.IsPrimitive) writer.WriteValue(value);
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue((Object)value == null ? 0 : ((Object)value).GetInstanceID());
                writer.WriteEndObject();
            }
            else if (element != null)
            {
                writer.WriteStartArray();
                if (value != null) foreach (object item in (IEnumerable)value) WriteValue(writer, element, item, depth);
                writer.WriteEndArray();
            }
            else WriteObject(writer, value ?? AssetReader.New(type), depth);
        }
    }
}
