/*
 * Plays the level-up animation showing the new level and bonus, with the big-win sound, and closes
 * itself when the animation leaves its state. Initialize copies the level and bonus from a
 * LevelupOpenDialogPayload, so it has to run before Start. Start instantiates the prefab, fills
 * both labels, syncs user money and starts the dismiss coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers;
using Assets.Scripts.MessengerPayloads;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.LevelupDialog.Scripts
{
    public class LevelupDialog : BaseDialog
    {
        public GameObject LevelUpAnimation;
        private int _level;
        private int _bonus;
                

        

        public override void Initialize(BaseOpenDialogPayload payload)
        {
            base.Initialize(payload);
            LevelupOpenDialogPayload levelStatsPayload = (LevelupOpenDialogPayload)payload;
            _level = levelStatsPayload.Level;
            _bonus = levelStatsPayload.Bonus;
        }

        protected void Start()
        {
                    
            GameObject levelUpAnimation = Instantiate(LevelUpAnimation);
            levelUpAnimation.transform.SetParent(gameObject.transform, false);
            Animator effectAnimator = levelUpAnimation.GetComponent<Animator>();

            LevelUpObject lvlUpObject = levelUpAnimation.GetComponent<LevelUpObject>();
            // For example, level 12 is shown as "LEVEL 12".
            lvlUpObject.Level.text = "LEVEL " + _level;
            lvlUpObject.BonusAmount.text = StringFormatHelper.FormatComma(_bonus)  + " CREDITS";
            UserDataManager.Instance.SyncUserMoney();
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.BigWin);

            StartCoroutine(DismissOnAnimationEnd(effectAnimator));
        }

        private IEnumerator DismissOnAnimationEnd(Animator effectAnimator)
        {
            // This is checked each frame. If layer 0 is not in "LevelUpAnim" on the first check,
            // the dialog closes at once. The sound stops only after the loop ends.
            while (effectAnimator.GetCurrentAnimatorStateInfo(0).IsName("LevelUpAnim"))
            {              
                yield return new WaitForEndOfFrame();            
            }
            GameManager.Instance.Sound.StopSound(SoundManager.SoundType.BigWin, 0.3f);
            DismissDialog();
        }
    }
}
