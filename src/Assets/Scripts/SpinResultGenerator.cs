/*
 * Builds the per-reel symbol grid for a slot spin from a machine's reel-set data. CreateSpinResult
 * picks one middle-row symbol per reel. That symbol is the jackpot symbol on a jackpot roll, the
 * admin cheat symbol when one is set, and otherwise a random virtual-reel entry. The other five
 * cells then come from the physical reel around that position, wrapping at the ends.
 * CreateTestResult instead places three named symbols per reel between blank-symbol cells. Both
 * paths store physical reel positions in ResultInPhysical, found through two GetCellResultByName
 * overloads: one for virtual reel data and one for physical reel data.
 */
using System;
using System.Linq;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using UnityEngine;

namespace Assets.Scripts
{
    public class SpinResultGenerator
    {
        private readonly MachineData _machineData;

        public SpinResultGenerator(MachineData machineData)
        {
            _machineData = machineData;
        }

        /// <summary>
        /// reelset indexes ReelSetsList and betStep indexes the jackpot odds list. The result holds
        /// one ReelResult per virtual reel, each with six cells, where index 3 is the chosen
        /// middle-row symbol.
        /// </summary>
        public SpinData CreateSpinResult(int reelset, int betStep)
        {
            var spinData = new SpinData();
            // Read once so that the cheat check inside the loop and the reset at the end agree for
            // the whole spin.
            var adminAvailable = GameManager.Instance.AdminSettings!= null;
            // One jackpot roll a spin: a hit puts "JP" on every reel.
            var isJackpotWin = IsJackpotWin(betStep);

            for (int i = 0; i < _machineData.ReelSetsList[reelset].VirtualReelsCount; i++)
            {
                var reelResult = new ReelResult();
                int middleRowSymbolIndex = 0;
                CellResult middleRowCell = null;
                var reelSymbols = _machineData.ReelSetsList[reelset].VirtualReelsList[i].SymbolsList;
                var physicalSymbols = _machineData.ReelSetsList[reelset].PhysicalReelsList[i].SymbolsList.ToArray();

                // Precedence is jackpot, then cheat, then random. If a physical reel has no "JP"
                // symbol, the lookup returns null with index 0, so the middle cell is null and its
                // neighbours come from around position 0.
                if (isJackpotWin)
                {
                    middleRowCell = GetCellResultByName(physicalSymbols, "JP", out middleRowSymbolIndex);
                }
                else if (adminAvailable && GameManager.Instance.AdminSettings.HasSpinCheat())
                {
                    // The cheat holds one symbol name per reel, indexed by reel number and matched
                    // against the physical symbols. A name missing from this reel falls back to a
                    // random pick.
                    middleRowCell = GetCellResultByName(physicalSymbols, GameManager.Instance.AdminSettings.ReelSymbolCheat[i], out middleRowSymbolIndex);
                    if (middleRowCell == null)
                    {
                        middleRowCell = GetRandomCellResult(reelSymbols.ToArray(), out middleRowSymbolIndex);
                    }
                }
                else
                {
                    // The random pick is over virtual reel entries, but its out index is already a
                    // physical reel position, so the neighbour lookups below stay on the physical
                    // strip.
                    middleRowCell = GetRandomCellResult(reelSymbols.ToArray(), out middleRowSymbolIndex);
                }

                // Cells run from three positions above the middle one to two below it on the
                // physical reel. For example, on a 20-symbol reel with middle index 1 the
                // positions are 18, 19, 0, 1, 2, 3. Neighbour cells carry only a name and
                // position, so their IsWild and IsScatter stay at default values.
                reelResult.Cells = new[]
                {
                    GetCellResultByPhysicalReel(i, middleRowSymbolIndex - 3, reelset),
                    GetCellResultByPhysicalReel(i, middleRowSymbolIndex - 2, reelset),
                    GetCellResultByPhysicalReel(i, middleRowSymbolIndex - 1, reelset),
                    middleRowCell,
                    GetCellResultByPhysicalReel(i, middleRowSymbolIndex + 1, reelset),
                    GetCellResultByPhysicalReel(i, middleRowSymbolIndex + 2, reelset)
                };
                spinData.Reels.Add(reelResult);
            }

            // The reset happens only after every reel has read its ReelSymbolCheat entry, so the
            // cheat applies to exactly this one spin.
            if (adminAvailable)
            {
                GameManager.Instance.AdminSettings.ResetSpinCheatResult();
            }

            return spinData;
        }

