/*
 * Keeps the list of live jackpots, saved as JSON in PlayerPrefs. Load restores the saved list, or
 * builds one jackpot per rank from game properties, then selects the jackpot for the current bet.
 * After Start, two coroutines run. One adds to every prize every PrizeUpdateTime seconds and
 * forwards the new prize to the bar. The other checks every CheckForResetTimeInterval seconds
 * whether each jackpot should reset to a new random start prize. Bet changes pick the jackpot
 * whose credit-multiplier range contains the bet and switch the bar to it.
 */
using Assets.Scripts.Analytics;
using Assets.Scripts.Common;
using Assets.Scripts.Events;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.Managers;
using Assets.Scripts.Network;
using ProtocolBuffers.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Managers
{
	public class JackpotManager : MonoBehaviour
	{
		private const int CheckForResetTimeInterval = 120;
		public const float PrizeUpdateTime = 5f;

		public LiveJackpots Jackpots;
		public JackpotBarManager JackpotBar;
		public LiveJackpotData CurrentJackpot { get; set; }

		protected void Start()
		{
			StartCoroutine(CheckForReset());
			StartCoroutine(IncreasePrizes());
			Events.Events.onBetChanged += OnBetChanged;
		}

		public LiveJackpotData SetJackpotByCreditMultiplier(int creditMultiplier)
		{
			if (!IsReady())
			{
				return null;
			}

			// Ranges are half-open, [BetMin, BetMax). For example, if rank min bets are 1, 5 and
			// 20, a multiplier of 7 falls in rank 1, and 20 or more falls in the last rank. If the
			// list is not loaded, or no range matches, the method returns null.
			foreach (LiveJackpotData jackpot in Jackpots.Jackpots)
			{
				if (creditMultiplier >= jackpot.BetMin && creditMultiplier < jackpot.BetMax)
				{
					return jackpot;
				}
			}
			return null;
		}

		public void ResetJackpot(string jackpotId, bool initialReset = false)
		{
			LiveJackpotData jackpot = null;
			// The loop does not stop at the first match, so the last jackpot with this Id is the
			// one reset.
			foreach (LiveJackpotData data in Jackpots.Jackpots)
			{
				if (data.Id == jackpotId)
				{
					jackpot = data;
				}
			}

			// Unity's integer Random.Range excludes its upper bound, so the start prize is at
			// least the rank's min and below its max.
			JackpotData jackpotData = GenericSingleton<GameProperties>.Instance.GameData.Jackpot;

			// Random value for the new jackpot prize.
			int amount = UnityEngine.Random.Range(
				jackpotData.JackpotStartMinList[jackpot.Rank],
				jackpotData.JackpotStartMaxList[jackpot.Rank]);

			if (!initialReset)
			{
				var eventData = AnalyticsManager.Instance.GetJackpotResetEventData(jackpot.Prize, jackpot.Rank, amount);
				AnalyticsManager.Instance.SendEvent("JackpotReset", 1f, true, true, eventData);
			}

			// Picks a random age for the new jackpot. It is capped at JackpotResetTimeMaxHours and
			// back-dated into StartTime, so HoursPassed reports that many hours right after the
			// reset.
			int hoursPassed = UnityEngine.Random.Range(1, HoursPassed(jackpot));

			if (hoursPassed > jackpotData.JackpotResetTimeMaxHours)
			{
				hoursPassed = jackpotData.JackpotResetTimeMaxHours;
			}

			jackpot.Duration = hoursPassed;
			// Reduce the hour passed to make it seem hours passed since last reset (gets calculated with utc)
			jackpot.StartTime = Helpers.Helpers.GetCurrentTime() - new TimeSpan(hoursPassed, 0, 0);
			jackpot.Prize = amount;
			jackpot.Id = Helpers.Helpers.RandomString(6);

			Save();
		}

		public int HoursPassed(LiveJackpotData jackpot)
		{
			// Whole hours since StartTime, rounded down. For example, 2 h 59 min gives 2.
			return Mathf.FloorToInt((float)(Helpers.Helpers.GetCurrentTime() - jackpot.StartTime).TotalHours);
		}

		private void OnBetChanged(int currentBet)
		{
			// Integer division turns the bet into a credit multiplier. For example, a bet of 250
			// with a credit value of 10 gives 25.
			int creditMultiplier = currentBet / GenericSingleton<MachinesManager>.Instance.CurrentMachine.CreditValue;
			CurrentJackpot = SetJackpotByCreditMultiplier(creditMultiplier);
			JackpotBar.SwitchJackpot(CurrentJackpot);
		}

		// Determines if the Jackpot needs to reset
		// The chances to reset the jackpot are increasing with the hours passed
		// X^2/(A+X^2)
		// where A is the starting chance stated in game properties.
		private bool NeedsToReset(LiveJackpotData jackpot, int reduceChance)
		{
			JackpotData jackpotData = GenericSingleton<GameProperties>.Instance.GameData.Jackpot;

			int hoursPassed = HoursPassed(jackpot);

			if (hoursPassed >= jackpotData.JackpotMaxHours)
			{
				return true;
			}

			// For example, with JackpotStartingChance 100 and 10 hours passed, x2 is 100 and the
			// chance is 100/200 = 0.5. A reduceChance of 10 lowers that to 0.05. Zero or negative
			// values leave the chance unreduced.
			float x2 = hoursPassed * hoursPassed;
			float chance = x2 / (jackpotData.JackpotStartingChance + x2);

			if (reduceChance > 0)
			{
				chance /= reduceChance;
			}

			if (UnityEngine.Random.value <= chance)
			{
				return true;
			}
			return false;
		}

		private IEnumerator CheckForReset()
		{
			while (true)
			{
				yield return new WaitForSeconds(CheckForResetTimeInterval);

				if (!IsReady())
				{
					continue;
				}

				foreach (LiveJackpotData jackpot in Jackpots.Jackpots)
				{
					// The periodic check divides the chance by 10, so resets during play are much
					// rarer than on Load, which passes 0.
					if (NeedsToReset(jackpot, 10))
					{
						ResetJackpot(jackpot.Id);
					}
				}
			}
		}

		private IEnumerator IncreasePrizes()
		{
			while (true)
			{
				yield return new WaitForSeconds(PrizeUpdateTime);

				if (!IsReady())
				{
					continue;
				}

				foreach (LiveJackpotData jackpot in Jackpots.Jackpots)
				{
					// Each tick, the current Prize becomes OldPrize before the increase is added.
					// This gives the bar the start and end values for its count. The bar ignores
					// jackpots that are not shown.
					long increaseAmount = JackpotHelper.GenerateIncreaseAmountForJackpot(jackpot, PrizeUpdateTime);
					jackpot.OldPrize = jackpot.Prize;
					jackpot.Prize += increaseAmount;
					
					JackpotBar.UpdatePrize(jackpot, PrizeUpdateTime);
				}
			}
		}

		public void Load()
		{
			if (PlayerPrefs.HasKey("Jackpots"))
			{
				var savedString = PlayerPrefs.GetString("Jackpots");
				Jackpots = cyreno.Unity.Infrastructure.Serialization.Json.JsonMapper.Default.ToObject<LiveJackpots>(savedString);

				foreach (LiveJackpotData jackpot in Jackpots.Jackpots)
				{
					// Saved jackpots that have aged get a full-chance reset roll on load.
					if (NeedsToReset(jackpot, 0))
					{
						ResetJackpot(jackpot.Id);
					}
				}
			}
			else
			{
				JackpotData jackpotData = GenericSingleton<GameProperties>.Instance.GameData.Jackpot;
				TournamentData tournamentData = GenericSingleton<GameProperties>.Instance.GameData.Tournament;

				if (Jackpots == null)
				{
					Jackpots = new LiveJackpots();
					Jackpots.Jackpots = new List<LiveJackpotData>();
				}

				for (var i = 0; i < jackpotData.JackpotStartMinList.Count; i++)
				{
					var newJackpot = new LiveJackpotData();
					newJackpot.Rank = i;
					newJackpot.BetMin = tournamentData.TournamentMinBetList[i];
					// Each rank's BetMax is the next rank's minimum bet. The last rank is
					// open-ended at Int32.MaxValue, so the bet ranges are contiguous.
					newJackpot.BetMax = Int32.MaxValue;
					if (i + 1 < tournamentData.TournamentMinBetList.Count)
					{
						newJackpot.BetMax = tournamentData.TournamentMinBetList[i + 1];
					}
					newJackpot.MaxBetStep = GetBetStepByMultipier(newJackpot.BetMax);
					Jackpots.Jackpots.Add(newJackpot);
					// The new entry is looked up by its still-unassigned Id. ResetJackpot gives it
					// its Id, start prize and start time, then saves the list.
					ResetJackpot(newJackpot.Id, true);
				}
			}

			// Selects the jackpot for the stored bet, so the bar is ready after loading.
			OnBetChanged(GenericSingleton<UserDataManager>.Instance.CurrentBet);
		}

		private int GetBetStepByMultipier(int multiplier)
		{
			var minBet = GenericSingleton<MachinesManager>.Instance.CurrentMachine.CreditValue * multiplier;
			var betSteps = GameManager.Instance.Slot.GetBetStepValues();

			for (int k = 0; k < betSteps.Length; k++)
			{
				if (betSteps[k] == minBet)
				{
					// Returns the step just below the one equal to CreditValue × multiplier. For
					// example, with credit value 10, multiplier 5 and steps 10, 20, 50, 100, the
					// match is at index 2, so the result is 1. With no match, the result is the
					// last step.
					return k - 1;
				}
			}

			return betSteps.Length - 1;
		}

		public void Save()
		{
			var jsonData = cyreno.Unity.Infrastructure.Serialization.Json.JsonMapper.Default.ToJson(Jackpots);
			PlayerPrefs.SetString("Jackpots", jsonData);
		}

		public void Delete()
		{
			PlayerPrefs.DeleteKey("Jackpots");
		}

		public bool IsReady()
		{
			if ((Jackpots == null) ||
				(Jackpots.Jackpots == null))
			{
				return false;
			}
			return true;
		}
	}
}
