/*
 * Runs one slot-machine screen, from setup through each spin to the win display. Init stores the
 * chosen machine, sets bet steps, art, reels and a SpinResultGenerator, and subscribes once to the
 * bottom-bar buttons and each reel's end event. OnSpin takes the bet, computes the whole outcome
 * before any reel moves, credits the win at once and then starts every reel on its predetermined
 * strip. Each reel's end event reaches OnReelStop, which asks the next reel to stop until the last
 * one triggers OnFullStop. OnFullStop records and animates the win and can chain the next spin
 * through a delayed coroutine. Counters and flags such as _currentSpinningReel, _immediateStopAll
 * and _calculatedResult are shared across these steps and reset at each spin.
 */
using System.Collections;
using System.Collections.Generic;
using ProtocolBuffers.Data;
using BRIRENEX.Common.Core;
using BRIRENEX.Common.Messaging;
using UnityEngine;
using UnityEngine.UI;
using Google.ProtocolBuffers.Collections;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Dialogs.JackpotWinDialog.Scripts;
using Assets.Scripts.Events;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.MessengerPayloads;
using Assets.Scripts.ScriptableDataObjects;

namespace Assets.Scripts.Managers
{
    public class SlotManager : MonoBehaviour
    {
        /// <summary>
        /// Animator state played on a cell while its line is shown as winning;
        /// DefaultCellAnimationKey is the state that puts it back.
        /// </summary>
        private const string WinCellAnimationKey = "Win";

        private const string DefaultCellAnimationKey = "Default";

        public Image Background;
        public Image MainImage;
        public ReelManager[] Reels;
        public GameObject LinesParent;

        public GameObject SlotFrameGlow;

        public GameObject SlotFrameAnimation;

        /// <summary>
        /// Number of reels that have raised OnSpinEnd in the current spin, which is also the index
        /// of the next reel that OnReelStop asks to stop.
        /// </summary>
        private int _currentSpinningReel;

        private SpinResultGenerator _resultGenerator;

        private bool _isAutoSpinActive;

        private long _totalWon;

        private bool _isRegisteredToEvents;

        /// <summary>
        /// True after ImmediateStopAllReels has told every reel to stop, so OnReelStop only counts
        /// the end events and doesn't stop reels one by one.
        /// </summary>
        private bool _immediateStopAll;

        /// <summary>
        /// Outcome of the current spin, computed in OnSpin before the reels move and read later by
        /// ShowWinningSymbols and the line-display coroutine.
        /// </summary>
        private SpinData _calculatedResult;

        /// <summary>
        /// Scratch map from a reel's cell index to its anchored Y, rebuilt for each reel in
        /// ShowWinningSymbols and read by SortCellsDictionaryByValue.
        /// </summary>
        private Dictionary<int, float> _currentCellOrderPos;

        /// <summary>
        /// One list of cell images per entry of _calculatedResult.WinningLines, holding one cell
        /// from each reel in reel order.
        /// </summary>
        private List<List<Image>> _winningLines;

        /// <summary>
        /// Integer division drops the remainder, so a bet of 100 on 3 lines shows 33 per line.
        /// </summary>
        private int BetPerLine
        {
            get
            {
				return GenericSingleton<UserDataManager>.Instance.CurrentBet /
                       GenericSingleton<MachinesManager>.Instance.CurrentMachine.WinningLinesCount;
            }
        }

        private SoundManager.SoundType _currentSpinSound;

        /// <summary>
        /// Kept so that a new spin or a machine change can stop the looping line display and any
        /// pending delayed spin.
        /// </summary>
        private IEnumerator _winningSymbolsCoroutine;

        private IEnumerator _autoSpinCoroutine;

        /// <summary>
        /// Whether the last CheckSpinButtonState found the spin button still held; if so, the next
        /// check waits 0.1s instead of 0.5s.
        /// </summary>
        private bool _spinStopStarted;

        private string _mainLogPrefix;

