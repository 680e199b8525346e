/*
 * Checks TournamentSessionStatistics: bets 10 and 15 average to a truncated 12, Init empties that
 * slot's bets, and index 3 throws IndexOutOfRangeException.
 */
using Assets.Scripts.Common.Analytics;
using Xunit;

public class TournamentSessionStatisticsTests
{
    [Fact]
    public void AverageBetTruncatesAndInitClearsTheRank()
    {
        var stats = TournamentSessionStatistics.Instance;
        stats.Init(1);
        Assert.Equal(0, stats.GetAverageBet(1));
        stats.TournamentData[1].Bets.AddRange(new[] { 10, 15 });
        Assert.Equal(12, stats.GetAverageBet(1));
        stats.Init(1);
        Assert.Empty(stats.TournamentData[1].Bets);
        Assert.Throws<System.IndexOutOfRangeException>(() => stats.GetAverageBet(3));
    }
}
