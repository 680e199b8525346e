using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.ZG.Timer
{
    /// <summary>
    /// Runs the timers on the frames: each Update counts every live timer down by Time.deltaTime.
    /// </summary>
    public class TimerManager : MonoBehaviour
    {
        private static TimerManager _instance;

        private readonly List<Timer> _timers = new List<Timer>();

        /// <summary>
        /// Uses a manager found in the scene, or else builds one on a new GameObject.
        /// </summary>
        public static TimerManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TimerManager>();
                    if (_instance == null)
                    {
                        _instance = new GameObject("TimerManager").AddComponent<TimerManager>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Calls onFire after the given seconds of frame time; with repeat, again every interval
        /// until the returned timer is stopped.
        /// </summary>
        public Timer FireTimeTimer(float seconds, Action<Timer> onFire, bool repeat = false)
        {
            var timer = new Timer(seconds, onFire, repeat);
            this._timers.Add(timer);
            return timer;
        }

        protected void Update()
        {
            // A copy, so callbacks may start or stop timers.
            foreach (var timer in this._timers.ToArray())
            {
                timer.Tick(Time.deltaTime);
            }
            this._timers.RemoveAll(timer => timer.IsStopped);
        }
    }
}
