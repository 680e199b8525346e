using UnityEngine;

namespace Assets.Dialogs.PaytableDialog.Scripts
{
    /// <summary>
    /// Represents a paytable payline
    /// </summary>
    public class PaytablePayline : MonoBehaviour
    {
        /// <summary>
        /// References used to lay out a payline's symbols and label in the paytable.
        /// </summary>
        public GameObject SymbolsContainer;
        public GameObject SymbolPrefab;
        public GameObject LabelPrefab;
    }
}
