using System;
using System.Collections;
using System.Collections.Generic;
using Calendars;
using Types;

/// <summary>
/// The critical path engine: forward and backward passes over ScheduleInputs, with the impulses the
/// simulation uses to move the data date through an update period.
/// </summary>
public static class SchedulingEngine
{
    /// <summary>How the forward pass treats progress: as P6 schedules it, or as the simulation needs it.</summary>
    public enum ForwardPassMode
    {
        P6 = 0,
        SDA = 1,
    }

    /// <summary>Which way an impulse pass pushes the schedule at the data date.</summary>
    public enum Impulse
    {
        None = 0,
        Forward = 1,
        Backward = 2,
    }

    /// <summary>Which critical set computeCriticalSet collects.</summary>
    public enum CriticalSetCalculationMode
    {
        Normal = 0,
    }

    /// <summary>
    /// What a forward impulse found: the offsets after the interval start up to which the
    /// schedule keeps its pace (the dates moving with the data date, all by the same working
    /// time), for the schedule, for the activities the data date holds and for the target;
    /// int.MaxValue for none.
    /// </summary>
    [Serializable]
    public sealed class ImpulseData
    {
        public ImpulseData(int preImpulse, int preImpulseIndividualActivity, int preImpulseIndividualTarget)
        {
            this.preImpulse = preImpulse;
            this.preImpulseIndividualActivity = preImpulseIndividualActivity;
            this.preImpulseIndividualTarget = preImpulseIndividualTarget;
        }

        public int preImpulse;
        public int preImpulseIndividualActivity;
        public int preImpulseIndividualTarget;
        /// <summary>
        /// The working minutes each started activity may still use before it stalls, while a
        /// simulation runs the period (null otherwise): one with minutes left uses up its
        /// duration as the data date moves, so the data date does not push it.
        /// </summary>
        public Dictionary<int, int> minRemainingBeforeStall;

        // The names callers read these fields by.
        public int brd => preImpulse;
        public int bre => preImpulseIndividualActivity;
        public int brf => preImpulseIndividualTarget;
    }

    public static class ImpulseDataModule
    {
        /// <summary>No impulse due. The engine only writes it when an impulse is given.</summary>
        public static ImpulseData empty => new ImpulseData(int.MaxValue, int.MaxValue, int.MaxValue);
    }

    /// <summary>
    /// What the backward pass runs back from: the project finish (tag 0) or the finish of one
    /// activity (tag 1). Equality and order are structural.
    /// </summary>
    [Serializable]
    public abstract class BackwardPassTarget : IEquatable<BackwardPassTarget>, IStructuralEquatable, IComparable<BackwardPassTarget>, IComparable, IStructuralComparable
    {
        private BackwardPassTarget() { }

        public abstract int Tag { get; }

        public static BackwardPassTarget ProjectFinish { get; } = new ProjectFinishTarget();

        [Serializable]
        private sealed class ProjectFinishTarget : BackwardPassTarget
        {
            public override int Tag => 0;
            public override string ToString() => "ProjectFinish";
        }

        /// <summary>The finish of the activity with this id.</summary>
        [Serializable]
        public sealed class Activity : BackwardPassTarget
        {
            internal readonly int item;

            public Activity(int item) { this.item = item; }

            public override int Tag => 1;
            public int Item => item;
            public override string ToString() => $"Activity {item}";
        }

        private int ItemOrZero => this is Activity a ? a.item : 0;

        public int CompareTo(BackwardPassTarget other)
        {
            if (other == null) return 1;
            int byTag = Tag.CompareTo(other.Tag);
            return byTag != 0 ? byTag : ItemOrZero.CompareTo(other.ItemOrZero);
        }
        public int CompareTo(object obj) => CompareTo((BackwardPassTarget)obj);
        public int CompareTo(object obj, IComparer comp) => CompareTo((BackwardPassTarget)obj);

