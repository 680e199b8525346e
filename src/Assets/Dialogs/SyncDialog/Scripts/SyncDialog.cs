/*
 * Shows the local and server copies of the user side by side (last save age, credits and level)
 * and reports which copy the player keeps. Initialize fills the labels from UserDataManager and
 * the payload's server response, then pauses SyncManager's timer and stops any auto spin. Each
 * button resolves the payload's promise, true for server and false for local, and goes through
 * Close, which restarts that timer before dismissing. Initialize must run before either button,
 * because both use the stored payload.
 */
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using UnityEngine.UI;
using LogMessage = Assets.Scripts.LogMessage;

namespace Assets.Dialogs.SyncDialog.Scripts
{
    public class SyncDialog : BaseDialog
    {
        private const string LastSave = "Last save: ";
        private const string Credits = " credits";
        private const string Level = "Level ";

        public Text LocalLastSaveText;
        public Text ServerLastSaveText;
        public Text LocalCreditsText;
        public Text ServerCreditsText;
        public Text LocalLevelText;
        public Text ServerLevelText;

        public Image LocalImage;
        public Image ServerImage;

        private UserServerMessageResponse _serverResponse;
        private long _neededExp;
        private SyncDialogPayload _syncPayload;

        /// <summary>
        /// The cast throws for any payload other than SyncDialogPayload.
        /// </summary>
        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            _syncPayload = (SyncDialogPayload)payload;
            _serverResponse = _syncPayload.ServerResponse;

            var userManager = UserDataManager.Instance;
            LocalLastSaveText.text = LastSave + Helpers.GetTimePassedString(Helpers.ConvertDateTime(userManager.User.LastUpdateTime));
            ServerLastSaveText.text = LastSave + Helpers.GetTimePassedString(Helpers.ConvertDateTime(_serverResponse.User.LastUpdateTime));

            LocalCreditsText.text = StringFormatHelper.FormatComma(userManager.User.Credits) + Credits;
            ServerCreditsText.text = StringFormatHelper.FormatComma(_serverResponse.User.Credits) + Credits;

            LocalLevelText.text = Level + GetCurrentLevel(userManager.User.Xp, userManager.Level, userManager.CurrentLevelMinExp);
            // The server level comes from the server's XP but starts from the local level and its
            // minimum XP; GetCurrentLevel falls back to level 1 when the server XP is below that
            // minimum.
            ServerLevelText.text = Level + GetCurrentLevel(_serverResponse.User.Xp, userManager.Level, userManager.CurrentLevelMinExp);

            SyncManager.Instance.StopTimer();
            GameManager.Instance.Slot.ForceAutoSpinStop();
        }

        public void ServerUserClicked()
        {
            LogMessage.Log($"{name}: Left click (server)", LogMessage.LogType.Info);
            _syncPayload.PromiseResolver(true);
            Close();
        }

        public void LocalUserClicked()
        {
            LogMessage.Log($"{name}: Right click (local)", LogMessage.LogType.Info);
            _syncPayload.PromiseResolver(false);
            Close();
        }

        /// <summary>
        /// Walks upward until the XP falls short of the next level's start. With 100 XP needed for
        /// level 1 and 200 for level 2, starting at level 1 with minimum 0 and userXp 250: limit
        /// 100 is at most 250, so the level becomes 2 and the limit 300, which exceeds 250, so it
        /// returns 2. It never moves down, hence the reset to level 1.
        /// </summary>
        private int GetCurrentLevel(double userXp, int level = 1, double currentLevelMinExp = 0)
        {
            var levelToRet = level;
            var minEx = currentLevelMinExp;
            if (currentLevelMinExp > userXp)
            {
                levelToRet = 1;
                minEx = 0;
            }

            var limit = minEx + UserDataManager.Instance.CalculateNeededExperienceForLevel(levelToRet);
            while (limit <= userXp)
            {
                minEx += UserDataManager.Instance.CalculateNeededExperienceForLevel(levelToRet);
                levelToRet++;
                limit += UserDataManager.Instance.CalculateNeededExperienceForLevel(levelToRet);
            }
            return levelToRet;
        }

        /// <summary>
        /// Restarts the sync timer that Initialize stopped; both button handlers end here.
        /// </summary>
        private void Close()
        {
            SyncManager.Instance.StartTimer();
            DismissDialog();
        }
    }
}
