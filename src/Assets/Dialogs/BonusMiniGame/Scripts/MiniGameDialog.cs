/*
 * Runs the daily pick-a-prize game. Start builds a hidden pool with one entry per button:
 * configured prizes first, then -1 for collect slots. Buttons are not tied to fixed entries; each
 * click draws a random entry that is still in the pool. Every click removes one entry and disables
 * one button, so the pool size always matches the number of interactable buttons. ShowRemaining
 * reveals everything still hidden, saves the total as the next daily bonus, opens the
 * tomorrow-bonus dialog and dismisses this one a second later.
 */
using System.Collections.Generic;
using Assets.Dialogs.TomorrowBonusDialog.Scripts;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Extensions;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using BRIRENEX.Common.Tasks.Timeout;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.BonusMiniGame.Scripts
{
    /// <summary>
    /// Pick-a-prize grid: each button hides a prize or a collect slot (-1). Picking a collect slot,
    /// or the last prize when no collect slot is left, ends the game, and the running total becomes
    /// tomorrow's daily bonus.
    /// </summary>
    public class MiniGameDialog : BaseDialog
    {
        public Text TotalBonusValueText;
        public GameObject CollectSymbol;
        public Button[] Items;
        /// <summary>
        /// Running sum of the prizes picked so far, and the value ShowRemaining stores as
        /// NextDailyBonusAmount.
        /// </summary>
        private int _totalWon;
        /// <summary>
        /// True until the first pick, which is drawn only from real prizes, so that pick always
        /// wins something.
        /// </summary>
        private bool _isFirstClick = true;
        /// <summary>
        /// Entries not yet revealed, where -1 marks a collect slot. For example, 4 buttons and 2
        /// configured prizes [100, 500] give [100, 500, -1, -1].
        /// </summary>
        private List<int> _prizeList = new List<int>();

        protected void Start()
        {
            AddTotalWon(0);
            var bonusData = GenericSingleton<GameProperties>.Instance.GameData.Bonus;
            for (var i = 0; i < Items.Length; i++)
            {
                // When DailyBonusPrizeCount exceeds the number of buttons, the extra configured
                // prizes are ignored.
                if (i < bonusData.DailyBonusPrizeCount)
                {
                    _prizeList.Add(bonusData.DailyBonusPrizeList[i]);
                }
                else
                {
                    _prizeList.Add(-1);
                }
            }

            for (var i = 0; i < Items.Length; i++)
            {
                // The copy made inside the loop gives each listener its own button instead of the
                // last one.
                var cur = Items[i];
                cur.SetText(string.Empty);
                cur.onClick.AddListener(() => OnItemClick(cur));
            }

            GenericSingleton<AnalyticsManager>.Instance.SendEvent("Show Pick Prize Screen", 1f, true, false, null);
        }

        private void OnItemClick(Button btn)
        {
            btn.interactable = false;
            GameManager.Instance.Sound.PlaySound(SoundManager.SoundType.Gem1, SoundManager.SoundType.Gem2, SoundManager.SoundType.Gem3);
            if (_isFirstClick)
            {
                // Collect slots are filtered out for the first pick. In the [100, 500, -1, -1]
                // example, the first pick yields 100 or 500.
                var list = new List<int>();
                foreach (var item in _prizeList)
                {
                    if (item != -1)
                    {
                        list.Add(item);
                    }
                }
                var random = Random.Range(0, list.Count);
                AddTotalWon(list[random]);
                SetButtonText(btn, list[random]);
                // Remove drops the first equal entry, which is correct even when prizes repeat,
                // because equal entries are interchangeable.
                _prizeList.Remove(list[random]);
                _isFirstClick = false;
            }
            else
            {
                // From the second pick on, collect slots can be drawn. In the example after
                // picking 500, the pool [100, -1, -1] ends the game with probability two in three.
                var random = Random.Range(0, _prizeList.Count);
                var value = _prizeList[random];
                SetButtonText(btn, value);
                _prizeList.Remove(value);

                if (value == -1)
                {
                    // The revealed collect slot swaps its button for the shared CollectSymbol,
                    // moved to the button's position.
                    btn.gameObject.SetActive(false);

                    CollectSymbol.transform.position = btn.transform.position;
                    CollectSymbol.SetActive(true);

                    ShowRemaining();
                }
                else
                {
                    AddTotalWon(value);
                    // With a prize under every button there is no collect slot to end the game.
                    if (_prizeList.Count == 0)
                    {
                        ShowRemaining();
                    }
                }
            }
        }

        private void ShowRemaining()
        {
            // Only buttons still interactable are revealed, and their count equals
            // _prizeList.Count, so every draw finds an entry. Revealed items are greyed and their
            // leftover collect slots get grey copies of CollectSymbol.
            for (int i = 0; i < Items.Length; i++)
            {
                if (Items[i].interactable)
                {
                    Items[i].interactable = false;

                    var colorInfo = Items[i].colors;
                    colorInfo.disabledColor = new Color(0.3f, 0.3f, 0.3f);
                    Items[i].colors = colorInfo;

                    var random = Random.Range(0, _prizeList.Count);
                    var value = _prizeList[random];
                    SetButtonText(Items[i], value);
                    Items[i].SetTextColor(Color.white);
                    _prizeList.Remove(value);

                    if (value == -1)
                    {
                        var collectSymbol = Instantiate(CollectSymbol);
                        collectSymbol.transform.SetParent(gameObject.transform, false);
                        collectSymbol.GetComponent<Image>().color = colorInfo.disabledColor;
                        collectSymbol.transform.position = Items[i].gameObject.transform.position;
                        Items[i].gameObject.SetActive(false);
                    }
                }
            }

            // Set user data
            GenericSingleton<UserDataManager>.Instance.User.NextDailyBonusAmount = _totalWon;
            // The total is saved before the next dialog opens, so tomorrow's bonus survives even
            // if this dialog is closed early.
            GenericSingleton<UserDataManager>.Instance.Save();

            // Show tomorrow bonus dialog
            DialogManager.Instance.ShowNewDialog(new TomorrowBonusOpenDialogPayload(DialogPriority.Normal));

            // The one-second delay keeps the revealed grid on screen before dismissal. Every
            // button is already disabled, so no further clicks reach OnItemClick.
            var dismissTimer = UnityTimer.CreateTimer(() =>
            {
                DismissDialog();
            }, new System.TimeSpan(0, 0, 0, 1), false, false);
            dismissTimer.StartTimer();
        }

        private void AddTotalWon(int amount)
        {
            _totalWon += amount;
            TotalBonusValueText.text = StringFormatHelper.FormatComma(_totalWon);
        }

        private void SetButtonText(Button btn, int value)
        {
            // Collect slots keep the empty text set in Start; only their symbol shows.
            if (value != -1)
            {
                btn.SetText(StringFormatHelper.FormatComma(value));
            }
        }
    }
}
