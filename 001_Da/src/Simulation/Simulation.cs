using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da {

public static partial class Simulation {

    /// <summary>
    /// How the critical set of one schedule differs from another's.
    /// </summary>
    internal enum CriticalSetStatus {
        ContainsNewActivities,
        ChangedRdds,
        Unchanged
    }

    /// <summary>
    /// Simulates one update period: replays the period's schedule edits and progress on the
    /// schedule of its start and records every event that moved the target finish.
    /// </summary>
    public static DiffSimulation doSimulation(Types.ApplicationContext ctx, DelayCalculation.ScheduleInputsOutputsCache inputsCache, DelayCalculation.CustomizedDataset dataset, SimulationParameters parameters, Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, Customization.CustomizedDiff diff) {
        using var cached = DelayCalculation.checkOutDiffInputs(inputsCache, diff.id, dataset, diff);
        var inputs = cached.inputs;
        int numActivities = inputs.activities.rawArrayUnsafe.Length;
        var outputs = DelayCalculation.createScheduleOutputs(inputs);
        var engineBuffers = outputs.earlyStartSchedule;
        var forwardPassOutput = outputs.earlyFinishSchedule;
        var backwardPassOutputA = new FSharpRef<Types.ScheduleCalculationBackwardPassOutput>(outputs.backwardPassSchedule);
        var backwardPassOutputB = new FSharpRef<Types.ScheduleCalculationBackwardPassOutput>(new Types.ScheduleCalculationBackwardPassOutput(numActivities));
        var getTargetFinish = new aaj(inputs, parameters.target);
        var initialRemLags = new TypedIndexArray<int>((int[])inputs.remainingLags.rawArrayUnsafe.Clone());

        // The schedule at the start of the period, the one every delta is measured from.
        SchedulingEngine.schedule(SchedulingEngine.ForwardPassMode.SDA, parameters.target, inputs, engineBuffers, forwardPassOutput, backwardPassOutputA.contents);
        int initialTargetFinish = getTargetFinish.Invoke(forwardPassOutput);
        var maxProjectFinish = new FSharpRef<int>(forwardPassOutput.projectFinish);
        var currTargetFinish = new FSharpRef<int>(initialTargetFinish);

        // An activity in progress at the start may use up its remaining duration down to what
        // the update reports before it stalls.
        var actMinRemainingBeforeStall = new Dictionary<int, int>();
        var minRemainingBeforeStall = new RemainingLagByActivity(inputs, diff);
        foreach (int act in diff.inProgressActsAtPeriodStart) {
            var seed = minRemainingBeforeStall.Invoke(act);
            actMinRemainingBeforeStall[seed.Item1] = seed.Item2;
        }

        var events = new List<SimulationEvent>();
        var consumptionIntervals = new List<DurationConsumptionInterval>();
        int periodFinish = diff.after.dataDate;
        // The actuals at the period's first instant come first, as the loop takes those at each
        // later boundary before it moves on.
        var upcomingActualStarts = new Queue<ActivityStartedEvent>(diff.actualStarts);
        var upcomingActualFinishes = new Queue<ActivityFinishedEvent>(diff.actualFinishes);
        var startingActivities = new List<int>();
        var finishingActivities = new List<int>();
        while (upcomingActualStarts.Count > 0 && upcomingActualStarts.Peek().actualStart == inputs.dataDate)
            startingActivities.Add(upcomingActualStarts.Dequeue().actId);
        while (upcomingActualFinishes.Count > 0 && upcomingActualFinishes.Peek().actualFinish == inputs.dataDate)
            finishingActivities.Add(upcomingActualFinishes.Dequeue().actId);
        bkz(parameters, inputs, diff, events, engineBuffers, forwardPassOutput, actMinRemainingBeforeStall, getTargetFinish,
            startingActivities, finishingActivities, new HashSet<ValueTuple<int, int>>(), new HashSet<ValueTuple<int, int>>(), new List<EarlyActual>(),
            backwardPassOutputA, backwardPassOutputB, maxProjectFinish, currTargetFinish, inputs.dataDate);
        var impulseData = SchedulingEngine.ImpulseDataModule.empty;
        impulseData.minRemainingBeforeStall = actMinRemainingBeforeStall;
        bla(parameters, inputs, diff, events, periodFinish, engineBuffers, forwardPassOutput,
            upcomingActualStarts, upcomingActualFinishes,
            actMinRemainingBeforeStall, new TypedIndexArray<int>(new int[inputs.processedCalendars.rawArrayUnsafe.Length]),
            new TypedIndexArray<bool>(new bool[numActivities]), new TypedIndexArray<bool>(new bool[numActivities]), new TypedIndexArray<bool>(new bool[numActivities]),
            new HashSet<int>(), impulseData, getTargetFinish, new int[numActivities],
            new List<int>(), new List<int>(), new List<int>(), new HashSet<int>(), startingActivities, finishingActivities,
            new HashSet<ValueTuple<int, int>>(), new HashSet<ValueTuple<int, int>>(), new List<int>(), new HashSet<int>(),
            new List<StartJump>(), new List<FinishJump>(), new List<ActivityInterval>(), new List<EarlyActual>(), consumptionIntervals,
            backwardPassOutputA, backwardPassOutputB, maxProjectFinish, currTargetFinish,
            new FSharpRef<int>(int.MaxValue), new FSharpRef<int>(0), new FSharpRef<int>(0), new FSharpRef<int>(0),
            inputs.dataDate);

        // Then, at the end of the period, the schedule edits in the order of their slots. The
        // remaining-durations slot brings every unfinished activity to the duration the update
        // forecasts. Each edit is an event with its own delta and is kept for playback.
        var scheduleEditEvents = new List<(int, SyntheticEvent)>();
        int numRemDurationUpdates = 0;
        var structures = dataset.analyzed.structures;
        void recordScheduleEdit(SyntheticEvent ev, int nodeId) {
            var annotated = applyAndAnnotateSyntheticEvent(unifiedSchedule, dataset.snapshots, structures, inputs, ev);
            SchedulingEngine.schedule(SchedulingEngine.ForwardPassMode.SDA, parameters.target, inputs, engineBuffers, forwardPassOutput, backwardPassOutputA.contents);
            bkx(maxProjectFinish, forwardPassOutput);
            int targetFinish = getTargetFinish.Invoke(forwardPassOutput);
            scheduleEditEvents.Add((events.Count, ev));
            events.Add(new SimulationEvent(events.Count, inputs.dataDate, inputs.dataDate, targetFinish - currTargetFinish.contents,
                SimulationEventDetail.NewScheduleEdit(annotated, FSharpValueOption<int>.NewValueSome(nodeId))));
            currTargetFinish.contents = targetFinish;
        }
        foreach (var slot in diff.syntheticEventsSlots) {
            if (slot.slot.IsRemDurationUpdates) {
                for (int a = 0; a < numActivities; a++) {
                    var act = inputs.activities.rawArrayUnsafe[a];
                    int forecast = diff.after.forecastDurations.rawArrayUnsafe[a];
                    if (act.activityIdInSourceData >= 0 && diff.after.activityExists.rawArrayUnsafe[a] && act.actualFinish == int.MaxValue && act.remainingDuration != forecast) {
                        recordScheduleEdit(SyntheticEvent.NewForecastDurationChanged(new ForecastDurationChangedEvent(a, act.remainingDuration, forecast)), slot.nodeId);
                        numRemDurationUpdates++;
                    }
                }
            }
            else {
                recordScheduleEdit(slot.slot.Item, slot.nodeId);
            }
        }

        // The largest float left at the end, over the activities the target bounds.
        int maxActivityFloat = 0;
        foreach (int finishFloat in backwardPassOutputA.contents.finishTotalFloats.rawArrayUnsafe) {
            if (finishFloat != int.MaxValue) maxActivityFloat = Math.Max(maxActivityFloat, finishFloat);
        }
        return new DiffSimulation(diff, new TypedIndexArray<SimulationEvent>(events.ToArray()), scheduleEditEvents.ToArray(), numRemDurationUpdates,
            initialRemLags, initialTargetFinish, maxProjectFinish.contents, maxActivityFloat, consumptionIntervals.ToArray());
    }

    /// <summary>
    /// Applies one batch of structure changes (activities and relationships added or removed)
    /// to the schedule, taking the values of added elements from the snapshot.
    /// </summary>
    internal static void applyStructureChangeBatch(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, Types.adb snapshot, ScheduleStructure.abe batch) {
        foreach (int relId in batch.IterateAllRemovedRelationships()) {
            schedule.relationships.rawArrayUnsafe[relId].exists_ignored_hasLag_unused_isFinal_relType_id &= ~SchedulingEngine.RelationshipExistsBit;
            schedule.predRelationships[unifiedSchedule.sourceData.predRelIdForRelId.rawArrayUnsafe[relId]].exists_ignored_hasLag_unused_isFinal_relType_id &= ~SchedulingEngine.RelationshipExistsBit;
        }
        foreach (int act in batch.IterateAllRemovedActivities()) {
            schedule.activities.rawArrayUnsafe[act].activityIdInSourceData = -1;
        }
        foreach (int act in batch.IterateAllAddedActivities()) {
            DelayCalculation.setActivityFromSnapshot(unifiedSchedule, snapshot, schedule, act);
        }
        foreach (int relId in batch.IterateAllAddedRelationships()) {
            DelayCalculation.setRelationshipFromSnapshot(unifiedSchedule, snapshot, schedule, relId);
        }
    }

    /// <summary>
    /// Keeps the latest project finish of the forward pass if it is the largest seen so far.
    /// </summary>
    internal static void bkx(FSharpRef<int> maxProjectFinish, Types.ScheduleCalculationForwardPassOutput forwardPass) {
        maxProjectFinish.contents = Math.Max(maxProjectFinish.contents, forwardPass.bvl);
    }

    /// <summary>
    /// Maps an executing activity to the working minutes it may still use before it stalls.
    /// </summary>
    [Serializable]
    internal sealed class aal : FSharpFunc<int, int> {
        public Dictionary<int, int> actMinRemainingBeforeStall;

        internal aal(Dictionary<int, int> actMinRemainingBeforeStall) {
            this.actMinRemainingBeforeStall = actMinRemainingBeforeStall;
        }

        public override int Invoke(int act) {
            return this.actMinRemainingBeforeStall[act];
        }
    }

    /// <summary>
    /// Maps a stalling activity to its total float in the current backward pass, the smaller of
    /// its start and finish float.
    /// </summary>
    [Serializable]
    internal sealed class aao : FSharpFunc<int, int> {
        public TypedIndexArray<int> remStartsBack;

        public TypedIndexArray<int> remFinishesBack;

        internal aao(TypedIndexArray<int> remStartsBack, TypedIndexArray<int> remFinishesBack) {
            this.remStartsBack = remStartsBack;
            this.remFinishesBack = remFinishesBack;
        }

        public override int Invoke(int act) {
            return Math.Min(this.remStartsBack.rawArrayUnsafe[act], this.remFinishesBack.rawArrayUnsafe[act]);
        }
    }

    /// <summary>
    /// Maps a postponing activity to its total float in the current backward pass, the smaller of
    /// its start and finish float.
    /// </summary>
    [Serializable]
    internal sealed class aar : FSharpFunc<int, int> {
        public TypedIndexArray<int> remStartsBack;

        public TypedIndexArray<int> remFinishesBack;

        internal aar(TypedIndexArray<int> remStartsBack, TypedIndexArray<int> remFinishesBack) {
            this.remStartsBack = remStartsBack;
            this.remFinishesBack = remFinishesBack;
        }

        public override int Invoke(int act) {
            return Math.Min(this.remStartsBack.rawArrayUnsafe[act], this.remFinishesBack.rawArrayUnsafe[act]);
        }
    }

    /// <summary>
    /// Keeps the floats of stalling activities that are not yet used up.
    /// </summary>
    [Serializable]
    internal sealed class aan : FSharpFunc<int, bool> {
        internal static readonly aan bma = new aan();

        public override bool Invoke(int totalFloat) {
            return totalFloat > 0;
        }
    }

    /// <summary>
    /// Keeps the floats of postponing activities that are not yet used up.
    /// </summary>
    [Serializable]
    internal sealed class aaq : FSharpFunc<int, bool> {
        internal static readonly aaq bmc = new aaq();

        public override bool Invoke(int totalFloat) {
            return totalFloat > 0;
        }
    }
}

}
