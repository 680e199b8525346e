/*
 * Checks the version gate at start-up. A build below the server's minimum gets an undismissable
 * Update Needed dialog whose OK opens the store URL; Escape leaves it open, and neither the
 * initial flow nor sync requests start. Offline, with cached game data whose recommended version
 * is raised to 1.2, only a dismissable Update Available dialog shows, and start-up finishes on the
 * daily bonus.
 */
using Assets.Dialogs.CommonMessageDialog.Scripts;
using Assets.Dialogs.DailyBonusDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Infra;
using UnityEngine;
using Xunit;

public class UpdateCheckTests
{
    [Fact]
    public void BelowTheServersMinimumVersionTheUndismissableUpdateNeededDialogOpensTheStoreAndNoLoginFlowStarts()
    {
        // The server's game data asks for 1.0.0; this build says 0.9.0.
        using (GameTestHost game = GameTestHost.Start(prepare: () => GenericSingleton<GameProperties>.Instance.Settings.GameVersion = "0.9.0"))
        {
            CommonMessageUndismissableDialog dialog = game.Find<CommonMessageUndismissableDialog>();
            Assert.Equal("Update Needed", dialog.TitleText.text);
            Assert.Null(game.Press("CommonMessageUndismissableDialog.OnOkButton"));
            // The store URL is the only URL opened.
            Assert.Equal(new[] { UrlContainer.GetAppStoreUrl() }, Host.OpenedUrls);

            Host.PressKey(KeyCode.Escape);
            // Four seconds is longer than the three-second sync period, yet the same dialog stays
            // open and no sync request is logged.
            game.RunFor(4f);
            Assert.Same(dialog, game.Find<CommonMessageUndismissableDialog>());
            Assert.False(game.Logged("Initial flow started"));
            Assert.False(game.Logged("### REQUEST ### HandleSyncRequest"));
        }
    }

    [Fact]
    public void BelowTheRecommendedVersionOfTheCachedDataADismissableDialogShowsAndStartUpGoesOn()
    {
        // Offline the cached game data applies; a malformed minimum falls back to 1.0 and does not block.
        using (GameTestHost game = GameTestHost.Start(server: false, connected: false, prepare: () =>
            PlayerPrefs.SetString("GameProperties", ((TextAsset)Resources.Load("DataFiles/Game")).text
                .Replace("\"minVersion\": \"1.0.0\"", "\"minVersion\": \"one\"")
                .Replace("\"recommendedUpdatedMinVersion\": \"1.0.0\"", "\"recommendedUpdatedMinVersion\": \"1.2\""))))
        {
            // Confirms the rewritten text was loaded; the Replace calls match the resource's exact
            // spacing and leave it unchanged otherwise.
            Assert.Equal("1.2", GenericSingleton<GameProperties>.Instance.GameData.RecommendedUpdatedMinVersion);
            Assert.Equal("Update Available", game.Find<CommonMessageDialog>().TitleText.text);
            Assert.Null(game.Find<CommonMessageUndismissableDialog>());
            Assert.True(game.RunUntilLogged("Initial flow completed"));

            // Escape closes the dismissable dialog, leaving the daily bonus dialog, and no URL is
            // opened.
            Host.PressKey(KeyCode.Escape);
            game.RunFor(0.1f);
            Assert.Null(game.Find<CommonMessageDialog>());
            Assert.NotNull(game.Find<DailyBonusDialog>());
            Assert.Empty(Host.OpenedUrls);
        }
    }
}
