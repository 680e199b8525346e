/*
 * Builds the in-game admin tooling when the component starts: an optional local web server, an
 * admin panel with HIDE and ADMIN buttons on GameManager's main canvas, an on-screen FPS readout,
 * a recorder of Unity log messages, and a slot for a forced spin result. Start runs these steps in
 * a fixed order, and the main canvas must already exist by then. The HIDE button, the FPS
 * coroutine and GetCurrentFPS share the _showFPS flag and the frame counters. Other code forces
 * reel symbols through CheatSpinResult and checks HasSpinCheat before reading ReelSymbolCheat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common.Tools;
using Assets.Scripts.Infra;
using Assets.Scripts.WebServer;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
  public class AdminSettingsManager : MonoBehaviour
  {
    /// <summary>
    /// Number of FPS recalculations per second, so GetCurrentFPS averages over windows of 1 / 2.0 =
    /// 0.5 seconds.
    /// </summary>
    private const double FPSUpdateRate = 2.0;

    public GameObject AdminPanelPrefab;
    public GameObject WebServerPrefab;

    private Button _hideAdmin;
    private Button _adminSwitch;

    private int _frameCount;
    private double _deltaTime;
    private double _fps;

    /// <summary>
    /// Cleared for four seconds by the HIDE button, so the FPS text renders empty while the admin
    /// buttons are hidden.
    /// </summary>
    private bool _showFPS = true;

    public List<ConsoleLogMessage> ConsoleLogs;

    /// <summary>
    /// Forced reel symbols; null means no cheat, and HasSpinCheat only accepts a list of exactly
    /// three.
    /// </summary>
    public List<String> ReelSymbolCheat;

    #region PrivateFields

    private ServerBehaviour _webServer;
    private GameObject _adminPanel;

    #endregion

    #region PublicProperties

    public ServerBehaviour WebServer
    {
      get { return _webServer; }
    }

    public GameObject AdminPanel
    {
      get { return _adminPanel; }
    }

    #endregion

    #region PublicMethods

    protected void Start()
    {
      InitWebServer();
      GenerateAdminPanel();
      GenerateFPSCounter();
      InitConsoleLogRecorder();
      ResetSpinCheatResult();
    }

    #endregion

    #region PrivateMethods

    private void InitWebServer()
    {
      // Without a connection no server is created, so WebServer stays null for the lifetime of the
      // component.
      if (!NetworkConnection.CheckConnection())
      {
        return;
      }

      var webServer = Instantiate(WebServerPrefab);
      _webServer = webServer.GetComponent<ServerBehaviour>();
      _webServer.StartServer();
    }

    /// <summary>
    /// Generate Admin Panel
    /// </summary>
    private void GenerateAdminPanel()
    {
      _adminPanel = Instantiate(AdminPanelPrefab);
      _adminPanel.transform.SetParent(GameManager.Instance.MainCanvas.transform, false);

      _hideAdmin = AdvancedLayout.Instance.CreateButtonObject("HIDE", () =>
      {
        _hideAdmin.gameObject.SetActive(false);
        _adminSwitch.gameObject.SetActive(false);
        _showFPS = false;

        // After four seconds the timer restores both buttons and the FPS text.
        var hideTimer = UnityTimer.CreateTimer(() =>
        {
          _hideAdmin.gameObject.SetActive(true);
          _adminSwitch.gameObject.SetActive(true);
          _showFPS = true;
        }, new TimeSpan(0, 0, 0, 4));
        hideTimer.StartTimer();
      }, GameManager.Instance.MainCanvas.gameObject,
        false);

      var hideAdminRect = _hideAdmin.GetComponent<RectTransform>();
      hideAdminRect.sizeDelta = new Vector2(100f, 40f);
      hideAdminRect.anchoredPosition = new Vector2(340f, 100);

      _adminSwitch = AdvancedLayout.Instance.CreateButtonObject("ADMIN", () =>
      {
        // Opening the panel stops the SyncManager timer and closing it restarts it, so syncing is
        // paused while the panel is visible.
        _adminPanel.SetActive(!_adminPanel.activeSelf);
        if (_adminPanel.activeSelf)
        {
          GenericSingleton<SyncManager>.Instance.StopTimer();
        }
        else
        {
          GenericSingleton<SyncManager>.Instance.StartTimer();
        }

      }, GameManager.Instance.MainCanvas.gameObject,
        false);

      var adminSwitchRect = _adminSwitch.GetComponent<RectTransform>();
      adminSwitchRect.anchoredPosition = new Vector2(340f, 0);
    }

    /// <summary>
    /// Generate FPS Counter
    /// </summary>
    private void GenerateFPSCounter()
    {
      var fpsText = AdvancedLayout.Instance.CreateTextObject("FPS Counter", GameManager.Instance.MainCanvas.gameObject);

      var fpsTextRect = fpsText.GetComponent<RectTransform>();
      fpsTextRect.anchoredPosition = new Vector2(-340f, -210f);

      StartCoroutine(ShowFPS(fpsText));
    }

    /// <summary>
    /// Init console log recorder
    /// </summary>
    private void InitConsoleLogRecorder()
    {
      ConsoleLogs = new List<ConsoleLogMessage>();
      // Every message Unity logs from here on is appended; nothing in this class clears the list.
      Application.logMessageReceived += HandleConsoleLogMessage;
    }

    private void HandleConsoleLogMessage(string message, string stackTrace, LogType type)
    {
      ConsoleLogs.Add(new ConsoleLogMessage(message, stackTrace, type));
    }

    private double GetCurrentFPS()
    {
      _frameCount++;
      _deltaTime += Time.deltaTime;

      // Example: 31 frames over 0.52 s exceeds the 0.5 s window, giving 31 / 0.52 ≈ 59.6 FPS;
      // subtracting 0.5 rather than zeroing carries the extra 0.02 s into the next window. Between
      // windows the last computed value is returned.
      if (_deltaTime > 1 / FPSUpdateRate)
      {
        _fps = _frameCount / _deltaTime;
        _frameCount = 0;
        _deltaTime -= 1 / FPSUpdateRate;
      }

      return _fps;
    }

    private IEnumerator ShowFPS(Text fpsTextObject)
    {
      while (true)
      {
        // Truncated to an integer, so 34.9 shows as 34 and is coloured yellow.
        var fps = (int)GetCurrentFPS();

        fpsTextObject.text = string.Empty;
        if (_showFPS) { fpsTextObject.text = "FPS: " + fps; }

        fpsTextObject.color = Color.green;
        // 60 / 2 + 5 is integer arithmetic, so text turns yellow below 35 and red overrides it
        // below 25; otherwise it stays green.
        if (fps < 60 / 2 + 5)
        {
          fpsTextObject.color = Color.yellow;
        }

        if (fps < 25)
        {
          fpsTextObject.color = Color.red;
        }

        // Resumes once per frame, so each GetCurrentFPS call counts exactly one frame.
        yield return new WaitForEndOfFrame();
      }
    }

    /// <summary>
    /// Reset Cheating
    /// </summary>
    public void ResetSpinCheatResult()
    {
      ReelSymbolCheat = null;
    }

    /// <summary>
    /// Cheat Spin Board
    /// </summary>
    /// <param name="reelSymbols">Get Reel Symbols</param>
    public void CheatSpinResult(List<string> reelSymbols)
    {
      ReelSymbolCheat = reelSymbols;
    }

    /// <summary>
    /// Has Spin Cheat
    /// </summary>
    public bool HasSpinCheat()
    {
      // A list of any length other than three, including an empty one, counts as no cheat.
      return ReelSymbolCheat != null && ReelSymbolCheat.Count == 3;
    }

    #endregion
  }
}
