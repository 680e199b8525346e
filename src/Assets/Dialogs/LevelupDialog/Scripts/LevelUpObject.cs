/*
 * Holds the level and bonus labels that the level-up dialog fills in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Dialogs.LevelupDialog.Scripts
{
    public class LevelUpObject : MonoBehaviour
    {
        public Text Level;
        public Text BonusAmount;
    }
}
