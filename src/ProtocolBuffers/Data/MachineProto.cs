namespace ProtocolBuffers.Data {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class MachineProto {
        #region Static variables
        internal static readonly object Descriptor;
        #endregion
        #region Static constructor
        static MachineProto() {
            Descriptor = null;
        }
        #endregion
        /// <summary>
        /// Does nothing: this schema defines no extensions, so the registry is left unchanged.
        /// </summary>
        public static void RegisterAllExtensions(Google.ProtocolBuffers.ExtensionRegistry registry) {
        }
    }
}