        /// <summary>
        /// Reel set index passed to the reels and the generator; within this class it is only ever
        /// set to 0.
        /// </summary>
        private int _currentReelSet;

        private List<GameObject> _staticLines;

        /// <summary>
        /// Collects LinesParent's children in hierarchy order, so InitStaticLines can later show
        /// the first WinningLinesCount of them.
        /// </summary>
        protected void Awake()
        {
            _staticLines = new List<GameObject>();
            foreach (Transform child in LinesParent.transform)
            {
                _staticLines.Add(child.gameObject);
            }
        }

        /// <summary>
        /// CurrentMachine has to be assigned first, because GetBetStepValues(null),
        /// PopulateBackgroundFromData, InitializeLog, ResetReels and InitStaticLines all read it.
        /// RegisterEvents is guarded by a flag, so calling Init again for another machine doesn't
        /// subscribe the handlers twice.
        /// </summary>
        public void Init(MachineData machineData)
        {
            GenericSingleton<MachinesManager>.Instance.CurrentMachine = machineData;
            // Passing null makes GetBetStepValues use the machine assigned on the line above.
            GenericSingleton<UserDataManager>.Instance.SetBetSteps(GetBetStepValues(null));
            GameManager.Instance.BottomBar.BetSelector.UpdateBetView(GenericSingleton<UserDataManager>.Instance.CurrentBetIndex);
            RegisterEvents();
            PopulateBackgroundFromData();
            InitializeLog();
            ResetReels();
            InitStaticLines();
            GameManager.Instance.BottomBar.ResetBottomBar();
            _resultGenerator = new SpinResultGenerator(machineData);
            GenericSingleton<UserDataManager>.Instance.Sync(false);
        }

        private void PopulateBackgroundFromData()
        {
            var machineSprites = GenericSingleton<MachinesManager>.Instance.MachineView[GenericSingleton<MachinesManager>.Instance.CurrentMachine.Id];
            MainImage.sprite = machineSprites.MachineMain;
            Background.sprite = machineSprites.MachineBackground;
        }

        /// <summary>
        /// Builds the prefix of the bottom-bar text, for example "Playing 1 line" or "Playing 20
        /// lines".
        /// </summary>
        private void InitializeLog()
        {
            var linePrefix = "line";
            if (GenericSingleton<MachinesManager>.Instance.CurrentMachine.WinningLinesCount > 1)
            {
                linePrefix += "s";
            }

            _mainLogPrefix = string.Format("Playing {0} {1}", GenericSingleton<MachinesManager>.Instance.CurrentMachine.WinningLinesCount, linePrefix);
        }

        private void ResetReels()
        {
            _currentSpinningReel = 0;
            _currentReelSet = 0;
            _isAutoSpinActive = false;
            _immediateStopAll = false;
            for (int i = 0; i < Reels.Length; i++)
            {
                Reels[i].Init(GenericSingleton<MachinesManager>.Instance.CurrentMachine, i, _currentReelSet);
            }            
        }

