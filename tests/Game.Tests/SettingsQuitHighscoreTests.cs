/*
 * Drives the running game through GameTestHost to check three player-facing flows: the settings
 * dialog (sound toggle, external links, version label, Facebook sign-in and sign-out), the Escape
 * key's handling of dialogs and the quit prompt, and the highscore label. Each test starts its own
 * host in a using block, so it is disposed when the test ends. UI handlers are pressed by name,
 * and game time is advanced with RunFor or RunUntil before state is checked. OpenSettings is
 * internal so other test classes can share it, and the tests close any open dialogs before calling
 * it.
 */
using System.IO;
using System.Linq;
using Assets.Dialogs.QuitGameDialog.Scripts;
using Assets.Dialogs.SettingsDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using Xunit;

public class SettingsQuitHighscoreTests
{
    /// <summary>
    /// Scene path of the highscore label the tests read; the sibling viewDefault label is expected
    /// to have no text in the test host.
    /// </summary>
    private const string Highscore16By9 = "MainCanvas/Highscore/view16by9/text";

    /// <summary>
    /// Presses the top bar's settings handler, asserting that Press returns null. It lets 0.2 s run
    /// so the dialog can appear, then returns the SettingsDialog found in the scene.
    /// </summary>
    internal static SettingsDialog OpenSettings(GameTestHost game)
    {
        Assert.Null(game.Press("TopBarManager.OnSettingsPress"));
        game.RunFor(0.2f);
        return game.Find<SettingsDialog>();
    }

    [Fact]
    public void SettingsSwitchSoundOpenTheLinksShowTheVersionAndSignInAndOutOfFacebook()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            game.CloseDialogs();
            SettingsDialog settings = OpenSettings(game);
            Assert.Equal("Connect to Facebook", settings.LoginButtonTitle.text);
            var gameSettings = GenericSingleton<GameProperties>.Instance.Settings;
            // The version line must be the only GUI label. It holds the platform, GameVersion, the
            // Unity version and the first seven characters of LatestCommitVersion in brackets.
            Assert.Equal(new[] { string.Format("Android {0} ({1}) [{2}]", gameSettings.GameVersion, Application.unityVersion, gameSettings.LatestCommitVersion.Substring(0, 7)) }, Host.GuiLabels);

            SoundManager sound = game.GameManager.Sound;
            // A sound is started first so muting can be seen to stop sources that are already
            // playing, not just block new ones.
            sound.PlaySound(SoundManager.SoundType.BigWin);
            Assert.Contains(sound.GetComponentsInChildren<AudioSource>(), source => source.isPlaying);
            Assert.Null(game.Press("SettingsDialog.OnSoundPress"));
            Assert.DoesNotContain(sound.GetComponentsInChildren<AudioSource>(), source => source.isPlaying);
            Assert.False(GenericSingleton<LocalSettingsManager>.Instance.LocalData.IsSoundOn);
            Assert.True(settings.SoundOff.activeSelf && !settings.SoundOn.activeSelf);
            // While muted, a new PlaySound must not start any source.
            sound.PlaySound(SoundManager.SoundType.BigWin);
            Assert.DoesNotContain(sound.GetComponentsInChildren<AudioSource>(), source => source.isPlaying);
            Assert.Null(game.Press("SettingsDialog.OnSoundPress"));
            Assert.True(GenericSingleton<LocalSettingsManager>.Instance.LocalData.IsSoundOn);
            Assert.True(settings.SoundOn.activeSelf && !settings.SoundOff.activeSelf);
            // With sound back on, BigWin is started and then stopped with a 0.3 argument. After
            // 0.4 s in total, with a click played in between, no source may still be playing the
            // BigWin clip.
            sound.PlaySound(SoundManager.SoundType.BigWin);
            sound.StopSound(SoundManager.SoundType.BigWin, 0.3f);
            game.RunFor(0.1f);
            sound.PlaySound(SoundManager.SoundType.GenericClick);
            game.RunFor(0.3f);
            Assert.DoesNotContain(sound.GetComponentsInChildren<AudioSource>(), source => source.isPlaying && source.clip.name == "BigWin");

            Assert.Null(game.Press("SettingsDialog.OnRateUsPress"));
            Assert.Null(game.Press("SettingsDialog.OnTermsPress"));
            Assert.Null(game.Press("SettingsDialog.OnPrivacyPress"));
            // Each link press must record one opened URL, in press order; the rate-us address
            // comes from UrlContainer.
            Assert.Equal(new[] { UrlContainer.GetAppStoreUrl(), "http://gamestudio.example/termsofservice.php", "http://gamestudio.example/privacy.php" }, Host.OpenedUrls);

