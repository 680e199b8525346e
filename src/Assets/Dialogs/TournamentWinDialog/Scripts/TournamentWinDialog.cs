/*
 * Plays a tournament win animation that shows the player's place and prize, then closes when the
 * animation leaves its win state. Initialize copies the place and amount from the payload, and
 * Start reads them. Start builds the animation, writes the text, syncs the user's money and starts
 * the win sound. It then launches a coroutine that waits for the animation to end, fades the sound
 * and dismisses the dialog.
 */
using System.Collections;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.TournamentWinDialog.Scripts
{
    public class TournamentWinDialog : BaseDialog
    {
        public GameObject WinAnimation;

        private int _place;
        private long _winAmount;

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            var tournamentWinPayload = (TournamentWinDialogPayload)payload;
            _place = tournamentWinPayload.Place;
            _winAmount = tournamentWinPayload.WinAmount;
        }

        protected void Start()
        {
            var winEffect = Instantiate(WinAnimation);
            winEffect.transform.SetParent(gameObject.transform, false);

            var effectAnimator = winEffect.GetComponent<Animator>();
            var effectScriptComponent = winEffect.GetComponent<TournamentWinObject>();

            string placeDisplayStr;
            // Places 1 to 3 get ordinal words; any other value is shown as the bare number, so 4
            // reads "YOU WON 4 PLACE!".
            switch(_place)
            {
                case 1:
                    placeDisplayStr = "1ST";
                    break;
                case 2:
                    placeDisplayStr = "2ND";
                    break;
                case 3:
                    placeDisplayStr = "3RD";
                    break;
                default:
                    placeDisplayStr = _place.ToString();
                    break;
            }

            effectScriptComponent.WinText.text = $"YOU WON {placeDisplayStr} PLACE!\n{StringFormatHelper.FormatMoneyOverThreshold(_winAmount, 1000000000L)} CREDITS!";

            UserDataManager.Instance.SyncUserMoney();
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.TournamentWin);
            StartCoroutine(DismissOnAnimationEnd(effectAnimator));
        }

        /// <summary>
        /// Checks layer 0 once per frame. If the state is not named TournamentWin at the first
        /// check, it stops the sound and dismisses at once.
        /// </summary>
        private IEnumerator DismissOnAnimationEnd(Animator effectAnimator)
        {
            while (effectAnimator.GetCurrentAnimatorStateInfo(0).IsName("TournamentWin"))
            {
                yield return new WaitForEndOfFrame();
            }
            GameManager.Instance.Sound.StopSound(SoundManager.SoundType.TournamentWin, 0.3f);
            DismissDialog();
        }
    }
}
