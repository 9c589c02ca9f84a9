using System;
using System.Collections.Concurrent;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da {

public static partial class DelayCalculation {

    public partial class ScheduleInputsOutputsCache {

        /// <summary>
        /// An empty cache. The update periods are simulated in parallel against one cache, so the
        /// tables are concurrent dictionaries.
        /// </summary>
        public ScheduleInputsOutputsCache() {
            this.diffLocks = new ConcurrentDictionary<int, object>();
            this.inputsCache = new ConcurrentDictionary<int, ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>>();
            this.outputsCache = new ConcurrentDictionary<int, ValueTuple<Types.ScheduleCalculationOutputs, SchedulingEngine.BackwardPassTarget, FSharpValueOption<Simulation.SimulationPtr>>>();
            this.initialRemLagsCache = new ConcurrentDictionary<int, ValueTuple<TypedIndexArray<int>, Customization.CustomizedDiff>>();
        }

        /// <summary>
        /// Hands back the inputs of one period checked out earlier; they stay cached for the next
        /// checkout.
        /// </summary>
        internal void checkInInputs(int diffId) {
            checkInDiffInputs(this, diffId);
        }
    }
}

}
