using System;
using System.Collections.Generic;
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
            return new PushPullSummary(stats.push, stats.pull, stats.net,
                Helpers.getDurationString(FSharpValueOption<double>.ValueNone, Math.Abs(stats.net)));
        }

        /// <summary>
        /// One partition per day the period's events cover, days counted from baseDate.
        /// </summary>
        internal static TypedIndexArray<SimulationEventPartition> partitionSimulationDaily(DateTime baseDate, Simulation.DiffSimulation simulation)
        {
            throw new NotImplementedException("pending: Build the timeline");
        }

        /// <summary>
        /// The compressed scheme: one partition per simulation event, spanning the event.
        /// </summary>
        internal static TypedIndexArray<SimulationEventPartition> partitionSimulationCompressed(Simulation.DiffSimulation simulation)
        {
            Simulation.SimulationEvent[] events = simulation.Events.rawArrayUnsafe;
            SimulationEventPartition[] partitions = new SimulationEventPartition[events.Length];
            for (int i = 0; i < events.Length; i++)
            {
                partitions[i] = new SimulationEventPartition(events[i].Start, events[i].Finish, i, i);
            }
            return new TypedIndexArray<SimulationEventPartition>(partitions);
        }

        /// <summary>
        /// The synthetic event forest of one data period, its node ids numbered from firstNodeId.
        /// </summary>
        internal static SyntheticEventNode[] constructSyntheticEventForest(SyntheticEvent[] solution, int firstNodeId)
        {
            throw new NotImplementedException("pending: Build the timeline");
        }

        /// <summary>
        /// Builds one data period's tree: the period root, the synthetic groups of its forest and
        /// one event leaf per partition, with the period's event node lookups.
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
            throw new NotImplementedException("pending: Build the timeline");
        }

        /// <summary>
        /// Builds the timeline node of one synthetic forest node (a group and its children, or a
        /// leaf's event nodes) under parent, at sibling position idx.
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
            FSharpRef<int> timelineEventNodesIdx,
            int idx,
            TimelineNode parent,
            SyntheticEventNode node)
        {
            throw new NotImplementedException("pending: Build the timeline");
        }
    }
}
