using pb = global::Google.ProtocolBuffers;

namespace ProtocolBuffers.Data {
  #region Messages

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class TournamentProto {
    #region Static variables

    /// <summary>
    /// Always null; it is set only once, in the static constructor.
    /// </summary>
    internal static readonly object Descriptor;

    static TournamentProto() {
      Descriptor = null;
    }
    #endregion
    #region Extensions

    /// <summary>
    /// Adds nothing, because this schema defines no extensions; the registry stays unchanged.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
  }
  #endregion
}
