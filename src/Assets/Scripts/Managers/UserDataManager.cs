/*
 * Keeps the single in-memory player record, a protocol buffer builder, and stores it as JSON in
 * PlayerPrefs under guest or Facebook keys. The User property loads lazily. The first read runs
 * Load, which reads stored data or generates a new user. OnLoad then rebuilds level progress from
 * experience and registers the user id with outside services. A snapshot of the last synced record
 * backs IsDirty, which compares it with the live builder. Bet steps, bonus timers and level-up
 * rewards come from the record plus game data read from GameProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using ProtocolBuffers.Data;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Serialization;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Common.Dialogs;
using Assets.Dialogs.LevelupDialog.Scripts;
using Assets.Scripts.Analytics;

namespace Assets.Scripts.Managers
{
    public class UserDataManager : GenericSingleton<UserDataManager>
    {
        /// <summary>
        /// Appended to Uid before hashing in SessionId.
        /// </summary>
        private const string SecretKey = "SECRET_KEY_PLACEHOLDER"; 
        /// <summary>
        /// Snapshot of the record as last synced. It is set in OnLoad (from stored data when
        /// present) and in Clean, and IsDirty compares it with User.
        /// </summary>
        private User _lastSyncedUser;
        /// <summary>
        /// Live record; null until the first read of User triggers Load.
        /// </summary>
        private User.Builder _user;
        private string _currentUserKey;
        private Sprite _userDefaultProfilePicture;

        /// <summary>
        /// Index into BetSteps, chosen by GetDefaultBetIndex only the first time SetBetSteps runs.
        /// </summary>
        public int CurrentBetIndex = 0;
        public int[] BetSteps;

        /// <summary>
        /// Derived from User.Xp by UpdateUserProgression. CurrentLevelMinExp is the total
        /// experience at which Level began, and NextLevelMinExp is where the next level begins.
        /// </summary>
        public int Level;
        public double CurrentLevelMinExp = 0;
        public double NextLevelMinExp = 0;

        /// <summary>
        /// True when the live record differs from the snapshot in any field except LastUpdateTime,
        /// AppsflyerId and GuestId, which are copied onto a copy of the snapshot before the
        /// compare. Reading it writes an empty string into any of those three fields that is unset
        /// on User, so the property changes the live builder.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                User.Builder lastSyncedUser = _lastSyncedUser.ToBuilder();

                // The field is filled first so that both sides then carry it, and presence alone
                // does not show as a difference.
                if(!User.HasLastUpdateTime)
                    User.LastUpdateTime = String.Empty;

                lastSyncedUser.LastUpdateTime = User.LastUpdateTime;

                if(!User.HasAppsflyerId)
                    User.AppsflyerId = String.Empty;
                
                lastSyncedUser.AppsflyerId = User.AppsflyerId;

                if(!User.HasGuestId)
                    User.GuestId = String.Empty;

                lastSyncedUser.GuestId = User.GuestId;

                return !lastSyncedUser.Build().Equals(User.Build());
            }
        }

        /// <summary>
        /// Marks the current record as synced. The snapshot is replaced and also stored under the
        /// guest snapshot key that OnLoad reads back.
        /// </summary>
        public void Clean()
        {
            _lastSyncedUser = User.Build();
            SetLocalUserData("LastSyncedGuestUser", User);
        }

        /// <summary>
        /// Swaps in a new builder seeded from the given message and recomputes progression from the
        /// cached Level, restarting at level 1 if the new experience is below CurrentLevelMinExp.
        /// The snapshot and storage are left alone.
        /// </summary>
        public void UpdateUserData(User userData)
        {
            User = new User.Builder(userData);
            UpdateUserProgression(Level, CurrentLevelMinExp);
        }

        public User.Builder User
        {
            get
            {
                // GenerateNewUser sets _user before anything reads User, which keeps this from
                // entering Load a second time.
                if(_user == null)
                    Load();
                
                return _user;
            }

            set
            {
                _user = value;
            }
        }

        private string SessionId
        {
            get
            {
                // Read by GenerateNewUser to fill Sid.
                return Helpers.Helpers.GetMd5Hash(User.Uid + SecretKey);
            }
        }
        private string CurrentUserKey
        {
            get
            {
                // Read from PlayerPrefs once and then cached. When nothing is stored, guest
                // storage is chosen and written back so later sessions agree.
                if (String.IsNullOrEmpty(_currentUserKey))
                {
                    if (PlayerPrefs.HasKey("CurrentUserType"))
                        _currentUserKey = PlayerPrefs.GetString("CurrentUserType");
                    else
                    {
                        _currentUserKey = "UserData";
                        PlayerPrefs.SetString("CurrentUserType", _currentUserKey);
                    }
                }

                return _currentUserKey;
            }
            set
            {
                _currentUserKey = value;
                PlayerPrefs.SetString("CurrentUserType", _currentUserKey);
            }
        }

        public Sprite UserProfilePicture
        {
            get
            {
                // The Facebook picture wins whenever present. Otherwise the default sprite is
                // loaded from Resources on first need and reused.
                if(FacebookHelper.Instance.ProfilePicture != null)
                    return FacebookHelper.Instance.ProfilePicture;
                else
                {
                    if(_userDefaultProfilePicture == null)
                        _userDefaultProfilePicture = Resources.Load<Sprite>("Sprites/default_profile");

                    return _userDefaultProfilePicture;
                }
            }
        }

        public bool IsGuest
        {
            get
            {
                // Any stored key other than UserData reads as not guest.
                return CurrentUserKey == "UserData";
            }
            set
            {
                if(value)
                    CurrentUserKey = "UserData";
                else
                    CurrentUserKey = "FacebookUserData";
            }
        }

        public int CurrentBet
        {
            get
            {
                // Zero when steps are unset or the index runs past the end, for example after
                // SetBetSteps swapped in a shorter array.
                if(BetSteps == null || BetSteps.Length <= CurrentBetIndex)
                    return 0;
                
                return BetSteps[CurrentBetIndex];
            }
        }

        /// <summary>
        /// Takes the largest step not above a twentieth of the credits, or the saved bet's closest
        /// step when the saved bet is higher. The saved bet is compared only with that credit-based
        /// bet, not with the credits. Example: 10000 credits and steps {100, 250, 500, 1000} give
        /// target 500 and bet 500; a saved bet of 1000 raises it to 1000, index 3.
        /// </summary>
        private int GetDefaultBetIndex()
        {
            // First, we default to what the user credit based calculations tell us.
            if (User.Credits.Equals(0))
                return 0;

            int targetBet = (int)User.Credits / 20;
            int defaultBet = GetClosestBetValue(targetBet);

            // Then, we check if the saved bet is available for this user.
            int savedBet = GenericSingleton<LocalSettingsManager>.Instance.LocalData.UserCurrentSavedBet;
            if(savedBet > defaultBet)
                defaultBet = GetClosestBetValue(savedBet);

            // IndexOf gives -1 when no step matched and defaultBet stayed 0, so the index falls
            // back to 0.
            int defaultIndex = BetSteps.ToList().IndexOf(defaultBet);
            return defaultIndex != -1 ? defaultIndex : 0;
        }

        /// <summary>
        /// Largest step at or below the target, or 0 if every step is higher. The steps need not be
        /// sorted, since Max is taken.
        /// </summary>
        private int GetClosestBetValue(int targetBet)
        {
            var availableBets = BetSteps.Where(bet => bet <= targetBet).ToList();
            return availableBets.Count != 0 ? availableBets.Max() : 0;
        }

        public int GetLevelupBonus()
        {
            return GetLevelupBonus(Level);
        }

        /// <summary>
        /// SyncUserExperience pays this for each level passed, using the progression entry that
        /// covers that level.
        /// </summary>
        public int GetLevelupBonus(int level)
        {
            ProgressionData levelData = GetLevelDataByUserLevel(level);
            return CalculateLevelupBonus(level, levelData);
        }

        /// <summary>
        /// Only the first call picks a default index from credits. Later calls keep CurrentBetIndex
        /// as it is, even if it now points past the new array.
        /// </summary>
        public void SetBetSteps(int[] steps)
        {
            bool isFirstSetting = BetSteps == null;
            BetSteps = steps;

            // If we are setting for the first time, then we should compute the default bet index.
            if (isFirstSetting)
                CurrentBetIndex = GetDefaultBetIndex();
        }

        public bool IsDailyBonusReady()
        {
            return Helpers.Helpers.HasTimeEnded(GetDailyBonusRemainingTime());
        }

        /// <summary>
        /// The remaining time is shifted by another 24 hours, so this tests the last collect time
        /// plus 48 hours against now. Collected 30 hours ago: remaining is -6h, and after the shift
        /// it is +18h.
        /// </summary>
        public bool IsDailyBonusExpired()
        {
            TimeSpan remainingTime = GetDailyBonusRemainingTime();
            remainingTime = remainingTime + TimeSpan.FromHours(24);
            return Helpers.Helpers.HasTimeEnded(remainingTime);
        }

        public TimeSpan GetDailyBonusRemainingTime()
        {
            // Last collect time plus 24 hours minus now, which turns negative once the wait is
            // over. Collected 20 hours ago: 4 hours remain.
            return 
                Helpers.Helpers.ConvertDateTime(User.LastDailyBonusCollectTime) + 
                    TimeSpan.FromHours(24) - 
                        Helpers.Helpers.GetCurrentTime();
        }

        public bool IsHourlyBonusReady()
        {
            return Helpers.Helpers.HasTimeEnded(GetHourlyBonusRemainingTime());

        }

        public TimeSpan GetHourlyBonusRemainingTime()
        {
            // The interval is read, in hours, from the game data in GameProperties.
            BonusData bonusData = GenericSingleton<GameProperties>.Instance.GameData.Bonus;
            return 
                Helpers.Helpers.ConvertDateTime(User.LastHourlyBonusCollectTime) + 
                    TimeSpan.FromHours(bonusData.HourlyBonusInterval) - 
                        Helpers.Helpers.GetCurrentTime();
        }

        /// <summary>
        /// Last collect minus now, so a past collect time yields a negative span. Collected 2 hours
        /// ago: -2 hours.
        /// </summary>
        public TimeSpan GetHourlyBonusPassedTime()
        {
            return 
                Helpers.Helpers.ConvertDateTime(User.LastHourlyBonusCollectTime) - 
                        Helpers.Helpers.GetCurrentTime();
        }

        /// <summary>
        /// Same sign convention as GetHourlyBonusPassedTime.
        /// </summary>
        public TimeSpan GetDailyBonusPassedTime()
        {
            return 
                Helpers.Helpers.ConvertDateTime(User.LastDailyBonusCollectTime) - 
                        Helpers.Helpers.GetCurrentTime();
        }


        public void ResetDailyBonusTime()
        {
            // Stores now, in the record's string form, as the daily collect time.
            User.LastDailyBonusCollectTime = Helpers.Helpers.ConvertDateTime(Helpers.Helpers.GetCurrentTime());
        }

        public void ResetDailyBonusAmount()
        {
            User.NextDailyBonusAmount = 0;
        }

        /// <summary>
        /// Sets the hourly collect time to now, or to now plus the offset when one is given, and
        /// refills the next amount from game data. A negative offset brings the bonus forward: with
        /// a 3-hour interval and an offset of -1 hour, it is ready 2 hours from now.
        /// </summary>
        public void ResetHourlyBonusTime(TimeSpan offset = default(TimeSpan))
        {
            DateTime currentTime = Helpers.Helpers.GetCurrentTime();
            User.LastHourlyBonusCollectTime = Helpers.Helpers.ConvertDateTime(currentTime);
            if (offset != default(TimeSpan))
                User.LastHourlyBonusCollectTime = Helpers.Helpers.ConvertDateTime(currentTime.Add(offset));
            
            User.NextHourlyBonusAmount = GenericSingleton<GameProperties>.Instance.GameData.Bonus.HourlyBonusAmount;
        }

        /// <summary>
        /// Here the level-up check defaults to off, unlike a direct call to SyncUserExperience.
        /// </summary>
        public void Sync(bool levelUpCheck = false)
        {
            SyncUserMoney();
            SyncUserExperience(levelUpCheck);
        }

        public void SyncUserMoney()
        {
            GameManager.Instance.TopBar.UpdateTopbarMoney(User.Credits);
        }

        /// <summary>
        /// Recomputes progression from experience. When levelUpCheck is on and the level rose, it
        /// pays one bonus per level passed, saves, requests a LEVELUP sync, shows the dialog and
        /// sends analytics. Going from level 3 to 5 pays GetLevelupBonus(3) + GetLevelupBonus(4).
        /// </summary>
        public void SyncUserExperience(bool levelUpCheck = true)
        {
            int lastUserLevel = Level;
            UpdateUserProgression(Level, CurrentLevelMinExp);

            if (levelUpCheck && Level > lastUserLevel)
            {
                int levelUpBonus = 0;
                for (int i = lastUserLevel; i < Level; i++)
                {
                    levelUpBonus += GetLevelupBonus(i);
                }

                GenericSingleton<MoneySyncManager>.Instance.AddBalance(levelUpBonus);
                Save();
                GenericSingleton<SyncManager>.Instance.Sync(UserMessage.Types.Reason.LEVELUP);

                GameManager.Instance.TopBar.UpdateUserLevel();

                DialogManager.Instance.ShowNewDialog(new LevelupOpenDialogPayload(DialogPriority.High, Level, levelUpBonus));

                AnalyticsManager.Instance.SendEvent("AchievedLevel", 
                    1f, 
                    true, 
                    true, 
                    AnalyticsManager.Instance.GetAchievedLevelEventData(levelUpBonus));

                AnalyticsManager.Instance.SendEvent("BonusCollected", 
                    1f, 
                    true, 
                    true, 
                    AnalyticsManager.Instance.GetBonusEventData("levelup", levelUpBonus));
            }

            // The top bar is refreshed on every call, whether or not a level was gained.
            GameManager.Instance.TopBar.UpdateTopbarExperience();
            GameManager.Instance.TopBar.UpdateUserLevel();
        }

        /// <summary>
        /// Always writes to the guest key UserData, whatever CurrentUserKey holds. Load moves
        /// Facebook data into that key, so it is the key read back. With updateServer, a sync with
        /// reason OTHER follows.
        /// </summary>
        public void Save(bool updateServer = false)
        {
            SetLocalUserData("UserData", User);

            if (updateServer)
                GenericSingleton<SyncManager>.Instance.Sync(UserMessage.Types.Reason.OTHER);
        }

        public void Load()
        {
            // Facebook data, when active and stored, is moved into the guest keys and its own keys
            // are deleted, so later loads take the UserData path. With no stored data, a new user
            // is generated.
            if (CurrentUserKey == "FacebookUserData" && PlayerPrefs.HasKey("FacebookUserData"))
            {
                LogMessage.Log("Loading local FB user...", LogMessage.LogType.Info);
                _user = GetLocalUserData("FacebookUserData");
                _lastSyncedUser = GetLocalUserData("LastSyncedFacebookUser").Build();
                SetLocalUserData("UserData", _user);
                SetLocalUserData("LastSyncedGuestUser", _lastSyncedUser.ToBuilder());

                PlayerPrefs.DeleteKey("FacebookUserData");
                PlayerPrefs.DeleteKey("LastSyncedFacebookUser");
            }
            else if(PlayerPrefs.HasKey("UserData"))
            {
                LogMessage.Log("Loading local user...", LogMessage.LogType.Info);
                _user = GetLocalUserData("UserData");
            }
            else
                GenerateNewUser();

            OnLoad();
        }

        private void OnLoad()
        {
            // Cleared here; it is filled again from the AppsFlyer wrapper at the end of OnLoad.
            User.AppsflyerId = String.Empty;

            // Progression is rebuilt from level 1 up to the stored experience.
            UpdateUserProgression(1, 0);

            // Without a stored snapshot the freshly loaded record counts as synced, so IsDirty
            // starts false.
            _lastSyncedUser = User.Build();
            if (PlayerPrefs.HasKey("LastSyncedGuestUser"))
                _lastSyncedUser = GetLocalUserData("LastSyncedGuestUser").Build();

            // The user id is registered with each outside service on every load, including after a
            // Facebook login.
            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(User.Uid);

            Fabric.Crashlytics.Crashlytics.SetKeyValue("IsAdmin", Helpers.Helpers.IsAdmin().ToString());

            GameManager.Instance.Appoxee.SetUserId(User.Uid);

            AppsFlyerWrapper.Init(User.Uid);

            // Init runs first with the user id; the id is then read from the wrapper and stored.
            User.AppsflyerId = AppsFlyerWrapper.GetAppsflyerId();

            Mixpanel.DistinctID = User.Uid;
            Mixpanel.SendEvent("$create_alias", new Dictionary<string, object>() {{"alias", User.Uid}});

            GameManager.Instance.Support.Login(User.Uid);
        }

        /// <summary>
        /// Links the record to the signed-in Facebook account. An unlinked record takes the token's
        /// user id, and a record linked to another account is replaced by a new user before
        /// linking. A matching account changes nothing. OnLoad runs in every case.
        /// </summary>
        public void OnFacebookLogin()
        {
            if (String.IsNullOrEmpty(User.FbId))
            {
                LogMessage.Log("Updating FB id", LogMessage.LogType.Info);
                User.FbId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
                SetLocalUserData("UserData", User);
            }
            else if (User.FbId != Facebook.Unity.AccessToken.CurrentAccessToken.UserId)
            {
                LogMessage.Log("User switched FB account, generating new user", LogMessage.LogType.Info);
         
                // Gives a fresh Uid and GuestId. The snapshot is not reset here; OnLoad reloads it
                // from the stored guest snapshot if one exists.
                GenerateNewUser();
                User.FbId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
                SetLocalUserData("UserData", User);
            }
            OnLoad();
        }

        public bool IsFTD()
        {
            // True when the record shows no lifetime purchases.
            return User.Statistics.LifeTimePurchaseCount == 0;
        }

        public string GetSyncDataString()
        {
            string debugInfo = String.Empty;
            debugInfo += string.Format("{0}: {1}", "Sync Number", User.SyncNumber);
            // Reading IsDirty here also fills its three ignored fields on User.
            debugInfo += Environment.NewLine + string.Format("{0}: {1}", "IsDirty", IsDirty);
            debugInfo += Environment.NewLine + string.Format("{0}: {1}", "IsSyncPending", GenericSingleton<SyncManager>.Instance.IsSyncPending);

            return debugInfo;
        }

        /// <summary>
        /// Parses the JSON stored under dataKey into a new builder.
        /// </summary>
        public User.Builder GetLocalUserData(string dataKey)
        {
            string json =  PlayerPrefs.GetString(dataKey);
            JsonFormatReader jsonFormatReader = JsonFormatReader.CreateInstance(json);
            User.Builder result = ProtocolBuffers.Data.User.CreateBuilder();

            jsonFormatReader.Merge(result);

            return result;
        }

        private void GenerateNewUser()
        {
            LogMessage.Log("Generating default user...", LogMessage.LogType.Info);

            // _user is set before SessionId is read, because SessionId reads User and an unset
            // _user would start Load again.
            _user = GetDefaultUserData();

            // Uid and GuestId start as the same new GUID.
            _user.GuestId = _user.Uid = Guid.NewGuid().ToString();
            _user.Sid = SessionId;

            // The hourly timer starts now, so a new user waits one full interval for the first
            // hourly bonus.
            ResetHourlyBonusTime();
            _user.NextHourlyBonusAmount = GenericSingleton<GameProperties>.Instance.GameData.Bonus.HourlyBonusAmount;
        }

        private User.Builder GetDefaultUserData()
        {
            // Time fields hold the string form of a default DateTime. GenerateNewUser replaces the
            // hourly time and amount right after.
            User.Builder defaultUserData = ProtocolBuffers.Data.User.DefaultInstance.ToBuilder();

            defaultUserData.Credits = 0;
            defaultUserData.Xp = 0;
            defaultUserData.LastDailyBonusCollectTime = new DateTime().ToString();
            defaultUserData.NextDailyBonusAmount = -1;
            defaultUserData.LastHourlyBonusCollectTime = new DateTime().ToString();
            defaultUserData.NextHourlyBonusAmount = 750;
            defaultUserData.LastUpdateTime = new DateTime().ToString();

            return defaultUserData;
        }

        private void SetLocalUserData(string dataKey, User.Builder userData)
        {
            // Counterpart of GetLocalUserData: the built message is written as JSON under dataKey.
            JsonFormatWriter jsonFormatWriter = JsonFormatWriter.CreateInstance();
            jsonFormatWriter.WriteMessage(userData.Build());
            PlayerPrefs.SetString(dataKey, jsonFormatWriter.ToString());
        }

        /// <summary>
        /// Experience needed to go from this level to the next, using the entry that covers the
        /// level. With addition 1 and multiplier 100, level 4 needs (4 + 1) * 100 = 500.
        /// </summary>
        public long CalculateNeededExperienceForLevel(int level)
        {
            ProgressionData levelData = GetLevelDataByUserLevel(level);
            return (level + levelData.LevelupXPAddition) * levelData.LevelupXPMultiplier;
        }

        /// <summary>
        /// Walks levels upward from the given start until the next threshold exceeds User.Xp. It
        /// lowers the level only by restarting at 1 when the start lies above the experience.
        /// Example with need(n) = 100n, start 1 and 250 XP: threshold 100 is passed, giving level 2
        /// from 100 with the next threshold at 300, which stops the loop.
        /// </summary>
        private void UpdateUserProgression(int level = 1, double currentLevelMinExp = 0)
        {
            Level = level;
            CurrentLevelMinExp = currentLevelMinExp;

            if(currentLevelMinExp > User.Xp)
            {
                Level = 1;
                CurrentLevelMinExp = 0;
            }

            NextLevelMinExp = CurrentLevelMinExp + CalculateNeededExperienceForLevel(Level);
            // Because the test is <=, reaching a threshold exactly already counts as the next
            // level.
            while (NextLevelMinExp <= User.Xp)
            {
                CurrentLevelMinExp += CalculateNeededExperienceForLevel(Level);
                Level++;
                NextLevelMinExp = NextLevelMinExp + CalculateNeededExperienceForLevel(Level);
            }
        }

        /// <summary>
        /// (level + addition) * multiplier, from the entry covering the level.
        /// </summary>
        private int CalculateLevelupBonus(int level, ProgressionData progressionData)
        {
            return (level + progressionData.LevelBonusAddition) * progressionData.LevelBonusMultiplier;
        }

        /// <summary>
        /// Returns the entry with the highest Level not above the given level, so each entry covers
        /// levels up to the next entry; entries at 1, 10 and 50 give entry 10 for level 23. The
        /// list is copied and sorted on every call. It logs an error and returns null when the
        /// level is below every entry or the list is empty.
        /// </summary>
        public ProgressionData GetLevelDataByUserLevel(int level)
        {
            List<ProgressionData> progressionDataList = GenericSingleton<GameProperties>.Instance.GameData.ProgressionList.ToList();
            progressionDataList.Sort((x, y) => x.Level.CompareTo(y.Level));

            for (int i = progressionDataList.Count - 1; i >= 0; i--)
            {
                if (level >= progressionDataList[i].Level)
                    return progressionDataList[i];
            }

            LogMessage.Log(String.Format("Could not find progression data data for current user level ({0})", level), LogMessage.LogType.Error);
            return null;
        }
    }
}
