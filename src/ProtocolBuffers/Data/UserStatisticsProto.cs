using pb = global::Google.ProtocolBuffers;

namespace ProtocolBuffers.Data
{

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class UserStatisticsProto {
    #region Static variables
    internal static readonly object Descriptor;
    #endregion
    #region Extensions
    /// <summary>
    /// Adds nothing and never reads registry, so null is accepted.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    #region Static constructor
    static UserStatisticsProto() {
      // Readonly and assigned only here, so Descriptor is always null.
      Descriptor = null;
    }
    #endregion
  }

  #region Messages
  #endregion
  
  #region Services
  #endregion
  #region Generated extensions
  #endregion
}