        public bool Equals(BackwardPassTarget other) => other != null && Tag == other.Tag && ItemOrZero == other.ItemOrZero;
        public override bool Equals(object obj) => Equals(obj as BackwardPassTarget);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as BackwardPassTarget);
        public override int GetHashCode() => HashCode.Combine(Tag, ItemOrZero);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    // The packed relationship word (RelationshipParameters): from the top bit down, exists,
    // ignored, has lag, unused, is final, the relationship type (two bits) and the id.
    public const int RelationshipExistsBit = int.MinValue;
    public const int RelationshipHasLagBit = 1 << 29;
    public const int RelationshipTypeShift = 25;
    public const int RelationshipIdMask = (1 << RelationshipTypeShift) - 1;

    /// <summary>Packs a relationship into its word.</summary>
    public static RelationshipParameters packRelationship(int relId, Primavera.RelationshipType relType, bool exists, int lag) =>
        new RelationshipParameters
        {
            exists_ignored_hasLag_unused_isFinal_relType_id =
                (exists ? RelationshipExistsBit : 0) | (lag != 0 ? RelationshipHasLagBit : 0)
                | ((int)relType << RelationshipTypeShift) | relId
        };

    /// <summary>The working minutes of the calendar between two minutes after the base date.</summary>
    public static int getWorkingMinutesBetweenUnsafe(int from, int to, ProcessedCalendar calendar) =>
        calendar.ToWorkingTime(to) - calendar.ToWorkingTime(from);

    private static bool isFromFinish(Primavera.RelationshipType relType) =>
        relType == Primavera.RelationshipType.FinishToStart || relType == Primavera.RelationshipType.FinishToFinish;

    private static bool isToFinish(Primavera.RelationshipType relType) =>
        relType == Primavera.RelationshipType.FinishToFinish || relType == Primavera.RelationshipType.StartToFinish;

    /// <summary>
    /// The part of a relationship's lag still to run at the data date, given its successor: none
    /// once the side of the successor the relationship drives has an actual date.
    /// </summary>
    public static int computeRemainingLag(ScheduleInputs<ProcessedCalendar> inputs, ActivityParameters successor, RelationshipParameters relationship)
    {
        int word = relationship.exists_ignored_hasLag_unused_isFinal_relType_id;
        var relType = (Primavera.RelationshipType)((word >> RelationshipTypeShift) & 3);
        if (successor.actualFinish < int.MaxValue || (successor.actualStart < int.MaxValue && !isToFinish(relType)))
        {
            return 0;
        }
        return inputs.lags.rawArrayUnsafe[word & RelationshipIdMask];
    }

    /// <summary>Whether the minute works in the calendar; minutes outside its table do.</summary>
    private static bool worksAt(ProcessedCalendar calendar, int minute) =>
        minute < 0 || minute >= calendar.buffers.bsv.Length || calendar.buffers.bsv[minute] > 0;

    /// <summary>
    /// The minutes from the minute to the end of its working or idle run in the calendar;
    /// int.MaxValue outside the table, where every minute works.
    /// </summary>
    private static int runLength(ProcessedCalendar calendar, int minute) =>
        minute < 0 || minute >= calendar.buffers.bsv.Length ? int.MaxValue : Math.Abs(calendar.buffers.bsv[minute]);

    private static bool isInSchedule(ActivityParameters[] activities, int activity) => activities[activity].activityIdInSourceData >= 0;

    /// <summary>A relationship the engine follows: it exists and both its activities are in the schedule.</summary>
    private static bool isLive(ScheduleInputs<ProcessedCalendar> inputs, int relId)
    {
        var rel = inputs.relationshipEnds.rawArrayUnsafe[relId];
        return (inputs.relationships.rawArrayUnsafe[relId].exists_ignored_hasLag_unused_isFinal_relType_id & RelationshipExistsBit) != 0
            && isInSchedule(inputs.activities.rawArrayUnsafe, rel.predecessor) && isInSchedule(inputs.activities.rawArrayUnsafe, rel.successor);
    }

