/*
 * Turns JSON text into tokens, one per call, for the parser. NextToken starts in the Start state
 * and calls the handler for the current state from the States array until one of them sets Return
 * through Emit, which also copies the collected characters into StringValue. A handler that
 * returns false makes NextToken throw FormatException. Handlers share the buffer, the
 * one-character pushback and the context's state fields. A character pushed back by the number or
 * literal state is the first one Start reads for the next token.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace cyreno.Unity.Infrastructure.Serialization.Json
{
    internal enum JsonToken
    {
        End,
        ObjectStart,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,
        Colon,
        Comma,
        String,
        Number,
        True,
        False,
        Null
    }

    /// <summary>
    /// Splits JSON text into tokens. Each state is a handler that reads characters and names the
    /// next state in the shared FsmContext; the escape state goes back to the state kept in
    /// StateStack. A token is complete when a handler sets Return.
    /// </summary>
    internal class Lexer
    {
        private delegate bool StateHandler(FsmContext context);

        private const int StartState = 0;
        private const int StringState = 1;
        private const int EscapeState = 2;
        private const int NumberState = 3;
        private const int LiteralState = 4;

        /// <summary>
        /// Indexed by the state constants, so the order here must match them: StartState is 0 and
        /// selects Start, and so on up to LiteralState at 4.
        /// </summary>
        private static readonly StateHandler[] States = { Start, InString, InEscape, InNumber, InLiteral };

        private readonly TextReader _reader;
        private readonly FsmContext _context;
        private readonly StringBuilder _buffer = new StringBuilder();
        /// <summary>
        /// -1 means nothing is held. The number and literal states store here the character that
        /// ended their token, so it is not lost.
        /// </summary>
        private int _pushedBack = -1;

        public Lexer(TextReader reader)
        {
            this._reader = reader;
            this._context = new FsmContext { Lex = this };
        }

        public JsonToken Token { get; private set; }

        /// <summary>
        /// The text of the last string, number or literal token (escapes already resolved).
        /// </summary>
        public string StringValue { get; private set; }

        /// <summary>
        /// Counts characters taken from the reader. A pushed-back character is not counted again
        /// when it is reread.
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// Reads the next token; false once the text has ended.
        /// </summary>
        public bool NextToken()
        {
            // Every token starts in Start with Return cleared; the state and flag left by the
            // previous token are not reused.
            this._context.NextState = StartState;
            this._context.Return = false;
            while (!this._context.Return)
            {
                if (!States[this._context.NextState](this._context))
                {
                    throw new FormatException(string.Format("Invalid JSON text at position {0}", this.Position));
                }
            }
            // End is emitted at the end of the text, so false here means only whitespace was left.
            return this.Token != JsonToken.End;
        }

        private int Read()
        {
            int c = this._pushedBack;
            if (c >= 0)
            {
                this._pushedBack = -1;
                return c;
            }
            c = this._reader.Read();
            if (c >= 0)
            {
                this.Position++;
            }
            return c;
        }

        private bool Emit(FsmContext context, JsonToken token)
        {
            this.Token = token;
            // Punctuation is emitted after Start has cleared the buffer, so its StringValue is
            // empty. For strings, numbers and literals it is their collected text.
            this.StringValue = this._buffer.ToString();
            context.Return = true;
            return true;
        }

        private static bool Start(FsmContext context)
        {
            Lexer lexer = context.Lex;
            int c;
            do
            {
                c = lexer.Read();
            }
            while (c == ' ' || c == '\t' || c == '\r' || c == '\n');

            // Cleared after skipping whitespace, so a token's text never carries anything over
            // from the one before.
            lexer._buffer.Length = 0;
            switch (c)
            {
                case -1: return lexer.Emit(context, JsonToken.End);
                case '{': return lexer.Emit(context, JsonToken.ObjectStart);
                case '}': return lexer.Emit(context, JsonToken.ObjectEnd);
                case '[': return lexer.Emit(context, JsonToken.ArrayStart);
                case ']': return lexer.Emit(context, JsonToken.ArrayEnd);
                case ':': return lexer.Emit(context, JsonToken.Colon);
                case ',': return lexer.Emit(context, JsonToken.Comma);
                case '"':
                    context.NextState = StringState;
                    return true;
            }
            // Only the first character is checked here; InNumber gathers the rest and validates
            // the whole text.
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                lexer._buffer.Append((char)c);
                context.NextState = NumberState;
                return true;
            }
            // Only lowercase letters start a literal, so True or NULL fail here with
            // FormatException.
            if (c >= 'a' && c <= 'z')
            {
                lexer._buffer.Append((char)c);
                context.NextState = LiteralState;
                return true;
            }
            return false;
        }

        private static bool InString(FsmContext context)
        {
            Lexer lexer = context.Lex;
            while (true)
            {
                int c = lexer.Read();
                if (c < 0)
                {
                    return false;
                }
                if (c == '"')
                {
                    return lexer.Emit(context, JsonToken.String);
                }
                if (c == '\\')
                {
                    // The escape state returns through StateStack, and the buffer is not cleared
                    // on the way, so the decoded character joins the string: the text a\tb between
                    // quotes gives a, a tab and b.
                    context.StateStack = StringState;
                    context.NextState = EscapeState;
                    return true;
                }
                // Only a quote and a backslash are special inside a string; any other character is
                // kept as read.
                lexer._buffer.Append((char)c);
            }
        }

        private static bool InEscape(FsmContext context)
        {
            Lexer lexer = context.Lex;
            int c = lexer.Read();
            switch (c)
            {
                case '"':
                case '\\':
                case '/': lexer._buffer.Append((char)c); break;
                case 'b': lexer._buffer.Append('\b'); break;
                case 'f': lexer._buffer.Append('\f'); break;
                case 'n': lexer._buffer.Append('\n'); break;
                case 'r': lexer._buffer.Append('\r'); break;
                case 't': lexer._buffer.Append('\t'); break;
                case 'u':
                    var hex = new char[4];
                    for (int i = 0; i < hex.Length; i++)
                    {
                        int h = lexer.Read();
                        if (h < 0)
                        {
                            return false;
                        }
                        hex[i] = (char)h;
                    }
                    int code;
                    if (!int.TryParse(new string(hex), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                    {
                        return false;
                    }
                    lexer._buffer.Append((char)code);
                    break;
                // Any other escape letter, or the end of the text (-1), makes the token invalid.
                default: return false;
            }
            context.NextState = context.StateStack;
            return true;
        }

        private static bool InNumber(FsmContext context)
        {
            Lexer lexer = context.Lex;
            while (true)
            {
                int c = lexer.Read();
                // Accepts every character a number may contain, in any order, and leaves the real
                // check to double.TryParse below; 1-2 is collected whole and then rejected.
                if ((c >= '0' && c <= '9') || c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
                {
                    lexer._buffer.Append((char)c);
                    continue;
                }
                // The character after the number, such as the comma in [12,3], is kept for Start,
                // which reads it as the next token.
                lexer._pushedBack = c;
                double unused;
                // Emit only runs if the text parses, and StringValue keeps the text unchanged,
                // such as -1.5e3, for JsonMapper to convert later.
                return double.TryParse(lexer._buffer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out unused)
                    && lexer.Emit(context, JsonToken.Number);
            }
        }

        private static bool InLiteral(FsmContext context)
        {
            Lexer lexer = context.Lex;
            int c;
            // Reads the whole run of lowercase letters before checking, so truex or nul is
            // rejected rather than split into a literal and more text.
            while ((c = lexer.Read()) >= 'a' && c <= 'z')
            {
                lexer._buffer.Append((char)c);
            }
            lexer._pushedBack = c;
            switch (lexer._buffer.ToString())
            {
                case "true": return lexer.Emit(context, JsonToken.True);
                case "false": return lexer.Emit(context, JsonToken.False);
                case "null": return lexer.Emit(context, JsonToken.Null);
                default: return false;
            }
        }
    }
}
