using System;

namespace Da
{
    // The payloads of the TimelineNodeType cases. TimelineNodeType compares, equates and hashes
    // them through the F# generic intrinsics, so each is equal, ordered and hashed by value,
    // field by field in declaration order (StructuralRecord).

    /// <summary>
    /// Payload of a TimelinePeriod node: the data period's start and finish.
    /// </summary>
    [Serializable]
    public sealed class PeriodRecord<TStart, TFinish>(TStart periodStartDate, TFinish periodFinishDate) : StructuralRecord
    {
        public TStart periodStartDate { get; } = periodStartDate;
        public TFinish periodFinishDate { get; } = periodFinishDate;
        protected override object[] Fields => [periodStartDate, periodFinishDate];

        public override string ToString() => $"{periodStartDate} - {periodFinishDate}";
    }

    /// <summary>
    /// Payload of a NodeGroup node: how many timeline events sit below the group.
    /// </summary>
    [Serializable]
    public sealed class GroupRecord<TCount>(TCount numTimelineEventDescendents) : StructuralRecord
    {
        public TCount numTimelineEventDescendents { get; } = numTimelineEventDescendents;
        protected override object[] Fields => [numTimelineEventDescendents];

        public override string ToString() => $"{numTimelineEventDescendents} events";
    }

    /// <summary>
    /// Payload of a TimelineEvent node: the index of its partition among the period's partitions
    /// (which is also its index among the period's event nodes), and whether the node can be
    /// selected when stepping through the timeline.
    /// </summary>
    [Serializable]
    public sealed class EventRecord<TIdx, TFlag>(TIdx eventIdx, TFlag isSelectable) : StructuralRecord
    {
        public TIdx eventIdx { get; } = eventIdx;
        public TFlag isSelectable { get; } = isSelectable;
        protected override object[] Fields => [eventIdx, isSelectable];

        public override string ToString() => $"event {eventIdx}";
    }
}
