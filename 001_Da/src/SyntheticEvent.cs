/*
 * Defines the tagged cases of a period's synthetic schedule edits and the forest that groups them.
 * Each SyntheticEvent case wraps one edit record. A SyntheticEventNode holds either one such event
 * as a leaf or a group kind, and its children array builds the trees. SyntheticForest walks those
 * trees parent first and counts the group nodes across a forest. Every case gets a fixed integer
 * Tag in its constructor, and the Is properties compare that Tag rather than the runtime type.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Da
{
    /// <summary>
    /// One schedule edit of an update period, as the simulation replays it. The cases and their
    /// tags follow AnnotatedSyntheticEvent, which is the same edit after it has been applied.
    /// Comparison goes by tag first, then by the payload.
    /// </summary>
    [Serializable]
    public abstract class SyntheticEvent : StructuralRecord
    {
        /// <summary>
        /// Tag numbers of the thirteen cases, running from 0 to 12 with no gaps. Each nested case
        /// passes its own constant to the base constructor, so a case's Tag and its class always
        /// agree.
        /// </summary>
        public static class Tags
        {
            public const int StructureChanged = 0;
            public const int StructureInverted = 1;
            public const int CalendarEdited = 2;
            public const int CalendarReassigned = 3;
            public const int ActivityTypeChanged = 4;
            public const int ConstraintChanged = 5;
            public const int ActualStartImproperlyChanged = 6;
            public const int ActualFinishImproperlyChanged = 7;
            public const int ForecastDurationChanged = 8;
            public const int ActivityWbsNodeChanged = 9;
            public const int ActivityNameChanged = 10;
            public const int LagChanged = 11;
            public const int WbsNodeNameChanged = 12;
        }

        /// <summary>
        /// Internal, so only code in this assembly, in practice the nested case classes below, can
        /// derive from the base and set a tag.
        /// </summary>
        internal SyntheticEvent(int tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// Set once at construction and never changed afterwards. It is the first of the two values
        /// handed to StructuralRecord through Fields.
        /// </summary>
        public int Tag { get; }

        /// <summary>
        /// The event record the case carries.
        /// </summary>
        internal abstract object Payload { get; }

        /// <summary>
        /// Hands StructuralRecord a two-element array made of the tag and the wrapped record, with
        /// the tag first.
        /// </summary>
        protected override object[] Fields => [Tag, Payload];

        /// <summary>
        /// Prints the case's class name, such as LagChanged, then the payload's own ToString. A
        /// null payload adds nothing after the space, because string concatenation treats null as
        /// empty.
        /// </summary>
        public override string ToString() => GetType().Name + " " + Payload;

        /// <summary>
        /// Each case class wraps exactly one record in a readonly field and returns it as Payload.
        /// Payload is typed object because the record type differs from case to case.
        /// </summary>
        [Serializable]
        public sealed class StructureChanged(StructureChangedEvent item) : SyntheticEvent(Tags.StructureChanged)
        {
            internal readonly StructureChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class StructureInverted(StructureInvertedEvent item) : SyntheticEvent(Tags.StructureInverted)
        {
            internal readonly StructureInvertedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class CalendarEdited(CalendarEditedEvent item) : SyntheticEvent(Tags.CalendarEdited)
        {
            internal readonly CalendarEditedEvent item = item;
            internal override object Payload => item;
        }

        /// <summary>
        /// The case name leaves out the Activity prefix that its record type carries.
        /// </summary>
        [Serializable]
        public sealed class CalendarReassigned(ActivityCalendarReassignedEvent item) : SyntheticEvent(Tags.CalendarReassigned)
        {
            internal readonly ActivityCalendarReassignedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class ActivityTypeChanged(ActivityTypeChangedEvent item) : SyntheticEvent(Tags.ActivityTypeChanged)
        {
            internal readonly ActivityTypeChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class ConstraintChanged(ConstraintChangedEvent item) : SyntheticEvent(Tags.ConstraintChanged)
        {
            internal readonly ConstraintChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class ActualStartImproperlyChanged(ActualStartImproperlyChangedEvent item) : SyntheticEvent(Tags.ActualStartImproperlyChanged)
        {
            internal readonly ActualStartImproperlyChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class ActualFinishImproperlyChanged(ActualFinishImproperlyChangedEvent item) : SyntheticEvent(Tags.ActualFinishImproperlyChanged)
        {
            internal readonly ActualFinishImproperlyChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class ForecastDurationChanged(ForecastDurationChangedEvent item) : SyntheticEvent(Tags.ForecastDurationChanged)
        {
            internal readonly ForecastDurationChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class ActivityWbsNodeChanged(ActivityWbsNodeChangedEvent item) : SyntheticEvent(Tags.ActivityWbsNodeChanged)
        {
            internal readonly ActivityWbsNodeChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class ActivityNameChanged(ActivityNameChangedEvent item) : SyntheticEvent(Tags.ActivityNameChanged)
        {
            internal readonly ActivityNameChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class LagChanged(LagChangedEvent item) : SyntheticEvent(Tags.LagChanged)
        {
            internal readonly LagChangedEvent item = item;
            internal override object Payload => item;
        }

        [Serializable]
        public sealed class WbsNodeNameChanged(WbsNodeNameChangedEvent item) : SyntheticEvent(Tags.WbsNodeNameChanged)
        {
            internal readonly WbsNodeNameChangedEvent item = item;
            internal override object Payload => item;
        }

        /// <summary>
        /// Factory methods, one per case, each returning the case typed as the base class, so
        /// callers hold a plain SyntheticEvent. They do nothing beyond the constructor call.
        /// </summary>
        public static SyntheticEvent NewStructureChanged(StructureChangedEvent item) => new StructureChanged(item);
        public static SyntheticEvent NewStructureInverted(StructureInvertedEvent item) => new StructureInverted(item);
        public static SyntheticEvent NewCalendarEdited(CalendarEditedEvent item) => new CalendarEdited(item);
        public static SyntheticEvent NewCalendarReassigned(ActivityCalendarReassignedEvent item) => new CalendarReassigned(item);
        public static SyntheticEvent NewActivityTypeChanged(ActivityTypeChangedEvent item) => new ActivityTypeChanged(item);
        public static SyntheticEvent NewConstraintChanged(ConstraintChangedEvent item) => new ConstraintChanged(item);
        public static SyntheticEvent NewActualStartImproperlyChanged(ActualStartImproperlyChangedEvent item) => new ActualStartImproperlyChanged(item);
        public static SyntheticEvent NewActualFinishImproperlyChanged(ActualFinishImproperlyChangedEvent item) => new ActualFinishImproperlyChanged(item);
        public static SyntheticEvent NewForecastDurationChanged(ForecastDurationChangedEvent item) => new ForecastDurationChanged(item);
        public static SyntheticEvent NewActivityWbsNodeChanged(ActivityWbsNodeChangedEvent item) => new ActivityWbsNodeChanged(item);
        public static SyntheticEvent NewActivityNameChanged(ActivityNameChangedEvent item) => new ActivityNameChanged(item);
        public static SyntheticEvent NewLagChanged(LagChangedEvent item) => new LagChanged(item);
        public static SyntheticEvent NewWbsNodeNameChanged(WbsNodeNameChangedEvent item) => new WbsNodeNameChanged(item);
    }

    /// <summary>
    /// The kind of group a group node of a synthetic event forest stands for. Only the two kinds
    /// the code builds are here; RemDurationUpdatesSlot keeps tag 3, which the slot chooser tests.
    /// </summary>
    [Serializable]
    public sealed class SyntheticEventGroupType
    {
        /// <summary>
        /// Only these two tag values exist in this class. The gap between them is intended, since
        /// tag 3 is tested directly.
        /// </summary>
        public static class Tags
        {
            public const int DefaultCategoryRoot = 0;
            public const int RemDurationUpdatesSlot = 3;
        }

        /// <summary>
        /// Private constructor: the two static properties are the only instances created in this
        /// code, so every group type is one of those two.
        /// </summary>
        private SyntheticEventGroupType(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; }

        /// <summary>
        /// Groups several events of one kind that happen at one instant.
        /// </summary>
        public static SyntheticEventGroupType DefaultCategoryRoot { get; } = new SyntheticEventGroupType(Tags.DefaultCategoryRoot);

        /// <summary>
        /// The place in a period's event order where remaining-duration updates are applied.
        /// </summary>
        public static SyntheticEventGroupType RemDurationUpdatesSlot { get; } = new SyntheticEventGroupType(Tags.RemDurationUpdatesSlot);

        /// <summary>
        /// Tests the tag, not the instance, so any object carrying tag 3 counts as the slot.
        /// </summary>
        public bool IsRemDurationUpdatesSlot => Tag == Tags.RemDurationUpdatesSlot;

        /// <summary>
        /// Any tag other than 3 prints as DefaultCategoryRoot. With only the two instances, that
        /// means tag 0.
        /// </summary>
        public override string ToString() => IsRemDurationUpdatesSlot ? "RemDurationUpdatesSlot" : "DefaultCategoryRoot";
    }

    /// <summary>
    /// A node of a synthetic event forest is either a leaf holding one event or a group.
    /// </summary>
    [Serializable]
    public abstract class SyntheticEventNodeType
    {
        /// <summary>
        /// Leaf is tag 0 and Group is tag 1, and each nested case passes its own constant.
        /// </summary>
        public static class Tags
        {
            public const int Leaf = 0;
            public const int Group = 1;
        }

        internal SyntheticEventNodeType(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; }

        /// <summary>
        /// Both tests compare Tag, so exactly one of them is true for each of the two nested cases.
        /// </summary>
        public bool IsLeaf => Tag == Tags.Leaf;
        public bool IsGroup => Tag == Tags.Group;

        [Serializable]
        public sealed class Leaf(SyntheticEvent item) : SyntheticEventNodeType(Tags.Leaf)
        {
            /// <summary>
            /// The leaf's event is internal and has no public accessor, unlike Group's Item. Code
            /// outside this assembly can therefore see that a node is a leaf but cannot read its
            /// event.
            /// </summary>
            internal readonly SyntheticEvent item = item;
        }

        [Serializable]
        public sealed class Group(SyntheticEventGroupType item) : SyntheticEventNodeType(Tags.Group)
        {
            internal readonly SyntheticEventGroupType item = item;
            /// <summary>
            /// The timeline builder reads this to tell the remaining-duration slot apart from other
            /// groups.
            /// </summary>
            public SyntheticEventGroupType Item => item;
        }

        public static SyntheticEventNodeType NewLeaf(SyntheticEvent item) => new Leaf(item);
        public static SyntheticEventNodeType NewGroup(SyntheticEventGroupType item) => new Group(item);
    }

    /// <summary>
    /// A node of the forest of synthetic events of one update period: its id (numbered across
    /// the dataset), the instant it happens at, what it is and its children.
    /// </summary>
    [Serializable]
    public sealed class SyntheticEventNode(int nodeId, int instant, SyntheticEventNodeType nodeType, SyntheticEventNode[] children)
    {
        /// <summary>
        /// The timeline builder keys its per-node dictionaries by this id, so two nodes of one
        /// forest sharing an id would overwrite each other's entries.
        /// </summary>
        public int nodeId { get; } = nodeId;
        public int instant { get; } = instant;
        public SyntheticEventNodeType nodeType { get; } = nodeType;
        /// <summary>
        /// traverse loops over this array without a null check, so a leaf needs an empty array
        /// rather than null.
        /// </summary>
        public SyntheticEventNode[] children { get; } = children;

        /// <summary>
        /// afh, afi and afj return nodeId, instant and nodeType under other names. No such alias
        /// exists for children.
        /// </summary>
        public int afh => nodeId;
        public int afi => instant;
        public SyntheticEventNodeType afj => nodeType;
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SyntheticForest
    {
        /// <summary>
        /// The node and all its descendants, each parent before its children.
        /// </summary>
        public static IEnumerable<SyntheticEventNode> traverse(SyntheticEventNode node)
        {
            // Pre-order: the node is yielded before any of its descendants, and the children are
            // visited in array order.
            yield return node;
            foreach (SyntheticEventNode child in node.children)
            {
                // Every level of depth adds one nested iterator, so a node at depth 3 passes up
                // through three enclosing enumerators before it reaches the caller. Very deep
                // trees deepen the call stack the same way.
                foreach (SyntheticEventNode descendant in traverse(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The number of group nodes in all the trees of the forest.
        /// </summary>
        public static int countNumGroupNodesInForest(SyntheticEventNode[] forest)
        {
            // Walks each tree in full and counts the nodes whose type tests as Group. An empty
            // forest gives 0. Example: a root group with one leaf child and one group child
            // holding a leaf counts 2.
            int count = 0;
            foreach (SyntheticEventNode root in forest)
            {
                foreach (SyntheticEventNode node in traverse(root))
                {
                    if (node.nodeType.IsGroup)
                    {
                        count++;
                    }
                }
            }
            // Leaves are skipped, so a forest made only of leaves also returns 0.
            return count;
        }
    }
}
