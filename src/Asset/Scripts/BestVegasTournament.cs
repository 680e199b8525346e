/*
 * Runs one tier of a simulated slot tournament, in which generated bots compete with the local
 * player for a prize pool. A timelined timer moves between a tournament timeline and a
 * wait-for-next timeline, and its Started and Continued events start, restore or settle a round.
 * Two repeating timers make bots bet and occasionally join, and after each change the entrants are
 * re-sorted and pushed to a bar view. The state is saved to PlayerPrefs as a JSON snapshot plus a
 * separate delimited bot string, and on resume the elapsed time is covered by fast-forwarding bots
 * in fixed steps. SetBar and SetAvatars must be called before a round starts, and the timer must
 * be begun and then fed time through UpdateTournamentTimer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using cyreno.Unity.Infrastructure.Timers;
using BRIRENEX.Common.Tasks.Timeout;
using ProtocolBuffers.Data;
using Assets.Scripts;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Dialogs.TournamentWinDialog.Scripts;
using Assets.Scripts.ScriptableDataObjects;
using Assets.Scripts.Managers;
using Assets.Scripts.MessengerPayloads;
using Assets.Scripts.Infra;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.Helpers;
using UnityEngine;
using cyreno.Unity.Infrastructure.Serialization.Json;

namespace Asset.Scripts
{
    /// <summary>
    /// One component per tier; _tournamentId keeps each tier's saved data under its own PlayerPrefs
    /// keys.
    /// </summary>
    public class BestVegasTournament : MonoBehaviour
    {
        /// <summary>
        /// Cast to int, the value is the tournament rank and the index into the per-tier config
        /// lists and session statistics, so the order of these members matters.
        /// </summary>
        public enum TournamentType
        {
            Bronze,
            Silver,
            Gold
        }

        /// <summary>
        /// Serves both as the period of the two repeating timers and as the step size of offline
        /// simulation. It is read in Initialize, so later changes do not affect timers already
        /// created.
        /// </summary>
        [Tooltip("Amount of secods between bots' bet"), SerializeField]
        private int _secondsBetweenBets = DefaultSecondsBetweenBets;
        /// <summary>
        /// Prefix of both PlayerPrefs keys, so two components with the same id would overwrite each
        /// other's saves.
        /// </summary>
        [SerializeField]
        private string _tournamentId;
        [SerializeField]
        private TournamentVisualData _visualData;
        [SerializeField]
        private TournamentType _tournamentType;

        private TournamentBarManager _tournamentBar;
        private Sprite[] _botAvatars;

        private GameProperties _gameProperties;   
        private bool _initialized;

        private int _minBet;
        private int _maxBet;
        /// <summary>
        /// Set by EndTournament and cleared when a round starts or is restored. While set, bot
        /// joins, bot bets, player spin handling and the bar's countdown all return early.
        /// </summary>
        private bool _isCompleted;
        /// <summary>
        /// Only tracks whether the tier should draw itself. Hide clears it without touching the
        /// bar's contents.
        /// </summary>
        private bool _isCurrentlyDisplayed;

        /// <summary>
        /// Fires DoFakeUserBet every _secondsBetweenBets; it is started when a round starts or is
        /// restored and stopped by EndTournament.
        /// </summary>
        private UnityTimer _tournamentBotBetTimer;
        /// <summary>
        /// Fires AddFakeUsers on the same period; the round paths and EndTournament stop it.
        /// </summary>
        private UnityTimer _tournamentAddFakeBot;

        /// <summary>
        /// Holds both timelines below; its events drive everything else in the class.
        /// </summary>
        private TimelinedTimer _tournamentTimer;
        private TimerTimeline _tournamentTimeline;
        private TimerTimeline _waitForTournamentTimeline;


        private LiveTournamentData _tournamentData;

        /// <summary>
        /// True once a wait timeline has started or ended. The next tournament Started event passes
        /// it as calledAfterWaitForNext and then clears it.
        /// </summary>
        private bool _endTournamentHandled;
        /// <summary>
        /// Start time of the live round; the snapshot stores it so restores can measure elapsed
        /// time.
        /// </summary>
        private DateTime _lastTournamentStartTime;
        /// <summary>
        /// Id of the timeline that last started or continued; SaveTournamentState uses it to pick
        /// which kind of snapshot to write.
        /// </summary>
        private string _currentTimelineId;

        // Constants
         private const string TournamentTimeLineId = "tournament"; // if you change this, save will be missing
        private const string WaitForTournamentTimeLineId = "wait_for_tournament"; // if you change this, save will be missing
        private const int DefaultSecondsBetweenBets = 5;
        /// <summary>
        /// Sentinel for "no offset": StartNewTournament fast-forwards bots only when the offset is
        /// above zero.
        /// </summary>
        private const float TournamentStartedWithNoOffset = -1f;

        /// <summary>
        /// For an id of "gold" the key is "gold_tournament_data".
        /// </summary>
        private string TournamentLocalDataKey
        {
            get
            {
                return String.Format("{0}_tournament_data", _tournamentId);
            }
        }

        /// <summary>
        /// Holds the bot list that SaveBotsState writes and LoadLastTournamentSnapshot parses.
        /// </summary>
        private string TournamentBotsLocalDataKey
        {
            get
            {
                return String.Format("{0}_tournament_bots_data", _tournamentId);
            }
        }

        #region MonoBehaviour
        /// <summary>
        /// Initialize is guarded by _initialized, so any later call returns at once.
        /// </summary>
        private void Awake()
        {
            // Awake && Start are not always reliable in their calls time, so we need to ensure that caller call Initialize method at specific moment
            Initialize(); 
        }

        /// <summary>
        /// The timelines are created in Initialize, so handlers attached there are detached here.
        /// </summary>
        private void OnDestroy()
        {
            UnsubscribeFromTimerEvents(_tournamentTimeline, _waitForTournamentTimeline);
        }
        #endregion MonoBehaviour

        #region Public

        /// <summary>
        /// Function which initialize TournamentBar.
        /// </summary>
        public void SetBar(TournamentBarManager bar)
        {
            // Must be set before a round starts: the round-start and restore paths call the bar
            // with no null check, while the view methods return early when it is null.
            _tournamentBar = bar;
        }

        /// <summary>
        /// Function which set avatars for bots.
        /// </summary>
        public void SetAvatars(Sprite[] botAvatars)
        {
            // New bots pick a random entry from this array, so it needs at least one sprite before
            // bots can be added.
            _botAvatars = botAvatars;
        }

        #endregion Public

        #region Initialization

        
        /// <summary>
        /// Function which initialize tournament. 
        /// </summary>
        private void Initialize()
        {
            // Makes the method idempotent, so timers and subscriptions are created only once.
            if (_initialized)
            {
                return;
            }

            _endTournamentHandled = false;

            _gameProperties = GenericSingleton<GameProperties>.Instance;

            // Create timers for tournament
            _tournamentTimer = CreateTurnamentControllTimer();

            // Bot bets and bot joins share one period. The round methods start and stop these
            // timers; this method only creates them.
            _tournamentBotBetTimer = UnityTimer.CreateTimer(DoFakeUserBet,
                                                            TimeSpan.FromSeconds(_secondsBetweenBets),
                                                            true, false);

            // Same period as the bet timer, so join and bet ticks stay aligned with the offline
            // simulation steps.
            _tournamentAddFakeBot = UnityTimer.CreateTimer(AddFakeUsers,
                                                           TimeSpan.FromSeconds(_secondsBetweenBets),
                                                           true, false);

            // Subscribe on timer events
            SubscribeOnTimerEvents(_tournamentTimeline, _waitForTournamentTimeline);

            // Set bet param for tournament
            _minBet = GetMinBetForType(_tournamentType);
            // Both limits are in credits. The max is the next tier's minimum, so a bet belongs to
            // tier n when min[n] <= credits < min[n+1].
            _maxBet = GetMaxBetForType(_tournamentType);


            // Set last, so the guard above can only skip a run that has already completed.
            _initialized = true;
        }

        /// <summary>
        /// Subscribe on timer events.
        /// </summary>
        private void SubscribeOnTimerEvents(TimerTimeline tournamentTimeline, TimerTimeline waitTimeline)
        {
            // Tournament timeline events
            tournamentTimeline.Started -= OnTournamentTimelineStarted;
            // Removing before adding keeps repeated subscription from attaching a handler twice;
            // removing a handler that is not attached does nothing.
            tournamentTimeline.Started += OnTournamentTimelineStarted;

            tournamentTimeline.Ended -= OnTournamentTimelineEnded;
            tournamentTimeline.Ended += OnTournamentTimelineEnded;

            tournamentTimeline.Continued -= OnTournamentTimelineContinued;
            tournamentTimeline.Continued += OnTournamentTimelineContinued;

            // Wait timeline events
            waitTimeline.Started -= OnWaitTimelineStarted;
            waitTimeline.Started += OnWaitTimelineStarted;

            waitTimeline.Ended -= OnWaitTimelineEnded;
            waitTimeline.Ended += OnWaitTimelineEnded;

            waitTimeline.Continued -= OnWaitTimelineContinued;
            waitTimeline.Continued += OnWaitTimelineContinued;
        }

        /// <summary>
        /// Unsubscribe from timer events.
        /// </summary>
        private void UnsubscribeFromTimerEvents(TimerTimeline tournamentTimeline, TimerTimeline waitTimeline)
        {
            // Tournament timeline events
            tournamentTimeline.Started -= OnTournamentTimelineStarted;
            // Mirrors SubscribeOnTimerEvents for every event, so the destroyed component receives
            // no timeline callbacks.
            tournamentTimeline.Ended -= OnTournamentTimelineEnded;
            tournamentTimeline.Continued -= OnTournamentTimelineContinued;

            // Wait timeline events
            waitTimeline.Started -= OnWaitTimelineStarted;
            waitTimeline.Ended -= OnWaitTimelineEnded;
            waitTimeline.Continued -= OnWaitTimelineContinued;

        }

        /// <summary>
        /// Function that restore tournament from snapshot.
        /// </summary>
        /// <param name="startedAt">When tournament started.</param>
        /// <param name="offsetMilliseconds">Offset in milliseconds.</param>
        /// <param name="snapshot">Tournament last state.</param>
        private void RestoreTournamentFromSnapshot(DateTime startedAt, float offsetMilliseconds, LiveTournamentSuspendSnapshot snapshot)
        {
            // A restore builds a fresh round and then overwrites it with the saved snapshot, so
            // the generated bot count below only matters for fields the snapshot does not carry.
            _lastTournamentStartTime = startedAt;
            _isCompleted = false;

            // Unity's integer Random.Range excludes the upper bound, so the count falls in [min,
            // max - 1].
            int randomBotsCount = UnityEngine.Random.Range(InitialBotsMin, InitialBotsMax);

            _tournamentData = TournamentsHelper.GenerateNewTournament(randomBotsCount,
                                                                             TournamentDuration,
                                                                             MinBet,
                                                                             MaxBet,
                                                                             TournamentRank,
                                                                             _botAvatars
                                                                            );

            _tournamentBar.ShowTournament();
            // Applied after generation because ApplyOn needs an existing data object to write
            // into.
            snapshot.ApplyOn(TournamentData);

            _tournamentBotBetTimer.StartTimer();

            // Joins stop here; the simulation below still adds bots through AddFakeUsers.
            _tournamentAddFakeBot.StopTimer();
            // The offset is the time already elapsed in the round, and the save holds the bots'
            // state up to SuspendedAtTime. Bots are fast-forwarded through the rest of it in steps
            // of _secondsBetweenBets.
            TimeSpan offsetTime = TimeSpan.FromMilliseconds(offsetMilliseconds) - (snapshot.SuspendedAtTime - snapshot.StartTime);
            // With a 600000 ms offset and a snapshot suspended 4 minutes after its start, 6
            // minutes remain to simulate, which is 72 steps of 5 seconds.
            SimulateBotsActivityDuring(offsetTime);

            // Re-sorts the entrants and redraws or hides the bar according to the display flag.
            UpdateVisualStateAfterBotSimulation();
        }

        /// <summary>
        /// Function that start new tournament, when your bot start playing.
        /// </summary>
        /// <param name="calledAfterWaitForNext">Is it called after "wait for next".</param>
        /// <param name="startedAt">Time of start.</param>
        /// <param name="offsetMilliseconds">Offset in milliseconds.</param>
        private void StartNewTournament(bool calledAfterWaitForNext, DateTime startedAt, float offsetMilliseconds = TournamentStartedWithNoOffset)
        {
            // Fresh round: new bots and prize from TournamentsHelper replace the previous data
            // object.
            _lastTournamentStartTime = startedAt;
            _isCompleted = false;

            int randomBotsCount = UnityEngine.Random.Range(InitialBotsMin, InitialBotsMax);
            _tournamentData = TournamentsHelper.GenerateNewTournament(randomBotsCount,
                                                                      TournamentDuration,
                                                                      MinBet,
                                                                      MaxBet,
                                                                      TournamentRank,
                                                                      _botAvatars
                                                                     );

            _tournamentBar.ShowTournament();

            // Only after a wait does the current bet decide visibility; otherwise the display flag
            // is left as it was.
            if (calledAfterWaitForNext)
            {
                // The player's current bet is converted to credits and tested against this tier's
                // half-open range.
                if (IsTournamentSuitsForBet(GenericSingleton<UserDataManager>.Instance.CurrentBet))
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }

            _tournamentBotBetTimer.StartTimer();

            _tournamentAddFakeBot.StopTimer();

            // The default of -1, and any zero offset, skip the simulation; a positive offset
            // replays bot activity for time already elapsed in the round.
            if (offsetMilliseconds > 0f)
            {
                TimeSpan offsetTime = TimeSpan.FromMilliseconds(offsetMilliseconds);
                SimulateBotsActivityDuring(offsetTime);

                UpdateVisualStateAfterBotSimulation();
            }

            // Called with this tier's rank; EndTournament later reads that rank's bets and
            // HandleSpinStartRequest appends to them.
            GenericSingleton<TournamentSessionStatistics>.Instance.Init(TournamentRank);
        }

        /// <summary>
        /// Function that start new tournament, and simulate it with passed offset.
        /// </summary>
        /// <param name="startedAt">Time of start.</param>
        /// <param name="offsetMilliseconds">Offset in milliseconds.</param>
        private void StartNewTournamentWithOffset(DateTime startedAt, float offsetMilliseconds)
        {
            // Passes true so that visibility follows the player's current bet, as it does after a
            // wait.
            StartNewTournament(true, startedAt, offsetMilliseconds);
        }

        /// <summary>
        /// Function that continue last tournament, when you return to tournament, while it is not over.
        /// </summary>
        /// <param name="snapshot">Tournament snapshot.</param>
        /// <param name="simulateUntil">Smulate until this time.</param>
        private void ContinueTournamentFromSnapshot(LiveTournamentSuspendSnapshot snapshot, DateTime simulateUntil)
        {
            // No new round is generated: the snapshot is applied onto the data already held.
            snapshot.ApplyOn(TournamentData);
            // With a suspension at 12:00 and a current time of 12:03, 180 seconds are simulated in
            // 36 steps of 5 seconds.
            TimeSpan simulateTimespan = simulateUntil - snapshot.SuspendedAtTime;
            SimulateBotsActivityDuring(simulateTimespan);
            UpdateVisualStateAfterBotSimulation();
        }

        /// <summary>
        /// Function that handle situation when you return to tournament, while wait for tournament timeline is started.
        /// </summary>
        /// <param name="previousTournament">Previous tournament.</param>
        private void ContinueWaitTimelineAndFakePreviousTournamentEnd(LiveTournamentSuspendSnapshot previousTournament)
        {
            // Resumed during the wait after a round the player was in: first finish that round
            // from its saved state.
            previousTournament.ApplyOn(TournamentData);

            TimeSpan tournamentPlayed = previousTournament.SuspendedAtTime - previousTournament.StartTime;
            // With a 15-minute round suspended 9 minutes in, the remaining 6 minutes are simulated
            // before the round is ended.
            TimeSpan toEndTournament = TimeSpan.FromMinutes(TournamentDuration) - tournamentPlayed;
            SimulateBotsActivityDuring(toEndTournament);
            UpdateVisualStateAfterBotSimulation();

            // false means no win dialog; a win is still credited, and if the tier is displayed the
            // balance is synced and a sound plays.
            EndTournament(false);
        }

        /// <summary>
        /// Function that handle situation when you return to tournament, while wait for tournament timeline is started.
        /// </summary>
        private void ContinueWaitTimelineAndCompletelyFakeTournament()
        {
            // Simulates a whole round on the round data already held and then ends it, so the
            // player's placement from that data still counts.
            SimulateBotsActivityDuring(TimeSpan.FromMinutes(TournamentDuration));
            UpdateVisualStateAfterBotSimulation();

            EndTournament(false);
        }

        /// <summary>
        /// Function that update information after bots simulation.
        /// </summary>
        private void UpdateVisualStateAfterBotSimulation()
        {
            // Simulation may break users order, so we need to fix it
            UpdateUsersPositions();

            // The bar is shown in any case; Show then picks the live or no-tournament view and
            // Hide only clears the flag.
            _tournamentBar.ShowTournament();
            if (IsDisplayed)
            {
                UpdateUsersVisualStatistics();
                Show();
            }
            else
            {
                Hide();
            }
        }
        #endregion Initialization

        #region Utility
        /// <summary>
        /// Method which check if it possible to continue tournament.
        /// </summary>
        /// <param name="snapshot">Tournament snapshot.</param>
        /// <param name="whenToEnter">When we want to restore tournament.</param>
        /// <param name="tournamentDuration">Tournament duration.</param>
        /// <returns></returns>
        private bool IsPossibleToEnterTournament(LiveTournamentSuspendSnapshot snapshot, DateTime whenToEnter, TimeSpan tournamentDuration)
        {
            // No save means nothing to enter.
            if (null == snapshot)
            {
                return false;
            }

            if (whenToEnter < snapshot.StartTime)
            {
                return false;
            }

            // End of the saved round, measured from its own start rather than from the timer.
            DateTime tournamentEnd = snapshot.StartTime + tournamentDuration;
            if (whenToEnter > tournamentEnd)
            {
                return false;
            }

            // Strictly inside the round: for a 10:00 start and a 15-minute duration, any time from
            // 10:00 exclusive to 10:15 exclusive qualifies, and both boundaries fail.
            return whenToEnter > snapshot.StartTime && whenToEnter < tournamentEnd;
        }

        /// <summary>
        /// Function that check if user play tournament.
        /// </summary>
        /// <param name="snapshot">Tournament snapshot.</param>
        /// <param name="waitStartedAt">Wait for next tournament started at.</param>
        /// <returns>True if user play tournament, false otherwise.</returns>
        private bool HasUserPlayedTournament(LiveTournamentSuspendSnapshot snapshot, DateTime waitStartedAt)
        {
            TimeSpan tournamentDuration = TimeSpan.FromMinutes(TournamentDuration);
            // The previous round is taken to start one full duration before the wait began: a wait
            // starting at 10:15 with 15-minute rounds gives 10:00.
            DateTime previousTournamentStartedAt = waitStartedAt - TimeSpan.FromMinutes(TournamentDuration);
            // Inclusive on both ends, so a save stamped at exactly 10:00 or 10:15 counts as
            // played.
            return snapshot.SuspendedAtTime >= previousTournamentStartedAt 
                && snapshot.SuspendedAtTime <= previousTournamentStartedAt + tournamentDuration;
        }

        /// <summary>
        /// Function that end tournament.
        /// </summary>
        /// <param name="canDisplayDialog">If true, dialog win will be displayed if user has a win.</param>
        private void EndTournament(bool canDisplayDialog)
        {
            // Set first so that timer ticks, spins and Show treat the round as over from here on.
            _isCompleted = true;
            ShowNoTournamentView();
            _tournamentAddFakeBot.StopTimer();
            _tournamentBotBetTimer.StopTimer();

            // Only the player's placement pays; bots' winnings are never credited.
            long winAmount = GetUsersWin(TournamentData);
            if (winAmount > 0)
            {
                // The balance is credited, saved and synced with the tournament-bonus reason only
                // for a positive win.
                GenericSingleton<MoneySyncManager>.Instance.AddBalance(winAmount);
                GenericSingleton<UserDataManager>.Instance.Save();
                GenericSingleton<SyncManager>.Instance.Sync(ProtocolBuffers.Data.UserMessage.Types.Reason.TOURNAMENTBONUS);

                if (IsDisplayed)
                {
                    // A live round end may show the win dialog with the player's position; the
                    // fast-forwarded ends sync money and play the win sound instead.
                    if (canDisplayDialog)
                    {
                        DialogManager.Instance.ShowNewDialog(new TournamentWinDialogPayload(DialogPriority.Normal, winAmount, TournamentData.CurrentUser.Position));
                    }
                    else
                    {
                        GenericSingleton<UserDataManager>.Instance.SyncUserMoney();
                        GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.TournamentWin);
                    }
                }
            }


            // Analytics are sent only if the player recorded at least one bet for this rank in the
            // session statistics.
            if (GenericSingleton<TournamentSessionStatistics>.Instance.TournamentData[TournamentData.Rank].Bets.Count > 0)
            {
                GenericSingleton<AnalyticsManager>.Instance.SendEvent(
                    "TournamentOver", 
                    1f,
                    true,
                    true,
                    GenericSingleton<AnalyticsManager>.Instance.GetTournamentEventData(TournamentData.Rank,
                                                                                 winAmount,
                                                                                 TournamentData.CurrentUser.Position,
                                                                                 TournamentData.Prize,
                                                                                 TournamentData.Users.Length,
                                                                                 TournamentData.CurrentUser.Points)
                );
            }
        }

        private void WaitForNextTournament()
        {
        }

        /// <summary>
        /// Function that save state of tournament.
        /// </summary>
        public void SaveTournamentState()
        {
            // Any exception is logged and not rethrown, so a failed save never interrupts the
            // caller.
            LiveTournamentSuspendSnapshot tournamentSnapshot = null;
            try
            {
                // During the wait, a marker snapshot is saved; the continue handlers treat it as
                // "no round to settle" or "start fresh".
                if (_currentTimelineId == WaitForTournamentTimeLineId)
                {
                    tournamentSnapshot = LiveTournamentSuspendSnapshot.TakeWaitForNextSnapshot();
                }
                else
                {
                    tournamentSnapshot = LiveTournamentSuspendSnapshot.TakeSnapshot(TournamentData, _lastTournamentStartTime);
                }

                // Stamped at save time; the continue paths simulate from this moment up to now.
                tournamentSnapshot.SuspendedAtTime = Helpers.GetCurrentTime();

                string jsonString = JsonMapper.Default.ToJson(tournamentSnapshot);
                // The snapshot JSON and the bot string are written under separate keys.
                PlayerPrefs.SetString(TournamentLocalDataKey, jsonString);

                SaveBotsState();
            }
            catch (Exception ex)
            {
                LogMessage.LogCaughtException("Failed to save tournament state. Result:\n" + ex.Message, ex.StackTrace);
            }

        }


        /// <summary>
        /// Function that load tournament state.
        /// </summary>
        /// <returns>Tournament snapshot.</returns>
        public LiveTournamentSuspendSnapshot LoadLastTournamentSnapshot()
        {
            // Returns null when nothing was ever saved; CanRestoreLastTournament and both
            // Continued handlers handle that case.
            if (!PlayerPrefs.HasKey(TournamentLocalDataKey))
            {
                return null;
            }

            string stateString = PlayerPrefs.GetString(TournamentLocalDataKey);
            LiveTournamentSuspendSnapshot tournamentSnapshot = JsonMapper.Default.ToObject<LiveTournamentSuspendSnapshot>(stateString);


            // Bot records come from their own key and replace any Users carried in the JSON.
            if (PlayerPrefs.HasKey(TournamentBotsLocalDataKey))
            {
                string botsString = PlayerPrefs.GetString(TournamentBotsLocalDataKey);
                // Records are split on ';' with empties dropped, so an empty saved string loads as
                // zero bots.
                string[] botsArray = botsString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                tournamentSnapshot.Users = new LiveTournamentUserSnapshot[botsArray.Length];

                
                for (int i = 0; i < botsArray.Length; i++)
                {
                    // Fields follow SaveBotsState's order: id, name, position, points, wins,
                    // balance, spin interval. For example "b1,Bot,1,500,3,1200.5,2.5".
                    string[] botProperties = botsArray[i].Split(',');

                    tournamentSnapshot.Users[i] = new LiveTournamentUserSnapshot()
                    {
                        Id = botProperties[0],
                        Name = botProperties[1],
                        Position = Int32.Parse(botProperties[2]),
                        Points = Int64.Parse(botProperties[3]),
                        Wins = Int32.Parse(botProperties[4]),
                        Balance = Double.Parse(botProperties[5], CultureInfo.InvariantCulture),
                        SpinInterval = Double.Parse(botProperties[6], CultureInfo.InvariantCulture)
                    };
                }
                
            }

            return tournamentSnapshot;
        }

        /// <summary>
        /// Function that save state of bots.
        /// </summary>
        private void SaveBotsState()
        {
            // Users holds bots only; the player lives in CurrentUser, so the player is not written
            // here.
            string botsString = String.Empty;
            foreach (LiveTournamentUser bot in TournamentData.Users)
            {
                // Invariant culture keeps '.' as the decimal mark, matching the invariant parsing
                // in LoadLastTournamentSnapshot.
                botsString += String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6};",
                                            bot.Id,
                                            bot.Name,
                                            bot.Position,
                                            bot.Points,
                                            bot.Wins,
                                            bot.Balance,
                                            bot.SpinInterval
                                           );
            }

            // Drops the final separator; the loader would also ignore it, since it removes empty
            // entries.
            botsString = botsString.TrimEnd(';');

            PlayerPrefs.SetString(TournamentBotsLocalDataKey, botsString);
        }


        /// <summary>
        /// Function that add bots to tournament.
        /// </summary>
        private void AddFakeUsers()
        {
            // Shared by the join timer and the offline simulation; positions are re-sorted after
            // any joins.
            AddRandomAmountOfBots();
            UpdateUsersPositions();

            if (IsDisplayed)
            {
                UpdateUsersVisualStatistics();
            }
        }

        /// <summary>
        /// Function that add random amount of bots to tournament.
        /// </summary>
        private void AddRandomAmountOfBots()
        {
            // No joins once the round is over.
            if (IsCompleted)
            {
                return;
            }

            TournamentData data = _gameProperties.GameData.Tournament;
            IList<MachineData> machinesList = GenericSingleton<MachinesManager>.Instance.Machines;

            // Random.value lies in [0, 1], so a chance of 0.3 lets about 30% of calls add bots.
            if (UnityEngine.Random.value > data.TournamentAddedBotsChance)
            {
                return;
            }

            // Integer Range excludes the max, so between min and max - 1 bots join.
            int botsAmount = UnityEngine.Random.Range(data.TournamentAddedBotsMin, data.TournamentAddedBotsMax);
            List<LiveTournamentUser> usersList = new List<LiveTournamentUser>(TournamentData.Users);

            for (int i = 0; i < botsAmount; i++)
            {
                int machineIndex = UnityEngine.Random.Range(0, machinesList.Count);
                MachineData fakeMachine = machinesList[machineIndex];

                // Ids and names use the growing list count, so each bot added in one call gets a
                // different suffix. The position is provisional until UpdateUsersPositions
                // re-sorts.
                LiveTournamentUser fakeUser = new LiveTournamentUser
                {
                    Balance = data.TournamentBotsBalanceList[TournamentData.Rank],
                    Id = "AddedFakeUser" + usersList.Count,
                    Name = "AddedFakeUser" + usersList.Count,
                    Points = 0,
                    Position = usersList.Count + 1,
                    Wins = 0,
                    SpinInterval = UnityEngine.Random.Range(0f, data.TournamentLargestMinSpinInterval), // Random in seconds
                    Picture = _botAvatars[UnityEngine.Random.Range(0, _botAvatars.Length)],
                    Machine = fakeMachine,
                    LastBetTime = Helpers.GetCurrentTime(),
                };

                usersList.Add(fakeUser);
                // Each joined bot raises the prize pool by the per-rank contribution.
                TournamentData.Prize += data.TournamentPrizepoolContributionList[TournamentData.Rank];
            }


            // The array is replaced rather than grown, so code holding the old array keeps the old
            // list.
            TournamentData.Users = usersList.ToArray();
        }

        /// <summary>
        /// Function that simulate bet action from bot.
        /// </summary>
        private void DoFakeUserBet()
        {
            // Also called once per simulation step and on every player spin, not only by the
            // timer.
            if (IsCompleted)
            {
                return;
            }

            TournamentData data = _gameProperties.GameData.Tournament;

            foreach (LiveTournamentUser user in TournamentData.Users)
            {
                // Bots with no balance sit out.
                if (0 == user.Balance)
                {
                    // Bot can't play, because he hasn't money
                    continue;
                }

                TimeSpan timeFromLastBet = Helpers.GetCurrentTime() - user.LastBetTime;
                // A bot bets at most once per spin interval, measured from LastBetTime; the
                // simulation moves LastBetTime back to make steps count as elapsed time.
                if (timeFromLastBet.TotalMilliseconds < user.SpinIntervalMiliseconds)
                {
                    continue;
                }

                // Bet steps come from the bot's own machine, not from the player's.
                int[] betSteps = GameManager.Instance.Slot.GetBetStepValues(user.Machine);

                int betAmount = GetFakeUserBet(user, betSteps, data.TournamentBotsThreshold, TournamentData.BetMax);
                int reelIndex = 0;
                // GetFakeUserBet falls back to the first step, which may still exceed a low
                // balance; such bots skip this tick without betting.
                if (betAmount > user.Balance)
                {
                    continue;
                }

                user.LastBetTime = Helpers.GetCurrentTime();
                user.Balance -= betAmount;

                // The first reel set is always used for bots.
                ReelSetData reelSet = user.Machine.ReelSetsList[reelIndex];
                double totalChance = reelSet.ProbabilityList.Sum();
                // Picks a win row by weighted random; -1 means no win.
                int winTableIndex = GetFakeUserWin(reelSet.ProbabilityList, totalChance); // Index in reelSets.WinAmountList or -1 if not win

                if (winTableIndex > -1)
                {
                    // The table amount is per credit: a row of 20 with a 500 bet and credit value
                    // 50 gives 10 credits and a win of 200. The division truncates.
                    long winAmount = (long)reelSet.WinAmountList[winTableIndex];
                    int numberOfCredits = betAmount / user.Machine.CreditValue;
                    long totalWinAmount = winAmount * numberOfCredits;

                    if (totalWinAmount > 0)
                    {
                        // Wins go both to the bot's balance, so it can keep betting, and to its
                        // points, which decide the ranking.
                        user.Balance += totalWinAmount;
                        user.Points += totalWinAmount;
                        user.Wins += 1;
                    }
                }
            }
        }

        // Returns the bet amount from betSteps
        private int GetFakeUserBet(LiveTournamentUser user, int[] betSteps, int betThreshold, int maxBet)
        {
            // Index 0 is the fallback, so betSteps needs at least one entry.
            int target = 0;
            for (int i = 0; i < betSteps.Length; i++)
            {
                int betValue = betSteps[i];
                int creditValue = user.Machine.CreditValue;
                int numberOfCredits = betValue / creditValue;

                // Steps at or above the round's credit cap are skipped, as are steps the bot
                // cannot afford.
                if (numberOfCredits >= maxBet)
                {
                    continue;
                }
                if (betValue > user.Balance)
                {
                    continue;
                }

                double balanceInBetRate = user.Balance / betValue;

                // The last qualifying step wins. With steps [50, 100, 250], credit value 50,
                // balance 1000 and threshold 5, the ratios are 20, 10 and 4, so 100 is chosen.
                if (balanceInBetRate >= betThreshold)
                {
                    target = i;
                }
            }

            return betSteps[target];
        }

        private int GetFakeUserWin(IList<double> chancesTable, double totalChance)
        {

            // Pointer in [0, 1]; the table's probabilities act as slices from zero upward.
            float pointerPosition = UnityEngine.Random.value;
            double currentRange = 0;
            int targetIndex = 0;

            // A total below 1 leaves the rest as a no-win band: with [0.1, 0.05] a pointer of 0.2
            // returns -1.
            if (pointerPosition > totalChance)
            {
                return -1;
            }

            for (int i = 0; i < chancesTable.Count; i++)
            {
                double currentChance = chancesTable[i];

                currentRange += currentChance;

                // Cumulative walk: with [0.1, 0.05] a pointer of 0.12 passes the first slice (0.1)
                // and lands in the second (0.15), giving index 1.
                if (pointerPosition < currentRange)
                {
                    targetIndex = i;
                    break;
                }
            }

            return targetIndex;
        }

        /// <summary>
        /// Function that simulate bots actions during time span.
        /// </summary>
        /// <param name="timeSpan">Time span.</param>
        public void SimulateBotsActivityDuring(TimeSpan timeSpan)
        {
            // Functions should do:
            // 1) fake bet for bots
            // 2) add bots

            if (timeSpan.TotalSeconds < _secondsBetweenBets)
            {
                // Spans shorter than one step, including negative ones, simulate nothing.
                return;
            }

            // Rounded up, so 12 seconds at a 5-second step gives 3 passes, each running joins and
            // then bets.
            int simulationConut = Mathf.CeilToInt((float)timeSpan.TotalSeconds / _secondsBetweenBets);
            for (int i = 0; i < simulationConut; i++)
            {
                // Real time stands still here, so each pass moves the bots' last bets one step
                // into the past, as the step would have.
                foreach (LiveTournamentUser user in TournamentData.Users)
                {
                    user.LastBetTime -= TimeSpan.FromSeconds(_secondsBetweenBets);
                }
                AddFakeUsers();
                DoFakeUserBet();
            }
        }

        /// <summary>
        /// Create timer for tournament.
        /// </summary>
        /// <returns>Tournament control timer.</returns>
        private TimelinedTimer CreateTurnamentControllTimer()
        {
            // Durations come from config in minutes and are converted to seconds.
            _tournamentTimeline = new TimerTimeline(
                TournamentTimeLineId,
                TimeSpan.FromSeconds(TournamentDuration * 60)
            );

            _waitForTournamentTimeline = new TimerTimeline(
                WaitForTournamentTimeLineId,
                TimeSpan.FromSeconds(TournamentInterval * 60)
            );

            // Tournament timeline first, then the wait; the ids given to the timelines are also
            // what BeginFromTimeline and the event handlers match on.
            return new TimelinedTimer(new[] {
                _tournamentTimeline,
                _waitForTournamentTimeline,
            });
        }

        /// <summary>
        /// Function that suspend tournament control timer.
        /// </summary>
        public void SuspendTournamentControllTimer()
        {
            // _tournamentTimer is null only before Initialize has run.
            if (null == _tournamentTimer)
            {
                return;
            }

            _tournamentTimer.SuspendTimer();
        }
        
        /// <summary>
        /// Function that continue tournament control timer.
        /// </summary>
        public void ContinueTournamentControllTimer()
        {
            if (null == _tournamentTimer)
            {
                return;
            }

            _tournamentTimer.ContinueTimer();
        }

        private void UpdateTimerInBar()
        {
            if (IsCompleted)
            {
                return;
            }

            // Remaining time on the tournament timeline, formatted for the bar's countdown text.
            TimeSpan leftTime = TimeSpan.FromMilliseconds(_tournamentTimeline.LeftToLastMilliseconds);
            _tournamentBar.TimeRemainingValueText.text = Helpers.FormatTime(leftTime);
        }

        /// <summary>
        /// Function that start tournament control timer.
        /// </summary>
        public void BeginTournamentTimer()
        {
            if (null == _tournamentTimer)
            {
                return;
            }

            // Starts the timer fresh, as opposed to BeginRestoredTurnamentTimer, which resumes
            // from a saved round.
            _tournamentTimer.BeginTimer();
        }

        /// <summary>
        /// Function that start tournament control timer.
        /// </summary>
        public void BeginRestoredTurnamentTimer()
        {
            if (null == _tournamentTimer)
            {
                return;
            }

            // No null check here, so call this only after CanRestoreLastTournament returned true.
            LiveTournamentSuspendSnapshot tournamentSnapshot = LoadLastTournamentSnapshot();

            TimeSpan timePassed = Helpers.GetCurrentTime() - tournamentSnapshot.StartTime;
            // The time since the saved round's start becomes a millisecond offset into the
            // tournament timeline, which reaches OnTournamentTimelineStarted as a positive offset
            // and takes the restore path.
            _tournamentTimer.BeginFromTimeline(TournamentTimeLineId, (float)timePassed.TotalMilliseconds);
        }

        /// <summary>
        /// Function that check if it possible to restore last tournament.
        /// </summary>
        /// <param name="whenToRestore">Time when we want to restore.</param>
        /// <returns>True it it possible to restore, false otherwise.</returns>
        public bool CanRestoreLastTournament(DateTime whenToRestore)
        {
            LiveTournamentSuspendSnapshot tournamentSnapshot = LoadLastTournamentSnapshot();

            if (null == tournamentSnapshot)
            {
                return false;
            }

            if (whenToRestore < tournamentSnapshot.StartTime)
            {
                return false;
            }

            // With 15-minute rounds, a save started at 10:00 can be restored at any time from
            // 10:00 up to, but not including, 10:15.
            TimeSpan timePassed = whenToRestore - tournamentSnapshot.StartTime;
            return (timePassed < TimeSpan.FromMinutes(TournamentDuration));
        }

        private bool IsTournamentSuitsForBet(int bet)
        {
            int creditValue = GenericSingleton<MachinesManager>.Instance.CurrentMachine.CreditValue;
            // Converts the bet to credits of the current machine: 250 at credit value 10 is 25
            // credits, which suits a tier of [20, 50).
            int currentBet = bet / creditValue;

            if (currentBet >= MinBet && currentBet < MaxBet)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Function that updates users positions.
        /// </summary>
        public void UpdateUsersPositions()
        {
            // Nothing to rank before the first round.
            if (null == TournamentData)
            {
                // Tournament isn't started
                return;
            }

            List<LiveTournamentUser> users = new List<LiveTournamentUser>(TournamentData.Users);

            // Add current user to list 
            if (TournamentData.CurrentUser.Id == GenericSingleton<UserDataManager>.Instance.User.Uid)
            {
                // Ensure that profile picture is actual
                TournamentData.CurrentUser.Picture = GenericSingleton<UserDataManager>.Instance.UserProfilePicture;
                // The player is ranked alongside the bots, then split back out below.
                users.Add(TournamentData.CurrentUser);
            }
            else
            {
                // When the stored current user is not the signed-in uid, a zero-point entry named
                // "You" takes the player's place.
                users.Add(new LiveTournamentUser()
                {
                    Balance = 0,
                    Id = GenericSingleton<UserDataManager>.Instance.User.Uid,
                    Name = "You",
                    Points = 0,
                    Position = TournamentData.Users.Length + 1,
                    Picture = GenericSingleton<UserDataManager>.Instance.UserProfilePicture,
                    Wins = 0
                });
            }
            // Ordering comes from LiveTournamentUser's own comparison.
            users.Sort();

            for (int i = 0; i < users.Count; i++)
            {
                // Positions are rewritten 1..n after the sort, replacing the provisional ones
                // given to new bots.
                users[i].Position = i + 1;
            }

            // Find current user and assign him
            for (int i = 0; i < users.Count; i++)
            {
                if (users[i].Id == GenericSingleton<UserDataManager>.Instance.User.Uid)
                {
                    // Whichever entry carries the player's uid becomes CurrentUser, so the
                    // placeholder above is kept from now on.
                    TournamentData.CurrentUser = users[i];
                }
            }

            // Current user exists in users list also, we remove it to avoid double 
            users.Remove(TournamentData.CurrentUser);

            // Users ends up with bots only, which SaveBotsState and the bot loops rely on.
            TournamentData.Users = users.ToArray();
        }

        private long GetUsersWin(LiveTournamentData tournament)
        {
            long winAmount = 0;

            TournamentData data = _gameProperties.GameData.Tournament;

            int currentUserPosition = tournament.CurrentUser.Position;
            long tournamentPrize = tournament.Prize;
            // Payout rows are indexed from the lowest paid place: with TournamentWinCount 3, first
            // place reads index 2, third reads index 0 and fourth gets nothing.
            int tournamentWonIndex = data.TournamentWinCount - 1 - (currentUserPosition - 1);
            if (currentUserPosition > data.TournamentWinCount)
            {
                tournamentWonIndex = -1;
            }

            if (tournamentWonIndex > -1)
            {
                // The row is a fraction of the prize: a prize of 10000 with a row of 0.5 pays
                // 5000, truncated to a whole amount.
                winAmount = (long)(tournamentPrize * data.TournamentWinList[tournamentWonIndex]);
            }

            return winAmount;
        }


        /// <summary>
        /// Function that update tournament timer.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public void UpdateTournamentTimer(float deltaTime)
        {
            if (null == _tournamentTimer)
            {
                return;
            }

            // The timer advances first, so any timeline events it fires run before the countdown
            // is redrawn.
            _tournamentTimer.Update(deltaTime);

            UpdateTimerInBar();
        }

        /// <summary>
        /// Function that return min bet for type.
        /// </summary>
        /// <param name="tournamentType">Tournament type.</param>
        /// <returns>Bet in credits.</returns>
        private int GetMinBetForType(TournamentType tournamentType)
        {
            // Entries are indexed by tier; a missing entry gives a minimum of 0.
            IList<int> minBetList = _gameProperties.GameData.Tournament.TournamentMinBetList;
            const int defaultBet = 0;

            int minBet = defaultBet;
            int tournamentTypeIndex = (int)tournamentType;
            if (minBetList.Count > tournamentTypeIndex)
            {
                minBet = minBetList[tournamentTypeIndex];
            }

            return minBet;
        }

        /// <summary>
        /// Function that return max bet for type.
        /// </summary>
        /// <param name="tournamentType">Tournament type.</param>
        /// <returns>Bet in credits.</returns>
        private int GetMaxBetForType(TournamentType tournamentType)
        {
            // The cap is the next tier's entry in the same list: with [1, 10, 50], Bronze is [1,
            // 10), Silver is [10, 50) and Gold is [50, Int32.MaxValue).
            IList<int> minBetList = _gameProperties.GameData.Tournament.TournamentMinBetList;
            const int defaultBet = Int32.MaxValue;

            int maxBet = defaultBet;
            int tournamentTypeIndex = (int)tournamentType;
            if (minBetList.Count > tournamentTypeIndex + 1)
            {
                maxBet = minBetList[tournamentTypeIndex + 1];
            }

            return maxBet;
        }

        #endregion Utility

        #region View
        
        /// <summary>
        /// Function that show tournament.
        /// </summary>
        public void Show()
        {
            // Without a bar the flag is left unchanged.
            if (null == _tournamentBar)
            {
                return;
            }

            _isCurrentlyDisplayed = true;

            if (IsCompleted)
            {
                // Tournament was isn't played, until player was offline, so show no tournament view.
                ShowNoTournamentView();
                return;
            }

            // Live round: bar visuals and then the standings.
            ShowTournamentView();
        }


        /// <summary>
        /// Function that hide tournament.
        /// </summary>
        public void Hide()
        {
            // Does not clear the bar; the view methods only stop updating it while the flag is
            // off.
            _isCurrentlyDisplayed = false;
        }

        /// <summary>
        /// Function that show no tournament view.
        /// </summary>
        private void ShowNoTournamentView()
        {
            if (null == _tournamentBar)
            {
                return;
            }

            if (!IsDisplayed)
            {
                return;
            }

            // The finished round's data is passed along for the no-tournament view.
            _tournamentBar.ShowNoTournament(TournamentData, _visualData);
        }

        /// <summary>
        /// Function that show tournament view.
        /// </summary>
        private void ShowTournamentView()
        {
            // Control data we aren't changing, so we can apply visuals from here
            ApplyVisualsToBar();
            UpdateUsersVisualStatistics();
        }

        /// <summary>
        /// Function that apply visuals to tournament bar.
        /// </summary>
        private void ApplyVisualsToBar()
        {
            if (null ==  _tournamentBar)
            {
                return;
            }

            if (!IsDisplayed)
            {
                return;
            }

            // Skipped while hidden, so tier visuals reach the bar only through Show.
            _tournamentBar.ApplyTournamentVisualData(_visualData);
        }

        /// <summary>
        /// Function that update users visual satistics.
        /// </summary>
        public void UpdateUsersVisualStatistics()
        {
            if (null == _tournamentBar)
            {
                return;
            }

            // Unlike ApplyVisualsToBar, this runs whether or not the tier is displayed.
            _tournamentBar.UpdateVisualStatisitics(TournamentData, _visualData);
        }
        #endregion View

        #region Public handlers

        /// <summary>
        /// Function that check is it possible to start spin. We need this, to handle situation where player
        /// tap spin button, and but spin isn't started already.
        /// </summary>
        /// <param name="bet">Player's bet.</param>
        /// <returns>True if spin possible, false otherwise.</returns>
        public bool CanHandleSpinStartRequest(int bet)
        {
            // Same credit conversion and half-open range as IsTournamentSuitsForBet.
            int creditValue = GenericSingleton<MachinesManager>.Instance.CurrentMachine.CreditValue;
            int currentBet = bet / creditValue;

            if (currentBet >= MinBet && currentBet < MaxBet)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handle spin start request.
        /// </summary>
        /// <param name="payload">Payload of the spin.</param>
        public void HandleSpinStartRequest(SpinStartPayload payload)
        {
            // Spins after the round ends add nothing.
            if (IsCompleted)
            {
                return;
            }

            // Every bet is recorded for this rank; EndTournament sends analytics only when this
            // list is not empty.
            GenericSingleton<TournamentSessionStatistics>.Instance.TournamentData[TournamentRank].Bets.Add(payload.CurrentBet);
            if (payload.TotalWin > 0)
            {
                // Only the win counts toward points; the stake is not subtracted.
                TournamentData.CurrentUser.Points += payload.TotalWin;
                TournamentData.CurrentUser.Wins += 1;
            }

            // Each player spin also gives the bots a betting pass.
            DoFakeUserBet();
        }

        /// <summary>
        /// Handle spin end request.
        /// </summary>
        /// <param name="payload">End spin payload.</param>
        public void HandleSpinEndRequest(SpinEndPayload payload)
        {
            // Ranking and redraw wait until the spin ends.
            UpdateUsersPositions();
            UpdateUsersVisualStatistics();
        }

        #endregion Public handlers

        #region TimerHandlers

        private void OnTournamentTimelineStarted(object sender, TimelineStartedEventArgs e)
        {
            _currentTimelineId = e.TimelineId;
            // An offset of zero or less means a fresh round; _endTournamentHandled tells whether a
            // wait preceded it.
            if (e.Offset <= 0f)
            {
                StartNewTournament(_endTournamentHandled, e.StartedAt);
            }
            else
            {
                LiveTournamentSuspendSnapshot snapshot = LoadLastTournamentSnapshot();
                // A positive offset means the round resumed part-way, so it is rebuilt from the
                // saved snapshot.
                RestoreTournamentFromSnapshot(e.StartedAt, e.Offset, snapshot);
            }

            // Cleared so that the next round start is not mistaken for one after a wait.
            _endTournamentHandled = false;
        }

        private void OnTournamentTimelineEnded(object sender, TimelineEndedEventArgs e)
        {
        }

        private void OnTournamentTimelineContinued(object sender, TimelineContinuedEventArgs e)
        {
            LiveTournamentSuspendSnapshot snapshot = LoadLastTournamentSnapshot();
            DateTime currentTime = Helpers.GetCurrentTime();

            // And this happens only for the first time of app install.
            _currentTimelineId = e.TimelineId;
            // A save taken during the wait also means no round to resume, so a fresh round is
            // started with the timer's offset.
            if (snapshot == null || snapshot.IsWaitForNextSnapshot)
            {
                StartNewTournament(true, e.StartedAt, e.Offset);
                return;
            }

            // The saved round is resumed only if the current time falls strictly inside it.
            if (IsPossibleToEnterTournament(snapshot, currentTime, TimeSpan.FromMinutes(TournamentDuration)))
            {
                ContinueTournamentFromSnapshot(snapshot, currentTime);
            }
            else
            {
               
                // The saved round is over or not yet due, so a fresh round starts and bots are
                // fast-forwarded by the offset.
                StartNewTournamentWithOffset(e.StartedAt, e.Offset);
            }
        }
        
        private void OnWaitTimelineStarted(object sender, TimelineStartedEventArgs e)
        {
            _currentTimelineId = e.TimelineId;
            WaitForNextTournament();

            // A live round end, so the win dialog may be shown.
            EndTournament(true);

            // Marks that the round end has been handled, so the next tournament start uses the
            // bet-based visibility check.
            _endTournamentHandled = true;
        }

        private void OnWaitTimelineEnded(object sender, TimelineEndedEventArgs e)
        {
            _endTournamentHandled = true;
        }

        private void OnWaitTimelineContinued(object sender, TimelineContinuedEventArgs e)
        {
            LiveTournamentSuspendSnapshot snapshot = LoadLastTournamentSnapshot();

            _currentTimelineId = e.TimelineId;
            // No save, or one taken while already waiting, leaves no round to settle.
            if (snapshot == null || snapshot.IsWaitForNextSnapshot)
            {
                return;
            }

            // Settles the round saved before the wait: it is finished from its saved state if it
            // was suspended within the round that preceded the wait, and simulated in full
            // otherwise.
            if (HasUserPlayedTournament(snapshot, e.StartedAt))
            {
                ContinueWaitTimelineAndFakePreviousTournamentEnd(snapshot);
            }
            else
            {
                ContinueWaitTimelineAndCompletelyFakeTournament();
            }
        }
        #endregion TimerHandlers

        #region Properties

        public LiveTournamentData TournamentData { get { return _tournamentData; } }
        /// <summary>
        /// The enum's integer value, used as the index into per-rank config and statistics.
        /// </summary>
        public int TournamentRank { get { return (int)_tournamentType; } }

        private int InitialBotsMin { get { return _gameProperties.GameData.Tournament.TournamentInitialBotsMin; } }
        private int InitialBotsMax { get { return _gameProperties.GameData.Tournament.TournamentInitialBotsMax; } }
        public bool IsDisplayed { get { return _isCurrentlyDisplayed; } }
        public bool IsCompleted { get { return _isCompleted; } }
        /// <summary>
        /// In minutes; callers convert it with TimeSpan.FromMinutes or by multiplying by 60.
        /// </summary>
        public int TournamentDuration { get { return _gameProperties.GameData.Tournament.TournamentDuration; } }
        public int TournamentInterval { get { return _gameProperties.GameData.Tournament.TournamentInterval; } }
        public int MinBet { get { return _minBet; } }
        public int MaxBet { get { return _maxBet; } }
        /// <summary>
        /// Reads the tournament timeline, which exists only after Initialize.
        /// </summary>
        public float TimeRemainingMilliseconds { get { return _tournamentTimeline.LeftToLastMilliseconds; } }

        #endregion Properties

    }
}