        /// <summary>
        /// The bet leaves the balance and is saved into the statistics before the outcome is
        /// generated. The win is then added to the balance and sent to the server right away, so
        /// the money is settled before the reels show the result. Reels[i] is started with
        /// reelSpinData.Reels[i], so the generated result needs an entry for every reel.
        /// </summary>
        private void OnSpin()
        {
            GenericSingleton<SyncManager>.Instance.StopTimer();
            var userData = GenericSingleton<UserDataManager>.Instance;
            var moneySyncManager = GenericSingleton<MoneySyncManager>.Instance;
            var xpSyncManager = GenericSingleton<ExperienceSyncManager>.Instance;
            var bet = userData.CurrentBet;

            _currentSpinningReel = 0;
            _immediateStopAll = false;
            GenericSingleton<PreRollManager>.Instance.IsSpinning = true;

            // Cuts the previous spin sound at once, then plays one of three spin sounds at random
            // and keeps it so it can be stopped when the spin ends.
            GameManager.Instance.Sound.StopSound(_currentSpinSound, 0f);
            _currentSpinSound = GameManager.Instance.Sound.PlaySound(new[]
            {
                SoundManager.SoundType.Spin1,
                SoundManager.SoundType.Spin2,
                SoundManager.SoundType.Spin3
            });

            // Clears the previous spin's line animation and puts those cells back to their default
            // state.
            if (_winningSymbolsCoroutine != null)
            {
                StopCoroutine(_winningSymbolsCoroutine);
                StopShowingWinningSymbols();
            }
            // Cancels a delayed spin already queued by OnFullStop, so two spins cannot be started
            // from one stop.
            if (_autoSpinCoroutine != null)
            {
                StopCoroutine(_autoSpinCoroutine);
            }

            moneySyncManager.AddBalance(-bet);

            GenericSingleton<AppSessionProperties>.Instance.SessionSpinCount++;
            GenericSingleton<AppSessionProperties>.Instance.SessionCreditsSpent += bet;

            var stats = GenericSingleton<UserDataManager>.Instance.User.Statistics.ToBuilder ();
            stats.LifeTimeCreditsSpent += bet;
            GenericSingleton<UserDataManager>.Instance.User.Statistics = stats.Build ();
            GenericSingleton<UserDataManager>.Instance.SyncUserMoney ();
            GenericSingleton<UserDataManager>.Instance.Save ();
            // The cast truncates toward zero; a bet of 100 with XpBetRatio 0.25 gives 25 XP.
            xpSyncManager.AddExperience ((long)(bet * GenericSingleton<GameProperties>.Instance.GameData.XpBetRatio));
            // We should use the server win calculation when we get the server calculation
            var reelSpinData = _resultGenerator.CreateSpinResult(_currentReelSet, userData.CurrentBetIndex);
			_calculatedResult = reelSpinData.CalculateWinnings(GenericSingleton<MachinesManager>.Instance.CurrentMachine);
            _totalWon = _calculatedResult.TotalWon;

            moneySyncManager.AddBalance(_totalWon);

            _calculatedResult.SendToServer();
            
            Messenger.Default.Publish(new SpinStartPayload(bet, _totalWon, GenericSingleton<MachinesManager>.Instance.CurrentMachine));

            // Initiate the bottom text.
            GameManager.Instance.BottomBar.TotalWonText.text = "0";

            GameManager.Instance.BottomBar.BottomTextBar.text = string.Format("{0} at {1} per line  Good luck", _mainLogPrefix, BetPerLine);
            GameManager.Instance.BottomBar.ResetScore();

            for (int i = 0; i < Reels.Length; i++)
            {
                Reels[i].StartSpinning(reelSpinData.Reels[i]);
            }
            // Starts the check that turns a held spin button into an immediate stop of every reel.
            StartCoroutine(CheckSpinButtonState());
        }

        private void OnStop()
        {
            ImmediateStopAllReels();
        }

        /// <summary>
        /// Starts a spin only when no reel is moving; if a spin is running, OnFullStop sees the
        /// flag and chains the next one. The screen is kept awake while auto-spin is on.
        /// </summary>
        private void OnAutoSpin(object sender, OnAutoSpinPressEventArgs e)
        {
            _isAutoSpinActive = e.IsActive;
            if (_isAutoSpinActive && !ReelsSpinning())
            {
                OnSpin();
            }
            Screen.sleepTimeout = !_isAutoSpinActive ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
        }

        /// <summary>
        /// Clears the auto-spin flag before stopping the reels, so the OnFullStop that follows
        /// doesn't queue another spin.
        /// </summary>
        public void ForceAutoSpinStop()
        {
            if (_isAutoSpinActive)
            {
                _isAutoSpinActive = false;
                ImmediateStopAllReels();
                // Wait for the reels to stop
                while (ReelsSpinning()) { }
            }
        }

