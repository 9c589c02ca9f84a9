/*
 * Navigation helpers walk the timeline's nodes in list-box order, forward or backward from a node,
 * and filter that walk to find the nearest selectable nodes. Node pointers become event pointers
 * through a binary search by instant over a period's event nodes. Event pointers become simulation
 * pointers by picking the period's simulation. addToListBox fills a shared static item buffer from
 * the period nodes and passes it to the list box in one AddRange. The remaining code builds
 * timeline nodes and folds a partition's simulation events into one accumulator per activity and
 * sub-event type, then maps each accumulator to a TimelineSubEvent.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Da.Shared;

namespace Da
{
    public static partial class TimelineModule
    {
        /// <summary>
        /// Forwarded unchanged; unlike the other traversals it needs no timeline, only the list
        /// box.
        /// </summary>
        internal static IEnumerable<TimelineNode> traverseGroupChildren(Controls.SuperListBoxController listBox, TimelineNode node)
        {
            return traverseVisibleNodeGroups(listBox, node);
        }

        /// <summary>
        /// Forward walks take includeSelf, so the caller decides whether the start node is yielded;
        /// the backward walk below has no such flag.
        /// </summary>
        internal static IEnumerable<TimelineNode> traverseForward(Timeline timeline, Controls.SuperListBoxController listBox, bool includeSelf, TimelineNode node)
        {
            return expandSiblingsOfNodesWithCollapsedAncestorsToBottom(timeline, listBox, includeSelf, node);
        }

        internal static IEnumerable<TimelineNode> traverseExpandedFrontierForward(Timeline timeline, TimelineNode current)
        {
            // The list box is read from the timeline and includeSelf is true, so forward frontier
            // walks always start with the current node itself.
            Controls.SuperListBoxController listBox = timeline.listBox;
            return traverseForward(timeline, listBox, true, current);
        }

        internal static IEnumerable<TimelineNode> traverseGroupChildrenBackward(Controls.SuperListBoxController listBox, TimelineNode node)
        {
            return expandChildrenOfNodesWithCollapsedAncestorsToTop(listBox, node);
        }

        internal static IEnumerable<TimelineNode> traverseBackward(Timeline timeline, Controls.SuperListBoxController listBox, TimelineNode node)
        {
            return expandSiblingsOfNodesWithCollapsedAncestorsToTop(timeline, listBox, node);
        }

        internal static IEnumerable<TimelineNode> traverseExpandedFrontierBackward(Timeline timeline, TimelineNode current)
        {
            // Same pattern as the forward frontier walk, but the backward walk takes no
            // includeSelf argument.
            Controls.SuperListBoxController listBox = timeline.listBox;
            return traverseBackward(timeline, listBox, current);
        }

        public static FSharpValueOption<TimelineNode> tryGetFirstVisibleSelectableNode(Timeline timeline)
        {
            // The walk starts at the first period node, so the timeline must hold at least one;
            // indexing slot 0 of an empty array throws.
            UtilFs.Collections.TypedIndexArray<TimelineNode> periodNodes = timeline.periodNodes;
            // Because the forward walk includes the starting node, that node can itself be the
            // result if FirstSelectableFilter accepts it.
            return UtilFs.Collections.Seq.tryHeadv<TimelineNode>(
                SeqModule.Filter<TimelineNode>(new FirstSelectableFilter(timeline), traverseExpandedFrontierForward(timeline, periodNodes.rawArrayUnsafe[0])));
        }

        public static TimelineNode[] tryGetPrevVisibleSelectableNodes(int n, TimelineNodePtr current)
        {
            // The filter is built from both the pointer and its node, and the backward walk starts
            // from that node. tryTake bounds the filtered sequence by n before it is copied to an
            // array.
            TimelineNode node = current.Node;
            return SeqModule.ToArray<TimelineNode>(UtilFsCandidates.Seq.tryTake<TimelineNode>(n,
                SeqModule.Filter<TimelineNode>(new PrevSelectablesFilter(current, node), traverseExpandedFrontierBackward(current.timeline, node))));
        }

        public static TimelineNode[] tryGetNextVisibleSelectableNodes(int n, TimelineNodePtr current)
        {
            // The forward walk includes the current node, so whether that node appears in the
            // result depends only on NextSelectablesFilter.
            TimelineNode node = current.Node;
            return SeqModule.ToArray<TimelineNode>(UtilFsCandidates.Seq.tryTake<TimelineNode>(n,
                SeqModule.Filter<TimelineNode>(new NextSelectablesFilter(current, node), traverseExpandedFrontierForward(current.timeline, node))));
        }

        public static FSharpValueOption<TimelineNode> tryGetPrevVisibleSelectableNode(TimelineNodePtr current)
        {
            // Single-node version of the backward search: the first node that PrevSelectableFilter
            // accepts, as a value option.
            TimelineNode node = current.Node;
            return UtilFs.Collections.Seq.tryHeadv<TimelineNode>(
                SeqModule.Filter<TimelineNode>(new PrevSelectableFilter(current, node), traverseExpandedFrontierBackward(current.timeline, node)));
        }

        public static FSharpValueOption<TimelineNode> tryGetNextVisibleSelectableNode(TimelineNodePtr current)
        {
            // As above but forward. The walk includes the current node, so NextSelectableFilter
            // decides whether that node can be returned.
            TimelineNode node = current.Node;
            return UtilFs.Collections.Seq.tryHeadv<TimelineNode>(
                SeqModule.Filter<TimelineNode>(new NextSelectableFilter(current, node), traverseExpandedFrontierForward(current.timeline, node)));
        }

        /// <summary>
        /// Binary search for the event node whose partition contains instant, within the inclusive
        /// index range low..high, which must not be empty; partitions must be in ascending schedule
        /// order. Example with partitions [0,5], [5,10], [10,15] and instant 7: at mid 1, 7 is
        /// above 5, so low becomes 1. At mid 2, 7 &lt;= 10 and 7 &lt; 15, so high becomes 1. Then
        /// [5,10] contains 7 and index 1 is returned.
        /// </summary>
        internal static FSharpValueOption<int> findEventNodeIdx(UtilFs.Collections.TypedIndexArray<TimelineNode> timelineEventNodes, int instant, int low, int high)
        {
            while (true)
            {
                SimulationEventPartition time;
                if (low == high)
                {
                    // Containment is inclusive at both ends. If the one remaining node does not
                    // contain instant, the result is ValueNone rather than the nearest index.
                    time = timelineEventNodes.rawArrayUnsafe[low].partition;
                    if (time.scheduleStart <= instant && instant <= time.scheduleFinish)
                    {
                        return FSharpValueOption<int>.NewValueSome(low);
                    }
                    return FSharpValueOption<int>.ValueNone;
                }
                // Rounding the midpoint up keeps the loop moving: with low 3 and high 4, mid is 4,
                // so setting low = mid still narrows the range instead of repeating forever.
                int mid = (low + high + 1) / 2;
                time = timelineEventNodes.rawArrayUnsafe[mid].partition;
                // An instant equal to a partition's start goes left. In the example above, instant
                // 10 ends on the [5,10] node rather than [10,15].
                if (instant <= time.scheduleStart && instant < time.scheduleFinish)
                {
                    high = mid - 1;
                }
                else
                {
                    low = mid;
                }
            }
        }

        public static TimelineEventPtr convertToEventPtr(TimelineNodePtr nodePtr)
        {
            TimelineNode node = nodePtr.Node;
            // Event nodes are found by binary search over the period's current-iteration event
            // nodes, with the pointer's ptrIdx used as the instant.
            if (node.nodeType.IsTimelineEvent)
            {
                Timeline primaryTimeline = nodePtr.timeline;
                UtilFs.Collections.TypedIndexArray<TimelineNode> currentIteration = primaryTimeline.timelineEventNodesByPeriod.rawArrayUnsafe[node.periodIdx].nodesInCurrentIteration;
                int arrayToSearch_ptrIdx = nodePtr.ptrIdx;
                FSharpValueOption<int> findResult = findEventNodeIdx(currentIteration, arrayToSearch_ptrIdx, 0, currentIteration.rawArrayUnsafe.Length - 1);
                // A failed search falls back to event index 0 instead of ValueNone, so
                // timeline-event pointers always carry an index.
                FSharpValueOption<int> evtIdx = findResult.IsValueNone ? FSharpValueOption<int>.NewValueSome(0) : findResult;
                return new TimelineEventPtr(primaryTimeline, node.periodIdx, evtIdx, arrayToSearch_ptrIdx);
            }
            // Other node types use the node's last event index; the pointer's timeline and ptrIdx
            // are carried over unchanged.
            return new TimelineEventPtr(nodePtr.timeline, node.periodIdx, FSharpValueOption<int>.NewValueSome(getLastEventIdx(node)), nodePtr.ptrIdx);
        }

        public static Simulation.SimulationPtr convertToSimPtr(UtilFs.Collections.TypedIndexArray<Simulation.DiffSimulation> simulations, TimelineEventPtr evtPtr)
        {
            // The simulation is chosen by the pointer's period index, so the simulations array
            // must be indexed by period.
            Simulation.DiffSimulation simulation = simulations.rawArrayUnsafe[evtPtr.periodIdx];
            // ValueOption.Map leaves a ValueNone event index as ValueNone. A present index is
            // passed through EventIdxMapping, which is built from the whole event pointer.
            return new Simulation.SimulationPtr(simulation, Microsoft.FSharp.Core.ValueOption.Map<int, int>(new EventIdxMapping(evtPtr), evtPtr.evtIdx), evtPtr.ptrIdx);
        }

        public static List<Controls.SuperListBoxItem> addToListBoxBuf
        {
            get
            {
                // Returns a shared static list rather than a new one, so every call to
                // addToListBox reuses the same buffer.
                return TimelineEntries.ListBoxItems;
            }
        }

        public static void addToListBox(Controls.SuperListBoxController listBox, IsCollapsedChoice isCollapsedChoice, Timeline timeline)
        {
            // The buffer is shared between calls, so it is cleared first; without this, items from
            // the previous fill would be added to the list box again.
            addToListBoxBuf.Clear();
            // When collapse is given as sets, the collapsedPeriodRootNodes set is passed to the
            // per-node action along with the choice. Every other choice uses the action that adds
            // all nodes.
            if (isCollapsedChoice is IsCollapsedChoice.NodesInSetsAreCollapsed nodesInSets)
            {
                HashSet<int> collapsedPeriodRootNodes = nodesInSets._collapsedPeriodRootNodes;
                UtilFsCandidates.TIArray.iter<TimelineNode>(new AddNodesInSetsAction(isCollapsedChoice, collapsedPeriodRootNodes), timeline.periodNodes);
            }
            else
            {
                UtilFsCandidates.TIArray.iter<TimelineNode>(new AddAllNodesAction(isCollapsedChoice), timeline.periodNodes);
            }
            // All items reach the list box in a single AddRange, after every period node has been
            // visited.
            listBox.AddRange(addToListBoxBuf);
        }

        /// <summary>
        /// Counts one root node for the period, one node per partition and the synthetic group
        /// nodes of the period's forest. One is subtracted when numRemDurationUpdates is below 2.
        /// </summary>
        internal static int countPeriodNodes(UtilFs.Collections.TypedIndexArray<SyntheticEventNode[]> syntheticNodeForests, (UtilFs.Collections.TypedIndexArray<SimulationEventPartition>, UtilFs.Collections.TypedIndexArray<TargetFinishStats>, Simulation.DiffSimulation) periodData)
        {
            // The partition count comes from Item1 and the simulation from Item3. The forest is
            // looked up by the simulation's diff id, not by period.
            UtilFs.Collections.TypedIndexArray<SimulationEventPartition> partitions = periodData.Item1;
            Simulation.DiffSimulation simulation = periodData.Item3;
            // Example: 4 partitions and 3 group nodes with numRemDurationUpdates 1 give 1 + 4 + 3
            // - 1 = 7; with numRemDurationUpdates 2 or more the count is 8.
            return 1 + partitions.rawArrayUnsafe.Length
                + SyntheticForest.countNumGroupNodesInForest(syntheticNodeForests.rawArrayUnsafe[simulation.diff.id])
                + (simulation.numRemDurationUpdates < 2 ? -1 : 0);
        }

        /// <summary>
        /// nodeId is a counter shared across calls and is post-incremented, so ids follow creation
        /// order. The notch is the partition's position scaled into the period. For example, with
        /// periodStart 100 and invPeriodLength 0.1 (a length of 10), a partition spanning 103 to
        /// 107 gives the notch (0.3, 0.7). Leaves share the empty list passed in instead of
        /// allocating one. A null parent (a period root) gives a node with no parent.
        /// </summary>
        internal static TimelineNode makeNode(int period, int periodStart, double invPeriodLength, IReadOnlyList<TimelineNode> emptyReadOnlyList, FSharpRef<int> nodeId, TimelineNodeType nodeType, SimulationEventPartition partition, TargetFinishStats stats, FSharpValueOption<int> syntheticNodeId, TimelineNodeDescription desc, Da.Shared.TimelineEventDurationType durationType, TimelineNode parent, int siblingIdx, bool allocateChildren)
        {
            int localId = nodeId.contents;
            nodeId.contents = nodeId.contents + 1;
            // Positions are not clamped, so a partition that reaches outside the period gives
            // notch values below 0 or above 1.
            Da.Shared.Interval notch = new Da.Shared.Interval((partition.scheduleStart - periodStart) * invPeriodLength, (partition.scheduleFinish - periodStart) * invPeriodLength);
            // Push/pull statistics are summarized once here and stored on the node next to the raw
            // stats.
            Da.Shared.PushPullSummary statistics = summarizePushPull(stats);
            IReadOnlyList<TimelineNode> children = allocateChildren ? new List<TimelineNode>() : emptyReadOnlyList;
            // siblingIdx and the children list are stored as given; this method does not add the
            // new node to its parent's children.
            return new TimelineNode(localId, period, nodeType, partition, stats, syntheticNodeId, desc, durationType, notch, statistics, parent == null ? FSharpValueOption<TimelineNode>.ValueNone : FSharpValueOption<TimelineNode>.NewValueSome(parent), siblingIdx, children);
        }

        /// <summary>
        /// Returns the accumulator for an (activity, sub-event type) pair. On first use it creates
        /// one with zero counters and empty increment lists and stores it. Callers change fields on
        /// the returned accumulator without storing it again.
        /// </summary>
        private static TimelineSubEventAccumulator getOrAddSubEventAccumulator(Dictionary<(int, TimelineSubEventType), TimelineSubEventAccumulator> propEvtAccumulator, int activityId, TimelineSubEventType type_)
        {
            (int, TimelineSubEventType) curKey = (activityId, type_);
            FSharpValueOption<TimelineSubEventAccumulator> matchValue = UtilFs.General.tryGetValue<(int, TimelineSubEventType), TimelineSubEventAccumulator>(propEvtAccumulator, curKey);
            if (matchValue.IsValueNone)
            {
                TimelineSubEventAccumulator created = new TimelineSubEventAccumulator(0, 0, 0, new List<(Da.Shared.CoordinateInterval, Da.Shared.PushPullType)>(), new List<(double, Da.Shared.PushPullType)>());
                propEvtAccumulator.Add((activityId, type_), created);
                return created;
            }
            return matchValue.Item;
        }

        /// <summary>
        /// Only critical events count. A positive delta adds to push; a zero or negative delta adds
        /// its magnitude to pull. Example: delta -3 leaves push alone and raises pull by 3, and
        /// delta 0 changes neither.
        /// </summary>
        private static void addCriticalPushPull(TimelineSubEventAccumulator curValue, Simulation.Criticality criticality, int delta)
        {
            if (criticality.Equals(Simulation.Criticality.Critical))
            {
                curValue.push = curValue.push + (0 < delta ? delta : 0);
                curValue.pull = curValue.pull - (0 < delta ? 0 : delta);
            }
        }

        /// <summary>
        /// Zero duration counts as a push here. The early-actual rule in collectSubEvents differs:
        /// there, zero maps to NormalCutback.
        /// </summary>
        private static Da.Shared.PushPullType getJumpPushPullType(Simulation.Criticality criticality, int duration)
        {
            if (criticality.IsCritical)
            {
                return duration >= 0 ? Da.Shared.PushPullType.CriticalPush : Da.Shared.PushPullType.CriticalCutback;
            }
            return duration >= 0 ? Da.Shared.PushPullType.NormalPush : Da.Shared.PushPullType.NormalCutback;
        }

        /// <summary>
        /// Walks the partition's simulation events from firstEventNodeIdx to lastEventNodeIdx
        /// inclusive and folds them into one accumulator per activity and sub-event type. Jumps and
        /// early actuals record point increments at the event time; postponing or stalling
        /// intervals record clipped coordinate ranges. Any other event detail throws.
        /// </summary>
        internal static TimelineSubEvent[] collectSubEvents<T>(Simulation.DiffSimulation simulation, Types.ScheduleInputs<T> scheduleInputs, SimulationEventPartition partition, Unit unitVar)
        {
            Dictionary<(int, TimelineSubEventType), TimelineSubEventAccumulator> propEvtAccumulator = new Dictionary<(int, TimelineSubEventType), TimelineSubEventAccumulator>();
            // Activities with a forced early start are gathered here, and the set is passed to
            // createTimelineSubEvent for every entry.
            HashSet<int> forcedFinishes = new HashSet<int>();
            for (int i = partition.firstEventNodeIdx; i <= partition.lastEventNodeIdx; i++)
            {
                Simulation.SimulationEvent node = simulation.simulationEvents.rawArrayUnsafe[i];
                Simulation.SimulationEventDetail detail = node.detail;
                if (detail is Simulation.SimulationEventDetail.StartJumps startJumps)
                {
                    foreach (Simulation.StartJump startJump in startJumps.item)
                    {
                        TimelineSubEventType type_ = startJump.isPostponement ? TimelineSubEventType.Postponement : TimelineSubEventType.Stall;
                        TimelineSubEventAccumulator curValue = getOrAddSubEventAccumulator(propEvtAccumulator, startJump.activityId, type_);
                        // Jumps change push and pull but never amount; only early actuals and
                        // intervals add to amount.
                        addCriticalPushPull(curValue, startJump.criticality, node.duration);
                        Da.Shared.PushPullType pushPull = getJumpPushPullType(startJump.criticality, node.duration);
                        curValue.localIncrements.Add(((double)node.time, pushPull));
                    }
                }
                else if (detail is Simulation.SimulationEventDetail.FinishJumps finishJumps)
                {
                    foreach (Simulation.FinishJump finishJump in finishJumps.item)
                    {
                        TimelineSubEventType type_ = finishJump.isPostponement ? TimelineSubEventType.Postponement : TimelineSubEventType.Stall;
                        TimelineSubEventAccumulator curValue = getOrAddSubEventAccumulator(propEvtAccumulator, finishJump.activityId, type_);
                        addCriticalPushPull(curValue, finishJump.criticality, node.duration);
                        Da.Shared.PushPullType pushPull = getJumpPushPullType(finishJump.criticality, node.duration);
                        curValue.localIncrements.Add(((double)node.time, pushPull));
                    }
                }
                else if (detail is Simulation.SimulationEventDetail.EarlyActuals earlyActuals)
                {
                    foreach (Simulation.EarlyActual earlyActual in earlyActuals.item)
                    {
                        TimelineSubEventType type_ = earlyActual.isStart ? TimelineSubEventType.EarlyStart : TimelineSubEventType.EarlyFinish;
                        TimelineSubEventAccumulator curValue = getOrAddSubEventAccumulator(propEvtAccumulator, earlyActual.activityId, type_);
                        // Amount grows by each early actual's working-time delta, while push and
                        // pull follow the event duration.
                        curValue.amount = curValue.amount + earlyActual.workingTimeDelta;
                        addCriticalPushPull(curValue, earlyActual.criticality, node.duration);
                        Da.Shared.PushPullType pushPull;
                        // Critical early actuals split three ways: a positive duration gives
                        // CriticalPush, zero gives NormalCutback and a negative duration gives
                        // CriticalCutback. Non-critical ones give NormalPush only when the
                        // duration is positive.
                        if (earlyActual.criticality.IsCritical)
                        {
                            if (node.duration > 0)
                            {
                                pushPull = Da.Shared.PushPullType.CriticalPush;
                            }
                            else if (node.duration == 0)
                            {
                                pushPull = Da.Shared.PushPullType.NormalCutback;
                            }
                            else
                            {
                                pushPull = Da.Shared.PushPullType.CriticalCutback;
                            }
                        }
                        else
                        {
                            pushPull = node.duration > 0 ? Da.Shared.PushPullType.NormalPush : Da.Shared.PushPullType.NormalCutback;
                        }
                        curValue.localIncrements.Add(((double)node.time, pushPull));
                        // A forced start is recorded by activity id in forcedFinishes.
                        if (earlyActual.forcedStart)
                        {
                            forcedFinishes.Add(earlyActual.activityId);
                        }
                    }
                }
                else if (detail is Simulation.SimulationEventDetail.Interval intervals)
                {
                    // The event's span, from time to lastWorkingPeriodIdx, is clipped to the
                    // partition: start is the later of the two starts and finish the earlier of
                    // the two finishes. Example: partition 100..110 and event 95..104 give
                    // 100..104, a length of 4.
                    int clipStart = partition.scheduleStart < node.time ? node.time : partition.scheduleStart;
                    int clipFinish = partition.scheduleFinish < node.lastWorkingPeriodIdx ? partition.scheduleFinish : node.lastWorkingPeriodIdx;
                    int clipLength = clipFinish - clipStart;
                    // The duration's sign times the clipped length is what addCriticalPushPull
                    // receives. A critical interval with negative duration and a clip of 4
                    // therefore raises pull by 4.
                    int unitPushSign = Math.Sign(node.duration) * clipLength;
                    foreach (Simulation.ActivityInterval interval_2 in intervals.item)
                    {
                        // Only postponing and stalling intervals become sub-events; intervals with
                        // other statuses are skipped.
                        if (interval_2.status != Simulation.IntervalStatus.Postponing && interval_2.status != Simulation.IntervalStatus.Stalling)
                        {
                            continue;
                        }
                        TimelineSubEventType type_ = interval_2.status == Simulation.IntervalStatus.Postponing ? TimelineSubEventType.Postponement : TimelineSubEventType.Stall;
                        TimelineSubEventAccumulator curValue = getOrAddSubEventAccumulator(propEvtAccumulator, interval_2.activityId, type_);
                        curValue.amount = curValue.amount + clipLength;
                        addCriticalPushPull(curValue, interval_2.criticality, unitPushSign);
                        // The push/pull type follows the sign of the raw duration, with zero
                        // counting as push.
                        Da.Shared.PushPullType pushPull = getJumpPushPullType(interval_2.criticality, node.duration);
                        List<(Da.Shared.CoordinateInterval, Da.Shared.PushPullType)> inducedIncrements = curValue.inducedIncrements;
                        // Induced ranges are kept as runs. A range that starts where the last one
                        // finished and has the same type extends it; otherwise it is appended.
                        // Example: a last entry (100..104, push) and a new push clip 104..107
                        // become (100..107, push).
                        if (inducedIncrements.Count == 0)
                        {
                            inducedIncrements.Add((new Da.Shared.CoordinateInterval(clipStart, clipFinish), pushPull));
                            continue;
                        }
                        (Da.Shared.CoordinateInterval curIncr, Da.Shared.PushPullType curIncrType) = inducedIncrements[inducedIncrements.Count - 1];
                        if (curIncr.Finish == clipStart && curIncrType == pushPull)
                        {
                            inducedIncrements[inducedIncrements.Count - 1] = (new Da.Shared.CoordinateInterval(curIncr.Start, clipFinish), pushPull);
                            continue;
                        }
                        inducedIncrements.Add((new Da.Shared.CoordinateInterval(clipStart, clipFinish), pushPull));
                    }
                }
                else
                {
                    throw new Exception("impossible");
                }
            }
            double periodStart = partition.scheduleStart;
            double periodLength = partition.scheduleFinish - periodStart;
            // A zero-length partition gives a scale of 0 instead of dividing by zero. periodStart
            // and this scale go to createTimelineSubEvent along with each accumulated entry.
            double invClipLength = periodLength == 0d ? 0d : 1d / periodLength;
            return SeqModule.ToArray<TimelineSubEvent>(
                SeqModule.Map<KeyValuePair<(int, TimelineSubEventType), TimelineSubEventAccumulator>, TimelineSubEvent>(
                    FuncConvert.FromFunc(createTimelineSubEvent(scheduleInputs, forcedFinishes, periodStart, invClipLength)),
                    propEvtAccumulator));
        }

        /// <summary>
        /// Looks up the activity's calendar through its calendarId and returns that calendar's
        /// working hours per day.
        /// </summary>
        internal static double getHoursPerDay<T>(Types.ScheduleInputs<T> scheduleInputs, int actId)
        {
            UtilFs.Collections.TypedIndexArray<Types.UnifiedCalendarVersion> calendars = scheduleInputs.calendars;
            int calendarId = scheduleInputs.activities.rawArrayUnsafe[actId].calendarId;
            return calendars.rawArrayUnsafe[calendarId].workingTimeCalendar.HoursPerDay;
        }

        public static TimelineSubEvent[] getSubEvents<T>(Simulation.DiffSimulation simulation, Types.ScheduleInputs<T> scheduleInputs, Timeline timeline, SimulationEventPartition partition)
        {
            // Only the partition's first event is checked. A Ready detail there gives an empty
            // result, since collectSubEvents throws on any detail other than jumps, early actuals
            // and intervals.
            Simulation.SimulationEvent node = simulation.simulationEvents.rawArrayUnsafe[partition.firstEventNodeIdx];
            if (node.detail.IsReady)
            {
                return new TimelineSubEvent[0];
            }
            return collectSubEvents<T>(simulation, scheduleInputs, partition, null);
        }
    }
}
