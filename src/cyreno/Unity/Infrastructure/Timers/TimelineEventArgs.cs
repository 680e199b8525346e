using System;

namespace cyreno.Unity.Infrastructure.Timers
{
    /// <summary>
    /// Which timeline raised the event and when its phase began.
    /// </summary>
    public abstract class TimelineEventArgs : EventArgs
    {
        protected TimelineEventArgs(string timelineId, DateTime startedAt)
        {
            TimelineId = timelineId;
            StartedAt = startedAt;
        }

        public string TimelineId { get; private set; }

        public DateTime StartedAt { get; private set; }
    }

    public class TimelineStartedEventArgs : TimelineEventArgs
    {
        public TimelineStartedEventArgs(string timelineId, float offset, DateTime startedAt)
            : base(timelineId, startedAt)
        {
            Offset = offset;
        }

        /// <summary>
        /// Milliseconds of the phase already behind it when it started.
        /// </summary>
        public float Offset { get; private set; }
    }

    public class TimelineContinuedEventArgs : TimelineEventArgs
    {
        public TimelineContinuedEventArgs(string timelineId, float offset, DateTime startedAt)
            : base(timelineId, startedAt)
        {
            Offset = offset;
        }

        /// <summary>
        /// Milliseconds of the phase already behind it when it continued.
        /// </summary>
        public float Offset { get; private set; }
    }

    public class TimelineEndedEventArgs : TimelineEventArgs
    {
        public TimelineEndedEventArgs(string timelineId, float spareLast, DateTime startedAt)
            : base(timelineId, startedAt)
        {
            SpareLast = spareLast;
        }

        /// <summary>
        /// Milliseconds that the next phase starts with (its start offset).
        /// </summary>
        public float SpareLast { get; private set; }
    }
}