        private void RegisterEvents()
        {
            if (!_isRegisteredToEvents)
            {
                GameManager.Instance.BottomBar.OnSpinPress += OnSpin;
                GameManager.Instance.BottomBar.OnStopPress += OnStop;
                GameManager.Instance.BottomBar.OnAutoSpinPress += OnAutoSpin;
                GameManager.Instance.BottomBar.OnChangeSlotPress += OnChangeSlot;
                for (int i = 0; i < Reels.Length; i++)
                {
                    Reels[i].OnSpinEnd += OnReelStop;
                }
                _isRegisteredToEvents = true;
            }
        }

        /// <summary>
        /// Marks every reel as not spinning, ends the line display, turns auto-spin off and cancels
        /// any queued spin.
        /// </summary>
        private void OnChangeSlot()
        {
            foreach (var reel in Reels)
            {
                reel.IsSpinning = false;
            }
            if (_winningSymbolsCoroutine != null)
            {
                StopCoroutine(_winningSymbolsCoroutine);
                StopShowingWinningSymbols();
            }

            _isAutoSpinActive = false;
            if (_autoSpinCoroutine != null)
            {
                StopCoroutine(_autoSpinCoroutine);
            }
        }

        /// <summary>
        /// With 5 reels, the first end event sets the counter to 1 and stops Reels[1], and so on.
        /// The fifth event reaches 5, resets the counter and runs OnFullStop once.
        /// </summary>
        private void OnReelStop()
        {
            _currentSpinningReel++;
            if (_currentSpinningReel >= Reels.Length)
            {
                _currentSpinningReel = 0;
                _immediateStopAll = false;
                OnFullStop();
            }
            else if (!_immediateStopAll)
            {
                StopCurrentSpinningReel();                
            }
		}

        private void StopCurrentSpinningReel()
        {            
			Reels[_currentSpinningReel].StopSpinning();
        }

        /// <summary>
        /// The flag is set before the reels are told to stop, so the end events that follow are
        /// only counted and don't stop reels one by one.
        /// </summary>
        private void ImmediateStopAllReels()
        {
			_immediateStopAll = true;

			foreach (var reel in Reels) {
				reel.ImmediateStopSpinning ();
			}
        }

        /// <summary>
        /// OnFullStop uses the default 1s delay for auto-spin and 0.3s while the spin button is
        /// held.
        /// </summary>
        private IEnumerator DelayedOnSpin(float delayTime = 1f)
        {
            yield return new WaitForSeconds(delayTime);
            OnSpin();
        }

