namespace Assets.Scripts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Scripts.Infra;
    using Assets.Scripts.Managers;

    using ProtocolBuffers.Data;

    /// <summary>
    /// One spin: a ReelResult per reel and, once CalculateWinnings has run, what it pays. A win:
    /// - A line (WinningLineData.LineIndices) names a row on each reel. Row r is cell r + 1 of the
    ///   reel, the cell SlotManager lights for it: rows 1 to 3 are the cells CreateTestResult fills,
    ///   row 2 the middle row where the reel stops.
    /// - A win combination names the symbols reel by reel from the first; reels past its end take any
    ///   symbol. A symbol matches a cell showing it, "*" any cell, a group symbol the symbols its
    ///   ReplacementsList names, and a wild cell stands for any symbol but a blank, "JP" and scatters.
    /// - A line pays its best matching combination: WinAmount times the bet per line (the bet divided
    ///   by the line count, as SlotManager.BetPerLine). With "*" in the combination, SpecialAnySymbol
    ///   names the symbol that won, so only its cells and wilds light up.
    /// - A combination naming a scatter symbol pays once a spin, not on a line: its symbols may stand
    ///   in any row that a line uses on their reel. It is listed as line 0, through those rows.
    /// - "JP" on every reel of a line is the jackpot: IsJackpotWin, and that line also pays the prize
    ///   of the current jackpot, which SlotManager shows in the jackpot dialog and then resets.
    /// - LineIndex numbers the lines from 1, as "Line N pays X" shows them. TotalWon is the sum.
    /// </summary>
    public class SpinData
    {
        public List<ReelResult> Reels = new List<ReelResult>();

        public List<CandidateWinningLine> WinningLines = new List<CandidateWinningLine>();

        public long TotalWon;

        public bool IsJackpotWin;

        public SpinData CalculateWinnings(MachineData machine)
        {
            long betPerLine = GenericSingleton<UserDataManager>.Instance.CurrentBet / machine.WinningLinesCount;
            var lines = machine.WinningLinesList.Select(line => line.LineIndicesList).ToList();

            for (int i = 0; i < lines.Count; i++)
            {
                var rows = lines[i];
                var line = this.Evaluate(machine, i + 1, reel => new[] { rows[reel] }, false, betPerLine);

                if (!this.IsJackpotWin && line.LineSymbols.All(symbol => symbol == UniqueSymbols.Jackpot))
                {
                    this.IsJackpotWin = true;
                    line.IsWinLine = true;
                    line.LineWinAmount += GameManager.Instance.Jackpot.CurrentJackpot.Prize;
                }

                if (line.IsWinLine)
                {
                    this.WinningLines.Add(line);
                }
            }

            var scatterLine = this.Evaluate(machine, 0, reel => lines.Select(rows => rows[reel]).Distinct(), true, betPerLine);
            if (scatterLine.IsWinLine)
            {
                this.WinningLines.Add(scatterLine);
            }

            this.TotalWon = this.WinningLines.Sum(line => line.LineWinAmount);
            return this;
        }

        /// <summary>
        /// Sends nothing: the server does not calculate spins yet (see SlotManager.OnSpin) and no
        /// message carries one. The balance with this win reaches the server in the user update
        /// that SlotManager.OnFullStop syncs.
        /// </summary>
        public void SendToServer()
        {
        }

        /// <summary>
        /// Tries the line (or the scatter) combinations on the rows that rowsOnReel offers each reel
        /// and keeps the best paying match. Without one, the line runs through the first rows offered.
        /// </summary>
        private CandidateWinningLine Evaluate(MachineData machine, int lineIndex, Func<int, IEnumerable<int>> rowsOnReel, bool scatter, long betPerLine)
        {
            var reels = Enumerable.Range(0, this.Reels.Count).ToList();
            var best = this.CreateLine(lineIndex, reels.Select(reel => rowsOnReel(reel).First()).ToList());

            foreach (WinCombinationData combination in machine.WinCombinationList)
            {
                var paying = combination.PayingSymbolsList;
                long amount = combination.WinAmount * betPerLine;
                if (paying.Any(symbol => IsSymbol(machine, symbol, s => s.IsScatter)) != scatter
                    || paying.Count > reels.Count || (best.IsWinLine && amount <= best.LineWinAmount))
                {
                    continue;
                }

                var rows = reels.Select(reel => rowsOnReel(reel).FirstOrDefault(
                    row => Matches(machine, reel < paying.Count ? paying[reel] : UniqueSymbols.Any, this.Reels[reel].Cells[row + 1]), -1)).ToList();
                if (rows.Contains(-1))
                {
                    continue;
                }

                best = this.CreateLine(lineIndex, rows);
                best.IsWinLine = true;
                best.LineWinAmount = amount;
                if (scatter || paying.Contains(UniqueSymbols.Any))
                {
                    var named = reels.Where(reel => reel < paying.Count && paying[reel] != UniqueSymbols.Any).Select(reel => best.LineSymbols[reel]).ToList();
                    best.SpecialAnySymbol = named.FirstOrDefault(symbol => !IsSymbol(machine, symbol, s => s.IsWild)) ?? named.FirstOrDefault();
                }
            }

            return best;
        }

        private CandidateWinningLine CreateLine(int lineIndex, List<int> rows)
        {
            var symbols = rows.Select((row, reel) => this.Reels[reel].Cells[row + 1].SymbolName).ToList();
            return new CandidateWinningLine(lineIndex, symbols) { LineIndices = rows };
        }

        private static bool Matches(MachineData machine, string paying, CellResult cell)
        {
            if (paying == UniqueSymbols.Any || paying == cell.SymbolName
                || IsSymbol(machine, paying, s => s.IsGroup && s.ReplacementsList.Contains(cell.SymbolName)))
            {
                return true;
            }

            return (cell.IsWild || IsSymbol(machine, cell.SymbolName, s => s.IsWild))
                && paying != UniqueSymbols.Blank && paying != UniqueSymbols.BlankNew && paying != UniqueSymbols.Jackpot
                && !IsSymbol(machine, paying, s => s.IsScatter);
        }

        private static bool IsSymbol(MachineData machine, string name, Func<SymbolData, bool> kind)
        {
            return machine.SymbolsList.Any(symbol => symbol.Name == name && kind(symbol));
        }
    }
}
