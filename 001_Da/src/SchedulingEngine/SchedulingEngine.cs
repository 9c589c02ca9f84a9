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
    /// What an impulse pass found: the offsets after the interval start at which the next impulse
    /// is due, for the schedule, for an individual activity and for the target; int.MaxValue for
    /// none.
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

    /// <summary>The working minutes of the calendar between two minutes after the base date.</summary>
    public static int getWorkingMinutesBetweenUnsafe(int from, int to, ProcessedCalendar calendar) =>
        calendar.ToWorkingTime(to) - calendar.ToWorkingTime(from);

    /// <summary>The part of a relationship's lag still to run at the data date, given its successor.</summary>
    public static int computeRemainingLag(ScheduleInputs<ProcessedCalendar> inputs, ActivityParameters successor, RelationshipParameters relationship)
    {
        throw new NotImplementedException("pending: Scheduling engine and the simulation of each update period");
    }

    /// <summary>Computes the remaining early dates of every activity.</summary>
    public static void forwardPass(ForwardPassMode mode, bool ignoreConstraints, ScheduleInputs<ProcessedCalendar> inputs,
                                   ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                   Impulse impulse, ImpulseData impulseData)
    {
        throw new NotImplementedException("pending: Scheduling engine and the simulation of each update period");
    }

    /// <summary>A forward pass, then a backward pass from the target.</summary>
    public static void schedule(ForwardPassMode mode, BackwardPassTarget target, ScheduleInputs<ProcessedCalendar> inputs,
                                ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                ScheduleCalculationBackwardPassOutput backwardPassOutput)
    {
        throw new NotImplementedException("pending: Scheduling engine and the simulation of each update period");
    }

    /// <summary>
    /// Like schedule in SDA mode, with an impulse at the data date; fills impulseData with the
    /// offsets at which the next impulses are due.
    /// </summary>
    public static void scheduleWithImpulse(Impulse impulse, ImpulseData impulseData, BackwardPassTarget target, ScheduleInputs<ProcessedCalendar> inputs,
                                           ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                           ScheduleCalculationBackwardPassOutput backwardPassOutput)
    {
        throw new NotImplementedException("pending: Scheduling engine and the simulation of each update period");
    }

    /// <summary>Collects the ids of the relationships that drive the target into criticalSet.</summary>
    public static void computeCriticalSet(CriticalSetCalculationMode mode, ScheduleInputs<ProcessedCalendar> inputs,
                                          ScheduleCalculationBuffers buffers, ScheduleCalculationForwardPassOutput forwardPassOutput,
                                          ScheduleCalculationBackwardPassOutput backwardPassOutput, HashSet<int> criticalSet)
    {
        throw new NotImplementedException("pending: Scheduling engine and the simulation of each update period");
    }
}