    /// <summary>Fills the buffers' relationship lists once; the ends of a relationship never change.</summary>
    private static void fillRelationshipLists(ScheduleInputs<ProcessedCalendar> inputs, ScheduleCalculationBuffers buffers)
    {
        if (buffers.relationshipListsFilled) return;
        var rels = inputs.relationshipEnds.rawArrayUnsafe;
        foreach (var rel in rels)
        {
            buffers.predOffsets[rel.successor + 1]++;
            buffers.succOffsets[rel.predecessor + 1]++;
        }
        for (int a = 0; a < buffers.numActivities; a++)
        {
            buffers.predOffsets[a + 1] += buffers.predOffsets[a];
            buffers.succOffsets[a + 1] += buffers.succOffsets[a];
        }
        var predFill = (int[])buffers.predOffsets.Clone();
        var succFill = (int[])buffers.succOffsets.Clone();
        foreach (var rel in rels)
        {
            buffers.predRelIds[predFill[rel.successor]++] = rel.id;
            buffers.succRelIds[succFill[rel.predecessor]++] = rel.id;
        }
        buffers.relationshipListsFilled = true;
    }

    /// <summary>
    /// Orders the activities in the schedule topologically over the live relationships (Kahn's
    /// algorithm). Activities on a loop are left out and keep their last dates.
    /// </summary>
    private static void sortTopologically(ScheduleInputs<ProcessedCalendar> inputs, ScheduleCalculationBuffers buffers)
    {
        var activities = inputs.activities.rawArrayUnsafe;
        int count = 0;
        for (int a = 0; a < buffers.numActivities; a++)
        {
            if (!isInSchedule(activities, a)) continue;
            int pending = 0;
            for (int i = buffers.predOffsets[a]; i < buffers.predOffsets[a + 1]; i++)
            {
                if (isLive(inputs, buffers.predRelIds[i])) pending++;
            }
            buffers.pendingPreds[a] = pending;
            if (pending == 0) buffers.order[count++] = a;
        }
        for (int head = 0; head < count; head++)
        {
            int a = buffers.order[head];
            for (int i = buffers.succOffsets[a]; i < buffers.succOffsets[a + 1]; i++)
            {
                int relId = buffers.succRelIds[i];
                if (!isLive(inputs, relId)) continue;
                int successor = inputs.relationshipEnds.rawArrayUnsafe[relId].successor;
                if (--buffers.pendingPreds[successor] == 0) buffers.order[count++] = successor;
            }
        }
        buffers.orderLength = count;
    }

