using System;
using System.Globalization;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Number texts for the UI, always in the invariant culture: "1,234,567", "12.34M", "$4.99".
    /// </summary>
    public static class StringFormatHelper
    {
        private const long DefaultNumberThreshold = 10000000L;

        private static readonly string[] ShortSuffixes = { "K", "M", "B", "T" };

        /// <summary>
        /// Thousands separated by commas: 1234567 gives "1,234,567".
        /// </summary>
        public static string FormatComma(long value)
        {
            return value.ToString("N0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rounded to a whole number, then separated by commas: 1234.6 gives "1,235".
        /// </summary>
        public static string FormatComma(double value)
        {
            return value.ToString("N0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Below numberThreshold the full amount with commas, from it on the short form: with the
        /// threshold 10000, 9999 gives "9,999" and 12500 gives "12.5K".
        /// </summary>
        public static string FormatMoneyOverThreshold(long value, long numberThreshold = DefaultNumberThreshold)
        {
            if (value < numberThreshold)
            {
                return FormatComma(value);
            }

            return FormatShortMoney(value);
        }

        /// <summary>
        /// Thousands as K, millions as M, billions as B, trillions as T, with up to two decimals cut
        /// (not rounded) off: 1500 gives "1.5K", 2000000 "2M", 999999 "999.99K". Below 1000 the
        /// plain number.
        /// </summary>
        public static string FormatShortMoney(long value)
        {
            decimal unit = 1;
            string suffix = string.Empty;
            foreach (var shortSuffix in ShortSuffixes)
            {
                if (Math.Abs((decimal)value) < unit * 1000)
                {
                    break;
                }
                unit *= 1000;
                suffix = shortSuffix;
            }

            decimal shortValue = Math.Truncate(value / unit * 100) / 100;
            return shortValue.ToString("0.##", CultureInfo.InvariantCulture) + suffix;
        }

        /// <summary>
        /// Dollars with two decimals: 4.99 gives "$4.99", 10 gives "$10.00".
        /// </summary>
        public static string FormatPriceDollar(double price)
        {
            return "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
