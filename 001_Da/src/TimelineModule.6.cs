/*
 * Supplies the factories and helpers used while building a timeline tree. One closure binds the
 * shared build state so children can be built recursively from just an index and a node. Another
 * turns an index into the event arrays into a leaf timeline-event node. A third turns an
 * accumulated (activity, sub-event type) entry into a display sub-event with its text, push/pull
 * totals and coordinates scaled to the parent event. The node factories pass the same nodeId
 * reference to every node they create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using Da.Shared;
using static Da.Shared.Helpers;

namespace Da {

public static partial class TimelineModule {

    /// <summary>
    /// Binds all the shared build state into a closure. This lets child nodes be created through
    /// buildTimelineNodeRecursive with only their index and node, and every call shares the same
    /// nodeId counter.
    /// </summary>
    static Func<int, SyntheticEventNode, TimelineNode> createRecursive<a>(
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
        TimelineNode timelineNode
        )
    =>
        (idx, node) => buildTimelineNodeRecursive(
            unifiedSchedule, partitionScheme, simulation, timelineEvts, partitionStats,
            period, periodStart, invPeriodLength,
            timelineEvtIdxByLeafNodeId, statsByNodeId, partitionByNodeId, numTimelineEventsByNodeId, representativeSyntheticEventByNodeId,
            remDurationUpdateTimelineEvents, emptyReadOnlyList, timelineEventNodes, timelineSyntheticEventNodes,
            nodeId, idx, timelineNode, node);

    // a node without an entry counts as having timeline events
    static bool hasTimelineEvents(Dictionary<int, int> numTimelineEventsByNodeId, SyntheticEventNode node)
    {
        if (numTimelineEventsByNodeId.TryGetValue(node.nodeId, out var numTimelineEvents)) {
            // An entry of zero makes the node count as having no timeline events, so the false
            // result comes only from a recorded count.
            return numTimelineEvents > 0;
        }
        return true;
    }

    /// <summary>
    /// Returns a factory mapping (idx, evtIdx) to a leaf node: idx is the child's position, evtIdx
    /// picks the event and its finish stats.
    /// </summary>
    static Func<int, int, TimelineNode> createTimelineEventNode<a>(
        Types.UnifiedSchedule<a> unifiedSchedule,
        TimelinePartitionScheme partitionScheme,
        Simulation.DiffSimulation simulation,
        TypedIndexArray<SimulationEventPartition> timelineEvts,
        TypedIndexArray<TargetFinishStats> partitionStats,
        int period,
        int periodStart,
        double invPeriodLength,
        List<int> remDurationUpdateTimelineEvents,
        IReadOnlyList<TimelineNode> emptyReadOnlyList,
        FSharpRef<int> nodeId,
        int siblingIdx,
        TimelineNode childNodesParent
        )
    =>
        (idx, evtIdx) =>
        {
            // The same evtIdx reads both raw arrays, so they must be index-aligned and evtIdx in
            // range for both; nothing checks bounds here.
            var timelineEvt = timelineEvts.rawArrayUnsafe[evtIdx];
            var stats = partitionStats.rawArrayUnsafe[evtIdx];
            var (name, durationType) = getEventDescription(unifiedSchedule, partitionScheme, simulation, timelineEvt);
            // The node is typed as a timeline event for evtIdx with no representative value. When
            // remDurationUpdateTimelineEvents holds exactly one entry, the caller's siblingIdx
            // replaces idx as the position. For example, with one entry, siblingIdx 3 and idx 0,
            // the node gets position 3.
            return makeNode(
                period,
                periodStart,
                invPeriodLength,
                emptyReadOnlyList,
                nodeId,
                TimelineNodeType.NewTimelineEvent(new EventRecord<int, bool>(evtIdx, true)),
                timelineEvt,
                stats,
                FSharpValueOption<int>.ValueNone,
                name,
                durationType,
                childNodesParent,
                remDurationUpdateTimelineEvents.Count == 1 ? siblingIdx : idx,
                false
            );
        };

    /// <summary>
    /// Builds a converter from one accumulator entry to a TimelineSubEvent; eventStart and
    /// invEventLength set the 0-to-1 frame used for its intervals and points.
    /// </summary>
    static Func<KeyValuePair<(int, TimelineSubEventType), TimelineSubEventAccumulator>, TimelineSubEvent> createTimelineSubEvent<a>(
        Types.ScheduleInputs<a> scheduleInputs,
        HashSet<int> actsWithForcedEarlyStarts,
        double eventStart,
        double invEventLength
        )
    =>
        kvp =>
        {
            var (activityId, subEventType) = kvp.Key;
            var accumulator = kvp.Value;

            // The text gives the accumulated postponed amount in the activity calendar's hours per
            // day, and is built only for the case that uses it.
            string durationText() =>
                getDurationString(FSharpValueOption<double>.NewValueSome(getHoursPerDay(scheduleInputs, activityId)), accumulator.postponed);

            string text;
            switch (subEventType) {
                case TimelineSubEventType.Postponement:
                    text = $"postponed by {durationText()}";
                    break;
                case TimelineSubEventType.EarlyStart:
                    text = $"started early by {durationText()}";
                    break;
                case TimelineSubEventType.Stall:
                    text = $"stalled for {durationText()}";
                    break;
                case TimelineSubEventType.EarlyFinish:
                    // An early finish of an activity in actsWithForcedEarlyStarts is worded as
                    // also having started early; other early finishes are not.
                    if (actsWithForcedEarlyStarts.Contains(activityId)) {
                        text = $"finished (and implicitly started) early by {durationText()}";
                    }
                    else {
                        text = $"finished early by {durationText()}";
                    }
                    break;
                default:
                    // Only the four cases above have text; any other sub-event type throws.
                    throw new Exception("impossible");
            }

            // The net change is plus minus minus, and its text uses the absolute value with no
            // hours-per-day. For example, plus 5 and minus 8 give change -3 and text built from 3.
            var change = accumulator.plus - accumulator.minus;
            var pushPullSummary = new PushPullSummary(accumulator.plus, accumulator.minus, change, getDurationString(FSharpValueOption<double>.ValueNone, Math.Abs(change)));

            // Each time is mapped as (t - eventStart) * invEventLength. For example, eventStart
            // 10, invEventLength 0.25 and t 12 give 0.5. Times outside the event fall below 0 or
            // above 1. The second item of each pair is kept unchanged.
            var intervals = accumulator.intervals
                .Select(t => (new CoordinateInterval((t.Item1.Start - eventStart) * invEventLength, (t.Item1.Finish - eventStart) * invEventLength), t.Item2))
                .ToArray();
            var points = accumulator.points
                .Select(t => ((t.Item1 - eventStart) * invEventLength, t.Item2))
                .ToArray();

            return new TimelineSubEvent(activityId, subEventType, text, pushPullSummary, new PushPullSequence(intervals, points));
        };
}

}
