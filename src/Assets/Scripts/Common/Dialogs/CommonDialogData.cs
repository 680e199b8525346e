/*
 * Fixed titles and messages for common error and update dialogs, with a lookup from title to
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Common.Dialogs
{
    public static class CommonDialogData
    {
        /// <summary>
        /// These values are the dictionary keys below, so two titles with the same text would make
        /// the type initializer throw.
        /// </summary>
        public static class DialogTitles
        {
            public const string NoInternetConnectionTitle = "Connection Error";

            public const string PurchaseErrorTitle = "Purchase Failed";

            /// <summary>
            /// The message class has a constant with the same name but different text; the map
            /// pairs the two.
            /// </summary>
            public const string CouldNotConnectToFacebook = "Could not connect to Facebook";

            public const string ForceUpdateVersionTitle = "Update Needed";

            public const string RecommendedUpdateVersionTitle = "Update Available";
        }

        public static class DialogMessages
        {
            public const string NoInternetConnectionMessage = "Please make sure you are connected to the internet or try later";

            public const string PurchaseErrorMessage = "There was a problem with your purchase. Your credit card has not been charged";

            public const string CouldNotConnectToFacebook = "Sorry, something went wrong. Please try again later";

            public const string UpdateVersionMessage = "There's a new version available in the store. Please update to continue having fun!";
        }

        /// <summary>
        /// Keyed by title text. Both update titles map to the same message. The field is public and
        /// mutable, so any caller can change the shared map.
        /// </summary>
        public static Dictionary<string, string> Data = new Dictionary<string, string>
                                                        {
                                                            { DialogTitles.NoInternetConnectionTitle, DialogMessages.NoInternetConnectionMessage },
                                                            { DialogTitles.PurchaseErrorTitle, DialogMessages.PurchaseErrorMessage },
                                                            { DialogTitles.CouldNotConnectToFacebook, DialogMessages.CouldNotConnectToFacebook },
                                                            { DialogTitles.ForceUpdateVersionTitle, DialogMessages.UpdateVersionMessage},
                                                            { DialogTitles.RecommendedUpdateVersionTitle, DialogMessages.UpdateVersionMessage }
                                                        };
    }
}
