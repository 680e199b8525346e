/*
 * Shows the jackpot win animation with the amount won, plays the jackpot sound, and closes itself
 * when the animation ends. Initialize stores the amount from a JackpotWinDialogPayload, so it has
 * to run before Start uses the amount. Start instantiates the animation prefab under this dialog
 * and fills its text. It then syncs user money, sends a JackpotWon event and starts the coroutine
 * that dismisses the dialog.
 */
using System.Collections;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.MessengerPayloads;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.JackpotWinDialog.Scripts
{
    public class JackpotWinDialog : BaseDialog
    {
        public GameObject WinAnimation;
        private long _winAmount;
                
        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            JackpotWinDialogPayload jackpotWinPayload = (JackpotWinDialogPayload)payload;
            _winAmount = jackpotWinPayload.WinAmount;         
        }

        protected void Start()
        {
            GameObject winAnimation = Instantiate(WinAnimation);
            winAnimation.transform.SetParent(gameObject.transform, false);
            Animator effectAnimator = winAnimation.GetComponent<Animator>();
            
            JackpotWinObject jackpotObject = winAnimation.GetComponent<JackpotWinObject>();
            jackpotObject.WinText.text = $"{StringFormatHelper.FormatMoneyOverThreshold(_winAmount, 1000000000L)} credits";

            UserDataManager.Instance.SyncUserMoney();
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.JackpotWin);

            GenericSingleton<AnalyticsManager>.Instance.SendEvent("JackpotWon", 1, true, true, GenericSingleton<AnalyticsManager>.Instance.GetJackpotWonEventData());
            StartCoroutine(DismissOnAnimationEnd(effectAnimator));
        }
        
        private IEnumerator DismissOnAnimationEnd(Animator effectAnimator)
        {
            // This is checked once per frame while layer 0 is in the "JackpotAnim" state. If the
            // animator is not in that state on the first check, the loop ends at once and the
            // dialog closes immediately.
            while (effectAnimator.GetCurrentAnimatorStateInfo(0).IsName("JackpotAnim"))
            {
                yield return new WaitForEndOfFrame();
            }

            GameManager.Instance.Sound.StopSound(SoundManager.SoundType.JackpotWin, 0.3f);
            DismissDialog();
        }
    }
}
