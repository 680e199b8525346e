// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the input that BaseRequestHandler hands to WeakMergeFrom. The wire decoding is done by the
// Google.Protobuf package's CodedInputStream; this class only remembers the last tag read, for
// CheckLastTagWas.
using System.IO;

namespace Google.ProtocolBuffers
{
    public sealed class CodedInputStream
    {
        private readonly Google.Protobuf.CodedInputStream input;
        private uint lastTag;

        private CodedInputStream(byte[] buffer)
        {
            this.input = new Google.Protobuf.CodedInputStream(buffer);
        }

        public static CodedInputStream CreateInstance(byte[] buffer)
        {
            return new CodedInputStream(buffer);
        }

        /// <summary>
        /// Throws unless the last tag read was the given one (0: nothing read yet, or the end of the
        /// input reached).
        /// </summary>
        public void CheckLastTagWas(uint value)
        {
            if (this.lastTag != value)
            {
                throw new InvalidDataException("Protocol message end-group tag did not match expected tag.");
            }
        }

        internal Google.Protobuf.CodedInputStream Input
        {
            get { return this.input; }
        }

        /// <summary>
        /// The next field tag, or 0 at the end of the input.
        /// </summary>
        internal uint ReadTag()
        {
            this.lastTag = this.input.ReadTag();
            return this.lastTag;
        }
    }
}
