/*
 * Converts between .NET objects and JSON text by reflection. ToJson walks the object with Write,
 * which picks the JSON form from the runtime type and recurses into collections and mapped
 * properties. ToObject parses the text into a JsonData tree and Read walks it against the target
 * type, recursing with each element or property type. Both directions take the property list and
 * JSON keys from GetObjectMetadata, so they agree on names. Both metadata lookups are cached per
 * type in the instance's concurrent dictionaries and shared by all calls on that mapper.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace cyreno.Unity.Infrastructure.Serialization.Json
{
    /// <summary>
    /// Maps objects to JSON text and back through their public read/write properties, keyed as the
    /// JsonData* attributes say. Reads strings, numbers, bools, enums (name or number), DateTime
    /// (round-trip text), nullables, arrays, lists and nested objects; unknown keys are skipped.
    /// </summary>
    public class JsonMapper
    {
        /// <summary>
        /// Callers that use Default share this one instance and therefore one set of type caches.
        /// </summary>
        private static readonly JsonMapper DefaultMapper = new JsonMapper();

        /// <summary>
        /// Per-type caches. GetOrAdd may run a factory more than once when two threads race, but
        /// each run builds the same result from the type, so whichever result gets stored is
        /// equivalent.
        /// </summary>
        private readonly ConcurrentDictionary<Type, ArrayMetadata> _arrayMetadata = new ConcurrentDictionary<Type, ArrayMetadata>();
        private readonly ConcurrentDictionary<Type, IList<KeyValuePair<string, PropertyInfo>>> _objectMetadata =
            new ConcurrentDictionary<Type, IList<KeyValuePair<string, PropertyInfo>>>();

        public static JsonMapper Default
        {
            get { return DefaultMapper; }
        }

        public string ToJson(object obj)
        {
            var builder = new StringBuilder();
            this.Write(obj, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Empty text or JSON null gives default(T); malformed text throws FormatException, a value
        /// of the wrong kind InvalidCastException.
        /// </summary>
        public T ToObject<T>(string json)
        {
            JsonData data = JsonData.Parse(json);
            // A top-level JSON null is not empty text: it reaches Read, which also gives null or
            // the zero value for it.
            return data == null ? default(T) : (T)this.Read(data, typeof(T));
        }

        private object Read(JsonData data, Type type)
        {
            // Asking for JsonData or object returns the subtree unconverted, so such a property
            // can hold any JSON.
            if (type == typeof(JsonData) || type == typeof(object))
            {
                return data;
            }
            Type nullableOf = Nullable.GetUnderlyingType(type);
            // Null is checked before unwrapping, so int? gets null while a plain value type gets
            // its zero value; for int that is 0.
            if (data.Type == JsonType.Null)
            {
                return type.IsValueType && nullableOf == null ? Activator.CreateInstance(type) : null;
            }
            // From here a nullable target reads like its underlying type, so 5 into int? produces
            // a boxed int 5.
            type = nullableOf ?? type;

            if (type == typeof(string))
            {
                return Expect(data, JsonType.String, type).Text;
            }
            if (type == typeof(bool))
            {
                // The lexer keeps the literal's text, so only "true" maps to true. A JSON string
                // "true" fails Expect because it is not a Boolean.
                return Expect(data, JsonType.Boolean, type).Text == "true";
            }
            if (type == typeof(DateTime))
            {
                // RoundtripKind keeps the Kind carried by the "o" text that Write produces: a
                // trailing Z gives Utc, an offset gives Local, and neither gives Unspecified.
                return DateTime.Parse(Expect(data, JsonType.String, type).Text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type.IsEnum)
            {
                // Names match ignoring case, so "red" reads as Red. Numbers go through long, so 2
                // gives the value 2 even when no member is defined with it.
                return data.Type == JsonType.String
                    ? Enum.Parse(type, data.Text, true)
                    : Enum.ToObject(type, ReadNumber(data, typeof(long)));
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return ReadNumber(data, type);
            }

            // A non-scalar type is looked up as array or list first; everything else falls through
            // to object mapping.
            ArrayMetadata arrayMetadata = this.GetArrayMetadata(type);
            if (arrayMetadata.IsArray || arrayMetadata.IsList)
            {
                Expect(data, JsonType.Array, type);
                // Arrays need their length up front, so items are gathered in an ArrayList and
                // copied out afterwards. A list type is created through its parameterless
                // constructor and filled directly.
                IList items = arrayMetadata.IsArray ? new ArrayList() : (IList)Activator.CreateInstance(type);
                foreach (JsonData item in data.Items)
                {
                    items.Add(this.Read(item, arrayMetadata.ElementType));
                }
                if (!arrayMetadata.IsArray)
                {
                    return items;
                }
                Array array = Array.CreateInstance(arrayMetadata.ElementType, items.Count);
                items.CopyTo(array, 0);
                return array;
            }

            // Nested objects need a public parameterless constructor for Activator.CreateInstance.
            // Properties missing from the JSON keep whatever that constructor set.
            Expect(data, JsonType.Object, type);
            object instance = Activator.CreateInstance(type);
            IList<KeyValuePair<string, PropertyInfo>> properties = this.GetObjectMetadata(type);
            // Each JSON member is matched by exact, case-sensitive key against the mapped
            // properties. Keys with no property are skipped, and if two properties share a key
            // only the first gets the value.
            foreach (KeyValuePair<string, JsonData> member in data.Members)
            {
                foreach (KeyValuePair<string, PropertyInfo> property in properties)
                {
                    if (property.Key == member.Key)
                    {
                        property.Value.SetValue(instance, this.Read(member.Value, property.Value.PropertyType), null);
                        break;
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Guards every typed read, so a wrong JSON kind, such as a number where a string is
        /// wanted, raises InvalidCastException naming both the JSON kind and the target type.
        /// </summary>
        private static JsonData Expect(JsonData data, JsonType jsonType, Type type)
        {
            if (data.Type != jsonType)
            {
                throw new InvalidCastException(string.Format("Can't read a JSON {0} as {1}", data.Type, type));
            }
            return data;
        }

        private static object ReadNumber(JsonData data, Type type)
        {
            string text = Expect(data, JsonType.Number, type).Text;
            long integer;
            // Whole numbers go through long to keep all 64 bits. Convert.ChangeType then throws
            // OverflowException when the target is too small, as with 300 into byte.
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                return Convert.ChangeType(integer, type, CultureInfo.InvariantCulture);
            }
            // Fractions and exponents come via double: "1e3" into int gives 1000, and "2.5" into
            // int gives 2, since Convert rounds halves to even.
            return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }

        private void Write(object value, StringBuilder builder)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                // Strings are tested before the IEnumerable branch below; as a sequence of chars
                // they would otherwise be written as an array.
                WriteString((string)value, builder);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is DateTime)
            {
                // The round-trip "o" format is what Read parses back with RoundtripKind, so the
                // Kind survives a write and read.
                WriteString(((DateTime)value).ToString("o", CultureInfo.InvariantCulture), builder);
            }
            else if (value is Enum)
            {
                // Enums go out by name, which Read accepts back case-insensitively. A value with
                // no name is written as its number inside quotes, which Enum.Parse also accepts.
                WriteString(value.ToString(), builder);
            }
            else if (value.GetType().IsPrimitive || value is decimal)
            {
                // The invariant culture keeps a dot as the decimal separator whatever the
                // machine's locale, so 1.5 never becomes 1,5.
                builder.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is IEnumerable)
            {
                builder.Append('[');
                // first suppresses the comma before the first item, giving [1,2] rather than
                // [,1,2].
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    this.Write(item, builder);
                }
                builder.Append(']');
            }
            else
            {
                builder.Append('{');
                bool first = true;
                // Objects are written with the same key list that Read matches against, so a
                // mapped object reads back into the same properties.
                foreach (KeyValuePair<string, PropertyInfo> property in this.GetObjectMetadata(value.GetType()))
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteString(property.Key, builder);
                    builder.Append(':');
                    this.Write(property.Value.GetValue(value, null), builder);
                }
                builder.Append('}');
            }
        }

        private static void WriteString(string text, StringBuilder builder)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        /// <summary>
        /// Arrays and generic lists get their element type; another IList keeps JsonData items.
        /// </summary>
        private ArrayMetadata GetArrayMetadata(Type type)
        {
            // Arrays also implement IList, so IsList excludes them. For a generic list the first
            // type argument is the element type: List<int> gives int.
            return this._arrayMetadata.GetOrAdd(type, t =>
            {
                var metadata = new ArrayMetadata
                {
                    IsArray = t.IsArray,
                    IsList = !t.IsArray && typeof(IList).IsAssignableFrom(t)
                };
                if (t.IsArray)
                {
                    metadata.ElementType = t.GetElementType();
                }
                else if (metadata.IsList && t.IsGenericType)
                {
                    metadata.ElementType = t.GetGenericArguments()[0];
                }
                return metadata;
            });
        }

        /// <summary>
        /// The mapped properties of a type with their JSON keys, in declaration order.
        /// </summary>
        private IList<KeyValuePair<string, PropertyInfo>> GetObjectMetadata(Type type)
        {
            return this._objectMetadata.GetOrAdd(type, t =>
            {
                // Inherited attributes count, so a subclass of a contract class is a contract too.
                bool isContract = t.IsDefined(typeof(JsonDataContractAttribute), true);
                var properties = new List<KeyValuePair<string, PropertyInfo>>();
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Both accessors must be public, because Write reads and Read sets every
                    // mapped property. Indexers and ignored properties are skipped.
                    if (property.GetGetMethod() == null || property.GetSetMethod() == null
                        || property.GetIndexParameters().Length > 0
                        || property.IsDefined(typeof(JsonDataMemberIgnoreAttribute), true))
                    {
                        continue;
                    }
                    var member = (JsonDataMemberAttribute)Attribute.GetCustomAttribute(property, typeof(JsonDataMemberAttribute), true);
                    // In a contract class an unmarked property is skipped even when it is readable
                    // and writable.
                    if (member == null && isContract)
                    {
                        continue;
                    }
                    // The attribute's Name wins only when set; otherwise the property name is the
                    // key.
                    properties.Add(new KeyValuePair<string, PropertyInfo>(
                        member != null && member.Name != null ? member.Name : property.Name, property));
                }
                return properties;
            });
        }
    }
}
