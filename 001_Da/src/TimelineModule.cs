/*
 * Splits a simulation's event list into contiguous partitions and computes slack statistics for
 * each one. partitionSimulationGrouped follows critical postponements and stalls per activity and
 * merges two sorted sets of boundary indices into partitions. partitionSimulationWeekly takes
 * daily partitions, groups them by year-week and merges each group with mergePartitions.
 * getTargetFinishStats builds stats directly for a partition whose first event is excess; for any
 * other partition it calls computeTargetFinishStats, which sums slack over the partition's events
 * and per-activity counters in a dictionary the caller supplies. The remaining properties return
 * timeline texts and descriptions from TimelineEntries unchanged.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Da.Shared;
using static Da.Simulation;
using UtilFs.Collections;
using static System.Math;

namespace Da
{
    public static partial class TimelineModule
    {
        /// Partitions simulation events into groups by an index
        /// on the basis that partition boundaries are formed
        /// by at least one critical activity that queues on the boundary.
        /// There are no gaps between two adjacent partitions.
        /// Partitioning is based on activity encoded identity only.
        internal static TypedIndexArray<SimulationEventPartition> partitionSimulationGrouped(DiffSimulation simulation)
        {
            /// Maps activity's encoded identities to pairs of (isPostponement, index of the latest simulation event)
            /// so that a change between postponement and stall is taken into account
            Dictionary<int, (bool, int)> queueTracker = new Dictionary<int, (bool, int)>();
            // Boundaries caused by single events. A value b means a new partition starts at event
            // index b. Values are added in ascending order and never repeat, so the merge below
            // can step through this list one entry at a time.
            List<int> partitionBoundaries = new List<int>();
            /// all new partition boundaries obtained from activities
            List<int> newPartitionBoundaries = new List<int>();

            // Each event index i is visited once in order, so the index stored in queueTracker is
            // always the latest event at which that activity queued.
            for (int i = 0; i < simulation.Events.rawArrayUnsafe.Length; i++)
            {
                SimulationEvent simEvent = simulation.Events.rawArrayUnsafe[i * 1];
                // newPartition asks for a boundary before event i. insertMark also asks for one
                // after event i, which puts event i in a partition of its own.
                bool newPartition = false;
                bool insertMark = false;

                switch (simEvent.Detail)
                {
                    // Only critical jumps are tracked. Non-critical jumps leave queueTracker and
                    // the boundaries unchanged.
                    case SimulationEventDetail.StartJumps startJumps:
                        {
                            foreach (StartJump startJump in startJumps.item)
                            {
                                if (startJump.criticality.IsCritical)
                                {
                                    int encoded = startJump.activityId;

                                    // new partition when there is an activity encoded identity 
                                    // that was not tracked before or changes between postponement and stall
                                    if (!queueTracker.TryGetValue(encoded, out var queueTuple))
                                    {
                                        // The first critical jump of an activity opens a run, and
                                        // a new partition starts at this event.
                                        queueTracker.Add(startJump.activityId, (startJump.isPostponement, i * 1));
                                        newPartition = true;
                                    }
                                    else
                                    {
                                        var (isPostponement, startInterval) = queueTuple;
                                        if (isPostponement == startJump.isPostponement)
                                        {
                                            queueTracker[startJump.activityId] = (isPostponement, i * 1);
                                        }
                                        else
                                        {
                                            // The old run ends after the last event where the
                                            // activity queued in its previous mode. For example,
                                            // if it postponed up to event 4 and stalls at event 7,
                                            // boundary 5 is added here and boundary 7 is added by
                                            // newPartition, so events 5 and 6 form their own
                                            // partition.
                                            newPartitionBoundaries.Add(startInterval + 1);
                                            queueTracker[startJump.activityId] = (startJump.isPostponement, i * 1);
                                            newPartition = true;
                                        }
                                    }
                                }
                            }

                            break;
                        }

                    // Finish jumps follow exactly the same run and boundary rules as start jumps,
                    // and they share the same tracker entries.
                    case SimulationEventDetail.FinishJumps finishJumps:
                        {
                            foreach (FinishJump finishJump in finishJumps.item)
                            {
                                if (finishJump.criticality.IsCritical)
                                {
                                    int encoded = finishJump.activityId;

                                    // new partition when there is an activity encoded identity 
                                    // that was not tracked before or changes between postponement and stall
                                    if (!queueTracker.TryGetValue(encoded, out var queueTuple))
                                    {
                                        queueTracker.Add(finishJump.activityId, (finishJump.isPostponement, i * 1));
                                        newPartition = true;
                                    }
                                    else
                                    {
                                        var (isPostponement, startInterval) = queueTuple;
                                        if (isPostponement == finishJump.isPostponement)
                                        {
                                            queueTracker[finishJump.activityId] = (isPostponement, i * 1);
                                        }
                                        else
                                        {
                                            newPartitionBoundaries.Add(startInterval + 1);
                                            queueTracker[finishJump.activityId] = (finishJump.isPostponement, i * 1);
                                            newPartition = true;
                                        }
                                    }
                                }
                            }

                            break;
                        }

                    case SimulationEventDetail.EarlyActuals earlyActuals:
                        {
                            // Only early actuals with a negative duration split the timeline. Each
                            // critical one isolates this event and stops tracking the activity.
                            if (simEvent.Duration < 0)
                            {
                                foreach (EarlyActual earlyActual in earlyActuals.item)
                                {
                                    if (earlyActual.criticality.IsCritical)
                                    {
                                        newPartition = true;
                                        insertMark = true;
                                        // The entry is dropped so that the activity's next
                                        // critical queue event counts as a first sighting and
                                        // opens a new partition.
                                        bool removed = queueTracker.Remove(earlyActual.activityId);
                                    }
                                }
                            }

                            break;
                        }

                    case SimulationEventDetail.Interval intervals:
                        {
                            foreach (ActivityInterval interval in intervals.item)
                            {
                                switch (interval.status)
                                {
                                    // A gone activity that was being tracked closes its run after
                                    // the last event at which it queued. It adds no boundary at
                                    // the current event.
                                    case IntervalStatus.Gone:
                                        {
                                            var encoded = interval.activityId;

                                            // The activity disappeared before it was tracked, so there is no boundary
                                            if (!queueTracker.TryGetValue(encoded, out var queueTuple))
                                                continue;

                                            var (_, startInterval) = queueTuple;

                                            newPartitionBoundaries.Add(startInterval + 1);

                                            bool removed = queueTracker.Remove(interval.activityId);

                                            continue;
                                        }
                                    case IntervalStatus.Postponing:
                                    case IntervalStatus.Stalling:
                                        {
                                            if (interval.criticality.IsCritical)
                                            {
                                                // Postponing and stalling intervals are mapped onto
                                                // the same isPostponement flag that jumps use, so
                                                // jumps and intervals of one activity make up a
                                                // single run.
                                                bool isPostponement = interval.status == IntervalStatus.Postponing;
                                                var encoded = interval.activityId;

                                                //new partition when activity was not tracked before.
                                                if (!queueTracker.TryGetValue(encoded, out var queueTuple))
                                                {
                                                    queueTracker.Add(interval.activityId, (isPostponement, i * 1));
                                                    newPartition = true;
                                                }
                                                else
                                                {
                                                    // Activity was tracked before
                                                    var (prevIsPostponement, startInterval) = queueTuple;
                                                    //It is the same type of event. Just update index.
                                                    if (prevIsPostponement == isPostponement)
                                                    {
                                                        queueTracker[interval.activityId] = (prevIsPostponement, i * 1);
                                                    }
                                                    else
                                                    {
                                                        //Different type of event. 
                                                        newPartitionBoundaries.Add(startInterval + 1);
                                                        queueTracker[interval.activityId] = (isPostponement, i * 1);
                                                        newPartition = true;
                                                    }
                                                }
                                            }

                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                            break;
                        }

                    // There is always excess in the last simulation event
                    default:
                        // We want to insert an after-last-simulation-event index
                        newPartition = true;
                        insertMark = true;
                        break;
                }

                // Several activities can request a boundary at the same event; only one entry is
                // kept. Event 0 opens the first partition anyway, so it adds no boundary.
                if (newPartition && i > 0)
                {
                    // Only add this index if it was not the last one added, to avoid duplicates
                    if (partitionBoundaries.Count == 0 || partitionBoundaries[partitionBoundaries.Count - 0 - 1] != i * 1)
                    {
                        // The check compares only the last entry, which is enough because entries
                        // are added in ascending order.
                        partitionBoundaries.Add(i * 1);
                    }
                }

                // Unconditionally add a new boundary after this event
                if (insertMark)
                {
                    // For the last event this adds the event count itself. The merge then ends a
                    // partition at the last event, and no trailing partition follows.
                    partitionBoundaries.Add((i + 1) * 1);
                }
            }

            // Pick up the partition boundaries of the activities that are still tracked
            foreach (var kv in queueTracker)
            {
                // Runs still open at the end close after their last queue event. That index can
                // equal the event count, in which case it ends the final partition exactly.
                var (_, startInterval) = kv.Value;
                newPartitionBoundaries.Add(startInterval + 1);
            }

            // Sort in ascending order
            newPartitionBoundaries.Sort();

            // The merge walks both ascending lists at the same time, like the merge step of merge
            // sort. Each step takes the smaller head as the end of the current partition.
            List<SimulationEventPartition> all = new List<SimulationEventPartition>();

            // startIndex is the first event of the partition being built. The other two variables
            // are read positions in the two boundary lists.
            int startIndex = 0;
            int intervalBoundariesIndex = 0;
            int queueBoundaryIndex = 0;

            // Merge both sorted boundary lists
            while (intervalBoundariesIndex < partitionBoundaries.Count ||
                queueBoundaryIndex < newPartitionBoundaries.Count)
            {
                // int.MaxValue marks a list that has run out, so the other list's head always wins
                // the comparison.
                int intervalBoundary = intervalBoundariesIndex < partitionBoundaries.Count
                    ? partitionBoundaries[intervalBoundariesIndex]
                    : int.MaxValue;

                int queueBoundary = queueBoundaryIndex < newPartitionBoundaries.Count
                    ? newPartitionBoundaries[queueBoundaryIndex]
                    : int.MaxValue;

                // Every boundary is at least 1, and both lists are consumed past each chosen
                // value, so nextIndex is always greater than startIndex and no partition is empty.
                int nextIndex = intervalBoundary < queueBoundary ? intervalBoundary : queueBoundary;

                // nextIndex represents the next index taken among intervalBoundary and queueBoundary

                SimulationEventPartition partition = new SimulationEventPartition(
                    // Start time
                    simulation.Events.rawArrayUnsafe[startIndex].Start,
                    // End time of the last event of the partition
                    simulation.Events.rawArrayUnsafe[nextIndex - 1].Finish,
                    // StartIndex
                    startIndex,
                    // EndIndex
                    nextIndex - 1
                );

                // The partition covers events startIndex to nextIndex - 1. Its times come from the
                // Start of its first event and the Finish of its last event.
                all.Add(partition);

                startIndex = nextIndex;

                // For both boundaries, move the index if they are used to terminate the current partition
                if (intervalBoundary == nextIndex)
                {
                    // The event-boundary list has no duplicates, so a single step moves past the
                    // value that was used.
                    ++intervalBoundariesIndex;
                }

                // The queue-boundary list can hold the same index several times, for example when
                // several activities end runs after the same event. All copies are skipped so they
                // don't produce empty partitions.
                while (queueBoundaryIndex < newPartitionBoundaries.Count && newPartitionBoundaries[queueBoundaryIndex] == nextIndex)
                {
                    ++queueBoundaryIndex;
                }
            }

            // Add the last partition if there are events left
            if (startIndex < simulation.Events.rawArrayUnsafe.Length)
            {
                // Events after the last boundary form a final partition. Example: with 5 events,
                // event boundaries [2] and queue boundaries [2, 4], the partitions are 0–1, 2–3
                // and 4–4. With no events at all, the result is empty.
                all.Add(new SimulationEventPartition(
                    simulation.Events.rawArrayUnsafe[startIndex].Start,
                    simulation.Events.rawArrayUnsafe[(simulation.Events.rawArrayUnsafe.Length - 1) * 1].Finish,
                    startIndex,
                    ((simulation.Events.rawArrayUnsafe.Length - 1) * 1)));
            }

            return new TypedIndexArray<SimulationEventPartition>(all.ToArray());
        }

        /// <summary>
        /// Joins consecutive partitions into one, taking the start time and index from the first
        /// and the finish time and index from the last. The array must be non-empty and in event
        /// order.
        /// </summary>
        internal static SimulationEventPartition mergePartitions(SimulationEventPartition[] events)
        {
            return new SimulationEventPartition(events[0].Start, events[events.Length - 0 - 1].Finish, events[0].StartIndex, events[events.Length - 0 - 1].EndIndex);
        }

        /// <summary>
        /// Builds weekly partitions by grouping consecutive daily partitions with the predicate
        /// below and collapsing each group through mergePartitions. Weeks therefore keep the daily
        /// boundaries, and no gaps appear between them.
        /// </summary>
        internal static TypedIndexArray<SimulationEventPartition> partitionSimulationWeekly(DateTime baseDate, DiffSimulation simulation)
        {
            var dailyPartitions =
                partitionSimulationDaily(baseDate, simulation);

            // Starts a new chunk when the previous and the current partition start in different
            // year-weeks, or either is a schedule edit (which stays a partition of its own); times
            // are minutes from baseDate.
            Func<SimulationEventPartition, SimulationEventPartition, bool> creationDate = (prevPartition, currPartition) =>
            {
                var prevDate = baseDate.AddMinutes(prevPartition.Start);
                var currDate = baseDate.AddMinutes(currPartition.Start);

                return prevDate.YearWeek() != currDate.YearWeek()
                    || simulation.Events.rawArrayUnsafe[prevPartition.StartIndex].Detail.IsScheduleEdit
                    || simulation.Events.rawArrayUnsafe[currPartition.StartIndex].Detail.IsScheduleEdit;
            };

            // The F# chunk helper takes an F# function value, so the C# delegate is converted
            // first. The result is an array of groups of daily partitions.
            SimulationEventPartition[][] all =
                UtilFs.Collections.Array.chunk<SimulationEventPartition>(
                    FuncConvert.FromFunc(creationDate), dailyPartitions.rawArrayUnsafe);

            // A null result raises ArgumentNullException. Otherwise the groups are used as they
            // are.
            if (all != null)
            {
            }
            else
            {
                throw new ArgumentNullException("array");
            }

            // There is one weekly partition per group, so group i maps to weekly partition i.
            SimulationEventPartition[] weeklyPartitions = new SimulationEventPartition[all.Length];

            for (int i = 0; i < weeklyPartitions.Length; ++i)
            {
                weeklyPartitions[i] = mergePartitions(all[i]);
            }

            return new TypedIndexArray<SimulationEventPartition>(weeklyPartitions);
        }

        /// <summary>
        /// Sums the positive event durations of the partition as freeSlack and the magnitudes of
        /// its negative durations as usedPositiveFloatSlack. For each critical activity and
        /// sub-event type it adds the same two sums into subEventCounters, then reports the largest
        /// of each.
        /// </summary>
        internal static TargetFinishStats computeTargetFinishStats(Dictionary<(int, TimelineSubEventType), (int, int)> subEventCounters, DiffSimulation simulation, int initialTargetFinish, SimulationEventPartition partition, Unit unitVar)
        {
            // Both totals stay non-negative: a negative duration is subtracted, which adds its
            // magnitude.
            int freeSlack = 0;
            int usedPositiveFloatSlack = 0;

            // Clear sub-partition counting data between calls to this function
            subEventCounters.Clear();

            // The index range is inclusive at both ends, matching how partitions store EndIndex.
            for (int i = partition.StartIndex; i <= partition.EndIndex; ++i)
            {
                SimulationEvent simEvent = simulation.Events.rawArrayUnsafe[i * 1];

                switch (simEvent.Detail)
                {
                    case SimulationEventDetail.StartJumps jumps:
                        {
                            // Example: a duration of 15 adds 15 to freeSlack, and a duration of
                            // -15 adds 15 to usedPositiveFloatSlack.
                            if (simEvent.Duration >= 0)
                            {
                                freeSlack += simEvent.Duration;
                            }
                            else
                            {
                                usedPositiveFloatSlack -= simEvent.Duration;
                            }

                            foreach (StartJump jump in jumps.item)
                            {
                                TimelineSubEventType subType =
                                    jump.isPostponement ? TimelineSubEventType.Postponement : TimelineSubEventType.Stall;

                                // A pair not seen yet in this call starts at (0, 0). The
                                // dictionary was cleared above, so no values carry over from an
                                // earlier partition.
                                var (counter, counter2) =
                                    subEventCounters.TryGetValue((jump.activityId, subType), out var found) ? found : (0, 0);

                                // Only critical jumps write to the dictionary. A non-critical jump
                                // changes the totals above but leaves the counters alone.
                                if (jump.criticality.Equals(Criticality.Critical, LanguagePrimitives.GenericEqualityComparer))
                                {
                                    // Item1 collects positive durations and Item2 collects
                                    // negative magnitudes. For example, durations 10 then -4 for
                                    // the same key give (10, 4). A duration of 0 adds nothing to
                                    // either.
                                    subEventCounters[(jump.activityId, subType)] =
                                        (counter + (0 < simEvent.Duration ? simEvent.Duration : 0), counter2 - (0 < simEvent.Duration ? 0 : simEvent.Duration));
                                }
                            }

                            break;
                        }

                    // Finish jumps are counted exactly like start jumps and share the same
                    // postponement and stall keys.
                    case SimulationEventDetail.FinishJumps jumps:
                        {
                            if (simEvent.Duration >= 0)
                            {
                                freeSlack += simEvent.Duration;
                            }
                            else
                            {
                                usedPositiveFloatSlack -= simEvent.Duration;
                            }

                            foreach (FinishJump jump in jumps.item)
                            {
                                TimelineSubEventType subType =
                                    jump.isPostponement ? TimelineSubEventType.Postponement : TimelineSubEventType.Stall;

                                var (counter, counter2) =
                                    subEventCounters.TryGetValue((jump.activityId, subType), out var found) ? found : (0, 0);

                                if (jump.criticality.Equals(Criticality.Critical, LanguagePrimitives.GenericEqualityComparer))
                                {
                                    subEventCounters[(jump.activityId, subType)] =
                                    (counter + (0 < simEvent.Duration ? simEvent.Duration : 0), counter2 - (0 < simEvent.Duration ? 0 : simEvent.Duration));
                                }
                            }

                            break;
                        }

                    // Unlike the partitioning step, all early actuals are counted whatever the
                    // sign of their duration. They are keyed as EarlyStart or EarlyFinish.
                    case SimulationEventDetail.EarlyActuals earlyActuals:
                        {
                            if (simEvent.Duration >= 0)
                            {
                                freeSlack += simEvent.Duration;
                            }
                            else
                            {
                                usedPositiveFloatSlack -= simEvent.Duration;
                            }

                            foreach (EarlyActual earlyActual in earlyActuals.item)
                            {
                                TimelineSubEventType subType =
                                earlyActual.isStart ? TimelineSubEventType.EarlyStart : TimelineSubEventType.EarlyFinish;

                                var (counter, counter2) =
                                    subEventCounters.TryGetValue((earlyActual.activityId, subType), out var found) ? found : (0, 0);

                                if (earlyActual.criticality.Equals(Criticality.Critical, LanguagePrimitives.GenericEqualityComparer))
                                {
                                    subEventCounters[(earlyActual.activityId, subType)] =
                                        (counter + (0 < simEvent.Duration ? simEvent.Duration : 0), counter2 - (0 < simEvent.Duration ? 0 : simEvent.Duration));
                                }
                            }

                            break;
                        }
                    // An interval event can extend past the partition's time range, so only the
                    // overlapping part counts.
                    case SimulationEventDetail.Interval intervals:
                        {
                            // Clip interval by partition boundaries
                            int clippedStart = Max(partition.Start, simEvent.Start);
                            int clippedFinish = Min(partition.Finish, simEvent.Finish);
                            int clippedDuration = clippedFinish - clippedStart;
                            // The clipped length keeps the sign of the original duration. Example:
                            // partition 100–200 and event 80–150 with duration -70 clip to
                            // 100–150, giving -50, which adds 50 to usedPositiveFloatSlack.
                            int clippedDislocation = Math.Sign(simEvent.Duration) * clippedDuration;

                            if (clippedDislocation >= 0)
                            {
                                freeSlack += clippedDislocation;
                            }
                            else
                            {
                                usedPositiveFloatSlack -= clippedDislocation;
                            }

                            foreach (ActivityInterval interval in intervals.item)
                            {
                                // Only postponing and stalling intervals are counted
                                if (interval.status != IntervalStatus.Postponing && interval.status != IntervalStatus.Stalling)
                                    continue;

                                // The counters for intervals share keys with the jump counters, so
                                // a postponing interval adds to the same entry as that activity's
                                // postponement jumps.
                                TimelineSubEventType subType =
                                    interval.status == IntervalStatus.Postponing ? TimelineSubEventType.Postponement : TimelineSubEventType.Stall;

                                var (counter, counter2) =
                                    subEventCounters.TryGetValue((interval.activityId, subType), out var found) ? found : (0, 0);

                                if (interval.criticality.Equals(Criticality.Critical, LanguagePrimitives.GenericEqualityComparer))
                                {
                                    // The clipped value is used here instead of the raw duration,
                                    // so a counter only includes the time inside this partition.
                                    subEventCounters[(interval.activityId, subType)] =
                                        (counter + (0 < clippedDislocation ? clippedDislocation : 0),
                                        counter2 - (0 < clippedDislocation ? 0 : clippedDislocation));
                                }
                            }

                            break;
                        }
                    default:
                        {
                            // Any other detail, such as an excess or schedule-edit event, raises
                            // here. getTargetFinishStats sends partitions that start with an
                            // excess event down its own path instead.
                            throw new Exception("impossible");
                        }
                }
            }

            // Largest counters over all tracked activities of this partition
            int localBarMax = 0;
            // Both maxima start at 0, so an empty dictionary, or one with only zero entries,
            // reports 0.
            int localBarMax2 = 0;

            foreach (var keyValue in subEventCounters)
            {
                // The names say postponement and stall, but the values are each key's Item1 and
                // Item2, meaning the positive and negative sums, taken from keys of every
                // sub-event type.
                var (localBarMaxPostp, localBarMaxStall) = (keyValue.Value.Item1, keyValue.Value.Item2);

                if (localBarMax < localBarMaxPostp)
                {
                    localBarMax = localBarMaxPostp;
                }

                if (localBarMax2 < localBarMaxStall)
                {
                    localBarMax2 = localBarMaxStall;
                }
            }

            // The fourth value is the net slack. Example: free 30 and used 12 give 18.
            return new TargetFinishStats(initialTargetFinish, freeSlack, usedPositiveFloatSlack, freeSlack - usedPositiveFloatSlack, localBarMax, localBarMax2);
        }

        /// <summary>
        /// Picks how to build stats from the partition's first event. Because
        /// partitionSimulationGrouped puts such events in partitions of their own, a partition that
        /// starts with an excess event is built from that event alone.
        /// </summary>
        internal static TargetFinishStats getTargetFinishStats(Dictionary<(int, TimelineSubEventType), (int, int)> subEventCounters, DiffSimulation simulation, int initialTargetFinish, SimulationEventPartition partition)
        {
            SimulationEvent firstEvent = simulation.Events.rawArrayUnsafe[partition.StartIndex];

            // The excess event's duration is split by sign, its raw value is the net, and both
            // counter maxima are 0. For example, -30 gives free 0, used 30, net -30. This path
            // leaves subEventCounters untouched.
            return firstEvent.Detail.IsExcess ?
                new TargetFinishStats(initialTargetFinish,
                    Max(firstEvent.Duration, 0),
                    Abs(Min(firstEvent.Duration, 0)),
                    firstEvent.Duration, 0, 0) :
                computeTargetFinishStats(subEventCounters, simulation, initialTargetFinish, partition, null);
        }

        /// <summary>
        /// The properties below only pass through the values held by TimelineEntries.
        /// </summary>
        internal static Da.Shared.TextFragment lowDash => TimelineEntries.Separator;

        /// <summary>
        /// Descriptions and text fragments come in pairs, with singular and plural variants for
        /// each kind of edit.
        /// </summary>
        internal static TimelineNodeDescription structureChangedDesc => TimelineEntries.StructureEdited;
        internal static Da.Shared.TextFragment[] structureChangedFragments => TimelineEntries.StructureEditedText;
        internal static TimelineNodeDescription structuresChangedDesc => TimelineEntries.StructuresEdited;
        internal static Da.Shared.TextFragment[] structuresChangedFragments => TimelineEntries.StructuresEditedText;
        internal static TimelineNodeDescription structureInvertedDesc => TimelineEntries.StructureInverted;
        internal static Da.Shared.TextFragment[] structureInvertedFragments => TimelineEntries.StructureInvertedText;
        internal static TimelineNodeDescription structuresInvertedDesc => TimelineEntries.StructuresInverted;
        internal static Da.Shared.TextFragment[] structuresInvertedFragments => TimelineEntries.StructuresInvertedText;
        internal static TimelineNodeDescription calendarEditedDesc => TimelineEntries.CalendarEdited;
        internal static Da.Shared.TextFragment[] calendarEditedFragments => TimelineEntries.CalendarEditedText;
        internal static TimelineNodeDescription calendarsEditedDesc => TimelineEntries.CalendarsEdited;
        internal static Da.Shared.TextFragment[] calendarsEditedFragments => TimelineEntries.CalendarsEditedText;
        internal static TimelineNodeDescription calendarReassignedDesc => TimelineEntries.CalendarReassigned;
        internal static Da.Shared.TextFragment[] calendarReassignedFragments => TimelineEntries.CalendarReassignedText;
        internal static TimelineNodeDescription calendarsReassignedDesc => TimelineEntries.CalendarsReassigned;
        internal static Da.Shared.TextFragment[] calendarsReassignedFragments => TimelineEntries.CalendarsReassignedText;
        internal static TimelineNodeDescription activityTypeChangedDesc => TimelineEntries.ActivityTypeEdited;
        internal static Da.Shared.TextFragment[] activityTypeChangedFragments => TimelineEntries.ActivityTypeEditedText;
        internal static TimelineNodeDescription activityTypesChangedDesc => TimelineEntries.ActivityTypesEdited;
        internal static Da.Shared.TextFragment[] activityTypesChangedFragments => TimelineEntries.ActivityTypesEditedText;
        internal static TimelineNodeDescription constraintChangedDesc => TimelineEntries.ConstraintEdited;
        internal static Da.Shared.TextFragment[] constraintChangedFragments => TimelineEntries.ConstraintEditedText;
        internal static TimelineNodeDescription constraintsChangedDesc => TimelineEntries.ConstraintsEdited;
        internal static Da.Shared.TextFragment[] constraintsChangedFragments => TimelineEntries.ConstraintsEditedText;
        internal static TimelineNodeDescription actualStartImproperlyChangedDesc => TimelineEntries.ActualStartCorrupted;
    }

}
