using System;

namespace Assets.Scripts.ZG.Timer
{
    /// <summary>
    /// One countdown started by TimerManager.FireTimeTimer. It fires once, or once per interval
    /// when repeating, until Stop is called.
    /// </summary>
    public class Timer
    {
        private readonly float _seconds;
        private readonly Action<Timer> _onFire;
        private readonly bool _repeat;
        private float _remaining;

        internal Timer(float seconds, Action<Timer> onFire, bool repeat)
        {
            this._seconds = seconds;
            this._onFire = onFire;
            this._repeat = repeat;
            this._remaining = seconds;
        }

        internal bool IsStopped { get; private set; }

        /// <summary>
        /// A stopped timer never fires again.
        /// </summary>
        public void Stop()
        {
            this.IsStopped = true;
        }

        internal void Tick(float deltaTime)
        {
            if (this.IsStopped)
            {
                return;
            }

            this._remaining -= deltaTime;
            if (this._remaining > 0)
            {
                return;
            }

            // Marked before the callback, so a one-shot timer whose callback throws does not fire
            // again.
            if (this._repeat)
            {
                this._remaining += this._seconds;
            }
            else
            {
                this.IsStopped = true;
            }

            if (this._onFire != null)
            {
                this._onFire(this);
            }
        }
    }
}