        /// <summary>
        /// Only a positive _totalWon adds to the session and lifetime winnings, starts the win
        /// animation and counts the score up. The score's second argument is 0.2 with the button
        /// held, 0.8 during auto-spin and 1 otherwise. With no win, the spin sound fades over 0.3s
        /// instead of stopping at once.
        /// </summary>
        private void OnFullStop()
        {
			GenericSingleton<PreRollManager>.Instance.IsSpinning = false;
            GenericSingleton<UserDataManager>.Instance.Sync(true);
            if (_totalWon > 0)
            {

				CommonNativeFunctions.Vibrate();
				GameManager.Instance.Sound.PlaySound (SoundManager.SoundType.WinRow);
                GenericSingleton<AppSessionProperties>.Instance.SessionCreditsWon += (int)_totalWon;

                var stats = GenericSingleton<UserDataManager>.Instance.User.Statistics.ToBuilder();
                stats.LifeTimeCreditsWon += (int)_totalWon;
                GenericSingleton<UserDataManager>.Instance.User.Statistics = stats.Build();
                GenericSingleton<UserDataManager>.Instance.Save(true);
                GameManager.Instance.Sound.StopSound(_currentSpinSound, 0f);
                ShowWinningSymbols();
                if (GameManager.Instance.BottomBar.IsSpinButtonDown())
                {
                    GameManager.Instance.BottomBar.UpdateScore(_totalWon, 0.2f);
                }
                else if (_isAutoSpinActive)
                {
                    GameManager.Instance.BottomBar.UpdateScore(_totalWon, 0.8f);
                }
                else
                {
                    GameManager.Instance.BottomBar.UpdateScore(_totalWon, 1f);
                }
                StartCoroutine(GameManager.Instance.BottomBar.WaitAndStopWinSound());
            }
            else
            {
                GameManager.Instance.Sound.StopSound(_currentSpinSound, 0.3f);
                if (!GameManager.Instance.BottomBar.IsSpinButtonDown() && !_isAutoSpinActive)
                {
                    GameManager.Instance.BottomBar.BottomTextBar.text = string.Format("{0} at {1} per line  Game over", _mainLogPrefix, BetPerLine);
                }
            }
            Messenger.Default.Publish(new SpinEndPayload(GenericSingleton<MachinesManager>.Instance.CurrentMachine));

            // Chains the next spin for auto-spin or a held spin button, but only if the bottom bar
            // reports that a spin is allowed. Otherwise the buttons are reset.
            if (_isAutoSpinActive && GameManager.Instance.BottomBar.CanSpin())
            {
                _autoSpinCoroutine = DelayedOnSpin();
                StartCoroutine(_autoSpinCoroutine);
            }
            else if (GameManager.Instance.BottomBar.IsSpinButtonDown() && GameManager.Instance.BottomBar.CanSpin())
            {
                _autoSpinCoroutine = DelayedOnSpin(0.3f);
                StartCoroutine(_autoSpinCoroutine);
            }
            else
            {
                GameManager.Instance.BottomBar.ResetAllButtons();
            }
				
            // Runs after each full stop and reads the SessionSpinCount that OnSpin increased.
            CheckAndUpdateSessionSpinsEvent();
        }

        /// <summary>
        /// For each reel, its cells are ordered by screen height, and each winning line's index for
        /// that reel selects one cell from that order. The index is shifted by one: with cells at Y
        /// 200, 100, 0 and -100, index 0 picks the cell at Y 100.
        /// </summary>
        private void ShowWinningSymbols()
        {
            if (_calculatedResult.IsJackpotWin)
            {
                DialogManager.Instance.ShowNewDialog(new JackpotWinDialogPayload(DialogPriority.High, _totalWon));
                GameManager.Instance.Jackpot.ResetJackpot(GameManager.Instance.Jackpot.CurrentJackpot.Id, false);
                GameManager.Instance.Jackpot.JackpotBar.UpdateBar();
            }

            _winningLines = new List<List<Image>>(_calculatedResult.WinningLines.Count);
            for (int i = 0; i < _calculatedResult.WinningLines.Count; i++)
            {
                _winningLines.Add(new List<Image>());
            }

            for (int i = 0; i < Reels.Length; i++)
            {
                _currentCellOrderPos = new Dictionary<int, float>();
                var reel = Reels[i];
                for (int j = 0; j < reel.Cells.Length; j++)
                {
                    _currentCellOrderPos.Add(j, reel.Cells[j].rectTransform.anchoredPosition.y);
                }

                var cellIndicesTopToBottom = SortCellsDictionaryByValue();

                for (int j = 0; j < _calculatedResult.WinningLines.Count; j++)
                {
                    var winningLine = _calculatedResult.WinningLines[j];
                    var index = winningLine.LineIndices[i];

                    var cell = reel.Cells[cellIndicesTopToBottom[index + 1]];

                    _winningLines[j].Add(cell);
                }
            }

            _winningSymbolsCoroutine = ShowAllWinningSymbols();
            StartCoroutine(_winningSymbolsCoroutine);
        }

