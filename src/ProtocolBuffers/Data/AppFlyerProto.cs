/*
 * Holds a Descriptor field that the static constructor sets to null, and a RegisterAllExtensions
 * method that adds nothing to the registry.
 */
using System.Diagnostics;
using Google.ProtocolBuffers;

namespace ProtocolBuffers.Data
{
    [DebuggerNonUserCode]
    public static class AppFlyerProto
    {
        internal static readonly object Descriptor;

        static AppFlyerProto()
        {
            Descriptor = null;
        }

        public static void RegisterAllExtensions(ExtensionRegistry registry)
        {
        }
    }
}
