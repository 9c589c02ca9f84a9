/*
 * Works out which timeline nodes are collapsed, splits each simulation into time partitions with
 * running target-finish statistics, and turns the simulations of several data periods into
 * timeline event nodes. The collapsed choice is read in two places: root nodes get their flag from
 * iterateRootNodes and group nodes from nodeIsCollapsed. Per data period, the simulation is
 * partitioned first, then node ids are reserved, then blob builds that period's nodes.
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
        public abstract partial class IsCollapsedChoice
        {
            public class NodesInSetsAreCollapsed : IsCollapsedChoice
            {
                /// <summary>
                /// Ids of period root nodes to show collapsed; iterateRootNodes reads only this
                /// set.
                /// </summary>
                internal readonly HashSet<int> _collapsedPeriodRootNodes;
                /// <summary>
                /// Ids of group nodes to show collapsed; nodeIsCollapsed reads only this set.
                /// </summary>
                internal readonly HashSet<int> _collapsedSyntheticNodes;
                
                /// <summary>
                /// Keeps the given sets themselves rather than copies, so later changes by the
                /// caller to them show through.
                /// </summary>
                internal NodesInSetsAreCollapsed(HashSet<int> _collapsedPeriodRootNodes, HashSet<int> _collapsedSyntheticNodes)
                {
                    this._collapsedPeriodRootNodes = _collapsedPeriodRootNodes;
                    this._collapsedSyntheticNodes = _collapsedSyntheticNodes;
                }
                
                public HashSet<int> collapsedPeriodRootNodes => _collapsedPeriodRootNodes;
                
                public HashSet<int> collapsedSyntheticNodes => _collapsedSyntheticNodes;
            }
        }


        public static void iterateRootNodes(IsCollapsedChoice isCollapsedChoice, TimelineNode[] rootNodes)
        {
            // Only this choice can collapse a root node, by membership of its nodeId in the period
            // root set.
            if (isCollapsedChoice is IsCollapsedChoice.NodesInSetsAreCollapsed sets)
            {
                foreach (TimelineNode rootNode in rootNodes)
                    _iterateRootNode(isCollapsedChoice, sets.collapsedPeriodRootNodes.Contains(rootNode.nodeId), rootNode);
            }
            else
            {
                // Every other choice, _EveryGroupNodeIsCollapsed included, leaves all root nodes
                // expanded.
                foreach (TimelineNode rootNode in rootNodes)
                    _iterateRootNode(isCollapsedChoice, false, rootNode);
            }
        }

        /// <summary>
        /// A null group id is never collapsed, whatever the choice. A choice that is none of the
        /// three known kinds throws.
        /// </summary>
        public static bool nodeIsCollapsed(IsCollapsedChoice isCollapsedChoice, int? groupNodeId) =>
            groupNodeId != null && isCollapsedChoice switch
            {
                IsCollapsedChoice.NodesInSetsAreCollapsed sets => sets.collapsedSyntheticNodes.Contains(groupNodeId.Value),
                IsCollapsedChoice._NothingIsCollapsed => false,
                IsCollapsedChoice._EveryGroupNodeIsCollapsed => true,
                _ => throw new Exception($"{nameof(nodeIsCollapsed)}:ex01: Unknown {nameof(isCollapsedChoice)}. (de-vs-101)"),
            };

        public static (TypedIndexArray<SimulationEventPartition> partitions, TypedIndexArray<TargetFinishStats> targetFinishStats, Simulation.DiffSimulation sim) partitionSimulationByPlanOrFact(
            TimelinePartitionScheme partitionScheme,
            DateTime baseDate,
            Simulation.DiffSimulation sim)
        {
            // The scheme flags are tested in this order, and a scheme with none of them set falls
            // through to grouped partitioning.
            TypedIndexArray<SimulationEventPartition> partitions =
                partitionScheme.IsCompressedArray ? partitionSimulationCompressed(sim)
                : partitionScheme.IsDailyArray ? partitionSimulationDaily(baseDate, sim)
                : partitionScheme.IsWeeklyArray ? partitionSimulationWeekly(baseDate, sim)
                : partitionSimulationGrouped(sim);

            // One dictionary is passed to every getTargetFinishStats call for this simulation, in
            // partition order, so those calls cannot be reordered or run on their own.
            Dictionary<(int, TimelineSubEventType), (int, int)> subEventCounters = new Dictionary<(int, TimelineSubEventType), (int, int)>();

            // Takes the running target-finish number and a partition, and returns that partition's
            // stats together with the number advanced by its numTargets.
            Func<int, SimulationEventPartition, Tuple<TargetFinishStats, int>> updater = (targetFinish, evt) =>
            {
                TargetFinishStats stats = getTargetFinishStats(subEventCounters, sim, targetFinish, evt);
                return new Tuple<TargetFinishStats, int>(stats, targetFinish + stats.numTargets);
            };

            // Starting from sim.initialTargetFinish of 3, partitions with 2 and 4 targets are
            // given 3 and then 5. The final total of 9 is dropped, because only Item1, the array
            // of stats, is kept.
            TargetFinishStats[] vTargetFinishStats = Microsoft.FSharp.Collections.ArrayModule.MapFold(
                FuncConvert.FromFunc(updater),
                sim.initialTargetFinish,
                partitions.rawArrayUnsafe).Item1;

            // Returns the simulation it was given, so callers can keep partitions, stats and
            // simulation together.
            return (partitions, new TypedIndexArray<TargetFinishStats>(vTargetFinishStats), sim);
        }

        /// <summary>
        /// Partitions every simulation with the same scheme and base date, reserves a block of node
        /// ids per period, and returns one blob result per simulation in the order given.
        /// </summary>
        public static (TimelineNode node, PeriodTimelineEventNodes nodes)[] iterateDataPeriodAndCreateTimelineEvents<T>(
            TimelinePartitionScheme partitionScheme,
            DateTime baseDate,
            Types.UnifiedSchedule<T> unifiedSchedule,
            TypedIndexArray<SyntheticEventNode[]> syntheticNodeForests,
            Simulation.DiffSimulation[] simsPerDataPeriod)
        {
            (TypedIndexArray<SimulationEventPartition> partitions, TypedIndexArray<TargetFinishStats> targetFinishStats, Simulation.DiffSimulation sim)[] partitionedPerDataPeriod =
                simsPerDataPeriod.Select(sim => partitionSimulationByPlanOrFact(partitionScheme, baseDate, sim)).ToArray();

            // Node ids run on from one period to the next, starting at 0; with reservations 10 and
            // 5 the periods start at 0 and 10, so ids never clash across periods. A period reserves
            // as many ids as its tree has nodes, so the ids are the rows of the list box.
            TypedIndexArray<int> firstNodeIdPerPeriod = new TypedIndexArray<int>(
                Microsoft.FSharp.Collections.ArrayModule.MapFold(
                    FuncConvert.FromFunc<int, int, Tuple<int, int>>(
                        (firstNodeId, numNodes) => new Tuple<int, int>(firstNodeId, firstNodeId + numNodes * 1)),
                    0,
                    partitionedPerDataPeriod.Select(partitioned => countPeriodNodes(syntheticNodeForests, partitioned)).ToArray())
                .Item1);

            // The first node ids follow the simulations' positions in the array, the forests their
            // own period indexes, so simulations may come in any order.
            return partitionedPerDataPeriod
                .Select((partitioned, position) => blob(unifiedSchedule, partitionScheme, baseDate,
                    firstNodeIdPerPeriod.rawArrayUnsafe[position],
                    syntheticNodeForests.rawArrayUnsafe[partitioned.sim.diff.id],
                    partitioned.sim, partitioned.partitions, partitioned.targetFinishStats))
                .ToArray();
        }

        /// <summary>
        /// Fragments come lazily: a weak "Data Period: " label, the start date with its year, a
        /// weak arrow, then the finish date with its year.
        /// </summary>
        public static IEnumerable<TextFragment> getDataPeriodTextFragments(DateTime periodStartDate, DateTime periodFinishDate)
        {
            yield return new TextFragment("Data Period: ", false, TextFragmentEmphasis.Weak);
            foreach (TextFragment fragment in Da.Shared.Helpers.getNiceDateTimeFragmentsWithYear(periodStartDate))
                yield return fragment;
            yield return new TextFragment(" → ", false, TextFragmentEmphasis.Weak);
            foreach (TextFragment fragment in Da.Shared.Helpers.getNiceDateTimeFragmentsWithYear(periodFinishDate))
                yield return fragment;
        }
    }
}
