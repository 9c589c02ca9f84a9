/*
 * Hands out per-diff schedule inputs from a cache on a check-out basis, and holds the shared empty
 * datasets. checkOutInputs keys three caches by the event pointer's ahi index. The first holds the
 * inputs with a checked-out flag and the simulation pointer last played into them. The second
 * holds initial remaining lags paired with the diff they were captured for, and the third holds
 * calculation outputs. A hit reuses the same inputs object, rewinding and replaying it only when
 * the simulation pointer has changed, while a miss builds, forward-passes and plays back fresh
 * inputs; the closure classes release a check-out through checkInInputs.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Da
{
  public static partial class DelayCalculation
  {
    public partial class ScheduleInputsOutputsCache
    {
      /// <summary>
      /// Returns the inputs for the diff at ptr.ahi with the checked-out flag set, so a second call
      /// for the same index before check-in throws. On a hit the caller gets the cached object
      /// itself, not a copy, so whatever it does to the inputs stays in the cache.
      /// </summary>
      internal Types.ScheduleInputs<Calendars.ProcessedCalendar> checkOutInputs(PartitionedDataset dataset, TimelineEventPtr ptr)
      {
        // This one index is the key for all three caches, and on a miss it is also the position
        // read in bdi.
        int rawIndex = ptr.ahi;
        // Turns the lookup into a value option so the code below can branch on IsSome for hit or
        // miss.
        FSharpValueOption<ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>> cached = (inputsCache.TryGetValue(rawIndex, out var value)) ? FSharpValueOption<ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>>.NewValueSome(value) : FSharpValueOption<ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>>.ValueNone;
        FSharpValueOption<ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>> cachedEntry = cached;
        if (cachedEntry.IsSome)
        {
          Types.ScheduleInputs<Calendars.ProcessedCalendar> cachedInputs = cachedEntry.Value.Item1;
          bool checkedOut = cachedEntry.Value.Item2;
          FSharpValueOption<Simulation.SimulationPtr> lastSimPtr = cachedEntry.Value.Item3;
          // An entry stays checked out until checkInInputs is called for its index, for example by
          // one of the CheckIn closures below.
          if (checkedOut)
          {
            throw new Exception("that diff is already checked out");
          }

          // The pointer is converted afresh on every call and compared with the one stored at the
          // last check-out.
          Simulation.SimulationPtr simulationPtr = TimelineModule.convertToSimPtr(dataset.bdj.bdi, ptr);
          FSharpValueOption<Simulation.SimulationPtr> currentSimPtr = FSharpValueOption<Simulation.SimulationPtr>.NewValueSome(simulationPtr);
          // Equal pointers, compared structurally through GenericEqualityComparer, mean the inputs
          // already hold this simulation's state. In that case rewinding and playback are skipped
          // and only the flag is set below.
          if (!lastSimPtr.Equals(currentSimPtr, LanguagePrimitives.GenericEqualityComparer))
          {
            CustomizedDataset customized = dataset.bdj.bde;
            ValueTuple<UtilFs.Collections.TypedIndexArray<int>, Customization.CustomizedDiff> remLagsEntry = initialRemLagsCache[rawIndex];
            UtilFs.Collections.TypedIndexArray<int> initialRemLags = remLagsEntry.Item1;
            Customization.CustomizedDiff initialDiff = remLagsEntry.Item2;
            // This is reference equality: the saved lags are reused only when they were captured
            // for this exact diff object. A distinct but equal diff object takes the rebuild
            // branch.
            if (object.ReferenceEquals(initialDiff, simulationPtr.bmd.bll))
            {
              CustomizedDataset customizedDataset = customized;
              int diffRawIndex = rawIndex;
              Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs = cachedInputs;
              // Rewinds with the saved initial remaining lags, so no forward pass is needed here.
              DelayCalculation.rewindScheduleInputs(customizedDataset, FSharpValueOption<UtilFs.Collections.TypedIndexArray<int>>.NewValueSome(initialRemLags), diffRawIndex, inputs);
            }
            else
            {
              CustomizedDataset customizedDataset2 = customized;
              int diffRawIndex2 = rawIndex;
              Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs = cachedInputs;
              // With no usable lags for this diff, rewinds without them, then reruns the P6
              // forward pass against the cached outputs to rebuild the baseline.
              DelayCalculation.rewindScheduleInputs(customizedDataset2, FSharpValueOption<UtilFs.Collections.TypedIndexArray<int>>.ValueNone, diffRawIndex2, inputs);
              ValueTuple<Types.ScheduleCalculationOutputs, SchedulingEngine.BackwardPassTarget, FSharpValueOption<Simulation.SimulationPtr>> outputsEntry = outputsCache[rawIndex];
              Types.ScheduleCalculationOutputs outputs = outputsEntry.Item1;
              SchedulingEngine.forwardPass(SchedulingEngine.ForwardPassMode.P6, false, cachedInputs, outputs.bwg, outputs.bwh, SchedulingEngine.Impulse.None, SchedulingEngine.ImpulseDataModule.empty);
              // Snapshots bzf after that forward pass and ties it to the current diff, so the next
              // check-out for the same diff takes the cheaper branch. The array is copied, so
              // later writes to bzf's array do not reach the snapshot.
              initialRemLagsCache[rawIndex] = new ValueTuple<UtilFs.Collections.TypedIndexArray<int>, Customization.CustomizedDiff>(new UtilFs.Collections.TypedIndexArray<int>(ArrayModule.Copy(cachedInputs.bzf.rawArrayUnsafe)), simulationPtr.bmd.bll);
              // Resets the outputs entry to target ProjectFinish with no simulation pointer, the
              // same state a new entry gets on a miss.
              outputsCache[rawIndex] = new ValueTuple<Types.ScheduleCalculationOutputs, SchedulingEngine.BackwardPassTarget, FSharpValueOption<Simulation.SimulationPtr>>(outputs, SchedulingEngine.BackwardPassTarget.ProjectFinish, FSharpValueOption<Simulation.SimulationPtr>.ValueNone);
            }

            // Both branches end by replaying the current simulation onto the rewound inputs;
            // skipping this would leave them at the baseline.
            Simulation.playBackSimulation(dataset.bdj.bde.bcx.bct.bcr.bcp, dataset.bdj.bde.bda, dataset.bdj.bde.bcx.bcv, simulationPtr, cachedInputs);
          }

          // Overwrites the entry to set the flag and record the pointer now played in, which the
          // comparison above reads on the next check-out.
          inputsCache[rawIndex] = new ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>(cachedInputs, true, FSharpValueOption<Simulation.SimulationPtr>.NewValueSome(simulationPtr));
          return cachedInputs;
        }

        // Cache miss: builds inputs and outputs and runs the same P6 forward pass as the rebuild
        // branch before anything is recorded.
        Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs = DelayCalculation.createScheduleInputs(dataset.bdj.bde, rawIndex);
        Types.ScheduleCalculationOutputs scheduleCalculationOutputs = DelayCalculation.createScheduleOutputs(scheduleInputs);
        SchedulingEngine.forwardPass(SchedulingEngine.ForwardPassMode.P6, false, scheduleInputs, scheduleCalculationOutputs.bwg, scheduleCalculationOutputs.bwh, SchedulingEngine.Impulse.None, SchedulingEngine.ImpulseDataModule.empty);
        Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule = dataset.bdj.bde.bcx.bct.bcr.bcp;
        UtilFs.Collections.TypedIndexArray<Types.adb> customizedItems = dataset.bdj.bde.bda;
        UtilFs.Collections.TypedIndexArray<ScheduleStructure.abq> structureItems = dataset.bdj.bde.bcx.bcv;
        UtilFs.Collections.TypedIndexArray<Simulation.DiffSimulation> diffSimulations = dataset.bdj.bdi;
        int eventIndex = ptr.ahi;
        // The diff stored with the lags snapshot is read from bdi at ahi, the same index used as
        // the cache key.
        Customization.CustomizedDiff currentDiff = diffSimulations.rawArrayUnsafe[eventIndex].bll;
        Simulation.SimulationPtr newSimulationPtr = TimelineModule.convertToSimPtr(dataset.bdj.bdi, ptr);
        // Copied from the inputs after the forward pass and before playback, as in the rebuild
        // branch.
        initialRemLagsCache.Add(rawIndex, new ValueTuple<UtilFs.Collections.TypedIndexArray<int>, Customization.CustomizedDiff>(new UtilFs.Collections.TypedIndexArray<int>(ArrayModule.Copy(scheduleInputs.bzf.rawArrayUnsafe)), currentDiff));
        // Playback runs after the snapshot is taken, so the saved lags reflect only the forward
        // pass.
        Simulation.playBackSimulation(unifiedSchedule, customizedItems, structureItems, newSimulationPtr, scheduleInputs);
        // New entries are added already checked out, matching the state a hit leaves behind.
        inputsCache.Add(rawIndex, new ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>(scheduleInputs, true, FSharpValueOption<Simulation.SimulationPtr>.NewValueSome(newSimulationPtr)));
        outputsCache.Add(rawIndex, new ValueTuple<Types.ScheduleCalculationOutputs, SchedulingEngine.BackwardPassTarget, FSharpValueOption<Simulation.SimulationPtr>>(scheduleCalculationOutputs, SchedulingEngine.BackwardPassTarget.ProjectFinish, FSharpValueOption<Simulation.SimulationPtr>.ValueNone));
        return scheduleInputs;
      }
    }

    /// <summary>
    /// Deferred check-in for a captured diffId. It has the FSharpFunc&lt;Unit, Unit&gt; shape of
    /// the onDispose field of CachedScheduleInputs.
    /// </summary>
    [Serializable]
    internal sealed class CheckInByDiffId1 : FSharpFunc<Unit, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int diffId;

      public override Unit Invoke(Unit unitVar0)
      {
        // Returning null is how F# represents the unit value.
        @this.checkInInputs(diffId);
        return null;
      }
    }

    /// <summary>
    /// Same fields and body as CheckInByDiffId1, kept as a separate class.
    /// </summary>
    [Serializable]
    internal sealed class CheckInByDiffId2 : FSharpFunc<Unit, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int diffId;

      public override Unit Invoke(Unit unitVar0)
      {
        @this.checkInInputs(diffId);
        return null;
      }
    }

    /// <summary>
    /// Check-in keyed by an event. ptr.ahi is read only when Invoke runs, giving the same key
    /// checkOutInputs uses for that pointer.
    /// </summary>
    [Serializable]
    internal sealed class CheckInByEvent1 : FSharpFunc<Unit, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public TimelineEventPtr ptr;

      public override Unit Invoke(Unit unitVar0)
      {
        @this.checkInInputs(ptr.ahi);
        return null;
      }
    }

    /// <summary>
    /// Same fields and body as CheckInByEvent1.
    /// </summary>
    [Serializable]
    internal sealed class CheckInByEvent2 : FSharpFunc<Unit, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScheduleInputsOutputsCache @this;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public TimelineEventPtr ptr;

      public override Unit Invoke(Unit unitVar0)
      {
        @this.checkInInputs(ptr.ahi);
        return null;
      }
    }

    [Serializable]
    internal sealed partial class SimulateDiff : FSharpFunc<Customization.CustomizedDiff, Simulation.DiffSimulation>
    {
      /// <summary>
      /// Context captured for mapping a CustomizedDiff to a DiffSimulation.
      /// </summary>
      public Types.ApplicationContext ctx;

      public ScheduleInputsOutputsCache inputsCache;

      public CustomizedDataset dataset;

      public Simulation.SimulationParameters simParams;

      public Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule;

      /// <summary>
      /// Stores the five references as given, without copying or checking them.
      /// </summary>
      [DebuggerNonUserCode]
      internal SimulateDiff(Types.ApplicationContext ctx, ScheduleInputsOutputsCache inputsCache, CustomizedDataset dataset, Simulation.SimulationParameters simParams, Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule)
      {
        this.ctx = ctx;
        this.inputsCache = inputsCache;
        this.dataset = dataset;
        this.simParams = simParams;
        this.unifiedSchedule = unifiedSchedule;
      }
    }

    /// <summary>
    /// Each of these module classes exposes one shared empty value from DelayCalculationValues, so
    /// every read of empty returns the same instance.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class PartitionedDatasetModule
    {
      [CompilationMapping(SourceConstructFlags.Value)]
      public static PartitionedDataset empty
      {
        get
        {
          return StartupCode.DelayCalculationValues.emptyPartitionedDataset;
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SimulatedDatasetModule
    {
      [CompilationMapping(SourceConstructFlags.Value)]
      public static SimulatedDataset empty
      {
        get
        {
          return StartupCode.DelayCalculationValues.emptySimulatedDataset;
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class CustomizedDatasetModule
    {
      [CompilationMapping(SourceConstructFlags.Value)]
      public static CustomizedDataset empty
      {
        get
        {
          return StartupCode.DelayCalculationValues.emptyCustomizedDataset;
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StructureAnalyzedDatasetModule
    {
      [CompilationMapping(SourceConstructFlags.Value)]
      public static StructureAnalyzedDataset empty
      {
        get
        {
          return StartupCode.DelayCalculationValues.emptyStructureAnalyzedDataset;
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class EnrichedDatasetModule
    {
      [CompilationMapping(SourceConstructFlags.Value)]
      public static uu empty
      {
        get
        {
          return StartupCode.DelayCalculationValues.emptyEnrichedDataset;
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ScheduleDatasetModule
    {
      [CompilationMapping(SourceConstructFlags.Value)]
      public static ScheduleWithSnapshots empty
      {
        get
        {
          return StartupCode.DelayCalculationValues.emptyScheduleDataset;
        }
      }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class CachedScheduleInputs : IDisposable
    {
      /// <summary>
      /// Callback with the same FSharpFunc&lt;Unit, Unit&gt; type as the CheckIn closures above.
      /// </summary>
      internal FSharpFunc<Unit, Unit> onDispose;

      internal Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs;
    }
  }
}

namespace Da.StartupCode
{
  /// <summary>
  /// Backing store for the empty properties of the dataset module classes above.
  /// </summary>
  internal static class DelayCalculationValues
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly IReadOnlyCollection<int> emptyIndexCollection;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Da.DelayCalculation.ScheduleWithSnapshots emptyScheduleDataset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Da.DelayCalculation.uu emptyEnrichedDataset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Da.DelayCalculation.StructureAnalyzedDataset emptyStructureAnalyzedDataset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Da.DelayCalculation.CustomizedDataset emptyCustomizedDataset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Da.DelayCalculation.SimulatedDataset emptySimulatedDataset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Da.DelayCalculation.PartitionedDataset emptyPartitionedDataset;

    /// <summary>
    /// Assignment order matters because each dataset is built from earlier ones, read back through
    /// the module empty properties. Those properties return these same static fields, so moving a
    /// line above one it depends on would pass in a field that is still unassigned.
    /// </summary>
    static DelayCalculationValues()
    {
      emptyIndexCollection = new int[0];
      // Each level nests the levels before it, from this schedule dataset up to the partitioned
      // dataset.
      emptyScheduleDataset = new Da.DelayCalculation.ScheduleWithSnapshots(Types.UnifiedSchedule.empty<Calendars.ProcessedCalendar>(), UtilFs.Collections.TypedIndexArray<Types.adb>.Empty);
      emptyEnrichedDataset = new Da.DelayCalculation.uu(Da.DelayCalculation.ScheduleDatasetModule.empty, UtilFs.Collections.TypedIndexArray<Da.aj>.Empty);
      emptyStructureAnalyzedDataset = new Da.DelayCalculation.StructureAnalyzedDataset(Da.DelayCalculation.EnrichedDatasetModule.empty, Da.DelayCalculation.ScheduleDatasetModule.empty, UtilFs.Collections.TypedIndexArray<Da.ScheduleStructure.abq>.Empty, UtilFs.Collections.TypedIndexArray<Da.ScheduleStructure.abq>.Empty);
      emptyCustomizedDataset = new Da.DelayCalculation.CustomizedDataset(Da.DelayCalculation.StructureAnalyzedDatasetModule.empty, Da.DelayCalculation.EnrichedDatasetModule.empty, Da.DelayCalculation.ScheduleDatasetModule.empty, UtilFs.Collections.TypedIndexArray<Types.adb>.Empty, UtilFs.Collections.TypedIndexArray<Da.ScheduleStructure.abq>.Empty, UtilFs.Collections.TypedIndexArray<Da.SyntheticEventNode[]>.Empty, UtilFs.Collections.TypedIndexArray<Da.Customization.CustomizedDiff>.Empty);
      emptySimulatedDataset = new Da.DelayCalculation.SimulatedDataset(Da.DelayCalculation.CustomizedDatasetModule.empty, Da.DelayCalculation.StructureAnalyzedDatasetModule.empty, Da.DelayCalculation.EnrichedDatasetModule.empty, Da.DelayCalculation.ScheduleDatasetModule.empty, UtilFs.Collections.TypedIndexArray<Da.Simulation.DiffSimulation>.Empty);
      // The empty timeline gets a new Guid each time this type is initialized, so its id differs
      // between runs of the process. It also owns a new SuperListBoxController.
      emptyPartitionedDataset = new Da.DelayCalculation.PartitionedDataset(Da.DelayCalculation.SimulatedDatasetModule.empty, Da.DelayCalculation.CustomizedDatasetModule.empty, Da.DelayCalculation.StructureAnalyzedDatasetModule.empty, Da.DelayCalculation.EnrichedDatasetModule.empty, Da.DelayCalculation.ScheduleDatasetModule.empty, new Da.Timeline(Guid.NewGuid(), Da.Shared.TimelinePartitionScheme.Weekly, false, 0, UtilFs.Collections.TypedIndexArray<Da.TimelineNode>.Empty, UtilFs.Collections.TypedIndexArray<Da.TimelineNode>.Empty, UtilFs.Collections.TypedIndexArray<int>.Empty, UtilFs.Collections.TypedIndexArray<Da.PeriodTimelineEventNodes>.Empty, new Controls.SuperListBoxController()));
    }
  }
}
