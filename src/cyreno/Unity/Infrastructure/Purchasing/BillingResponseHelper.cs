/*
 * Pulls single fields out of billing responses by parsing the given string with
 * JsonSerializer.CreateDataObj, indexing one key and casting the value to string. The Android
 * helpers read "json", "signature" and "productId", and the iOS helpers read "receipt" and
 * "productId". Each string extractor catches any exception from parsing, lookup or the cast, logs
 * the whole input and returns string.Empty, so callers see failure as an empty string rather than
 * an exception. The restored-flag helper parses plain boolean text instead of JSON.
 */
namespace cyreno.Unity.Infrastructure.Purchasing
{
    using cyreno.Unity.Infrastructure.Core;
    using cyreno.Unity.Infrastructure.Serialization;
    using cyreno.Unity.Infrastructure.Serialization.Json;
    using System;


    /// <summary>
    /// Provides method for data extraction from Billing server response
    /// </summary>
    internal static class BillingResponseHelper
    {
        /// <summary>
        /// Extracts data from json field(need for Android)
        /// </summary>
        /// <param name="billingResponse"></param>
        /// <returns></returns>
        public static string AndroidExtractJson(string billingResponse)
        {
            try
            {
                // Malformed input throws here and lands in the catch below.
                JsonData billingData = JsonSerializer.CreateDataObj(billingResponse);
                var jsonField = (string)billingData["json"];
                return jsonField;
            }
            catch (Exception e)
            {
                Logger.Log("Error occured during json extraction for Android platform: " + billingResponse);
                // Failure is signalled by an empty string, not null, so a caller that checks only
                // for null treats it as a value.
                return string.Empty;
            }
        }
        /// <summary>
        /// Extracts receipt from json field(need for Android)
        /// </summary>
        /// <param name="jsonField"></param>
        /// <returns></returns>
        public static string AndroidExtractReceipt(string jsonField)
        {
            try
            {
                JsonData purchaseData = JsonSerializer.CreateDataObj(jsonField);
                // The "signature" key is what this method returns as the receipt.
                var receipt = (string)purchaseData["signature"];
                return receipt;
            }
            catch (Exception e)
            {
                Logger.Log("Error occured during receipt extraction for Android platform: " + jsonField);
                return string.Empty;
            }
        }



        public static string AndroidExtractProductId(string jsonResponse)
        {
            try
            {
                JsonData billingData = JsonSerializer.CreateDataObj(jsonResponse);
                var productId = (string)billingData["productId"];
                return productId;
            }
            catch (Exception e)
            {

                Logger.Log("Error occured during productId extraction for Android platform: " + jsonResponse);
                return string.Empty;
            }
        }

        public static bool AndrpodExtractIsTransactionRestored(string jsonResponse)
        {

            bool result;
            // TryParse ignores case and surrounding whitespace, and leaves result false on null or
            // unparseable text. So "True" gives true while "1" or "yes" gives false. Its own
            // return value is not needed because false already covers failure.
            bool.TryParse(jsonResponse, out result);
            return result;
        }

        /// <summary>
        /// Extracts data from dictionary(need for iOS)
        /// </summary>
        /// <param name="billingResponse"></param>
        /// <returns></returns>
        public static string iOSExtractReceipt(string billingResponse)
        {
            try
            {
                // The receipt is read from the top level of the response; no inner "json" field is
                // unwrapped first, as AndroidExtractJson does.
                JsonData billingData = JsonSerializer.CreateDataObj(billingResponse);
                var receipt = (string)billingData["receipt"];
                return receipt;
            }
            catch (Exception e)
            {
                Logger.Log("Error occured during receipt extraction for iOS platform: " + billingResponse);
                return string.Empty;
            }
        }



        public static string iOSExtractProductId(string billingResponse)
        {
            try
            {
                // This reads the same key as AndroidExtractProductId, taken from the string passed
                // in.
                JsonData billingData = JsonSerializer.CreateDataObj(billingResponse);
                var productId = (string)billingData["productId"];
                return productId;
            }
            catch (Exception e)
            {
                Logger.Log("Error occured during productId extraction for iOS platform: " + billingResponse);
                return string.Empty;
            }
        }
    }
}
