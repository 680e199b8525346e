/*
 * Drives every configured BestVegasTournament from one scene object. Awake checks the inspector
 * fields, loads bot avatar sprites from Resources, and hands them and the shared bar to each
 * tournament. It then subscribes to spin start, spin end and picture update messages and to bet
 * changes. Those events decide which tournaments are shown, based on whether they accept the
 * current bet, and which ones receive the spin data. Update advances every tournament timer each
 * frame, but timers only begin once HandleTournaments is called, and focus changes either save and
 * suspend the timers or resume them.
 */
using System;

using UnityEngine;

using Asset.Scripts;

using Assets.Scripts.Events;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.MessengerPayloads;

using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;

namespace Assets.Scripts.Managers
{
    public class TournamentManager : MonoBehaviour
    {
        private const string DefaultBotAvatarsSpritePath = "Sprites/avatarsatlas";

        /// <summary>
        /// Tournaments are checked in array order, so this order decides which one
        /// CurrentTournament returns when several are shown.
        /// </summary>
        [SerializeField]
        private BestVegasTournament[] _tournaments;

        [SerializeField]
        private string _botAvatarsSpritePath = DefaultBotAvatarsSpritePath;

        [SerializeField]
        private TournamentBarManager _tournamentBarManager;

        /// <summary>
        /// Loaded once in Awake and passed to every tournament through SetAvatars.
        /// </summary>
        private Sprite[] _botAvatarSprites;
        /// <summary>
        /// Set in InitializeMembers so that the first OnApplicationFocus call is ignored.
        /// </summary>
        private bool _firstFocus;
        /// <summary>
        /// Starts true so that gaining focus only resumes timers after a loss of focus has been
        /// seen.
        /// </summary>
        private bool _lastFocusState;

        public BestVegasTournament[] Tournaments
        {
            get { return _tournaments; }            
        }

        /// <summary>
        /// Returns the first displayed tournament in array order, or null if none is shown or the
        /// array is empty; it rescans the array on every read.
        /// </summary>
        public BestVegasTournament CurrentTournament
        {
            get
            {
                BestVegasTournament returnTournament = null;
                for (int i = 0; i < _tournaments.Length; i++)
                {
                    if (_tournaments[i].IsDisplayed)
                    {
                        returnTournament = _tournaments[i];
                        break;
                    }
                }

                return returnTournament;
            }
        }

        /// <summary>
        /// Order matters: members are checked and wired to the bar before any event handler can
        /// reach a tournament.
        /// </summary>
        private void Awake()
        {
            CheckMembers();
            InitializeMembers();
            SubscribeToPayloads();
        }

        private void Update()
        {
            UpdateTournaments();
        }

        private void CheckMembers()
        {
            if (_tournaments == null || _tournaments.Length == 0)
            {
                LogMessage.Log("Tournaments are not set in tournament manager", LogMessage.LogType.Error);
            }

            if (_tournamentBarManager == null)
            {
                LogMessage.Log("Tournament bar manager is not set in tournament manager", LogMessage.LogType.Error);
            }
        }

        private void InitializeMembers()
        {
            _firstFocus = true;
            _lastFocusState = true;
            _botAvatarSprites = LoadBotAvatars(_botAvatarsSpritePath);

            // Using _tournamentBarManager as a condition applies Unity's object check, so a
            // missing or destroyed bar leaves the tournaments unwired, matching the error that
            // CheckMembers logs.
            if (_tournaments != null && _tournamentBarManager)
            {
                foreach (var tournament in _tournaments)
                {
                    tournament.SetBar(_tournamentBarManager);
                    tournament.SetAvatars(_botAvatarSprites);
                }
            }
        }

        private void SubscribeToPayloads()
        {
            Messenger.Default.Subscribe<SpinStartPayload>(OnSpinStartPayload);
            Messenger.Default.Subscribe<SpinEndPayload>(OnSpinEndPayload);
            Messenger.Default.Subscribe<UserPictureUpdatedPayload>(OnUserPictureUpdated);
            Events.Events.onBetChanged += ShowTournamentByRank;
        }