        /**
         * This function is used to sort the cells by position, from highest to lowest looking at the Y position.
         * */
        private List<int> SortCellsDictionaryByValue()
        {
            // Sorts the Y values ascending and reverses them, then for each value collects the
            // keys whose Y equals it exactly; the values are compared against the same dictionary
            // they were copied from.
            List<int> cellIndicesTopToBottom = new List<int>();
            List<float> valuesToSort = new List<float>();
            foreach (var cell in _currentCellOrderPos)
            {
                valuesToSort.Add(cell.Value);
            }
            valuesToSort.Sort();
            valuesToSort.Reverse();

            foreach (var positionY in valuesToSort)
            {
                foreach (var cell in _currentCellOrderPos)
                {
                    if (positionY.Equals(cell.Value))
                    {
                        cellIndicesTopToBottom.Add(cell.Key);
                    }
                }
            }

            return cellIndicesTopToBottom;
        }

        /// <summary>
        /// First shows every winning line at once. With a single line it stays lit and the text
        /// says either jackpot or that line's payout. With several lines it waits 1s, clears them,
        /// then shows one line and its payout text per second, wrapping back to the first. The loop
        /// doesn't end by itself; OnSpin or OnChangeSlot stops it with StopCoroutine.
        /// </summary>
        private IEnumerator ShowAllWinningSymbols()
        {
            //Sequence:
            //1. Both text and images for index 1
            long lineWin = _calculatedResult.WinningLines[0].LineWinAmount;
            int lineMainIndex = _calculatedResult.WinningLines[0].LineIndex;
            GameManager.Instance.BottomBar.BottomTextBar.text = string.Empty;
            for (int i = 0; i < _winningLines.Count; i++)
            {
                ShowWinningLine(i);
            }

            yield return null;
            if (_winningLines.Count == 1)
            {
                if (_calculatedResult.IsJackpotWin)
                {
                    GameManager.Instance.BottomBar.BottomTextBar.text = "JACKPOT!!!";
                }
                else
                {
					GameManager.Instance.BottomBar.BottomTextBar.text = string.Format("Line {0} pays {1}",
                        lineMainIndex, StringFormatHelper.FormatMoneyOverThreshold(lineWin, 1000000000));
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);

                //2. Stop showing all and loop through the lines
                StopShowingWinningSymbols();

                yield return null;
                int lineIndex = 0;
                while (true)
                {
                    ShowWinningLine(lineIndex);
                    lineWin = _calculatedResult.WinningLines[lineIndex].LineWinAmount;

					lineMainIndex = _calculatedResult.WinningLines[lineIndex].LineIndex;
					GameManager.Instance.BottomBar.BottomTextBar.text = string.Format("Line {0} pays {1}",
						lineMainIndex,
						StringFormatHelper.FormatMoneyOverThreshold(lineWin,
							1000000000));

					yield return new WaitForSeconds(1f);

                    StopShowingWinningLine(lineIndex);
                    yield return null;
                    if (lineIndex + 1 == _winningLines.Count)
                    {
                        lineIndex = 0;
                    }
                    else
                    {
                        lineIndex++;
                    }
                }
            }
        }

        private void StopShowingWinningSymbols()
        {
            if (_winningLines == null)
            {
                return;
            }

            for (int i = 0; i < _winningLines.Count; i++)
            {
                StopShowingWinningLine(i);
            }
        }

        /// <summary>
        /// When the line has no SpecialAnySymbol, every cell in it plays the win state. Otherwise
        /// only cells whose sprite name equals that symbol, or that MachinesManager reports as
        /// wild, are animated.
        /// </summary>
        private void ShowWinningLine(int lineIndex)
        {
            if (_winningLines == null)
            {
                return;
            }
            
            if (string.IsNullOrEmpty(_calculatedResult.WinningLines[lineIndex].SpecialAnySymbol))
            {
                _winningLines[lineIndex]
                    .ForEach(winningCell => { winningCell.GetComponent<Animator>().Play(WinCellAnimationKey); });
            }
            else
            {
                foreach (var winningCell in _winningLines[lineIndex])
                {
                    if (_calculatedResult.WinningLines[lineIndex].SpecialAnySymbol.Equals(winningCell.sprite.name)
                        || GenericSingleton<MachinesManager>.Instance.IsWildSymbol(winningCell.sprite.name))
                    {
                        winningCell.GetComponent<Animator>().Play(WinCellAnimationKey);
                    }
                }
            }
        }

