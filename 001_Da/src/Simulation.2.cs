/*
 * Applies synthetic schedule events to a mutable ScheduleInputs and supplies ordering, hashing and
 * equality for SimulationEventDetail values, plus helpers that read results of the forward and
 * backward scheduling passes. applyAndAnnotateSyntheticEvent switches on the event tag, writes the
 * change into the schedule's arrays (and, for structure events, through a day's snapshot), and
 * returns the matching annotated event. bks, bkt, bku and bkv compare, hash and test equality case
 * by case over SimulationEventDetail. The remaining methods pick a backward-pass target finish,
 * map numbers or float values to Criticality, and compare or group sequences of SimulationEvent.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using UtilFs.Collections;
using Primavera;
using Types;

namespace Da {
public static partial class Simulation {
    /// <summary>
    /// Every case mutates the passed schedule in place and then wraps the unchanged event item in
    /// the matching annotated case. Constraint, actual-start, actual-finish and lag changes go to
    /// helpers that build the annotated event themselves, with null as their last argument. Day,
    /// activity, calendar, structure and node ids index raw arrays directly, so each must already
    /// be within range.
    /// </summary>
    internal static AnnotatedSyntheticEvent applyAndAnnotateSyntheticEvent(
        UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, TypedIndexArray<adb> snapshots, 
        TypedIndexArray<ScheduleStructure.abq> structures, ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent @event
    ) {
        switch (@event.Tag) {
            case SyntheticEvent.Tags.StructureChanged:
                var structureChanged = ((SyntheticEvent.StructureChanged)@event).item;

                // The batch is applied against the snapshot recorded for the event's day, so the
                // day index selects which snapshot is involved.
                applyStructureChangeBatch(unifiedSchedule, schedule, snapshots.rawArrayUnsafe[structureChanged.day], structureChanged.batch);

                return AnnotatedSyntheticEvent.NewAnnotatedStructureChanged(structureChanged);

            case SyntheticEvent.Tags.StructureInverted:
                var structureInverted = ((SyntheticEvent.StructureInverted)@event).item;

                var snapshot = snapshots.rawArrayUnsafe[structureInverted.day];

                // All from_batches are applied in array order before the schedule switches to the
                // target structure; an empty array just switches structure.
                for (int i = 0; i < structureInverted.from_batches.Length; i++) {
                    applyStructureChangeBatch(unifiedSchedule, schedule, snapshot, structureInverted.from_batches[i]);
                }

                var structure = structures.rawArrayUnsafe[structureInverted.target];

                // The structure index and its topological order are set together, so later passes
                // see an order that belongs to the selected structure.
                schedule.structure = structureInverted.target;

                schedule.topoSortedActivityIds = structure.bol;

                // Negating the key sorts bzj by descending faz.Item1 value, reached through the
                // node's bkv entry. Example: values 3, 7 and 5 give keys -3, -7 and -5, so the
                // order becomes 7, 5, 3. The returned value is discarded, so the new order only
                // takes effect through bzj itself.
                ResizeArray.sortBy<int, int>(FuncConvert.FromFunc((int nodeId) => {
                    return -structure.faz.Item1[structure.bkv.rawArrayUnsafe[nodeId]];
                }), schedule.bzj);

                return AnnotatedSyntheticEvent.NewAnnotatedStructureInverted(structureInverted);

            case SyntheticEvent.Tags.CalendarEdited:
                var calendarEdited = ((SyntheticEvent.CalendarEdited)@event).item;

                // The two calendar tables are filled from different sources: bza takes the entry
                // at newIndexInSource from bww, and bzb takes the entry at newVersion from bwv.
                schedule.bza.rawArrayUnsafe[calendarEdited.calendarId] = unifiedSchedule.byb.bww.rawArrayUnsafe[calendarEdited.newIndexInSource];
                schedule.bzb.rawArrayUnsafe[calendarEdited.calendarId] = unifiedSchedule.byb.bwv.rawArrayUnsafe[calendarEdited.newVersion];

                return AnnotatedSyntheticEvent.NewAnnotatedCalendarEdited(calendarEdited);

            case SyntheticEvent.Tags.CalendarReassigned:
                var calendarChanged = ((SyntheticEvent.CalendarReassigned)@event).item;

                // Only the activity's calendarId field changes; the calendar tables touched by
                // CalendarEdited are left alone.
                schedule.byw.rawArrayUnsafe[calendarChanged.activityId].calendarId = calendarChanged.calendarId;

                return AnnotatedSyntheticEvent.NewAnnotatedCalendarReassigned(calendarChanged);

            case SyntheticEvent.Tags.ActivityTypeChanged:
                var activityTypeChanged = ((SyntheticEvent.ActivityTypeChanged)@event).item;

                var actParameters = schedule.byw.rawArrayUnsafe[activityTypeChanged.activityId];

                // Masking with -8 clears the lowest three bits and keeps the rest, then the new
                // type is added into them. Example: 43 (binary 101011) & -8 gives 40, and type 2
                // gives 42. A type of 8 or more would carry into the upper bits.
                actParameters.predsOffset_activityType = (actParameters.predsOffset_activityType & -8) + (int)activityTypeChanged.newType;

                // When but is below Int32.MaxValue the remaining duration becomes 0; only when but
                // equals Int32.MaxValue is the value read from byn in the event day's snapshot.
                actParameters.remainingDuration = actParameters.but < Int32.MaxValue ? 0 
                    : snapshots.rawArrayUnsafe[activityTypeChanged.day].byn.rawArrayUnsafe[actParameters.activityId];

                return AnnotatedSyntheticEvent.NewAnnotatedActivityTypeChanged(activityTypeChanged);

            case SyntheticEvent.Tags.ConstraintChanged:
                return processAndNoteNonNoopTypesOfConstraintChange(structures, schedule, @event, null);

            case SyntheticEvent.Tags.ActualStartImproperlyChanged:
                return processAndNoteNonNoopActualStartChange(snapshots, schedule, @event, null);

            case SyntheticEvent.Tags.ActualFinishImproperlyChanged:
                return processAndNoteNonNoopActualFinishChange(snapshots, schedule, @event, null);

            case SyntheticEvent.Tags.ForecastDurationChanged:
                var forecastDurationChanged = ((SyntheticEvent.ForecastDurationChanged)@event).item;

                var forecastActParameters = schedule.byw.rawArrayUnsafe[forecastDurationChanged.activityId];

                // Same rule as for a type change: 0 when but is below Int32.MaxValue, otherwise
                // the event's new value instead of a snapshot value.
                forecastActParameters.remainingDuration = forecastActParameters.but < Int32.MaxValue ? 0 
                    : forecastDurationChanged.newValue;

                return AnnotatedSyntheticEvent.NewAnnotatedForecastDurationChanged(forecastDurationChanged);

            case SyntheticEvent.Tags.ActivityWbsNodeChanged:
                var activityWbsNodeChanged = ((SyntheticEvent.ActivityWbsNodeChanged)@event).item;

                schedule.byy.rawArrayUnsafe[activityWbsNodeChanged.activityId] = activityWbsNodeChanged.newNodeId;

                return AnnotatedSyntheticEvent.NewAnnotatedActivityWbsNodeChanged(activityWbsNodeChanged);

            case SyntheticEvent.Tags.ActivityNameChanged:
                var activityNameChanged = ((SyntheticEvent.ActivityNameChanged)@event).item;

                schedule.byx.rawArrayUnsafe[activityNameChanged.activityId] = activityNameChanged.newValue;

                return AnnotatedSyntheticEvent.NewAnnotatedActivityNameChanged(activityNameChanged);

            case SyntheticEvent.Tags.LagChanged:
                return processAndNoteNonNoopTypesOfLagChange(unifiedSchedule, schedule, @event, null);

            case SyntheticEvent.Tags.WbsNodeNameChanged:
                var wbsNodeNameChanged = ((SyntheticEvent.WbsNodeNameChanged)@event).item;

                schedule.bzg.rawArrayUnsafe[wbsNodeNameChanged.nodeId] = wbsNodeNameChanged.newValue;

                return AnnotatedSyntheticEvent.NewAnnotatedWbsNodeNameChanged(wbsNodeNameChanged);

            default:
                // Any tag not listed here ends in ArgumentOutOfRangeException instead of returning
                // an annotated event.
                throw new ArgumentOutOfRangeException();
        }
    }
    internal static int bks(SimulationEventDetail @this, SimulationEventDetail obj, Unit unitVar) {
        switch (@this.Tag) {
          case SimulationEventDetail.Tags.StartJumps: {
              SimulationEventDetail.StartJumps thisStartJumps = (SimulationEventDetail.StartJumps)@this;
              var objStartJumps = (SimulationEventDetail.StartJumps)obj;
              StartJump[] thisItems = thisStartJumps.item;
              StartJump[] objItems = objStartJumps.item;
              // Array contents are compared with F# structural comparison, which handles element
              // order and differing lengths.
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<StartJump[]>(LanguagePrimitives.GenericComparer,
                        thisItems, objItems);
          }
          case SimulationEventDetail.Tags.FinishJumps: {
              SimulationEventDetail.FinishJumps thisFinishJumps = (SimulationEventDetail.FinishJumps)@this;
              var objFinishJumps = (SimulationEventDetail.FinishJumps)obj;
              FinishJump[] thisItems = thisFinishJumps.item;
              FinishJump[] objItems = objFinishJumps.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FinishJump[]>(LanguagePrimitives.GenericComparer,
                        thisItems, objItems);
          }
          case SimulationEventDetail.Tags.EarlyActuals: {
              SimulationEventDetail.EarlyActuals thisEarlyActuals = (SimulationEventDetail.EarlyActuals)@this;
              var objEarlyActuals = (SimulationEventDetail.EarlyActuals)obj;
              EarlyActual[] thisItems = thisEarlyActuals.item;
              EarlyActual[] objItems = objEarlyActuals.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<EarlyActual[]>(LanguagePrimitives.GenericComparer,
                        thisItems, objItems);
          }
          case SimulationEventDetail.Tags.Interval: {
              SimulationEventDetail.Interval thisInterval = (SimulationEventDetail.Interval)@this;
              var objInterval = (SimulationEventDetail.Interval)obj;
              ActivityInterval[] thisItems = thisInterval.item;
              ActivityInterval[] objItems = objInterval.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ActivityInterval[]>(LanguagePrimitives.GenericComparer,
                        thisItems, objItems);
          }
          // Any tag not matched above is treated as ScheduleEdit. Ordering is lexicographic: the
          // annotated edit decides, and only on a tie is the optional index compared.
          default: {
              SimulationEventDetail.ScheduleEdit thisScheduleEdit = (SimulationEventDetail.ScheduleEdit)@this;
              var objScheduleEdit = (SimulationEventDetail.ScheduleEdit)obj;
              int result;
              IComparer genericComparer = LanguagePrimitives.GenericComparer;
              AnnotatedSyntheticEvent thisEdit = thisScheduleEdit.item1;
              AnnotatedSyntheticEvent objEdit = objScheduleEdit.item1;
              result = thisEdit.CompareTo(objEdit, genericComparer);
              if (result < 0) {
                  return result;
              } else if (result > 0) {
                  return result;
              }

              genericComparer = LanguagePrimitives.GenericComparer;
              FSharpValueOption<int> thisIndex = thisScheduleEdit.item2;
              FSharpValueOption<int> objIndex = objScheduleEdit.item2;

              return thisIndex.CompareTo(objIndex, genericComparer);
          }
        }
    }
    /// <summary>
    /// Same as bks, but every comparison uses the passed comp, including the nested edit and the
    /// index.
    /// </summary>
    internal static int bkt(IComparer comp, SimulationEventDetail @this, SimulationEventDetail objTemp, Unit unitVar) {
        switch (@this.Tag) {
          case SimulationEventDetail.Tags.StartJumps: {
              SimulationEventDetail.StartJumps thisStartJumps = (SimulationEventDetail.StartJumps)@this;
              var objStartJumps = (SimulationEventDetail.StartJumps)objTemp;
              StartJump[] thisItems = thisStartJumps.item;
              StartJump[] objItems = objStartJumps.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<StartJump[]>(comp, thisItems, objItems);
          }
          case SimulationEventDetail.Tags.FinishJumps: {
              SimulationEventDetail.FinishJumps thisFinishJumps = (SimulationEventDetail.FinishJumps)@this;
              var objFinishJumps = (SimulationEventDetail.FinishJumps)objTemp;
              FinishJump[] thisItems = thisFinishJumps.item;
              FinishJump[] objItems = objFinishJumps.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FinishJump[]>(comp, thisItems, objItems);
          }
          case SimulationEventDetail.Tags.EarlyActuals: {
              SimulationEventDetail.EarlyActuals thisEarlyActuals = (SimulationEventDetail.EarlyActuals)@this;
              var objEarlyActuals = (SimulationEventDetail.EarlyActuals)objTemp;
              EarlyActual[] thisItems = thisEarlyActuals.item;
              EarlyActual[] objItems = objEarlyActuals.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<EarlyActual[]>(comp, thisItems, objItems);
          }
          case SimulationEventDetail.Tags.Interval: {
              SimulationEventDetail.Interval thisInterval = (SimulationEventDetail.Interval)@this;
              var objInterval = (SimulationEventDetail.Interval)objTemp;
              ActivityInterval[] thisItems = thisInterval.item;
              ActivityInterval[] objItems = objInterval.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ActivityInterval[]>(comp, thisItems, objItems);
          }
          default: {
              SimulationEventDetail.ScheduleEdit thisScheduleEdit = (SimulationEventDetail.ScheduleEdit)@this;
              var objScheduleEdit = (SimulationEventDetail.ScheduleEdit)objTemp;
              int result;
              AnnotatedSyntheticEvent thisEdit = thisScheduleEdit.item1;
              AnnotatedSyntheticEvent objEdit = objScheduleEdit.item1;
              result = thisEdit.CompareTo(objEdit, comp);
              if (result < 0) {
                  return result;
              } else if (result > 0) {
                  return result;
              }

              FSharpValueOption<int> thisIndex = thisScheduleEdit.item2;
              FSharpValueOption<int> objIndex = objScheduleEdit.item2;
              return thisIndex.CompareTo(objIndex, comp);
          }
        }
    }
    /// <summary>
    /// Each case starts from its position (StartJumps 0 up to ScheduleEdit 4) and folds in its
    /// payload hash as constant + (hash &lt;&lt; 6) + (hash &gt;&gt; 2) + itemHash. Example for
    /// FinishJumps: hash is 1, so 1 &lt;&lt; 6 is 64 and 1 &gt;&gt; 2 is 0, giving the constant +
    /// 64 + the array hash. The sums wrap on overflow under default unchecked arithmetic.
    /// </summary>
    internal static int bku(IEqualityComparer comp, SimulationEventDetail @this, Unit unitVar) {
        var hash = 0;
        switch (@this.Tag) {
          case SimulationEventDetail.Tags.StartJumps: {
              SimulationEventDetail.StartJumps startJumps = (SimulationEventDetail.StartJumps)@this;
              StartJump[] items = startJumps.item;
              hash = 0;
              // With hash 0 both shifts give 0, so the StartJumps result is just the constant plus
              // the array hash.
              hash = -1640531527 + (
                  (hash << 6) + (
                      (hash >> 2) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<StartJump[]>(comp, items)));
              break;
          }
          case SimulationEventDetail.Tags.FinishJumps: {
              SimulationEventDetail.FinishJumps finishJumps = (SimulationEventDetail.FinishJumps)@this;
              FinishJump[] items = finishJumps.item;
              hash = 1;
              hash = -1640531527 + (
                  (hash << 6) + (
                      (hash >> 2) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FinishJump[]>(comp, items)));
              break;
          }
          case SimulationEventDetail.Tags.EarlyActuals: {
              SimulationEventDetail.EarlyActuals earlyActuals = (SimulationEventDetail.EarlyActuals)@this;
              EarlyActual[] items = earlyActuals.item;
              hash = 2;
              hash = -1640531527 + (
                  (hash << 6) + (
                      (hash >> 2) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<EarlyActual[]>(comp, items)));
              break;
          }
          case SimulationEventDetail.Tags.Interval: {
              SimulationEventDetail.Interval interval = (SimulationEventDetail.Interval)@this;
              ActivityInterval[] items = interval.item;
              hash = 3;
              hash = -1640531527 + (
                  (hash << 6) + (
                      (hash >> 2) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ActivityInterval[]>(comp, items)));
              break;
          }
          // The index is folded in before the edit. With hash 4, the shifts add 256 + 1 = 257 to
          // the index hash. The constant is then added to give combined. The final value is the
          // constant + edit hash + (combined << 6) + (combined >> 2).
          default: {
              SimulationEventDetail.ScheduleEdit scheduleEdit = (SimulationEventDetail.ScheduleEdit)@this;
              hash = 4;
              int seed = -1640531527;
              FSharpValueOption<int> index = scheduleEdit.item2;
              int hashCode = index.GetHashCode(comp) + ((hash << 6) + (
                                                              (hash >> 2)));
              int combined = seed + hashCode;
              hash = -1640531527 + (
                            scheduleEdit.item1.GetHashCode(comp) + (
                                (combined << 6) + (
                                    (combined >> 2))));
              break;
          }
        }

        return hash;
    }
    /// <summary>
    /// Values of different cases are unequal before any cast, so unlike bks and bkt no
    /// InvalidCastException is possible here. Equal cases compare their payloads with comp.
    /// </summary>
    internal static bool bkv(SimulationEventDetail @this, SimulationEventDetail that, IEqualityComparer comp, Unit unitVar) {
        int thisTag = @this._tag;
        int thatTag = that._tag;
        
        if (thisTag == thatTag) {
          switch(@this.Tag)
          {
            case SimulationEventDetail.Tags.StartJumps: {
              SimulationEventDetail.StartJumps thisStartJumps = (SimulationEventDetail.StartJumps)@this;
              var thatStartJumps = (SimulationEventDetail.StartJumps)that;
              StartJump[] thisItems = thisStartJumps.item;
              StartJump[] thatItems = thatStartJumps.item;
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<StartJump[]>(comp,
                  thisItems, thatItems);
            }
            case SimulationEventDetail.Tags.FinishJumps: {
              SimulationEventDetail.FinishJumps thisFinishJumps = (SimulationEventDetail.FinishJumps)@this;
              var thatFinishJumps = (SimulationEventDetail.FinishJumps)that;
              FinishJump[] thisItems = thisFinishJumps.item;
              FinishJump[] thatItems = thatFinishJumps.item;
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FinishJump[]>(comp,
                  thisItems, thatItems);
            }
            case SimulationEventDetail.Tags.EarlyActuals: {
              SimulationEventDetail.EarlyActuals thisEarlyActuals = (SimulationEventDetail.EarlyActuals)@this;
              var thatEarlyActuals = (SimulationEventDetail.EarlyActuals)that;
              EarlyActual[] thisItems = thisEarlyActuals.item;
              EarlyActual[] thatItems = thatEarlyActuals.item;
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<EarlyActual[]>(comp,
                  thisItems, thatItems);
            }
            case SimulationEventDetail.Tags.Interval: {
              SimulationEventDetail.Interval thisInterval = (SimulationEventDetail.Interval)@this;
              var thatInterval = (SimulationEventDetail.Interval)that;
              ActivityInterval[] thisItems = thisInterval.item;
              ActivityInterval[] thatItems = thatInterval.item;
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ActivityInterval[]>(comp,
                  thisItems, thatItems);
            }
            default: {
              SimulationEventDetail.ScheduleEdit thisScheduleEdit = (SimulationEventDetail.ScheduleEdit)@this;
              var thatScheduleEdit = (SimulationEventDetail.ScheduleEdit)that;
              AnnotatedSyntheticEvent thisEdit = thisScheduleEdit.item1;
              AnnotatedSyntheticEvent thatEdit = thatScheduleEdit.item1;
              // The index is only compared when the edits are equal. A mismatch in either one
              // returns false.
              if (thisEdit.Equals(thatEdit, comp)) {
                FSharpValueOption<int> thisIndex = thisScheduleEdit.item2;
                FSharpValueOption<int> thatIndex = thatScheduleEdit.item2;
                return thisIndex.Equals(thatIndex, comp);
              } else {
                return false;
              }
            }
          }
        }
        else {
          return false;
        }
    }
    /// <summary>
    /// For an activity target, a completed activity takes but from its schedule parameters and any
    /// other status takes its bvj value from the forward pass. Every other target kind returns the
    /// single forward-pass value bvl. The type parameter only carries the schedule's calendar type
    /// and is not read.
    /// </summary>
    public static int getTargetFinish<a>(SchedulingEngine.BackwardPassTarget target, ScheduleInputs<a> scheduleInputs, ScheduleCalculationForwardPassOutput forwardPass) {
        if (target is SchedulingEngine.BackwardPassTarget.Activity activityTarget) {
            int activityId = activityTarget.item;

            switch (forwardPass.bvc.rawArrayUnsafe[activityId]) {
                case ActivityStatus.Complete:
                    return scheduleInputs.byw.rawArrayUnsafe[activityId].but;

                default:
                    return forwardPass.bvj.rawArrayUnsafe[activityId];
            }
        } else {
            return forwardPass.bvl;
        }
    }
    /// <summary>
    /// Maps 0, 1 and 2 to Critical, NearCritical and NonCritical in that order; any other value
    /// throws.
    /// </summary>
    internal static Criticality bkw(int n) {
        switch (n) {
          case 0:
              return Criticality.Critical;
          case 1:
              return Criticality.NearCritical;
          case 2:
              return Criticality.NonCritical;
          default:
              throw new Exception("impossible");
        }
    }
    public static bool areSimEventSequencesEquivalent(SimulationEvent[] simEvents1, SimulationEvent[] simEvents2) {
        // The length check must come first, because ArrayModule.Zip throws on arrays of different
        // lengths.
        if (simEvents1.Length != simEvents2.Length) {
            return false;
        }

        // All three dictionaries are shared by one SimulationEventsEqual across every pair, so a
        // pair's result can depend on pairs checked before it. They are created fresh on each
        // call, so nothing carries over between calls.
        Dictionary<int, (IntervalStatus, Criticality)> dict1 = new Dictionary<int, (IntervalStatus, Criticality)>();
        Dictionary<int, (int, bool, Criticality)> dict2 = new Dictionary<int, (int, bool, Criticality)>();
        Dictionary<int, (int, int, bool, bool, Criticality)> dict3 = new Dictionary<int, (int, int, bool, bool, Criticality)>();

        // ForAll stops at the first unequal pair. Two empty arrays are equivalent.
        return ArrayModule.ForAll<Tuple<SimulationEvent, SimulationEvent>>(
            new SimulationEventsEqual(dict1, dict2, dict3),
            ArrayModule.Zip<SimulationEvent, SimulationEvent>(simEvents1, simEvents2));
    }
    /// <summary>
    /// One dictionary is shared by IntervalEventsEqual while chunking, so grouping can depend on
    /// events already seen. MergeEventGroup then turns each group and its index into one event, so
    /// the result has one entry per group.
    /// </summary>
    public static SimulationEvent[] normalizeSimEvents(SimulationEvent[] simEvents) {
        Dictionary<int, (IntervalStatus, Criticality)> dict = new Dictionary<int, (IntervalStatus, Criticality)>();

        return ArrayModule.MapIndexed<SimulationEvent[], SimulationEvent>(
            MergeEventGroup.Instance,
            UtilFs.Collections.Array.chunk<SimulationEvent>(new IntervalEventsEqual(dict), simEvents));
    }
    /// <summary>
    /// Takes the smaller of bvo and bvp for the activity. 0 means Critical; otherwise values up to
    /// parameters.blv are NearCritical. Example: bvo 5, bvp 3 and blv 4 give 3, which is
    /// NearCritical; with blv 2 the same activity is NonCritical.
    /// </summary>
    internal static Criticality bky(SimulationParameters parameters, ScheduleCalculationBackwardPassOutput backwardPass, int id) {
        int num = Math.Min(
          backwardPass.bvo.rawArrayUnsafe[id],
          backwardPass.bvp.rawArrayUnsafe[id]);

        if (num == 0) {
            return Criticality.Critical;

        } else {
            return num <= parameters.blv ? Criticality.NearCritical : Criticality.NonCritical;
        }
    }
}
}
