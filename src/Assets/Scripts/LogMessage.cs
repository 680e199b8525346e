/*
 * Sends a log line to different outputs by severity. Debug goes only to the Unity console. Info
 * also reaches Crashlytics and the support breadcrumb trail. Warning and Error go to the console,
 * Crashlytics and Helpshift's log. Caught exceptions are formatted into one line and logged as
 * warnings to the console and Helpshift.
 */
using UnityEngine;
using Assets.Scripts.Infra;
using Fabric.Crashlytics;
using Assets.Scripts.Managers;
using Helpshift;

namespace Assets.Scripts {
    public static class LogMessage {
        public enum LogType {
            Debug,
            Info,
            Warning,
            Error
        }

        public static void Log(string log, LogType type = LogType.Debug) {
            switch (type) {
                case LogType.Debug:
                    // isDebugBuild is tested first, so release builds never touch
                    // GameProperties.Instance and always drop Debug messages.
                    if (Debug.isDebugBuild && GameProperties.Instance.Settings.PrintDebugLogs) {
                        Debug.Log(log);
                    }
                    break;
                case LogType.Info:
                    Debug.Log(log);
                    Crashlytics.Log(log);
                    GameManager.Instance.Support.LeaveBreadCrumb(log);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(log);
                    Crashlytics.Log(log);
                    HelpshiftLog.w("CustomLog", log);
                    break;
                case LogType.Error:
                    Debug.LogError(log);
                    Crashlytics.Log(log);
                    HelpshiftLog.e("CustomLog", log);
                    break;
                default:
                    break;
            }
        }

        public static void LogCaughtException(string message, string stackTraceString) {
            // Example: message "x" and trace "t" give "Caught exception: [x]. Stack trace: t".
            var completeMessage = string.Format("Caught exception: [{0}]. Stack trace: {1}", message, stackTraceString);
            Debug.LogWarning(completeMessage);
            HelpshiftLog.w("CaughtException", completeMessage);
        }
    }
}
