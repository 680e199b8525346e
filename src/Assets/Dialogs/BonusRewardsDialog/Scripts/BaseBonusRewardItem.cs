/*
 * One row of the bonus rewards list. It holds the displayed amount, a collect button and a
 * DismissAction that the owning dialog supplies. The default CollectBonus credits BonusAmount to
 * the balance and the session total, then syncs and saves user data; subclasses override it and
 * may call it.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.BonusRewardsDialog.Scripts
{
    public class BaseBonusRewardItem : MonoBehaviour
    {
        public const string ReadyStr = "Ready In: ";

        public Text BonusValueText;
        public Text DynamicDescriptionText;
        public Button CollectButton;
        /// <summary>
        /// BonusRewardsDialog assigns this only to its daily and sign-in panels.
        /// </summary>
        public Action DismissAction;
        [HideInInspector]
        public long BonusAmount;

        /// <summary>
        /// The shown text and the amount that CollectBonus credits both come from this call, so
        /// updating through it keeps them equal.
        /// </summary>
        public void UpdateBonusValue(long amount)
        {
            BonusAmount = amount;
            BonusValueText.text = StringFormatHelper.FormatComma(BonusAmount);
        }

        public virtual void CollectBonus()
        {
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

            GenericSingleton<MoneySyncManager>.Instance.AddBalance(BonusAmount);
            GenericSingleton<AppSessionProperties>.Instance.SessionBonusCollectedSum += BonusAmount;

            GenericSingleton<UserDataManager>.Instance.Sync();
            GenericSingleton<UserDataManager>.Instance.Save();
        }
    }
}
