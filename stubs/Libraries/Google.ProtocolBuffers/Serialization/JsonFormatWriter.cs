// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the JSON writer with which GameProperties and UserDataManager save GameData and User. A
// message becomes one compact JSON object keyed by the .proto field names, holding the fields that are
// set: numbers, true/false, strings, enum values by name, messages as objects, repeated fields as arrays.
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Google.ProtocolBuffers.Serialization
{
    public sealed class JsonFormatWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly Utf8JsonWriter writer;

        private JsonFormatWriter()
        {
            this.writer = new Utf8JsonWriter(this.stream,
                new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        public static JsonFormatWriter CreateInstance()
        {
            return new JsonFormatWriter();
        }

        public void WriteMessage(IMessageLite message)
        {
            WriteObject(this.writer, (ILiteMessage)message);
            this.writer.Flush();
        }

        /// <summary>
        /// The JSON written so far.
        /// </summary>
        public override string ToString()
        {
            this.writer.Flush();
            return Encoding.UTF8.GetString(this.stream.ToArray());
        }

        private static void WriteObject(Utf8JsonWriter writer, ILiteMessage message)
        {
            writer.WriteStartObject();
            LiteField[] table = message.Table;
            for (int i = 0; i < table.Length; i++)
            {
                object value = message.Values[i];
                if (value == null || (table[i].IsRepeated && ((IList)value).Count == 0))
                    continue;
                writer.WritePropertyName(table[i].Name);
                if (table[i].IsRepeated)
                {
                    writer.WriteStartArray();
                    foreach (object element in (IList)value)
                        WriteValue(writer, table[i].Kind, element);
                    writer.WriteEndArray();
                }
                else
                {
                    WriteValue(writer, table[i].Kind, value);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, LiteFieldKind kind, object value)
        {
            switch (kind)
            {
                case LiteFieldKind.Int32: writer.WriteNumberValue((int)value); break;
                case LiteFieldKind.Int64: writer.WriteNumberValue((long)value); break;
                case LiteFieldKind.Float: writer.WriteNumberValue((float)value); break;
                case LiteFieldKind.Double: writer.WriteNumberValue((double)value); break;
                case LiteFieldKind.Bool: writer.WriteBooleanValue((bool)value); break;
                case LiteFieldKind.String: writer.WriteStringValue((string)value); break;
                case LiteFieldKind.Enum: writer.WriteStringValue(value.ToString()); break;
                default: WriteObject(writer, (ILiteMessage)value); break;
            }
        }
    }
}
