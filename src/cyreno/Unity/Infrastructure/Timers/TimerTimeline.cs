/*
 * Tracks one phase of a timer: it counts its own progress in milliseconds from the deltaTime
 * passed to Update and raises Ended once that count reaches its duration. Start and Continue set
 * the starting progress and the reported start and end times, and raise Started or Continued. Stop
 * halts counting until the next Start or Continue.
 */
using System;
using UnityEngine;

namespace cyreno.Unity.Infrastructure.Timers {
	public class TimerTimeline {
		private const float MillisecondsInSecond = 1000f;

		private readonly string _id;
		private TimeSpan _duration;
		private float _lastedTime;
		private readonly float _targetLastedTime;
		private bool _ended;
		private bool _started;
		private DateTime _startedAt;
		private DateTime _endsAt;

		public event EventHandler<TimelineEndedEventArgs> Ended;
		public event EventHandler<TimelineStartedEventArgs> Started;
		public event EventHandler<TimelineContinuedEventArgs> Continued;

		public TimerTimeline(string timelineId, TimeSpan duration) {
			if (string.IsNullOrEmpty(timelineId)) {
				throw new ArgumentNullException("timelineId");
			}
			_id = timelineId;
			_duration = duration;
			_lastedTime = 0f;
			// Fixed at construction; Update compares progress against this, not against EndsAt, so
			// the end depends only on the frame time fed in.
			_targetLastedTime = (float)_duration.TotalMilliseconds;
			_ended = false;
		}

		private void OnEnded(float spareLast) {
			EventHandler<TimelineEndedEventArgs> handler = Ended;
			if (handler == null) return;
			handler(this, new TimelineEndedEventArgs(Id, spareLast, _startedAt));
		}

		private void OnStarted(float offset) {
			EventHandler<TimelineStartedEventArgs> handler = Started;
			if (handler == null) return;
			handler(this, new TimelineStartedEventArgs(Id, offset, _startedAt));
		}

		private void OnContinued(float offset) {
			EventHandler<TimelineContinuedEventArgs> handler = Continued;
			if (handler == null) return;
			handler(this, new TimelineContinuedEventArgs(Id, offset, _startedAt));
		}

		public void Start(DateTime startedAt, float offsetMilliseconds = 0) {
			if (_started) {
				throw new InvalidOperationException(string.Format("Can't start {0} timer timeline. It's already started", _id));
			}
			_startedAt = startedAt;
			// Example: duration 2000 ms and offset 500 give an end 1500 ms after startedAt, and
			// progress starts at 500, so Update ends the phase after 1500 ms more of frames.
			_endsAt = _startedAt + TimeSpan.FromMilliseconds(DurationMilliseconds - offsetMilliseconds);
			_ended = false;
			_lastedTime = offsetMilliseconds;
			OnStarted(_lastedTime);
		}

		public void Continue(float offsetMilliseconds) {
			if (_started) {
				throw new InvalidOperationException(string.Format("Can't continue {0} timer timeline. It's already started", _id));
			}
			_ended = false;
			// The start is moved back by the offset so EndsAt is the full duration after it:
			// offset 1500 on a 2000 ms phase ends 500 ms from now.
			_startedAt = DateTime.Now - TimeSpan.FromMilliseconds(offsetMilliseconds);
			_endsAt = _startedAt + _duration;
			_lastedTime = offsetMilliseconds;
			OnContinued(_lastedTime);
		}

		public void Stop() {
			// Being marked ended makes Update ignore the phase.
			_ended = true;
			_started = false;
			_lastedTime = 0;
		}

		public void Update(float deltaTime) {
			if (_ended) {
				return;
			}
			float elapsedMilliseconds = deltaTime * MillisecondsInSecond;
			_lastedTime += elapsedMilliseconds;
			if (_lastedTime >= _targetLastedTime) {
				// Reset comes before raising Ended because in a one-phase ring the handler
				// restarts this same instance, and setting _ended afterwards would leave it
				// stopped; SpareLast is always 0 here, so any overshoot past the duration is
				// dropped.
				_ended = true;
				_started = false;
				_lastedTime = 0;
				OnEnded(0f);
			}
		}

		public TimeSpan Duration {
			get { return _duration; }
		}

		public DateTime StartedAt {
			get { return _startedAt; }
		}

		public DateTime EndsAt {
			get { return _endsAt; }
		}

		public float DurationMilliseconds {
			get { return (float)_duration.TotalMilliseconds; }
		}

		public float AlreadyLastsMilliseconds {
			get { return _lastedTime; }
		}

		public float LeftToLastMilliseconds {
			get { return DurationMilliseconds - AlreadyLastsMilliseconds; }
		}

		public string Id {
			get { return _id; }
		}
	}
}
