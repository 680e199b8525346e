/*
 * Animates a counter from a start value to an end value and raises ResultUpdate with each new
 * displayed total. StartCounting stores the offset, picks an easing curve and counts an internal
 * value from 0 up to end minus start. Update advances a timer each frame, samples the curve and
 * publishes only increases. PlaySoundCycle keeps a sound timer whose minimum interval depends on
 * the duration.
 */
using cyreno.Unity.Infrastructure.Extensions;
using Assets.Scripts.Common.Tools;
using Assets.Scripts.Managers;
using ProtocolBuffers.Data;
using System;
using BRIRENEX.Common.EventArguments;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using BRIRENEX.Common.Helpers;

namespace Assets.Scripts
{
    public class CreditsCounter : MonoBehaviour
    {
        const float SoundMinTimeBase = 0.01f;

        /// <summary>
        /// Called as (elapsed seconds, 0, internal end value, total seconds), and the result is
        /// truncated to long.
        /// </summary>
        Func<float, long, long, float, float> _currentEasingFunc = EasingFunctions.EasingFuncByType[EasingFunctionType.Linear];

        event EventHandler<GenericEventArgs<long>> ResultUpdateEvent;

        long _resultValue;
        long _startValue;
        long _internalEndValue;
        float _totalTimeSecs;
        float _timer;
        float _soundTimer;
        float _soundMinTime = SoundMinTimeBase;
        bool _isWithSound;

        public event EventHandler<GenericEventArgs<long>> ResultUpdate
        {
            add
            {
                ResultUpdateEvent += value;
            }
            remove
            {
                ResultUpdateEvent -= value;
            }
        }
        public bool IsRunning { get; private set; }

        protected void OnDestroy()
        {
            ResultUpdateEvent = null;
        }

        /// <summary>
        /// Equal values are ignored. Listeners receive _startValue plus the internal value, so they
        /// see the absolute total rather than progress from zero.
        /// </summary>
        private long ResultValue
        {
            get
            {
                return _resultValue;
            }
            set
            {
                if (_resultValue == value)
                {
                    return;
                }
                _resultValue = value;
                if (ResultUpdateEvent == null)
                {
                    return;
                }
                ResultUpdateEvent(this, new GenericEventArgs<long>(_startValue + _resultValue));
            }
        }

        protected void Update()
        {
            if (!IsRunning)
            {
                return;
            }
            // With a zero duration the ratio is NaN or infinity; both fail the < 1 test, so the
            // counter jumps straight to the end.
            float timeRatio = _timer / _totalTimeSecs;
            long calculatedResult;
            if (timeRatio < 1)
            {
                calculatedResult = (long)_currentEasingFunc(_timer, 0, _internalEndValue, _totalTimeSecs);
            }
            else
            {
                calculatedResult = _internalEndValue;
                IsRunning = false;
                PlaySoundCycle();
            }
            // Only increases are published, so the shown total never moves backwards even if the
            // curve dips.
            if (calculatedResult > ResultValue)
            {
                ResultValue = calculatedResult;
                PlaySoundCycle();
            }
            // The timer advances after sampling, so the first frame samples time 0.
            _timer += Time.deltaTime;
        }

        public void StartCounting(long startValue, long endValue, float timeSecs, EasingFunctionType easingFunction = EasingFunctionType.Linear, bool isWithSound = true, SoundManager.SoundType soundType = SoundManager.SoundType.Counter)
        {
            _startValue = startValue;
            _totalTimeSecs = timeSecs;
            _currentEasingFunc = EasingFunctions.EasingFuncByType[easingFunction];
            _isWithSound = isWithSound;

            _timer = 0;
            // This runs after _startValue is set, so if the previous internal value was nonzero,
            // listeners are told the new start value.
            ResultValue = 0;
            _internalEndValue = endValue - startValue;

            // Milliseconds per counted unit. Example: 2 s for 10 units gives 2000 / 10 = 200,
            // which is above 50, so the duration becomes 10 * 0.05 = 0.5 s, capping the pace at 50
            // ms per unit.
            float currentSpeed = _totalTimeSecs * 1000 / _internalEndValue;

            if (currentSpeed > 50)
            {
                _totalTimeSecs = _internalEndValue * 0.05f;
            }

            // Durations of 1.5 s or more get a 0.03 s minimum sound interval, those from 0.995 s
            // get 0.01 s, and shorter ones get none.
            if (_totalTimeSecs >= 1.5f)
            {
                _soundMinTime = 0.03f;
            }
            else
                if (_totalTimeSecs >= 0.995f)
            {
                _soundMinTime = SoundMinTimeBase;
            }
            else
            {
                _soundMinTime = 0.00f;
            }

            _soundTimer = _soundMinTime;
            IsRunning = true;
            // A non-positive range stops at once with the end clamped to 0, so no counting events
            // follow.
            if (_internalEndValue<=0)
            {
                _internalEndValue = 0;
                IsRunning = false;
            }
        }

        /// <summary>
        /// Leaves ResultValue untouched and raises no event.
        /// </summary>
        public void Reset()
        {
            IsRunning = false;
            _startValue = 0;
            _internalEndValue = 0;
            _totalTimeSecs = 0;
            _timer = 0;
        }

        /// <summary>
        /// Restarts the sound timer once it reaches the minimum interval; otherwise the timer
        /// accumulates frame time.
        /// </summary>
        private void PlaySoundCycle()
        {
            if (_isWithSound)
            {
                if (_soundTimer >= _soundMinTime)
                {
                    _soundTimer = 0;
                }
                else
                {
                    _soundTimer += Time.deltaTime;
                }
            }
        }
    }
}
