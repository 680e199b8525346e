/*
 * Fills the paytable's numbered labels with win amounts scaled to the current bet. Each child Text
 * whose name parses as an integer n above zero shows entry n-1 of the machine's
 * WinCombinationList, multiplied by the bet in credits.
 */
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using Assets.Scripts.Infra;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.PaytableDialog.Scripts
{
    public class PaytableDialog : BaseDialog
    {
        private void Start()
        {
            Text[] texts = GetComponentsInChildren<Text>();
            var currentMachine = GenericSingleton<MachinesManager>.Instance.CurrentMachine;
            var creditsPerBet = UserDataManager.Instance.CurrentBet/currentMachine.CreditValue;

            foreach (var text in texts)
            {
                int n;
                if (int.TryParse(text.name, out n))
                {
                    if (n == 0)
                    {
                        continue;
                    }
                    // For example, a bet of 1000 with a credit value of 10 gives 100 credits per
                    // bet. A label named "3" whose entry has WinAmount 5 then gets 500 before
                    // short formatting.
                    var winAmount = currentMachine.WinCombinationList[n - 1].WinAmount*creditsPerBet;
                    text.text = StringFormatHelper.FormatShortMoney(winAmount);
                }
            }
        }

        public override bool IsDismissible()
        {
            return true;
        }
    }
}
