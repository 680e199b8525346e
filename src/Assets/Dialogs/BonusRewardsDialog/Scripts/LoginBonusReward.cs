/*
 * Facebook connect row showing FacebookConnectBonus. Collecting credits nothing here: it stops the
 * sync timer and auto-spin, starts a Facebook login and dismisses the dialog at once without
 * waiting for the result. The login callback decides what follows.
 */
using Assets.Scripts;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public class LoginBonusReward : BaseBonusRewardItem
    {
        protected void Start()
        {
            UpdateTexts();
        }

        private void UpdateTexts()
        {
            var bonusData = GenericSingleton<GameProperties>.Instance.GameData.Bonus;
            UpdateBonusValue(bonusData.FacebookConnectBonus);
        }

        public override void CollectBonus()
        {
            LogMessage.Log(name + ": FBConnectBonus click");
            GenericSingleton<SyncManager>.Instance.StopTimer();
            GameManager.Instance.Slot.ForceAutoSpinStop();
            GenericSingleton<FacebookHelper>.Instance.Login(OnFacebookLogin, true);
            DismissAction();
        }

        // Wait for login result
        private void OnFacebookLogin(ILoginResult result)
        {
            // The result object is not inspected; only the guest status decides. A user who is no
            // longer a guest goes through relogin; otherwise the sync timer stopped in
            // CollectBonus is restarted.
            if (!GenericSingleton<UserDataManager>.Instance.IsGuest)
            {
                LoginFlowMananger.Relogin();
            }
            else
            {
                GenericSingleton<SyncManager>.Instance.StartTimer();
            }
        }
    }
}
