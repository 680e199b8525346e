/*
 * Holds the text label that the jackpot dialog fills with the win.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.JackpotWinDialog.Scripts
{
    public class JackpotWinObject : MonoBehaviour 
    {
        public Text WinText;

    }
}
