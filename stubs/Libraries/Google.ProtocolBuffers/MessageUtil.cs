// Working replacement of the Google.ProtocolBuffers (protobuf-csharp-port) runtime, written from the
// callers: MessageUtil.GetDefaultMessage, which BaseRequestHandler uses to get the default instance
// of the response type it is asked to parse.
using System;
using System.Reflection;

namespace Google.ProtocolBuffers
{
    public static class MessageUtil
    {
        /// <summary>
        /// The value of the type's public static DefaultInstance property.
        /// </summary>
        public static IMessageLite GetDefaultMessage(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            PropertyInfo property = type.GetProperty("DefaultInstance",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            IMessageLite message = property == null ? null : property.GetValue(null, null) as IMessageLite;
            if (message == null)
            {
                throw new ArgumentException(String.Format("No public static DefaultInstance message on type {0}", type.FullName));
            }
            return message;
        }
    }
}
