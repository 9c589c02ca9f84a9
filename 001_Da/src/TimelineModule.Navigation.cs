using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Da.Controls;

namespace Da
{
    public static partial class TimelineModule
    {
        public abstract partial class IsCollapsedChoice
        {
            /// <summary>No period or group starts collapsed.</summary>
            public class _NothingIsCollapsed : IsCollapsedChoice
            {
                internal _NothingIsCollapsed() { }
            }

            /// <summary>Every synthetic group starts collapsed; periods start expanded.</summary>
            public class _EveryGroupNodeIsCollapsed : IsCollapsedChoice
            {
                internal _EveryGroupNodeIsCollapsed() { }
            }

            public static IsCollapsedChoice NothingIsCollapsed { get; } = new _NothingIsCollapsed();

            public static IsCollapsedChoice EveryGroupNodeIsCollapsed { get; } = new _EveryGroupNodeIsCollapsed();
        }

        /// <summary>
        /// Adds one period's tree to the list box buffer in pre-order, each node as a row under its
        /// parent. The period row is collapsed as given; a group row as the choice says for its
        /// synthetic id; event rows never.
        /// </summary>
        internal static void _iterateRootNode(IsCollapsedChoice isCollapsedChoice, bool isCollapsed, TimelineNode rootNode)
        {
            addToListBoxBuf.Add(new SuperListBoxItem(rootNode.id, null, isCollapsed, rootNode));
            foreach (TimelineNode child in rootNode.childNodes)
            {
                addNodeToListBoxBuf(isCollapsedChoice, child);
            }
        }

        private static void addNodeToListBoxBuf(IsCollapsedChoice isCollapsedChoice, TimelineNode node)
        {
            bool isCollapsed = node.nodeType.IsNodeGroup
                && nodeIsCollapsed(isCollapsedChoice, node.syntheticNodeId.IsSome ? node.syntheticNodeId.Item : (int?)null);
            int? parentId = node.parentNode.IsSome ? node.parentNode.Item.id : (int?)null;
            addToListBoxBuf.Add(new SuperListBoxItem(node.id, parentId, isCollapsed, node));
            foreach (TimelineNode child in node.childNodes)
            {
                addNodeToListBoxBuf(isCollapsedChoice, child);
            }
        }

        /// <summary>
        /// The rows before the node, nearest first: earlier siblings (each expanded from its last
        /// row up), then the same for each ancestor, ending with the earlier period nodes.
        /// Siblings hidden under a collapsed ancestor are skipped. The node itself and its
        /// ancestors are not listed. The backward twin of
        /// expandSiblingsOfNodesWithCollapsedAncestorsToBottom.
        /// </summary>
        public static IEnumerable<TimelineNode> expandSiblingsOfNodesWithCollapsedAncestorsToTop(Timeline timeline, SuperListBoxController listBox, TimelineNode node)
        {
            if (node.parentNode.IsNone)
            {
                for (int k = node.period - 1; k >= 0; k--)
                    foreach (var n in expandChildrenOfNodesWithCollapsedAncestorsToTop(listBox, timeline.periodNodes.rawArrayUnsafe[k]))
                        yield return n;
            }
            else
            {
                var parent = node.parentNode.Item;
                if (!listBox.HasCollapsedAncestor(node.id))
                {
                    for (int j = node.siblingIndex - 1; j >= 0; j--)
                        foreach (var n in expandChildrenOfNodesWithCollapsedAncestorsToTop(listBox, parent.childNodes[j]))
                            yield return n;
                }
                foreach (var n in expandSiblingsOfNodesWithCollapsedAncestorsToTop(timeline, listBox, parent))
                    yield return n;
            }
        }

        /// <summary>
        /// A row can be selected unless it is an event node marked not selectable.
        /// </summary>
        internal static bool isSelectableNode(TimelineNode node) =>
            !(node.nodeType is TimelineNodeType.TimelineEvent evt) || evt.Item.isSelectable;

