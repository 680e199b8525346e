/*
 * Holds the win text that TournamentWinDialog fills after instantiating the animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.TournamentWinDialog.Scripts
{
    public class TournamentWinObject : MonoBehaviour 
    {
        public Text WinText;
    }
}
