using System;
using System.Collections.Generic;
using Da.Shared;

namespace Da
{
    /// <summary>
    /// What happened to one activity inside a progress partition.
    /// </summary>
    public enum TimelineSubEventType
    {
        Postponement,
        Stall,
        EarlyStart,
        EarlyFinish
    }

    /// <summary>
    /// Mutable totals gathered for one (activity, sub-event type) pair while the events of a
    /// partition are walked; projected into a TimelineSubEvent at the end.
    /// </summary>
    public sealed class TimelineSubEventAccumulator
    {
        /// <summary>Working time the activity was postponed, stalled or moved early by.</summary>
        public int amount;
        /// <summary>Critical push on the target finish.</summary>
        public int push;
        /// <summary>Critical pull on the target finish (a magnitude).</summary>
        public int pull;
        /// <summary>Spans (event times) in which the activity pushed or pulled, merged when contiguous.</summary>
        public List<(CoordinateInterval, PushPullType)> inducedIncrements;
        /// <summary>Instants (event times) at which the activity jumped.</summary>
        public List<(double, PushPullType)> localIncrements;

        public TimelineSubEventAccumulator(int amount, int push, int pull, List<(CoordinateInterval, PushPullType)> inducedIncrements, List<(double, PushPullType)> localIncrements)
        {
            this.amount = amount;
            this.push = push;
            this.pull = pull;
            this.inducedIncrements = inducedIncrements;
            this.localIncrements = localIncrements;
        }

        // Other names the projection reads the same fields under.
        public int postponed => amount;
        public int plus => push;
        public int minus => pull;
        public List<(double, PushPullType)> points => localIncrements;
        public List<(CoordinateInterval, PushPullType)> intervals => inducedIncrements;
    }

    /// <summary>
    /// One activity's part in a progress partition, as listed in the details panel: its text,
    /// its push/pull on the target finish and where on the partition's bar it acted.
    /// </summary>
    [Serializable]
    public sealed class TimelineSubEvent
    {
        public int activityId { get; }
        public TimelineSubEventType type { get; }
        public string description { get; }
        public PushPullSummary pushPull { get; }
        public PushPullSequence sequence { get; }

        public TimelineSubEvent(int activityId, TimelineSubEventType type, string description, PushPullSummary pushPull, PushPullSequence sequence)
        {
            this.activityId = activityId;
            this.type = type;
            this.description = description;
            this.pushPull = pushPull;
            this.sequence = sequence;
        }

        // Other names the callers read the same fields under.
        public int activityIdx => activityId;
        public TimelineSubEventType ahm => type;
        public PushPullSummary aho => pushPull;
    }
}
