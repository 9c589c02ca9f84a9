/*
 * Steps a schedule simulation forward one interval per loop pass and appends what happens in each
 * interval to the caller's events list. Each pass runs a forward impulse schedule and records
 * critical finish jumps when the target finish grows. It then sorts the activities sitting at the
 * interval start into postponing, stalling and executing, and takes the next boundary from nine
 * candidate times. Executing activities consume working minutes, and the schedule is rerun as a
 * backward impulse or a plain SDA pass. Actual starts and finishes due at the new boundary are
 * applied, critical start jumps may be recorded, and control passes to bkz. The two backward-pass
 * outputs are swapped after each scheduling call, so A holds the latest result and B is the buffer
 * the next call writes into.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;
using UtilFs;
using UtilFs.Collections;

namespace Da {
    public static partial class Simulation {
        /// <summary>
        /// Every list, set, array and dictionary parameter is caller-owned scratch or state that is
        /// mutated in place, and the FSharpRef parameters carry values back to the caller. The loop
        /// body always runs at least once, even when intervalStart already reaches periodFinish,
        /// because the exit test sits at the end of the body.
        /// </summary>
        internal static void bla(
            Simulation.SimulationParameters parameters,
            Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs,
            Customization.CustomizedDiff diff,
            List<Simulation.SimulationEvent> events,
            int periodFinish, Types.ScheduleCalculationBuffers engineBuffers, Types.ScheduleCalculationForwardPassOutput forwardPassOutput, Queue<ActivityStartedEvent> upcomingActualStarts, Queue<ActivityFinishedEvent> upcomingActualFinishes, Dictionary<int, int> actMinRemainingBeforeStall, TypedIndexArray<int> workingMinInIntervalByCalId, TypedIndexArray<bool> actWasPushed, TypedIndexArray<bool> actIsBeingPushed, TypedIndexArray<bool> actIsShifting, HashSet<int> pseudoShiftingALAPActs, SchedulingEngine.ImpulseData impulseData,
            FSharpFunc<Types.ScheduleCalculationForwardPassOutput, int> getTargetFinish, int[] actRemStartsCopy, List<int> postponingActivities, List<int> executingActivities, List<int> stallingActivities, HashSet<int> activeActivities, List<int> startingActivities, List<int> finishingActivities, HashSet<ValueTuple<int, int>> startingEarlyActivities, HashSet<ValueTuple<int, int>> finishingEarlyActivities, List<int> executingActivitiesWithFinishJump, HashSet<int> activitiesIgnoringStartJump, List<Simulation.StartJump> startJumps, List<Simulation.FinishJump> finishJumps, List<Simulation.ActivityInterval> activityIntervals, List<Simulation.EarlyActual> earlyActuals, List<Simulation.DurationConsumptionInterval> consumptionIntervals,
            FSharpRef<Types.ScheduleCalculationBackwardPassOutput> backwardPassOutputA,
            FSharpRef<Types.ScheduleCalculationBackwardPassOutput> backwardPassOutputB,
            FSharpRef<int> maxProjectFinish,
            FSharpRef<int> currTargetFinish,
            FSharpRef<int> nextFutureRemStart,
            FSharpRef<int> numShiftingActivities,
            FSharpRef<int> numCriticalShiftingActivities,
            FSharpRef<int> numSamples,
            int intervalStart) {
            while (true) {
                // numSamples is a ref, so it counts loop passes cumulatively across calls rather
                // than restarting at zero.
                numSamples.contents = numSamples.contents + 1;
                // Snapshots bvi before the impulse below overwrites forwardPassOutput; the
                // finish-jump scan tests these pre-impulse values. Array.Copy throws if bvi is
                // shorter than the copy array.
                System.Array.Copy(forwardPassOutput.bvi.rawArrayUnsafe, actRemStartsCopy, actRemStartsCopy.Length);

                // The impulse writes into forwardPassOutput and backwardPassOutputB, while
                // backwardPassOutputA still holds the previous pass's backward result for
                // comparison.
                SchedulingEngine.scheduleWithImpulse(SchedulingEngine.Impulse.Forward, impulseData, parameters.blu, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);

                // bkx is given maxProjectFinish after every scheduling call in this method.
                Simulation.bkx(maxProjectFinish, forwardPassOutput);
                // A rise of this value over currTargetFinish is what triggers the finish-jump scan
                // below.
                var targetFinish = getTargetFinish.Invoke(forwardPassOutput);

                // Critical finish jump
                // - Activities that are still unstarted at beginning of interval and unaffected by impulse.
                // - Activities that are in progress at beginning of interval and had duration <= 0.
                if (targetFinish > currTargetFinish.contents) {
                    // The buffer is reused across passes, so it is cleared here to hold only this
                    // pass's jumps.
                    finishJumps.Clear ();
                    var actStsForw = forwardPassOutput.bvc;
                    int i1 = 0;
                    // Iterates over the snapshot rather than the live bvi, so the test uses the
                    // starts that held before the impulse.
                    for (; i1 < actRemStartsCopy.Length; i1 = i1 + 1) {
                        var index = (i1 * (1));
                        // Only activities whose pre-impulse start equals the interval start and
                        // that were not pushed are candidates.
                        if ((actRemStartsCopy[i1] == intervalStart) && !actWasPushed.rawArrayUnsafe[index]) {
                            switch (actStsForw.rawArrayUnsafe[index]) {
                            case Types.ActivityStatus.Unstarted: {
                                    var remFinishForw = forwardPassOutput.bvj;
                                    // Frontier membership is read from A, the backward pass from
                                    // before this impulse: bvo or bvp at or below zero.
                                    var startOnFrontier = 0 >= backwardPassOutputA.contents.bvo.rawArrayUnsafe[index];
                                    bool isOnCritFrontier;
                                    if (startOnFrontier)
                                        isOnCritFrontier = true;
                                    else {
                                        isOnCritFrontier = 0 >= backwardPassOutputA.contents.bvp.rawArrayUnsafe[index];
                                    }
                                    bool isSourceCritical;
                                    // Source criticality is read from B, the backward pass the
                                    // impulse just produced: bvv or bvw set.
                                    if (backwardPassOutputB.contents.bvv.rawArrayUnsafe[index])
                                        isSourceCritical = true;
                                    else
                                        isSourceCritical = backwardPassOutputB.contents.bvw.rawArrayUnsafe[index];
                                    // Both tests must hold. For example, bvo of 0 in A with bvw
                                    // true in B records a jump at the forward bvj value with the
                                    // flag true.
                                    if (isOnCritFrontier && isSourceCritical) {
                                        finishJumps.Add(new Simulation.FinishJump(index, remFinishForw.rawArrayUnsafe[index], true, Simulation.Criticality.Critical));
                                    } else {
                                    }
                                }
                                break;
                            case Types.ActivityStatus.InProgress: {
                                    // The dictionary indexer throws KeyNotFoundException if an
                                    // in-progress activity has no entry. Only activities with zero
                                    // minutes left before stalling are tested.
                                    if (actMinRemainingBeforeStall[index] == 0) {
                                        var finishOnFrontier = 0 >= backwardPassOutputA.contents.bvp.rawArrayUnsafe[index];
                                        bool isOnCritFrontier;
                                        if (finishOnFrontier)
                                            isOnCritFrontier = true;
                                        else
                                            isOnCritFrontier = false;
                                        // In-progress activities are tested on bvp in A and bvw in
                                        // B only; the jump is recorded with the flag false, unlike
                                        // the unstarted case.
                                        var isCriticalJump = backwardPassOutputB.contents.bvw.rawArrayUnsafe[index] ? isOnCritFrontier : false;
                                        if (isCriticalJump) {
                                            var remFinishForw = forwardPassOutput.bvj;
                                            finishJumps.Add(new Simulation.FinishJump(index, remFinishForw.rawArrayUnsafe[index], false, Simulation.Criticality.Critical));
                                        } else {
                                        }
                                    } else {
                                    }
                                }
                                break;
                            }
                        } else {
                        }
                    }
                    // An event is emitted only if at least one activity qualified. A rise in
                    // target finish with no qualifying activity leaves no finish-jump event.
                    if (finishJumps.Count > 0) {
                        // The id is the event's position in the list. Start and end are both
                        // intervalStart, so the jump is instantaneous, and its size is the rise in
                        // target finish.
                        events.Add(new Simulation.SimulationEvent(events.Count * (1), intervalStart, intervalStart, targetFinish - currTargetFinish.contents, Simulation.SimulationEventDetail.NewFinishJumps(finishJumps.ToArray())));
                    } else {
                    }
                } else {
                }

                // The swap makes A the impulse's fresh backward result and frees the old A to be
                // B, the buffer for the next scheduling call.
                var tempr = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = tempr;
                // The current target is updated whether it rose, fell or stayed the same.
                currTargetFinish.contents = targetFinish;

                // These collections describe only the current interval and are rebuilt from
                // scratch on each pass.
                postponingActivities.Clear();
                executingActivities.Clear();
                stallingActivities.Clear();
                activeActivities.Clear();
                // int.MaxValue means no future start has been found yet.
                nextFutureRemStart.contents = int.MaxValue;
                int i = 0;
                // For an empty bvi array the bound is -1, and the do-while is skipped entirely.
                int bound = (forwardPassOutput.bvi.rawArrayUnsafe.Length - 1);
                if (bound >= i) {
                    do {
                        var ix = (i * (1));
                        var remStartForw = forwardPassOutput.bvi.rawArrayUnsafe[ix];
                        // Unlike the finish-jump scan, this uses post-impulse starts and
                        // actIsBeingPushed rather than actWasPushed.
                        if ((remStartForw == intervalStart) && !actIsBeingPushed.rawArrayUnsafe[ix]) {
                            var actStsForw = forwardPassOutput.bvc;
                            // Statuses other than Unstarted and InProgress match no case, so such
                            // activities are neither classified nor counted as active.
                            switch (actStsForw.rawArrayUnsafe[ix]) {
                            case Types.ActivityStatus.Unstarted: {
                                    postponingActivities.Add(ix);
                                    activeActivities.Add(ix);
                                }
                                break;
                            case Types.ActivityStatus.InProgress: {
                                    // Zero minutes left before stalling makes an in-progress
                                    // activity stalling; any other count leaves it executing.
                                    if (actMinRemainingBeforeStall[ix] == 0)
                                        stallingActivities.Add(ix);
                                    else
                                        executingActivities.Add(ix);
                                    activeActivities.Add(ix);
                                }
                                break;
                            }
                        } else {
                            // Starts later than the interval start feed the future-start
                            // candidate. A shifting activity counts only if it is in
                            // pseudoShiftingALAPActs.
                            if (remStartForw > intervalStart) {
                                bool countsAsFutureStart;
                                if (actIsShifting.rawArrayUnsafe[ix])
                                    countsAsFutureStart = pseudoShiftingALAPActs.Contains(ix);
                                else
                                    countsAsFutureStart = true;
                                // Keeps the earliest value. With an interval start of 60 and
                                // future starts of 120 and 90, the result is 90.
                                if (countsAsFutureStart) {
                                    var current = nextFutureRemStart.contents;
                                    int earliest;
                                    if (current < remStartForw)
                                        earliest = current;
                                    else
                                        earliest = remStartForw;
                                    nextFutureRemStart.contents = earliest;
                                } else {
                                }
                            } else {
                            }
                        }
                        i = i + 1;
                    } while (i != (bound + 1));
                }

                // The int.MaxValue sentinel is passed on unchanged. Adding intervalStart to it
                // would wrap to a negative time for any positive interval start.
                var noPreimp = impulseData.brd == int.MaxValue;
                int preimp;
                if (noPreimp)
                    preimp = int.MaxValue;
                else
                    preimp = intervalStart + impulseData.brd;
                var nextPreimp = preimp;

                // Same sentinel handling as above, applied to bre.
                var noPreimpIndAct = impulseData.bre == int.MaxValue;
                int preimpIndAct;
                if (noPreimpIndAct)
                    preimpIndAct = int.MaxValue;
                else
                    preimpIndAct = intervalStart + impulseData.bre;
                var nextPreimpIndAct = preimpIndAct;

                // Same sentinel handling again, applied to brf.
                var noPreimpIndTarg = impulseData.brf == int.MaxValue;
                int preimpIndTarg;
                if (noPreimpIndTarg)
                    preimpIndTarg = int.MaxValue;
                else
                    preimpIndTarg = intervalStart + impulseData.brf;
                var nextPreimpIndTarg = preimpIndTarg;

                int actualStartTime;
                // Only the queue head is read, so its adh serves as the next actual start time. An
                // empty queue yields int.MaxValue.
                if (upcomingActualStarts.Count > 0) {
                    var nextActualStart = upcomingActualStarts.Peek();
                    actualStartTime = nextActualStart.adh;
                }
                else {
                    actualStartTime = int.MaxValue;
                }
                var nextActualStart0 = actualStartTime;

                int actualFinishTime;
                // Same for finishes, reading adj from the head of the finish queue.
                if (upcomingActualFinishes.Count > 0) {
                    var nextActualFinish = upcomingActualFinishes.Peek();
                    actualFinishTime = nextActualFinish.adj;
                }
                else {
                    actualFinishTime = int.MaxValue;
                }
                var nextActualFinish0 = actualFinishTime;

                // Folds with a minimum starting from int.MaxValue over the values aal yields for
                // the executing activities. An empty executing list therefore gives int.MaxValue.
                var minRemainingBeforeStall = SeqModule.Fold(FuncConvert.FromFunc<int, int, int>((x, y) => {
                        int min;
                        if (x < y)
                            min = x;
                        else
                            min = y;
                        return min;
                        }),
                        int.MaxValue, SeqModule.Map((FSharpFunc<int, int>)(new Simulation.aal(actMinRemainingBeforeStall)), executingActivities));
                int earliestAct;
                // For example, an interval start of 100 and a minimum of 30 give 130.
                if (minRemainingBeforeStall == int.MaxValue)
                    earliestAct = int.MaxValue;
                else
                    earliestAct = intervalStart + minRemainingBeforeStall;
                var earliestActWithProperlySetRemStart = earliestAct;

                // Both counters are refs reset on each pass before the recount below.
                numShiftingActivities.contents = 0;
                numCriticalShiftingActivities.contents = 0;

                // After the earlier swap, A holds the backward result of this pass's impulse.
                var remStartsBack = backwardPassOutputA.contents.bvo;
                var remFinishesBack = backwardPassOutputA.contents.bvp;
                int j = 0;
                bound = (actIsShifting.rawArrayUnsafe.Length - 1);
                if (bound >= j) {
                    do {
                        var ix = (j * (1));
                        // By definition, every entry in pseudoShiftingALAPActs is also in actWasPushed,
                        // and pseudo-shifting activities are ALAP. Therefore no need for !actWasPushed.[ix]
                        bool isShiftingNonPseudoALAP;
                        // Counts only shifting activities that are not in pseudoShiftingALAPActs.
                        if (actIsShifting.rawArrayUnsafe[ix])
                            isShiftingNonPseudoALAP = !pseudoShiftingALAPActs.Contains(ix);
                        else
                            isShiftingNonPseudoALAP = false;
                        // Same frontier test as in the finish-jump scan: bvo or bvp at or below
                        // zero.
                        var isOnCritFrontier = 0 >= remStartsBack.rawArrayUnsafe[ix] ? true : 0 >= remFinishesBack.rawArrayUnsafe[ix];

                        var prevShifting = numShiftingActivities.contents;
                        int shiftingInc;
                        if (isShiftingNonPseudoALAP)
                            shiftingInc = 1;
                        else
                            shiftingInc = 0;
                        // Increments the shifting count by one for each non-pseudo shifting
                        // activity.
                        numShiftingActivities.contents = prevShifting + shiftingInc;

                        var prevCritShifting = numCriticalShiftingActivities.contents;
                        int critShiftingInc;
                        if (isShiftingNonPseudoALAP && isOnCritFrontier)
                            critShiftingInc = 1;
                        else
                            critShiftingInc = 0;
                        // Increments the critical count only for shifting activities that are also
                        // on the frontier.
                        numCriticalShiftingActivities.contents = prevCritShifting + critShiftingInc;
                        j = j + 1;
                    } while (j != (bound + 1));
                }

                int earliestShiftingActWithImprovableRemStart;
                bool noImprovableStart;
                // The candidate is disabled (int.MaxValue) when any shifting activity is critical,
                // or when no activity is shifting at all.
                if (numCriticalShiftingActivities.contents > 0)
                    noImprovableStart = true;
                else
                    noImprovableStart = numShiftingActivities.contents == 0;
                if (noImprovableStart)
                    earliestShiftingActWithImprovableRemStart = int.MaxValue;
                else {
                    // Fold with a minimum over the stalling activities mapped by aao and filtered
                    // by aan.bma. It yields int.MaxValue when nothing survives the filter.
                    var period1 = SeqModule.Fold(FuncConvert.FromFunc<int, int, int>((x, y) => {
                            int min;
                            if (x < y)
                                min = x;
                            else
                                min = y;
                            return min;
                            }),
                            int.MaxValue, SeqModule.Filter((FSharpFunc<int, bool>)Simulation.aan.bma,
                                    SeqModule.Map((FSharpFunc<int, int>)(new Simulation.aao(remStartsBack, remFinishesBack)), stallingActivities)));
                    // The same fold applied to the postponing activities, using aar and aaq.bmc.
                    var period2 = SeqModule.Fold(FuncConvert.FromFunc<int, int, int>((x, y) => {
                            int min;
                            if (x < y)
                                min = x;
                            else
                                min = y;
                            return min;
                            }),
                            int.MaxValue, SeqModule.Filter((FSharpFunc<int, bool>)Simulation.aaq.bmc,
                                    SeqModule.Map((FSharpFunc<int, int>)(new Simulation.aar(remStartsBack, remFinishesBack)), postponingActivities)));
                    // For example, period1 of int.MaxValue and period2 of 45 with an interval
                    // start of 200 give 245.
                    var period = Math.Min(period1, period2);
                    int earliest;
                    if (period == int.MaxValue)
                        earliest = int.MaxValue;
                    else
                        earliest = intervalStart + period;
                    earliestShiftingActWithImprovableRemStart = earliest;
                }

                // Nine candidate times are combined by min9. Each candidate with nothing to report
                // is int.MaxValue, and periodFinish is always one of them.
                int nextIntervalStart = UtilFs.General.min9(
                        nextPreimp,
                        nextPreimpIndAct,
                        nextPreimpIndTarg,
                        nextActualStart0,
                        nextActualFinish0,
                        earliestActWithProperlySetRemStart,
                        periodFinish,
                        earliestShiftingActWithImprovableRemStart,
                        nextFutureRemStart.contents);

                // The old start is kept for the duration-consumption record added at the end of
                // the pass.
                var oldIntervalStart = intervalStart;
                // The backward impulse defaults to the bre-based time. It is moved to the new
                // boundary when an executing activity reaches zero duration at a point where bsv
                // is at or below zero.
                var backwardImpulseAt = nextPreimpIndAct;
                // Cleared on every pass, so the start-jump scan sees only this pass's
                // zero-duration activities.
                executingActivitiesWithFinishJump.Clear();
                if (executingActivities.Count > 0) {
                    // Working minutes per calendar between the two boundaries, computed only when
                    // something is executing. For example, working times of 540 and 480 give 60.
                    for (int calId = 0; calId < scheduleInputs.bza.rawArrayUnsafe.Length; calId = calId + 1) {
                        var calendar = scheduleInputs.bza.rawArrayUnsafe[calId];
                        workingMinInIntervalByCalId.rawArrayUnsafe[calId] = calendar.ToWorkingTime(nextIntervalStart) - calendar.ToWorkingTime(intervalStart);
                    }
                    // Each executing activity consumes the smaller of its calendar's working
                    // minutes and its minutes left before stalling. With 60 and 45, 45 is
                    // consumed, the stall count drops to 0, and bur minus 45 becomes the remaining
                    // duration.
                    foreach (var i1 in executingActivities) {
                        var act = scheduleInputs.byw.rawArrayUnsafe[i1];
                        var workingMin = workingMinInIntervalByCalId.rawArrayUnsafe[act.bun];
                        var minRemaining = actMinRemainingBeforeStall[i1];
                        int consumed;
                        if (workingMin < minRemaining)
                            consumed = workingMin;
                        else
                            consumed = minRemaining;
                        var quantity = consumed;
                        var rhs = minRemaining - quantity;
                        actMinRemainingBeforeStall[i1] = rhs;
                        var dur = act.bur - quantity;
                        act.remainingDuration = dur;
                        // A zero remaining duration counts as a finish jump only if the activity's
                        // calendar bsv buffer at the new boundary is at or below zero.
                        if (dur == 0) {
                            var cal = scheduleInputs.bza.rawArrayUnsafe[act.bun];
                            if (cal.buffers.bsv[nextIntervalStart] <= 0) {
                                executingActivitiesWithFinishJump.Add(i1);
                                backwardImpulseAt = nextIntervalStart;
                            }
                        }
                    }
                }
                // The data date is advanced before rescheduling, so the pass below schedules from
                // the new boundary.
                scheduleInputs.dataDate = nextIntervalStart;

                // This runs when the boundary equals the bre-based time or was set by a
                // zero-duration activity. The finish-jump activities are marked shifting before
                // the backward impulse runs.
                if (nextIntervalStart == backwardImpulseAt) {
                    foreach (var i1 in executingActivitiesWithFinishJump) {
                        actIsShifting.rawArrayUnsafe[i1] = true;
                    }
                    SchedulingEngine.scheduleWithImpulse(SchedulingEngine.Impulse.Backward, impulseData, parameters.blu, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                } else {
                    SchedulingEngine.schedule(SchedulingEngine.ForwardPassMode.SDA, parameters.blu, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                }

                // overTarg can be negative when this schedule finishes earlier than the previous
                // target.
                Simulation.bkx(maxProjectFinish, forwardPassOutput);
                var finishTarg1 = getTargetFinish.Invoke(forwardPassOutput);
                var overTarg = finishTarg1 - currTargetFinish.contents;

                // Intervals are built from A, the result from before this rescheduling, since the
                // swap has not happened yet.
                activityIntervals.Clear();
                foreach (var i1 in postponingActivities)
                    activityIntervals.Add(new Simulation.ActivityInterval(i1, Simulation.IntervalStatus.Postponing, Simulation.bky(parameters, backwardPassOutputA.contents, i1)));
                foreach (var i1 in stallingActivities)
                    activityIntervals.Add(new Simulation.ActivityInterval(i1, Simulation.IntervalStatus.Stalling, Simulation.bky(parameters, backwardPassOutputA.contents, i1)));
                foreach (var i1 in executingActivities)
                    activityIntervals.Add(new Simulation.ActivityInterval(i1, Simulation.IntervalStatus.Executing, Simulation.bky(parameters, backwardPassOutputA.contents, i1)));

                // Unlike the jump events, this event spans from the old boundary to the new one.
                var simulationEvent = new Simulation.SimulationEvent(events.Count * (1), intervalStart, nextIntervalStart, overTarg, Simulation.SimulationEventDetail.NewInterval(activityIntervals.ToArray()));
                events.Add(simulationEvent);

                // Swaps again so A holds the result just computed.
                var tempr1 = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = tempr1;
                currTargetFinish.contents = finishTarg1;

                // The boundary advances here. The loops below dequeue only head entries dated
                // exactly at it and stop at the first entry with a different time.
                intervalStart = nextIntervalStart;
                startingActivities.Clear();
                finishingActivities.Clear();
                while (true) {
                    bool startsNow;
                    if (upcomingActualStarts.Count > 0) {
                        var act = upcomingActualStarts.Peek();
                        startsNow = (act.adh == intervalStart);
                    }
                    else
                        startsNow = false;

                    if (!startsNow)
                        break;

                    var act2 = upcomingActualStarts.Dequeue();
                    // adg is the index recorded for each starting activity.
                    startingActivities.Add(act2.adg);
                }
                while (true) {
                    bool finishesNow;
                    if (upcomingActualFinishes.Count > 0) {
                        var act = upcomingActualFinishes.Peek();
                        finishesNow = (act.adj == intervalStart);
                    }
                    else
                        finishesNow = false;

                    if (!finishesNow)
                        break;

                    var act2 = upcomingActualFinishes.Dequeue();
                    // adi is the index recorded for each finishing activity.
                    finishingActivities.Add(act2.adi);
                }

                // The extra pass runs only on a backward-impulse boundary. Otherwise the
                // start-jump set keeps its previous contents.
                if (nextIntervalStart == backwardImpulseAt) {
                    activitiesIgnoringStartJump.Clear();

                    // Activity(ies) that has finished on the boundary of the interval.
                    foreach (var i1 in finishingActivities) {
                        // Only activities classified this pass as postponing, stalling or
                        // executing are considered.
                        if (activeActivities.Contains(i1)) {
                            // either still not started at beginning of interval or in progress
                            var finishesAtBoundary = forwardPassOutput.bvj.rawArrayUnsafe[i1] == intervalStart;
                            // The test compares the forward pass's bvj for the activity against
                            // the new boundary.
                            if (finishesAtBoundary) {
                                // the early finish puts it in a very special state. It would have been on the critical path following its predecessor.
                                activitiesIgnoringStartJump.Add(i1);
                                var act = scheduleInputs.byw.rawArrayUnsafe[i1];
                                // The actual start is set only when bus is int.MaxValue; otherwise
                                // the existing value is left.
                                if (act.bus >= int.MaxValue) {
                                    act.actualStart = intervalStart;
                                } else {
                                }
                                // Pins the activity as finished at the boundary with no duration
                                // left.
                                act.actualFinish = intervalStart;
                                act.remainingDuration = 0;
                            } else {
                            }
                        } else {
                        }
                    }
                    // Reschedules so that the actuals just written are reflected before start
                    // jumps are checked.
                    SchedulingEngine.schedule(SchedulingEngine.ForwardPassMode.SDA, parameters.blu, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                    Simulation.bkx(maxProjectFinish, forwardPassOutput);
                    var finishTarg2 = getTargetFinish.Invoke(forwardPassOutput);
                    // Start jumps are searched only if the target finish rose again after that
                    // reschedule.
                    if (finishTarg2 > currTargetFinish.contents) {
                        // Critical start jump
                        // Activities that are still unstarted at beginning of interval but unaffected by simulation impulse (i.e. not being forcibly pushed).
                        startJumps.Clear();
                        // Postponing activities qualify on bvo or bvp at or below zero in A and on
                        // bvv or bvw in B, unless they are in activitiesIgnoringStartJump.
                        foreach (var i1 in postponingActivities) {
                            bool cond0;
                            if (backwardPassOutputA.contents.bvo.rawArrayUnsafe[i1] <= 0)
                                cond0 = true;
                            else
                                cond0 = backwardPassOutputA.contents.bvp.rawArrayUnsafe[i1] <= 0;
                            var cond1 = cond0;
                            var cond2 = backwardPassOutputB.contents.bvv.rawArrayUnsafe[i1] ? true : backwardPassOutputB.contents.bvw.rawArrayUnsafe[i1];
                            // Skip over activities with early finish.
                            // The reason is they'll fall in this category because they also fall in the "puny-critical finish jump" category. This means that while their start is jumping the clock shows that their finish is not jumping. To fold this into the "important finish jump" category the start jump would have to be multi-part with the finish jump. Or it would require finding an alternative to the puny-critical finish jump tactic used to avoid apocalyptic jumps in very big leveling problems.
                            bool cond3;
                            if (cond1 && cond2)
                                cond3 = !activitiesIgnoringStartJump.Contains(i1);
                            else
                                cond3 = false;
                            if (cond3) {
                                startJumps.Add(new Simulation.StartJump(i1, forwardPassOutput.bvi.rawArrayUnsafe[i1], true, Simulation.Criticality.Critical));
                            } else {
                            }
                        }

                        // Critical start jump
                        // Activities that are in progress at beginning of interval and have not minimum remaining duration to stall.
                        foreach (var i1 in stallingActivities) {
                            // Stalling activities are tested on bvp in A and bvw in B only.
                            var cond0 = backwardPassOutputA.contents.bvp.rawArrayUnsafe[i1] <= 0;
                            var cond1 = backwardPassOutputB.contents.bvw.rawArrayUnsafe[i1];
                            bool cond2;
                            if (cond0 && cond1)
                                cond2 = !activitiesIgnoringStartJump.Contains(i1);
                            else
                                cond2 = false;
                            if (cond2) {
                                startJumps.Add(new Simulation.StartJump(i1, forwardPassOutput.bvi.rawArrayUnsafe[i1], false, Simulation.Criticality.Critical));
                            } else {
                            }
                        }

                        // Critical start jump
                        // Activities that are in progress at beginning of interval and have duration <= 0.
                        foreach (var i1 in executingActivitiesWithFinishJump) {
                            // Zero-duration executing activities use the same test as the
                            // postponing ones but are recorded with the flag false.
                            bool cond0;
                            if (backwardPassOutputA.contents.bvo.rawArrayUnsafe[i1] <= 0)
                                cond0 = true;
                            else
                                cond0 = backwardPassOutputA.contents.bvp.rawArrayUnsafe[i1] <= 0;
                            var cond1 = cond0;
                            var cond2 = backwardPassOutputB.contents.bvv.rawArrayUnsafe[i1] ? true : backwardPassOutputB.contents.bvw.rawArrayUnsafe[i1];
                            if (cond1 && cond2 && !activitiesIgnoringStartJump.Contains(i1)) {
                                startJumps.Add(new Simulation.StartJump(i1, forwardPassOutput.bvi.rawArrayUnsafe[i1], false, Simulation.Criticality.Critical));
                            } else {
                            }
                        }
                        if (startJumps.Count > 0) {
                            // An instantaneous event at the new boundary, sized by how far the
                            // target finish rose.
                            events.Add(new Simulation.SimulationEvent(events.Count * (1), intervalStart, intervalStart, finishTarg2 - currTargetFinish.contents, Simulation.SimulationEventDetail.NewStartJumps(startJumps.ToArray())));
                        } else {
                        }
                    } else {
                    }

                    // Swaps once more so A holds the latest backward result before bkz runs.
                    var tempr2 = backwardPassOutputA.contents;
                    backwardPassOutputA.contents = backwardPassOutputB.contents;
                    backwardPassOutputB.contents = tempr2;
                    currTargetFinish.contents = finishTarg2;
                } else {
                }

                // bkz receives the advanced interval start along with the starting and finishing
                // lists drained above.
                bkz(parameters, scheduleInputs, diff, events, engineBuffers, forwardPassOutput,
                    actMinRemainingBeforeStall, getTargetFinish, startingActivities,
                    finishingActivities, startingEarlyActivities, finishingEarlyActivities,
                    earlyActuals, backwardPassOutputA, backwardPassOutputB, maxProjectFinish,
                    currTargetFinish, intervalStart);

                // A record is added only when something executed. ToArray copies the list, which
                // is cleared on the next pass.
                if (executingActivities.Count > 0)
                    consumptionIntervals.Add(new Simulation.DurationConsumptionInterval(oldIntervalStart, intervalStart, executingActivities.ToArray()));

                // Exits only after a full pass, once the new boundary reaches or passes
                // periodFinish.
                if (intervalStart >= periodFinish)
                    break;
            }
        }
    }
}
