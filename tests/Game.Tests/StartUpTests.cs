/*
 * Checks start-up in two modes. Online, the game logs in, installs, logs in again and sets a
 * server time. Offline, it skips login and leaves the server time at DateTime.MinValue. In both,
 * the loader hides and the first machine opens. The offline run also checks CanvasElementScaler's
 * growth limit and a machine-data reload with a null symbol sprite, and the second test starts
 * with a DialogManager already in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Infra;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using UnityEngine;
using Xunit;

public class StartUpTests
{
    private const string BottomText = "MainCanvas/MainSceneObjectsHolder/BottomBar/BottomTextBar";

    [Fact]
    public void StartUpInstallsANewUserLogsInAndOpensTheFirstMachineOnlineOrOnLocalData()
    {
        using (GameTestHost game = GameTestHost.Start())
        {
            // Collects the index of each login log line. Exactly two are expected, one before the
            // install response and one after it.
            var logins = game.Log.Select((line, index) => new { line, index }).Where(entry => entry.line == "Login response received from server").Select(entry => entry.index).ToList();
            int install = game.Log.IndexOf("Install response received from server");
            Assert.True(logins.Count == 2 && logins[0] < install && install < logins[1], string.Join("\n", game.Log));
            Assert.NotEqual(DateTime.MinValue, NetworkConnection.CurrentServerTime);
            AssertFirstMachineOpen(game);
        }

        using (GameTestHost game = GameTestHost.Start(server: false, connected: false))
        {
            Assert.DoesNotContain("Login response received from server", game.Log);
            Assert.Equal(DateTime.MinValue, NetworkConnection.CurrentServerTime);
            AssertFirstMachineOpen(game);

            // A left pivot centred vertically: the right edge is at 1000 of 1280, 268 short of it
            // less the padding, which limits the growth to 1.268.
            CanvasElementScaler scaler = game.Find<CanvasElementScaler>();
            RectTransform element = (RectTransform)scaler.transform;
            element.anchorMin = Vector2.zero;
            element.anchoredPosition = Vector2.zero;
            element.sizeDelta = new Vector2(1000f, 300f);
            element.pivot = new Vector2(0f, 0.5f);
            scaler.TopBar.sizeDelta = new Vector2(1280f, 100f);
            // Applies the scale at once, so the limited growth can be read from localScale.x.
            scaler.ApplyScale();
            Assert.Equal(1.268f, element.localScale.x, 3);

            // The shared blank sprite failed to load: the machine's own "B" and "JP" come after it.
            MachinesManager machines = GenericSingleton<MachinesManager>.Instance;
            MachineData first = machines.Machines[0];
            List<Sprite> symbols = machines.MachineView[first.Id].Symbols;
            // Nulls the "#" entry in the first machine's sprite list before reloading, so
            // UpdateMachinesData runs with a null sprite.
            symbols[symbols.FindIndex(sprite => sprite.name == "#")] = null;
            machines.UpdateMachinesData(GenericSingleton<GameProperties>.Instance.GameData);
            // The machine must survive the reload and still resolve JP to its sprite.
            Assert.Contains(first, machines.Machines);
            Assert.Equal("JP", machines.MachineView[first.Id].GetSymbolSprite("JP").name);
        }
    }

    [Fact]
    public void ADialogManagerPlacedInTheSceneShowsTheStartingDialog()
    {
        using (GameTestHost game = GameTestHost.Start(prepare: () =>
        {
            // The manager is created in prepare, before start, with a RectTransform. The starting
            // dialog must still be displayed within 0.5 s.
            GameObject placed = new GameObject("DialogManager");
            placed.AddComponent<RectTransform>();
            placed.AddComponent<DialogManager>();
        }))
        {
            game.RunFor(0.5f);
            Assert.True(DialogManager.Instance.IsDisplayingDialog());
        }
    }

    private static void AssertFirstMachineOpen(GameTestHost game)
    {
        // Shared check: the loader is hidden, the main objects are shown, Machines[0] is current
        // with its name in the bottom bar, and the initial flow was logged.
        MachinesManager machines = GenericSingleton<MachinesManager>.Instance;
        Assert.False(game.GameManager.LoaderCanvas.activeSelf);
        Assert.True(game.GameManager.MainSceneObjectsHolder.activeSelf);
        Assert.Same(machines.Machines[0], machines.CurrentMachine);
        Assert.Equal(machines.CurrentMachine.Name, game.Text(BottomText));
        Assert.True(game.Logged("Initial flow started"));
    }
}
