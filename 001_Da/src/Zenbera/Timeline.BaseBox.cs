/*
 * Defines two record types for timeline events. The first is a node that carries one event's
 * period, type, partition, stats, description, duration type, interval and push/pull summary,
 * linked to other nodes through an optional parent, a sibling index and a child list. The second
 * is a per-period bundle that groups such nodes into all, progress and synthetic collections. Both
 * expose their data through getter-only properties plus alias properties that return the same
 * backing fields. Equality and hashing follow the F# structural style: every field takes part,
 * comparisons stop at the first differing field, and the hash folds fields one by one into a
 * running integer.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Da.Shared;
using UtilFs;
using UtilFs.Collections;

namespace Da {

    /// <summary>
    /// One timeline event as a node. The backing fields are internal, so code in the same assembly
    /// can still change them after construction, while outside callers only see getters. The parent
    /// link is an optional value, so a node without a parent holds ValueNone rather than null.
    /// </summary>
    [Serializable]
    public sealed class TimelineNode :
        IEquatable<TimelineNode>,
        IStructuralEquatable {

        /// <summary>
        /// Compared first in both Equals overloads, so nodes with different ids are told apart by
        /// one int comparison before any nested field is examined.
        /// </summary>
        internal int _id;
        public int id {
            get => _id;
        }

        internal int _period;
        public int period {
            get => _period;
        }

        internal TimelineNodeType _nodeType;
        public TimelineNodeType nodeType {
            get => _nodeType;
        }

        internal SimulationEventPartition _simulationPartition;
        public SimulationEventPartition simulationPartition {
            get => _simulationPartition;
        }

        internal TargetFinishStats _targetFinishStats;
        public TargetFinishStats targetFinishStats {
            get => _targetFinishStats;
        }

        /// <summary>
        /// A value option, so absence is ValueNone rather than null, and ValueNone is equal only to
        /// another ValueNone.
        /// </summary>
        internal FSharpValueOption<int> _syntheticNodeId;
        public FSharpValueOption<int> syntheticNodeId {
            get => _syntheticNodeId;
        }

        internal TimelineNodeDescription _description;
        public TimelineNodeDescription description {
            get => _description;
        }

        /// <summary>
        /// Hashed through its integer value and compared with ==, unlike the record-typed fields,
        /// which take the comparer.
        /// </summary>
        internal Shared.TimelineEventDurationType _durationType;
        public Shared.TimelineEventDurationType durationType {
            get => _durationType;
        }

        internal Shared.Interval _interval;
        public Shared.Interval interval {
            get => _interval;
        }

        internal Shared.PushPullSummary _pushPullSummary;
        public Shared.PushPullSummary pushPullSummary {
            get => _pushPullSummary;
        }

        /// <summary>
        /// Part of both hash and equality, so comparing two nodes also compares their parents, and
        /// hashing a node also hashes its parent.
        /// </summary>
        internal FSharpValueOption<TimelineNode> _parentNode;
        public FSharpValueOption<TimelineNode> parentNode {
            get => _parentNode;
        }

        internal int _siblingIndex;
        public int siblingIndex {
            get => _siblingIndex;
        }

        /// <summary>
        /// Hashed and compared through the F# generic helpers with the supplied comparer, so how
        /// two distinct list objects compare depends on how those helpers treat the concrete list
        /// type stored here.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<TimelineNode> _childNodes;
        public System.Collections.Generic.IReadOnlyList<TimelineNode> childNodes {
            get => _childNodes;
        }

        /// <summary>
        /// Stores each argument as given, with no validation. childNodes keeps the caller's list
        /// reference, so if the caller later mutates that list, this node's children change with
        /// it.
        /// </summary>
        public TimelineNode(int id,int period,TimelineNodeType nodeType,SimulationEventPartition simulationPartition,TargetFinishStats targetFinishStats,FSharpValueOption<int> syntheticNodeId,TimelineNodeDescription description,Shared.TimelineEventDurationType durationType,Shared.Interval interval,Shared.PushPullSummary pushPullSummary,FSharpValueOption<TimelineNode> parentNode,int siblingIndex,System.Collections.Generic.IReadOnlyList<TimelineNode> childNodes) {
            _id = id;
            _period = period;
            _nodeType = nodeType;
            _simulationPartition = simulationPartition;
            _targetFinishStats = targetFinishStats;
            _syntheticNodeId = syntheticNodeId;
            _description = description;
            _durationType = durationType;
            _interval = interval;
            _pushPullSummary = pushPullSummary;
            _parentNode = parentNode;
            _siblingIndex = siblingIndex;
            _childNodes = childNodes;
        }

        // Other names the callers read the same fields under.
        /// <summary>The node id; the list box knows each row by it.</summary>
        public int ago => _id;
        public int idx => _id;
        public int nodeId => _id;
        public int listIndex => _id;
        /// <summary>The data period, an index into the per-period simulations.</summary>
        public int agp => _period;
        public int periodIdx => _period;
        public int ident => _period;
        public TimelineNodeType agq => _nodeType;
        public TimelineNodeType type => _nodeType;
        public SimulationEventPartition agr => _simulationPartition;
        public SimulationEventPartition partition => _simulationPartition;
        public SimulationEventPartition endOffsetMinutes => _simulationPartition;
        public TargetFinishStats pushPull => _targetFinishStats;
        public TimelineNodeDescription title => _description;
        public Shared.PushPullSummary summary => _pushPullSummary;
        public FSharpValueOption<TimelineNode> agy => _parentNode;
        public FSharpValueOption<TimelineNode> parentIdx => _parentNode;
        public System.Collections.Generic.IReadOnlyList<TimelineNode> aha => _childNodes;
        public System.Collections.Generic.IReadOnlyList<TimelineNode> children => _childNodes;

        /// <summary>
        /// Renders the whole record with the F# %+A format, which prints field names next to their
        /// values and also prints nested values such as the parent and child nodes, so output for a
        /// large tree can be long.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TimelineNode,string>>(new PrintfFormat<FSharpFunc<TimelineNode,string>,Unit,string,string,TimelineNode>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Folds the fields in reverse declaration order, childNodes first and _id last. Each step
        /// computes num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). Starting
        /// from num = 0, the first step gives -1640531527 + hash(childNodes), and each later field
        /// is mixed with shifted copies of the running value, so swapping two fields of equal type
        /// changes the result. Because &gt;&gt; on int is arithmetic, negative running values stay
        /// negative while they are mixed.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this != null) {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Generic.IReadOnlyList<TimelineNode>>(comp,_childNodes) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_siblingIndex + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_parentNode.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_pushPullSummary.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Shared.Interval>(comp,_interval) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((int)_durationType + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_description.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_syntheticNodeId.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_targetFinishStats.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_simulationPartition.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_nodeType.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_period + ((num << 6) + (num >> 2)));
                return -1640531527 + (_id + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        /// <summary>
        /// Passes the F# generic equality comparer, so this hash matches Equals(object, comp) when
        /// that same comparer is given there.
        /// </summary>
        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false when obj is null or not a TimelineNode. Otherwise it compares fields in
        /// declaration order and stops at the first mismatch. Ints and durationType are compared
        /// directly, and the remaining fields use their own comparer-taking Equals or the F#
        /// generic helpers, each handed comp.
        /// </summary>
        public bool Equals(object obj,System.Collections.IEqualityComparer comp) {
            if (this != null) {
                var val = obj as TimelineNode;
                if (val != null) {
                    if (_id == val._id && (_period == val._period && (_nodeType.Equals(val._nodeType,comp) && (_simulationPartition.Equals(val._simulationPartition,comp) && (_targetFinishStats.Equals(val._targetFinishStats,comp) && (_syntheticNodeId.Equals(val._syntheticNodeId,comp) && (_description.Equals(val._description,comp) && (_durationType == val._durationType && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Shared.Interval>(comp,_interval,val._interval) && (_pushPullSummary.Equals(val._pushPullSummary,comp) && (_parentNode.Equals(val._parentNode,comp) && (_siblingIndex == val._siblingIndex && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Generic.IReadOnlyList<TimelineNode>>(comp,_childNodes,val._childNodes))))))))))))) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return obj == null;
            }
        }

        /// <summary>
        /// Uses the same field order and short-circuiting as the comparer overload, but no comparer
        /// is passed down. The option, interval, parent and child fields go through the F# ER
        /// equality helper, and the record fields go through their own parameterless Equals.
        /// </summary>
        public bool Equals(TimelineNode obj) {
            if (this != null) {
                if (obj != null) {
                    if (_id == obj._id && (_period == obj._period && (_nodeType.Equals(obj._nodeType) && (_simulationPartition.Equals(obj._simulationPartition) && (_targetFinishStats.Equals(obj._targetFinishStats) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<int>>(_syntheticNodeId,obj._syntheticNodeId) && (_description.Equals(obj._description) && (_durationType == obj._durationType && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Shared.Interval>(_interval,obj._interval) && (_pushPullSummary.Equals(obj._pushPullSummary) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<TimelineNode>>(_parentNode,obj._parentNode) && (_siblingIndex == obj._siblingIndex && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Generic.IReadOnlyList<TimelineNode>>(_childNodes,obj._childNodes))))))))))))) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return obj == null;
            }
        }

        /// <summary>
        /// A null or differently typed obj gives false; otherwise the typed overload decides.
        /// Dictionaries keyed by TimelineNode therefore reach the same comparison through
        /// IEquatable.
        /// </summary>
        public override bool Equals(object obj) {
            var val = obj as TimelineNode;
            if (val != null) {
                return Equals(val);
            }
            return false;
        }

    }

    /// <summary>
    /// Groups one period's event nodes into three collections. Each collection is stored by
    /// reference, so anyone holding one of the arrays shares it with this object.
    /// </summary>
    [Serializable]
    public sealed class PeriodTimelineEventNodes :
        IEquatable<PeriodTimelineEventNodes>,
        IStructuralEquatable {

        /// <summary>
        /// Also readable as ahb, nodes and nodesInCurrentIteration; all three aliases return this
        /// same reference.
        /// </summary>
        internal TypedIndexArray<TimelineNode> _all;
        public TypedIndexArray<TimelineNode> all {
            get => _all;
        }

        internal TimelineNode[] _progress;
        public TimelineNode[] progress {
            get => _progress;
        }

        internal TimelineNode[] _synthetic;
        public TimelineNode[] synthetic {
            get => _synthetic;
        }

        /// <summary>
        /// Takes the three collections as given. It does not check that the nodes in progress and
        /// synthetic also appear in all, and it does not check any ordering.
        /// </summary>
        public PeriodTimelineEventNodes(TypedIndexArray<TimelineNode> all,TimelineNode[] progress,TimelineNode[] synthetic) {
            _all = all;
            _progress = progress;
            _synthetic = synthetic;
        }

        // Other names the callers read the same fields under.
        /// <summary>Every event node of the period, in event order.</summary>
        public TypedIndexArray<TimelineNode> ahb => _all;
        public TypedIndexArray<TimelineNode> nodes => _all;
        public TypedIndexArray<TimelineNode> nodesInCurrentIteration => _all;
        /// <summary>The progress event nodes, ordered by start.</summary>
        public TimelineNode[] ahc => _progress;
        /// <summary>The synthetic (schedule edit) event nodes, ordered by start.</summary>
        public TimelineNode[] ahd => _synthetic;

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PeriodTimelineEventNodes,string>>(new PrintfFormat<FSharpFunc<PeriodTimelineEventNodes,string>,Unit,string,string,PeriodTimelineEventNodes>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Folds synthetic, then progress, then all, using the same mixing step as TimelineNode.
        /// Each collection's share comes from the F# generic hash, which for arrays is computed
        /// from the elements rather than from the array reference.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this != null) {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TimelineNode[]>(comp,_synthetic) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TimelineNode[]>(comp,_progress) + ((num << 6) + (num >> 2)));
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<TimelineNode>>(comp,_all) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares all, then progress, then synthetic, and stops at the first mismatch. F# generic
        /// equality compares arrays element by element, so two instances built from separate arrays
        /// that hold equal nodes are equal.
        /// </summary>
        public bool Equals(object obj,System.Collections.IEqualityComparer comp) {
            if (this != null) {
                var val = obj as PeriodTimelineEventNodes;
                if (val != null) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<TimelineNode>>(comp,_all,val._all) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TimelineNode[]>(comp,_progress,val._progress) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TimelineNode[]>(comp,_synthetic,val._synthetic))) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return obj == null;
            }
        }

        /// <summary>
        /// Same order and array semantics as the comparer overload, but through the ER helper with
        /// no comparer, so each element's own typed Equals decides.
        /// </summary>
        public bool Equals(PeriodTimelineEventNodes obj) {
            if (this != null) {
                if (obj != null) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<TimelineNode>>(_all,obj._all) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TimelineNode[]>(_progress,obj._progress) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TimelineNode[]>(_synthetic,obj._synthetic))) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return obj == null;
            }
        }

        /// <summary>
        /// A null or differently typed obj gives false; otherwise the typed overload decides.
        /// </summary>
        public override bool Equals(object obj) {
            var val = obj as PeriodTimelineEventNodes;
            if (val != null) {
                return Equals(val);
            }
            return false;
        }

    }

}
