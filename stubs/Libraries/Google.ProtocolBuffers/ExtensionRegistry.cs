// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: the registry type named by the RegisterAllExtensions signatures of the ProtocolBuffers.Data
// descriptor classes. The project's messages define no extensions, so it holds nothing.

namespace Google.ProtocolBuffers
{
    public sealed class ExtensionRegistry
    {
    }
}
