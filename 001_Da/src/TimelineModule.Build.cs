/*
 * Turns each period's diff simulation into the timeline tree that the list box shows. Two
 * partitioners cut a simulation's events into partitions: one per event in the compressed scheme,
 * or one per calendar day in the daily scheme, with schedule edits always standing alone. blob
 * sorts the partitions into progress ones and schedule-edit ones and hangs the edit ones under the
 * period's synthetic forest. It then builds nodes through buildTimelineNodeRecursive and the
 * event-node factory, all drawing ids from one shared counter. partitionDataset gathers every
 * period's tree in list order into a Timeline and then fills the list box from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Da.Shared;
using UtilFs.Collections;

namespace Da
{
    public static partial class TimelineModule
    {
        /// <summary>
        /// The push, pull and net of a node's stats as the list box shows them, the net also as a
        /// duration text.
        /// </summary>
        internal static PushPullSummary summarizePushPull(TargetFinishStats stats)
        {
            // The numeric net keeps its sign, and only the text is built from its magnitude. So a
            // net of -90 and a net of 90 give the same duration text.
            return new PushPullSummary(stats.push, stats.pull, stats.net,
                Helpers.getDurationString(FSharpValueOption<double>.ValueNone, Math.Abs(stats.net)));
        }

        /// <summary>
        /// One partition per calendar day the period's progress events cover (days start at
        /// midnight), clipped to the events; an event that runs past midnight is in the partitions
        /// of both days. Every schedule edit is a partition of its own.
        /// </summary>
        internal static TypedIndexArray<SimulationEventPartition> partitionSimulationDaily(DateTime baseDate, Simulation.DiffSimulation simulation)
        {
            Simulation.SimulationEvent[] events = simulation.Events.rawArrayUnsafe;
            List<SimulationEventPartition> partitions = new List<SimulationEventPartition>();
            // Where the partition of an event carried over from the previous day starts.
            int carriedFrom = int.MinValue;
            int i = 0;
            while (i < events.Length)
            {
                // A schedule edit gets a partition of its own at its own start and finish, and
                // carriedFrom is left as it was.
                if (events[i].Detail.IsScheduleEdit)
                {
                    partitions.Add(new SimulationEventPartition(events[i].Start, events[i].Finish, i, i));
                    i++;
                    continue;
                }
                // For an event carried over from the previous day, start is the midnight where it
                // was cut. Otherwise carriedFrom is int.MinValue, so the event's own start wins.
                int start = Math.Max(carriedFrom, events[i].Start);
                // day is the calendar date of that minute, and dayEnd is the number of minutes
                // from baseDate to the following midnight. Example: with baseDate at 08:00, a
                // start of 600 is 18:00 and dayEnd is 960.
                DateTime day = baseDate.AddMinutes(start).Date;
                int dayEnd = (int)(day.AddDays(1) - baseDate).TotalMinutes;
                int finish = start;
                int j = i;
                // Collects the run of following progress events that begin before midnight,
                // stopping at a schedule edit or at the end of the array. The first event always
                // qualifies, because its start is at or before start, which is before dayEnd, so j
                // ends above i.
                while (j < events.Length && !events[j].Detail.IsScheduleEdit && events[j].Start < dayEnd)
                {
                    // Each finish is cut at midnight, so a partition never runs into the next day.
                    finish = Math.Max(finish, Math.Min(events[j].Finish, dayEnd));
                    j++;
                }
                partitions.Add(new SimulationEventPartition(start, finish, i, j - 1));
                // When the run's last event passes midnight, the loop revisits that event with
                // carriedFrom set to midnight, and its remainder becomes the next day's partition.
                // Example with baseDate at midnight and one event from 600 to 2000: the partitions
                // are 600..1440 and then 1440..2000, both covering event index 0.
                if (events[j - 1].Finish > dayEnd)
                {
                    carriedFrom = dayEnd;
                    i = j - 1;
                }
                else
                {
                    // Otherwise the next run starts fresh at the first event after this run.
                    carriedFrom = int.MinValue;
                    i = j;
                }
            }
            return new TypedIndexArray<SimulationEventPartition>(partitions.ToArray());
        }

        /// <summary>
        /// Partitions every simulation of the dataset by the scheme, builds the timeline over the
        /// list box and fills the list box with the timeline's rows, collapsed as the choice says.
        /// </summary>
        public static DelayCalculation.PartitionedDataset partitionDataset(TimelinePartitionScheme partitionScheme, IsCollapsedChoice isCollapsedChoice, Controls.SuperListBoxController listBox, DelayCalculation.SimulatedDataset simulated)
        {
            Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule = simulated.unified.schedule;
            (TimelineNode node, PeriodTimelineEventNodes nodes)[] periods = iterateDataPeriodAndCreateTimelineEvents(
                partitionScheme, unifiedSchedule.plannedStart, unifiedSchedule, simulated.customized.syntheticEventForests, simulated.simulations.rawArrayUnsafe);

            // Every node in list order, which is id order.
            List<TimelineNode> allNodes = new List<TimelineNode>();
            // Visits the parent first, then each child's subtree in childNodes order. So
            // allNodes[k] is the node with id k, as long as ids were handed out in this same
            // order.
            void collect(TimelineNode node)
            {
                allNodes.Add(node);
                foreach (TimelineNode child in node.childNodes)
                    collect(child);
            }
            foreach (var period in periods)
                collect(period.node);
            // A lazy query that is enumerated twice below. It holds only event nodes, not period
            // roots or group nodes.
            IEnumerable<TimelineNode> eventNodes = periods.SelectMany(period => period.nodes.all.rawArrayUnsafe);

            // hasTimelineEvents is true when any period has an event node. maxPushPullSize is the
            // larger of maxBarPush and maxBarPull over all event nodes, or 0 when there are none.
            // firstNodeIdPerPeriod takes each period root's id.
            Timeline timeline = new Timeline(Guid.NewGuid(), partitionScheme,
                eventNodes.Any(),
                eventNodes.Select(n => Math.Max(n.targetFinishStats.maxBarPush, n.targetFinishStats.maxBarPull)).DefaultIfEmpty(0).Max(),
                new TypedIndexArray<TimelineNode>(periods.Select(period => period.node).ToArray()),
                new TypedIndexArray<TimelineNode>(allNodes.ToArray()),
                new TypedIndexArray<int>(periods.Select(period => period.node.id).ToArray()),
                new TypedIndexArray<PeriodTimelineEventNodes>(periods.Select(period => period.nodes).ToArray()),
                listBox);
            // addToListBox receives the finished timeline, so it has to run after the constructor
            // call.
            addToListBox(listBox, isCollapsedChoice, timeline);
            // The earlier stages of the simulated dataset are passed on unchanged alongside the
            // new timeline.
            return new DelayCalculation.PartitionedDataset(simulated, simulated.customized, simulated.analyzed, simulated.diffed, simulated.unified, timeline);
        }

        /// <summary>
        /// The compressed scheme: one partition per simulation event, spanning the event.
        /// </summary>
        internal static TypedIndexArray<SimulationEventPartition> partitionSimulationCompressed(Simulation.DiffSimulation simulation)
        {
            Simulation.SimulationEvent[] events = simulation.Events.rawArrayUnsafe;
            SimulationEventPartition[] partitions = new SimulationEventPartition[events.Length];
            // Schedule edits and progress events each get one partition, so the partition index
            // equals the event index here.
            for (int i = 0; i < events.Length; i++)
            {
                partitions[i] = new SimulationEventPartition(events[i].Start, events[i].Finish, i, i);
            }
            return new TypedIndexArray<SimulationEventPartition>(partitions);
        }

        /// <summary>
        /// The stats of several partitions taken as one: push, pull and net added up, the largest
        /// bars kept.
        /// </summary>
        internal static TargetFinishStats combineTargetFinishStats(int initialTargetFinish, IEnumerable<TargetFinishStats> stats)
        {
            // The bar maxima start at 0, so they stay 0 when there are no stats or only negative
            // bars. initialTargetFinish comes from the caller, not from the stats. Example: (push
            // 30, pull 10, net 20, bars 30/10) and (0, 45, -45, bars 0/45) give push 30, pull 55,
            // net -25, bars 30/45.
            int push = 0, pull = 0, net = 0, maxBarPush = 0, maxBarPull = 0;
            foreach (TargetFinishStats s in stats)
            {
                push += s.push;
                pull += s.pull;
                net += s.net;
                maxBarPush = Math.Max(maxBarPush, s.maxBarPush);
                maxBarPull = Math.Max(maxBarPull, s.maxBarPull);
            }
            return new TargetFinishStats(initialTargetFinish, push, pull, net, maxBarPush, maxBarPull);
        }

        /// <summary>
        /// Builds one data period's tree: the period root; under it the nodes of the period's
        /// synthetic forest (groups of schedule edits and their event leaves) and one event node
        /// per progress partition, in event order. Node ids count up from firstNodeId. Also returns
        /// the period's event nodes: all at their partition index, the progress ones and the
        /// schedule edit ones ordered by start.
        /// </summary>
        internal static (TimelineNode node, PeriodTimelineEventNodes nodes) blob<T>(
            Types.UnifiedSchedule<T> unifiedSchedule,
            TimelinePartitionScheme partitionScheme,
            DateTime baseDate,
            int firstNodeId,
            SyntheticEventNode[] syntheticNodeForest,
            Simulation.DiffSimulation simulation,
            TypedIndexArray<SimulationEventPartition> timelineEvts,
            TypedIndexArray<TargetFinishStats> partitionStats)
        {
            int period = simulation.diff.id;
            int periodStart = simulation.diff.before.dataDate;
            int periodFinish = simulation.diff.after.dataDate;
            // A zero-length period gets 0 instead of a division by zero. A period from 0 to 14400
            // gives 1/14400.
            double invPeriodLength = periodFinish == periodStart ? 0d : 1d / (periodFinish - periodStart);
            IReadOnlyList<TimelineNode> emptyReadOnlyList = System.Array.Empty<TimelineNode>();
            // One counter, passed to every node builder, so that all nodes of the period draw
            // their ids from it in the order they are built.
            FSharpRef<int> nodeId = new FSharpRef<int>(firstNodeId);
            SimulationEventPartition[] partitions = timelineEvts.rawArrayUnsafe;

            // A schedule edit's partition hangs under the forest leaf it was applied from, or
            // else under the remaining-duration updates slot; the other partitions are progress.
            HashSet<int> leafNodeIds = new HashSet<int>(syntheticNodeForest.SelectMany(SyntheticForest.traverse).Where(n => n.nodeType.IsLeaf).Select(n => n.nodeId));
            Dictionary<int, int> timelineEvtIdxByLeafNodeId = new Dictionary<int, int>();
            List<int> remDurationUpdateTimelineEvents = new List<int>();
            List<int> progressTimelineEvents = new List<int>();
            for (int p = 0; p < partitions.Length; p++)
            {
                // A partition is classified by its first simulation event. Under both schemes a
                // schedule edit always forms a partition on its own.
                if (simulation.Events.rawArrayUnsafe[partitions[p].StartIndex].Detail is Simulation.SimulationEventDetail.ScheduleEdit edit)
                {
                    // If two edits name the same leaf, the later partition index replaces the
                    // earlier one in the map.
                    if (edit.Item2.IsSome && leafNodeIds.Contains(edit.Item2.Value))
                        timelineEvtIdxByLeafNodeId[edit.Item2.Value] = p;
                    else
                        remDurationUpdateTimelineEvents.Add(p);
                }
                else
                {
                    progressTimelineEvents.Add(p);
                }
            }

            // Per forest node: how many partitions it holds, and for one that holds any, their
            // merged partition, combined stats and the first one's edit.
            Dictionary<int, int> numTimelineEventsByNodeId = new Dictionary<int, int>();
            Dictionary<int, TargetFinishStats> statsByNodeId = new Dictionary<int, TargetFinishStats>();
            Dictionary<int, SimulationEventPartition> partitionByNodeId = new Dictionary<int, SimulationEventPartition>();
            Dictionary<int, FSharpValueOption<AnnotatedSyntheticEvent>> representativeSyntheticEventByNodeId = new Dictionary<int, FSharpValueOption<AnnotatedSyntheticEvent>>();
            // Post-order walk over one tree: a node's list holds its own partitions plus those of
            // every descendant, so counts and merged spans grow toward the root. The list is
            // returned so the parent can add it to its own.
            List<int> collectTimelineEvents(SyntheticEventNode node)
            {
                List<int> evtIdxs = new List<int>();
                // The remaining-duration slot takes every remaining-duration partition of the
                // period at once.
                if (node.nodeType is SyntheticEventNodeType.Group group && group.Item.IsRemDurationUpdatesSlot)
                    evtIdxs.AddRange(remDurationUpdateTimelineEvents);
                else if (node.nodeType.IsLeaf && timelineEvtIdxByLeafNodeId.TryGetValue(node.nodeId, out int leafEvtIdx))
                    evtIdxs.Add(leafEvtIdx);
                foreach (SyntheticEventNode child in node.children)
                    evtIdxs.AddRange(collectTimelineEvents(child));
                // Sorting puts the lowest partition index first, and that partition's initial
                // target finish and edit represent the node. Example: partitions 7 and 3 under one
                // group give [3, 7], so the stats start from partition 3.
                evtIdxs.Sort();
                numTimelineEventsByNodeId[node.nodeId] = evtIdxs.Count;
                // A node without partitions gets only a count of 0. The other three dictionaries
                // have no entry for it, so lookups there must be guarded.
                if (evtIdxs.Count > 0)
                {
                    partitionByNodeId[node.nodeId] = mergePartitions(evtIdxs.Select(p => partitions[p]).ToArray());
                    statsByNodeId[node.nodeId] = combineTargetFinishStats(partitionStats.rawArrayUnsafe[evtIdxs[0]].initialTargetFinish, evtIdxs.Select(p => partitionStats.rawArrayUnsafe[p]));
                    // ValueNone only when the first partition does not begin with a schedule edit.
                    representativeSyntheticEventByNodeId[node.nodeId] =
                        simulation.Events.rawArrayUnsafe[partitions[evtIdxs[0]].StartIndex].Detail is Simulation.SimulationEventDetail.ScheduleEdit firstEdit
                            ? FSharpValueOption<AnnotatedSyntheticEvent>.NewValueSome(firstEdit.Item1)
                            : FSharpValueOption<AnnotatedSyntheticEvent>.ValueNone;
                }
                return evtIdxs;
            }
            // Fills all four dictionaries for every node of every tree before any timeline node is
            // built.
            foreach (SyntheticEventNode root in syntheticNodeForest)
                collectTimelineEvents(root);

            DateTime periodStartDate = baseDate.AddMinutes(periodStart);
            DateTime periodFinishDate = baseDate.AddMinutes(periodFinish);
            TextFragment[] periodText = getDataPeriodTextFragments(periodStartDate, periodFinishDate).ToArray();
            // The root is built before any child. Its partition spans the whole period and covers
            // events 0 through the last partition's end index; with no partitions that end is -1,
            // which makes an empty range. Its stats combine all partitions, starting from the
            // simulation's initial target finish.
            TimelineNode rootNode = makeNode(period, periodStart, invPeriodLength, emptyReadOnlyList, nodeId,
                TimelineNodeType.NewTimelinePeriod(new PeriodRecord<DateTime, DateTime>(periodStartDate, periodFinishDate)),
                new SimulationEventPartition(periodStart, periodFinish, 0, partitions.Length == 0 ? -1 : partitions[partitions.Length - 1].EndIndex),
                combineTargetFinishStats(simulation.initialTargetFinish, partitionStats.rawArrayUnsafe),
                FSharpValueOption<int>.ValueNone, new TimelineNodeDescription(periodText, periodText), TimelineEventDurationType.Finite,
                null, period, true);

            // Indexed by partition. It is filled by the loop below and by the recursive builder.
            TimelineNode[] timelineEventNodes = new TimelineNode[partitions.Length];
            List<TimelineNode> timelineSyntheticEventNodes = new List<TimelineNode>();
            // childNodes is filled in place, so it has to be the List<TimelineNode> that makeNode
            // created; otherwise the cast throws.
            List<TimelineNode> rootChildren = (List<TimelineNode>)rootNode.childNodes;
            // Binds the shared state and the root as parent, so each call supplies only a sibling
            // index and a forest node.
            Func<int, SyntheticEventNode, TimelineNode> createChild = createRecursive(unifiedSchedule, partitionScheme, simulation, timelineEvts, partitionStats,
                period, periodStart, invPeriodLength,
                timelineEvtIdxByLeafNodeId, statsByNodeId, partitionByNodeId, numTimelineEventsByNodeId, representativeSyntheticEventByNodeId,
                remDurationUpdateTimelineEvents, emptyReadOnlyList, timelineEventNodes, timelineSyntheticEventNodes, nodeId, rootNode);

            // The forest's roots and the progress partitions under the period root, each at its
            // first simulation event.
            IEnumerable<(int firstSimEventIdx, SyntheticEventNode forestNode, int progressEvtIdx)> children =
                syntheticNodeForest.Where(n => hasTimelineEvents(numTimelineEventsByNodeId, n))
                    .Select(n => (partitionByNodeId[n.nodeId].StartIndex, n, -1))
                    .Concat(progressTimelineEvents.Select(p => (partitions[p].StartIndex, (SyntheticEventNode)null, p)))
                    .OrderBy(c => c.Item1);
            // OrderBy is stable, so a forest root and a progress partition that start at the same
            // event stay in forest-first order. Example: a root whose merged span starts at event
            // 5, with progress partitions at events 0 and 7, gives progress 0, then the root, then
            // progress 7.
            foreach (var (_, forestNode, progressEvtIdx) in children)
            {
                if (forestNode != null)
                {
                    // The sibling index is the current child count, so indexes follow display
                    // order; the whole subtree of the forest root is built inside this call.
                    rootChildren.Add(createChild(rootChildren.Count, forestNode));
                    continue;
                }
                // A fresh factory bound to the root is made for each progress partition. The node
                // is stored at its partition index as well as added under the root.
                timelineEventNodes[progressEvtIdx] = createTimelineEventNode(unifiedSchedule, partitionScheme, simulation, timelineEvts, partitionStats,
                    period, periodStart, invPeriodLength, remDurationUpdateTimelineEvents, emptyReadOnlyList, nodeId, rootChildren.Count, rootNode)(rootChildren.Count, progressEvtIdx);
                rootChildren.Add(timelineEventNodes[progressEvtIdx]);
            }

            // Progress nodes are listed in partition order. The schedule-edit nodes collected by
            // the recursive builder are ordered by their partition start.
            return (rootNode, new PeriodTimelineEventNodes(
                new TypedIndexArray<TimelineNode>(timelineEventNodes),
                progressTimelineEvents.Select(p => timelineEventNodes[p]).ToArray(),
                timelineSyntheticEventNodes.OrderBy(n => n.partition.Start).ToArray()));
        }

        /// <summary>
        /// Builds the timeline node of one synthetic forest node under parent, at sibling position
        /// idx: a leaf's event node, or a group node with its children. The remaining-duration
        /// updates slot with a single event becomes that event's node. Every event node made goes
        /// into timelineEventNodes at its partition index and into timelineSyntheticEventNodes.
        /// </summary>
        internal static TimelineNode buildTimelineNodeRecursive<a>(
            Types.UnifiedSchedule<a> unifiedSchedule,
            TimelinePartitionScheme partitionScheme,
            Simulation.DiffSimulation simulation,
            TypedIndexArray<SimulationEventPartition> timelineEvts,
            TypedIndexArray<TargetFinishStats> partitionStats,
            int period,
            int periodStart,
            double invPeriodLength,
            Dictionary<int, int> timelineEvtIdxByLeafNodeId,
            Dictionary<int, TargetFinishStats> statsByNodeId,
            Dictionary<int, SimulationEventPartition> partitionByNodeId,
            Dictionary<int, int> numTimelineEventsByNodeId,
            Dictionary<int, FSharpValueOption<AnnotatedSyntheticEvent>> representativeSyntheticEventByNodeId,
            List<int> remDurationUpdateTimelineEvents,
            IReadOnlyList<TimelineNode> emptyReadOnlyList,
            TimelineNode[] timelineEventNodes,
            List<TimelineNode> timelineSyntheticEventNodes,
            FSharpRef<int> nodeId,
            int idx,
            TimelineNode parent,
            SyntheticEventNode node)
        {
            // Records an event node in both per-period collections. Every event node this method
            // makes passes through here.
            TimelineNode addEventNode(Func<int, int, TimelineNode> create, int siblingIdx, int evtIdx)
            {
                TimelineNode eventNode = create(siblingIdx, evtIdx);
                timelineEventNodes[evtIdx] = eventNode;
                timelineSyntheticEventNodes.Add(eventNode);
                return eventNode;
            }

            bool isRemDurationUpdatesSlot = node.nodeType is SyntheticEventNodeType.Group slot && slot.Item.IsRemDurationUpdatesSlot;
            // A leaf, or a slot holding exactly one remaining-duration partition, becomes a single
            // event node at this position with no group around it.
            if (node.nodeType.IsLeaf || (isRemDurationUpdatesSlot && remDurationUpdateTimelineEvents.Count == 1))
            {
                // The dictionary indexer throws for a leaf that has no partition. Callers only
                // pass nodes that hasTimelineEvents accepts.
                int evtIdx = node.nodeType.IsLeaf ? timelineEvtIdxByLeafNodeId[node.nodeId] : remDurationUpdateTimelineEvents[0];
                return addEventNode(createTimelineEventNode(unifiedSchedule, partitionScheme, simulation, timelineEvts, partitionStats,
                    period, periodStart, invPeriodLength, remDurationUpdateTimelineEvents, emptyReadOnlyList, nodeId, idx, parent), idx, evtIdx);
            }

            // The count, span and stats come from collectTimelineEvents, so they cover every
            // descendant partition.
            int numTimelineEvents = numTimelineEventsByNodeId[node.nodeId];
            SimulationEventPartition partition = partitionByNodeId[node.nodeId];
            // Marked Instant when the merged span has zero length, for example several edits all
            // at minute 480, and Finite otherwise. The forest node id is kept on the node.
            TimelineNode groupNode = makeNode(period, periodStart, invPeriodLength, emptyReadOnlyList, nodeId,
                TimelineNodeType.NewNodeGroup(new GroupRecord<int>(numTimelineEvents)), partition, statsByNodeId[node.nodeId],
                FSharpValueOption<int>.NewValueSome(node.nodeId),
                getGroupNodeDescription(numTimelineEvents, representativeSyntheticEventByNodeId[node.nodeId]),
                partition.Start == partition.Finish ? TimelineEventDurationType.Instant : TimelineEventDurationType.Finite,
                parent, idx, true);
            List<TimelineNode> groupChildren = (List<TimelineNode>)groupNode.childNodes;
            // The slot's children are its remaining-duration partitions, one event node each in
            // list order, with this group as parent. Its forest children are not visited in this
            // branch.
            if (isRemDurationUpdatesSlot)
            {
                Func<int, int, TimelineNode> create = createTimelineEventNode(unifiedSchedule, partitionScheme, simulation, timelineEvts, partitionStats,
                    period, periodStart, invPeriodLength, remDurationUpdateTimelineEvents, emptyReadOnlyList, nodeId, idx, groupNode);
                foreach (int evtIdx in remDurationUpdateTimelineEvents)
                    groupChildren.Add(addEventNode(create, groupChildren.Count, evtIdx));
            }
            else
            {
                // Other groups recurse into only those children that have partitions, with this
                // group as parent and sibling indexes counted from 0.
                Func<int, SyntheticEventNode, TimelineNode> createChild = createRecursive(unifiedSchedule, partitionScheme, simulation, timelineEvts, partitionStats,
                    period, periodStart, invPeriodLength,
                    timelineEvtIdxByLeafNodeId, statsByNodeId, partitionByNodeId, numTimelineEventsByNodeId, representativeSyntheticEventByNodeId,
                    remDurationUpdateTimelineEvents, emptyReadOnlyList, timelineEventNodes, timelineSyntheticEventNodes, nodeId, groupNode);
                foreach (SyntheticEventNode child in node.children.Where(c => hasTimelineEvents(numTimelineEventsByNodeId, c)))
                    groupChildren.Add(createChild(groupChildren.Count, child));
            }
            return groupNode;
        }
    }
}
