using System;
using System.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Da
{
    // The payloads of the TimelineNodeType cases. TimelineNodeType compares, equates and hashes
    // them through the F# generic intrinsics, so each is equal, ordered and hashed by value,
    // field by field in declaration order.

    /// <summary>
    /// Payload of a TimelinePeriod node: the data period's start and finish.
    /// </summary>
    [Serializable]
    public sealed class PeriodRecord<TStart, TFinish> : IEquatable<PeriodRecord<TStart, TFinish>>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        public TStart periodStartDate { get; }
        public TFinish periodFinishDate { get; }

        public PeriodRecord(TStart periodStartDate, TFinish periodFinishDate)
        {
            this.periodStartDate = periodStartDate;
            this.periodFinishDate = periodFinishDate;
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PeriodRecord<TStart, TFinish>)obj;
            int c = GenericComparisonWithComparerIntrinsic(comp, periodStartDate, other.periodStartDate);
            return c != 0 ? c : GenericComparisonWithComparerIntrinsic(comp, periodFinishDate, other.periodFinishDate);
        }

        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is PeriodRecord<TStart, TFinish> other
            && GenericEqualityWithComparerIntrinsic(comp, periodStartDate, other.periodStartDate)
            && GenericEqualityWithComparerIntrinsic(comp, periodFinishDate, other.periodFinishDate);

        public bool Equals(PeriodRecord<TStart, TFinish> other) =>
            other is not null
            && GenericEqualityERIntrinsic(periodStartDate, other.periodStartDate)
            && GenericEqualityERIntrinsic(periodFinishDate, other.periodFinishDate);

        public override bool Equals(object obj) => Equals(obj as PeriodRecord<TStart, TFinish>);

        public int GetHashCode(IEqualityComparer comp) =>
            HashCode.Combine(GenericHashWithComparerIntrinsic(comp, periodStartDate), GenericHashWithComparerIntrinsic(comp, periodFinishDate));

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public override string ToString() => $"{periodStartDate} - {periodFinishDate}";
    }

    /// <summary>
    /// Payload of a NodeGroup node: how many timeline events sit below the group.
    /// </summary>
    [Serializable]
    public sealed class GroupRecord<TCount> : IEquatable<GroupRecord<TCount>>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        public TCount numTimelineEventDescendents { get; }

        public GroupRecord(TCount numTimelineEventDescendents)
        {
            this.numTimelineEventDescendents = numTimelineEventDescendents;
        }

        public int CompareTo(object obj, IComparer comp) =>
            GenericComparisonWithComparerIntrinsic(comp, numTimelineEventDescendents, ((GroupRecord<TCount>)obj).numTimelineEventDescendents);

        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is GroupRecord<TCount> other
            && GenericEqualityWithComparerIntrinsic(comp, numTimelineEventDescendents, other.numTimelineEventDescendents);

        public bool Equals(GroupRecord<TCount> other) =>
            other is not null && GenericEqualityERIntrinsic(numTimelineEventDescendents, other.numTimelineEventDescendents);

        public override bool Equals(object obj) => Equals(obj as GroupRecord<TCount>);

        public int GetHashCode(IEqualityComparer comp) => GenericHashWithComparerIntrinsic(comp, numTimelineEventDescendents);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public override string ToString() => $"{numTimelineEventDescendents} events";
    }

    /// <summary>
    /// Payload of a TimelineEvent node: the index of its partition among the period's partitions
    /// (which is also its index among the period's event nodes), and whether the node can be
    /// selected when stepping through the timeline.
    /// </summary>
    [Serializable]
    public sealed class EventRecord<TIdx, TFlag> : IEquatable<EventRecord<TIdx, TFlag>>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        public TIdx eventIdx { get; }
        public TFlag isSelectable { get; }

        public EventRecord(TIdx eventIdx, TFlag isSelectable)
        {
            this.eventIdx = eventIdx;
            this.isSelectable = isSelectable;
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (EventRecord<TIdx, TFlag>)obj;
            int c = GenericComparisonWithComparerIntrinsic(comp, eventIdx, other.eventIdx);
            return c != 0 ? c : GenericComparisonWithComparerIntrinsic(comp, isSelectable, other.isSelectable);
        }

        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is EventRecord<TIdx, TFlag> other
            && GenericEqualityWithComparerIntrinsic(comp, eventIdx, other.eventIdx)
            && GenericEqualityWithComparerIntrinsic(comp, isSelectable, other.isSelectable);

        public bool Equals(EventRecord<TIdx, TFlag> other) =>
            other is not null
            && GenericEqualityERIntrinsic(eventIdx, other.eventIdx)
            && GenericEqualityERIntrinsic(isSelectable, other.isSelectable);

        public override bool Equals(object obj) => Equals(obj as EventRecord<TIdx, TFlag>);

        public int GetHashCode(IEqualityComparer comp) =>
            HashCode.Combine(GenericHashWithComparerIntrinsic(comp, eventIdx), GenericHashWithComparerIntrinsic(comp, isSelectable));

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public override string ToString() => $"event {eventIdx}";
    }
}