    /// <summary>
    /// Computes the remaining early dates of every activity from the data date, the
    /// relationships with their remaining lags (in the successor's calendar) and the early-date
    /// constraints. Started activities keep their start and are driven only on their finish;
    /// completed ones keep their actual dates. P6 mode first refreshes the remaining lags and,
    /// as P6 shows it, puts the remaining start of an in-progress activity at the next working
    /// minute; SDA mode keeps the remaining lags and leaves that start at the data date, where
    /// the simulation finds the activities it runs. The dates that move with the data date just
    /// after it (those it holds, but for the started activities a simulation runs with minutes
    /// left before they stall, and those they drive) are marked in buffers.startsMove and
    /// finishesMove; they all shift by the same working time while each stays in its working
    /// or idle run. A forward impulse schedules as just after the data date: a moving finish at
    /// the end of a working run is already at the start of the next. It fills impulseData with
    /// the offsets after the data date at which that pace ends: where the data date leaves its
    /// run in the calendar of an activity it holds (preImpulseIndividualActivity), where a
    /// moving date leaves its run in its own or its successor's calendar or a moving bound
    /// catches up a fixed one (preImpulse). A backward impulse clears them.
    /// </summary>
    public static void forwardPass(ForwardPassMode mode, bool ignoreConstraints, ScheduleInputs<ProcessedCalendar> inputs,
                                   ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                   Impulse impulse, ImpulseData impulseData)
    {
        fillRelationshipLists(inputs, buffers);
        var activities = inputs.activities.rawArrayUnsafe;
        var calendars = inputs.processedCalendars.rawArrayUnsafe;
        var rels = inputs.relationshipEnds.rawArrayUnsafe;
        var remainingLags = inputs.remainingLags.rawArrayUnsafe;
        var statuses = forwardPassOutput.activityStatuses.rawArrayUnsafe;
        var remStarts = forwardPassOutput.remainingEarlyStarts.rawArrayUnsafe;
        var remFinishes = forwardPassOutput.remainingEarlyFinishes.rawArrayUnsafe;
        int dataDate = inputs.dataDate;
        if (mode == ForwardPassMode.P6)
        {
            for (int r = 0; r < rels.Length; r++)
            {
                remainingLags[r] = computeRemainingLag(inputs, activities[rels[r].successor], inputs.relationships.rawArrayUnsafe[r]);
            }
        }
        sortTopologically(inputs, buffers);
        for (int a = 0; a < activities.Length; a++)
        {
            if (!isInSchedule(activities, a))
            {
                statuses[a] = ActivityStatus.Complete;
                remStarts[a] = 0;
                remFinishes[a] = 0;
            }
        }
        int projectFinish = int.MinValue;
        int preImpulse = int.MaxValue, preImpulseIndividualActivity = int.MaxValue;
        for (int k = 0; k < buffers.orderLength; k++)
        {
            int a = buffers.order[k];
            var act = activities[a];
            var calendar = calendars[act.calendarId];
            if (act.actualFinish < int.MaxValue)
            {
                statuses[a] = ActivityStatus.Complete;
                remStarts[a] = act.actualStart < int.MaxValue ? act.actualStart : act.actualFinish;
                remFinishes[a] = act.actualFinish;
                buffers.earlyStarts[a] = calendar.ToWorkingTime(remStarts[a]);
                buffers.earlyFinishes[a] = calendar.ToWorkingTime(remFinishes[a]);
                projectFinish = Math.Max(projectFinish, remFinishes[a]);
                buffers.startsMove[a] = buffers.finishesMove[a] = false;
                continue;
            }
            bool started = act.actualStart < int.MaxValue;
            int duration = act.remainingDuration;
            int dataWork = calendar.ToWorkingTime(dataDate);
            long startWork = dataWork;
            // The bounds on the start and on the finish, the fixed ones apart from those that move
            // with the data date (in working time of this calendar); a moving bound wins a tie.
            long startFixed = long.MinValue, startMoving = long.MinValue;
            long finishFixed = long.MinValue, finishMoving = long.MinValue;
            bool running = started && impulseData.minRemainingBeforeStall != null && impulseData.minRemainingBeforeStall.GetValueOrDefault(a) > 0;
            if (worksAt(calendar, dataDate) && !running) startMoving = dataWork; else startFixed = dataWork;
            for (int i = buffers.predOffsets[a]; i < buffers.predOffsets[a + 1]; i++)
            {
                int relId = buffers.predRelIds[i];
                if (!isLive(inputs, relId)) continue;
                var rel = rels[relId];
                bool toFinish = isToFinish(rel.relType);
                if (started && !toFinish) continue;
                int pred = rel.predecessor;
                int predInstant = isFromFinish(rel.relType) ? remFinishes[pred]
                    : activities[pred].actualStart < int.MaxValue ? activities[pred].actualStart : remStarts[pred];
                bool predMoves = isFromFinish(rel.relType) ? buffers.finishesMove[pred] : activities[pred].actualStart == int.MaxValue && buffers.startsMove[pred];
                if (predMoves)
                    preImpulse = Math.Min(preImpulse, Math.Min(runLength(calendar, predInstant), runLength(calendars[activities[pred].calendarId], predInstant)));
                bool boundMoves = predMoves && worksAt(calendar, predInstant);
                long bound = (long)calendar.ToWorkingTime(predInstant) + remainingLags[relId];
                if (toFinish && boundMoves) finishMoving = Math.Max(finishMoving, bound);
                else if (toFinish) finishFixed = Math.Max(finishFixed, bound);
                else if (boundMoves) startMoving = Math.Max(startMoving, bound);
                else startFixed = Math.Max(startFixed, bound);
            }
            int constraintKind = ignoreConstraints ? 0 : act.activityConstraint & 7;
            int constraintWork = constraintKind == 0 ? 0 : calendar.ToWorkingTime(act.activityConstraint >> 3);
            if (!started && constraintKind == 3) startFixed = Math.Max(startFixed, constraintWork);
            if (constraintKind == 4) finishFixed = Math.Max(finishFixed, constraintWork);
            if (!started && constraintKind == 1)
            {
                startFixed = constraintWork;
                startMoving = long.MinValue;
            }
            long finishWork;
            bool moves = false;
            if (constraintKind == 2)
            {
                finishWork = constraintWork;
                if (!started) startWork = finishWork - duration;
            }
            else
            {
                if (finishFixed != long.MinValue) startFixed = Math.Max(startFixed, finishFixed - duration);
                if (finishMoving != long.MinValue) startMoving = Math.Max(startMoving, finishMoving - duration);
                moves = startMoving >= startFixed;
                startWork = Math.Max(startFixed, startMoving);
                // A moving bound below the fixed one catches it up after the difference.
                if (!moves && startMoving != long.MinValue) preImpulse = (int)Math.Min(preImpulse, startFixed - startMoving);
                finishWork = startWork + duration;
            }
            // The data date holds this activity: its pace lasts while the data date stays in its run here.
            if (startWork == dataWork && constraintKind != 2)
                preImpulseIndividualActivity = Math.Min(preImpulseIndividualActivity, runLength(calendar, dataDate));
            bool rightAfter = impulse == Impulse.Forward && moves;
            int remStart;
            if (started) remStart = mode == ForwardPassMode.SDA ? dataDate : calendar.StartInstant(dataWork);
            else if ((act.predsOffset_activityType & 7) == (int)Primavera.ActivityType.FinishMilestone && !rightAfter) remStart = calendar.FinishInstant(startWork);
            else remStart = calendar.StartInstant(startWork);
            bool startMoves = remStart <= dataDate || (!started && moves);
            remStart = Math.Max(remStart, dataDate);
            int placedFinish = rightAfter ? calendar.StartInstant(finishWork) : calendar.FinishInstant(finishWork);
            int remFinish = duration == 0 ? remStart : Math.Max(remStart, placedFinish);
            buffers.startsMove[a] = startMoves;
            buffers.finishesMove[a] = remFinish == remStart ? startMoves : moves;
            statuses[a] = started ? ActivityStatus.InProgress : ActivityStatus.Unstarted;
            remStarts[a] = remStart;
            remFinishes[a] = remFinish;
            buffers.earlyStarts[a] = (int)startWork;
            buffers.earlyFinishes[a] = (int)finishWork;
            projectFinish = Math.Max(projectFinish, remFinish);
        }
        forwardPassOutput.projectFinish = projectFinish == int.MinValue ? dataDate : projectFinish;

        if (impulse == Impulse.None) return;
        bool forward = impulse == Impulse.Forward;
        impulseData.preImpulse = forward ? preImpulse : int.MaxValue;
        impulseData.preImpulseIndividualActivity = forward ? preImpulseIndividualActivity : int.MaxValue;
        impulseData.preImpulseIndividualTarget = int.MaxValue;
    }

