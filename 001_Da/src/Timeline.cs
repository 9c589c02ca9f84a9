using System;
using Da.Controls;
using Da.Shared;
using UtilFs.Collections;

namespace Da
{
    /// <summary>
    /// The timeline of a partitioned dataset: one tree per data period (period root, synthetic
    /// groups, event leaves), the per-period event node lookups, and the list box that shows the
    /// tree. Compared by reference: it holds the list box's mutable state.
    /// </summary>
    [Serializable]
    public sealed class Timeline
    {
        public Guid id { get; }
        public TimelinePartitionScheme partitionScheme { get; }
        /// <summary>True once the timeline holds at least one event node.</summary>
        public bool hasTimelineEvents { get; }
        /// <summary>The largest push or pull of any node, in minutes; scales the bars.</summary>
        public int maxPushPullSize { get; }
        /// <summary>The root node of each data period, in period order.</summary>
        public TypedIndexArray<TimelineNode> periodNodes { get; }
        /// <summary>
        /// Every node, at its id. Ids start at 0 and run on across the periods in list order, so
        /// a node's id is also its row in the list box.
        /// </summary>
        public TypedIndexArray<TimelineNode> nodes { get; }
        /// <summary>The first node id of each data period.</summary>
        public TypedIndexArray<int> firstNodeIdPerPeriod { get; }
        public TypedIndexArray<PeriodTimelineEventNodes> timelineEventNodesByPeriod { get; }
        public SuperListBoxController listBox { get; }

        public Timeline(Guid id, TimelinePartitionScheme partitionScheme, bool hasTimelineEvents, int maxPushPullSize,
            TypedIndexArray<TimelineNode> periodNodes, TypedIndexArray<TimelineNode> nodes, TypedIndexArray<int> firstNodeIdPerPeriod,
            TypedIndexArray<PeriodTimelineEventNodes> timelineEventNodesByPeriod, SuperListBoxController listBox)
        {
            this.id = id;
            this.partitionScheme = partitionScheme;
            this.hasTimelineEvents = hasTimelineEvents;
            this.maxPushPullSize = maxPushPullSize;
            this.periodNodes = periodNodes;
            this.nodes = nodes;
            this.firstNodeIdPerPeriod = firstNodeIdPerPeriod;
            this.timelineEventNodesByPeriod = timelineEventNodesByPeriod;
            this.listBox = listBox;
        }
    }

    /// <summary>
    /// The selected timeline node: the timeline, the node's list index (its id) and the instant
    /// (minutes from the planned start) the selection stands at.
    /// </summary>
    [Serializable]
    public readonly struct TimelineNodePtr : IEquatable<TimelineNodePtr>
    {
        public Timeline timeline { get; }
        public int listIndex { get; }
        public int ptrIdx { get; }

        public TimelineNodePtr(Timeline timeline, int listIndex, int ptrIdx)
        {
            this.timeline = timeline;
            this.listIndex = listIndex;
            this.ptrIdx = ptrIdx;
        }

        /// <summary>The node pointed at.</summary>
        public TimelineNode Node => timeline.nodes.rawArrayUnsafe[listIndex];

        // Other names the callers read the same fields under.
        public int ahf => listIndex;
        public int ahg => ptrIdx;

        public bool Equals(TimelineNodePtr other) =>
            ReferenceEquals(timeline, other.timeline) && listIndex == other.listIndex && ptrIdx == other.ptrIdx;

        public override bool Equals(object obj) => obj is TimelineNodePtr other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(timeline, listIndex, ptrIdx);
    }
}
