/*
 * Holds the key strings for Unity PlayerPrefs storage, so readers and writers agree on one
 * spelling. WebPages checks UserDataKey with PlayerPrefs.HasKey. LastSyncedUserKey's value is
 * "LastSyncedGuestUser", and AppLocalData has no Key suffix, so match on the values.
 */
namespace Assets.Scripts
{
    public static class PlayerPrefsKeys
    {
        public const string TournamentsKey = "Tournaments";
        public const string UserDataKey = "UserData";
        public const string FacebookUserDataKey = "FacebookUserData";
        public const string LastSyncedUserKey = "LastSyncedGuestUser";
        public const string LastSyncedFacebookUserKey = "LastSyncedFacebookUser";
        public const string GamePropertiesKey = "GameProperties";
        public const string CurrentUserTypeKey = "CurrentUserType";
        public const string UserLikedUsKey = "UserLikedUs";
        public const string JackpotsKey = "Jackpots";
        public const string AppLocalData = "AppLocalData";
    }
}
