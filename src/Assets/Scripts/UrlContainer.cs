/*
 * Holds server base addresses, request path names, legal page links and per-platform store and
 * package-list addresses. GetAppStoreUrl and GetPackagesJsonUrl ask Helpers.GetPlatformForProto
 * for the current platform and look it up in a dictionary filled from the private constants. Only
 * ANDROID, IOS and WP8Player have entries, so for any other platform the dictionary indexer throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using Assets.Scripts.Helpers;
using Platform = ProtocolBuffers.Data.Enums.Types.Platform;

namespace Assets.Scripts
{
    public static class UrlContainer
    {
        public const string SandboxUrl = "http://10.0.0.231:8080/VegasSlots/";
        public const string ProductionUrl = "http://sc10.slotsvendor.example:8080/VegasSlots/";
        public const string LocalServerUrl = "http://devhost.example:8080/VegasSlots/";
        public const string CacheRequestUrl = "CacheApi";
        public const string GameRequestUrl = "GameMsg";
        public const string UserRequestUrl = "UserMsg";
        public const string UserBundleRequestUrl = "UserMsgBundle";
        public const string SaleThemeRequestUrl = "Themes";

        public const string TermsOfServiceUrl = "http://slotsvendor.example/termsofservice.php";
        public const string PrivacyPolicyUrl  = "http://slotsvendor.example/privacy.php";

        private const string AndroidStoreUrl = "https://play.google.com/store/apps/details?id=com.example.vegasslots&hl=en";
        private const string AppleStoreUrl = "http://itunes.apple.com/app/idAPP_ID_PLACEHOLDER";
        private const string WindowsPhoneStoreUrl = "";

        private const string AndroidPackagesJsonUrl = "http://slotsclub03.slotsvendor.example/mobile/vegas/packages_android.json";
        private const string IosPackagesJsonUrl = "http://slotsclub03.slotsvendor.example/mobile/vegas/packages_ios.json";

        /// <summary>
        /// Keyed by the protocol Platform enum, built once at type initialization and read only by
        /// GetAppStoreUrl.
        /// </summary>
        private static Dictionary<Platform, string> _storeUrlsDictionary = new Dictionary<Platform, string>
        {
            {
                Platform.ANDROID, AndroidStoreUrl
            },
            {
                Platform.IOS, AppleStoreUrl
            },
            {
                Platform.WP8Player, string.Empty
            }
        };

        /// <summary>
        /// Read only by GetPackagesJsonUrl and has the same three keys as the store dictionary.
        /// </summary>
        private static Dictionary<Platform, string> _packageJsonUrlsDictionary = new Dictionary<Platform, string>
        {
            {
                Platform.ANDROID, AndroidPackagesJsonUrl
            },
            {
                Platform.IOS, IosPackagesJsonUrl
            },
            {
                Platform.WP8Player, string.Empty
            }
        };

        /// <summary>
        /// Resolves the platform on each call instead of caching it.
        /// </summary>
        public static string GetAppStoreUrl()
        {
            var platform = Helpers.Helpers.GetPlatformForProto();
            return _storeUrlsDictionary[platform];
        }

        public static string GetPackagesJsonUrl()
        {
            var platform = Helpers.Helpers.GetPlatformForProto();
            return _packageJsonUrlsDictionary[platform];
        }
    }
}
