/*
 * Credits the Facebook connect bonus when the dialog starts, and plays the collect effects when
 * the player taps collect. Start reads the bonus from game data and shows it with a " CREDITS"
 * suffix. It adds the bonus to the session sum, sends a BonusCollected event, adds it to the
 * balance and saves with Save(false). The collect handler plays two sounds and a coin rain, syncs
 * user money and dismisses the dialog.
 */
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.FBLogInBonusDialog.Scripts
{
    public class FBLoginBonusDialog : BaseDialog
    {
        public Text LoginBonusValue;

        protected void Start()
        {
            int facebookConnectBonus = GenericSingleton<GameProperties>.Instance.GameData.Bonus.FacebookConnectBonus;
            LoginBonusValue.text = StringFormatHelper.FormatComma(facebookConnectBonus) + " CREDITS";

            GenericSingleton<AppSessionProperties>.Instance.SessionBonusCollectedSum += facebookConnectBonus;
            GenericSingleton<AnalyticsManager>.Instance.SendEvent("BonusCollected", 1, true, true, GenericSingleton<AnalyticsManager>.Instance.GetBonusEventData("facebook", facebookConnectBonus));

            //Sync user money and persist it.
            MoneySyncManager.Instance.AddBalance(facebookConnectBonus);
            UserDataManager.Instance.Save(false);
        }

        public void OnCollcetPress()
        {
            LogMessage.Log(string.Format("{0}: Collect click", name), LogMessage.LogType.Info);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.CollectBonus);
            GameManager.Instance.Effects.ShowCoinsRain();
            UserDataManager.Instance.SyncUserMoney();
            DismissDialog();
        }
    }
}
