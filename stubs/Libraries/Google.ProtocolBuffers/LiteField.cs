// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the field table. Each message declares one LiteField per field (number, .proto name, C#
// type, repeated or not), and the runtime does the per-field work from it: defaults, the wire format
// (through Google.Protobuf's coded streams), the text form of ToString, and value equality.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Google.Protobuf;
using Google.ProtocolBuffers.Collections;

namespace Google.ProtocolBuffers
{
    internal enum LiteFieldKind
    {
        Int32,
        Int64,
        Float,
        Double,
        Bool,
        String,
        Enum,
        Message
    }

    /// <summary>
    /// What the runtime sees of a message: its field table and its field values (null: not set; a
    /// repeated field holds a PopsicleList of its element type).
    /// </summary>
    internal interface ILiteMessage : IMessageLite
    {
        LiteField[] Table { get; }

        object[] Values { get; }

        IBuilderLite WeakToBuilder();
    }

    /// <summary>
    /// What the runtime sees of a builder: the message it writes to, no longer shared with any built
    /// message.
    /// </summary>
    internal interface ILiteBuilder : IBuilderLite
    {
        ILiteMessage Writable { get; }
    }

    public sealed class LiteField
    {
        internal readonly int Number;
        internal readonly string Name;
        internal readonly Type Type;
        internal readonly bool IsRepeated;
        internal readonly LiteFieldKind Kind;
        private readonly Func<IList> newList;
        private object defaultValue;

        private LiteField(int number, string name, Type type, Func<IList> newList)
        {
            this.Number = number;
            this.Name = name;
            this.Type = type;
            this.IsRepeated = newList != null;
            this.newList = newList;
            this.Kind = KindOf(type);
        }

        /// <summary>
        /// An optional field: int, long, float, double, bool, string, an enum or a message type.
        /// </summary>
        public static LiteField Optional<T>(int number, string name)
        {
            return new LiteField(number, name, typeof(T), null);
        }

        /// <summary>
        /// A repeated field of elements of type T.
        /// </summary>
        public static LiteField Repeated<T>(int number, string name)
        {
            return new LiteField(number, name, typeof(T), () => new PopsicleList<T>());
        }

        private static LiteFieldKind KindOf(Type type)
        {
            if (type == typeof(int)) return LiteFieldKind.Int32;
            if (type == typeof(long)) return LiteFieldKind.Int64;
            if (type == typeof(float)) return LiteFieldKind.Float;
            if (type == typeof(double)) return LiteFieldKind.Double;
            if (type == typeof(bool)) return LiteFieldKind.Bool;
            if (type == typeof(string)) return LiteFieldKind.String;
            if (type.IsEnum) return LiteFieldKind.Enum;
            if (typeof(IMessageLite).IsAssignableFrom(type)) return LiteFieldKind.Message;
            throw new ArgumentException("Unsupported field type " + type.FullName);
        }

        /// <summary>
        /// The value of an unset field: 0, false, "", the first enum value, the default message.
        /// </summary>
        internal object Default
        {
            get
            {
                if (this.defaultValue == null)
                {
                    if (this.Kind == LiteFieldKind.String)
                        this.defaultValue = "";
                    else if (this.Kind == LiteFieldKind.Message)
                        this.defaultValue = MessageUtil.GetDefaultMessage(this.Type);
                    else
                        this.defaultValue = Activator.CreateInstance(this.Type);
                }
                return this.defaultValue;
            }
        }

        internal IList NewList()
        {
            return this.newList();
        }

        /// <summary>
        /// A builder holding the given message, or an empty one, to merge a message field into.
        /// </summary>
        internal IBuilderLite MessageBuilder(object existing)
        {
            return existing != null
                ? ((ILiteMessage)existing).WeakToBuilder()
                : ((IMessageLite)this.Default).WeakCreateBuilderForType();
        }

        private WireFormat.WireType WireType
        {
            get
            {
                switch (this.Kind)
                {
                    case LiteFieldKind.Float: return WireFormat.WireType.Fixed32;
                    case LiteFieldKind.Double: return WireFormat.WireType.Fixed64;
                    case LiteFieldKind.String:
                    case LiteFieldKind.Message: return WireFormat.WireType.LengthDelimited;
                    default: return WireFormat.WireType.Varint;
                }
            }
        }

