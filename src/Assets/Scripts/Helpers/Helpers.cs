/*
 * Static utilities used across the game. They cover time and date formatting and parsing, relative
 * "ago" strings, random uppercase ids, MD5 hex hashing, English ordinal suffixes, a default UI
 * color block, mapping the running platform to protobuf platform and store enums, branching on
 * network connectivity and version parsing with a fallback. The methods keep no state and do not
 * depend on each other, except that the two MD5 methods share GetMd5HashInternal.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Managers;
using JetBrains.Annotations;
using ProtocolBuffers.Data;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Extensions;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Helpers
{
    public static class Helpers
    {
        // Constant fields

        private const string TimeFormat = "HH:mm:ss";
        private const string DateTimeProtoFormat = "yyyy-MM-dd HH:mm:ss.SSS";

        // Public Methods

        public static string FormatTime(TimeSpan time)
        {
            // The span becomes a DateTime built from its ticks, so only the time of day is shown
            // and whole days drop out. For example, 26h 3m 4s gives "02:03:04", and zero or
            // negative spans give "00:00:00".
            DateTime dateTime;
            if (time.TotalSeconds > 0)
            {
                dateTime = new DateTime(time.Ticks);
            }
            else
            {
                dateTime = new DateTime(0);
            }

            return dateTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns size uppercase letters. Zero or a negative size returns an empty string.
        /// </summary>
        public static string RandomString(int size)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < size; i++)
            {
                // Maps Random.value onto character codes from 65 to 90. For example, 0.5 gives
                // 26*0.5+65 = 78, 'N'; 1.0 gives 'Z'.
                char ch = Convert.ToChar(Convert.ToInt32(Math.Min(Math.Floor(26*UnityEngine.Random.value + 65), 90)));
                builder.Append(ch);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Zero counts as ended, as does any negative span.
        /// </summary>
        public static bool HasTimeEnded(TimeSpan time)
        {
            if (time.TotalSeconds <= 0)
            {
                return true;
            }

            return false;
        }

        public static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// A null or empty input throws before parsing. Other text is parsed with invariant
        /// culture, and DateTime.Parse throws FormatException on input it cannot read.
        /// </summary>
        public static DateTime ConvertDateTime(string date)
        {
            if (date.IsNullOrEmpty())
            {
                throw new Exception("[Helpers.ConvertDateTime] Date string is null or empty");
            }

            return DateTime.Parse(date, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reports only the largest non-zero unit. For example, 2 days 5 hours gives "2 days ago".
        /// A future date makes every component negative, so it falls through to "0 seconds ago".
        /// </summary>
        public static string GetTimePassedString(DateTime oldDate)
        {
            DateTime now = DateTime.Now;
            var timePassed = now - oldDate;

            if (timePassed.Days > 0)
            {
                return timePassed.Days + " days ago";
            }
            if (timePassed.Hours > 0)
            {
                return timePassed.Hours + " hours ago";
            }
            if (timePassed.Minutes > 0)
            {
                return timePassed.Minutes + " minutes ago";
            }
            if (timePassed.Seconds > 0)
            {
                return timePassed.Seconds + " seconds ago";
            }
            return "0 seconds ago";
        }

        /// <summary>
        /// Zero-pads each field: four digits for the year, two for month through second, and three
        /// for milliseconds. Hour 9, minute 4 and millisecond 7 appear as "09", "04" and "007".
        /// </summary>
        public static string ConvertDateTime(DateTime date)
        {
            return string.Format("{0}-{1}-{2} {3}:{4}:{5}.{6}", date.Year.ToString("D4"), date.Month.ToString("D2"),
                date.Day.ToString("D2"), date.Hour.ToString("D2"), date.Minute.ToString("D2"), date.Second.ToString("D2"),
                date.Millisecond.ToString("D3"));
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and returns 32 lowercase hex characters. The
        /// provider is disposed when the using block ends.
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            string hashString = string.Empty;
            using (MD5 md5Hash = new MD5CryptoServiceProvider())
            {
                hashString = GetMd5HashInternal(md5Hash, input);
            }

            return hashString;
        }

        /// <summary>
        /// Each of the 16 digest bytes becomes two lowercase hex digits.
        /// </summary>
        private static string GetMd5HashInternal(MD5 md5Hash, string input)
        {
            var data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            var sBuilder = new StringBuilder();
            for (var i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// The caller supplies the MD5 instance and remains responsible for it. The ordinal
        /// ignore-case comparison lets an uppercase hex hash match.
        /// </summary>
        public static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            var hashOfInput = GetMd5HashInternal(md5Hash, input);

            // Compare the hash of the string to the given hash.
            StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;
            if (stringComparer.Compare(hashOfInput, hash) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a new block on each call. Highlighted is near white, pressed and disabled are
        /// grey, and disabled has alpha 128 of 255, roughly half transparent.
        /// </summary>
        public static UnityEngine.UI.ColorBlock GetDefaultColorBlock()
        {
            return new UnityEngine.UI.ColorBlock
            {
                normalColor = Color.white,
                highlightedColor = new Color32(254, 254, 254, byte.MaxValue),
                pressedColor = new Color32(200, 200, 200, byte.MaxValue),
                disabledColor = new Color32(200, 200, 200, 128),
                colorMultiplier = 1.0f,
                fadeDuration = 0.1f
            };
        }

        /// <summary>
        /// A negative number leaves a negative remainder that matches no case and keeps "th", so -1
        /// gives "-1th". With caps, the whole string is uppercased, for example "1ST".
        /// </summary>
        public static string GetNumberdText(int number, bool caps = false)
        {
            // A last digit of 1, 2 or 3 changes the suffix, except after a tens digit of 1 (11th,
            // 12th, 13th). Every other value keeps "th".
            var text = number.ToString() + "th";
            switch (number % 100 >= 11 && number % 100 <= 13 ? 0 : number % 10)
            {
                case 1:
                    text = number.ToString() + "st";
                    break;
                case 2:
                    text = number.ToString() + "nd";
                    break;
                case 3:
                    text = number.ToString() + "rd";
                    break;
                case 4:
                    text = number.ToString() + "th";
                    break;
                case 5:
                    text = number.ToString() + "th";
                    break;
                case 6:
                    text = number.ToString() + "th";
                    break;
                case 7:
                    text = number.ToString() + "th";
                    break;
                case 8:
                    text = number.ToString() + "th";
                    break;
                case 9:
                    text = number.ToString() + "th";
                    break;
                case 10:
                    text = number.ToString() + "th";
                    break;
            }
            if (caps)
            {
                text = text.ToUpper();
            }

            return text;
        }

        /// <summary>
        /// Any platform not listed, including the editor, maps to ANDROID.
        /// </summary>
        public static Enums.Types.Platform GetPlatformForProto()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Enums.Types.Platform.ANDROID;
                case RuntimePlatform.IPhonePlayer:
                    return Enums.Types.Platform.IOS;
                case RuntimePlatform.WP8Player:
                    return Enums.Types.Platform.WP8Player;
                default:
                    return Enums.Types.Platform.ANDROID; 
            }
        }

        /// <summary>
        /// Any platform not listed, including the editor, maps to GOOGLEPLAY.
        /// </summary>
        public static Purchase.Types.Store GetStoreForProto()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Purchase.Types.Store.GOOGLEPLAY;
                case RuntimePlatform.IPhonePlayer:
                    return Purchase.Types.Store.APPLE;
                case RuntimePlatform.WP8Player:
                    return Purchase.Types.Store.WINDOWS;
                default:
                    return Purchase.Types.Store.GOOGLEPLAY;

            }
        }

        /// <summary>
        /// Checks the connection once and then runs exactly one of the two callbacks synchronously
        /// on the caller's thread.
        /// </summary>
        public static void VerifyConnectivity(Action onSuccessAction, Action onErrorAction)
        {
            bool isConnected = NetworkConnection.CheckConnection();

            if (isConnected)
            {
                onSuccessAction();
                return;
            }
            onErrorAction();
        }

        /// <summary>
        /// True in development builds and in the editor, as reported by Debug.isDebugBuild.
        /// </summary>
        public static bool IsAdmin()
        {
            if (Debug.isDebugBuild)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Version requires at least major.minor, so null, "1" or non-numeric text throw and become
        /// 1.0.
        /// </summary>
        public static Version ParseVersionWithFallback(string versionString)
        {
            try
            {
                return new Version(versionString);
            }
            catch
            {
                return new Version("1.0");
            }
        }
    }
}
