/*
 * Drives the plus, minus and max-bet controls of the bet selector against the bet ladder held by
 * UserDataManager. Every change goes through ChangeBet, which saves the previous and new bet to
 * local settings, dispatches a bet-changed event and refreshes the view. UpdateBetView then works
 * out which buttons are usable from the current index and the user's credits. The Interactable
 * property lets callers disable both buttons at once, and Awake must wrap the serialized buttons
 * before either is used.
 */
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
  public class BetSelectionManager : MonoBehaviour
  {
    public Button ButtonPlus;
    public Button ButtonMinus;
    public Text MainSelectionText;

    private BetButton _minus;
    private BetButton _plus;
    private bool _interactable;

    /// <summary>
    /// Wraps a button so that its enabled state and its tint change together; the target graphic
    /// takes the disabled or normal colour from the button's colour block.
    /// </summary>
    public struct BetButton
    {
      private Button _buttonObject;

      public BetButton(Button buttonObj)
      {
        _buttonObject = buttonObj;
      }

      public void SetState(bool isInteractable)
      {
        _buttonObject.interactable = isInteractable;
        _buttonObject.targetGraphic.color = !isInteractable ? _buttonObject.colors.disabledColor : _buttonObject.colors.normalColor;
      }
    }

    public bool Interactable
    {
      get
      {
        return _interactable;
      }

      // Enabling does not simply turn both buttons on: each one is checked again against the
      // ladder limits and the user's credits.
      set
      {
        _interactable = value;
        if (_interactable)
        {
          _minus.SetState(IsDecrementable());
          _plus.SetState(IsIncrementable());
        }
        else
        {
          _minus.SetState(false);
          _plus.SetState(false);
        }
      }
    }

    protected void Awake()
    {
      _minus = new BetButton(ButtonMinus);
      _plus = new BetButton(ButtonPlus);
    }

    private bool IsDecrementable()
    {
      return GenericSingleton<UserDataManager>.Instance.CurrentBetIndex > 0;
    }

    /// <summary>
    /// Example: with five bet steps and CurrentBetIndex 4, raising is impossible; at index 2 it is
    /// allowed only while Credits is at least CurrentBet.
    /// </summary>
    private bool IsIncrementable()
    {
      var instance = GenericSingleton<UserDataManager>.Instance;
      var lastBetIndex = instance.BetSteps.Length - 1;

      if (instance.CurrentBetIndex == lastBetIndex)
      {
        return false;
      }

      return instance.User.Credits >= instance.CurrentBet;
    }

    public void IncrementBet()
    {
      LogMessage.Log(string.Format("{0}: IncrementBet click", name), LogMessage.LogType.Info);
      var index = GenericSingleton<UserDataManager>.Instance.CurrentBetIndex;
      var betSteps = GenericSingleton<UserDataManager>.Instance.BetSteps;

      // Already at the top step: no change, no sound and no analytics event.
      if (index == betSteps.Length - 1)
      {
        return;
      }
      index++;
      ChangeBet(index);
      OnButtonPress();
    }
    public void MaxBet()
    {
      LogMessage.Log(string.Format("{0}: IncrementBet click", name), LogMessage.LogType.Info);
      var index = GenericSingleton<UserDataManager>.Instance.CurrentBetIndex;
      var betSteps = GenericSingleton<UserDataManager>.Instance.BetSteps;

      if (index == betSteps.Length - 1)
      {
        return;
      }
      // Jumps straight to the last step, skipping the steps in between, and reports its own
      // analytics event.
      ChangeBet(betSteps.Length - 1);
      OnMaxBet();
    }

    public void DecrementBet()
    {
      LogMessage.Log(string.Format("{0}: DecrementBet click", name), LogMessage.LogType.Info);
      var index = GenericSingleton<UserDataManager>.Instance.CurrentBetIndex;

      // At the bottom step the click is ignored.
      if (index == 0)
      {
        return;
      }

      index--;
      ChangeBet(index);
      OnButtonPress();
    }

    public void UpdateBetView(int betIndex)
    {
      var betSteps = GenericSingleton<UserDataManager>.Instance.BetSteps;
      if (betSteps == null || betSteps.Length == 0)
      {
        LogMessage.Log("Could not update bet view, bet steps not initialized", LogMessage.LogType.Error);
        return;
      }

      // Button states are refreshed before the range check, so they are updated even when the
      // index is rejected.
      _minus.SetState(IsDecrementable());
      _plus.SetState(IsIncrementable());

      // An out-of-range index falls back to showing the amount of the first bet step.
      if (betIndex > betSteps.Length - 1)
      {
        LogMessage.Log(string.Format("Could not update bet view, index [{0}] is out of range [Max={1}]", betIndex, betSteps.Length), LogMessage.LogType.Error);
        MainSelectionText.text = StringFormatHelper.FormatMoneyOverThreshold(betSteps[0]);
        return;
      }

      MainSelectionText.text = StringFormatHelper.FormatMoneyOverThreshold(betSteps[betIndex]);
    }

    private void ChangeBet(int betIndex)
    {
      var localData = GenericSingleton<LocalSettingsManager>.Instance.LocalData;
      // CurrentBet is read before and after the index is set, so the saved previous and current
      // values bracket the change; the settings are saved before the event is dispatched.
      localData.UserPreviousBet =
        GenericSingleton<UserDataManager>.Instance.CurrentBet;
      GenericSingleton<UserDataManager>.Instance.CurrentBetIndex = betIndex;
      localData.UserCurrentSavedBet =
        GenericSingleton<UserDataManager>.Instance.CurrentBet;
      GenericSingleton<LocalSettingsManager>.Instance.Save();
      Events.Events.DispatchBetChanged(GenericSingleton<UserDataManager>.Instance.CurrentBet);
      UpdateBetView(betIndex);
    }

    private void OnButtonPress()
    {
      GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.BetChange);
      GenericSingleton<Analytics.AnalyticsManager>.Instance.SendEvent("ChangedBet", 1f);
    }
    private void OnMaxBet()
    {
      GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.BetChange);
      GenericSingleton<Analytics.AnalyticsManager>.Instance.SendEvent("ChangedBetMax", 1f);
    }
  }
}
