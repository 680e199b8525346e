/*
 * Holds one console log entry's message text, stack trace and Unity log type, all assigned once in
 * the constructor.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class ConsoleLogMessage
    {
        public string Message;
        public string StackTrace;
        public LogType Type;

        public ConsoleLogMessage(string message, string stackTrace, LogType type)
        {
            Message = message;
            StackTrace = stackTrace;
            Type = type;
        }
    }
}
