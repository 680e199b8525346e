/*
 * Plays the slot game to check the jackpot bar and the live tournaments. The jackpot checks cover
 * tier changes by bet, prize growth, payout and reset, and reloading stored jackpots. The
 * tournament checks cover payout by place and how rounds are saved and restored through
 * PlayerPrefs. StartPlaying gives each test a started game with the login prompt moved past and
 * 100,000 credits added. Bet raises the bet, SpinJackpot forces a jackpot line through the admin
 * cheat, and ShortTournaments shortens rounds in the cached game data before the scene is built.
 * Focus changes through Host.SetFocus drive saving and resuming, and several tests edit the saved
 * snapshots to act out time spent away.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Asset.Scripts;
using Assets.Dialogs.JackpotWinDialog.Scripts;
using Assets.Dialogs.TournamentWinDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.Managers;
using cyreno.Unity.Infrastructure.Serialization.Json;
using cyreno.Unity.Infrastructure.Timers;
using UnityEngine;
using Xunit;

public class JackpotTournamentTests
{
    /// <summary>
    /// Scene paths passed to game.Text; each test appends a child name to them.
    /// </summary>
    private const string JackpotBar = "MainCanvas/MainSceneObjectsHolder/JackpotBar/";
    private const string Bar = "MainCanvas/MainSceneObjectsHolder/TournamentBar/";

    private static long Credits
    {
        get { return GenericSingleton<UserDataManager>.Instance.User.Credits; }
    }

    [Fact]
    public void TheJackpotBarShowsTheBetsTierGrowsAndAJackpotLinePaysItAndResetsIt()
    {
        using (GameTestHost game = StartPlaying())
        {
            JackpotManager jackpots = game.GameManager.Jackpot;
            LiveJackpotData bronze = jackpots.CurrentJackpot;
            // At the starting bet, the current tier is rank 0.
            Assert.Equal(0, bronze.Rank);
            Assert.Equal("UP TO 250 BET", game.Text(JackpotBar + "UpToBetText"));

            long prize = bronze.Prize;
            // After one prize-update interval of game time, the prize has grown.
            game.RunFor(JackpotManager.PrizeUpdateTime);
            Assert.True(bronze.Prize > prize);
            // The bar's thousands commas are removed before parsing. The shown value may lie
            // anywhere from the previous prize up to the current one.
            long shown = long.Parse(game.Text(JackpotBar + "PrizeText").Replace(",", string.Empty));
            Assert.InRange(shown, bronze.OldPrize, bronze.Prize);

            // 250 is 50 credits, still below the next tier's 100; 500 is the next tier, 2,500 the top one.
            Bet(game, 2);
            Assert.Same(bronze, jackpots.CurrentJackpot);
            Bet(game, 1);
            Assert.Equal(1, jackpots.CurrentJackpot.Rank);
            // One more step crosses into rank 1, and the bar's bet label changes with it.
            Assert.Equal("UP TO 1,000 BET", game.Text(JackpotBar + "UpToBetText"));
            Bet(game, 2);
            LiveJackpotData gold = jackpots.CurrentJackpot;
            Assert.Equal(2, gold.Rank);
            Assert.Equal("FROM 1,000 BET", game.Text(JackpotBar + "UpToBetText"));

            string wonId = gold.Id;
            long won = gold.Prize;
            long credits = Credits;
            // Waits for the jackpot dialog after a forced jackpot spin.
            SpinJackpot(game);
            Assert.True(game.Logged("App event was triggered: JackpotReset"));
            // Adds back the 2,500 bet that the spin cost to get the total won. For example, a
            // balance going from 100,000 to 1,600,000 gives 1,502,500. That total must exceed the
            // jackpot alone, since the line wins count too.
            long totalWon = Credits - credits + 2500;
            Assert.True(totalWon > won);
            // The dialog formats the total with the same helper and the same 1,000,000,000
            // threshold.
            Assert.Equal(StringFormatHelper.FormatMoneyOverThreshold(totalWon, 1000000000L) + " credits", game.Find<JackpotWinObject>().WinText.text);
            Assert.Same(gold, jackpots.CurrentJackpot);
            // The gold tier keeps its object but gets a new id and a fresh prize in the stated
            // range. The new id is saved to the Jackpots key at once.
            Assert.NotEqual(wonId, gold.Id);
            Assert.InRange(gold.Prize, 1250000, 2501000);
            Assert.Contains("\"Id\":\"" + gold.Id + "\"", PlayerPrefs.GetString("Jackpots"));
        }
    }

    [Fact]
    public void StoredJackpotsAreLoadedAndOnlyOnePastTheMaximumAgeIsReset()
    {
        DateTime now = DateTime.Now;
        // Two fresh tiers and one started seven hours ago, saved as JSON under the Jackpots key
        // before start-up.
        var stored = new LiveJackpots
        {
            Jackpots = new List<LiveJackpotData>
            {
                new LiveJackpotData { Id = "FRESH0", Rank = 0, BetMin = 10, BetMax = 100, Prize = 70000, StartTime = now, MaxBetStep = 2 },
                new LiveJackpotData { Id = "FRESH1", Rank = 1, BetMin = 100, BetMax = 500, Prize = 400000, StartTime = now, MaxBetStep = 4 },
                new LiveJackpotData { Id = "OLD", Rank = 2, BetMin = 500, BetMax = int.MaxValue, Prize = 9999999, StartTime = now.AddHours(-7), MaxBetStep = 6 },
            }
        };
        using (GameTestHost game = StartPlaying(() => PlayerPrefs.SetString("Jackpots", JsonMapper.Default.ToJson(stored))))
        {
            List<LiveJackpotData> jackpots = game.GameManager.Jackpot.Jackpots.Jackpots;
            // The fresh tiers keep their ids and order, and the first becomes current at the
            // starting bet.
            Assert.Equal(new[] { "FRESH0", "FRESH1" }, jackpots.Take(2).Select(jackpot => jackpot.Id));
            Assert.Same(jackpots[0], game.GameManager.Jackpot.CurrentJackpot);
            // The stored prizes only grow a little during start-up: by at most 500 and 2,000.
            Assert.InRange(jackpots[0].Prize, 70000, 70500);
            Assert.InRange(jackpots[1].Prize, 400000, 402000);

            // Seven hours is past JackpotMaxHours (6): a new prize, backdated by at most JackpotResetTimeMaxHours (2).
            Assert.NotEqual("OLD", jackpots[2].Id);
            Assert.InRange(jackpots[2].Prize, 1250000, 2510000);
            // The new prize's age must lie between one and two hours.
            Assert.InRange(game.GameManager.Jackpot.HoursPassed(jackpots[2]), 1, 2);
            Assert.Contains("\"Id\":\"" + jackpots[2].Id + "\"", PlayerPrefs.GetString("Jackpots"));
        }
    }

    [Fact]
    public void ATournamentEndsPayingThePlayersPlaceWithTheWinDialogAndTheNextOneFollows()
    {
        // ShortTournaments runs as the prepare step, so the one-minute rounds are stored before
        // the tournaments load.
        using (GameTestHost game = StartPlaying(ShortTournaments))
        {
            BestVegasTournament bronze = game.GameManager.Tournament.Tournaments[0];
            Assert.Same(bronze, game.GameManager.Tournament.CurrentTournament);
            // Less than a minute of the round remains.
            Assert.Matches("^00:00:[0-5][0-9]$", game.Text(Bar + "TimeRemainingValueText"));
            // The bots plus the player, who starts in last place.
            int players = bronze.TournamentData.Users.Length + 1;
            // The third row of the bar shows the player in last place.
            Assert.Equal("#" + players, game.Text(Bar + "Users[2]/PositionValueText"));

            SpinJackpot(game);
            LiveTournamentData round = bronze.TournamentData;
            // The jackpot spin's points put the player first, and the bar shows the first-place
            // prize label.
            Assert.Equal(1, round.CurrentUser.Position);
            Assert.Equal("1ST WINS", game.Text(Bar + "WinsValueText"));
            Assert.Equal(StringFormatHelper.FormatMoneyOverThreshold(round.CurrentUser.Points), game.Text(Bar + "Users[0]/PointsValueText"));

            long credits = Credits;
            // Waits up to 60 seconds of game time for the one-minute round to end and the win
            // dialog to appear.
            Assert.True(game.RunUntilLogged("Showing dialog: TournamentWinDialog", 60f));
            game.RunFor(0.1f);
            // First place pays the prize times TournamentWinList[2]. For example, a prize of
            // 1,000,000 with a factor of 0.5 pays 500,000.
            long won = (long)(round.Prize * GameProperties.Instance.GameData.Tournament.TournamentWinList[2]);
            Assert.Equal(credits + won, Credits);
            Assert.Equal("YOU WON 1ST PLACE!\n" + StringFormatHelper.FormatMoneyOverThreshold(won, 1000000000L) + " CREDITS!", game.Find<TournamentWinObject>().WinText.text);
            // Between rounds, the bar shows the waiting state and the player's final place.
            Assert.Equal(new[] { "WAITING", "COMPLETE", "YOU IN", "# 1 PLACE" }, new[] { "TimeRemainingText", "TimeRemainingValueText", "WinsValueText", "PointsValueText" }.Select(text => game.Text(Bar + text)));
            // The payout is also logged with this reason.
            Assert.True(game.RunUntilLogged("reason: TOURNAMENTBONUS"));

            // Up to 61 seconds for the one-minute wait to pass and the same tier's next round to
            // begin.
            Assert.True(Host.RunUntil(() => !bronze.IsCompleted, 61f));
            Assert.NotEqual(round.Id, bronze.TournamentData.Id);
            Assert.Equal("TIME REMAINING", game.Text(Bar + "TimeRemainingText"));
            // In the new round, the player is last again.
            Assert.Equal(bronze.TournamentData.Users.Length + 1, bronze.TournamentData.CurrentUser.Position);
        }
    }

    [Fact]
    public void AHiddenTiersWinIsPaidWithoutTheDialogAndAPlaceBelowTheThirdGetsNothing()
    {
        using (GameTestHost game = StartPlaying(ShortTournaments))
        {
            BestVegasTournament bronze = game.GameManager.Tournament.Tournaments[0];
            BestVegasTournament silver = game.GameManager.Tournament.Tournaments[1];
            SpinJackpot(game);
            // Three bet steps move the bar to silver, so bronze is no longer displayed.
            Bet(game, 3);
            Assert.False(bronze.IsDisplayed);
            Assert.Same(silver, game.GameManager.Tournament.CurrentTournament);

            long credits = Credits;
            Assert.True(Host.RunUntil(() => bronze.IsCompleted && silver.IsCompleted, 60f));
            Assert.Equal(1, bronze.TournamentData.CurrentUser.Position);
            // The hidden bronze win is still paid. Silver, where the player never spun, adds
            // nothing, so the balance grows by bronze's payout alone.
            Assert.Equal(credits + (long)(bronze.TournamentData.Prize * GameProperties.Instance.GameData.Tournament.TournamentWinList[2]), Credits);
            game.RunFor(1f);
            // A tier that is not displayed pays without showing the win dialog.
            Assert.False(game.Logged("Showing dialog: TournamentWinDialog"));
            Assert.Equal("# " + (silver.TournamentData.Users.Length + 1) + " PLACE", game.Text(Bar + "PointsValueText"));
        }
    }

    [Fact]
    public void LeavingFocusSavesTheRoundAndComingBackContinuesItFastForwardingTheBots()
    {
        using (GameTestHost game = StartPlaying())
        {
            BestVegasTournament bronze = game.GameManager.Tournament.Tournaments[0];
            SpinJackpot(game);
            LiveTournamentData round = bronze.TournamentData;
            long points = round.CurrentUser.Points;
            int bots = round.Users.Length;
            long prize = round.Prize;

            // Saved where the decimal separator is a comma: the bots' spin intervals come back as they were.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Losing focus saves the round, and here the save is written while the comma culture
            // is active.
            Host.SetFocus(false);
            // Reading the save back must return the same spin intervals. A value such as 2.5 must
            // come through being written and read where the separator is a comma.
            Assert.Equal(round.Users.Select(user => user.SpinInterval), bronze.LoadLastTournamentSnapshot().Users.Select(user => user.SpinInterval));
            CultureInfo.CurrentCulture = culture;
            LiveTournamentSuspendSnapshot saved = JsonMapper.Default.ToObject<LiveTournamentSuspendSnapshot>(PlayerPrefs.GetString("Bronze_tournament_data"));
            Assert.Equal(round.Id, saved.Id);
            Assert.Equal(points, saved.CurrentUser.Points);
            Assert.Equal(round.Users.Select(user => user.Id), saved.Users.Select(user => user.Id));
            // The bots' data is a list separated by ';', with one entry per bot.
            Assert.Equal(bots, PlayerPrefs.GetString("Bronze_tournament_bots_data").Split(';').Length);

            // Away for five minutes: the bots play them through, in steps of five seconds.
            saved.SuspendedAtTime = saved.SuspendedAtTime.AddMinutes(-5);
            // Writes the edited save back, so the resume sees five minutes spent away.
            PlayerPrefs.SetString("Bronze_tournament_data", JsonMapper.Default.ToJson(saved));
            Host.SetFocus(true);
            game.RunFor(1f);

            Assert.Same(round, bronze.TournamentData);
            Assert.Equal(round.Id, bronze.TournamentData.Id);
            Assert.Equal(points, round.CurrentUser.Points);
            // Bots that joined during the time away made the list longer.
            Assert.True(round.Users.Length > bots);
            // Each joined bot adds the first entry of TournamentPrizepoolContributionList. For
            // example, 12 new bots at 1,000 each raise the prize by 12,000.
            Assert.Equal(prize + (round.Users.Length - bots) * GameProperties.Instance.GameData.Tournament.TournamentPrizepoolContributionList[0], round.Prize);
            // The bar shows 60% of the grown prize.
            Assert.Equal(StringFormatHelper.FormatMoneyOverThreshold((long)(round.Prize * 0.6)) + " CREDITS", game.Text(Bar + "PointsValueText"));
            // Each bot bets again in the steps that its spin interval (under ten seconds) allows.
            Assert.True(round.Users.Max(user => user.Wins) >= 8);

            // Back in the same timeline with a save of a round already over: a new round begins.
            Host.SetFocus(false);
            saved = JsonMapper.Default.ToObject<LiveTournamentSuspendSnapshot>(PlayerPrefs.GetString("Bronze_tournament_data"));
            // Moving the start back 11 minutes puts it past the ten-minute round.
            saved.StartTime = saved.StartTime.AddMinutes(-11);
            PlayerPrefs.SetString("Bronze_tournament_data", JsonMapper.Default.ToJson(saved));
            Host.SetFocus(true);
            // The new round is in place as soon as focus returns, before any frame runs.
            Assert.NotEqual(round.Id, bronze.TournamentData.Id);
            Assert.Equal(0, bronze.TournamentData.CurrentUser.Points);
        }
    }

    [Fact]
    public void ComingBackInTheWaitWithNoSaveSettlesNothing()
    {
        using (GameTestHost game = StartPlaying(ShortTournaments))
        {
            BestVegasTournament bronze = game.GameManager.Tournament.Tournaments[0];
            Host.SetFocus(false);
            // Deleting the save leaves the resume nothing to load.
            PlayerPrefs.DeleteKey("Bronze_tournament_data");
            // The timer measures the time away from its start: a round (one minute) and more ago.
            object timer = typeof(BestVegasTournament).GetField("_tournamentTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bronze);
            FieldInfo startTime = typeof(TimelinedTimer).GetField("_timerStartTime", BindingFlags.NonPublic | BindingFlags.Instance);
            // Reaches the private timer and shifts its start back 61 seconds through reflection.
            startTime.SetValue(timer, ((DateTime)startTime.GetValue(timer)).AddSeconds(-61));
            long credits = Credits;
            Host.SetFocus(true);
            game.RunFor(0.5f);
            // Nothing may throw, and nothing may be paid.
            Assert.DoesNotContain(game.Log, message => message.Contains("Exception"));
            Assert.Equal(credits, Credits);
        }
    }

    [Fact]
    public void ATimerBegunFromALaterPhaseStaysInItWhileSuspendedAndContinuesInIt()
    {
        var events = new List<string>();
        // A ten-minute "round" followed by a two-minute "wait".
        var timer = new TimelinedTimer(new[] { new TimerTimeline("round", TimeSpan.FromMinutes(10)), new TimerTimeline("wait", TimeSpan.FromMinutes(2)) });
        timer.TimelineStarted += (sender, e) => events.Add("started " + e.TimelineId);
        timer.TimelineEnded += (sender, e) => events.Add("ended " + e.TimelineId);
        timer.TimelineContinued += (sender, e) => events.Add("continued " + e.TimelineId);
        // The timer begins in "wait", then 11 minutes pass while it is suspended.
        timer.BeginFromTimeline("wait", 1000f);
        timer.SuspendTimer();
        timer.Update(11 * 60);
        timer.ContinueTimer();
        // Only "wait" may report events: it starts and then continues. There is no "round" event
        // and no end event.
        Assert.Equal(new[] { "started wait", "continued wait" }, events);
    }

    [Fact]
    public void ARoundSavedOnLeavingIsRestoredAtTheNextStartWhileItLastsElseANewOneBegins()
    {
        Dictionary<string, string> saved;
        string id;
        long points;
        using (GameTestHost game = StartPlaying())
        {
            SpinJackpot(game);
            id = game.GameManager.Tournament.Tournaments[0].TournamentData.Id;
            points = game.GameManager.Tournament.Tournaments[0].TournamentData.CurrentUser.Points;
            // Losing focus writes the saves. The tier keys are then copied together with the user
            // keys, so the next start restores the same player.
            Host.SetFocus(false);
            // The same player starts again: the user's keys go with the tournaments'.
            saved = new[] { "Bronze", "Silver", "Gold" }.SelectMany(tier => new[] { tier + "_tournament_data", tier + "_tournament_bots_data" })
                .Concat(new[] { "CurrentUserType", "UserData", "LastSyncedGuestUser" })
                .ToDictionary(key => key, key => PlayerPrefs.GetString(key));
        }

        // Started five minutes before the save: the save already holds the bots' play until then.
        LiveTournamentSuspendSnapshot bronzeSaved = JsonMapper.Default.ToObject<LiveTournamentSuspendSnapshot>(saved["Bronze_tournament_data"]);
        // Moves the start back five minutes, which is still inside the ten-minute round.
        bronzeSaved.StartTime = bronzeSaved.StartTime.AddMinutes(-5);
        saved["Bronze_tournament_data"] = JsonMapper.Default.ToJson(bronzeSaved);
        // The copied keys are stored in the prepare step, so they are in place before the scene is
        // built.
        using (GameTestHost game = StartPlaying(() => Store(saved)))
        {
            BestVegasTournament bronze = game.GameManager.Tournament.Tournaments[0];
            Assert.Equal(id, bronze.TournamentData.Id);
            // The round comes back as it was: same id, prize, points and first place.
            Assert.Equal(bronzeSaved.Prize, bronze.TournamentData.Prize);
            Assert.Equal(points, bronze.TournamentData.CurrentUser.Points);
            Assert.Equal(1, bronze.TournamentData.CurrentUser.Position);
        }

        // Started longer ago than a round lasts (10 minutes).
        foreach (string key in saved.Keys.Where(key => key.EndsWith("_tournament_data")).ToList())
        {
            LiveTournamentSuspendSnapshot snapshot = JsonMapper.Default.ToObject<LiveTournamentSuspendSnapshot>(saved[key]);
            snapshot.StartTime = snapshot.StartTime.AddMinutes(-11);
            // Every tier's start is moved back 11 minutes, so no saved round is still running.
            saved[key] = JsonMapper.Default.ToJson(snapshot);
        }
        using (GameTestHost game = StartPlaying(() => Store(saved)))
        {
            LiveTournamentData round = game.GameManager.Tournament.Tournaments[0].TournamentData;
            Assert.NotEqual(id, round.Id);
            // A new round begins, with a new id and zero points.
            Assert.Equal(0, round.CurrentUser.Points);
        }
    }

    /// <summary>
    /// Starts with the login prompt as the guest's one starting dialog (its A/B group), closes it,
    /// and gives the player credits to bet.
    /// </summary>
    private static GameTestHost StartPlaying(Action prepare = null)
    {
        GameTestHost game = GameTestHost.Start(prepare: () =>
        {
            // The A/B group is stored before the caller's prepare runs, so the caller can still
            // add other keys.
            PlayerPrefs.SetInt("ABTestGroup", 1);
            prepare?.Invoke();
        });
        // Waits for the login prompt, the only starting dialog in this group.
        Assert.True(game.RunUntilLogged("Showing dialog: FB_Log_In_1"));
        // Moves past the prompt, as Skip would.
        DialogManager.Instance.CallNextDialog();
        // Gives enough credits to bet at every tier.
        GenericSingleton<MoneySyncManager>.Instance.AddBalance(100000);
        return game;
    }

    /// <summary>
    /// Rounds of one minute with one minute between them, in the game data cached when the
    /// tournaments wake.
    /// </summary>
    private static void ShortTournaments()
    {
        string data = ((TextAsset)Resources.Load("DataFiles/Game")).text;
        // Sets both values to 1; for example, "tournamentDuration": 10 becomes
        // "tournamentDuration": 1.
        data = Regex.Replace(data, "\"(tournamentDuration|tournamentInterval)\": *\\d+", "\"$1\": 1");
        // Stored under GameProperties, where the tournaments read the cached game data.
        PlayerPrefs.SetString("GameProperties", data);
    }

    private static void Store(Dictionary<string, string> prefs)
    {
        foreach (KeyValuePair<string, string> pref in prefs)
        {
            PlayerPrefs.SetString(pref.Key, pref.Value);
        }
    }

    private static void Bet(GameTestHost game, int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            // Each press must run, which the null result confirms.
            Assert.Null(game.Press("BetSelectionManager.IncrementBet"));
        }
    }

    /// <summary>
    /// A spin with the admin panel's cheat putting "JP" on the middle row of every reel.
    /// </summary>
    private static void SpinJackpot(GameTestHost game)
    {
        game.GameManager.AdminSettings.CheatSpinResult(new List<string> { "JP", "JP", "JP" });
        // With the cheat set, this spin lands the jackpot line.
        Assert.Null(game.Press("BottomBarManager.OnSpinButtonClick"));
        Assert.True(game.RunUntilLogged("Showing dialog: JackpotWinDialog"));
        // A tenth of a second of frames lets the payout and the dialog settle before the caller
        // asserts.
        game.RunFor(0.1f);
    }
}