    /// <summary>
    /// Late dates back from the target and the total floats, in working minutes of each
    /// activity's calendar. Relationship lags count in the successor's calendar, as in the
    /// forward pass.
    /// </summary>
    private static void backwardPass(BackwardPassTarget target, ScheduleInputs<ProcessedCalendar> inputs, ScheduleCalculationBuffers buffers,
                                     ScheduleCalculationForwardPassOutput forwardPassOutput, ScheduleCalculationBackwardPassOutput backwardPassOutput)
    {
        var activities = inputs.activities.rawArrayUnsafe;
        var calendars = inputs.processedCalendars.rawArrayUnsafe;
        var rels = inputs.relationshipEnds.rawArrayUnsafe;
        var remainingLags = inputs.remainingLags.rawArrayUnsafe;
        var statuses = forwardPassOutput.activityStatuses.rawArrayUnsafe;
        var lateStarts = buffers.lateStarts;
        var lateFinishes = buffers.lateFinishes;
        for (int a = 0; a < activities.Length; a++)
        {
            lateStarts[a] = long.MaxValue;
            lateFinishes[a] = long.MaxValue;
            backwardPassOutput.startTotalFloats.rawArrayUnsafe[a] = int.MaxValue;
            backwardPassOutput.finishTotalFloats.rawArrayUnsafe[a] = int.MaxValue;
            backwardPassOutput.isStartCritical.rawArrayUnsafe[a] = false;
            backwardPassOutput.isFinishCritical.rawArrayUnsafe[a] = false;
        }
        int targetActivity = target is BackwardPassTarget.Activity activityTarget ? activityTarget.item : -1;
        for (int k = buffers.orderLength - 1; k >= 0; k--)
        {
            int a = buffers.order[k];
            if (statuses[a] == ActivityStatus.Complete) continue;
            var act = activities[a];
            var calendar = calendars[act.calendarId];
            bool started = statuses[a] == ActivityStatus.InProgress;
            long lateFinish = targetActivity < 0 ? calendar.ToWorkingTime(forwardPassOutput.projectFinish)
                : a == targetActivity ? buffers.earlyFinishes[a] : long.MaxValue;
            long lateStartBound = long.MaxValue;
            for (int i = buffers.succOffsets[a]; i < buffers.succOffsets[a + 1]; i++)
            {
                int relId = buffers.succRelIds[i];
                if (!isLive(inputs, relId)) continue;
                var rel = rels[relId];
                int succ = rel.successor;
                bool toFinish = isToFinish(rel.relType), fromFinish = isFromFinish(rel.relType);
                if (statuses[succ] == ActivityStatus.Complete || (statuses[succ] == ActivityStatus.InProgress && !toFinish) || (started && !fromFinish)) continue;
                long succLate = toFinish ? lateFinishes[succ] : lateStarts[succ];
                if (succLate == long.MaxValue) continue;
                // The latest instant the predecessor's date may take so that, with the lag in the
                // successor's calendar, the successor keeps its late date.
                int latestInstant = calendars[activities[succ].calendarId].StartInstant(succLate - remainingLags[relId]);
                long work = calendar.ToWorkingTime(latestInstant);
                if (fromFinish) lateFinish = Math.Min(lateFinish, work);
                else lateStartBound = Math.Min(lateStartBound, work);
            }
            int constraintKind = act.activityConstraint & 7;
            if (constraintKind == 1 && !started) lateStartBound = Math.Min(lateStartBound, calendar.ToWorkingTime(act.activityConstraint >> 3));
            if (constraintKind == 2) lateFinish = Math.Min(lateFinish, calendar.ToWorkingTime(act.activityConstraint >> 3));
            if (lateStartBound != long.MaxValue) lateFinish = Math.Min(lateFinish, lateStartBound + act.remainingDuration);
            if (lateFinish == long.MaxValue) continue;
            lateFinishes[a] = lateFinish;
            lateStarts[a] = lateFinish - act.remainingDuration;
            int startFloat = (int)(lateStarts[a] - buffers.earlyStarts[a]);
            int finishFloat = (int)(lateFinish - buffers.earlyFinishes[a]);
            backwardPassOutput.startTotalFloats.rawArrayUnsafe[a] = startFloat;
            backwardPassOutput.finishTotalFloats.rawArrayUnsafe[a] = finishFloat;
            backwardPassOutput.isStartCritical.rawArrayUnsafe[a] = startFloat <= 0;
            backwardPassOutput.isFinishCritical.rawArrayUnsafe[a] = finishFloat <= 0;
        }
    }