        /// <summary>
        /// Keeps the selectable rows.
        /// </summary>
        [Serializable]
        internal sealed class FirstSelectableFilter : FSharpFunc<TimelineNode, bool>
        {
            public Timeline timeline;

            internal FirstSelectableFilter(Timeline timeline)
            {
                this.timeline = timeline;
            }

            public override bool Invoke(TimelineNode node) => isSelectableNode(node);
        }

        /// <summary>
        /// Keeps the selectable rows other than the node the walk starts from (the forward walks
        /// list it too).
        /// </summary>
        [Serializable]
        internal class OtherSelectableFilter : FSharpFunc<TimelineNode, bool>
        {
            public TimelineNodePtr current;
            public TimelineNode node;

            internal OtherSelectableFilter(TimelineNodePtr current, TimelineNode node)
            {
                this.current = current;
                this.node = node;
            }

            public override bool Invoke(TimelineNode candidate) => candidate.id != node.id && isSelectableNode(candidate);
        }

        [Serializable]
        internal sealed class PrevSelectablesFilter : OtherSelectableFilter
        {
            internal PrevSelectablesFilter(TimelineNodePtr current, TimelineNode node) : base(current, node) { }
        }

        [Serializable]
        internal sealed class NextSelectablesFilter : OtherSelectableFilter
        {
            internal NextSelectablesFilter(TimelineNodePtr current, TimelineNode node) : base(current, node) { }
        }

        [Serializable]
        internal sealed class PrevSelectableFilter : OtherSelectableFilter
        {
            internal PrevSelectableFilter(TimelineNodePtr current, TimelineNode node) : base(current, node) { }
        }

        [Serializable]
        internal sealed class NextSelectableFilter : OtherSelectableFilter
        {
            internal NextSelectableFilter(TimelineNodePtr current, TimelineNode node) : base(current, node) { }
        }

        /// <summary>
        /// Maps the index of an event node of the pointer's period to the index of the last
        /// simulation event of its partition, the point the schedule is played back to.
        /// </summary>
        [Serializable]
        internal sealed class EventIdxMapping : FSharpFunc<int, int>
        {
            public TimelineEventPtr evtPtr;

            internal EventIdxMapping(TimelineEventPtr evtPtr)
            {
                this.evtPtr = evtPtr;
            }

            public override int Invoke(int eventNodeIdx) =>
                evtPtr.timeline.timelineEventNodesByPeriod.rawArrayUnsafe[evtPtr.period].all.rawArrayUnsafe[eventNodeIdx].partition.EndIndex;
        }

        /// <summary>
        /// Adds a period's tree to the list box buffer, the period collapsed when its root id is in
        /// the set.
        /// </summary>
        [Serializable]
        internal sealed class AddNodesInSetsAction : FSharpFunc<TimelineNode, Unit>
        {
            public IsCollapsedChoice isCollapsedChoice;
            public HashSet<int> collapsedPeriodRootNodes;

            internal AddNodesInSetsAction(IsCollapsedChoice isCollapsedChoice, HashSet<int> collapsedPeriodRootNodes)
            {
                this.isCollapsedChoice = isCollapsedChoice;
                this.collapsedPeriodRootNodes = collapsedPeriodRootNodes;
            }

            public override Unit Invoke(TimelineNode rootNode)
            {
                _iterateRootNode(isCollapsedChoice, collapsedPeriodRootNodes.Contains(rootNode.id), rootNode);
                return null;
            }
        }

        /// <summary>
        /// Adds a period's tree to the list box buffer with the period expanded.
        /// </summary>
        [Serializable]
        internal sealed class AddAllNodesAction : FSharpFunc<TimelineNode, Unit>
        {
            public IsCollapsedChoice isCollapsedChoice;

            internal AddAllNodesAction(IsCollapsedChoice isCollapsedChoice)
            {
                this.isCollapsedChoice = isCollapsedChoice;
            }

            public override Unit Invoke(TimelineNode rootNode)
            {
                _iterateRootNode(isCollapsedChoice, false, rootNode);
                return null;
            }
        }
    }
}