        /// <summary>
        /// A tournament that accepts the bet is shown even when completed, but only an unfinished
        /// one receives the spin. Tournaments that reject the bet are hidden, so more than one can
        /// be shown if several accept it.
        /// </summary>
        private void OnSpinStartPayload(SpinStartPayload payload)
        {
            if (_tournaments == null)
            {
                return;
            }

            foreach (var tournament in _tournaments)
            {
                if (tournament.CanHandleSpinStartRequest(payload.CurrentBet))
                {
                    tournament.Show();

                    if (!tournament.IsCompleted)
                    {
                        tournament.HandleSpinStartRequest(payload);
                    }
                }
                else
                {
                    tournament.Hide();
                }
            }
        }

        /// <summary>
        /// Only tournaments that are shown and still running get the spin result, so visibility set
        /// at spin start decides the recipients.
        /// </summary>
        private void OnSpinEndPayload(SpinEndPayload payload)
        {
            if (_tournaments == null)
            {
                return;
            }

            foreach (var tournament in _tournaments)
            {
                if (tournament.IsDisplayed && !tournament.IsCompleted)
                {
                    tournament.HandleSpinEndRequest(payload);
                }
            }
        }

        /// <summary>
        /// Positions are recomputed for every unfinished tournament, hidden or not, but only shown
        /// ones redraw their rows.
        /// </summary>
        private void OnUserPictureUpdated(UserPictureUpdatedPayload payload)
        {
            if (_tournaments == null)
            {
                return;
            }

            foreach (var tournament in _tournaments)
            {
                if (!tournament.IsCompleted)
                {
                    tournament.UpdateUsersPositions();

                    if (tournament.IsDisplayed)
                    {
                        tournament.UpdateUsersVisualStatistics();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same visibility rule as spin start without forwarding spin data, so changing
        /// the bet switches the visible tournament right away.
        /// </summary>
        private void ShowTournamentByRank(int currentBet)
        {
            if (_tournaments == null)
            {
                return;
            }

            foreach (var tournament in _tournaments)
            {
                if (tournament.CanHandleSpinStartRequest(currentBet))
                {
                    tournament.Show();
                }
                else
                {
                    tournament.Hide();
                }
            }
        }

        /// <summary>
        /// Resources.LoadAll collects every Sprite found at this path under a Resources folder.
        /// </summary>
        private Sprite[] LoadBotAvatars(string pathToSprite)
        {
            return Resources.LoadAll<Sprite>(pathToSprite);
        }

        public void RestoreTournaments()
        {
        }        

        /// <summary>
        /// Starts the timers for all tournaments and then applies visibility for the stored bet; it
        /// relies on Awake having already set the bar and avatars.
        /// </summary>
        public void HandleTournaments()
        {
            // If any one tournament can restore its last run, every tournament takes the restored
            // path; otherwise all of them start fresh.
            if (CanRestoreEatherOfTournaments())
            {
                BeginRestoredTurnamentTimers();
            }
            else
            {
                BeginTournamentTimers();
            }

            ShowTournamentByRank(UserDataManager.Instance.CurrentBet);
        }        

        /// <summary>
        /// Stops at the first tournament that reports it can restore at the current time; an empty
        /// array yields false.
        /// </summary>
        private bool CanRestoreEatherOfTournaments()
        {
            bool canRestore = false;
            foreach (var tournament in _tournaments)
            {
                canRestore = tournament.CanRestoreLastTournament(Helpers.Helpers.GetCurrentTime());
                if (canRestore)
                {
                    break;
                }
            }
            return canRestore;
        }        

        private void ShowFirstTournament()
        {
            if (_tournaments == null || _tournaments.Length == 0)
            {
                return;
            }

            ShowTournamentByIndex(0);
        }

        /// <summary>
        /// An index outside the array hides all tournaments.
        /// </summary>
        public void ShowTournamentByIndex(int index)
        {
            for (int i = 0; i < _tournaments.Length; i++)
            {
                if (i == index)
                {
                    _tournaments[i].Show();
                }
                else
                {
                    _tournaments[i].Hide();
                }
            }
        }

        private void BeginRestoredTurnamentTimers()
        {
            if (_tournaments == null)
            {
                return;
            }

            for (int i = 0; i < _tournaments.Length; i++)
            {
                _tournaments[i].BeginRestoredTurnamentTimer();
            }
        }

        private void BeginTournamentTimers()
        {
            if (_tournaments == null)
            {
                return;
            }

            for (int i = 0; i < _tournaments.Length; i++)
            {
                _tournaments[i].BeginTournamentTimer();
            }
        }

        /// <summary>
        /// Time.deltaTime is the last frame's duration in seconds, so timers advance by real frame
        /// time while this component updates.
        /// </summary>
        private void UpdateTournaments()
        {
            if (_tournaments == null)
            {
                return;
            }

            for (int i = 0; i < _tournaments.Length; i++)
            {
                _tournaments[i].UpdateTournamentTimer(Time.deltaTime);
            }
        }

        public void SaveTournamentsStates()
        {
            foreach (var tournament in _tournaments)
            {
                tournament.SaveTournamentState();
            }
        }

        /// <summary>
        /// Unity calls this on focus changes. Losing focus saves state before suspending timers,
        /// and regaining focus resumes them only if the previous call saw a loss, so repeated true
        /// calls do nothing.
        /// </summary>
        public void OnApplicationFocus(bool focus)
        {
            if (_firstFocus)
            {
                _firstFocus = false;
                return;
            }

            if (focus && !_lastFocusState)
            {
                ContinueTournamentTimers();
            }
            else if (!focus)
            {
                SaveTournamentsStates();
                SuspendTournamentTimers();
            }
            _lastFocusState = focus;
        }

        /// <summary>
        /// Ready means at least one tournament is configured; it says nothing about whether the
        /// timers have started.
        /// </summary>
        public bool IsReady()
        {
            if (_tournaments == null || _tournaments.Length == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds multi-line debug text for the shown tournament: user count, rank, completion,
        /// remaining time, and the current and top three users.
        /// </summary>
        public string DataToString()
        {
            string content = string.Empty;
            if (CurrentTournament == null)
            {
                return "No current tournament info";
            }

            content += string.Format("{0}: {1}", "Tournament Users", CurrentTournament.TournamentData.Users.Length + 1);
            content += Environment.NewLine + string.Format("{0}: {1}", "Rank", CurrentTournament.TournamentRank);
            content += Environment.NewLine + string.Format("{0}: {1}", "IsCompleted", CurrentTournament.IsCompleted);
            // The TimeSpan constructor normalizes milliseconds; for example, 90500 becomes 1
            // minute 30.5 seconds before formatting.
            content += Environment.NewLine + string.Format("{0}: {1}", "TimeRemaining", Helpers.Helpers.FormatTime(new TimeSpan(0, 0, 0, 0, (int)CurrentTournament.TimeRemainingMilliseconds)));
            content += Environment.NewLine + string.Format("{0}: {1}{2}{3}", "Current User", Environment.NewLine, CurrentTournament.TournamentData.CurrentUser, Environment.NewLine);
            content += Environment.NewLine + string.Format("{0}: {1}{2}{3}", "1st Place User", Environment.NewLine, CurrentTournament.TournamentData.GetUserByPosition(1), Environment.NewLine);
            content += Environment.NewLine + string.Format("{0}: {1}{2}{3}", "2nd Place User", Environment.NewLine, CurrentTournament.TournamentData.GetUserByPosition(2), Environment.NewLine);
            content += Environment.NewLine + string.Format("{0}: {1}{2}{3}", "3rd Place User", Environment.NewLine, CurrentTournament.TournamentData.GetUserByPosition(3), Environment.NewLine);
            return content;
        }

        /// <summary>
        /// Runs after SaveTournamentsStates on focus loss, so the saved state reflects the moment
        /// before suspension.
        /// </summary>
        private void SuspendTournamentTimers()
        {
            foreach (var tournament in _tournaments)
            {
                tournament.SuspendTournamentControllTimer();
            }
        }

        private void ContinueTournamentTimers()
        {
            foreach (var tournament in _tournaments)
            {
                tournament.ContinueTournamentControllTimer();
            }
        }
    }
}