    /// <summary>A forward pass, then a backward pass from the target.</summary>
    public static void schedule(ForwardPassMode mode, BackwardPassTarget target, ScheduleInputs<ProcessedCalendar> inputs,
                                ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                ScheduleCalculationBackwardPassOutput backwardPassOutput)
    {
        forwardPass(mode, false, inputs, buffers, forwardPassOutput, Impulse.None, ImpulseDataModule.empty);
        backwardPass(target, inputs, buffers, forwardPassOutput, backwardPassOutput);
    }

    /// <summary>
    /// Like schedule in SDA mode, with an impulse at the data date; fills impulseData with the
    /// offsets at which the next impulses are due, for a forward impulse also where the target
    /// changes pace (preImpulseIndividualTarget): a moving target leaves its working run, or a
    /// fixed project finish is caught up by the latest moving finish.
    /// </summary>
    public static void scheduleWithImpulse(Impulse impulse, ImpulseData impulseData, BackwardPassTarget target, ScheduleInputs<ProcessedCalendar> inputs,
                                           ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                           ScheduleCalculationBackwardPassOutput backwardPassOutput)
    {
        forwardPass(ForwardPassMode.SDA, false, inputs, buffers, forwardPassOutput, impulse, impulseData);
        backwardPass(target, inputs, buffers, forwardPassOutput, backwardPassOutput);
        if (impulse == Impulse.Forward)
        {
            int targetFinish = Da.Simulation.getTargetFinish(target, inputs, forwardPassOutput);
            int targetActivity = target is BackwardPassTarget.Activity activityTarget ? activityTarget.item : -1;
            for (int k = 0; k < buffers.orderLength; k++)
            {
                int a = buffers.order[k];
                if (!buffers.finishesMove[a] || (targetActivity >= 0 && a != targetActivity)) continue;
                int finish = forwardPassOutput.remainingEarlyFinishes.rawArrayUnsafe[a];
                impulseData.preImpulseIndividualTarget = Math.Min(impulseData.preImpulseIndividualTarget, finish == targetFinish
                    ? runLength(inputs.processedCalendars.rawArrayUnsafe[inputs.activities.rawArrayUnsafe[a].calendarId], finish) : targetFinish - finish);
            }
        }
    }

