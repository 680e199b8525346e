/*
 * Runs a repeating cycle of timed phases. The constructor links the given TimerTimeline objects
 * into a ring in the order given and forwards their started, ended and continued events as its
 * own. Update passes frame time to the current phase. When that phase reports its end, the timer
 * moves to the next node, wrapping from the last back to the first, and starts it. The wall-clock
 * start time recorded on the first begin is what ContinueTimer measures against to find the phase
 * and position to resume at.
 */
using System;
using UnityEngine;

namespace cyreno.Unity.Infrastructure.Timers {
	public class TimelinedTimer {
		public enum TimerState {
			Stoped,
			Started,
			Suspended
		}

		public event EventHandler<TimelineEndedEventArgs> TimelineEnded;
		public event EventHandler<TimelineStartedEventArgs> TimelineStarted;
		public event EventHandler<TimelineContinuedEventArgs> TimelineContinued;

		private readonly TimerTimelineTree _timelinesTree;
		private TimerTimeline _currentTimeline;
		private TimerTimelineNode _currentTimelineNode;
		private TimerState _state;
		/// <summary>
		/// Set once, on the first BeginTimer or BeginFromTimeline; _wasStarted is never cleared, so
		/// a begin after StopTimer reuses this time.
		/// </summary>
		private DateTime _timerStartTime;
		private bool _wasStarted;

		public TimelinedTimer(System.Collections.Generic.IEnumerable<TimerTimeline> timelines) {
			if (timelines == null) {
				throw new ArgumentNullException("timelines");
			}
			_timelinesTree = new TimerTimelineTree();
			_state = TimerState.Stoped;
			// Removing each handler before adding it keeps one subscription per timeline even if
			// the same instance appears twice, though that instance still gets two nodes in the
			// ring.
			foreach (TimerTimeline timeline in timelines) {
				timeline.Started -= OnTimelineStarted;
				timeline.Started += OnTimelineStarted;
				timeline.Ended -= OnTimelineEnded;
				timeline.Ended += OnTimelineEnded;
				timeline.Continued -= OnTimelineContinued;
				timeline.Continued += OnTimelineContinued;
				_timelinesTree.AddTimeline(timeline);
			}
		}

		private void OnTimelineEnded(TimelineEndedEventArgs e) {
			EventHandler<TimelineEndedEventArgs> handler = TimelineEnded;
			if (handler == null) return;
			handler(this, e);
		}

		private void OnTimelineStarted(TimelineStartedEventArgs e) {
			EventHandler<TimelineStartedEventArgs> handler = TimelineStarted;
			if (handler == null) return;
			handler(this, e);
		}

		private void OnTimelineContinued(TimelineContinuedEventArgs e) {
			EventHandler<TimelineContinuedEventArgs> handler = TimelineContinued;
			if (handler == null) return;
			handler(this, e);
		}

		public TimerState State {
			get { return _state; }
		}

		/// <summary>
		/// Subscribers hear of the end before the advance, and the next phase starts now with the
		/// ended phase's SpareLast as offset; this runs inside the ended phase's Update call.
		/// </summary>
		private void OnTimelineEnded(object sender, TimelineEndedEventArgs e) {
			OnTimelineEnded(e);
			GoToNextTimeline();
			_currentTimeline.Start(DateTime.Now, e.SpareLast);
		}

		private void OnTimelineStarted(object sender, TimelineStartedEventArgs e) {
			OnTimelineStarted(e);
		}

		private void OnTimelineContinued(object sender, TimelineContinuedEventArgs e) {
			OnTimelineContinued(e);
		}

		private void GoToNextTimeline() {
			_currentTimelineNode = _currentTimelineNode.Next;
			_currentTimeline = _currentTimelineNode.Value;
		}

		private void ResetToFirstTimeline() {
			_currentTimelineNode = _timelinesTree.FirstNode;
			_currentTimeline = _currentTimelineNode.Value;
		}

		private void SetToTimeline(TimerTimelineNode node) {
			_currentTimelineNode = node;
			_currentTimeline = _currentTimelineNode.Value;
		}

		public void BeginTimer() {
			if (_state == TimerState.Started) {
				throw new InvalidOperationException("The timer already started");
			}
			if (_state == TimerState.Suspended) {
				throw new InvalidOperationException("Can't start timer. It is in suspended state. You should continue it");
			}
			_state = TimerState.Started;
			ResetToFirstTimeline();
			if (!_wasStarted) {
				_timerStartTime = DateTime.Now;
				_wasStarted = true;
			}
			_currentTimeline.Start(_timerStartTime);
		}

		public void BeginFromTimeline(string timelineId, float offset = 0) {
			if (string.IsNullOrEmpty(timelineId)) {
				throw new ArgumentNullException("timelineId");
			}
			if (offset < 0) {
				throw new Exception("Timeline offset can't be less than 0");
			}
			if (_state == TimerState.Started) {
				throw new InvalidOperationException("The timer already started");
			}
			if (_state == TimerState.Suspended) {
				throw new InvalidOperationException("Can't start timer. It is in suspended state. You should continue it");
			}
			TimerTimelineNode node = _timelinesTree.FindById(timelineId);
			if (node == null) {
				throw new InvalidOperationException(string.Format("Can't fint {0} timeline", timelineId));
			}
			_state = TimerState.Started;
			SetToTimeline(node);
			// ContinueTimer walks the elapsed time from the first phase, so the phases before this
			// one count as elapsed too.
			float before = 0;
			// Example: phases A 1000 ms, B 2000 ms and C 500 ms, beginning at C with offset 300:
			// before is 3000, the start time is set 3300 ms back, and C starts at that time plus
			// 3000 with 300 ms already lasted.
			for (TimerTimelineNode current = _timelinesTree.FirstNode; current != node; current = current.Next) {
				before += current.Value.DurationMilliseconds;
			}
			if (!_wasStarted) {
				_timerStartTime = DateTime.Now - TimeSpan.FromMilliseconds(before + offset);
				_wasStarted = true;
			}
			_currentTimeline.Start(_timerStartTime + TimeSpan.FromMilliseconds(before), offset);
		}

