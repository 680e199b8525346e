/*
 * Turns JSON text into a tree of JsonData values. Parse drives a Lexer one token at a time and
 * hands the first token to Read, which recurses into objects and arrays. Each Read call leaves the
 * lexer on the last token of its own value, so the caller steps with Next to the following comma
 * or closing bracket. Next turns an early end of text into FormatException, and Parse rejects any
 * text left after the top value.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace cyreno.Unity.Infrastructure.Serialization.Json
{
    internal enum JsonType
    {
        Null,
        Object,
        Array,
        String,
        Number,
        Boolean
    }

    /// <summary>
    /// One parsed JSON value. Strings, numbers and booleans keep their text; objects keep their
    /// members by key, arrays their items in order.
    /// </summary>
    public class JsonData
    {
        /// <summary>
        /// _type decides which other fields are in use: _members is only set for Object, _items
        /// only for Array, and _text is null for Null, Object and Array.
        /// </summary>
        private readonly JsonType _type;
        private readonly string _text;
        private readonly Dictionary<string, JsonData> _members;
        private readonly List<JsonData> _items;

        private JsonData(JsonType type, string text)
        {
            this._type = type;
            this._text = text;
            if (type == JsonType.Object)
            {
                this._members = new Dictionary<string, JsonData>();
            }
            else if (type == JsonType.Array)
            {
                this._items = new List<JsonData>();
            }
        }

        internal JsonType Type
        {
            get { return this._type; }
        }

        internal string Text
        {
            get { return this._text; }
        }

        internal IEnumerable<KeyValuePair<string, JsonData>> Members
        {
            // Null unless the value is an object; JsonMapper only enumerates it after Expect has
            // checked the type, and does the same for Items with arrays.
            get { return this._members; }
        }

        internal IEnumerable<JsonData> Items
        {
            get { return this._items; }
        }

        /// <summary>
        /// The member under key; throws KeyNotFoundException when the object has no such member and
        /// InvalidOperationException when this value is not an object.
        /// </summary>
        public JsonData this[string key]
        {
            get
            {
                if (this._type != JsonType.Object)
                {
                    throw new InvalidOperationException("The JSON value is not an object: " + this._type);
                }
                return this._members[key];
            }
        }

        /// <summary>
        /// A JSON string gives its text, JSON null gives null; any other value throws.
        /// </summary>
        public static explicit operator string(JsonData data)
        {
            if (data == null || data._type == JsonType.Null)
            {
                return null;
            }
            if (data._type != JsonType.String)
            {
                throw new InvalidCastException("The JSON value is not a string: " + data._type);
            }
            return data._text;
        }

        /// <summary>
        /// Parses one JSON value; null for empty text. Malformed text throws FormatException.
        /// </summary>
        internal static JsonData Parse(string json)
        {
            // A null text reads as empty, so it takes the same path as "" and whitespace-only
            // text: the first NextToken sees only End and Parse returns null.
            var lexer = new Lexer(new StringReader(json ?? string.Empty));
            if (!lexer.NextToken())
            {
                return null;
            }
            JsonData value = Read(lexer);
            // One value must use up all the text: for "1 2" the second NextToken finds the number
            // 2, so this throws with the position the lexer has reached.
            if (lexer.NextToken())
            {
                throw new FormatException(string.Format("Unexpected JSON text at position {0}", lexer.Position));
            }
            return value;
        }

        /// <summary>
        /// Reads the value that starts at the lexer's current token.
        /// </summary>
        private static JsonData Read(Lexer lexer)
        {
            switch (lexer.Token)
            {
                case JsonToken.String: return new JsonData(JsonType.String, lexer.StringValue);
                case JsonToken.Number: return new JsonData(JsonType.Number, lexer.StringValue);
                // Booleans keep the literal's text, "true" or "false", which is what JsonMapper
                // compares against when reading a bool.
                case JsonToken.True:
                case JsonToken.False: return new JsonData(JsonType.Boolean, lexer.StringValue);
                case JsonToken.Null: return new JsonData(JsonType.Null, null);
                case JsonToken.ObjectStart:
                    var obj = new JsonData(JsonType.Object, null);
                    // Next moves past "{", and a "}" right after it gives an empty object.
                    if (Next(lexer) == JsonToken.ObjectEnd)
                    {
                        return obj;
                    }
                    while (true)
                    {
                        // Keys must be string tokens. Any other token, including the "}" after a
                        // trailing comma as in {"a":1,}, breaks out to the FormatException below.
                        if (lexer.Token != JsonToken.String)
                        {
                            break;
                        }
                        string key = lexer.StringValue;
                        if (Next(lexer) != JsonToken.Colon)
                        {
                            break;
                        }
                        // Steps onto the value's first token, because Read starts from the current
                        // token, not the next one.
                        Next(lexer);
                        // A repeated key overwrites the earlier value, so {"a":1,"a":2} keeps 2.
                        obj._members[key] = Read(lexer);
                        // Read left the lexer on the value's last token, so one more step gives
                        // the separator.
                        JsonToken separator = Next(lexer);
                        if (separator == JsonToken.ObjectEnd)
                        {
                            return obj;
                        }
                        if (separator != JsonToken.Comma)
                        {
                            break;
                        }
                        Next(lexer);
                    }
                    break;
                case JsonToken.ArrayStart:
                    var array = new JsonData(JsonType.Array, null);
                    if (Next(lexer) == JsonToken.ArrayEnd)
                    {
                        return array;
                    }
                    while (true)
                    {
                        // After a comma the next token goes straight to Read, so [1,] reaches Read
                        // with "]" and throws there.
                        array._items.Add(Read(lexer));
                        JsonToken separator = Next(lexer);
                        if (separator == JsonToken.ArrayEnd)
                        {
                            return array;
                        }
                        if (separator != JsonToken.Comma)
                        {
                            break;
                        }
                        Next(lexer);
                    }
                    break;
            }
            // Reached when a loop breaks or when the token cannot start a value, such as ":" or
            // "]", and reports that token with the lexer's position.
            throw new FormatException(string.Format("Unexpected JSON token {0} at position {1}", lexer.Token, lexer.Position));
        }

        /// <summary>
        /// Unlike Lexer.NextToken, this treats the end of text as an error, because it is only
        /// called inside an unfinished value; "[1" ends here.
        /// </summary>
        private static JsonToken Next(Lexer lexer)
        {
            if (!lexer.NextToken())
            {
                throw new FormatException("Unexpected end of JSON text");
            }
            return lexer.Token;
        }
    }
}
