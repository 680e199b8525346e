// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the base of every message of ProtocolBuffers.Data. A message is immutable; it keeps one
// value a field (null while unset) in the order of its field table, and gets from the base
// DefaultInstance, CreateBuilder, ToBuilder, ToByteArray, value equality and the text form of ToString.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Google.ProtocolBuffers.Collections;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Each message stores its fields in an object array at index field number minus one, with null
    /// meaning unset, and reads fall back to the field table's default. ToBuilder shares this
    /// instance with the new builder, which clones it only at its first change. Clone gives set
    /// repeated fields fresh writable lists, and Freeze makes the lists held here read-only.
    /// </summary>
    public abstract class GeneratedMessageLite<TMessage, TBuilder> : IMessageLite, ILiteMessage
        where TMessage : GeneratedMessageLite<TMessage, TBuilder>, new()
        where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>, new()
    {
        private static readonly TMessage defaultInstance = new TMessage();

        internal object[] values;

        protected GeneratedMessageLite()
        {
            this.values = new object[this.Fields.Length];
        }

        /// <summary>
        /// The message's fields, the field numbered n at index n - 1.
        /// </summary>
        protected abstract LiteField[] Fields { get; }

        public static TMessage DefaultInstance
        {
            get { return defaultInstance; }
        }

        public static TBuilder CreateBuilder()
        {
            return new TBuilder();
        }

        public TBuilder ToBuilder()
        {
            TBuilder builder = new TBuilder();
            builder.Share((TMessage)this);
            return builder;
        }

        public byte[] ToByteArray()
        {
            return LiteField.ToByteArray(this);
        }

        public IBuilderLite WeakCreateBuilderForType()
        {
            return new TBuilder();
        }

        protected internal T Get<T>(int number)
        {
            return (T)(this.values[number - 1] ?? this.Fields[number - 1].Default);
        }

        protected internal bool Has(int number)
        {
            return this.values[number - 1] != null;
        }

        protected internal IList<T> GetList<T>(int number)
        {
            return (IList<T>)this.values[number - 1] ?? PopsicleList<T>.Empty;
        }

        /// <summary>
        /// A copy whose repeated fields are new, writable lists.
        /// </summary>
        internal TMessage Clone()
        {
            TMessage copy = (TMessage)this.MemberwiseClone();
            copy.values = (object[])this.values.Clone();
            for (int i = 0; i < copy.values.Length; i++)
            {
                if (copy.values[i] != null && this.Fields[i].IsRepeated)
                {
                    IList list = this.Fields[i].NewList();
                    foreach (object element in (IList)this.values[i])
                        list.Add(element);
                    copy.values[i] = list;
                }
            }
            return copy;
        }

        internal void Freeze()
        {
            foreach (object value in this.values)
            {
                IPopsicleList list = value as IPopsicleList;
                if (list != null)
                    list.MakeReadOnly();
            }
        }

        public override bool Equals(object obj)
        {
            TMessage other = obj as TMessage;
            if (other == null)
                return false;
            for (int i = 0; i < this.values.Length; i++)
            {
                if (!this.Fields[i].ValuesEqual(this.values[i], other.values[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = typeof(TMessage).GetHashCode();
            for (int i = 0; i < this.values.Length; i++)
                hash = hash * 31 + this.Fields[i].HashOf(this.values[i]);
            return hash;
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            LiteField.AppendText(text, this, "");
            return text.ToString();
        }

        LiteField[] ILiteMessage.Table
        {
            get { return this.Fields; }
        }

        object[] ILiteMessage.Values
        {
            get { return this.values; }
        }

        IBuilderLite ILiteMessage.WeakToBuilder()
        {
            return this.ToBuilder();
        }
    }
}
