/*
 * Builds analytics event payloads and sends them to Facebook, Mixpanel and Fabric Answers. Shared
 * properties are rebuilt from several singletons on every access: a basic set for all platforms
 * and a Mixpanel set, which are merged into a full set. SendEvent and SendPurchaseEvent merge
 * these with per-event dictionaries from the Get…EventData methods. If the user is an admin, they
 * store a formatted string in EventList instead of sending; otherwise they send only while a
 * network connection exists. Each property group is gathered in its own try block, so a failure
 * drops only that group's keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Fabric.Answers;
using UnityEngine;
using Object = System.Object;

namespace Assets.Scripts.Analytics
{
	public class AnalyticsManager : GenericSingleton<AnalyticsManager>
	{
		#region Properties

		/// <summary>
		/// Created on first read through EventList, so it is never null for callers.
		/// </summary>
		private List<string> _eventList;

		/// <summary>
		/// Reported as-is in the PurchaseTrigger key by GetPurchaseEventData, so it must hold the
		/// right trigger before a purchase is sent.
		/// </summary>
		public string PurchaseTriggerString;

		public List<string> EventList
		{
			get
			{
				if (_eventList == null)
				{
					_eventList = new List<string>();
				}
				return _eventList;
			}
		}

		public int ABTestGroup
		{
			// Stored in PlayerPrefs so the group survives restarts; 0 is reported when no group
			// was ever set.
			get { return PlayerPrefs.HasKey("ABTestGroup") ? PlayerPrefs.GetInt("ABTestGroup") : 0; }
			set { PlayerPrefs.SetInt("ABTestGroup", value); }
		}

		/// <summary>
		/// Generate list of common events that are sent only to Mixpanel.
		/// </summary>
		private Dictionary<string, Object> GlobalPropertiesMixpanel
		{
			get
			{
				var eventsDictionary = new Dictionary<string, Object>();
				// Offline, every key is skipped and an empty dictionary is returned, not null.
				if (!NetworkConnection.CheckConnection())
					return eventsDictionary;

				try
				{
					// The dictionary initializer is fully evaluated before the assignment, so if
					// any value throws, none of this group's keys are added and earlier groups are
					// kept.
					eventsDictionary = eventsDictionary.Concat(new Dictionary<string, Object>
					{
						{"SessionSpinCount", GenericSingleton<AppSessionProperties>.Instance.SessionSpinCount},
						{"SessionCreditsBought", GenericSingleton<AppSessionProperties>.Instance.SessionCreditsBought},
						{"SessionBonusCollectedSum", GenericSingleton<AppSessionProperties>.Instance.SessionBonusCollectedSum},
						{"Platform", Application.platform.ToString()}
					}).ToDictionary(k => k.Key, v => v.Value);
				}
				catch (Exception exception)
				{
					LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
				}

				try
				{
					// A missing User or Statistics object throws here and loses all thirteen user
					// keys at once.
					eventsDictionary = eventsDictionary.Concat(new Dictionary<string, Object>
					{
						{"UserFBID", GenericSingleton<UserDataManager>.Instance.User.FbId},
						{"UserGuestID", GenericSingleton<UserDataManager>.Instance.User.GuestId},
						{"XPPoints", (int) GenericSingleton<UserDataManager>.Instance.User.Xp},
						{"UserType", !GenericSingleton<UserDataManager>.Instance.IsGuest ? "facebook" : "guest"},
						{"LTCreditsSpent", GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimeCreditsSpent},
						{"LTCreditsWon", GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimeCreditsWon},
						{"LTCreditsBought", GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimeCreditsBought},
						{"LastPurchasePackageName", GenericSingleton<UserDataManager>.Instance.User.Statistics.LastPurchasePackageName},
						{"LastPurchasePackageAmount", GenericSingleton<UserDataManager>.Instance.User.Statistics.LastPurchasePackageAmount},
						{"LastPurchasePackagePrice", GenericSingleton<UserDataManager>.Instance.User.Statistics.LastPurchasePackagePrice},
						{"NextDailyBonusAmount", GenericSingleton<UserDataManager>.Instance.User.NextDailyBonusAmount},
						{"PlayedYesterday", GenericSingleton<UserDataManager>.Instance.User.NextDailyBonusAmount > 0 && !GenericSingleton<UserDataManager>.Instance.IsDailyBonusExpired()},
						{"PreviousBet", GenericSingleton<LocalSettingsManager>.Instance.LocalData.UserPreviousBet}
					}).ToDictionary(k => k.Key, v => v.Value);
				}
				catch (Exception exception)
				{
					LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
				}

				try
				{
					// An exception in any value, such as an empty ProgressionList, drops all nine
					// data-version, jackpot and machine keys together.
					eventsDictionary = eventsDictionary.Concat(new Dictionary<string, Object>
					{
						{"TournamentDataVersion", GenericSingleton<GameProperties>.Instance.GameData.Tournament.Version},
						{"JackpotDataVersion", GenericSingleton<GameProperties>.Instance.GameData.Jackpot.Version},
						{"GameDataVersion", GenericSingleton<GameProperties>.Instance.GameData.Version},
						{"BonusDataVersion", GenericSingleton<GameProperties>.Instance.GameData.Bonus.Version},
						{"ProgressionDataVersion", GenericSingleton<GameProperties>.Instance.GameData.ProgressionList[0].Version},
						{"JackpotRank1Amount", !IsJackpotInitialized() ? 0 : GameManager.Instance.Jackpot.Jackpots.Jackpots[0].Prize},
						{"JackpotRank2Amount", !IsJackpotInitialized() ? 0 : GameManager.Instance.Jackpot.Jackpots.Jackpots[1].Prize},
						{"JackpotRank3Amount", !IsJackpotInitialized() ? 0 : GameManager.Instance.Jackpot.Jackpots.Jackpots[2].Prize},
						{"MachineName", GenericSingleton<MachinesManager>.Instance.CurrentMachine.Name}
					}).ToDictionary(k => k.Key, v => v.Value);
				}
				catch (Exception exception)
				{
					LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
				}

				return eventsDictionary;
			}
		}

		/// <summary>
		/// Generate list of common events that should be sent in all analytic platforms.
		/// </summary>
		private Dictionary<string, Object> GlobalPropertiesBasic
		{
			get
			{
				var eventsDictionary = new Dictionary<string, Object>();
				// Same offline rule as the Mixpanel set: an empty dictionary and no singleton
				// access.
				if (!NetworkConnection.CheckConnection())
					return eventsDictionary;

				try
				{
					eventsDictionary = eventsDictionary.Concat(new Dictionary<string, Object>
					{
						{"ABTestGroup", ABTestGroup},
						{"DaysSinceInstall", GetDaysPassed(Helpers.Helpers.ConvertDateTime(GenericSingleton<LocalSettingsManager>.Instance.LocalData.InstallDate))},
						{"SessionCreditsSpent", GenericSingleton<AppSessionProperties>.Instance.SessionCreditsSpent},
						{"SessionCreditsWon", GenericSingleton<AppSessionProperties>.Instance.SessionCreditsWon},
						{"SessionPurchaseCount", GenericSingleton<AppSessionProperties>.Instance.SessionPurchaseCount}
					}).ToDictionary(k => k.Key, v => v.Value);
				}
				catch (Exception exception)
				{
					LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
				}

				try
				{
					eventsDictionary = eventsDictionary.Concat(new Dictionary<string, Object>
					{
						{"UserID", GenericSingleton<UserDataManager>.Instance.User.Uid},
						{"CreditsBalance", (int) GenericSingleton<UserDataManager>.Instance.User.Credits},
						{"Level", GenericSingleton<UserDataManager>.Instance.Level},
						{"LTSessionCount", GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimeSessionCount},
						{"LTPurchaseCount", GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimePurchaseCount},
						{"LTSpent", GenericSingleton<UserDataManager>.Instance.User.Statistics.LifeTimeSpent},
						{"DaysSinceLastPurchase", GetDaysPassed(GenericSingleton<UserDataManager>.Instance.User.Statistics.DateOfLastPurchase)},
						{"Bet", GenericSingleton<UserDataManager>.Instance.CurrentBet}
					}).ToDictionary(k => k.Key, v => v.Value);
				}
				catch (Exception exception)
				{
					LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
				}

				try
				{
					eventsDictionary = eventsDictionary.Concat(new Dictionary<string, Object>
					{
						{"CurrentTournamentLevel", !IsTournamentInitialized() ? 0 : GameManager.Instance.Tournament.CurrentTournament.TournamentRank + 1},
						{"CurrentJackpotAmount", !IsJackpotInitialized() || GameManager.Instance.Jackpot.CurrentJackpot == null ? 0 : GameManager.Instance.Jackpot.CurrentJackpot.Prize}
					}).ToDictionary(k => k.Key, v => v.Value);
				}
				catch (Exception exception)
				{
					LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
				}

				return eventsDictionary;
			}
		}

		/// <summary>
		/// Generate full list of common events, sent to Mixpanel.
		/// </summary>
		public Dictionary<string, Object> GlobalPropertiesFull
		{
			get
			{
				// Both sets are rebuilt on each access. ToDictionary would throw on a shared key,
				// so the two sets must keep distinct keys.
				return GlobalPropertiesMixpanel.Concat(GlobalPropertiesBasic).ToDictionary(k => k.Key, v => v.Value);
			}
		}

		#endregion
		#region Event data

		/// <summary>
		/// Unlike GetPurchaseEventData, this does no network check and always returns a dictionary.
		/// </summary>
		public Dictionary<string, Object> GetAchievedLevelEventData(int levelBonusAmount)
		{
			return new Dictionary<string, Object>()
			{
				{"LevelBonusAmount", levelBonusAmount}
			};
		}

		#region Purchase

		/// <summary>
		/// String constants for purchase triggers; nothing in this class checks that
		/// PurchaseTriggerString holds one of them.
		/// </summary>
		public class PurchaseTriggerName
		{
			public const string ButtonBuy = "ButtonBuy";
			public const string ButtonGetCredits = "ButtonGetCredits";
			public const string ButtonSpecialOffer = "ButtonSpecialOffer";
			public const string ButtonSaleOffer = "ButtonSaleOffer";
			public const string PopupSaleOffer = "PopupSaleOffer";
			public const string PopupNoMoreCoinsNormal = "PopupNoMoreCoinsNormal";
			public const string PopupNoMoreCoinsSpecialOffer = "PopupNoMoreCoinsSpecialOffer";
			public const string PopupNoMoreCoinsTripleSpecialOffer = "PopupNoMoreCoinsTripleSpecialOffer";
			public const string PopupSpecialOffer = "PopupSpecialOffer";
			public const string Unknown = "Unknown";
		}

		public class PurchaseDialogName
		{
			public const string Regular = "regular";
			public const string SpecialOffer = "special offer";
			public const string TripleOffer = "triple offer";
			public const string SaleOffer = "sale offer";
		}

		/// <summary>
		/// Returns null offline, which SendPurchaseEvent replaces with an empty dictionary.
		/// </summary>
		public Dictionary<string, Object> GetPurchaseEventData(string currency, InAppProduct package)
		{
			if (!NetworkConnection.CheckConnection())
				return null;
			
			return new Dictionary<string, Object>()
			{
				{"Currency", currency},
				{"PackageName", package.MarketId},
				{"PackageAmount", package.Coins},
				{"PackagePrice", package.Price},
				{"FTD", GenericSingleton<UserDataManager>.Instance.IsFTD()},
				{"PurchaseTrigger", PurchaseTriggerString}
			};
		}
		
		#endregion
		#region Tournament

		/// <summary>
		/// The rank must index an existing TournamentData entry, because its out-of-coins count,
		/// bet count and average bet are read for that rank.
		/// </summary>
		public Dictionary<string, Object> GetTournamentEventData(int rank, long prizeWon, int place, long pot, int bots, long points)
		{
			return new Dictionary<string, Object>
			{
				{"TournamentPrizeWon", prizeWon},
				{"TournamentPlace", place},
				{"TournamentPot", pot},
				{"TournamentBots", bots},
				{"TournamentOutOfCoins", GenericSingleton<TournamentSessionStatistics>.Instance.TournamentData[rank].OutOfCoins},
				{"TournamentTotalBets", GenericSingleton<TournamentSessionStatistics>.Instance.TournamentData[rank].Bets.Count},
				{"TournamentPoints", points},
				{"TournamentAverageBet", GenericSingleton<TournamentSessionStatistics>.Instance.GetAverageBet(rank)}
			};
		}

		#endregion
		#region Jackpot

		public Dictionary<string, Object> GetJackpotWonEventData()
		{
			// Stays 0 when offline, when the jackpot is not ready, or when its start time is
			// unset.
			var jackpotTimeSinceReset = 0;
			if (NetworkConnection.CheckConnection() && IsJackpotInitialized())
			{
				var startTime = GameManager.Instance.Jackpot.CurrentJackpot.StartTime;
				// Duration is taken as whole hours; the int cast drops any fraction before the
				// TimeSpan is built.
				var jackpotDuration = new TimeSpan((int) GameManager.Instance.Jackpot.CurrentJackpot.Duration, 0, 0);
				if (startTime != default(DateTime))
				{
					// Seconds since the jackpot period ended. Example: start 10:00, duration 2
					// hours, now 13:30 gives 3.5h − 2h = 5400 seconds. It is negative if the
					// period has not ended yet.
					jackpotTimeSinceReset = (int) (Helpers.Helpers.GetCurrentTime() - startTime - jackpotDuration).TotalSeconds;
				}
			}
			
			return new Dictionary<string, Object>
			{
				{"JackpotTimeSinceReset", jackpotTimeSinceReset}
			};
		}

		public Dictionary<string, Object> GetJackpotResetEventData(long jackpotResetAmount, int jackpotResetLevel,
			long jackpotResetNewAmount)
		{
			// Starts from the won-event data, so reset events also carry JackpotTimeSinceReset.
			return GetJackpotWonEventData().Concat(new Dictionary<string, object>
			{
				{"JackpotResetAmount", jackpotResetAmount},
				{"JackpotResetLevel", jackpotResetLevel},
				{"JackpotResetNewAmount", jackpotResetNewAmount}
			}).ToDictionary(k => k.Key, v => v.Value);
		}

		#endregion
		#region Bonuses

		/// <summary>
		/// Bonus type labels; GetBonusEventData accepts any string, so these values are not
		/// enforced.
		/// </summary>
		public class BonusType
		{
			public const string Facebook = "facebook";
			public const string LevelUp = "levelup";
			public const string Daily = "daily";
			public const string Hourly = "hourly";
			public const string Campaign = "campaign";
		}

		public Dictionary<string, Object> GetBonusEventData(string bonusType, int bonusAmount)
		{
			return new Dictionary<string, Object>
			{
				{"BonusType", bonusType},
				{"BonusAmount", bonusAmount}
			};
		}


		#endregion

		#endregion
		#region Events sending

		/// <summary>
		/// Sends one event for FB, Mixpanel & Fabric.
		/// The event data includes common event data and additional event data.
		/// </summary>
		public void SendEvent(string eventName, float valueToSum, bool sendToFB = true, bool sendToMixpanel = true, Dictionary<string, Object> extraEvents = null)
		{
			// The basic set here is built separately from the copy inside GlobalPropertiesFull, so
			// the singletons are read twice per event.
			var eventBasicData = GlobalPropertiesBasic;
			var eventFullData = GlobalPropertiesFull;
			if (extraEvents != null)
			{
				// Extra keys must not match any global key, or ToDictionary throws and the event
				// is not sent.
				eventFullData = eventFullData.Concat(extraEvents).ToDictionary(k => k.Key, v => v.Value);
				eventBasicData = eventBasicData.Concat(extraEvents).ToDictionary(k => k.Key, v => v.Value);
			}

			LogMessage.Log("App event was triggered: " + eventName, LogMessage.LogType.Info);

			// Admins never reach the platforms: the full payload is only kept in EventList and
			// logged at debug level.
			if (Helpers.Helpers.IsAdmin())
			{
				var logString = string.Format("App event [{0}] was triggered with data:{1}", eventName, DataToString(eventFullData));
				EventList.Add(logString);
				LogMessage.Log(logString, LogMessage.LogType.Debug);
				return;
			}

			// Offline events are logged as triggered but are not sent or queued.
			if (!NetworkConnection.CheckConnection())
				return;

			if (sendToFB)
			{
				// Only Facebook receives valueToSum, and it gets the basic set, not the full one.
				GenericSingleton<FacebookHelper>.Instance.SendAppEvent(eventName, valueToSum, eventBasicData);
			}

			if (sendToMixpanel)
			{
				Mixpanel.SendEvent(eventName, eventFullData);
			}
			// Only the Answers call is guarded; an exception from Facebook or Mixpanel propagates
			// and skips the later sends.
			try
			{
				Answers.LogCustom(eventName, eventBasicData);
			}
			catch (Exception exception)
			{
				LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
			}
		}

		/// <summary>
		/// Sends one event for FB, Fabric & Mixpanel
		/// </summary>
		public void SendPurchaseEvent(string currency, InAppProduct package)
		{
			string eventName = "Purchased";
			// The fallback keeps the Concat calls working when GetPurchaseEventData returns null
			// offline.
			var purchaseEventData = GetPurchaseEventData(currency, package) ?? new Dictionary<string, Object>();
			var eventBasicData = GlobalPropertiesBasic.Concat(purchaseEventData).ToDictionary(k => k.Key, v => v.Value);
			var eventFullData = GlobalPropertiesFull.Concat(purchaseEventData).ToDictionary(k => k.Key, v => v.Value);

			LogMessage.Log("App event was triggered: " + eventName, LogMessage.LogType.Info);

			// Same admin rule as SendEvent: the event is recorded locally and nothing is sent.
			if (Helpers.Helpers.IsAdmin())
			{
				var logString = string.Format("App event [{0}] was triggered with data:{1}", eventName, DataToString(eventFullData));
				EventList.Add(logString);
				LogMessage.Log(logString, LogMessage.LogType.Debug);
				return;
			}

			if (!NetworkConnection.CheckConnection())
				return;

			// Purchases always go to all three platforms; there are no per-platform flags as in
			// SendEvent.
			GenericSingleton<FacebookHelper>.Instance.SendPurchaseEvent(package.Price, currency, eventBasicData);
			Mixpanel.SendEvent(eventName, eventFullData);
			try
			{
				// Answers takes the price as a decimal, so it is converted here; the two empty
				// strings fill its item name and type arguments.
				Answers.LogPurchase(Convert.ToDecimal(package.Price), currency, true, string.Empty, string.Empty, package.MarketId, eventBasicData);
			}
			catch (Exception exception)
			{
				LogMessage.LogCaughtException(exception.Message, exception.StackTrace);
			}
		}

		/// <summary>
		/// With no argument, it formats the current full global set.
		/// </summary>
		public string DataToString(Dictionary<string, Object> eventsDictionary = null)
		{
			var returnString = string.Empty;
			if (eventsDictionary == null)
				eventsDictionary = GlobalPropertiesFull;

			foreach (var entry in eventsDictionary)
			{
				// Each entry is prefixed with a newline, so {"A": 1} becomes newline, "A: 1", then
				// the trailing newline added below.
				returnString = returnString + Environment.NewLine + string.Format("{0}: {1}", entry.Key, entry.Value);
			}

			returnString = returnString + Environment.NewLine; //For better readability when writing many events in a row

			return returnString;
		}

		#endregion
		#region Helper

		/// <summary>
		/// Gets the days passed from certain date.
		/// </summary>
		/// <param name="date">The date in DateTime format.</param>
		private int GetDaysPassed(string date)
		{
			// A null or empty date counts as 0 days instead of failing to parse.
			if (string.IsNullOrEmpty(date))
				return 0;

			// The absolute value makes future dates count as positive days. Math.Round uses
			// banker's rounding: 2.6 days gives 3, 2.5 gives 2 and 3.5 gives 4.
			return (int)Math.Abs(Math.Round((Helpers.Helpers.GetCurrentTime() - Helpers.Helpers.ConvertDateTime(date)).TotalDays));
		}

		private bool IsJackpotInitialized()
		{
			// The checks short-circuit in order, so Jackpots and CurrentJackpot are read only
			// after the Jackpot object exists and reports ready.
			return GameManager.Instance.Jackpot != null && GameManager.Instance.Jackpot.IsReady() &&
				GameManager.Instance.Jackpot.Jackpots.Jackpots.Count > 0 && GameManager.Instance.Jackpot.CurrentJackpot != null;
		}

		private bool IsTournamentInitialized()
		{
			// Same short-circuit order as the jackpot check: null, then ready, then a non-empty
			// Tournaments array, then a current tournament.
			return GameManager.Instance.Tournament != null && GameManager.Instance.Tournament.IsReady() && GameManager.Instance.Tournament.Tournaments.Length > 0
				&& GameManager.Instance.Tournament.CurrentTournament != null;
		}

		#endregion
	}
}
