/*
 * Raises OnApplicationActivated each time the application regains focus, but skips the first focus
 * gain, which Unity reports when the application starts.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Events
{
    public class UnityEventDispatcher : MonoBehaviour
    {
        // Delegates
        public event Action OnApplicationActivated;

        // Non Public
        private bool _firstFocus = true;

        /// <summary>
        /// Loss of focus is ignored.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                if (_firstFocus)
                {
                    _firstFocus = false;
                    return;
                }
                if (OnApplicationActivated != null)
                {
                    OnApplicationActivated();
                }
            }
        }
    }
}
