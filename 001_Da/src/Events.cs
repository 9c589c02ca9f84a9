using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    /// <summary>
    /// Base of the change-event records: structural comparison, equality and hashing over the
    /// fields in declaration order, the way F# records compare. Arrays among the fields compare
    /// element by element through the comparer.
    /// </summary>
    [Serializable]
    public abstract class StructuralRecord : IComparable, IStructuralComparable, IStructuralEquatable
    {
        /// <summary>
        /// The record's fields in declaration order.
        /// </summary>
        protected abstract object[] Fields { get; }

        public int CompareTo(object obj, IComparer comp)
        {
            // A null argument sorts below every record.
            if (obj is not StructuralRecord other)
            {
                return 1;
            }
            object[] fields = Fields;
            object[] otherFields = other.Fields;
            for (int i = 0; i < fields.Length; i++)
            {
                int result = comp.Compare(fields[i], otherFields[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        public int CompareTo(object obj) =>
            CompareTo(obj, LanguagePrimitives.GenericComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is not StructuralRecord other || other.GetType() != GetType())
            {
                return false;
            }
            object[] fields = Fields;
            object[] otherFields = other.Fields;
            for (int i = 0; i < fields.Length; i++)
            {
                if (!comp.Equals(fields[i], otherFields[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fields are mixed from last to first with the same step as the F# records in this
        /// program.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            object[] fields = Fields;
            int hash = 0;
            for (int i = fields.Length - 1; i >= 0; i--)
            {
                int fieldHash = fields[i] == null ? 0 : comp.GetHashCode(fields[i]);
                hash = unchecked(-1640531527 + (fieldHash + ((hash << 6) + (hash >> 2))));
            }
            return hash;
        }

        public override bool Equals(object obj) =>
            Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        public override int GetHashCode() =>
            GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public override string ToString() =>
            GetType().Name + " " + string.Join(", ", Fields);
    }

    /// <summary>
    /// An activity got its first actual start (minutes from the base date) in the period.
    /// </summary>
    [Serializable]
    public sealed class ActivityStartedEvent(int actId, int actualStart) : StructuralRecord
    {
        public int actId { get; } = actId;
        public int actualStart { get; } = actualStart;
        protected override object[] Fields => [actId, actualStart];

        public int adg => actId;
        public int adh => actualStart;
    }

    /// <summary>
    /// An activity got its first actual finish (minutes from the base date) in the period.
    /// </summary>
    [Serializable]
    public sealed class ActivityFinishedEvent(int actId, int actualFinish) : StructuralRecord
    {
        public int actId { get; } = actId;
        public int actualFinish { get; } = actualFinish;
        protected override object[] Fields => [actId, actualFinish];

        public int adi => actId;
        public int adj => actualFinish;
    }

    /// <summary>
    /// One batch of structure changes (activities and relationships added or removed), applied
    /// against the snapshot at snapshotIdx.
    /// </summary>
    [Serializable]
    public sealed class StructureChangedEvent(int snapshotIdx, ScheduleStructure.abe change) : StructuralRecord
    {
        public int snapshotIdx { get; } = snapshotIdx;
        public ScheduleStructure.abe change { get; } = change;
        protected override object[] Fields => [snapshotIdx, change];

        public int day => snapshotIdx;
        public int fromSnapshotId => snapshotIdx;
        public ScheduleStructure.abe adl => change;
        public ScheduleStructure.abe batch => change;
        public ScheduleStructure.abe changeBatch => change;
        public ScheduleStructure.abe fragnet => change;
    }

    /// <summary>
    /// The period's structure changes taken as a whole, when they invert the network: the
    /// batches are applied against the snapshot at snapshotIdx and the schedule then switches
    /// from structure version beforeStructure to afterStructure.
    /// </summary>
    [Serializable]
    public sealed class StructureInvertedEvent(int snapshotIdx, ScheduleStructure.abe[] changes, int beforeStructure, int afterStructure) : StructuralRecord
    {
        public int snapshotIdx { get; } = snapshotIdx;
        public ScheduleStructure.abe[] changes { get; } = changes;
        public int beforeStructure { get; } = beforeStructure;
        public int afterStructure { get; } = afterStructure;
        protected override object[] Fields => [snapshotIdx, changes, beforeStructure, afterStructure];

        public int day => snapshotIdx;
        public int toSnapshotId => snapshotIdx;
        public ScheduleStructure.abe[] adn => changes;
        public ScheduleStructure.abe[] from_batches => changes;
        public ScheduleStructure.abe[] backwardChanges => changes;
        public ScheduleStructure.abe[] subfragnets => changes;
        public int target => afterStructure;
        public int structureVersion => afterStructure;
    }

    /// <summary>
    /// A calendar got a new version. Versions index the unified calendar versions; processed
    /// indexes point into the unified schedule's processed calendars.
    /// </summary>
    [Serializable]
    public sealed class CalendarEditedEvent(int calendarIdx, int oldVersion, int oldProcessedIdx, int newVersion, int newProcessedIdx) : StructuralRecord
    {
        public int calendarIdx { get; } = calendarIdx;
        public int oldVersion { get; } = oldVersion;
        public int oldProcessedIdx { get; } = oldProcessedIdx;
        public int newVersion { get; } = newVersion;
        public int newProcessedIdx { get; } = newProcessedIdx;
        protected override object[] Fields => [calendarIdx, oldVersion, oldProcessedIdx, newVersion, newProcessedIdx];

        public int adq => calendarIdx;
        public int calendarId => calendarIdx;
        public int oldIndexInSchedule => calendarIdx;
        public int adt => newVersion;
        public int fromVersionIdx => oldVersion;
        public int toVersionIdx => newVersion;
        public int newVersionInSource => newVersion;
        public int newIndexInSource => newProcessedIdx;
    }

    /// <summary>
    /// An activity was moved to another calendar.
    /// </summary>
    [Serializable]
    public sealed class ActivityCalendarReassignedEvent(int actId, int oldCalendarId, int newCalendarId) : StructuralRecord
    {
        public int actId { get; } = actId;
        public int oldCalendarId { get; } = oldCalendarId;
        public int newCalendarId { get; } = newCalendarId;
        protected override object[] Fields => [actId, oldCalendarId, newCalendarId];

        public int adv => actId;
        public int activityId => actId;
        public int activityIdx => actId;
        public int calendarId => newCalendarId;
        public int fromCalendarIdx => oldCalendarId;
        public int toCalendarIdx => newCalendarId;
    }

    /// <summary>
    /// An activity changed type; snapshotIdx is the snapshot after the change.
    /// </summary>
    [Serializable]
    public sealed class ActivityTypeChangedEvent(int snapshotIdx, int actId, Primavera.ActivityType oldType, Primavera.ActivityType newType) : StructuralRecord
    {
        public int snapshotIdx { get; } = snapshotIdx;
        public int actId { get; } = actId;
        public Primavera.ActivityType oldType { get; } = oldType;
        public Primavera.ActivityType newType { get; } = newType;
        protected override object[] Fields => [snapshotIdx, actId, oldType, newType];

        public int day => snapshotIdx;
        public int snapshotId => snapshotIdx;
        public int adz => actId;
        public int activityId => actId;
        public int activityIdx => actId;
        public Primavera.ActivityType fromType => oldType;
        public Primavera.ActivityType toType => newType;
    }

    /// <summary>
    /// An activity's constraint changed. The packed values are the constraints as
    /// DelayCalculation.mapActivityConstraint encodes them for the engine.
    /// </summary>
    [Serializable]
    public sealed class ConstraintChangedEvent(int actId, Primavera.ActivityConstraint oldConstraint, int oldPacked, Primavera.ActivityConstraint newConstraint, int newPacked) : StructuralRecord
    {
        public int actId { get; } = actId;
        public Primavera.ActivityConstraint oldConstraint { get; } = oldConstraint;
        public int oldPacked { get; } = oldPacked;
        public Primavera.ActivityConstraint newConstraint { get; } = newConstraint;
        public int newPacked { get; } = newPacked;
        protected override object[] Fields => [actId, oldConstraint, oldPacked, newConstraint, newPacked];

        public int aec => actId;
        public int activityIdx => actId;
        public Primavera.ActivityConstraint constraint => newConstraint;
        public int constraintDate => newPacked;
        public Primavera.ActivityConstraint fromConstraint => oldConstraint;
        public Primavera.ActivityConstraint toConstraint => newConstraint;
    }

    /// <summary>
    /// An actual start was removed, moved or back-dated between two snapshots (minutes from the
    /// base date, ValueNone for no actual start); snapshotIdx is the snapshot after the change.
    /// </summary>
    [Serializable]
    public sealed class ActualStartImproperlyChangedEvent(int snapshotIdx, int actId, FSharpValueOption<int> oldValue, FSharpValueOption<int> newValue) : StructuralRecord
    {
        public int snapshotIdx { get; } = snapshotIdx;
        public int actId { get; } = actId;
        public FSharpValueOption<int> oldValue { get; } = oldValue;
        public FSharpValueOption<int> newValue { get; } = newValue;
        protected override object[] Fields => [snapshotIdx, actId, oldValue, newValue];

        public int snapshotId => snapshotIdx;
        public int aei => actId;
        public int activityIdx => actId;
        public int indexInSchedule => actId;
        public FSharpValueOption<int> fromStart => oldValue;
        public FSharpValueOption<int> toStart => newValue;
    }

    /// <summary>
    /// An actual finish was removed, moved or back-dated between two snapshots, as for
    /// ActualStartImproperlyChangedEvent.
    /// </summary>
    [Serializable]
    public sealed class ActualFinishImproperlyChangedEvent(int snapshotIdx, int actId, FSharpValueOption<int> oldValue, FSharpValueOption<int> newValue) : StructuralRecord
    {
        public int snapshotIdx { get; } = snapshotIdx;
        public int actId { get; } = actId;
        public FSharpValueOption<int> oldValue { get; } = oldValue;
        public FSharpValueOption<int> newValue { get; } = newValue;
        protected override object[] Fields => [snapshotIdx, actId, oldValue, newValue];

        public int snapshotId => snapshotIdx;
        public int aem => actId;
        public int activityIdx => actId;
        public int indexInSchedule => actId;
        public FSharpValueOption<int> fromFinish => oldValue;
        public FSharpValueOption<int> toFinish => newValue;
    }

    /// <summary>
    /// An activity's forecast (remaining) duration was edited, in working minutes.
    /// </summary>
    [Serializable]
    public sealed class ForecastDurationChangedEvent(int actId, int fromDuration, int toDuration) : StructuralRecord
    {
        public int actId { get; } = actId;
        public int fromDuration { get; } = fromDuration;
        public int toDuration { get; } = toDuration;
        protected override object[] Fields => [actId, fromDuration, toDuration];

        public int aep => actId;
        public int activityId => actId;
        public int activityIdx => actId;
        public int indexInSchedule => actId;
        public int newValue => toDuration;
    }

    /// <summary>
    /// An activity was moved to another WBS node.
    /// </summary>
    [Serializable]
    public sealed class ActivityWbsNodeChangedEvent(int actId, int oldNodeId, int newNodeId) : StructuralRecord
    {
        public int actId { get; } = actId;
        public int oldNodeId { get; } = oldNodeId;
        public int newNodeId { get; } = newNodeId;
        protected override object[] Fields => [actId, oldNodeId, newNodeId];

        public int aet => actId;
        public int activityId => actId;
        public int activityIdx => actId;
        public int activityIdInSourceData => actId;
        public int fromWbsIdx => oldNodeId;
        public int toWbsIdx => newNodeId;
        public int newWbsIdInSourceData => newNodeId;
    }

    /// <summary>
    /// An activity was renamed; names are ids into the unified activity names.
    /// </summary>
    [Serializable]
    public sealed class ActivityNameChangedEvent(int actId, int oldNameId, int newNameId) : StructuralRecord
    {
        public int actId { get; } = actId;
        public int oldNameId { get; } = oldNameId;
        public int newNameId { get; } = newNameId;
        protected override object[] Fields => [actId, oldNameId, newNameId];

        public int aew => actId;
        public int activityId => actId;
        public int activityIdx => actId;
        public int activityIdInSourceData => actId;
        public int newValue => newNameId;
        public int newName => newNameId;
        public int fromNameIdx => oldNameId;
        public int toNameIdx => newNameId;
    }

    /// <summary>
    /// A relationship's lag changed, in working minutes.
    /// </summary>
    [Serializable]
    public sealed class LagChangedEvent(int relId, int predActId, int succActId, int oldLag, int newLag) : StructuralRecord
    {
        public int relId { get; } = relId;
        public int predActId { get; } = predActId;
        public int succActId { get; } = succActId;
        public int oldLag { get; } = oldLag;
        public int newLag { get; } = newLag;
        protected override object[] Fields => [relId, predActId, succActId, oldLag, newLag];

        public int aez => relId;
        public int relIdx => relId;
        public int afa => predActId;
        public int predecessorIdx => predActId;
        public int afb => succActId;
        public int successorIdx => succActId;
        public int fromLag => oldLag;
        public int toLag => newLag;
    }

    /// <summary>
    /// A WBS node was renamed; names are ids into the unified WBS names.
    /// </summary>
    [Serializable]
    public sealed class WbsNodeNameChangedEvent(int wbsNodeId, int oldNameId, int newNameId) : StructuralRecord
    {
        public int wbsNodeId { get; } = wbsNodeId;
        public int oldNameId { get; } = oldNameId;
        public int newNameId { get; } = newNameId;
        protected override object[] Fields => [wbsNodeId, oldNameId, newNameId];

        public int afe => wbsNodeId;
        public int WbsNodeId => wbsNodeId;
        public int nodeId => wbsNodeId;
        public int wbsIdx => wbsNodeId;
        public int newValue => newNameId;
        public int newName => newNameId;
        public int fromNameIdx => oldNameId;
        public int toNameIdx => newNameId;
    }

    /// <summary>
    /// An improper actual-date edit as the simulation applied it: whether the other actual date
    /// of the activity had to move too, the event itself, and the remaining duration restored
    /// from the snapshot, if any.
    /// </summary>
    [Serializable]
    public sealed class MultiEditEvent<TAlsoAdjusted, TEvent, TRemDur>(TAlsoAdjusted alsoAdjusted, TEvent @event, TRemDur setRemDur) : StructuralRecord
    {
        public TAlsoAdjusted alsoAdjusted { get; } = alsoAdjusted;
        public TEvent @event { get; } = @event;
        public TRemDur setRemDur { get; } = setRemDur;
        protected override object[] Fields => [alsoAdjusted, @event, setRemDur];

        /// <summary>
        /// For a start edit, whether the finish was moved too.
        /// </summary>
        public TAlsoAdjusted alsoAdjustedFinish => alsoAdjusted;

        /// <summary>
        /// For a finish edit, whether the start was moved too.
        /// </summary>
        public TAlsoAdjusted alsoAdjustedStart => alsoAdjusted;
    }
}
