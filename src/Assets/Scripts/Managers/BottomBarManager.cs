/*
 * Drives the slot screen's bottom control bar: the spin, stop, auto-spin, max-bet, paytable and
 * change-machine buttons, plus the animated won-total text. Press handlers swap the spin and
 * max-bet buttons for StopButton, lock the change-slot, paytable and bet controls, and then raise
 * the public events for whatever runs the reels. ResetAllButtons puts the idle layout back.
 * CanSpin checks each spin against the user's credits; when credits are short it records
 * out-of-coins state and opens a purchase or offer dialog, and VerifyPurchase (subscribed in
 * Start) reads that state later. UpdateScore raises a target total that the added CreditsCounter
 * animates toward, and each step is pushed to TotalWonText through ResultUpdate.
 */
using System.Collections;
using Asset.Scripts;
using Assets.Dialogs.Base.Scripts;
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Dialogs.PurchaseDialog.Scripts;
using Assets.Dialogs.SpecialOfferDialog.Scripts;
using Assets.Dialogs.SpecialOfferTripleDialog.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Events;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.EventArguments;
using BRIRENEX.Common.Helpers;
using BRIRENEX.Common.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
	public class BottomBarManager : MonoBehaviour
	{
		#region Events

		public event OnSpinPressEvent OnSpinPress;
		public event OnStopPressEvent OnStopPress;
		public event OnAutoSpinPressEvent OnAutoSpinPress;
		public event OnChangeSlotPressEvent OnChangeSlotPress;

		#endregion

		public Button SpinButton;
		public Button StopButton;
		public Button AutoSpinInactiveButton;
		public Button AutoSpinActiveButton;
		public Button ChangeSlotButton;
		public Button PaytableButton;
		public Button MaxBetButton;
		public Text TotalWonText;
		public Text BottomTextBar;
		public BetSelectionManager BetSelector;
		public JackpotBarManager JackpotBar;

		/// <summary>
		/// Toggled by the auto-spin button and cleared by stop or reset; its value is sent to
		/// OnAutoSpinPress listeners in OnAutoSpinPressEventArgs.
		/// </summary>
		private bool _isAutoSpin;
		/// <summary>
		/// True between an accepted spin press and its release. While it is set, auto-spin and
		/// machine changes are ignored, and a refused CanSpin clears it.
		/// </summary>
		private bool _isSpinButtonDown;
		/// <summary>
		/// Last value reported by the counter, which is the value currently shown; UpdateScore
		/// counts from here.
		/// </summary>
		private long _wonCount;
		/// <summary>
		/// Running target total that the counter animates toward.
		/// </summary>
		private long _wonCountTotal;
		private CreditsCounter _creditsCounter;
		/// <summary>
		/// Set by CanSpin when credits are short and consumed once by VerifyPurchase.
		/// </summary>
		private bool _isOutOfCoins;
		/// <summary>
		/// Lifetime purchase count saved when credits ran out. If it still matches later, no
		/// purchase was made in between.
		/// </summary>
		private int _currentPurchaseCount;
		private BetSelectionManager.BetButton _maxBet;

		/// <summary>
		/// The counter is added here rather than in Start because Unity calls OnEnable after Awake
		/// but before Start, and OnEnable subscribes to it.
		/// </summary>
		protected void Awake()
		{
			_creditsCounter = gameObject.AddComponent<CreditsCounter>();
			_maxBet = new BetSelectionManager.BetButton(MaxBetButton);
		}

		protected void Start ()
		{
			Singleton<IMessenger, Messenger>.Default.Subscribe<CloseGenericWaitingForPayload>(VerifyPurchase);
        }

		#region Handle events
		private void HandleOnSpinPress()
		{
			if (OnSpinPress == null)
			{
				return;
			}
			OnSpinPress();
		}

		private void HandleOnStopPress()
		{
			if (OnStopPress == null)
			{
				return;
			}
			OnStopPress();
		}

		private void HandleOnAutoSpinPress()
		{
			if (OnAutoSpinPress == null)
			{
				return;
			}
			OnAutoSpinPress(this, new OnAutoSpinPressEventArgs(_isAutoSpin));
		}

		private void HandleOnChangeSlotPress()
		{
			if (OnChangeSlotPress == null)
			{
				return;
			}
			OnChangeSlotPress();
		}

		#endregion

		/// <summary>
		/// Sets the bet through BetSelector.MaxBet before starting the spin, so the credit check in
		/// OnSpinButtonDown runs after the bet change.
		/// </summary>
		public void OnMaxBetButtonDown()
		{
			if (!MaxBetButton.IsInteractable())
				return;

			BetSelector.MaxBet();
			OnSpinButtonDown();
		}

		public void OnMaxBetButtonUp()
		{
			if(!MaxBetButton.IsInteractable())
				return;

			OnSpinButtonUp();
		}

		/// <summary>
		/// Press half of a hold-to-spin gesture. It starts the spin and locks the other controls
		/// right away, but the swap to the Stop button waits for OnSpinButtonUp. A refused spin
		/// only logs an "Out of Coins" tracking event with the current bet as text.
		/// </summary>
		public void OnSpinButtonDown()
		{
			LogMessage.Log(string.Format("{0}: StartSpin click", name), LogMessage.LogType.Info);
			_isSpinButtonDown = true;
			if (!CanSpin())
			{
				AppsFlyerWrapper.TrackEvent("Out of Coins",GenericSingleton<UserDataManager>.Instance.CurrentBet+"");
				return;
			}

			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.SpinHandle);

			ChangeSlotButton.interactable = false;
			PaytableButton.interactable = false;
			BetSelector.Interactable = false;

			HandleOnSpinPress();
		}

		/// <summary>
		/// Acts only if the press was accepted. After a refused spin the flag is already false, so
		/// the spin button stays visible.
		/// </summary>
		public void OnSpinButtonUp()
		{
			if (_isSpinButtonDown)
			{
				_isSpinButtonDown = false;
				SpinButton.gameObject.SetActive(false);
				_maxBet.SetState(false);
				StopButton.gameObject.SetActive(true);
			}
		}

		public bool IsSpinButtonDown()
		{
			return _isSpinButtonDown;
		}

		/// <summary>
		/// The visibility of the Stop button doubles as the spinning state.
		/// </summary>
		public bool IsSpinning()
		{
			return StopButton.gameObject.activeSelf;
		}

		/// <summary>
		/// Single-step variant: does the button swap and the control lock in one call, without
		/// playing the handle sound.
		/// </summary>
		public void OnSpinButtonClick()
		{
			_isSpinButtonDown = false;
			if (!CanSpin())
			{
				return;
			}
			
			SpinButton.gameObject.SetActive(false);
			_maxBet.SetState(false);
			StopButton.gameObject.SetActive(true);

			ChangeSlotButton.interactable = false;
			PaytableButton.interactable = false;
			BetSelector.Interactable = false;

			HandleOnSpinPress();
		}

		/// <summary>
		/// Auto-spin is switched off first, so listeners get OnAutoSpinPress with false before
		/// OnStopPress.
		/// </summary>
		public void OnStopButtonPress()
		{
			LogMessage.Log(string.Format("{0}: StopSpin click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
			if (_isAutoSpin)
			{
				_isAutoSpin = false;
				AutoSpinInactiveButton.gameObject.SetActive(!_isAutoSpin);
				AutoSpinActiveButton.gameObject.SetActive(_isAutoSpin);
				HandleOnAutoSpinPress();
			}
			HandleOnStopPress();
		}

		public void OnAutoSpinButtonPress()
		{
			LogMessage.Log(string.Format("{0}: AutoSpin click", name), LogMessage.LogType.Info);
			// Ignored while the spin button is held. Turning auto-spin off is always allowed; when
			// credits are short for turning it on, CanSpin has already opened an offer.
			if (_isSpinButtonDown || (!_isAutoSpin && !CanSpin()))
			{
				return;
			}
			// Whichever way the flag flips, an idle bar (Stop hidden) is moved to the spinning
			// layout; a bar that is already spinning only plays a click.
			_isAutoSpin = !_isAutoSpin;
			AutoSpinInactiveButton.gameObject.SetActive(!_isAutoSpin);
			AutoSpinActiveButton.gameObject.SetActive(_isAutoSpin);

			if (!StopButton.gameObject.activeSelf)
			{
				GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.SpinHandle);

				SpinButton.gameObject.SetActive(false);
				_maxBet.SetState(false);
				StopButton.gameObject.SetActive(true);

				ChangeSlotButton.interactable = false;
				PaytableButton.interactable = false;
				BetSelector.Interactable = false;
			}
			else
			{
				GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
			}



			HandleOnAutoSpinPress();
		}

		public void OnPaytabelButtonPressed()
		{
			LogMessage.Log(string.Format("{0}: Paytable click", name), LogMessage.LogType.Info);
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
			string machineName = GenericSingleton<MachinesManager>.Instance.CurrentMachine.Name;
			DialogManager.Instance.ShowNewDialog(new Assets.Dialogs.PaytableDialog.Scripts.PaytableOpenDialogPayload(DialogPriority.Normal, machineName));
		}

		/// <summary>
		/// Stopping all sounds before the click keeps the previous machine's sounds from playing on
		/// into the next one loaded by Slot.Init.
		/// </summary>
		public void OnChangeSlotMachineButtonPressed()
		{
			LogMessage.Log(string.Format("{0}: More click", name), LogMessage.LogType.Info);
			if (_isSpinButtonDown)
				return;

			GenericSingleton<AnalyticsManager>.Instance.SendEvent("Switched Theme", 1f, true, false, null);
			HandleOnChangeSlotPress();
			GameManager.Instance.Sound.StopAllSounds();
			GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.GenericClick);
			GameManager.Instance.Slot.Init(GenericSingleton<MachinesManager>.Instance.GetNextMachine());
			JackpotBar.UpdateBar();
		}

		/// <summary>
		/// Not a pure query: when credits are below the bet it also records state, counts analytics
		/// and opens a dialog. For example, 500 credits against a 1000 bet returns false and shows
		/// an offer, while credits equal to the bet are enough. The dialog is chosen in order: an
		/// unredeemed triple offer, then an unexpired and unredeemed single offer, then the normal
		/// purchase dialog.
		/// </summary>
		public bool CanSpin()
		{
			UserDataManager userDataManager = GenericSingleton<UserDataManager>.Instance;
			int userBet = userDataManager.CurrentBet;

			if (userDataManager.User.Credits < userBet)
			{
				_isSpinButtonDown = false;
				_isOutOfCoins = true;
				_currentPurchaseCount = GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimePurchaseCount;

				BestVegasTournament tournament = GameManager.Instance.Tournament.CurrentTournament;
				// The tournament out-of-coins counter is only raised while the current tournament
				// is still running.
				if (!tournament.IsCompleted)
				{
					GenericSingleton<TournamentSessionStatistics>.Instance.TournamentData[tournament.TournamentRank].OutOfCoins++;
				}
				GenericSingleton<AnalyticsManager>.Instance.SendEvent("NotEnoughCoins", 1f, true, false, null);

				var specialOffer = GenericSingleton<SpecialOffersManager>.Instance;
				if (specialOffer.TripleOfferData != null && !specialOffer.IsRedeemed())
				{
					GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "PopupNoMoreCoinsTripleSpecialOffer";
					DialogManager.Instance.ShowNewDialog(new SpecialOfferTripleDialogPayload(DialogPriority.High));
				}
				else if (specialOffer.SingleOfferData != null && !specialOffer.HasSingleOfferExpired() && !specialOffer.IsRedeemed())
				{
					GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "PopupNoMoreCoinsSpecialOffer";
					DialogManager.Instance.ShowNewDialog(new SpecialOfferDialogPayload(DialogPriority.High, true));
				}
				else
				{
					GenericSingleton<AnalyticsManager>.Instance.PurchaseTriggerString = "PopupNoMoreCoinsNormal";
					DialogManager.Instance.ShowNewDialog(new PurchaseOpenDialogPayload(DialogPriority.High, true));
				}

				return false;
			}

			return true;
		}

        /// <summary>
        /// Restores the idle layout and also makes the auto-spin and Stop buttons interactable
        /// again.
        /// </summary>
        public void ResetAllButtons()
        {
            _isAutoSpin = false;
            AutoSpinInactiveButton.gameObject.SetActive(!_isAutoSpin);
            AutoSpinActiveButton.gameObject.SetActive(_isAutoSpin);

            AutoSpinInactiveButton.interactable = true;
            AutoSpinActiveButton.interactable = true;

            SpinButton.gameObject.SetActive(true);
            _maxBet.SetState(true);
            StopButton.gameObject.SetActive(false);
            StopButton.interactable = true;
            PaytableButton.interactable = true;
            BetSelector.Interactable = true;

            ChangeSlotButton.interactable = true;
        }

		protected void OnEnable()
		{
			// Paired with the unsubscribe in OnDisable, so a disabled bar does not update its
			// text.
			_creditsCounter.ResultUpdate += _creditsCounter_ResultUpdate;
		}

		protected void OnDisable()
		{
			_creditsCounter.ResultUpdate -= _creditsCounter_ResultUpdate;
		}

		private void _creditsCounter_ResultUpdate(object sender, GenericEventArgs<long> e)
		{
			_wonCount = e.Argument;
			// Values over the 1,000,000,000 threshold are passed to the helper's over-threshold
			// money formatting.
			TotalWonText.text = StringFormatHelper.FormatMoneyOverThreshold(_wonCount, 1000000000);
		}

		/// <summary>
		/// Example: shown 200 and target 200, then UpdateScore(300, 1.5f) sets the target to 500,
		/// and the counter runs linearly from 200 to 500 over 1.5 seconds with the counter sound.
		/// </summary>
		public void UpdateScore(long scoreAdd, float timeSecs)
		{
			_wonCountTotal += scoreAdd;
			_creditsCounter.StartCounting(_wonCount, _wonCountTotal, timeSecs, EasingFunctionType.Linear, true, SoundManager.SoundType.Counter);
		}

		public void ResetScore()
		{
			_wonCount = 0;
			_wonCountTotal = 0;
			_creditsCounter.Reset();
		}

        public void ResetBottomBar()
        {
            // The text is set to "0" right away, because the counter reset below may not push a
            // new value.
            TotalWonText.text = "0";
            BottomTextBar.text = GenericSingleton<MachinesManager>.Instance.CurrentMachine.Name;

            ResetAllButtons();
			ResetScore();
        }

        /// <summary>
        /// Must be started as a coroutine. It checks once per frame until the counter stops, then
        /// stops the WinRow sound, so the win sound lasts as long as the count-up.
        /// </summary>
        public IEnumerator WaitAndStopWinSound()
        {
             while (_creditsCounter.IsRunning)
             {
                 yield return new WaitForEndOfFrame();
             }

             GameManager.Instance.Sound.StopSound(SoundManager.SoundType.WinRow, 0f);
        }

        /// <summary>
        /// Shows the Facebook login dialog to guests in A/B group 2 who ran out of coins and have
        /// not bought anything since. For example, a count of 3 saved in CanSpin and still 3 here
        /// shows the dialog. Clearing the flag limits this to once per out-of-coins event.
        /// </summary>
        private void VerifyPurchase(CloseGenericWaitingForPayload payload)
		{
            if (_isOutOfCoins &&
                GenericSingleton<AnalyticsManager>.Instance.ABTestGroup == 2 &&
                GenericSingleton<UserDataManager>.Instance.IsGuest &&
                _currentPurchaseCount == GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimePurchaseCount)
            {
				_isOutOfCoins = false;
				var payload2 = new GenericOpenDialogPayload(DialogPriority.High, "FB_Log_In_2");
				DialogManager.Instance.ShowNewDialog(payload2);
				LoginFlowMananger.HandleFacebookDialogUserResponse(payload2);
			}
		}
	}
}