        /// <summary>
        /// Sends each of the line's cells back to the default animator state.
        /// </summary>
        private void StopShowingWinningLine(int lineIndex)
        {
            if (_winningLines == null)
            {
                return;
            }

            foreach (Image winningCell in _winningLines[lineIndex])
            {
                winningCell.GetComponent<Animator>().Play(DefaultCellAnimationKey);
            }
        }

        private bool ReelsSpinning()
        {
            foreach (var reel in Reels)
            {
                if (reel.IsSpinning)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first check comes 0.5s into a spin; if the button is still held, all reels stop at
        /// once and the next spin checks after only 0.1s. Releasing the button resets this to 0.5s.
        /// </summary>
        private IEnumerator CheckSpinButtonState()
        {
            var delayTime = 0.1f;
            if (!_spinStopStarted)
            {
                delayTime = 0.5f;
            }
            yield return new WaitForSeconds(delayTime);
            if (GameManager.Instance.BottomBar.IsSpinButtonDown())
            {
                _spinStopStarted = true;
                ImmediateStopAllReels();
            }
            else
            {
                _spinStopStarted = false;
            }
        }

        /// <summary>
        /// A machine with 9 winning lines and 20 line children shows children 0 to 8 and hides the
        /// rest.
        /// </summary>
        private void InitStaticLines()
        {
            for (int i = 0; i < _staticLines.Count; i++)
            {
                _staticLines[i].SetActive(GenericSingleton<MachinesManager>.Instance.CurrentMachine.WinningLinesCount > i);
            }
        }

        /// <summary>
        /// Sends an event only when the session count equals 1, 3, 5 or 20 exactly; other counts
        /// send nothing.
        /// </summary>
        private void CheckAndUpdateSessionSpinsEvent()
        {
            switch (GenericSingleton<AppSessionProperties>.Instance.SessionSpinCount)
            {
                case 1:
                    GenericSingleton<AnalyticsManager>.Instance.SendEvent("Session 1st Spin", 1);
                    break;
                case 3:
                    GenericSingleton<AnalyticsManager>.Instance.SendEvent("Session 3rd Spin", 1);
                    break;
                case 5:
                    GenericSingleton<AnalyticsManager>.Instance.SendEvent("Session 5th Spin", 1);
                    break;
                case 20:
                    GenericSingleton<AnalyticsManager>.Instance.SendEvent("Session 20th Spin", 1);
                    break;
            }
        }

        /// <summary>
        /// Each step is CreditValue times one multiplier, in list order: CreditValue 10 with
        /// multipliers 1, 2 and 5 gives 10, 20 and 50. A null argument falls back to
        /// CurrentMachine.
        /// </summary>
        public int[] GetBetStepValues(MachineData machine = null)
        {
			List<int> steps = new List<int> ();
            var currentMachine = GenericSingleton<MachinesManager>.Instance.CurrentMachine;
            if (machine != null)
            {
                currentMachine = machine;
            }
			foreach (var multi in currentMachine.CreditMultipliersList) {
				steps.Add (currentMachine.CreditValue * multi);
			}
			return steps.ToArray();
        }

        /// <summary>
        /// Returns the first symbol of the current machine whose Name matches exactly, or null when
        /// none does.
        /// </summary>
        public SymbolData GetSymbolByName(string symbolName)
        {
            foreach (var symbol in GenericSingleton<MachinesManager>.Instance.CurrentMachine.SymbolsList)
            {
                if (symbol.Name == symbolName)
                {
                    return symbol;
                }
            }
            return null;
        }
    }
}
