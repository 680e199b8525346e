/*
 * Plays the slot machine through GameTestHost the way a player would: spin and stop, bet steps,
 * auto-spin, machine change, paytable, experience and level-up, and running out of coins. Each
 * test gets a host from Ready, which finishes the start-up login flow, empties the dialog queue
 * and sets the user's credits, so every test begins on the first machine at a known balance. Cheat
 * fixes the middle row of the next spin and reseeds Unity's Random, so outcomes and payouts can be
 * asserted exactly; it must come before the spin press it is meant for. Helpers format money as
 * invariant "N0" strings, wait for all reels to stop, and pick out the middle cell and the dialog
 * named in the scene dump.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Dialogs.LevelupDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Common.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The slot jobs from the player's side: spin and stop, bet, auto-spin, change machine, paytable,
/// experience and level-up, out of coins. LuckySevens opens at its first bet, 50 on 5 lines.
/// </summary>
public class SlotJobsTests
{
    /// <summary>
    /// Every label path is built from this one root under MainSceneObjectsHolder.
    /// </summary>
    private const string Holder = "MainCanvas/MainSceneObjectsHolder/";
    private const string BottomText = Holder + "BottomBar/BottomTextBar";
    private const string Money = Holder + "TopBar/MoneyText";
    private const string TotalWon = Holder + "BottomBar/TotalWonText";
    private const string BetText = Holder + "BottomBar/BetSelector/MainSelectionText";

    [Fact]
    public void SpinTakesTheBetPaysTheLineAndStopsTheReelsOneAfterAnotherOnTheResult()
    {
        using (GameTestHost game = Ready(10000))
        {
            BottomBarManager bar = game.GameManager.BottomBar;
            ReelManager[] reels = game.GameManager.Slot.Reels;
            // The expected win is read from machine data, so the arithmetic below follows the
            // paytable.
            long win = SevensPay();
            Cheat(game, "7", "7", "7");
            // Pressing spin takes the 50 bet at once (10,000 becomes 9,950). It swaps Spin for
            // Stop and locks machine change before any reel has stopped.
            Assert.Null(game.Press("BottomBarManager.OnSpinButtonClick"));
            Assert.Equal("Playing 5 lines at 10 per line  Good luck", game.Text(BottomText));
            Assert.Equal("9,950", game.Text(Money));
            Assert.True(bar.StopButton.gameObject.activeSelf && !bar.SpinButton.gameObject.activeSelf && !bar.ChangeSlotButton.interactable);

            // Each poll appends the reels that have newly stopped, so the list records the
            // stopping order. The expected 0, 1, 2 means left to right, one after another.
            var stopped = new List<int>();
            Assert.True(Host.RunUntil(() =>
            {
                stopped.AddRange(Enumerable.Range(0, reels.Length).Where(i => !reels[i].IsSpinning && !stopped.Contains(i)));
                return stopped.Count == reels.Length;
            }, 10f));
            Assert.Equal(new[] { 0, 1, 2 }, stopped);
            Assert.All(reels, reel => Assert.Equal("7", MiddleCell(reel).sprite.name));
            // Credits, the money label and the saved UserData must all show 10000 - 50 + win as
            // soon as the reels stop, before the win count-up finishes.
            Assert.Equal(10000 - 50 + win, GenericSingleton<UserDataManager>.Instance.User.Credits);
            Assert.Equal(Format(10000 - 50 + win), game.Text(Money));
            Assert.Contains("\"credits\":" + (10000 - 50 + win) + ",", PlayerPrefs.GetString("UserData"));

            // Half a second later the line result is shown and every middle cell plays its Win
            // animation. TotalWon is still counting, strictly between 0 and the win.
            game.RunFor(0.5f);
            Assert.Equal("Line 1 pays " + Format(win), game.Text(BottomText));
            Assert.All(reels, reel => Assert.True(MiddleCell(reel).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Win")));
            long counted = long.Parse(game.Text(TotalWon).Replace(",", string.Empty));
            Assert.InRange(counted, 1, win - 1);
            // After 1.1 s in total the count-up has reached the full win, and Spin and machine
            // change are available again.
            game.RunFor(0.6f);
            Assert.Equal(Format(win), game.Text(TotalWon));
            Assert.True(bar.SpinButton.gameObject.activeSelf && bar.ChangeSlotButton.interactable);

            // B 7 B is a losing row. The bottom text ends in Game over, TotalWon resets to 0, and
            // only the second bet of 50 leaves the credits.
            Cheat(game, "B", "7", "B");
            game.Press("BottomBarManager.OnSpinButtonClick");
            Assert.True(RunUntilStopped(game));
            Assert.Equal("Playing 5 lines at 10 per line  Game over", game.Text(BottomText));
            Assert.Equal("0", game.Text(TotalWon));
            Assert.Equal(10000 - 100 + win, GenericSingleton<UserDataManager>.Instance.User.Credits);
        }
    }

    [Fact]
    public void StopHaltsEveryReelAtOnceSpaceSpinsOrStopsAndAHeldButtonStopsAndSpinsAgain()
    {
        using (GameTestHost game = Ready(10000))
        {
            BottomBarManager bar = game.GameManager.BottomBar;
            ReelManager[] reels = game.GameManager.Slot.Reels;
            AppSessionProperties session = GenericSingleton<AppSessionProperties>.Instance;
            Cheat(game, "7", "7", "7");
            // Space starts a spin. A second Space stops all reels within one frame, with the
            // cheated row and its payout already applied and one spin counted.
            Host.PressKey(KeyCode.Space);
            game.RunFor(0.1f);
            Assert.True(reels.All(reel => reel.IsSpinning) && bar.IsSpinning());
            Host.PressKey(KeyCode.Space);
            Host.RunFrame();
            Assert.True(reels.All(reel => !reel.IsSpinning));
            Assert.All(reels, reel => Assert.Equal("7", MiddleCell(reel).sprite.name));
            Assert.Equal(10000 - 50 + SevensPay(), GenericSingleton<UserDataManager>.Instance.User.Credits);
            Assert.Equal(1, session.SessionSpinCount);

            game.RunFor(0.5f);
            // Holding the spin button (Down without Up) spins repeatedly. Trace: the Space spin
            // was count 1, Down starts spin 2, its reels spin at 0.4 s and have stopped by 0.55 s,
            // and by 0.85 s spin 3 is running.
            game.Press("BottomBarManager.OnSpinButtonDown");
            game.RunFor(0.4f);
            Assert.True(reels.All(reel => reel.IsSpinning));
            game.RunFor(0.15f);
            Assert.True(reels.All(reel => !reel.IsSpinning));
            game.RunFor(0.3f);
            Assert.Equal(3, session.SessionSpinCount);
            Assert.True(reels.All(reel => reel.IsSpinning));
            // Releasing shows Stop for the running spin. After it stops, no further spin starts
            // within a second, and Spin replaces Stop.
            game.Press("BottomBarManager.OnSpinButtonUp");
            Assert.True(bar.StopButton.gameObject.activeSelf);
            Assert.True(RunUntilStopped(game));
            game.RunFor(1f);
            Assert.Equal(3, session.SessionSpinCount);
            Assert.True(bar.SpinButton.gameObject.activeSelf && !bar.StopButton.gameObject.activeSelf);
        }
    }

    [Fact]
    public void BetButtonsStepThroughTheMachineBetsStoreTheBetAndStopAtTheEnds()
    {
        // A million credits covers the top bet of 5,000.
        using (GameTestHost game = Ready(1000000))
        {
            BetSelectionManager bets = game.GameManager.BottomBar.BetSelector;
            // The machine opens at its lowest bet, 50, so a decrement stays at 50 and disables
            // minus.
            game.Press("BetSelectionManager.DecrementBet");
            Assert.Equal("50", game.Text(BetText));
            Assert.False(bets.ButtonMinus.interactable);

            // Two steps up go 50, 100, 250. The current and the previous bet are both stored in
            // local settings.
            game.Press("BetSelectionManager.IncrementBet");
            game.Press("BetSelectionManager.IncrementBet");
            Assert.Equal("250", game.Text(BetText));
            Assert.Equal(250, GenericSingleton<LocalSettingsManager>.Instance.LocalData.UserCurrentSavedBet);
            Assert.Equal(100, GenericSingleton<LocalSettingsManager>.Instance.LocalData.UserPreviousBet);
            Assert.True(bets.ButtonMinus.interactable && bets.ButtonPlus.interactable);

            // MaxBet jumps to 5,000; a further increment keeps it there and disables plus.
            game.Press("BetSelectionManager.MaxBet");
            game.Press("BetSelectionManager.IncrementBet");
            Assert.Equal("5,000", game.Text(BetText));
            Assert.Equal(5000, GenericSingleton<LocalSettingsManager>.Instance.LocalData.UserCurrentSavedBet);
            Assert.False(bets.ButtonPlus.interactable);

            // One step down from the top is 2,500. A spin at that bet reports 500 per line (2,500
            // over 5 lines) and takes 2,500 credits.
            game.Press("BetSelectionManager.DecrementBet");
            Assert.Equal("2,500", game.Text(BetText));
            Cheat(game, "B", "7", "B");
            game.Press("BottomBarManager.OnSpinButtonClick");
            Assert.Equal("Playing 5 lines at 500 per line  Good luck", game.Text(BottomText));
            Assert.Equal(1000000 - 2500, GenericSingleton<UserDataManager>.Instance.User.Credits);
        }
    }

    [Fact]
    public void AutoSpinSpinsASecondAfterEachStopUntilPressedAgainStoppedOrOutOfCoins()
    {
        using (GameTestHost game = Ready(100000))
        {
            BottomBarManager bar = game.GameManager.BottomBar;
            AppSessionProperties session = GenericSingleton<AppSessionProperties>.Instance;
            // Seeds Random so the auto spins roll the same way in every run.
            Random.InitState(7);
            // Auto-spin starts its first spin at once (count 1). The next spin begins between 0.9
            // s and 1.1 s after the reels stop.
            game.Press("BottomBarManager.OnAutoSpinButtonPress");
            Assert.Equal(1, session.SessionSpinCount);
            Assert.True(bar.AutoSpinActiveButton.gameObject.activeSelf);
            Assert.True(RunUntilStopped(game));
            game.RunFor(0.9f);
            Assert.Equal(1, session.SessionSpinCount);
            game.RunFor(0.2f);
            Assert.Equal(2, session.SessionSpinCount);

            // Pressing auto-spin again turns it off. The running spin finishes and no further spin
            // follows within 1.5 s.
            game.Press("BottomBarManager.OnAutoSpinButtonPress");
            Assert.True(bar.AutoSpinInactiveButton.gameObject.activeSelf);
            Assert.True(RunUntilStopped(game));
            game.RunFor(1.5f);
            Assert.Equal(2, session.SessionSpinCount);
            Assert.True(bar.SpinButton.gameObject.activeSelf);

            // Stop during auto-spin halts the reels at once and also ends auto-spin, so the count
            // stays at 3.
            game.Press("BottomBarManager.OnAutoSpinButtonPress");
            game.Press("BottomBarManager.OnStopButtonPress");
            Assert.True(game.GameManager.Slot.Reels.All(reel => !reel.IsSpinning));
            game.RunFor(1.5f);
            Assert.Equal(3, session.SessionSpinCount);
            Assert.True(bar.SpinButton.gameObject.activeSelf && bar.AutoSpinInactiveButton.gameObject.activeSelf);

            // Credits are zeroed while the spin runs. The next auto spin cannot be paid, so the
            // count stays at 4, auto-spin ends, and the triple special offer dialog opens.
            game.Press("BottomBarManager.OnAutoSpinButtonPress");
            GenericSingleton<UserDataManager>.Instance.User.Credits = 0;
            Assert.True(RunUntilStopped(game));
            game.RunFor(1.5f);
            Assert.Equal(4, session.SessionSpinCount);
            Assert.True(bar.SpinButton.gameObject.activeSelf && bar.AutoSpinInactiveButton.gameObject.activeSelf);
            Assert.EndsWith("SpecialOfferTripleDialog(Clone)", Dialog(game));
        }
    }

    [Fact]
    public void ChangeMachineOpensTheNextMachineWithItsReelsLinesAndSpritesAndStopsWhatRan()
    {
        using (GameTestHost game = Ready(10000))
        {
            MachinesManager machines = GenericSingleton<MachinesManager>.Instance;
            SlotManager slot = game.GameManager.Slot;
            // A spin is running when the machine is changed, which checks that the change stops
            // it.
            game.Press("BottomBarManager.OnAutoSpinButtonPress");
            game.RunFor(0.2f);
            game.Press("BottomBarManager.OnChangeSlotMachineButtonPressed");

            // The change moves to index 1 of Machines. Its name and first bet of 30 show in the
            // bar, and its sprites come from its MachineView entry.
            MachineData cherryBars = machines.Machines[1];
            MachineVisualData view = machines.MachineView[cherryBars.Id];
            Assert.Same(cherryBars, machines.CurrentMachine);
            Assert.Equal("CherryBars", game.Text(BottomText));
            Assert.Equal("30", game.Text(BetText));
            Assert.Same(view.MachineMain, slot.MainImage.sprite);
            Assert.Same(view.MachineBackground, slot.Background.sprite);
            // Skip(1) drops the LinesParent transform itself. Of its five line children, only the
            // first three are active.
            Assert.Equal(new[] { true, true, true, false, false }, slot.LinesParent.GetComponentsInChildren<RectTransform>(true).Skip(1).Select(line => line.gameObject.activeSelf));
            var sprites = cherryBars.SymbolsList.Select(symbol => view.GetSymbolSprite(symbol.Name)).ToList();
            // Every reel cell must already show one of the new machine's symbol sprites.
            Assert.All(slot.Reels.SelectMany(reel => reel.Cells), cell => Assert.Contains(cell.sprite, sprites));
            Assert.True(slot.Reels.All(reel => !reel.IsSpinning));
            // Two seconds later the auto spin from before the change is still the only one
            // counted, and Spin is shown.
            game.RunFor(2f);
            Assert.Equal(1, GenericSingleton<AppSessionProperties>.Instance.SessionSpinCount);
            Assert.True(game.GameManager.BottomBar.SpinButton.gameObject.activeSelf);

            // Changing again wraps back to index 0.
            game.Press("BottomBarManager.OnChangeSlotMachineButtonPressed");
            Assert.Same(machines.Machines[0], machines.CurrentMachine);
            Assert.Equal("LuckySevens", game.Text(BottomText));
        }
    }

    [Fact]
    public void PaytableShowsEachCombinationsAmountForTheCurrentBet()
    {
        using (GameTestHost game = Ready(1000000))
        {
            // At the top bet of 5,000, the paytable has one Text per win combination.
            game.Press("BetSelectionManager.MaxBet");
            game.Press("BottomBarManager.OnPaytabelButtonPressed");
            game.RunFor(0.1f);
            string dialog = Dialog(game);
            Assert.EndsWith("PaytableDialogLuckySevens(Clone)", dialog);
            MachineData machine = GenericSingleton<MachinesManager>.Instance.CurrentMachine;
            Assert.Equal(machine.WinCombinationList.Count, game.Find<Assets.Dialogs.PaytableDialog.Scripts.PaytableDialog>().GetComponentsInChildren<Text>().Length);
            // 5,000 is 1,000 credits of 5, e.g. 7-7-7 paying 100 shows 100K.
            for (int n = 1; n <= machine.WinCombinationList.Count; n++)
            {
                // The children are named 1 to Count, so child n shows combination n - 1.
                Assert.Equal(StringFormatHelper.FormatShortMoney(machine.WinCombinationList[n - 1].WinAmount * 1000L), game.Text(dialog + "/" + n));
            }
        }
    }

    [Fact]
    public void EachSpinAddsExperienceAndCrossingALevelPaysTheBonusAndShowsTheLevelUp()
    {
        using (GameTestHost game = Ready(10000))
        {
            UserDataManager users = GenericSingleton<UserDataManager>.Instance;
            // Thresholds use the level-1 progression entry. Level L needs (L + LevelupXPAddition)
            // * LevelupXPMultiplier XP, and the bonus is (1 + LevelBonusAddition) *
            // LevelBonusMultiplier.
            ProgressionData progression = GenericSingleton<GameProperties>.Instance.GameData.ProgressionList.Single(data => data.Level == 1);
            long levelOne = (1 + progression.LevelupXPAddition) * progression.LevelupXPMultiplier;
            long levelTwo = (2 + progression.LevelupXPAddition) * progression.LevelupXPMultiplier;
            int bonus = (1 + progression.LevelBonusAddition) * progression.LevelBonusMultiplier;
            Cheat(game, "B", "7", "B");
            game.Press("BottomBarManager.OnSpinButtonClick");
            // XP is added when spin is pressed, not when the reels stop: 50 times XpBetRatio.
            Assert.Equal((long)(50 * GenericSingleton<GameProperties>.Instance.GameData.XpBetRatio), users.User.Xp);
            Assert.True(RunUntilStopped(game));
            Assert.Equal(1, users.Level);
            // The slider shows XP as a fraction of the level-one threshold, compared to four
            // decimals.
            Assert.Equal((float)users.User.Xp / levelOne, game.GameManager.TopBar.ExperienceSlider.value, 4);

            // XP is set one short of levelOne, so the next spin's XP crosses it.
            users.User.Xp = levelOne - 1;
            Cheat(game, "B", "7", "B");
            game.Press("BottomBarManager.OnSpinButtonClick");
            Assert.True(RunUntilStopped(game));
            game.RunFor(0.1f);

            // After the crossing the level is 2, and the bonus is paid on top of the two 50 bets.
            // The slider restarts at (Xp - levelOne) / levelTwo, and the level-up dialog shows the
            // new level and bonus.
            Assert.Equal(2, users.Level);
            Assert.Equal(10000 - 100 + bonus, users.User.Credits);
            Assert.Equal("2", game.Text(Holder + "TopBar/LevelText"));
            Assert.Equal((float)(users.User.Xp - levelOne) / levelTwo, game.GameManager.TopBar.ExperienceSlider.value, 4);
            Assert.EndsWith("LevelupDialog(Clone)", Dialog(game));
            LevelUpObject levelUp = game.Find<LevelUpObject>();
            Assert.Equal("LEVEL 2", levelUp.Level.text);
            Assert.Equal(Format(bonus) + " CREDITS", levelUp.BonusAmount.text);
            Assert.Equal(Format(10000 - 100 + bonus), game.Text(Money));
        }
    }

    [Fact]
    public void OutOfCoinsOpensTheTripleOfferThenTheSingleOfferThenThePurchaseDialogAndDoesNotSpin()
    {
        // 49 credits is one short of the 50 bet, so every spin request below is refused.
        using (GameTestHost game = Ready(49))
        {
            SpecialOffersManager offers = GenericSingleton<SpecialOffersManager>.Instance;
            // The single offer is built up front so UpdateLocalData can later make it the only
            // offer. Which dialog opens depends on the offers held: triple, then single, then
            // none.
            SpecialOfferData single = offers.SingleOfferData.Build();
            Assert.NotNull(offers.TripleOfferData);

            game.Press("BottomBarManager.OnSpinButtonClick");
            Host.RunFrame();
            Assert.EndsWith("SpecialOfferTripleDialog(Clone)", Dialog(game));

            CloseDialogs();
            offers.UpdateLocalData(new[] { single });
            game.Press("BottomBarManager.OnAutoSpinButtonPress");
            Host.RunFrame();
            Assert.EndsWith("SpecialOfferDialog(Clone)", Dialog(game));

            CloseDialogs();
            // With no offers left, the refused press opens the purchase dialog.
            offers.UpdateLocalData(null);
            game.Press("BottomBarManager.OnSpinButtonDown");
            Host.RunFrame();
            Assert.EndsWith("PurchaseDialog(Clone)", Dialog(game));

            // None of the three refused presses spins or takes credits, and the bar is left idle
            // with Spin and auto-spin off.
            Assert.Equal(0, GenericSingleton<AppSessionProperties>.Instance.SessionSpinCount);
            Assert.Equal(49, GenericSingleton<UserDataManager>.Instance.User.Credits);
            Assert.True(game.GameManager.BottomBar.SpinButton.gameObject.activeSelf && game.GameManager.BottomBar.AutoSpinInactiveButton.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Started against the server stand-in, the login prompt skipped, the starting dialogs closed,
    /// with these credits.
    /// </summary>
    private static GameTestHost Ready(long credits)
    {
        GameTestHost game = GameTestHost.Start();
        // Tries the login dialog's skip each frame until the press succeeds or the flow has
        // already completed, then waits for the completion log below.
        Assert.True(Host.RunUntil(() => game.Press("FBLoginDialog.OnSkipPress") == null || game.Logged("Initial flow completed"), 10f));
        Assert.True(game.RunUntilLogged("Initial flow completed"));
        game.RunFor(0.5f);
        CloseDialogs();
        // Credits are set only after start-up has finished and its dialogs are closed.
        GenericSingleton<UserDataManager>.Instance.User.Credits = credits;
        return game;
    }

    private static void CloseDialogs()
    {
        // Advances the dialog queue until nothing is displayed.
        while (DialogManager.Instance.IsDisplayingDialog())
        {
            DialogManager.Instance.CallNextDialog();
        }
    }

    /// <summary>
    /// The next spin stops on these middle-row symbols (the admin spin cheat), with a fixed seed
    /// so that no reel rolls the jackpot.
    /// </summary>
    private static void Cheat(GameTestHost game, params string[] middleRow)
    {
        // Reseeds Unity's Random to 7 before each cheat, so whatever the cheat leaves to chance
        // rolls the same every run.
        Random.InitState(7);
        game.GameManager.AdminSettings.CheatSpinResult(middleRow.ToList());
    }

    /// <summary>
    /// What 7-7-7 pays a line at the first bet (10 a line).
    /// </summary>
    private static long SevensPay()
    {
        // Finds the one combination whose paying symbols are all 7 (Single throws on none or
        // several). WinAmount is scaled by the first bet's 10 credits a line.
        return GenericSingleton<MachinesManager>.Instance.Machines[0].WinCombinationList.Single(combination => combination.PayingSymbolsList.All(symbol => symbol == "7")).WinAmount * 10L;
    }

    private static string Format(long credits)
    {
        // Invariant N0 gives comma thousands and no decimals, so 9950 becomes 9,950, as the labels
        // show.
        return credits.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static bool RunUntilStopped(GameTestHost game)
    {
        // Polls until every reel reports not spinning, for up to 10 s, and returns whether that
        // happened.
        return Host.RunUntil(() => game.GameManager.Slot.Reels.All(reel => !reel.IsSpinning), 10f);
    }

    private static Image MiddleCell(ReelManager reel)
    {
        // The middle row is the cell anchored at y 0. Single throws unless exactly one cell is
        // there.
        return reel.Cells.Single(cell => cell.rectTransform.anchoredPosition.y == 0f);
    }

    private static string Dialog(GameTestHost game)
    {
        // Takes the last line of the scene dump and strips its "dialog: " prefix, leaving a path
        // that callers match with EndsWith.
        return game.Scene.Show().Split('\n').Last().Substring("dialog: ".Length);
    }
}
