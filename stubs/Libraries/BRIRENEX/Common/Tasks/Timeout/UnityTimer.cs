// Working replacement of the BRIRENEX.Common (also known as TMS.Common) library, written from the
// callers: UnityTimer, a timer driven by the engine's frames. Each timer is a component on its own
// GameObject; its Update adds Time.deltaTime while running and calls the callback on the main
// thread once the interval has passed (again every interval when repeating). Destroying the
// GameObject ends that timer only.
using System;
using UnityEngine;

namespace BRIRENEX.Common.Tasks.Timeout
{
    public class UnityTimer : MonoBehaviour
    {
        public TimeSpan TimeInterval;

        private Action _timerCallback;
        private bool _isRepeating;
        private float _elapsedSeconds;
        private bool _isRunning;

        public static UnityTimer CreateTimer(Action timerCallback, TimeSpan timeSpan, bool isRepeating = false, bool autorun = true)
        {
            var timer = new GameObject("UnityTimer").AddComponent<UnityTimer>();
            timer._timerCallback = timerCallback;
            timer.TimeInterval = timeSpan;
            timer._isRepeating = isRepeating;
            if (autorun)
            {
                timer.StartTimer();
            }
            return timer;
        }

        /// <summary>
        /// Starts the full interval; does nothing while the timer is already running.
        /// </summary>
        public void StartTimer()
        {
            if (this._isRunning)
            {
                return;
            }
            this._elapsedSeconds = 0f;
            this._isRunning = true;
        }

        public void StopTimer()
        {
            this._isRunning = false;
        }

        protected void Update()
        {
            if (!this._isRunning)
            {
                return;
            }
            this._elapsedSeconds += Time.deltaTime;
            if (this._elapsedSeconds < this.TimeInterval.TotalSeconds)
            {
                return;
            }
            this._elapsedSeconds = 0f;
            this._isRunning = this._isRepeating;
            this._timerCallback();
        }
    }
}