        internal static byte[] ToByteArray(ILiteMessage message)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                var output = new CodedOutputStream(stream);
                LiteField[] table = message.Table;
                for (int i = 0; i < table.Length; i++)
                {
                    object value = message.Values[i];
                    if (value == null)
                        continue;
                    if (table[i].IsRepeated)
                    {
                        foreach (object element in (IList)value)
                            table[i].Write(output, element);
                    }
                    else
                    {
                        table[i].Write(output, value);
                    }
                }
                output.Flush();
                return stream.ToArray();
            }
        }

        private void Write(CodedOutputStream output, object value)
        {
            output.WriteTag(this.Number, this.WireType);
            switch (this.Kind)
            {
                case LiteFieldKind.Int32: output.WriteInt32((int)value); break;
                case LiteFieldKind.Int64: output.WriteInt64((long)value); break;
                case LiteFieldKind.Float: output.WriteFloat((float)value); break;
                case LiteFieldKind.Double: output.WriteDouble((double)value); break;
                case LiteFieldKind.Bool: output.WriteBool((bool)value); break;
                case LiteFieldKind.String: output.WriteString((string)value); break;
                case LiteFieldKind.Enum: output.WriteEnum(Convert.ToInt32(value)); break;
                default: output.WriteBytes(ByteString.CopyFrom(((IMessageLite)value).ToByteArray())); break;
            }
        }

        /// <summary>
        /// Merges fields from the wire format into the message until the end of the input. Fields
        /// not in the table, or sent with another wire type, are skipped.
        /// </summary>
        internal static void MergeFrom(ILiteMessage message, CodedInputStream input)
        {
            LiteField[] table = message.Table;
            object[] values = message.Values;
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                int number = WireFormat.GetTagFieldNumber(tag);
                LiteField field = number <= table.Length ? table[number - 1] : null;
                if (field == null || WireFormat.GetTagWireType(tag) != field.WireType)
                {
                    input.Input.SkipLastField();
                    continue;
                }
                if (field.IsRepeated)
                {
                    IList list = (IList)(values[number - 1] ?? (values[number - 1] = field.NewList()));
                    list.Add(field.Read(input.Input, null));
                }
                else
                {
                    values[number - 1] = field.Read(input.Input, values[number - 1]);
                }
            }
        }

        private object Read(Google.Protobuf.CodedInputStream input, object existing)
        {
            switch (this.Kind)
            {
                case LiteFieldKind.Int32: return input.ReadInt32();
                case LiteFieldKind.Int64: return input.ReadInt64();
                case LiteFieldKind.Float: return input.ReadFloat();
                case LiteFieldKind.Double: return input.ReadDouble();
                case LiteFieldKind.Bool: return input.ReadBool();
                case LiteFieldKind.String: return input.ReadString();
                case LiteFieldKind.Enum: return Enum.ToObject(this.Type, input.ReadEnum());
                default:
                    byte[] bytes = input.ReadBytes().ToByteArray();
                    return this.MessageBuilder(existing).WeakMergeFrom(CodedInputStream.CreateInstance(bytes)).WeakBuildPartial();
            }
        }

        /// <summary>
        /// Equal when both are unset or hold equal values; a repeated field compares element by
        /// element, unset being empty.
        /// </summary>
        internal bool ValuesEqual(object a, object b)
        {
            if (!this.IsRepeated)
                return Equals(a, b);
            IList left = (IList)a ?? new object[0];
            IList right = (IList)b ?? new object[0];
            if (left.Count != right.Count)
                return false;
            for (int i = 0; i < left.Count; i++)
            {
                if (!Equals(left[i], right[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A hash that agrees with ValuesEqual: 0 for unset and for an empty repeated field.
        /// </summary>
        internal int HashOf(object value)
        {
            if (value == null)
                return 0;
            if (!this.IsRepeated)
                return this.Number * 31 + value.GetHashCode();
            int hash = 0;
            foreach (object element in (IList)value)
                hash = hash * 31 + element.GetHashCode();
            return hash == 0 ? 0 : this.Number * 31 + hash;
        }

        /// <summary>
        /// The protobuf text form: "name: value" a line, a message field as "name {" with its fields
        /// indented and "}", a repeated field as one entry an element.
        /// </summary>
        internal static void AppendText(StringBuilder text, ILiteMessage message, string indent)
        {
            LiteField[] table = message.Table;
            for (int i = 0; i < table.Length; i++)
            {
                object value = message.Values[i];
                if (value == null)
                    continue;
                foreach (object element in table[i].IsRepeated ? (IList)value : new[] { value })
                {
                    text.Append(indent).Append(table[i].Name);
                    if (table[i].Kind == LiteFieldKind.Message)
                    {
                        text.Append(" {\n");
                        AppendText(text, (ILiteMessage)element, indent + "  ");
                        text.Append(indent).Append("}\n");
                    }
                    else
                    {
                        text.Append(": ").Append(TextOf(table[i].Kind, element)).Append('\n');
                    }
                }
            }
        }

        private static string TextOf(LiteFieldKind kind, object value)
        {
            switch (kind)
            {
                case LiteFieldKind.Bool: return (bool)value ? "true" : "false";
                case LiteFieldKind.Float: return ((float)value).ToString("R", CultureInfo.InvariantCulture);
                case LiteFieldKind.Double: return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                case LiteFieldKind.String:
                    return "\"" + ((string)value).Replace("\\", "\\\\").Replace("\"", "\\\"")
                        .Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
