/*
 * Turns one update period's "before" snapshot into the flat arrays the scheduling engine reads.
 * createScheduleInputs allocates those arrays, sized from the snapshot, and leaves the filling to
 * rewindScheduleInputs. rewindScheduleInputs can also run again on the same inputs object to reset
 * it to the period's start. Filling goes in a fixed order: calendars and WBS names, then
 * per-activity predecessor offsets and activity values, then relationships. Relationships come
 * last because each remaining lag is computed from its successor's already-set activity
 * parameters.
 */
using System;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da
{
    public static partial class DelayCalculation
    {
        /// <summary>
        /// Builds the engine inputs of the update period diffId: the schedule at the start of the
        /// period, with the period's customised snapshots applied.
        /// </summary>
        internal static Types.ScheduleInputs<Calendars.ProcessedCalendar> createScheduleInputs(CustomizedDataset dataset, int diffId)
        {
            Types.adb snapshot = dataset.diffs.rawArrayUnsafe[diffId].before;
            // Activity, relationship and calendar counts all come from the period's before
            // snapshot, so the arrays line up index for index with that snapshot.
            int numActivities = snapshot.activityExists.rawArrayUnsafe.Length;
            int numRelationships = snapshot.relationshipExists.rawArrayUnsafe.Length;
            int numCalendars = snapshot.calendarVersions.rawArrayUnsafe.Length;
            var activities = new Types.ActivityParameters[numActivities];
            for (int a = 0; a < numActivities; a++)
            {
                // Each slot gets its own ActivityParameters object, because rewindScheduleInputs
                // changes these objects in place rather than replacing them.
                activities[a] = new Types.ActivityParameters();
            }
            var inputs = new Types.ScheduleInputs<Calendars.ProcessedCalendar>
            {
                activities = new TypedIndexArray<Types.ActivityParameters>(activities),
                activityNames = new TypedIndexArray<int>(new int[numActivities]),
                activityToWbs = new TypedIndexArray<int>(new int[numActivities]),
                wbsNodeNames = new TypedIndexArray<int>(new int[snapshot.wbsNodeNames.rawArrayUnsafe.Length]),
                processedCalendars = new TypedIndexArray<Calendars.ProcessedCalendar>(new Calendars.ProcessedCalendar[numCalendars]),
                calendars = new TypedIndexArray<Types.UnifiedCalendarVersion>(new Types.UnifiedCalendarVersion[numCalendars]),
                constraints = new TypedIndexArray<Primavera.ActivityConstraint>(new Primavera.ActivityConstraint[numActivities]),
                relationships = new TypedIndexArray<Types.RelationshipParameters>(new Types.RelationshipParameters[numRelationships]),
                predRelationships = new Types.RelationshipParameters[numRelationships],
                relationshipEnds = dataset.unified.schedule.network.relationships,
                lags = new TypedIndexArray<int>(new int[numRelationships]),
                remainingLags = new TypedIndexArray<int>(new int[numRelationships]),
                critAndNearCriticalActivities = new System.Collections.Generic.List<int>(),
            };
            // The arrays are still empty here, and the rewind fills them. ValueNone makes it
            // compute every remaining lag instead of restoring saved ones.
            rewindScheduleInputs(dataset, FSharpValueOption<TypedIndexArray<int>>.ValueNone, diffId, inputs);
            return inputs;
        }

        /// <summary>
        /// Puts the inputs of the update period diffId back to the start of the period; with
        /// initialRemLags the remaining lags are restored from it rather than recomputed.
        /// </summary>
        internal static void rewindScheduleInputs(CustomizedDataset dataset, FSharpValueOption<TypedIndexArray<int>> initialRemLags, int diffId, Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs)
        {
            Customization.CustomizedDiff diff = dataset.diffs.rawArrayUnsafe[diffId];
            Types.UnifiedSchedule<Calendars.ProcessedCalendar> unified = dataset.unified.schedule;
            Types.adb snapshot = diff.before;
            ScheduleStructure.abq structure = diff.beforeStructure;
            inputs.dataDate = snapshot.dataDate;
            inputs.currentStructure = structure.id;
            inputs.topoSortedActivityIds = structure.reversedTopoSortedActivityIds;
            // Calendars are looked up by index. A calendar the snapshot has no version for gets
            // null in both arrays.
            for (int c = 0; c < inputs.calendars.rawArrayUnsafe.Length; c++)
            {
                Types.UnifiedCalendarVersion version = snapshot.calendarVersions.rawArrayUnsafe[c];
                inputs.calendars.rawArrayUnsafe[c] = version;
                inputs.processedCalendars.rawArrayUnsafe[c] = version == null ? null : unified.calendarSource.newCalendars.rawArrayUnsafe[version.processedCalendarIdx];
            }
            System.Array.Copy(snapshot.wbsNodeNames.rawArrayUnsafe, inputs.wbsNodeNames.rawArrayUnsafe, inputs.wbsNodeNames.rawArrayUnsafe.Length);

            // The predecessor offset of an activity: the position of its first relationship in
            // predRelationships.
            int[] predsOffsets = new int[inputs.activities.rawArrayUnsafe.Length];
            // int.MaxValue means no incoming relationship was seen yet, so the first Math.Min
            // always takes the relationship's position.
            System.Array.Fill(predsOffsets, int.MaxValue);
            foreach (Types.UnifiedRel rel in unified.network.relationships.rawArrayUnsafe)
            {
                // The offset is the smallest predRelationships position among the relationships
                // ending at this activity. For example, positions 7 and 4 give 4.
                predsOffsets[rel.successor] = Math.Min(predsOffsets[rel.successor], unified.sourceData.predRelIdForRelId.rawArrayUnsafe[rel.id]);
            }
            // The list belongs to the inputs and survives between rewinds, so it is emptied before
            // being refilled.
            inputs.critAndNearCriticalActivities.Clear();
            for (int a = 0; a < predsOffsets.Length; a++)
            {
                Types.ActivityParameters act = inputs.activities.rawArrayUnsafe[a];
                // The whole word is reset: the offset goes in the bits above the low three, and
                // the type bits become 0. An activity with no predecessors gets offset 0. For
                // example, offset 12 gives 96. This must happen before setActivityFromSnapshot,
                // which keeps these upper bits and adds the type.
                act.predsOffset_activityType = (predsOffsets[a] == int.MaxValue ? 0 : predsOffsets[a]) << 3;
                setActivityFromSnapshot(unified, snapshot, inputs, a);
                // The as-late-as-possible activities, kept in the order of the structure.
                if (act.activityIdInSourceData >= 0 && (act.activityConstraint & 7) == 5)
                {
                    inputs.critAndNearCriticalActivities.Add(a);
                }
            }
            // Listed activities are ordered by the value structure.nonDummyActivitiesOnly holds
            // for each one.
            inputs.critAndNearCriticalActivities.Sort((x, y) => structure.nonDummyActivitiesOnly.rawArrayUnsafe[x].CompareTo(structure.nonDummyActivitiesOnly.rawArrayUnsafe[y]));
            // This loop runs after every activity is set, because computing a remaining lag reads
            // the successor's parameters.
            for (int r = 0; r < inputs.relationships.rawArrayUnsafe.Length; r++)
            {
                setRelationshipFromSnapshot(unified, snapshot, inputs, r);
            }
            if (initialRemLags.IsSome)
            {
                // Saved remaining lags overwrite the values the loop above just computed, one for
                // one across the whole array.
                System.Array.Copy(initialRemLags.Item.rawArrayUnsafe, inputs.remainingLags.rawArrayUnsafe, inputs.remainingLags.rawArrayUnsafe.Length);
            }
        }

        /// <summary>
        /// Gives an activity the values the snapshot has for it, or marks it absent
        /// (activityIdInSourceData -1) when the snapshot does not hold it. The predecessor offset
        /// is kept.
        /// </summary>
        internal static void setActivityFromSnapshot(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unified, Types.adb snapshot, Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs, int a)
        {
            Types.ActivityParameters act = inputs.activities.rawArrayUnsafe[a];
            if (!snapshot.activityExists.rawArrayUnsafe[a])
            {
                // An absent activity keeps its old values except the marker; only the predecessor
                // offset was refreshed for it.
                act.activityIdInSourceData = -1;
                return;
            }
            Primavera.ActivityConstraint constraint = snapshot.activityConstraints.rawArrayUnsafe[a];
            // The activity's id in the source data is its own index.
            act.activityIdInSourceData = a;
            act.calendarId = snapshot.activityCalendars.rawArrayUnsafe[a];
            // The type goes in the low three bits. For example, word 96 with type 2 becomes 98,
            // whatever type bits were there before.
            act.predsOffset_activityType = (act.predsOffset_activityType & ~7) + (int)snapshot.activityTypes.rawArrayUnsafe[a];
            act.activityConstraint = mapActivityConstraint(unified.plannedStart, constraint);
            act.actualStart = snapshot.actualStarts.rawArrayUnsafe[a];
            act.actualFinish = snapshot.actualFinishes.rawArrayUnsafe[a];
            // int.MaxValue means no actual finish. A finished activity therefore has no remaining
            // duration, whatever forecast the snapshot holds.
            act.remainingDuration = act.actualFinish < int.MaxValue ? 0 : snapshot.forecastDurations.rawArrayUnsafe[a];
            inputs.constraints.rawArrayUnsafe[a] = constraint;
            inputs.activityNames.rawArrayUnsafe[a] = snapshot.activityNames.rawArrayUnsafe[a];
            inputs.activityToWbs.rawArrayUnsafe[a] = snapshot.activityWbsNodes.rawArrayUnsafe[a];
        }

        /// <summary>
        /// Gives a relationship the existence and lag the snapshot has for it, in both of its
        /// copies, and its remaining lag.
        /// </summary>
        internal static void setRelationshipFromSnapshot(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unified, Types.adb snapshot, Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs, int r)
        {
            Types.UnifiedRel rel = unified.network.relationships.rawArrayUnsafe[r];
            int lag = snapshot.lags.rawArrayUnsafe[r];
            Types.RelationshipParameters word = SchedulingEngine.packRelationship(r, rel.relType, snapshot.relationshipExists.rawArrayUnsafe[r], lag);
            inputs.relationships.rawArrayUnsafe[r] = word;
            // The same packed word is also stored at the relationship's position in predecessor
            // order, the order the predecessor offsets point into.
            inputs.predRelationships[unified.sourceData.predRelIdForRelId.rawArrayUnsafe[r]] = word;
            inputs.lags.rawArrayUnsafe[r] = lag;
            // The remaining lag depends on the successor's activity parameters and the packed
            // word, so the successor must already be set.
            inputs.remainingLags.rawArrayUnsafe[r] = SchedulingEngine.computeRemainingLag(inputs, inputs.activities.rawArrayUnsafe[rel.successor], word);
        }
    }
}
