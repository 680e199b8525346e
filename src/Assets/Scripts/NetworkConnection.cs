/*
 * Estimates the server clock from the last reported server time plus a stopwatch started when it
 * was set. It also checks connectivity through an Android Java helper.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace Assets.Scripts
{
    public static class NetworkConnection
    {
        private static DateTime _lastServerTime;

        private static Stopwatch _stopwatch;

        /// <summary>
        /// Set to T and read 90 s later, this returns T + 90 s. Before any SetServerTime call it
        /// returns DateTime.MinValue.
        /// </summary>
        public static DateTime CurrentServerTime
        {
            get
            {
                if (_lastServerTime != DateTime.MinValue && _stopwatch != null)
                {
                    return _lastServerTime + _stopwatch.Elapsed;
                }
                return DateTime.MinValue;
            }
        }

        public static bool CheckConnection()
        {
            AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            return new AndroidJavaClass("com.connectioncheck.ConnectionCheckClass").CallStatic<bool>("isConnectedToNetwork", new object[] { currentActivity });
        }

        /// <summary>
        /// Each call replaces the stopwatch, so elapsed time counts from the latest reply.
        /// </summary>
        public static void SetServerTime(DateTime serverTime)
        {
            _stopwatch = new Stopwatch();
            _lastServerTime = serverTime;
            _stopwatch.Start();
        }
    }
}
