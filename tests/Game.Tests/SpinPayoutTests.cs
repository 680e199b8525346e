using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using Xunit;

/// <summary>
/// The payout rules (SpinData.CalculateWinnings) on the default machine data, LuckySevens at the
/// first bet (50 on 5 lines: 10 a line). A test result names the rows 1, 2 and 3 of each reel.
/// </summary>
public class SpinPayoutTests
{
    [Fact]
    public void AKnownResultPaysEachLineWhatThePaytableSaysAndALosingOnePaysNothing()
    {
        using (GameTestHost.Start(server: false, connected: false))
        {
            MachineData machine = GenericSingleton<MachinesManager>.Instance.Machines[0];
            long creditsPerBet = GenericSingleton<UserDataManager>.Instance.CurrentBet / machine.CreditValue;
            SpinData spin = Calculate(machine, "1B", "7", "3B", "1B", "7", "2B", "1B", "7", "1B");

            // As the paytable (PaytableDialog) shows them: 7-7-7 (combination 2), 1B-1B-1B (5,
            // which pays more than AB, 6) and AB.
            Assert.Equal(new[] { 1, 2, 3 }, spin.WinningLines.Select(line => line.LineIndex));
            Assert.Equal(new[] { 2, 5, 6 }.Select(n => (long)machine.WinCombinationList[n - 1].WinAmount * creditsPerBet), spin.WinningLines.Select(line => line.LineWinAmount));
            Assert.Equal(new[] { 2, 2, 2 }, spin.WinningLines[0].LineIndices);
            Assert.Equal(new[] { 3, 3, 3 }, spin.WinningLines[2].LineIndices);
            Assert.Equal(spin.WinningLines.Sum(line => line.LineWinAmount), spin.TotalWon);
            Assert.False(spin.IsJackpotWin);

            SpinData loss = Calculate(machine, "7", "B", "1B", "B", "B", "7", "2B", "B", "7");
            Assert.Empty(loss.WinningLines);
            Assert.Equal(0, loss.TotalWon);
            Assert.False(loss.IsJackpotWin);
        }
    }

    [Fact]
    public void AWildStandsForTheSymbolsItCompletesAndAnAnySymbolLinePaysByItsNamedSymbol()
    {
        using (GameTestHost.Start(server: false, connected: false))
        {
            MachineData machine = GenericSingleton<MachinesManager>.Instance.Machines[0];
            // Rows: 1 = 2B 2B W, 2 = CH 7 B, 3 = 7 W 7; the diagonals 2B 7 7 and 7 7 W.
            SpinData spin = Calculate(machine, "2B", "CH", "7", "2B", "7", "W", "W", "B", "7");

            Assert.Equal(new[] { 1, 2, 3, 5 }, spin.WinningLines.Select(line => line.LineIndex));
            long sevens = Pays(machine, "7", "7", "7");
            Assert.Equal(new[] { Pays(machine, "CH", "*", "*"), Pays(machine, "2B", "2B", "2B"), sevens, sevens }, spin.WinningLines.Select(line => line.LineWinAmount));
            Assert.Equal(new[] { "CH", null, null, null }, spin.WinningLines.Select(line => line.SpecialAnySymbol));
            Assert.Equal(spin.WinningLines.Sum(line => line.LineWinAmount), spin.TotalWon);

            // A wild next to a cherry makes CH CH *, which pays more than CH * *.
            SpinData cherries = Calculate(machine, "B", "CH", "B", "B", "W", "B", "B", "1B", "B");
            Assert.Equal(Pays(machine, "CH", "CH", "*"), Assert.Single(cherries.WinningLines).LineWinAmount);
            Assert.Equal("CH", cherries.WinningLines[0].SpecialAnySymbol);
        }
    }

    [Fact]
    public void JackpotSymbolsOnALineWinTheJackpotAndAWildDoesNotStandForThem()
    {
        using (GameTestHost game = GameTestHost.Start(server: false, connected: false))
        {
            MachineData machine = GenericSingleton<MachinesManager>.Instance.Machines[0];
            long prize = game.GameManager.Jackpot.CurrentJackpot.Prize;
            SpinData spin = Calculate(machine, "JP", "JP", "B", "JP", "JP", "B", "W", "JP", "B");

            Assert.True(spin.IsJackpotWin);
            CandidateWinningLine line = Assert.Single(spin.WinningLines);
            Assert.Equal(1, line.LineIndex);
            Assert.Equal(Pays(machine, "JP", "JP", "JP") + prize, line.LineWinAmount);
            Assert.Equal(line.LineWinAmount, spin.TotalWon);

            Assert.False(Calculate(machine, "B", "JP", "B", "B", "JP", "B", "B", "W", "B").IsJackpotWin);

            // A spin rolls for the jackpot once, at the odds of its bet step (1 in 60 at the first).
            UnityEngine.Random.InitState(1);
            var generator = new SpinResultGenerator(machine);
            Assert.InRange(Enumerable.Range(0, 600).Count(n => generator.CreateSpinResult(0, 0).CalculateWinnings(machine).IsJackpotWin), 3, 25);
        }
    }

    /// <summary>
    /// What that combination pays a line at the first bet: its WinAmount times 10.
    /// </summary>
    private static long Pays(MachineData machine, params string[] symbols)
    {
        return machine.WinCombinationList.Single(combination => combination.PayingSymbolsList.SequenceEqual(symbols)).WinAmount * 10L;
    }

    private static SpinData Calculate(MachineData machine, params string[] rows)
    {
        return new SpinResultGenerator(machine).CreateTestResult(rows, 0).CalculateWinnings(machine);
    }
}