		public void StopTimer() {
			if (_state != TimerState.Started) {
				throw new InvalidOperationException("The timer is not started");
			}
			if (_currentTimeline == null) {
				throw new InvalidOperationException("Can't stop timer. Timeline not initialized");
			}
			_currentTimeline.Stop();
			_state = TimerState.Stoped;
		}

		public void SuspendTimer() {
			if (_state == TimerState.Suspended) {
				throw new InvalidOperationException("The timer already suspended");
			}
			if (_currentTimeline == null) {
				throw new InvalidOperationException("Can't suspend timer. Timeline not initialized");
			}
			// Unlike StopTimer, this also accepts the Stoped state, as long as some phase has been
			// set.
			_currentTimeline.Stop();
			_state = TimerState.Suspended;
			// ContinueTimer walks the ring from the first phase, so the position has to begin
			// there, stopped like the phase it leaves.
			ResetToFirstTimeline();
			_currentTimeline.Stop();
		}

		public void ContinueTimer() {
			if (_state != TimerState.Suspended) {
				throw new InvalidOperationException("Can't continue timer. It is not suspended");
			}
			if (_currentTimeline == null) {
				throw new InvalidOperationException("Can't continue timer. Timeline not initialized");
			}
			// Wall time since the recorded start, including time spent suspended, so the phase
			// reached is where the cycle would be had it kept running.
			double leftLasted = (DateTime.Now - _timerStartTime).TotalMilliseconds;
			ResetToFirstTimeline();
			// Example with A 1000 ms, B 2000 ms and 2500 ms elapsed: A leaves 1500, so the walk
			// moves to B; B leaves -500, so it stops on B. With 3500 elapsed it wraps back to A
			// and stops there at -500. A result of exactly 0 stops on that phase.
			while (leftLasted > 0) {
				leftLasted -= _currentTimeline.DurationMilliseconds;
				if (leftLasted > 0) {
					GoToNextTimeline();
				}
			}
			_state = TimerState.Started;
			// This is how far into the phase the timer is: for B above, 2000 - 500 = 1500 ms; in
			// the wrapped case on A, 1000 - 500 = 500 ms.
			float spare = _currentTimeline.DurationMilliseconds - Mathf.Abs((float)leftLasted);
			_currentTimeline.Continue(spare);
		}

		/// <summary>
		/// deltaTime is in seconds, because TimerTimeline multiplies it by 1000; before any begin
		/// there is no current phase and nothing happens.
		/// </summary>
		public void Update(float deltaTime) {
			if (_currentTimeline == null) {
				return;
			}
			_currentTimeline.Update(deltaTime);
		}

		class TimerTimelineNode {
			private TimerTimeline _value;
			private TimerTimelineNode _next;

			public TimerTimelineNode(TimerTimeline value) {
				_value = value;
			}

			public void SetNextNode(TimerTimelineNode next) {
				_next = next;
			}

			public TimerTimeline Value {
				get { return _value; }
			}

			public TimerTimelineNode Next {
				get { return _next; }
				set {
					_next = value;
					SetNextNode(value);
				}
			}
		}

		class TimerTimelineTree {
			private TimerTimelineNode _first;
			private TimerTimelineNode _last;

			public TimerTimelineTree() { }

			/// <summary>
			/// The first node links to itself, and each later node goes after the last and links
			/// back to the first, so Next is never null and walking Next visits every node and
			/// returns.
			/// </summary>
			public void AddTimeline(TimerTimeline timeline) {
				if (_first == null && _last == null) {
					_first = new TimerTimelineNode(timeline);
					_last = _first;
					_first.Next = _first;
					return;
				}
				TimerTimelineNode current = new TimerTimelineNode(timeline);
				_last.Next = current;
				_last = current;
				_last.Next = _first;
			}

			/// <summary>
			/// The search stops on reaching a node whose Id equals the first node's Id, so with
			/// distinct ids each node is checked once and null means no match; an empty tree throws
			/// on FirstNode.Value.
			/// </summary>
			public TimerTimelineNode FindById(string id) {
				String orgId = FirstNode.Value.Id;
				if (orgId == id) {
					return FirstNode;
				}
				TimerTimelineNode current = FirstNode.Next;
				TimerTimelineNode searchResult = null;
				while (current.Value.Id != orgId) {
					if (current.Value.Id == id) {
						searchResult = current;
						break;
					}
					current = current.Next;
				}
				return searchResult;
			}

			public TimerTimelineNode FirstNode {
				get { return _first; }
			}

			public TimerTimelineNode LastNode {
				get { return _last; }
			}
		}
	}
}
