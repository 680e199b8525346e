/*
 * Facebook like bonus row showing the configured FacebookLikeBonus. Pressing collect only opens
 * the Facebook page. When the app later regains focus, Facebook is asked whether the user liked.
 * If so, the row hides, the base credit runs, and the like is recorded in the server cache and in
 * PlayerPrefs, which BonusRewardsDialog checks before showing this row.
 */
using Assets.Scripts;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.Network;
using ProtocolBuffers.Data;
using UnityEngine;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public class GenericBonusReward : BaseBonusRewardItem
    {
        /// <summary>
        /// Set on the first regain of focus and never cleared, so later like callbacks always pass
        /// the check.
        /// </summary>
        private bool _backFromFacebookPage;
        /// <summary>
        /// Starts true, so an initial focus event with true is not taken as a return.
        /// </summary>
        private bool _appFocusStatus = true;

        protected void Start()
        {
            UpdateTexts();
        }

        // Method called of game shifted to and back from FB like/login page
        private void OnApplicationFocus(bool currentFocusStatus)
        {
            // Acts only on a lost-then-regained transition. Any loss of focus qualifies, not just
            // a visit to the Facebook page.
            if ((!_appFocusStatus) && (currentFocusStatus))
            {
                _backFromFacebookPage = true;
                GenericSingleton<FacebookHelper>.Instance.UserLikedUs(CollectLikeBonus);
            }
            _appFocusStatus = currentFocusStatus;
        }

        private void CollectLikeBonus(bool like)
        {
            LogMessage.Log("UserLikedUs: " + like, LogMessage.LogType.Debug);
            if (_backFromFacebookPage)
            {
                if (like)
                {
                    gameObject.SetActive(false);
                    base.CollectBonus();
                    // The cache and PlayerPrefs writes match the two checks in
                    // BonusRewardsDialog.CheckUserLike.
                    CacheRequestHandler.HandleCacheRequest(Cache.Types.Action.SET, "UserLikedUs", 1, 0, null);
                    PlayerPrefs.SetInt("UserLikedUs", 1);
                }
            }
        }
        
        private void UpdateTexts()
        {
            var bonusData = GenericSingleton<GameProperties>.Instance.GameData.Bonus;
            UpdateBonusValue(bonusData.FacebookLikeBonus);
        }

        /// <summary>
        /// Credits nothing itself; CollectLikeBonus calls base.CollectBonus once the like is
        /// confirmed.
        /// </summary>
        public override void CollectBonus()
        {
            GenericSingleton<FacebookHelper>.Instance.OpenFacebookPage();
        }
    }
}
