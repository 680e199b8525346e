/*
 * Carries whether an auto-spin toggle is on or off to event handlers; the state is fixed when the
 * object is built.
 */
using System;

namespace Assets.Scripts.Events
{
    public class OnAutoSpinPressEventArgs : EventArgs
    {
        public OnAutoSpinPressEventArgs(bool active)
        {
            IsActive = active;
        }

        public bool IsActive { get; private set; }
    }
}
