// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the list behind every repeated field. A builder adds to it; once the builder has built the
// message the list is frozen and any change throws.
using System;
using System.Collections.ObjectModel;

namespace Google.ProtocolBuffers.Collections
{
    internal interface IPopsicleList
    {
        void MakeReadOnly();
    }

    public sealed class PopsicleList<T> : Collection<T>, IPopsicleList
    {
        internal static readonly PopsicleList<T> Empty = new PopsicleList<T> { readOnly = true };

        private bool readOnly;

        void IPopsicleList.MakeReadOnly()
        {
            this.readOnly = true;
        }

        protected override void InsertItem(int index, T item)
        {
            this.CheckWritable(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            this.CheckWritable(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this.CheckWritable(default(T), false);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            this.CheckWritable(default(T), false);
            base.ClearItems();
        }

        private void CheckWritable(T item, bool adding = true)
        {
            if (this.readOnly)
            {
                throw new NotSupportedException("List is read-only");
            }
            if (adding && item == null)
            {
                throw new ArgumentNullException("item");
            }
        }
    }
}
