// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the base of every builder of ProtocolBuffers.Data. A builder writes into a message of its
// own; Build hands that message out and freezes it, and the next change works on a copy, so a builder
// can be changed and built again and again (UserDataManager keeps the user as a builder).
using System;
using System.Collections.Generic;
using Google.ProtocolBuffers.Collections;

namespace Google.ProtocolBuffers
{
    public abstract class GeneratedBuilderLite<TMessage, TBuilder> : IBuilderLite, ILiteBuilder
        where TMessage : GeneratedMessageLite<TMessage, TBuilder>, new()
        where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>, new()
    {
        private TMessage result;
        private bool shared;

        protected GeneratedBuilderLite()
        {
            this.Share(GeneratedMessageLite<TMessage, TBuilder>.DefaultInstance);
        }

        /// <summary>
        /// A builder holding a copy of the prototype's fields.
        /// </summary>
        protected GeneratedBuilderLite(TMessage prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }
            this.Share(prototype);
        }

        internal void Share(TMessage message)
        {
            this.result = message;
            this.shared = true;
        }

        private TMessage Writable
        {
            get
            {
                if (this.shared)
                {
                    this.result = this.result.Clone();
                    this.shared = false;
                }
                return this.result;
            }
        }

        public TMessage Build()
        {
            if (!this.shared)
            {
                this.result.Freeze();
                this.shared = true;
            }
            return this.result;
        }

        public IMessageLite WeakBuildPartial()
        {
            return this.Build();
        }

        public IBuilderLite WeakMergeFrom(CodedInputStream input)
        {
            LiteField.MergeFrom(this.Writable, input);
            return this;
        }

        protected T Get<T>(int number)
        {
            return this.result.Get<T>(number);
        }

        protected bool Has(int number)
        {
            return this.result.Has(number);
        }

        /// <summary>
        /// Sets a field; null is refused, as a protobuf field cannot hold it.
        /// </summary>
        protected TBuilder Set(int number, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            this.Writable.values[number - 1] = value;
            return (TBuilder)this;
        }

        /// <summary>
        /// The repeated field's list, which the caller may change.
        /// </summary>
        protected IList<T> GetList<T>(int number)
        {
            TMessage message = this.Writable;
            return (IList<T>)(message.values[number - 1] ?? (message.values[number - 1] = new PopsicleList<T>()));
        }

        protected TBuilder Add<T>(int number, T value)
        {
            this.GetList<T>(number).Add(value);
            return (TBuilder)this;
        }

        ILiteMessage ILiteBuilder.Writable
        {
            get { return this.Writable; }
        }
    }
}