    /// <summary>
    /// Collects into criticalSet the ids of the relationships that drive the target: live
    /// relationships between unfinished activities whose driven and driving sides are critical
    /// and whose bound sets the successor's early date.
    /// </summary>
    public static void computeCriticalSet(CriticalSetCalculationMode mode, ScheduleInputs<ProcessedCalendar> inputs,
                                          ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                          ScheduleCalculationBackwardPassOutput backwardPassOutput, HashSet<int> criticalSet)
    {
        criticalSet.Clear();
        var activities = inputs.activities.rawArrayUnsafe;
        var statuses = forwardPassOutput.activityStatuses.rawArrayUnsafe;
        foreach (var rel in inputs.relationshipEnds.rawArrayUnsafe)
        {
            if (!isLive(inputs, rel.id)) continue;
            int pred = rel.predecessor, succ = rel.successor;
            bool fromFinish = isFromFinish(rel.relType), toFinish = isToFinish(rel.relType);
            if (statuses[pred] == ActivityStatus.Complete || statuses[succ] == ActivityStatus.Complete) continue;
            if (statuses[succ] == ActivityStatus.InProgress && !toFinish) continue;
            bool predCritical = fromFinish ? backwardPassOutput.isFinishCritical.rawArrayUnsafe[pred] : backwardPassOutput.isStartCritical.rawArrayUnsafe[pred];
            bool succCritical = toFinish ? backwardPassOutput.isFinishCritical.rawArrayUnsafe[succ] : backwardPassOutput.isStartCritical.rawArrayUnsafe[succ];
            if (!predCritical || !succCritical) continue;
            int predInstant = fromFinish ? forwardPassOutput.remainingEarlyFinishes.rawArrayUnsafe[pred]
                : activities[pred].actualStart < int.MaxValue ? activities[pred].actualStart : forwardPassOutput.remainingEarlyStarts.rawArrayUnsafe[pred];
            long bound = (long)inputs.processedCalendars.rawArrayUnsafe[activities[succ].calendarId].ToWorkingTime(predInstant) + inputs.remainingLags.rawArrayUnsafe[rel.id];
            long succEarly = toFinish ? buffers.earlyFinishes[succ] : buffers.earlyStarts[succ];
            if (bound == succEarly)
                criticalSet.Add(rel.id);
        }
    }
}
