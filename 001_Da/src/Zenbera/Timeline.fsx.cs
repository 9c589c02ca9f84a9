/*
 * Walks a tree of timeline nodes to list its visible rows in display order, using the list box's
 * collapse state to decide which nodes stand in for their subtrees. The basic walk yields each
 * collapsed node or event as one row and descends into the children of any other node. Other walks
 * build on it to list the rows after a given node, moving up through its ancestors and then across
 * the top-level period nodes. The last walk lists a subtree's rows in reverse order.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using UtilFs;
using UtilFs.Collections;
using Da.Controls;

namespace Da
{
  public static partial class TimelineModule
  {
    /// <summary>
    /// Pre-order walk that yields group nodes before their descendants, passes through other
    /// non-event nodes without yielding them, and never enters events.
    /// </summary>
    public static IEnumerable<TimelineNode> traverseNodeGroups(TimelineNode node)
    {
        switch (node.type.Tag) {
          case TimelineNodeType.Tags.NodeGroup: {
            yield return node;
            foreach (var n in node.children)
              foreach (var n_ in traverseNodeGroups(n))
                yield return n_;
            break;
          }
          case TimelineNodeType.Tags.TimelineEvent: {
            break;
          }
          default: {
            foreach (var n in node.children)
              foreach (var n_ in traverseNodeGroups(n))
                yield return n_;
            break;
          }
        }
    }

    /// <summary>
    /// A collapsed node of any non-event kind counts as one row, and nothing below it is yielded;
    /// an expanded node yields nothing itself, only its children's rows in order.
    /// </summary>
    public static IEnumerable<TimelineNode> traverseVisibleNodeGroups(SuperListBoxController listBox, TimelineNode node)
    {
        switch (node.type.Tag) {
          case TimelineNodeType.Tags.NodeGroup: {
            if (listBox.GetIsCollapsed(node.idx))
              yield return node;
            else {
              foreach (var n in node.children)
                foreach (var n_ in traverseVisibleNodeGroups(listBox, n))
                  yield return n_;
            }
            break;
          }
          case TimelineNodeType.Tags.TimelineEvent: {
            yield return node;
            break;
          }
          default: {
            if (listBox.GetIsCollapsed(node.idx))
              yield return node;
            else {
              foreach (var n in node.children)
                foreach (var n_ in traverseVisibleNodeGroups(listBox, n))
                  yield return n_;
            }
            break;
          }
        }
    }

    /// <summary>
    /// Yields visible rows that come after the node in display order, down to the last period node.
    /// RangeInt32 takes start, step and inclusive end and yields nothing when start exceeds end.
    /// </summary>
    public static IEnumerable<TimelineNode> expandSiblingsOfNodesWithCollapsedAncestorsToBottom(Timeline timeline, SuperListBoxController listBox, bool includeSelf, TimelineNode node)
    {
        var parentIdxQ = node.parentIdx;
        if (parentIdxQ.IsNone) {
          // A node with no parent is a period node, so the walk continues across later periods.
          // For example, with 4 periods and periodIdx 1 excluded, k runs 2..3.
          foreach (var k in Operators.OperatorIntrinsics.RangeInt32(includeSelf? node.periodIdx : (node.periodIdx + 1), 1, timeline.periodNodes.rawArrayUnsafe.Length - 1))
            foreach (var n in traverseVisibleNodeGroups(listBox, timeline.periodNodes.rawArrayUnsafe[(1 * k) + 0]))
              yield return n;
        }
        else {
          var parent = parentIdxQ.Value;
          // Siblings under a collapsed ancestor are hidden and skipped, but the climb below still
          // runs, because rows after the collapsed ancestor can still be visible.
          if (!listBox.HasCollapsedAncestor(node.idx)) {
            // For example, siblingIndex 2 of 5 children with includeSelf false gives j = 3..4.
            foreach (var j in Operators.OperatorIntrinsics.RangeInt32(includeSelf? node.siblingIndex : (node.siblingIndex + 1), 1, parent.children.Count - 1))
              foreach (var n in traverseVisibleNodeGroups(listBox, parent.children[1 * j]))
                yield return n;
          }
          // The parent itself is excluded because it comes before its children in display order.
          var x = expandSiblingsOfNodesWithCollapsedAncestorsToBottom(timeline, listBox, false, parent);
          foreach (var n_ in x)
            yield return n_;
        }
    }
  
    /// <summary>
    /// Yields current only if it shows as a single row, meaning it is an event or collapsed and not
    /// under a collapsed ancestor, then every row after it.
    /// </summary>
    public static IEnumerable<TimelineNode> expandSiblingsOfNodesWithCollapsedAncestors(Timeline timeline, SuperListBoxController listBox, TimelineNode current)
    {
        var currentIsTimelineEvent = current.type is TimelineNodeType.TimelineEvent;
        var parentIdxQ = current.parentIdx;
        if (parentIdxQ.IsSome) {
          if (!listBox.HasCollapsedAncestor(current.idx) && (currentIsTimelineEvent || listBox.GetIsCollapsed(current.idx)))
            yield return current;
        }
        else if (currentIsTimelineEvent || listBox.GetIsCollapsed(current.idx)) {
          yield return current;
        }
        foreach (var n in expandSiblingsOfNodesWithCollapsedAncestorsToBottom(timeline, listBox, false, current))
          yield return n;
    }

    /// <summary>
    /// Mirror of traverseVisibleNodeGroups that visits children from last to first, so rows come
    /// out in reverse display order.
    /// </summary>
    public static IEnumerable<TimelineNode> expandChildrenOfNodesWithCollapsedAncestorsToTop(SuperListBoxController listBox, TimelineNode node)
    {
        switch (node.type.Tag) {
          case TimelineNodeType.Tags.TimelineEvent: {
            yield return node;
            break;
          }
          case TimelineNodeType.Tags.NodeGroup: {
            if (listBox.GetIsCollapsed(node.idx))
              yield return node;
            else
              foreach (var k in Operators.OperatorIntrinsics.RangeInt32(node.children.Count - 1, -1, 0))
                foreach (var n in expandChildrenOfNodesWithCollapsedAncestorsToTop(listBox, node.children[k]))
                  yield return n;
            break;
          }
          default: {
            if (listBox.GetIsCollapsed(node.idx))
              yield return node;
            else
              foreach (var k in Operators.OperatorIntrinsics.RangeInt32(node.children.Count - 1, -1, 0))
                foreach (var n in expandChildrenOfNodesWithCollapsedAncestorsToTop(listBox, node.children[k]))
                  yield return n;
            break;
          }
        }
    }
  }
}
