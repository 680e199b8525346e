// Working replacement of the BRIRENEX.Common (also known as TMS.Common) library, written from the
// callers: event arguments carrying one value.
using System;

namespace BRIRENEX.Common.EventArguments
{
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T argument)
        {
            this.Argument = argument;
        }

        public T Argument { get; private set; }
    }
}
