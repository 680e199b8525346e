/*
 * Shows one live jackpot: its prize, and the bet range it applies to. SwitchJackpot picks which
 * jackpot is shown. UpdatePrize sets a new target for the shown jackpot. Update then animates the
 * prize text from the jackpot's OldPrize to that target over the given interval. When the
 * animation ends, Prize is written back to the shared jackpot object.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Helpers;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.ScriptableDataObjects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
	public class JackpotBarManager : MonoBehaviour
	{
		public Text PrizeText;
		public Text UpToBetText;
		public Image Background;
		public List<JackpotVisualData> RankVisuls;

		private LiveJackpotData _currentJackpot;
		private bool _isCounting;
		private float _currentTimer;
		private long _targetPrize;
		private float _countingTimeInterval;

		private void Start()
		{
		}

		protected void Update()
		{
			if (_isCounting)
			{
				if (_currentJackpot.OldPrize == _targetPrize)
				{
					return;
				}

				// Progress is the fraction of the interval used so far. For example, with an
				// interval of 5 s, 2.5 s elapsed, OldPrize 1000 and target 1500, the text shows
				// 1250. Once progress reaches 1, the exact target is shown and counting stops. The
				// timer is advanced after the check, so the first frame shows OldPrize.
				float countingProgress = _currentTimer / _countingTimeInterval;

				if (countingProgress < 1)
				{
					float newPrize = Mathf.Lerp(_currentJackpot.OldPrize, _targetPrize, countingProgress);
					PrizeText.text = StringFormatHelper.FormatComma(newPrize);
				}
				else
				{
					PrizeText.text = StringFormatHelper.FormatComma(_targetPrize);
					_currentJackpot.Prize = _targetPrize;
					_isCounting = false;
				}
				_currentTimer += Time.deltaTime;
			}
		}

		public void UpdateBar()
		{
			int rank = _currentJackpot.Rank;
			List<LiveJackpotData> jackpots = GameManager.Instance.Jackpot.Jackpots.Jackpots;

			PrizeText.text = StringFormatHelper.FormatMoneyOverThreshold(_currentJackpot.Prize, 100000000);

			int[] betSteps = GameManager.Instance.Slot.GetBetStepValues();
			// The last rank's label says "FROM" the previous rank's top bet step. Every other rank
			// says "UP TO" its own MaxBetStep. Both are indexes into the machine's bet step
			// values.
			if (rank == jackpots.Count - 1)
			{
				UpToBetText.text = "FROM " + StringFormatHelper.FormatComma(betSteps[jackpots[rank - 1].MaxBetStep]) + " BET";
			}
			else
			{
				UpToBetText.text = "UP TO " + StringFormatHelper.FormatComma(betSteps[_currentJackpot.MaxBetStep]) + " BET";
			}
		}

		public void UpdatePrize(LiveJackpotData newJackpot, float countingTimeInterval)
		{
			// Updates for jackpots other than the one shown are ignored. An accepted update
			// restarts the timer, so the count runs again from the jackpot's current OldPrize.
			if (newJackpot.Id != _currentJackpot.Id)
			{
				return;
			}
			_countingTimeInterval = countingTimeInterval;

			_targetPrize = newJackpot.Prize;
			_currentTimer = 0;
			_isCounting = true;
		}

		public void SwitchJackpot(LiveJackpotData newJackpot)
		{
			if (_currentJackpot != null && _currentJackpot.Id == newJackpot.Id)
			{
				return;
			}
			_currentJackpot = newJackpot;
			// Raises the prize right away and starts counting toward it, so a newly selected
			// jackpot animates at once instead of waiting for the next increase tick.
			long amountIncrease = JackpotHelper.GenerateIncreaseAmountForJackpot(_currentJackpot, JackpotManager.PrizeUpdateTime);
			_currentJackpot.OldPrize = _currentJackpot.Prize;
			_currentJackpot.Prize += amountIncrease;
			UpdatePrize(_currentJackpot, JackpotManager.PrizeUpdateTime);
			UpdateBar();
		}
	}
}
