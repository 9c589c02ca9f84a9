using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da {

public static partial class Simulation {

    public sealed partial class DiffSimulation {
        /// <summary>The node ids the period's timeline tree reserves: for its first tree and for the ones that follow.</summary>
        public (int first, int follow) treeRootNode => throw new NotImplementedException("pending: Build the timeline");
    }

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
        throw new NotImplementedException("pending: Scheduling engine and the simulation of each update period");
    }

    /// <summary>
    /// Applies one batch of structure changes (activities and relationships added or removed)
    /// to the schedule, taking the values of added elements from the snapshot.
    /// </summary>
    internal static void applyStructureChangeBatch(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, Types.adb snapshot, ScheduleStructure.abe batch) {
        throw new NotImplementedException("pending: Scheduling engine and the simulation of each update period");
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
