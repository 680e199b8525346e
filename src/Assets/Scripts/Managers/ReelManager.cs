/*
 * Animates one slot reel made of UI image cells that scroll downward and wrap to the top, giving
 * each wrapped cell the next symbol from a physical reel strip. Init picks a random strip position
 * and records the cells' resting heights. StartSpinning resets state, and Update moves the cells
 * each frame, easing the speed up and then down. After SpinSymbolMax wraps a stop is requested:
 * the reel waits for a blank strip symbol, feeds in the result symbols, builds target heights and
 * settles the cells onto them before raising OnSpinEnd. ImmediateStopSpinning skips the animation
 * and places the result directly.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Events;
using Assets.Scripts.Infra;
using ProtocolBuffers.Data;
using BRIRENEX.Common.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    public class ReelManager : MonoBehaviour
    {
        private const string ReelBounceAnimation = "Bounce";
        private const string ReelDefaultAnimation = "Default";
        /// <summary>
        /// Cell order must match FinalYPositions, because ImmediateStopSpinning puts result cell i
        /// into Cells[i] at FinalYPositions[i].
        /// </summary>
        public Image[] Cells;
        public float Speed;
        /// <summary>
        /// Number of cell wraps after which Update requests a stop; wraps within Cells.Length of it
        /// also trigger the slow-down easing.
        /// </summary>
        public int SpinSymbolMax;
        public float StartSpinDuration;
        public float StopSpinDuration;
        public Animator ReelAnimator;
        [SerializeField]
        private List<float> FinalYPositions = new List<float>();
        private ReelResult _reelResult;
        private MachineData _machineData;
        /// <summary>
        /// Strip position of the symbol GetNextSymbol hands out next; it steps back by one per call
        /// and wraps.
        /// </summary>
        private int _currentSymbolIndex;
        private bool _isStopping;
        /// <summary>
        /// _isStartStopping marks that a stop was requested; _isStopping only begins once a blank
        /// symbol wraps in after that request.
        /// </summary>
        private bool _isStartStopping;
        private bool _isSpinning;
        private int _reelIndex;
        private int _reelSet;
        /// <summary>
        /// Count of result cells fed in during the stop; when it equals Cells.Length, the cells
        /// start settling into FinalCellOrderPos.
        /// </summary>
        private int _counter;
        private int _spinSymbolCount;
        /// <summary>
        /// Set by SetStoppingOffset: a positive value counts strip symbols still to show before the
        /// result, and -1 marks a blank last result cell.
        /// </summary>
        private int _reelSymbolsOffset;
        private bool _checkOffset;
        Func<float, long, long, float, float> _easingFunc = EasingFunctions.EasingFuncByType[EasingFunctionType.CircularIn];
        [SerializeField]
        private Dictionary<int, float> FinalCellOrderPos;
        private float _reelSpeed;
        private float _startSpinTimer;
        private float _stopSpinTimer;

        public event OnSpinEndEvent OnSpinEnd;

        /// <summary>
        /// Clears all spin state so the next StartSpinning begins from a known state, and reorders
        /// siblings once more so the final layout draws in height order.
        /// </summary>
        private void OnSpinEnded()
        {
            _isStopping = false;
            _isStartStopping = false;
            _isSpinning = false;
            _counter = 0;
            _spinSymbolCount = 0;
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.Stop);
            // Preserve hierarchy order across spin
            SetCellsHierarchyPosition();

            if (OnSpinEnd != null)
            {
                OnSpinEnd();
            }
        }

        public bool IsSpinning
        {
            get { return _isSpinning; }
            set { _isSpinning = value; }
        }

        /// <summary>
        /// This function is mandatory for matching the way the reel is built. One cell should be above and one below the center row
        /// </summary>
        public void Init(MachineData machineData, int reelIndex, int reelSet)
        {
            _machineData = machineData;
            _reelIndex = reelIndex;
            _reelSet = reelSet;
            // A random strip position, so each reel starts on a different stretch of its strip.
            _currentSymbolIndex = UnityEngine.Random.Range(0, _machineData.ReelSetsList[reelSet].PhysicalReelsList[_reelIndex].SymbolsCount);
            ReelAnimator.Play(ReelDefaultAnimation);

            // Filling from the last cell backward while GetNextSymbol steps down the strip gives
            // consecutive symbols; for example, with 3 cells and start index 5, Cells[2], Cells[1]
            // and Cells[0] get symbols 5, 4 and 3.
            for (var i = Cells.Length - 1; i >= 0; i--)
            {
                Cells[i].sprite = GetNextSymbol();
            }

            SetCellsPosition();
        }

        /// <summary>
        /// The first call, or any call after the cell count changed, records the current heights;
        /// later calls move the cells back onto those heights and keep x.
        /// </summary>
        public void SetCellsPosition()
        {
            if(FinalYPositions.Count != Cells.Length)
            {
                FinalYPositions = new List<float>();
                for (int i = 0; i < Cells.Length; i++)
                {
                    FinalYPositions.Add(Cells[i].rectTransform.anchoredPosition.y);
                }
            }
            else
            {
                for (int i = 0; i < Cells.Length; i++)
                {
                    var anchoredPosition = Cells[i].rectTransform.anchoredPosition;
                    anchoredPosition.x = Cells[i].rectTransform.anchoredPosition.x;
                    anchoredPosition.y = FinalYPositions[i];
                    Cells[i].rectTransform.anchoredPosition = anchoredPosition;
                }
            }
        }

        protected void Update()
        {
            if (!_isSpinning)
                return;

            // Preserve hierarcy order across spin
            SetCellsHierarchyPosition();

            // Once SpinSymbolMax cells have wrapped, a stop is requested; calling it again each
            // frame only sets the same flag again.
            if (_spinSymbolCount >= SpinSymbolMax)
                StopSpinning();

            // Ease-in phase: while the start timer is under StartSpinDuration, the speed comes
            // from the easing function with 0 and Speed as arguments. This overrides the Speed
            // value that StartSpinning set.
            if (_startSpinTimer / StartSpinDuration < 1)
            {
                _reelSpeed = _easingFunc(_startSpinTimer, 0, (long)Speed, StartSpinDuration);
                _startSpinTimer += Time.deltaTime;
            }

            else if (!_isStopping && _spinSymbolCount > SpinSymbolMax - Cells.Length && _stopSpinTimer / StopSpinDuration < 1)
            {
                // Slow-down phase: once fewer than Cells.Length wraps remain before SpinSymbolMax
                // and stopping has not begun, the easing function is called with Speed and Speed/2
                // over StopSpinDuration.
                _reelSpeed = _easingFunc(_stopSpinTimer, (long)Speed, (long)Speed / 2, StopSpinDuration);
                _stopSpinTimer += Time.deltaTime;
            }

            // Settling phase: every result symbol is placed, so the cells move down by the current
            // speed and clamp at their FinalCellOrderPos height instead of wrapping.
            if (_isStopping && _counter == Cells.Length)
            {
                bool stopSpin = false;

                for (int i = 0; i < Cells.Length && !stopSpin; i++)
                {
                    var anchoredPosition = Cells[i].rectTransform.anchoredPosition;
                    Vector2 newPosition = new Vector2(anchoredPosition.x, anchoredPosition.y);
                    newPosition.y -= _reelSpeed;

                    if (newPosition.y <= FinalCellOrderPos[i])
                    {
                        newPosition.y = FinalCellOrderPos[i];
                    }

                    Cells[i].rectTransform.anchoredPosition = newPosition;

                    // Exact equality works here because each cell that reaches its target was
                    // clamped to that exact value.
                    if (AllCellsInPlace())
                    {
                        ReelAnimator.Play(ReelBounceAnimation);
                        // Sets the strip index one past the result's first cell in GetNextSymbol's
                        // backward order, wrapping 0 to SymbolsCount - 1, so the next spin
                        // continues from there.
                        if (_reelResult.Cells[0].ResultInPhysical == 0)
                        {
                            _currentSymbolIndex = _machineData.ReelSetsList[_reelSet].PhysicalReelsList[_reelIndex].SymbolsCount - 1;
                        }
                        else
                        {
                            _currentSymbolIndex = _reelResult.Cells[0].ResultInPhysical - 1;
                        }
                        stopSpin = true;
                    }
                }

                if (stopSpin)
                {
                    OnSpinEnded();
                }
            }
            else
            {
                // Free-scroll phase: maxHeight is read before any cell moves this frame, so a
                // wrapped cell is placed relative to where the top cell was.
                List<float> positionList = new List<float>();
                foreach (Image image in Cells)
                {
                    positionList.Add(image.rectTransform.anchoredPosition.y);
                }
                positionList.Sort();
                var maxHeight = positionList[positionList.Count - 1];
                for (int i = 0; i < Cells.Length; i++)
                {
                    var anchoredPosition = Cells[i].rectTransform.anchoredPosition;
                    Vector2 newPosition = new Vector2(anchoredPosition.x, anchoredPosition.y);

                    var halfCellHeight = Cells[i].rectTransform.rect.height / 2;
                    var cellHeight = Cells[i].rectTransform.rect.height;
                    newPosition.y -= _reelSpeed;

                    // A cell wraps once it is one and a half cell heights below zero. With a
                    // height of 100 that means y <= -150, and if the highest cell was at 150, the
                    // wrapped cell moves to 200.
                    if (newPosition.y <= -cellHeight - halfCellHeight)
                    {
                        newPosition.y = maxHeight + halfCellHeight;
                        OnRotationComplete(i);
                    }

                    Cells[i].rectTransform.anchoredPosition = newPosition;
                }
            }
        }

        
        /// <summary>
        /// Gives each cell the sibling index of the first FinalYPositions entry its height reaches,
        /// so draw order follows position while cells swap places. A cell below every entry keeps
        /// its current index.
        /// </summary>
        void SetCellsHierarchyPosition()
        {
            for (int i = 0; i < Cells.Length; i++)
            {
                float cellPosition = Cells[i].rectTransform.anchoredPosition.y;
                for (int j = 0; j < FinalYPositions.Count; j++)
                {
                    if (cellPosition >= FinalYPositions[j])
                    {
                        Cells[i].transform.SetSiblingIndex(j);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// True only when every cell sits exactly at its FinalCellOrderPos height.
        /// </summary>
        private bool AllCellsInPlace()
        {
            for (int i = 0; i < Cells.Length; i++)
            {
                var anchoredPosition = Cells[i].rectTransform.anchoredPosition;
                if (!anchoredPosition.y.Equals(FinalCellOrderPos[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Playing the default animation clears any bounce left from the previous stop, and
        /// _checkOffset lets SetStoppingOffset run once per spin.
        /// </summary>
        public void StartSpinning(ReelResult reelResult)
        {
            ReelAnimator.Play(ReelDefaultAnimation);
            
            _reelResult = reelResult;
            _reelSpeed = Speed;
            _spinSymbolCount = 0;
            _isStartStopping = false;
            _isStopping = false;
            _startSpinTimer = 0;
            _stopSpinTimer = 0;
            _checkOffset = true;
            _reelSymbolsOffset = 0;
            _counter = 0;
            _isSpinning = true;
        }

        /// <summary>
        /// Only raises the request flag; Update keeps scrolling until OnRotationComplete sees a
        /// blank symbol wrap in.
        /// </summary>
        public void StopSpinning()
        {
            _isStartStopping = true;
        }

        /// <summary>
        /// Returns when no spin is under way. Otherwise each cell i gets result cell i's sprite and
        /// its recorded height, so no cell is left mid-move; _reelResult needs at least
        /// Cells.Length cells.
        /// </summary>
        public void ImmediateStopSpinning()
        {
            if (!_isStopping && !_isStartStopping && !_isSpinning)
                return;

            _isSpinning = false;

            // Assuring no partial rotations of the cells
            for (int i = 0; i < Cells.Length; i++)
            {
                string symbolName = _reelResult.Cells[i].SymbolName;
                Sprite symbol = GetSymbolFromMachine(symbolName);

                if (symbol != null)
                {
                    Cells[i].sprite = symbol;
                }

                var anchoredPosition = Cells[i].rectTransform.anchoredPosition;
                Vector2 finalPosition = new Vector2(anchoredPosition.x, FinalYPositions[i]);
                Cells[i].rectTransform.anchoredPosition = finalPosition;
            }

            // The same strip-index update as the settling phase in Update.
            if (_reelResult.Cells[0].ResultInPhysical == 0)
            {
                _currentSymbolIndex = _machineData.ReelSetsList[_reelSet].PhysicalReelsList[_reelIndex].SymbolsCount - 1;
            }
            else
            {
                _currentSymbolIndex = _reelResult.Cells[0].ResultInPhysical - 1;
            }

            OnSpinEnded();
        }

        /// <summary>
        /// Called for each wrapped cell, which first gets the next strip symbol. Once a stop is
        /// requested and that symbol is blank, stopping begins. After that, each wrap shows either
        /// an extra strip symbol (while the offset is positive) or the next result symbol, filling
        /// result cells from last to first.
        /// </summary>
        private void OnRotationComplete(int cellIndex)
        {
            try
            {
                _spinSymbolCount++;
                PhysicalReelData physicalReel = _machineData.ReelSetsList[_reelSet].PhysicalReelsList[_reelIndex];
                string currentSymbol = physicalReel.SymbolsList[_currentSymbolIndex].Name;
                Cells[cellIndex].sprite = GetNextSymbol();

                // Returning here keeps the blank on the wrapped cell; it is not counted as a
                // result cell.
                if (_isStartStopping &&
                    GenericSingleton<MachinesManager>.Instance.IsBlankSymbol(currentSymbol) &&
                    !_isStopping)
                {
                    SetStoppingOffset();
                    _isStopping = true;
                    return;
                }

                if (_isStopping)
                {
                    string symbolName = string.Empty;
                    // Normal case: shows result cell Cells.Length-1-_counter, so with 3 cells the
                    // wraps show result cells 2, 1 and 0.
                    if (_reelSymbolsOffset == 0)
                    {
                        symbolName = _reelResult.Cells[Cells.Length - _counter - 1].SymbolName;
                        _counter++;
                    }

                    // Blank last result cell: the blank already shown stands in for it, so this
                    // wrap shows result cell Cells.Length-2 and _counter jumps by 2. With 3 cells,
                    // the wraps show result cells 1 then 0.
                    if (_reelSymbolsOffset == -1)
                    {
                        symbolName = _reelResult.Cells[Cells.Length - _counter - 2].SymbolName;
                        _counter += 2;
                        _reelSymbolsOffset = 0;
                    }

                    // Offset symbols: shows the strip symbol that lies _reelSymbolsOffset past the
                    // next result cell's strip position, wrapping at SymbolsCount, without
                    // advancing _counter. For example, offset 2 at position 7 shows 9 and then 8
                    // before the result cells.
                    if (_reelSymbolsOffset > 0)
                    {
                        CellResult cellResult = _reelResult.Cells[Cells.Length - _counter - 1];
                        int symbolIndex = cellResult.ResultInPhysical + _reelSymbolsOffset;
                        if (symbolIndex >= physicalReel.SymbolsCount)
                            symbolIndex -= physicalReel.SymbolsCount;
                        symbolName = physicalReel.SymbolsList[symbolIndex].Name;
                        _reelSymbolsOffset--;
                    }

                    Sprite symbol = GetSymbolFromMachine(symbolName);
                    if (symbol != null)
                    {
                        Cells[cellIndex].sprite = symbol;
                    }

                    // After the last result symbol, the cell that just wrapped gets
                    // FinalYPositions[0] and the following indices get the next entries. For
                    // example, with 3 cells and cellIndex 1 the map is {1: F[0], 2: F[1], 0:
                    // F[2]}.
                    if (_counter == Cells.Length)
                    {
                        FinalCellOrderPos = new Dictionary<int, float>();
                        for (int i = 0, k = cellIndex; i < Cells.Length; i++)
                        {
                            FinalCellOrderPos.Add(k, FinalYPositions[i]);
                            k = (k + 1) % Cells.Length;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and not rethrown, so one failed lookup does not break
                // Update.
                LogMessage.LogCaughtException(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Runs once per spin. A blank last result cell gives -1. Otherwise it walks forward on the
        /// strip from that cell's position and counts the non-blank symbols before the next blank;
        /// for example, strip [A, B, C, blank] from position 0 gives 2.
        /// </summary>
        private void SetStoppingOffset()
        {
            if (!_checkOffset)
                return;

            PhysicalReelData physicalReel = _machineData.ReelSetsList[_reelSet].PhysicalReelsList[_reelIndex];
            CellResult lastCell = _reelResult.Cells[Cells.Length - 1];

            if (GenericSingleton<MachinesManager>.Instance.IsBlankSymbol(lastCell.SymbolName))
            {
                _reelSymbolsOffset = -1;
            }
            else
            {
                int index = lastCell.ResultInPhysical;
                while (!GenericSingleton<MachinesManager>.Instance.IsBlankSymbol(physicalReel.SymbolsList[index].Name))
                {
                    index++;
                    if (index == physicalReel.SymbolsCount)
                        index = 0;
                    if (!GenericSingleton<MachinesManager>.Instance.IsBlankSymbol(physicalReel.SymbolsList[index].Name))
                        _reelSymbolsOffset++;
                }
            }

            _checkOffset = false;
        }

        /// <summary>
        /// Returns the sprite at _currentSymbolIndex, then steps back by one with wrap: with 20
        /// symbols, index 0 returns symbol 0 and leaves 19. A missing sprite is logged and null is
        /// returned.
        /// </summary>
        private Sprite GetNextSymbol()
        {
            string currentSymbol = _machineData.ReelSetsList[_reelSet].PhysicalReelsList[_reelIndex].SymbolsList[_currentSymbolIndex].Name;
            _currentSymbolIndex--;
            _currentSymbolIndex = _currentSymbolIndex < 0
                                      ? (_machineData.ReelSetsList[_reelSet].PhysicalReelsList[_reelIndex].SymbolsCount + _currentSymbolIndex)
                                      : _currentSymbolIndex;
            Sprite ret = GetSymbolFromMachine(currentSymbol);
            if (ret == null)
            {
                LogMessage.Log("Couldn't find sprite for symbolName: " + currentSymbol, LogMessage.LogType.Error);
            }

            return ret;
        }

        /// <summary>
        /// Sprites come from the view registered under this machine's Id in MachinesManager.
        /// </summary>
        private Sprite GetSymbolFromMachine(string symbolName)
        {
            return GenericSingleton<MachinesManager>.Instance.MachineView[_machineData.Id].GetSymbolSprite(symbolName);
        }

    }
}
