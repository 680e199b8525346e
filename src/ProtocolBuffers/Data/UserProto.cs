using pb = global::Google.ProtocolBuffers;
using scg = System.Collections.Generic;
namespace ProtocolBuffers.Data {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class UserProto {
    
    #region Static variables
    internal static readonly object Descriptor;
    #endregion
    static UserProto() {
      // Descriptor stays null, so callers must check it before use.
      Descriptor = null;
    }
    #region Extensions
    /// <summary>
    /// Adds no extensions and leaves the registry unchanged.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
  }
}
