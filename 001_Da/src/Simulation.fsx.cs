/*
 * Advances a schedule simulation past one interval boundary when activities start or finish at it.
 * Activities whose forward-pass times still lie beyond the boundary are noted, the boundary is
 * written into their actuals, and the schedule is recalculated. The noted activities become
 * early-actual records in an event, priced against the previous backward pass. The two
 * backward-pass buffers are then swapped, and the per-activity stall tracking is updated.
 */
namespace Da {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UtilFs;
  using UtilFs.Collections;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
  
  
  public static partial class Simulation {
    
    /// <summary>
    /// Does nothing unless some activity starts or finishes at intervalFinish. The caller owns the
    /// two sets, earlyActuals and both backward-pass refs as reusable scratch space. After the
    /// call, backwardPassOutputA holds the newest pass and currTargetFinish holds the new target.
    /// </summary>
    internal static void bkz(Simulation.SimulationParameters parameters, Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs, Customization.CustomizedDiff diff, List<Simulation.SimulationEvent> events, Types.ScheduleCalculationBuffers engineBuffers, Types.ScheduleCalculationForwardPassOutput forwardPassOutput, Dictionary<int, int> actMinRemainingBeforeStall, FSharpFunc<Types.ScheduleCalculationForwardPassOutput, int> getTargetFinish, List<int> startingActivities, List<int> finishingActivities, HashSet<System.ValueTuple<int, int>> startingEarlyActivities, HashSet<System.ValueTuple<int, int>> finishingEarlyActivities, List<Simulation.EarlyActual> earlyActuals, FSharpRef<Types.ScheduleCalculationBackwardPassOutput> backwardPassOutputA, FSharpRef<Types.ScheduleCalculationBackwardPassOutput> backwardPassOutputB, FSharpRef<int> maxProjectFinish, FSharpRef<int> currTargetFinish, int intervalFinish) {
      if ((startingActivities.Count > 0) || (finishingActivities.Count > 0)) {
        {
          // The sets are reused between calls, so entries from an earlier interval must be dropped
          // before new pairs are recorded.
          startingEarlyActivities.Clear();
          finishingEarlyActivities.Clear();
          {
            List<int>.Enumerator enumerator = startingActivities.GetEnumerator();
            try {
              while (enumerator.MoveNext()) {
                int act = enumerator.Current;
                {
                  int earlyFinish;
                  {
                    // This read must come before the recalculation below, because the reschedule
                    // overwrites forwardPassOutput. The old value is what gets compared and kept.
                    TypedIndexArray<int> earlyTimes = forwardPassOutput.bvi;
                    earlyFinish = earlyTimes.rawArrayUnsafe[act];
                  }
                  // Only activities the old schedule placed after the boundary count as early.
                  // With intervalFinish 480, a value of 600 is recorded as (act, 600), while a
                  // value of 480 is skipped.
                  if ((earlyFinish > intervalFinish)) {
                    startingEarlyActivities.Add(System.ValueTuple.Create(act, earlyFinish));
                  }
                }
              }
            }
            finally {
              enumerator.Dispose();
            }
          }
        }
        {
          List<int>.Enumerator enumerator = finishingActivities.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              int act = enumerator.Current;
              {
                int earlyFinish;
                {
                  // Finishing activities are checked against bvj rather than the bvi array used
                  // for starting ones.
                  TypedIndexArray<int> earlyTimes = forwardPassOutput.bvj;
                  earlyFinish = earlyTimes.rawArrayUnsafe[act];
                }
                if ((earlyFinish > intervalFinish)) {
                  finishingEarlyActivities.Add(System.ValueTuple.Create(act, earlyFinish));
                }
              }
            }
          }
          finally {
            enumerator.Dispose();
          }
        }
        {
          List<int>.Enumerator enumerator = startingActivities.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              int act = enumerator.Current;
              {
                TypedIndexArray<Types.ActivityParameters> activities = scheduleInputs.byw;
                // An activity starting now gets the boundary as its actual start.
                activities.rawArrayUnsafe[act].actualStart = intervalFinish;
              }
            }
          }
          finally {
            enumerator.Dispose();
          }
        }
        {
          List<int>.Enumerator enumerator = finishingActivities.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              int index = enumerator.Current;
              {
                Types.ActivityParameters act;
                {
                  TypedIndexArray<Types.ActivityParameters> activities = scheduleInputs.byw;
                  act = activities.rawArrayUnsafe[index];
                }
                // A bus value of int.MaxValue or more is treated as having no start yet. An
                // activity finishing without one is given the boundary as its start as well, so
                // its actual start is not left unset.
                if ((act.bus >= int.MaxValue)) {
                  act.actualStart = intervalFinish;
                }
                // A finished activity has its actual finish pinned to the boundary and no
                // remaining work left.
                act.actualFinish = intervalFinish;
                act.remainingDuration = 0;
              }
            }
          }
          finally {
            enumerator.Dispose();
          }
        }
        // The recalculation uses the updated actuals and writes its backward pass into buffer B.
        // Buffer A, the previous pass, stays untouched for the criticality lookups below.
        SchedulingEngine.schedule(SchedulingEngine.ForwardPassMode.SDA, parameters.blu, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
        Da.Simulation.bkx(maxProjectFinish, forwardPassOutput);
        // The target finish is taken from the recalculated forward pass. The earlier value is
        // still in currTargetFinish, so the event can report the change.
        int targetFinish = getTargetFinish.Invoke(forwardPassOutput);
        earlyActuals.Clear();
        {
          HashSet<System.ValueTuple<int, int>>.Enumerator enumerator = startingEarlyActivities.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              System.ValueTuple<int, int> entry = enumerator.Current;
              int earlyFinish = entry.Item2;
              int act = entry.Item1;
              Types.ActivityParameters actParams;
              {
                TypedIndexArray<Types.ActivityParameters> activities = scheduleInputs.byw;
                actParams = activities.rawArrayUnsafe[act];
              }
              // without the calendarType != target stuff, the simulation would steal EV if a startedEarly activity
              // resumes work during an off day
              if (((actParams.buo & 7) != 2)) {
                Simulation.Criticality criticality;
                {
                  // Criticality is read from buffer A, the pass computed before this interval's
                  // actuals were applied.
                  TypedIndexArray<bool> critical = backwardPassOutputA.contents.bvv;
                  criticality = (critical.rawArrayUnsafe[act] ? Simulation.Criticality.Critical : Simulation.Criticality.NonCritical);
                }
                Calendars.ProcessedCalendar calendar;
                {
                  TypedIndexArray<Calendars.ProcessedCalendar> calendars = scheduleInputs.bza;
                  calendar = calendars.rawArrayUnsafe[actParams.bun];
                }
                // Converts the early gap into working minutes on the activity's own calendar, the
                // one indexed by bun.
                int workedBefore = SchedulingEngine.getWorkingMinutesBetweenUnsafe(intervalFinish, earlyFinish, calendar);
                earlyActuals.Add(new Simulation.EarlyActual(act, earlyFinish, workedBefore, true, false, criticality));
              }
            }
          }
          finally {
            enumerator.Dispose();
          }
        }
        {
          HashSet<System.ValueTuple<int, int>>.Enumerator enumerator = finishingEarlyActivities.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              System.ValueTuple<int, int> entry = enumerator.Current;
              int earlyFinish = entry.Item2;
              int act = entry.Item1;
              Types.ActivityParameters actParams;
              {
                TypedIndexArray<Types.ActivityParameters> activities = scheduleInputs.byw;
                actParams = activities.rawArrayUnsafe[act];
              }
              // The mask mirrors the starting case, but finishing activities skip the value 1
              // instead of 2.
              if (((actParams.buo & 7) != 1)) {
                Simulation.Criticality criticality;
                {
                  TypedIndexArray<bool> critical = backwardPassOutputA.contents.bvw;
                  criticality = (critical.rawArrayUnsafe[act] ? Simulation.Criticality.Critical : Simulation.Criticality.NonCritical);
                }
                Calendars.ProcessedCalendar calendar;
                {
                  TypedIndexArray<Calendars.ProcessedCalendar> calendars = scheduleInputs.bza;
                  calendar = calendars.rawArrayUnsafe[actParams.bun];
                }
                int workedBefore = SchedulingEngine.getWorkingMinutesBetweenUnsafe(intervalFinish, earlyFinish, calendar);
                // The dictionary is read before this interval's starting activities are added. An
                // activity that both starts and finishes here is therefore always marked
                // notTracked.
                bool notTracked = !actMinRemainingBeforeStall.ContainsKey(act);
                earlyActuals.Add(new Simulation.EarlyActual(act, earlyFinish, workedBefore, false, notTracked, criticality));
              }
            }
          }
          finally {
            enumerator.Dispose();
          }
        }
        // No event is added when every candidate was filtered out. The id is the event's position
        // in the list, and the last field is the change in target finish, for example 5000 - 4800
        // = 200.
        if ((earlyActuals.Count > 0)) {
          events.Add(new Simulation.SimulationEvent(events.Count * 1, intervalFinish, intervalFinish, targetFinish - currTargetFinish.contents, Simulation.SimulationEventDetail.NewEarlyActuals(earlyActuals.ToArray())));
        }
        {
          // Swapping the buffers makes A the newest pass for the next call and hands the old A
          // back as scratch space for the next recalculation.
          Types.ScheduleCalculationBackwardPassOutput swapped = backwardPassOutputA.contents;
          backwardPassOutputA.contents = backwardPassOutputB.contents;
          backwardPassOutputB.contents = swapped;
        }
        currTargetFinish.contents = targetFinish;
        {
          List<int>.Enumerator enumerator = startingActivities.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              int act = enumerator.Current;
              int originalRemaining;
              {
                TypedIndexArray<int> remainings = diff.bmi.byn;
                originalRemaining = remainings.rawArrayUnsafe[act];
              }
              {
                TypedIndexArray<Types.ActivityParameters> activities = scheduleInputs.byw;
                // Stores how far bur exceeds the remaining duration recorded in diff, with a floor
                // of zero. For example, 300 - 120 gives 180, while 100 - 120 gives 0.
                // Dictionary.Add throws if the activity is already tracked.
                actMinRemainingBeforeStall.Add(act, System.Math.Max(0, activities.rawArrayUnsafe[act].bur - originalRemaining));
              }
            }
          }
          finally {
            enumerator.Dispose();
          }
        }
        {
          List<int>.Enumerator enumerator = finishingActivities.GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              int act = enumerator.Current;
              // Finishing activities leave tracking here. This includes ones added just above in
              // the same interval. An activity missing from tracking throws unless diff.bmo lists
              // it.
              if (!actMinRemainingBeforeStall.Remove(act)) {
                if (!diff.bmo.Contains(act)) {
                  throw new Exception("finishing act wasn't in actMinRemainingBeforeStall");
                }
              }
            }
          }
          finally {
            enumerator.Dispose();
          }
        }
      }
    }
  }
}
