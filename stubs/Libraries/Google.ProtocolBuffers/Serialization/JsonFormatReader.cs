// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the JSON reader with which GameProperties and UserDataManager load GameData and User (the
// form JsonFormatWriter writes). Keys are the .proto field names; a key that names no field, and a
// null value, are skipped; enum values are read by name or number. Malformed JSON, or a value of the
// wrong type, throws.
using System;
using System.Collections;
using System.Text.Json;

namespace Google.ProtocolBuffers.Serialization
{
    public sealed class JsonFormatReader
    {
        private readonly string json;

        private JsonFormatReader(string json)
        {
            this.json = json;
        }

        public static JsonFormatReader CreateInstance(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException("json");
            }
            return new JsonFormatReader(json);
        }

        /// <summary>
        /// Merges the JSON object's fields into the builder: scalars replace, repeated fields append,
        /// message fields merge.
        /// </summary>
        public TBuilder Merge<TBuilder>(TBuilder builder) where TBuilder : IBuilderLite
        {
            using (JsonDocument document = JsonDocument.Parse(this.json))
            {
                MergeObject(((ILiteBuilder)builder).Writable, document.RootElement);
            }
            return builder;
        }

        private static void MergeObject(ILiteMessage message, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("Expected a JSON object for " + message.GetType().Name + " but found " + json.ValueKind);
            }
            LiteField[] table = message.Table;
            object[] values = message.Values;
            foreach (JsonProperty property in json.EnumerateObject())
            {
                int index = Array.FindIndex(table, field => field.Name == property.Name);
                if (index < 0 || property.Value.ValueKind == JsonValueKind.Null)
                    continue;
                LiteField field = table[index];
                if (field.IsRepeated)
                {
                    IList list = (IList)(values[index] ?? (values[index] = field.NewList()));
                    foreach (JsonElement element in property.Value.EnumerateArray())
                        list.Add(ReadValue(field, element, null));
                }
                else
                {
                    values[index] = ReadValue(field, property.Value, values[index]);
                }
            }
        }

        private static object ReadValue(LiteField field, JsonElement json, object existing)
        {
            switch (field.Kind)
            {
                case LiteFieldKind.Int32: return json.GetInt32();
                case LiteFieldKind.Int64: return json.GetInt64();
                case LiteFieldKind.Float: return json.GetSingle();
                case LiteFieldKind.Double: return json.GetDouble();
                case LiteFieldKind.Bool: return json.GetBoolean();
                case LiteFieldKind.String: return json.GetString();
                case LiteFieldKind.Enum:
                    return json.ValueKind == JsonValueKind.String
                        ? Enum.Parse(field.Type, json.GetString())
                        : Enum.ToObject(field.Type, json.GetInt32());
                default:
                    IBuilderLite builder = field.MessageBuilder(existing);
                    MergeObject(((ILiteBuilder)builder).Writable, json);
                    return builder.WeakBuildPartial();
            }
        }
    }
}
