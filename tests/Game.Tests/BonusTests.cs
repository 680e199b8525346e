/*
 * Checks the bonus flows of a started game: the bonus hub's panels, hourly and daily collection,
 * the daily pick mini game and the tomorrow dialog. Start writes A/B group 2 into PlayerPrefs,
 * then runs the caller's preparation, both inside the host's prepare step. OpenHub presses the top
 * bar bonus button and returns the hub after 0.3 s of frames. SetHoursAgo back-dates the user's
 * last hourly or daily collect time so a bonus falls due, and the tests compare credits, panel
 * texts, the remaining time and the saved UserData JSON after each payout.
 */
using System;
using System.Linq;
using Assets.Dialogs.BonusMiniGame.Scripts;
using Assets.Dialogs.BonusRewardsDialog.Scripts;
using Assets.Dialogs.DailyBonusDialog.Scripts;
using Assets.Dialogs.TomorrowBonusDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using Google.ProtocolBuffers.Serialization;
using ProtocolBuffers.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BonusTests
{
    /// <summary>
    /// The top bar credits text, compared with the formatted credits after a payout.
    /// </summary>
    private const string MoneyText = "MainCanvas/MainSceneObjectsHolder/TopBar/MoneyText";

    private static UserDataManager Users
    {
        get { return GenericSingleton<UserDataManager>.Instance; }
    }

    private static BonusData Bonus
    {
        get { return GenericSingleton<GameProperties>.Instance.GameData.Bonus; }
    }

    /// <summary>
    /// A start in A/B group 2 (no Facebook prompt), or 1.
    /// </summary>
    internal static GameTestHost Start(int group = 2, Action prepare = null)
    {
        return GameTestHost.Start(prepare: () =>
        {
            // The group is set before prepare runs, so a caller's prepare can still overwrite
            // PlayerPrefs.
            PlayerPrefs.SetInt("ABTestGroup", group);
            if (prepare != null)
            {
                prepare();
            }
        });
    }

    internal static BonusRewardsDialog OpenHub(GameTestHost game)
    {
        Assert.Null(game.Press("TopBarManager.OnBonusPress"));
        game.RunFor(0.3f);
        return game.Find<BonusRewardsDialog>();
    }

    private static void SetHoursAgo(double hours, bool daily = false)
    {
        // Now minus the hours, in the form the user record stores; 3.5 sets the last collect three
        // and a half hours back.
        string time = Helpers.ConvertDateTime(Helpers.GetCurrentTime().AddHours(-hours));
        if (daily)
        {
            Users.User.LastDailyBonusCollectTime = time;
        }
        else
        {
            Users.User.LastHourlyBonusCollectTime = time;
        }
    }

    [Fact]
    public void TheBonusHubShowsTheHourlyDailyLevelAndSignInPanelsToAGuest()
    {
        using (GameTestHost game = Start())
        {
            // Dialogs shown at start are closed so the hub is the one found.
            game.CloseDialogs();
            BonusRewardsDialog hub = OpenHub(game);
            Assert.NotNull(hub);
            Assert.True(hub.HourlyBonusPanel.gameObject.activeSelf && !hub.HourlyBonusPanel.CollectButton.gameObject.activeSelf);
            // A fresh guest is waiting: the hourly countdown starts under an hour (00:59:..) and
            // the daily one under a day (23:59:..), with collect buttons hidden.
            Assert.StartsWith(BaseBonusRewardItem.ReadyStr + "00:59:", hub.HourlyBonusPanel.DynamicDescriptionText.text);
            Assert.Equal(Users.User.NextHourlyBonusAmount, hub.HourlyBonusPanel.BonusAmount);
            Assert.StartsWith(BaseBonusRewardItem.ReadyStr + "23:59:", hub.DailyBonusPanel.DynamicDescriptionText.text);
            Assert.False(hub.DailyBonusPanel.CollectButton.gameObject.activeSelf);
            Assert.Equal(Users.GetLevelupBonus(), hub.LevelUpBonusPanel.BonusAmount);
            Assert.False(hub.LevelUpBonusPanel.CollectButton.gameObject.activeSelf);
            Assert.True(hub.SignInBonusPanel.gameObject.activeSelf);
            Assert.Equal(Bonus.FacebookConnectBonus, hub.SignInBonusPanel.BonusAmount);
            // The like check (server cache, then Facebook) answers "not liked" for a guest.
            Assert.True(game.Logged("UserLikedUs: False"));
            Assert.True(hub.MiscBonusPanel.gameObject.activeSelf);

            // Escape closes the hub.
            Host.PressKey(KeyCode.Escape);
            game.RunFor(0.3f);
            Assert.Null(game.Find<BonusRewardsDialog>());
        }
    }

    [Fact]
    public void TheHourlyBonusPaysForTheWholeHoursPassedKeepsThePartHourAndSyncs()
    {
        using (GameTestHost game = Start())
        {
            game.CloseDialogs();
            // Three and a half hours back pays three whole hours, 3 × HourlyBonusAmount, and keeps
            // the half hour, so the next one is due in about 30 minutes.
            SetHoursAgo(3.5);
            long credits = Users.User.Credits;
            BonusRewardsDialog hub = OpenHub(game);
            Assert.True(hub.HourlyBonusPanel.CollectButton.gameObject.activeSelf);
            Assert.False(hub.HourlyBonusPanel.DynamicDescriptionText.gameObject.activeSelf);
            Assert.Equal(StringFormatHelper.FormatComma(3 * Bonus.HourlyBonusAmount), hub.HourlyBonusPanel.BonusValueText.text);

            Assert.Null(game.Press("HourlyBonusReward.CollectBonus"));
            game.RunFor(0.2f);
            Assert.Equal(credits + 3 * Bonus.HourlyBonusAmount, Users.User.Credits);
            Assert.Equal(StringFormatHelper.FormatComma(Users.User.Credits), game.Text(MoneyText));
            // The new credits are saved at once in the UserData JSON in PlayerPrefs.
            Assert.Contains("\"credits\":" + Users.User.Credits, PlayerPrefs.GetString("UserData"));
            Assert.InRange(Users.GetHourlyBonusRemainingTime().TotalMinutes, 29.9, 30.01);
            Assert.StartsWith(BaseBonusRewardItem.ReadyStr + "00:29:", hub.HourlyBonusPanel.DynamicDescriptionText.text);
            Assert.False(hub.HourlyBonusPanel.CollectButton.gameObject.activeSelf);
            // After collecting, the panel shows a single hour's amount again.
            Assert.Equal(Bonus.HourlyBonusAmount, hub.HourlyBonusPanel.BonusAmount);
            // A sync carrying the HOURLYBONUS reason must be logged.
            Assert.True(game.RunUntilLogged("reason: HOURLYBONUS"));
        }
    }

    [Fact]
    public void TheHourlyBonusIsCappedAtTheMaximumAndThenWaitsAFullHour()
    {
        using (GameTestHost game = Start())
        {
            game.CloseDialogs();
            // Four and a half hours past the cap pay only HourlyBonusMax hours and drop the rest:
            // the wait is a full hour, unlike the half hour kept below the cap.
            SetHoursAgo(Bonus.HourlyBonusMax + 4.5);
            long credits = Users.User.Credits;
            OpenHub(game);
            Assert.Null(game.Press("HourlyBonusReward.CollectBonus"));
            Assert.Equal(credits + Bonus.HourlyBonusMax * Bonus.HourlyBonusAmount, Users.User.Credits);
            Assert.InRange(Users.GetHourlyBonusRemainingTime().TotalMinutes, 59.9, 60.01);
        }
    }

    [Fact]
    public void TheDailyBonusPaysTheInitialBonusThenTheMiniGameSetsTomorrowsAmount()
    {
        using (GameTestHost game = Start())
        {
            // A new user gets the daily dialog at start and already holds InitialBonus as credits;
            // tomorrow's amount stays 0 until the mini game sets it.
            game.RunFor(0.5f);
            DailyBonusDialog daily = game.Find<DailyBonusDialog>();
            Assert.NotNull(daily);
            Assert.True(daily.PlayedYesterdayPanelGray.activeSelf && !daily.PlayedYesterdayPanel.activeSelf);
            Assert.Equal(StringFormatHelper.FormatComma(Bonus.InitialBonus), daily.TotalBonusValue.text);
            Assert.Equal(Bonus.InitialBonus, Users.User.Credits);
            Assert.Equal(0, Users.User.NextDailyBonusAmount);
            Assert.False(Users.IsDailyBonusReady());
            Assert.True(game.RunUntilLogged("reason: DAILYBONUS"));

            // The press disables the collect button, and after 1.5 s the daily dialog gives way to
            // the mini game with credits unchanged.
            Assert.Null(game.Press("DailyBonusDialog.OnCollcetPress"));
            Assert.False(daily.CollectButton.GetComponent<Button>().interactable);
            game.RunFor(1.5f);
            Assert.Null(game.Find<DailyBonusDialog>());
            MiniGameDialog mini = game.Find<MiniGameDialog>();
            Assert.NotNull(mini);
            Assert.Equal(StringFormatHelper.FormatComma(Bonus.InitialBonus), game.Text(MoneyText));

            // The first pick always wins a prize; picks go on until a collect slot ends the game.
            mini.Items[0].onClick.Invoke();
            Assert.Contains(Bonus.DailyBonusPrizeList, prize => StringFormatHelper.FormatComma(prize) == mini.TotalBonusValueText.text);
            // Where is evaluated as the loop goes, so items disabled by an earlier pick are
            // skipped.
            foreach (Button item in mini.Items.Skip(1).Where(item => item.interactable))
            {
                item.onClick.Invoke();
            }
            Assert.True(mini.CollectSymbol.activeSelf);
            Assert.All(mini.Items, item => Assert.False(item.interactable));
            // The shown total without commas must equal the stored tomorrow amount, which is saved
            // to UserData at once.
            int total = int.Parse(mini.TotalBonusValueText.text.Replace(",", string.Empty));
            Assert.Equal(total, Users.User.NextDailyBonusAmount);
            Assert.Contains("\"nextDailyBonusAmount\":" + total, PlayerPrefs.GetString("UserData"));

            game.RunFor(1.5f);
            TomorrowBonusDialog tomorrow = game.Find<TomorrowBonusDialog>();
            Assert.Null(game.Find<MiniGameDialog>());
            Assert.Equal(StringFormatHelper.FormatComma(total), tomorrow.CreditsWonValue.text);
            // The tomorrow dialog shows the won total and twice that amount.
            Assert.Equal(StringFormatHelper.FormatComma(2 * total), tomorrow.DoubleTommorowValue.text);
            Assert.Null(game.Press("TomorrowBonusDialog.OnPlayPress"));
            game.RunFor(0.3f);
            Assert.Null(game.Find<TomorrowBonusDialog>());

            // With a prize under every button (nine prizes) the last pick ends the game.
            game.CloseDialogs();
            // Merge adds the three values to the existing prize list, as protocol buffer merges do
            // with repeated fields, and GameData is replaced with the rebuilt message.
            GameData.Builder data = GenericSingleton<GameProperties>.Instance.GameData.ToBuilder();
            JsonFormatReader.CreateInstance("{\"bonus\": {\"dailyBonusPrize\": [1, 2, 3]}}").Merge(data);
            GenericSingleton<GameProperties>.Instance.GameData = data.Build();
            // The mini game is opened directly through the dialog manager, not from the daily
            // dialog.
            DialogManager.Instance.ShowNewDialog(new MiniGameOpenDialogPayload(DialogPriority.Normal));
            game.RunFor(0.3f);
            mini = game.Find<MiniGameDialog>();
            foreach (Button item in mini.Items)
            {
                item.onClick.Invoke();
            }
            // Every pick paid a prize, so tomorrow's amount is the sum of the whole list.
            Assert.Equal(Bonus.DailyBonusPrizeList.Sum(), Users.User.NextDailyBonusAmount);
            game.RunFor(1.5f);
            Assert.Null(game.Find<MiniGameDialog>());
            Assert.NotNull(game.Find<TomorrowBonusDialog>());
        }
    }

    [Fact]
    public void TheDailyBonusIsDoubledWithinTwoDaysOpensFromTheHubAndAnUnplayedMiniGameReturnsAtStart()
    {
        string savedUser;
        using (GameTestHost game = Start())
        {
            game.CloseDialogs();
            foreach (bool doubled in new[] { true, false })
            {
                // Each pass sets tomorrow's amount to 20000; a collect 30 hours back pays double,
                // 40000, while 50 hours back pays 20000.
                Users.User.NextDailyBonusAmount = 20000;
                SetHoursAgo(doubled ? 30 : 50, daily: true);
                long credits = Users.User.Credits;
                BonusRewardsDialog hub = OpenHub(game);
                Assert.True(hub.DailyBonusPanel.CollectButton.gameObject.activeSelf);
                Assert.Equal(doubled ? 40000 : 20000, hub.DailyBonusPanel.BonusAmount);
                Assert.Null(game.Press("DailyBonusReward.CollectBonus"));
                game.RunFor(0.3f);
                Assert.Null(game.Find<BonusRewardsDialog>());
                DailyBonusDialog daily = game.Find<DailyBonusDialog>();
                // The daily dialog shows X2 for a doubled payout and nothing otherwise.
                Assert.Equal(doubled ? "X2" : string.Empty, daily.PlayedYesterdayValue.text);
                Assert.Equal(credits + (doubled ? 40000 : 20000), Users.User.Credits);
                // The dialog is dismissed before the pick game starts.
                daily.DismissDialog();
                game.RunFor(0.3f);
            }
            // The saved user is handed to the second start through prepare.
            savedUser = PlayerPrefs.GetString("UserData");
        }

        // The pick game was left unplayed (tomorrow's amount still 0): it opens at the next start.
        using (GameTestHost game = Start(prepare: () => PlayerPrefs.SetString("UserData", savedUser)))
        {
            // At the next start the mini game opens directly, with no daily dialog.
            game.RunFor(0.5f);
            Assert.NotNull(game.Find<MiniGameDialog>());
            Assert.Null(game.Find<DailyBonusDialog>());
        }
    }
}
