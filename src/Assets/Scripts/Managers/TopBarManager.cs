/*
 * Drives the top bar of the game screen: money, level, experience and the support badge are
 * refreshed by external calls and events. Its button handlers log the click, play a click sound,
 * set the analytics purchase trigger where relevant, and open the matching dialog. Exactly one of
 * three purchase buttons is shown at a time. While the special-offer button is shown, Update polls
 * SpecialOffersManager every frame for the countdown and falls back to the standard button when it
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dialogs.BonusRewardsDialog.Scripts;
using Assets.Dialogs.PurchaseDialog.Scripts;
using Assets.Dialogs.SettingsDialog.Scripts;
using Assets.Dialogs.SpecialOfferDialog.Scripts;
using Assets.Dialogs.TripleOfferSaleDialog.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
	public class TopBarManager : MonoBehaviour
    {
		public enum PurchaseButtonState
        {
            Standard,
            SpecialOffer,
            Sale
        }

		public Text MoneyText;
		public Text LevelText;
		public Slider ExperienceSlider;

		public Text CreditText;
		public GameObject CoinsButton;

		public GameObject SpecialOfferButton;
		public GameObject SaleButton;
		public Text SpecialOfferButtonTimer;

		public GameObject SupportNotificationBadge;

		/// <summary>
		/// Maps each purchase state to its scene button. It is built in Awake, so
		/// UpdatePurchaseButtonState must not be called before Awake has run.
		/// </summary>
		private Dictionary<PurchaseButtonState, GameObject> _purchaseButtons;
		private PurchaseButtonState _currentPurchaseButtonState;

		/// <summary>
		/// The support notification event is subscribed here so badge updates arrive from then on.
		/// Start then does the first refresh and starts the count timer.
		/// </summary>
		protected void Awake()
		{
			GameManager.Instance.Support.OnHelpshiftNotificationCountChanged += UpdateNotificationBadgeStatus;

			_purchaseButtons = new Dictionary<PurchaseButtonState, GameObject>
            {
                { PurchaseButtonState.Standard, CoinsButton },
                { PurchaseButtonState.SpecialOffer, SpecialOfferButton },
                { PurchaseButtonState.Sale, SaleButton }
            };
			_currentPurchaseButtonState = PurchaseButtonState.Standard;
		}

		protected void Start()
		{
			UpdateNotificationBadgeStatus();
			GameManager.Instance.Support.StartNotificationCountTimer();
		}

        /// <summary>
        /// Only the special-offer state needs per-frame work; the other states leave the timer text
        /// untouched.
        /// </summary>
        protected void Update()
        {
			if (_currentPurchaseButtonState == PurchaseButtonState.SpecialOffer)
			{
				TimeSpan timeToSingleOfferEnd = GenericSingleton<SpecialOffersManager>.Instance.TimeToSingleOfferEnd();

				// Once the offer time is used up, the standard button replaces it, so this branch
				// runs only once per expiry.
				if (timeToSingleOfferEnd.TotalSeconds <= 0)
				{
					UpdatePurchaseButtonState(PurchaseButtonState.Standard);
				}
				else
				{
					SpecialOfferButtonTimer.text = Helpers.Helpers.FormatTime(timeToSingleOfferEnd);
				}
			}
        }

		/// <summary>
		/// The cast to long drops any fraction, so 1234.9 shows as 1234. The same text goes to both
		/// labels.
		/// </summary>
		public void UpdateTopbarMoney(double amount)
		{
            string coins = StringFormatHelper.FormatMoneyOverThreshold((long) amount);

			MoneyText.text = coins;
			CreditText.text = coins;
        }

		public void UpdateTopbarExperience()
		{
			ExperienceSlider.value = GenericSingleton<ExperienceSyncManager>.Instance.GetExperiencePercentValue();
        }

		public void UpdateUserLevel()
		{
			LevelText.text = GenericSingleton<UserDataManager>.Instance.Level.ToString();
        }

		public void UpdateNotificationBadgeStatus()
        {
			SupportNotificationBadge.SetActive(GameManager.Instance.Support.NotificationCount > 0);
        }

		/// <summary>
		/// Each press handler follows the same sequence: log the object name, play the generic
		/// click, then open a dialog with its own priority.
		/// </summary>
		public void OnBonusPress()
		{
			LogMessage.Log(String.Format("{0}: Bonus click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

			DialogManager.Instance.ShowNewDialog(new BonusRewardsOpenDialogPayload(DialogPriority.High));
        }

		/// <summary>
		/// The buy and get-credits buttons open the same purchase dialog and differ only in the
		/// analytics trigger string they record.
		/// </summary>
		public void OnBuyPress()
		{
			LogMessage.Log(String.Format("{0}: Buy click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

			GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "ButtonBuy";

			DialogManager.Instance.ShowNewDialog(new PurchaseOpenDialogPayload(DialogPriority.High));
		}

		public void OnGetCreditsPress()
		{
			LogMessage.Log(String.Format("{0}: Get Credits click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

			GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "ButtonGetCredits";

			DialogManager.Instance.ShowNewDialog(new PurchaseOpenDialogPayload(DialogPriority.High));
		}

		public void OnSettingsPress()
		{
			LogMessage.Log(String.Format("{0}: Settings click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

			DialogManager.Instance.ShowNewDialog(new SettingsOpenDialogPayload(DialogPriority.Normal));
		}

		public void OnGetSpecialOfferPress()
		{
			LogMessage.Log(String.Format("{0}: Special offer click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

			GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "ButtonSpecialOffer";

			DialogManager.Instance.ShowNewDialog(new SpecialOfferDialogPayload(DialogPriority.High));
		}

		public void OnGetSaleOfferPress()
		{
			LogMessage.Log(String.Format("{0}: Sale offer click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);

			GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "ButtonSaleOffer";

			DialogManager.Instance.ShowNewDialog(new TripleOfferSaleDialogPayload(DialogPriority.High));
		}

		/// <summary>
		/// All three buttons are hidden first, so exactly one stays visible. The state must be a
		/// key set up in Awake.
		/// </summary>
		public void UpdatePurchaseButtonState(PurchaseButtonState state)
		{
			_purchaseButtons.Values.ToList().ForEach(button => button.SetActive(false));
			_purchaseButtons[state].SetActive(true);

			_currentPurchaseButtonState = state;
		}
	}
}
