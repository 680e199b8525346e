// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the untyped views of a message and its builder, through which BaseRequestHandler parses a
// response of any type and the JSON reader and writer reach every message.

namespace Google.ProtocolBuffers
{
    public interface IMessageLite
    {
        /// <summary>
        /// The message in the protobuf wire format.
        /// </summary>
        byte[] ToByteArray();

        /// <summary>
        /// A new, empty builder of this message's type.
        /// </summary>
        IBuilderLite WeakCreateBuilderForType();
    }

    public interface IBuilderLite
    {
        /// <summary>
        /// Reads fields from the wire format until the end of the input and merges them in: scalars
        /// replace, repeated fields append, message fields merge.
        /// </summary>
        IBuilderLite WeakMergeFrom(CodedInputStream input);

        /// <summary>
        /// The message built so far (every field is optional, so nothing is checked).
        /// </summary>
        IMessageLite WeakBuildPartial();
    }
}
