/*
 * Drives a started game through GameTestHost and checks the admin layer: the ADMIN button toggles
 * its panel, an open panel holds back the sync timer, HIDE blanks the overlay texts for about four
 * seconds, the FPS counter's colour follows the frame rate, and logs are captured. The cheat tests
 * queue symbols through CheatSpinResult and read the result back with Spin, which funds the spin,
 * seeds Random and runs frames until every reel rests. SyncRequests counts lines in the host log,
 * so only its growth between two points matters.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Assets.Scripts.Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdminSettingsTests
{
    private const string Hide = "MainCanvas/HIDE";
    private const string Admin = "MainCanvas/ADMIN";
    private const string Fps = "MainCanvas/FPS Counter";

    [Fact]
    public void AdminButtonTogglesThePanelAndTheSyncTimerHideHidesForFourSecondsAndLogsAreKept()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            game.RunFor(1f);
            AdminSettingsManager admin = game.GameManager.AdminSettings;
            Assert.True(admin.isActiveAndEnabled);
            Assert.Equal(GameTestHost.ServerUrl + "/VegasSlots/", BaseRequestHandler.ServerAddress);
            Assert.False(admin.AdminPanel.activeSelf);
            Assert.Same(game.GameManager.MainCanvas.transform, admin.AdminPanel.transform.parent);
            Text fps = game.GameManager.MainCanvas.transform.Find("FPS Counter").GetComponent<Text>();
            // The text reads "FPS: n", so Substring(5) leaves the number; after a second of normal
            // frames it must lie between 58 and 60, shown green.
            Assert.InRange(int.Parse(fps.text.Substring(5)), 58, 60);
            Assert.Equal(Color.green, fps.color);
            // A 0.05 s step is 20 frames a second, so the count falls to 19 or 20 and the colour
            // turns red.
            Host.RunFor(1.5f, 0.05f);
            Assert.InRange(int.Parse(fps.text.Substring(5)), 19, 20);
            Assert.Equal(Color.red, fps.color);
            ColorBlock colors = game.GameManager.MainCanvas.transform.Find("HIDE").GetComponent<Button>().colors;
            Assert.Equal(Color.grey, colors.normalColor);
            Assert.Equal(1f, colors.colorMultiplier);

            // Two clicks open and then close the panel; the 3.5 s that follow must log at least
            // one new sync request.
            int syncs = SyncRequests(game);
            Assert.Null(game.Scene.Click(Admin));
            Assert.Null(game.Scene.Click(Admin));
            game.RunFor(3.5f);
            Assert.True(SyncRequests(game) > syncs, "closing the panel starts the sync timer");
            // With the panel open again, 7 s of frames must add no sync request.
            Assert.Null(game.Scene.Click(Admin));
            Assert.True(admin.AdminPanel.activeSelf);
            syncs = SyncRequests(game);
            game.RunFor(7f);
            Assert.Equal(syncs, SyncRequests(game));

            // At 3.9 s after HIDE the labels are gone and the FPS text is empty; by 4.1 s all
            // three are back, which puts the hide time between the two.
            Assert.Null(game.Scene.Click(Hide));
            game.RunFor(3.9f);
            Assert.Null(game.Text(Hide + "/HIDE"));
            Assert.Null(game.Text(Admin + "/ADMIN"));
            Assert.Equal(string.Empty, game.Text(Fps));
            game.RunFor(0.2f);
            Assert.Equal("HIDE", game.Text(Hide + "/HIDE"));
            Assert.Equal("ADMIN", game.Text(Admin + "/ADMIN"));
            Assert.StartsWith("FPS: ", game.Text(Fps));

            // A warning logged through Debug must be the last ConsoleLogs entry, with its type
            // kept.
            Debug.LogWarning("admin probe");
            Assert.Equal("admin probe", admin.ConsoleLogs.Last().Message);
            Assert.Equal(LogType.Warning, admin.ConsoleLogs.Last().Type);
        }
    }

    [Fact]
    public void CheatSpinResultPutsThreeSymbolsOnTheMiddleRowOfTheNextSpinOnly()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            game.RunFor(1f);
            AdminSettingsManager admin = game.GameManager.AdminSettings;
            // The cheat is used up by one spin: HasSpinCheat is true before it and false after.
            admin.CheatSpinResult(new List<string> { "W", "7", "CH" });
            Assert.True(admin.HasSpinCheat());
            Assert.Equal(new[] { "W", "7", "CH" }, Spin(game, 1));
            Assert.False(admin.HasSpinCheat());
        }
    }

    [Fact]
    public void ACheatNeedsThreeSymbolsAndASymbolMissingFromTheStripGivesARandomStop()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            game.RunFor(1f);
            AdminSettingsManager admin = game.GameManager.AdminSettings;
            // With only two symbols no cheat is set, and the spin leaves ReelSymbolCheat null.
            admin.CheatSpinResult(new List<string> { "7", "7" });
            Assert.False(admin.HasSpinCheat());
            Spin(game, 2);
            Assert.Null(admin.ReelSymbolCheat);

            // An unknown middle symbol still lets the outer reels land on 7 and W; the middle reel
            // stops at random, so it is not checked.
            admin.CheatSpinResult(new List<string> { "7", "no such symbol", "W" });
            string[] middle = Spin(game, 3);
            Assert.Equal("7", middle[0]);
            Assert.Equal("W", middle[2]);
        }
    }

    private static int SyncRequests(GameTestHost game)
    {
        // The log only grows, so callers compare two counts rather than read one.
        return game.Log.Count(line => line.Contains("### REQUEST ### HandleSyncRequest"));
    }

    /// <summary>
    /// One spin with credits to pay for it (the random stops seeded, so no jackpot roll takes the
    /// middle row); the sprite names on the middle row (y 0) once the reels rest.
    /// </summary>
    private static string[] Spin(GameTestHost game, int seed)
    {
        // Credits are topped up so the spin is never refused for money, and the seed makes the
        // random stops the same on every run.
        GenericSingleton<UserDataManager>.Instance.User.Credits = 1000000;
        Random.InitState(seed);
        Assert.Null(game.Press("BottomBarManager.OnSpinButtonClick"));
        ReelManager[] reels = game.GameManager.Slot.Reels;
        Assert.True(reels.All(reel => reel.IsSpinning), "the spin did not start");
        // RunUntil runs frames until every reel has stopped and gives false after 20 s.
        Assert.True(Host.RunUntil(() => reels.All(reel => !reel.IsSpinning), 20f), "the reels did not stop");
        // Single throws unless exactly one cell of each reel sits at y 0, so each reel yields one
        // sprite name.
        return reels.Select(reel => reel.Cells.Single(cell => cell.rectTransform.anchoredPosition.y == 0f).sprite.name).ToArray();
    }
}
