/*
 * Replays recorded schedule edits (synthetic events) onto a mutable ScheduleInputs and compares
 * critical activity sets between two runs. applySyntheticEvent dispatches on the event tag. It
 * either writes the change straight into the schedule arrays or delegates to the constraint, lag
 * and structure helpers. The processAndNote variants make the same mutations but also return an
 * AnnotatedSyntheticEvent recording side effects such as a cleared actual date or a restored
 * remaining duration. Several edits read remaining durations from a snapshot named by the event,
 * and constraint and structure edits keep critAndNearCriticalActivities ordered by position in a
 * structure.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using UtilFs;
using UtilFs.Collections;
using Da.Shared;

namespace Da {

public static partial class Simulation {

    /// <summary>
    /// Single-bit mask (2^29) for the hasLag flag packed into
    /// exists_ignored_hasLag_unused_isFinal_relType_id. ORing with it sets the flag, and ANDing
    /// with its complement clears it, without touching the other packed bits.
    /// </summary>
    private const int RelationshipHasLagBit = 536870912;

    /// <summary>
    /// Classifies how critical set B differs from A. When the counts are equal, a key of A missing
    /// from B implies B has a key A lacks, so one pass over A is enough. Missing keys outrank value
    /// differences: A={1:10,2:20}, B={1:10,3:20} gives ContainsNewActivities, while A={1:10},
    /// B={1:12} gives ChangedRdds. Values are compared with F# structural equality.
    /// </summary>
    internal static CriticalSetStatus compareCriticalSets<TKey, TValue>(Dictionary<TKey, TValue> criticalSetA, Dictionary<TKey, TValue> criticalSetB) {
        // A size difference is reported as new activities without inspecting any keys, even when B
        // simply has fewer entries.
        if (criticalSetA.Count != criticalSetB.Count) {
            return CriticalSetStatus.ContainsNewActivities;
        }
        bool isNewActivity = false;
        bool isDifferentEarlyStart = false;
        // The loop never exits early; both flags only accumulate, and the priority between them is
        // applied after the loop.
        foreach (var kvp in criticalSetA) {
            var keyA = kvp.Key;
            var maybeValueB = General.tryGetValue(criticalSetB, keyA);
            if (maybeValueB.IsValueNone) {
                isNewActivity = true;
            }
            else {
                var valueB = maybeValueB.Value;
                // The || short-circuit skips the equality call once a differing value has already
                // been seen.
                isDifferentEarlyStart = isDifferentEarlyStart || !Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(kvp.Value, valueB);
            }
        }
        if (isNewActivity) {
            return CriticalSetStatus.ContainsNewActivities;
        }
        else if (isDifferentEarlyStart) {
            return CriticalSetStatus.ChangedRdds;
        }
        else {
            return CriticalSetStatus.Unchanged;
        }
    }

    /// <summary>
    /// Same classification as compareCriticalSets, for engine output: membership is a set of
    /// activity ids, and the compared value for each id is read from per-activity arrays indexed by
    /// that id. Both arrays must be long enough for every id in setIdsA. B's array is read for an
    /// id whether or not that id is in setIdsB.
    /// </summary>
    internal static CriticalSetStatus compareCriticalSetsFromEngineOutput(
        HashSet<int> setIdsA
        , int[] actStartTotalFloatA
        ,
        HashSet<int> setIdsB
        , int[] actStartTotalFloatB
    ) {
        if (setIdsA.Count != setIdsB.Count) {
            return CriticalSetStatus.ContainsNewActivities;
        }
        bool isNewActivity = false;
        bool isDifferentEarlyStart = false;
        foreach (var actId in setIdsA) {
            isNewActivity = isNewActivity || !setIdsB.Contains(actId);
            // Once a difference has been found, the short-circuit stops further array reads.
            isDifferentEarlyStart = isDifferentEarlyStart || actStartTotalFloatA[actId] != actStartTotalFloatB[actId];
        }
        if (isNewActivity) {
            return CriticalSetStatus.ContainsNewActivities;
        }
        else if (isDifferentEarlyStart) {
            return CriticalSetStatus.ChangedRdds;
        }
        else {
            return CriticalSetStatus.Unchanged;
        }
    }

    /// <summary>
    /// Applies a ConstraintChanged event. It stores the new constraint date on the activity and the
    /// new constraint kind in schedule.constraints, then keeps critAndNearCriticalActivities in
    /// step with whether the activity is ALAP. The event must be the ConstraintChanged case, or the
    /// cast throws InvalidCastException. The Unit argument is unused, and callers pass null.
    /// </summary>
    internal static void processNonNoopTypesOfConstraintChange(TypedIndexArray<ScheduleStructure.abq> structures, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent _event, Unit unit) {
        var _item = ((SyntheticEvent.ConstraintChanged) _event).item;
        var act = schedule.activities.rawArrayUnsafe[_item.actId];
        // ALAP status before the edit comes from the low three bits of bitFlags, which this method
        // reads but does not rewrite. Status after the edit comes from the event's constraint.
        bool wasAlap = (act.bitFlags & 7) == 5;
        bool nowAlap = _item.constraint.Equals((Primavera.ActivityConstraint.AsLateAsPossible));
        act.activityConstraint = _item.constraintDate;
        schedule.constraints.rawArrayUnsafe[_item.actId] = _item.constraint;
        // Only a change into or out of ALAP touches the list; staying ALAP or staying non-ALAP
        // leaves it unchanged.
        if (wasAlap && !nowAlap) {
            // Since _item.actId is guaranteed to be in this list, since it was ALAP, this should always return true
            bool ignored = schedule.critAndNearCriticalActivities.Remove(_item.actId);
        }
        else if (!wasAlap && nowAlap) {
            {
                // Insertion keeps the list ordered by each activity's position in the current
                // structure's nonDummyActivitiesOnly mapping, assuming it is already in that
                // order. FindIndex finds the first entry whose position exceeds the new
                // activity's, and the id goes in front of it. For positions [2, 5, 9] and a new
                // position 7 the index is 2, giving [2, 5, 7, 9]. With no larger position,
                // FindIndex returns -1 and the id is appended.
                var nonDummyActivities = structures.rawArrayUnsafe[schedule.currentStructure].nonDummyActivitiesOnly;
                var index = nonDummyActivities.rawArrayUnsafe[_item.actId];
                var insertionIndex
                    = schedule.critAndNearCriticalActivities.FindIndex(ij => nonDummyActivities.rawArrayUnsafe[ij] > index);
                if (insertionIndex == -1) {
                    schedule.critAndNearCriticalActivities.Add(_item.actId);
                }
                else {
                    schedule.critAndNearCriticalActivities.Insert(insertionIndex, _item.actId);
                }
            }
        }
    }

    /// <summary>
    /// Applies a LagChanged event to both copies of the relationship: the entry at relId in
    /// schedule.relationships and its mirror in schedule.predRelationships. Each copy has its
    /// hasLag bit set for a nonzero lag and cleared for zero: newLag 3 sets the bit, newLag 0
    /// clears it. The new lag is stored first, then the remaining lag is recomputed from the
    /// successor activity and the updated relationship and written at the same relId.
    /// </summary>
    internal static void processLagChange(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent _event, Unit unit) {
        var _item = ((SyntheticEvent.LagChanged) _event).item;
        bool hasLag = _item.newLag != 0;
        // Taken by ref so the bit update lands in the array element itself.
        ref Types.RelationshipParameters r = ref schedule.relationships.rawArrayUnsafe[_item.relId];
        if (hasLag) {
            r.exists_ignored_hasLag_unused_isFinal_relType_id = r.exists_ignored_hasLag_unused_isFinal_relType_id | RelationshipHasLagBit;
        }
        else {
            r.exists_ignored_hasLag_unused_isFinal_relType_id = r.exists_ignored_hasLag_unused_isFinal_relType_id & (~RelationshipHasLagBit);
        }
        // predRelationships has its own indexing, so relId is translated through
        // sourceData.predRelIdForRelId; updating only one copy would leave the two disagreeing
        // about the lag flag.
        ref Types.RelationshipParameters predRel = ref schedule.predRelationships[unifiedSchedule.sourceData.predRelIdForRelId.rawArrayUnsafe[_item.relId]];
        if (hasLag) {
            predRel.exists_ignored_hasLag_unused_isFinal_relType_id = predRel.exists_ignored_hasLag_unused_isFinal_relType_id | RelationshipHasLagBit;
        }
        else {
            predRel.exists_ignored_hasLag_unused_isFinal_relType_id = predRel.exists_ignored_hasLag_unused_isFinal_relType_id & (~RelationshipHasLagBit);
        }
        schedule.lags.rawArrayUnsafe[_item.relId] = _item.newLag;
        // r is passed after its bit was updated, so computeRemainingLag receives the new hasLag
        // flag.
        var remainingLag = SchedulingEngine.computeRemainingLag(schedule, schedule.activities.rawArrayUnsafe[_item.succActId], r);
        schedule.remainingLags.rawArrayUnsafe[_item.relId] = remainingLag;
    }

    /// <summary>
    /// Replays one synthetic event onto schedule by dispatching on its tag. Most cases overwrite a
    /// single array slot. Activity date and type edits may also reset or restore remainingDuration
    /// from the event's snapshot. Structure events swap the structure and reorder
    /// critAndNearCriticalActivities. int.MaxValue marks an unset actualStart or actualFinish
    /// throughout.
    /// </summary>
    internal static void applySyntheticEvent(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, TypedIndexArray<Types.adb> snapshots, TypedIndexArray<ScheduleStructure.abq> structures, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent @event) {
        switch (@event.Tag) {
            case SyntheticEvent.Tags.StructureInverted: {
                    var _item1 = ((SyntheticEvent.StructureInverted) @event).item;
                    // Every backward batch is applied in array order against the same snapshot,
                    // the one the inversion leads to.
                    var initialSnapshot = snapshots.rawArrayUnsafe[_item1.toSnapshotId];
                    int i = 0;
                    for (; i < _item1.backwardChanges.Length; i++) {
                        applyStructureChangeBatch(unifiedSchedule, schedule, initialSnapshot, _item1.backwardChanges[i]);
                    }
                    var newStructure = structures.rawArrayUnsafe[_item1.structureVersion];
                    // After the batches, the schedule switches to the target structure and takes
                    // its reversed topological order. critAndNearCriticalActivities is then
                    // re-sorted by each activity's index in that reversed order to match.
                    schedule.structure = _item1.structureVersion;
                    schedule.topoSortedActivityIds = newStructure.reversedTopoSortedActivityIds;
                    ResizeArray.sortBy(FSharpFunc<int, int>.FromConverter(actIndexInStructure => newStructure.reversedTopoSortIndexInStructure.rawArrayUnsafe[actIndexInStructure]), schedule.critAndNearCriticalActivities);
                    break;
                }
            case SyntheticEvent.Tags.CalendarEdited: {
                    var _item1 = ((SyntheticEvent.CalendarEdited) @event).item;
                    // The calendar slot is overwritten in place with the new calendar from the
                    // source. Its version is updated alongside so the two arrays stay paired.
                    schedule.processedCalendars.rawArrayUnsafe[_item1.oldIndexInSchedule]
                        = unifiedSchedule.calendarSource.newCalendars.rawArrayUnsafe[_item1.newIndexInSource];
                    schedule.calendarVersions.rawArrayUnsafe[_item1.oldIndexInSchedule]
                        = unifiedSchedule.calendarSource.calendarVersions.rawArrayUnsafe[_item1.newVersionInSource];
                    break;
                }
            case SyntheticEvent.Tags.CalendarReassigned: {
                    var ev = (SyntheticEvent.CalendarReassigned) @event;
                    schedule.activities.rawArrayUnsafe[ev.item.actId].calendarId
                        = ev.item.newCalendarId;
                    break;
                }
            case SyntheticEvent.Tags.ActivityTypeChanged: {
                    var ev = (SyntheticEvent.ActivityTypeChanged) @event;
                    var act = schedule.activities.rawArrayUnsafe[ev.item.actId];
                    Primavera.ActivityType newType = ev.item.newType;
                    // Clears the low three bits and adds the new type, keeping the higher bits.
                    // The + acts like | as long as the type value fits in three bits.
                    act.predsOffset_activityType = (act.predsOffset_activityType & ~7) + (int) newType;
                    // A finished activity keeps remaining duration 0. Otherwise the remaining
                    // duration is restored from the event's snapshot, looked up by the activity's
                    // source-data id.
                    act.remainingDuration
                        = act.actualFinish < int.MaxValue
                        ? 0
                        : snapshots.rawArrayUnsafe[ev.item.snapshotId].remainingDurs.rawArrayUnsafe[act.activityIdInSourceData];
                    break;
                }
            case SyntheticEvent.Tags.ConstraintChanged: {
                    // F# unit is passed as null.
                    processNonNoopTypesOfConstraintChange(structures, schedule, @event, null);
                    break;
                }
            case SyntheticEvent.Tags.ActualStartImproperlyChanged: {
                    var _item2 = ((SyntheticEvent.ActualStartImproperlyChanged) @event).item;
                    var _item3 = schedule.activities.rawArrayUnsafe[_item2.indexInSchedule];
                    var newValue = _item2.newValue;
                    // When a start is set and the recorded finish now precedes it, the finish
                    // moves to the start and remaining duration becomes 0; the same happens
                    // whenever the type bits are 1 or 2. Example: finish 100 with new start 120
                    // gives finish 120 and remaining 0. Finish 150 with start 120 keeps 150 for
                    // other types.
                    if (newValue.IsValueSome) {
                        int newStart = newValue.Value;
                        _item3.actualStart = newStart;
                        bool isKindOneOrTwo = ((_item3.predsOffset_activityType & 7) == 1) || ((_item3.predsOffset_activityType & 7) == 2);
                        if (_item3.actualFinish < newStart || isKindOneOrTwo) {
                            _item3.actualFinish = newStart;
                            _item3.remainingDuration = 0;
                        }
                    }
                    else {
                        // Clearing the start also clears any recorded finish and restores
                        // remaining duration from the snapshot. When the finish is already unset,
                        // remaining duration is left as it was.
                        _item3.actualStart = int.MaxValue;
                        if (_item3.actualFinish < int.MaxValue) {
                            _item3.actualFinish = int.MaxValue;
                            _item3.remainingDuration
                                = snapshots.rawArrayUnsafe[_item2.snapshotId].remainingDurs.rawArrayUnsafe[_item3.activityIdInSourceData];
                        }
                    }
                    break;
                }
            case SyntheticEvent.Tags.ActualFinishImproperlyChanged: {
                    var _item2 = ((SyntheticEvent.ActualFinishImproperlyChanged) @event).item;
                    var _item3 = schedule.activities.rawArrayUnsafe[_item2.indexInSchedule];
                    // Setting a finish always zeroes remaining duration. A recorded start later
                    // than the finish is pulled back to it, so start 130 and finish 120 gives
                    // start 120. For types 1 and 2 the start is set equal to the finish in any
                    // case.
                    if (_item2.newValue.IsValueSome) {
                        _item3.actualFinish = _item2.newValue.Value;
                        _item3.remainingDuration = 0;
                        if (_item3.actualStart > _item2.newValue.Value) {
                            _item3.actualStart = _item2.newValue.Value;
                        }
                        else {
                            bool value = ((_item3.predsOffset_activityType & 7) == 1) || ((_item3.predsOffset_activityType & 7) == 2);
                            if (value) {
                                _item3.actualStart = _item2.newValue.Value;
                            }
                        }
                    }
                    else {
                        // Clearing the finish restores remaining duration from the snapshot but
                        // leaves actualStart as it is.
                        _item3.actualFinish = int.MaxValue;
                        _item3.remainingDuration
                            = snapshots.rawArrayUnsafe[_item2.snapshotId].remainingDurs.rawArrayUnsafe[_item3.activityIdInSourceData];
                    }
                    break;
                }
            case SyntheticEvent.Tags.ForecastDurationChanged: {
                    var ev = (SyntheticEvent.ForecastDurationChanged) @event;
                    var _item1 = schedule.activities.rawArrayUnsafe[ev.item.indexInSchedule];
                    // A new forecast only takes effect on unfinished activities; finished ones
                    // keep remaining duration 0.
                    _item1.remainingDuration
                        = _item1.actualFinish < int.MaxValue
                        ? 0
                        : ev.item.newValue;
                    break;
                }
            case SyntheticEvent.Tags.ActivityWbsNodeChanged: {
                    var ev = (SyntheticEvent.ActivityWbsNodeChanged) @event;
                    // WBS and name arrays are indexed by source-data id, not by index in schedule.
                    schedule.activityToWbs.rawArrayUnsafe[ev.item.activityIdInSourceData]
                        = ev.item.newWbsIdInSourceData;
                    break;
                }
            case SyntheticEvent.Tags.ActivityNameChanged: {
                    var ev = (SyntheticEvent.ActivityNameChanged) @event;
                    schedule.activityNames.rawArrayUnsafe[ev.item.activityIdInSourceData]
                        = ev.item.newName;
                    break;
                }
            case SyntheticEvent.Tags.LagChanged: {
                    processLagChange(unifiedSchedule, schedule, @event, null);
                    break;
                }
            case SyntheticEvent.Tags.WbsNodeNameChanged: {
                    var ev = (SyntheticEvent.WbsNodeNameChanged) @event;
                    schedule.wbsNodeNames.rawArrayUnsafe[ev.item.wbsNodeId]
                        = ev.item.newName;
                    break;
                }
            default: {
                    // Every tag not listed above is treated as StructureChanged, and any other
                    // case makes this cast throw InvalidCastException. The single batch is applied
                    // against the snapshot the change starts from.
                    var _item1 = ((SyntheticEvent.StructureChanged) @event).item;
                    applyStructureChangeBatch(unifiedSchedule, schedule, snapshots.rawArrayUnsafe[_item1.fromSnapshotId], _item1.changeBatch);
                    break;
                }
        }
    }

    /// <summary>
    /// Makes the same mutations as processNonNoopTypesOfConstraintChange, then returns an
    /// AnnotatedConstraintChanged carrying only the event item.
    /// </summary>
    internal static AnnotatedSyntheticEvent processAndNoteNonNoopTypesOfConstraintChange(TypedIndexArray<ScheduleStructure.abq> structures, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent _event, Unit unit) {
        var _item = ((SyntheticEvent.ConstraintChanged) _event).item;
        var act = schedule.activities.rawArrayUnsafe[_item.actId];
        bool wasAlap = (act.bitFlags & 7) == 5;
        bool nowAlap = _item.constraint.Equals((Primavera.ActivityConstraint.AsLateAsPossible));
        act.activityConstraint = _item.constraintDate;
        schedule.constraints.rawArrayUnsafe[_item.actId] = _item.constraint;
        if (wasAlap && !nowAlap) {
            // Since _item.actId is guaranteed to be in this list, since it was ALAP, this should always return true
            bool ignored = schedule.critAndNearCriticalActivities.Remove(_item.actId);
        }
        else if (!wasAlap && nowAlap) {
            {
                var nonDummyActivities = structures.rawArrayUnsafe[schedule.currentStructure].nonDummyActivitiesOnly;
                var index = nonDummyActivities.rawArrayUnsafe[_item.actId];
                var insertionIndex
                    = schedule.critAndNearCriticalActivities.FindIndex(ij => nonDummyActivities.rawArrayUnsafe[ij] > index);
                if (insertionIndex == -1) {
                    schedule.critAndNearCriticalActivities.Add(_item.actId);
                }
                else {
                    schedule.critAndNearCriticalActivities.Insert(insertionIndex, _item.actId);
                }
            }
        }
        return AnnotatedSyntheticEvent.NewAnnotatedConstraintChanged(_item);
    }

    /// <summary>
    /// Makes the same edit as the ActualStartImproperlyChanged case of applySyntheticEvent and
    /// records its side effects. The returned flag is true when actualFinish also changed, either
    /// pulled to the new start or cleared. The option holds the remaining duration restored from
    /// the snapshot, and it is present only when start and finish were both cleared. Example:
    /// clearing the start with finish 150 yields (true, Some d). Setting start 120 with finish 150
    /// for other types yields (false, None).
    /// </summary>
    internal static AnnotatedSyntheticEvent processAndNoteNonNoopActualStartChange(TypedIndexArray<Types.adb> snapshots, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent _event, Unit unit) {
        var _item = ((SyntheticEvent.ActualStartImproperlyChanged) _event).item;
        var _item1 = schedule.activities.rawArrayUnsafe[_item.indexInSchedule];
        System.ValueTuple<bool, FSharpValueOption<int>> tuple;
        {
            var _1 = _item.newValue;
            if (_1.IsValueSome) {
                _item1.actualStart = _1.Value;
                bool isKindOneOrTwo = ((_item1.predsOffset_activityType & 7) == 1) || ((_item1.predsOffset_activityType & 7) == 2);
                if (_item1.actualFinish < _1.Value || isKindOneOrTwo) {
                    _item1.actualFinish = _1.Value;
                    _item1.remainingDuration = 0;
                    tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(true, FSharpValueOption<int>.ValueNone);
                }
                else {
                    tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(false, FSharpValueOption<int>.ValueNone);
                }
            }
            else {
                _item1.actualStart = int.MaxValue;
                if (_item1.actualFinish < int.MaxValue) {
                    _item1.actualFinish = int.MaxValue;
                    var _21 = snapshots.rawArrayUnsafe[_item.snapshotId].remainingDurs.rawArrayUnsafe[_item1.activityIdInSourceData];
                    _item1.remainingDuration = _21;
                    tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(true, FSharpValueOption<int>.NewValueSome(_21));
                }
                else {
                    tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(false, FSharpValueOption<int>.ValueNone);
                }
            }
        }
        return AnnotatedSyntheticEvent.NewAnnotatedActualStartImproperlyChanged(new MultiEditEvent<bool, ActualStartImproperlyChangedEvent, FSharpValueOption<int>>(tuple.Item1, _item, tuple.Item2));
    }

    /// <summary>
    /// Finish-side counterpart. The flag is true when actualStart was also moved to the new finish,
    /// because the start lay later or the type is 1 or 2. The option is set only when the finish is
    /// cleared and holds the restored remaining duration; the flag is then false because the start
    /// is not touched. Setting a finish after the start for other types yields (false, None).
    /// </summary>
    internal static AnnotatedSyntheticEvent processAndNoteNonNoopActualFinishChange(TypedIndexArray<Types.adb> snapshots, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent _event, Unit unit) {
        var _item = ((SyntheticEvent.ActualFinishImproperlyChanged) _event).item;
        var _item1 = schedule.activities.rawArrayUnsafe[_item.indexInSchedule];
        System.ValueTuple<bool, FSharpValueOption<int>> tuple;
        {
            var _1 = _item.newValue;
            if (_1.IsValueSome) {
                _item1.actualFinish = _1.Value;
                _item1.remainingDuration = 0;
                if (_item1.actualStart > _1.Value) {
                    _item1.actualStart = _1.Value;
                    tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(true, FSharpValueOption<int>.ValueNone);
                }
                else {
                    bool value = ((_item1.predsOffset_activityType & 7) == 1) || ((_item1.predsOffset_activityType & 7) == 2);
                    if (value) {
                        _item1.actualStart = _1.Value;
                        tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(true, FSharpValueOption<int>.ValueNone);
                    }
                    else {
                        tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(false, FSharpValueOption<int>.ValueNone);
                    }
                }
            }
            else {
                _item1.actualFinish = int.MaxValue;
                var _21 = snapshots.rawArrayUnsafe[_item.snapshotId].remainingDurs.rawArrayUnsafe[_item1.activityIdInSourceData];
                _item1.remainingDuration = _21;
                tuple = new System.ValueTuple<bool, FSharpValueOption<int>>(false, FSharpValueOption<int>.NewValueSome(_21));
            }
        }
        return AnnotatedSyntheticEvent.NewAnnotatedActualFinishImproperlyChanged(new MultiEditEvent<bool, ActualFinishImproperlyChangedEvent, FSharpValueOption<int>>(tuple.Item1, _item, tuple.Item2));
    }

    /// <summary>
    /// Same lag update as processLagChange, including the mirrored flag and remaining-lag
    /// recomputation. Returns an AnnotatedLagChanged carrying only the event item.
    /// </summary>
    internal static AnnotatedSyntheticEvent processAndNoteNonNoopTypesOfLagChange(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, Types.ScheduleInputs<Calendars.ProcessedCalendar> schedule, SyntheticEvent _event, Unit unit) {
        var _item = ((SyntheticEvent.LagChanged) _event).item;
        bool hasLag = _item.newLag != 0;
        ref Types.RelationshipParameters r = ref schedule.relationships.rawArrayUnsafe[_item.relId];
        if (hasLag) {
            r.exists_ignored_hasLag_unused_isFinal_relType_id = r.exists_ignored_hasLag_unused_isFinal_relType_id | RelationshipHasLagBit;
        }
        else {
            r.exists_ignored_hasLag_unused_isFinal_relType_id = r.exists_ignored_hasLag_unused_isFinal_relType_id & (~RelationshipHasLagBit);
        }
        ref Types.RelationshipParameters predRel = ref schedule.predRelationships[unifiedSchedule.sourceData.predRelIdForRelId.rawArrayUnsafe[_item.relId]];
        if (hasLag) {
            predRel.exists_ignored_hasLag_unused_isFinal_relType_id = predRel.exists_ignored_hasLag_unused_isFinal_relType_id | RelationshipHasLagBit;
        }
        else {
            predRel.exists_ignored_hasLag_unused_isFinal_relType_id = predRel.exists_ignored_hasLag_unused_isFinal_relType_id & (~RelationshipHasLagBit);
        }
        schedule.lags.rawArrayUnsafe[_item.relId] = _item.newLag;
        var remainingLag = SchedulingEngine.computeRemainingLag(schedule, schedule.activities.rawArrayUnsafe[_item.succActId], r);
        schedule.remainingLags.rawArrayUnsafe[_item.relId] = remainingLag;
        return AnnotatedSyntheticEvent.NewAnnotatedLagChanged(_item);
    }
}

}
