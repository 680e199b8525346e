/*
 * Lists the bonus panels. Start hides the sign-in and misc panels, shows sign-in again only for
 * guests, and lets the daily and sign-in panels dismiss the dialog. It then asks the server cache
 * for "UserLikedUs" and may query Facebook to decide whether the like-bonus panel (MiscBonusPanel)
 * appears. Finally it starts the SetScrollbar coroutine.
 */
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.Network;
using ProtocolBuffers.Data;
using BRIRENEX.Common.Extensions;
using UnityEngine;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public partial class BonusRewardsDialog : BaseDialog
    {
        public RectTransform ScrollerContent;
        public BaseBonusRewardItem HourlyBonusPanel;
        public BaseBonusRewardItem LevelUpBonusPanel;
        public BaseBonusRewardItem MiscBonusPanel;
        public BaseBonusRewardItem DailyBonusPanel;
        public BaseBonusRewardItem SignInBonusPanel;

        protected void Start()
        {
            SignInBonusPanel.gameObject.SetActive(false);
            MiscBonusPanel.gameObject.SetActive(false);

            DailyBonusPanel.DismissAction = DismissDialog;
            SignInBonusPanel.DismissAction = DismissDialog;

            SignInBonusPanel.gameObject.SetActive(GenericSingleton<UserDataManager>.Instance.IsGuest);
            CacheRequestHandler.HandleCacheRequest(Cache.Types.Action.GET, "UserLikedUs", string.Empty, 0, CheckUserLike);
            StartCoroutine(SetScrollbar());
        }

        private void CheckUserLike(string serverResponseValue)
        {
            bool hasCollectedLikeBonus = PlayerPrefs.HasKey("UserLikedUs");

            // A missing server value or a missing local PlayerPrefs key each trigger a fresh
            // Facebook check. When both are present, the like panel stays hidden.
            if (serverResponseValue.IsNullOrEmpty() || !hasCollectedLikeBonus)
            {
                GenericSingleton<FacebookHelper>.Instance.UserLikedUs(ShowLikeBonus);
            }
        }
        private void ShowLikeBonus(bool like)
        {
            LogMessage.Log("UserLikedUs: " + like, LogMessage.LogType.Debug);
            // The panel appears only when Facebook reports that the user has not liked yet.
            MiscBonusPanel.gameObject.SetActive(!like);
        }

        // Back button, so we can dismiss the dialog
        public override bool IsDismissible()
        {
            return true;
        }
    }
}
