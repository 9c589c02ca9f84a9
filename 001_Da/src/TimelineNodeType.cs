/*
 * Represents a timeline node as one of three closed cases: a period wrapping a
 * PeriodRecord<DateTime, DateTime>, a group wrapping a GroupRecord<int>, or an event wrapping an
 * EventRecord<int, bool>. Callers create values only through the NewTimelinePeriod, NewNodeGroup
 * and NewTimelineEvent factories and inspect them through the Is properties, Tag or a type test.
 * Equality, hashing and ordering all work the same way: they first compare the case tag (period 0,
 * group 1, event 2), and only when the tags match do they compare the wrapped records. That record
 * comparison uses the F# core generic structural functions. The debug view classes let a debugger
 * show each case's record as an Item property.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Da
{
    /// <summary>
    /// Base of the three case classes; instances only ever come from the factories below.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class TimelineNodeType : IEquatable<TimelineNodeType>, IStructuralEquatable, IComparable<TimelineNodeType>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Internal, so only this assembly can derive a case. This matters because Tag maps any
        /// type that is neither an event nor a group to 0.
        /// </summary>
        [DebuggerNonUserCode]
        internal TimelineNodeType() { }

        /// <summary>
        /// Wraps the record without inspecting it; the returned value's Tag is 0.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static TimelineNodeType NewTimelinePeriod(PeriodRecord<DateTime, DateTime> item) => new TimelineNodeType.TimelinePeriod(item);

        /// <summary>
        /// A plain runtime type test, hidden from debugger variable windows like the other Is
        /// properties.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsTimelinePeriod => this is TimelineNodeType.TimelinePeriod;

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static TimelineNodeType NewNodeGroup(GroupRecord<int> item) => new NodeGroup(item);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNodeGroup => this is TimelineNodeType.NodeGroup;

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static TimelineNodeType NewTimelineEvent(EventRecord<int, bool> item) => new TimelineNodeType.TimelineEvent(item);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsTimelineEvent => this is TimelineNodeType.TimelineEvent;

        /// <summary>
        /// The case tags as constants, for switches on Tag.
        /// </summary>
        public static class Tags
        {
            /// <summary>
            /// These constants equal the values Tag returns. Because ordering subtracts tags, they
            /// also fix the sort order: periods before groups before events.
            /// </summary>
            public const int TimelinePeriod = 0;
            public const int NodeGroup = 1;
            public const int TimelineEvent = 2;
        }

        /// <summary>
        /// Derived from the runtime type on each call rather than stored, so it cannot disagree
        /// with the actual case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => this is TimelineNodeType.TimelineEvent ? 2 : this is TimelineNodeType.NodeGroup ? 1 : 0;

        /// <summary>
        /// Called by the DebuggerDisplay attributes. It uses the same structured printing as
        /// ToString, but with width and precision flags in the format string.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TimelineNodeType, string>, Unit, string, string>("%+0.8A")).Invoke(this);

        /// <summary>
        /// The "%+A" structured format prints the case name followed by the contents of the wrapped
        /// record.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TimelineNodeType, string>, Unit, string, string>("%+A")).Invoke(this);

        /// <summary>
        /// Orders first by tag and only then by record, so any period sorts before any group
        /// whatever their contents.
        /// </summary>
        public int CompareTo(TimelineNodeType obj)
        {
            if (this != null)
            {
                // A non-null value sorts after null and returns 1. When the tags differ, the
                // result is their difference: a period compared with an event gives 0 - 2 = -2.
                // When the tags are equal, the matching records are compared with the default
                // generic comparer.
                return obj != null ? ((this is TimelineNodeType.TimelineEvent ? 2 : this is TimelineNodeType.NodeGroup ? 1 : 0) == (obj is TimelineNodeType.TimelineEvent ? 2 : obj is TimelineNodeType.NodeGroup ? 1 : 0) ? (!(this is TimelineNodeType.TimelinePeriod) ? (!(this is TimelineNodeType.NodeGroup) ? (!(this is TimelineNodeType.TimelineEvent) ? 1 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<EventRecord<int, bool>>(LanguagePrimitives.GenericComparer, ((TimelineNodeType.TimelineEvent)(object)this).item, ((TimelineNodeType.TimelineEvent)obj).item)) : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<GroupRecord<int>>(LanguagePrimitives.GenericComparer, ((TimelineNodeType.NodeGroup)(object)this).item, ((TimelineNodeType.NodeGroup)(object)obj).item)) : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<PeriodRecord<DateTime, DateTime>>(LanguagePrimitives.GenericComparer, ((TimelineNodeType.TimelinePeriod)(object)this).item, ((TimelineNodeType.TimelinePeriod)(object)obj).item)) : (this is TimelineNodeType.TimelineEvent ? 2 : this is TimelineNodeType.NodeGroup ? 1 : 0) - (obj is TimelineNodeType.TimelineEvent ? 2 : obj is TimelineNodeType.NodeGroup ? 1 : 0)) : 1;
            }
            // Reached only when this is null: two nulls compare as 0, and null sorts before any
            // value (-1).
            return obj != null ? -1 : 0;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException for an argument of another type. A null
        /// argument passes through the cast and compares as 1.
        /// </summary>
        public int CompareTo(object obj) => this.CompareTo((TimelineNodeType) obj);

        /// <summary>
        /// Same tag-then-record ordering as CompareTo(TimelineNodeType), but the record comparison
        /// uses the supplied comparer, as IStructuralComparable requires.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            TimelineNodeType timelineNodeType = (TimelineNodeType) obj;
            if (this != null)
            {
                return (TimelineNodeType) obj != null ? ((this is TimelineNodeType.TimelineEvent ? 2 : this is TimelineNodeType.NodeGroup ? 1 : 0) == (timelineNodeType is TimelineNodeType.TimelineEvent ? 2 : timelineNodeType is TimelineNodeType.NodeGroup ? 1 : 0) ? (!(this is TimelineNodeType.TimelinePeriod) ? (!(this is TimelineNodeType.NodeGroup) ? (!(this is TimelineNodeType.TimelineEvent) ? 1 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<EventRecord<int, bool>>(comp, ((TimelineNodeType.TimelineEvent)(object)this).item, ((TimelineNodeType.TimelineEvent)timelineNodeType).item)) : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<GroupRecord<int>>(comp, ((TimelineNodeType.NodeGroup)(object)this).item, ((TimelineNodeType.NodeGroup)timelineNodeType).item)) : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<PeriodRecord<DateTime, DateTime>>(comp, ((TimelineNodeType.TimelinePeriod)(object)this).item, ((TimelineNodeType.TimelinePeriod)timelineNodeType).item)) : (this is TimelineNodeType.TimelineEvent ? 2 : this is TimelineNodeType.NodeGroup ? 1 : 0) - (timelineNodeType is TimelineNodeType.TimelineEvent ? 2 : timelineNodeType is TimelineNodeType.NodeGroup ? 1 : 0)) : 1;
            }
            return (TimelineNodeType) obj != null ? -1 : 0;
        }

        /// <summary>
        /// Mixes the tag into the record's hash so equal records in different cases tend to hash
        /// apart. The sum is taken in long and truncated to int.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = this.Tag;
                // Worked example for a group with tag 1 and record hash 100: -1640531527 + (100 +
                // 64) + 0 = -1640531363. The tag >> 2 term is 0 for every tag from 0 to 2.
                if (this is TimelineNodeType.TimelinePeriod)
                    return (int) (-1640531527L + ((long) LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<PeriodRecord<DateTime, DateTime>>(comp, ((TimelineNodeType.TimelinePeriod) (object) this).item) + ((long) num << 6)) + ((long) num >> 2));
                // Groups and events use the same formula; every instance that is not a period or a
                // group is treated as an event here.
                return this is TimelineNodeType.NodeGroup ? (int) (-1640531527L + ((long) LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<GroupRecord<int>>(comp, ((TimelineNodeType.NodeGroup) (object) this).item) + ((long) num << 6)) + ((long) num >> 2)) : (int) (-1640531527L + ((long) LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<EventRecord<int, bool>>(comp, ((TimelineNodeType.TimelineEvent) (object) this).item) + ((long) num << 6)) + ((long) num >> 2));
            }
            return 0;
        }

        /// <summary>
        /// Sealed, and based on the default generic equality comparer, so values that Equals treats
        /// as equal hash alike in dictionaries and sets.
        /// </summary>
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Returns false for null or for any object that is not a TimelineNodeType, and false when
        /// the tags differ. Otherwise it compares the two records with the supplied comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this == null)
                return (object) this == obj;
            TimelineNodeType other = obj as TimelineNodeType;
            if (other == null)
                return false;
            // The nested conditional yields 1 for equal and 0 for unequal, which is then turned
            // into a bool by comparing with zero.
            return ((this is TimelineNodeType.TimelineEvent ? 2 : this is TimelineNodeType.NodeGroup ? 1 : 0) == (other is TimelineNodeType.TimelineEvent ? 2 : other is TimelineNodeType.NodeGroup ? 1 : 0) ? (!(this is TimelineNodeType.TimelinePeriod) ? (!(this is TimelineNodeType.NodeGroup) ? (!(this is TimelineNodeType.TimelineEvent) ? 0 : LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<EventRecord<int, bool>>(comp, ((TimelineNodeType.TimelineEvent) (object) this).item, ((TimelineNodeType.TimelineEvent) other).item) ? 1 : 0) : (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<GroupRecord<int>>(comp, ((TimelineNodeType.NodeGroup) (object) this).item, ((TimelineNodeType.NodeGroup) other).item) ? 1 : 0)) : (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<PeriodRecord<DateTime, DateTime>>(comp, ((TimelineNodeType.TimelinePeriod) (object) this).item, ((TimelineNodeType.TimelinePeriod) other).item) ? 1 : 0)) : 0) != 0;
        }

        /// <summary>
        /// Uses equivalence-relation semantics for the record comparison, under which a
        /// floating-point NaN inside a record equals itself. This keeps equality consistent with
        /// GetHashCode.
        /// </summary>
        public bool Equals(TimelineNodeType obj)
        {
            if (this == null)
                return obj == null;
            if (obj == null)
                return false;
            return ((this is TimelineNodeType.TimelineEvent ? 2 : this is TimelineNodeType.NodeGroup ? 1 : 0) == (obj is TimelineNodeType.TimelineEvent ? 2 : obj is TimelineNodeType.NodeGroup ? 1 : 0) ? (!(this is TimelineNodeType.TimelinePeriod) ? (!(this is TimelineNodeType.NodeGroup) ? (!(this is TimelineNodeType.TimelineEvent) ? 0 : LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<EventRecord<int, bool>>(((TimelineNodeType.TimelineEvent) (object) this).item, ((TimelineNodeType.TimelineEvent) obj).item) ? 1 : 0) : (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<GroupRecord<int>>(((TimelineNodeType.NodeGroup) (object) this).item, ((TimelineNodeType.NodeGroup) obj).item) ? 1 : 0)) : (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<PeriodRecord<DateTime, DateTime>>(((TimelineNodeType.TimelinePeriod) (object) this).item, ((TimelineNodeType.TimelinePeriod) obj).item) ? 1 : 0)) : 0) != 0;
        }

        /// <summary>
        /// The type test is false for null, so null and foreign objects give false before the typed
        /// overload runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return obj is TimelineNodeType && this.Equals((TimelineNodeType) obj);
        }

        /// <summary>
        /// The period case, with Tag 0. Its DebuggerTypeProxy shows the record as Item instead of
        /// the hidden field.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(TimelineNodeType.TimelinePeriodDebugView))]
        public class TimelinePeriod : TimelineNodeType
        {
            /// <summary>
            /// Hidden from the debugger and exposed through Item. The comparison, hashing and
            /// equality code in the base class reads it directly.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly PeriodRecord<DateTime, DateTime> item;

            /// <summary>
            /// Internal, so outside code must go through NewTimelinePeriod.
            /// </summary>
            [DebuggerNonUserCode]
            internal TimelinePeriod(PeriodRecord<DateTime, DateTime> item)
            {
                this.item = item;
            }

            /// <summary>
            /// The mapping attribute marks this as field 0 of case 0, which F# reflection uses to
            /// rebuild the case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public PeriodRecord<DateTime, DateTime> Item => this.item;
        }

        /// <summary>
        /// The group case, with Tag 1, laid out the same way as the period case.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(TimelineNodeType.NodeGroupDebugView))]
        public class NodeGroup : TimelineNodeType
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly GroupRecord<int> item;

            /// <summary>
            /// Internal, so outside code must go through NewNodeGroup.
            /// </summary>
            [DebuggerNonUserCode]
            internal NodeGroup(GroupRecord<int> item)
            {
                this.item = item;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public GroupRecord<int> Item => this.item;
        }

        /// <summary>
        /// The event case, with Tag 2, laid out the same way as the period case.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(TimelineNodeType.TimelineEventDebugView))]
        public class TimelineEvent : TimelineNodeType
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly EventRecord<int, bool> item;

            /// <summary>
            /// Internal, so outside code must go through NewTimelineEvent.
            /// </summary>
            [DebuggerNonUserCode]
            internal TimelineEvent(EventRecord<int, bool> item)
            {
                this.item = item;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public EventRecord<int, bool> Item => this.item;
        }

        /// <summary>
        /// A debugger proxy for periods. It holds the case instance and surfaces only its record.
        /// </summary>
        [SpecialName]
        internal class TimelinePeriodDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal TimelineNodeType.TimelinePeriod _obj;

            /// <summary>
            /// Receives the instance being inspected from the debugger, through the
            /// DebuggerTypeProxy attribute on TimelinePeriod.
            /// </summary>
            [DebuggerNonUserCode]
            public TimelinePeriodDebugView(TimelineNodeType.TimelinePeriod obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public PeriodRecord<DateTime, DateTime> Item => this._obj.item;
        }

        /// <summary>
        /// A debugger proxy for groups, working the same way as the period view.
        /// </summary>
        [SpecialName]
        internal class NodeGroupDebugView
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal TimelineNodeType.NodeGroup _obj;

            [DebuggerNonUserCode]
            public NodeGroupDebugView(TimelineNodeType.NodeGroup obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public GroupRecord<int> Item => this._obj.item;
        }

        /// <summary>
        /// A debugger proxy for events, working the same way as the period view.
        /// </summary>
        [SpecialName]
        internal class TimelineEventDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal TimelineNodeType.TimelineEvent _obj;

            [DebuggerNonUserCode]
            public TimelineEventDebugView(TimelineNodeType.TimelineEvent obj)
            {
                this._obj = obj;
            }

            /// <summary>
            /// Reads the internal field directly, so the debugger shows the same record reference
            /// that the case's Item returns.
            /// </summary>
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public EventRecord<int, bool> Item => this._obj.item;
        }
    }
}
