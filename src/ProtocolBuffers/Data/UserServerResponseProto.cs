using pb = global::Google.ProtocolBuffers;

namespace ProtocolBuffers.Data {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class UserServerResponseProto {
    /// <summary>
    /// Always null once the static constructor has run.
    /// </summary>
    internal static readonly object Descriptor;
    static UserServerResponseProto() {
      Descriptor = null;
    }
    /// <summary>
    /// Adds nothing, so the registry passed in is left unchanged.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
  }
}