            // Remembers the log length so the wait below only matches an "Initial flow completed"
            // written after the login press, not the one from start-up.
            int logged = game.Log.Count;
            Assert.Null(game.Press("SettingsDialog.OnFacebookLoginPress"));
            Assert.True(Host.RunUntil(() => game.Log.Skip(logged).Contains("Initial flow completed"), 10f));
            UserDataManager users = GenericSingleton<UserDataManager>.Instance;
            Assert.False(users.IsGuest);
            // After login the user is no longer a guest, and DeviceAlias is expected to equal the
            // user's Uid.
            Assert.Equal(users.User.Uid, AppoxeePlugin.Current.DeviceAlias);
            game.CloseDialogs();
            // The dialog is reopened so the button title is read after login.
            settings = OpenSettings(game);
            Assert.Equal("Sign out from Facebook", settings.LoginButtonTitle.text);
            // The same handler signs out when signed in. Afterwards the user is a guest again and
            // no dialog remains open.
            Assert.Null(game.Press("SettingsDialog.OnFacebookLoginPress"));
            game.RunFor(0.2f);
            Assert.True(users.IsGuest);
            Assert.False(DialogManager.Instance.IsDisplayingDialog());
        }
    }

    [Fact]
    public void BackKeyLeavesAnUndismissibleDialogClosesADismissibleOneOrAsksToQuitAndYesQuitsWithPrefsSaved()
    {
        // prepare sets the ABTestGroup preference before the game starts. With it set, the first
        // dialog is expected to be undismissible.
        using (GameTestHost game = GameTestHost.Start(prepare: () => PlayerPrefs.SetInt("ABTestGroup", 2)))
        {
            game.RunFor(1f);
            BaseDialog starting = game.Find<BaseDialog>();
            Assert.False(starting.IsDismissible());
            // Escape on an undismissible dialog must leave that very instance on screen.
            Host.PressKey(KeyCode.Escape);
            game.RunFor(0.2f);
            Assert.Same(starting, game.Find<BaseDialog>());
            game.CloseDialogs();

            // Settings is dismissible, so Escape closes it and nothing is left displayed.
            OpenSettings(game);
            Host.PressKey(KeyCode.Escape);
            game.RunFor(0.2f);
            Assert.False(DialogManager.Instance.IsDisplayingDialog());

            // With no dialog open, Escape opens the quit prompt. No closes it and requests no
            // quit.
            Host.PressKey(KeyCode.Escape);
            game.RunFor(0.2f);
            Assert.NotNull(game.Find<QuitGameDialog>());
            Assert.Null(game.Press("QuitGameDialog.OnNoButton"));
            game.RunFor(0.2f);
            Assert.False(DialogManager.Instance.IsDisplayingDialog());
            Assert.False(Host.QuitRequested);

            // Yes requests the quit. The prefs file must by then contain the UserData key, so
            // preferences were written to disk.
            Host.PressKey(KeyCode.Escape);
            game.RunFor(0.2f);
            Assert.Null(game.Press("QuitGameDialog.OnYesButton"));
            Assert.True(Host.QuitRequested);
            Assert.Contains("\"UserData\"", File.ReadAllText(game.PrefsPath));
        }
    }

    [Fact]
    public void HighscoreShowsTheStoredScoreAnimatesToANewOneAndStoresOnlyAHigherOne()
    {
        // Offline and without a server, a stored highscore of 1500 set before start must be shown
        // with a thousands separator.
        using (GameTestHost game = GameTestHost.Start(server: false, connected: false, prepare: () => PlayerPrefs.SetInt("Highscore", 1500)))
        {
            game.RunFor(0.2f);
            Assert.Equal("1,500", game.Text(Highscore16By9));
            Assert.Null(game.Text("MainCanvas/Highscore/viewDefault/text"));

            // A higher score animates the label. At 0.25 s it shows neither end value, by 0.55 s
            // it shows 3,000, and the preference is raised to 3000.
            Assets.Scripts.Events.Events.DispatchUpdateHighscore(3000);
            game.RunFor(0.25f);
            Assert.DoesNotContain(game.Text(Highscore16By9), new[] { "1,500", "3,000" });
            game.RunFor(0.3f);
            Assert.Equal("3,000", game.Text(Highscore16By9));
            Assert.Equal(3000, PlayerPrefs.GetInt("Highscore"));

            // A lower score is still displayed after its animation, but the stored highscore keeps
            // the higher 3000.
            Assets.Scripts.Events.Events.DispatchUpdateHighscore(2000);
            game.RunFor(0.6f);
            Assert.Equal("2,000", game.Text(Highscore16By9));
            Assert.Equal(3000, PlayerPrefs.GetInt("Highscore"));
        }
    }
}
