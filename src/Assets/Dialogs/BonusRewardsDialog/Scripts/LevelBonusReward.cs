/*
 * Level-up row that only displays information. Start shows GetLevelupBonus and the experience
 * progress once, and the collect button is always hidden, so the inherited CollectBonus is never
 * triggered from this row.
 */
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public class LevelBonusReward : BaseBonusRewardItem
    {
        public Slider ExpSlider;

        protected void Start()
        {
            UpdateTexts();
            UpdateButtons();
            UpdateExperienceBar();
        }

        private void UpdateTexts()
        {
            UpdateBonusValue(GenericSingleton<UserDataManager>.Instance.GetLevelupBonus());
        }

        private void UpdateButtons()
        {
            CollectButton.gameObject.SetActive(false);
        }

        private void UpdateExperienceBar()
        {
            ExpSlider.value = GenericSingleton<ExperienceSyncManager>.Instance.GetExperiencePercentValue();
        }
    }
}