        /// <summary>
        /// wantedResult is flat, with three names per reel in reel order. With two reels it needs
        /// six names, and reel 1 uses entries 3, 4 and 5. Names are matched against virtual reel
        /// entries, so each name must exist on its reel.
        /// </summary>
        public SpinData CreateTestResult(string[] wantedResult, int reelset)
        {
            var spinData = new SpinData();

            for (int i = 0; i < _machineData.ReelSetsList[reelset].VirtualReelsCount; i++)
            {
                var reelResult = new ReelResult();
                int symbolIndex;
                var middleRowCells = new CellResult[3];
                middleRowCells[0] = GetCellResultByName(_machineData.ReelSetsList[reelset].VirtualReelsList[i].SymbolsList.ToArray(), wantedResult[i * 3], out symbolIndex);
                middleRowCells[1] = GetCellResultByName(_machineData.ReelSetsList[reelset].VirtualReelsList[i].SymbolsList.ToArray(), wantedResult[i * 3 + 1], out symbolIndex);
                middleRowCells[2] = GetCellResultByName(_machineData.ReelSetsList[reelset].VirtualReelsList[i].SymbolsList.ToArray(), wantedResult[i * 3 + 2], out symbolIndex);

                CellResult blankResult = GetCellResultByName(_machineData.ReelSetsList[reelset].VirtualReelsList[i].SymbolsList.ToArray(), GenericSingleton<MachinesManager>.Instance.GetBlankSymbolName(_machineData), out symbolIndex);
                // The three wanted symbols land in cells 2 to 4, so the middle one sits at index 3
                // as in CreateSpinResult. The same blank CellResult instance fills cells 0, 1 and
                // 5.
                reelResult.Cells = new[]
                {
                    blankResult,
                    blankResult,
                    middleRowCells[0],
                    middleRowCells[1],
                    middleRowCells[2],
                    blankResult

                };
                spinData.Reels.Add(reelResult);
            }

            return spinData;
        }

        /// <summary>
        /// Random.Range with integer bounds excludes the upper bound, so every virtual entry has an
        /// equal chance of being picked.
        /// </summary>
        private CellResult GetRandomCellResult(VirtualSymbolData[] reelSymbols, out int index)
        {
            var randomSymbolIndex = UnityEngine.Random.Range(0, reelSymbols.Length);
            index = reelSymbols[randomSymbolIndex].NameIndexInPhysical;

            return new CellResult
            {
                SymbolName = reelSymbols[randomSymbolIndex].Name,
                ResultInPhysical = index,
                IsWild = reelSymbols[randomSymbolIndex].IsWild,
                IsScatter = reelSymbols[randomSymbolIndex].IsScatter
            };
        }

        /// <summary>
        /// Returns the first virtual entry whose name matches exactly. The out index is that
        /// entry's physical reel position, not its place in the virtual array.
        /// </summary>
        private CellResult GetCellResultByName(VirtualSymbolData[] reelSymbols, string symbolName, out int index)
        {
            VirtualSymbolData symbolData = null;
            foreach (var symbol in reelSymbols)
            {
                if (symbol.Name == symbolName)
                {
                    symbolData = symbol;
                    break;
                }
            }

            index = symbolData.NameIndexInPhysical;
            return new CellResult
            {
                SymbolName = symbolData.Name,
                ResultInPhysical = index,
                IsWild = symbolData.IsWild,
                IsScatter = symbolData.IsScatter
            };
        }

        /// <summary>
        /// In this physical variant the index is the array position of the first exact match. A
        /// missing name gives null with index 0, which CreateSpinResult checks to decide on its
        /// random fallback.
        /// </summary>
        private CellResult GetCellResultByName(SymbolData[] reelSymbols, string symbolName, out int index)
        {
            SymbolData symbolData = null;
            index = 0;

            for (int i = 0; i < reelSymbols.Length; i++)
            {
                if (reelSymbols[i].Name == symbolName)
                {
                    symbolData = reelSymbols[i];
                    index = i;
                    break;
                }
            }

            if (symbolData == null)
            {
                return null;
            }

            return new CellResult
            {
                SymbolName = symbolData.Name,
                ResultInPhysical = index,
                IsWild = symbolData.IsWild,
                IsScatter = symbolData.IsScatter
            };
        }

        /// <summary>
        /// Wraps a position with a single add or subtract of SymbolsCount. That covers the offsets
        /// of at most 3 used by CreateSpinResult as long as the reel has at least three symbols.
        /// With 20 symbols, -2 becomes 18 and 21 becomes 1.
        /// </summary>
        private CellResult GetCellResultByPhysicalReel(int physicalReelIndex, int symbolIndex, int reelset)
        {
            var reel = _machineData.ReelSetsList[reelset].PhysicalReelsList[physicalReelIndex];
            if (symbolIndex < 0)
            {
                symbolIndex = reel.SymbolsCount + symbolIndex;
            }
            else if (symbolIndex >= reel.SymbolsCount)
            {
                symbolIndex = symbolIndex - reel.SymbolsCount;
                if (symbolIndex < 0)
                {
                    symbolIndex = reel.SymbolsCount + symbolIndex;
                }
            }

            var symbolData = reel.SymbolsList[symbolIndex];
            return new CellResult
            {
                SymbolName = symbolData.Name,
                ResultInPhysical = symbolIndex
            };
        }

        private bool IsJackpotWin(int betStep)
        {
            var jackpotData = GenericSingleton<GameProperties>.Instance.GameData.Jackpot;
            // The hit chance is the reciprocal of the odds stored for this bet step.
            var jackpotHitChance = 1/jackpotData.JackpotOddsBetStepsList[betStep];
            // Random.value lies between 0 and 1 inclusive, and the roll hits when it does not
            // exceed the hit chance.
            var randomChance = UnityEngine.Random.value;

            if (randomChance <= jackpotHitChance)
            {
                return true;
            }
            return false;
        }
    }
}
