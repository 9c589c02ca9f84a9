using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Primavera
{
    /// <summary>
    /// The kind of an activity (XER TASK.task_type). Code packs it into the low three bits of
    /// ActivityParameters.predsOffset_activityType, so every value fits in three bits; 1 and 2 are
    /// the milestones (a start milestone has no finish, a finish milestone no start).
    /// </summary>
    public enum ActivityType
    {
        /// <summary>TT_Task.</summary>
        TaskDependent = 0,
        /// <summary>TT_Mile.</summary>
        StartMilestone = 1,
        /// <summary>TT_FinMile.</summary>
        FinishMilestone = 2,
        /// <summary>TT_LOE.</summary>
        LevelOfEffort = 3,
        /// <summary>TT_WBS.</summary>
        WBSSummary = 4,
        /// <summary>TT_Rsrc.</summary>
        ResourceDependent = 5,
        /// <summary>Another name for TaskDependent (TT_Task).</summary>
        Task = TaskDependent,
    }

    /// <summary>
    /// The kind of a relationship (XER TASKPRED.pred_type).
    /// </summary>
    public enum RelationshipType
    {
        /// <summary>PR_FS.</summary>
        FinishToStart = 0,
        /// <summary>PR_SS.</summary>
        StartToStart = 1,
        /// <summary>PR_FF.</summary>
        FinishToFinish = 2,
        /// <summary>PR_SF.</summary>
        StartToFinish = 3,
    }

    /// <summary>
    /// The early part of a constraint: the activity starts or finishes no earlier than a date.
    /// </summary>
    [Serializable]
    public abstract class EarlyDateConstraint : IEquatable<EarlyDateConstraint>, IStructuralEquatable
    {
        private EarlyDateConstraint(DateTime item) { Item = item; }

        public DateTime Item { get; }
        public abstract int Tag { get; }

        [Serializable]
        public sealed class StartOnOrAfter : EarlyDateConstraint
        {
            public StartOnOrAfter(DateTime item) : base(item) { }
            public override int Tag => 0;
        }

        [Serializable]
        public sealed class FinishOnOrAfter : EarlyDateConstraint
        {
            public FinishOnOrAfter(DateTime item) : base(item) { }
            public override int Tag => 1;
        }

        public bool Equals(EarlyDateConstraint other) => other != null && Tag == other.Tag && Item == other.Item;
        public override bool Equals(object obj) => Equals(obj as EarlyDateConstraint);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as EarlyDateConstraint);
        public override int GetHashCode() => HashCode.Combine(Tag, Item);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
        public override string ToString() => $"{GetType().Name} {Item:yyyy-MM-dd HH:mm}";
    }

    /// <summary>
    /// The late part of a constraint: the activity starts or finishes no later than a date.
    /// </summary>
    [Serializable]
    public abstract class LateDateConstraint : IEquatable<LateDateConstraint>, IStructuralEquatable
    {
        private LateDateConstraint(DateTime item) { Item = item; }

        public DateTime Item { get; }
        public abstract int Tag { get; }

        [Serializable]
        public sealed class StartOnOrBefore : LateDateConstraint
        {
            public StartOnOrBefore(DateTime item) : base(item) { }
            public override int Tag => 0;
        }

        [Serializable]
        public sealed class FinishOnOrBefore : LateDateConstraint
        {
            public FinishOnOrBefore(DateTime item) : base(item) { }
            public override int Tag => 1;
        }

        public bool Equals(LateDateConstraint other) => other != null && Tag == other.Tag && Item == other.Item;
        public override bool Equals(object obj) => Equals(obj as LateDateConstraint);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as LateDateConstraint);
        public override int GetHashCode() => HashCode.Combine(Tag, Item);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
        public override string ToString() => $"{GetType().Name} {Item:yyyy-MM-dd HH:mm}";
    }

    /// <summary>
    /// The constraint of an activity (XER TASK.cstr_type/cstr_date with cstr_type2/cstr_date2).
    /// Tags: 0 AsSoonAsPossible, 1 StartOn, 2 FinishOn, 3 MandatoryStart, 4 MandatoryFinish,
    /// 5 EarlyDate (with an optional late part), 6 LateDate (with an optional early part),
    /// 7 AsLateAsPossible. Equality is structural.
    /// </summary>
    [Serializable]
    public abstract class ActivityConstraint : IEquatable<ActivityConstraint>, IStructuralEquatable
    {
        private ActivityConstraint(int tag) { Tag = tag; }

        public int Tag { get; }

        public static ActivityConstraint AsSoonAsPossible { get; } = new NoDate(0);
        public static ActivityConstraint AsLateAsPossible { get; } = new NoDate(7);
        public bool IsAsLateAsPossible => Tag == 7;

        /// <summary>The two cases that carry no date.</summary>
        [Serializable]
        private sealed class NoDate : ActivityConstraint
        {
            internal NoDate(int tag) : base(tag) { }
            protected override object Payload => null;
            public override string ToString() => IsAsLateAsPossible ? "AsLateAsPossible" : "AsSoonAsPossible";
        }

        [Serializable]
        public sealed class StartOn : ActivityConstraint
        {
            public StartOn(DateTime item) : base(1) { Item = item; }
            public DateTime Item { get; }
            protected override object Payload => Item;
        }

        [Serializable]
        public sealed class FinishOn : ActivityConstraint
        {
            public FinishOn(DateTime item) : base(2) { Item = item; }
            public DateTime Item { get; }
            protected override object Payload => Item;
        }

        [Serializable]
        public sealed class MandatoryStart : ActivityConstraint
        {
            public MandatoryStart(DateTime item) : base(3) { Item = item; }
            public DateTime Item { get; }
            protected override object Payload => Item;
        }

        [Serializable]
        public sealed class MandatoryFinish : ActivityConstraint
        {
            public MandatoryFinish(DateTime item) : base(4) { Item = item; }
            public DateTime Item { get; }
            protected override object Payload => Item;
        }

        [Serializable]
        public sealed class EarlyDate : ActivityConstraint
        {
            public EarlyDate(ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> item) : base(5) { Item = item; }
            public ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> Item { get; }
            protected override object Payload => Item;
        }

        [Serializable]
        public sealed class LateDate : ActivityConstraint
        {
            public LateDate(ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> item) : base(6) { Item = item; }
            public ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> Item { get; }
            protected override object Payload => Item;
        }

        /// <summary>The data of the case (a date or a pair), or null for the dateless cases.</summary>
        protected abstract object Payload { get; }

        public bool Equals(ActivityConstraint other) => other != null && Tag == other.Tag && Equals(Payload, other.Payload);
        public override bool Equals(object obj) => Equals(obj as ActivityConstraint);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ActivityConstraint);
        public override int GetHashCode() => HashCode.Combine(Tag, Payload);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
        public override string ToString() => $"{GetType().Name} {Payload}";
    }

    /// <summary>
    /// One project of an XER file, as listed before it is parsed: where it is, which project it is,
    /// and its data date (PROJECT.last_recalc_date), by which snapshots are ordered.
    /// </summary>
    [Serializable]
    public sealed class ProjectInfo : IEquatable<ProjectInfo>, IStructuralEquatable
    {
        public ProjectInfo(string filePath, string projectId, string shortName, DateTime dataDate)
        {
            this.filePath = filePath;
            this.projectId = projectId;
            this.shortName = shortName;
            this.dataDate = dataDate;
        }

        /// <summary>The XER file holding the project.</summary>
        public string filePath { get; }
        /// <summary>PROJECT.proj_id.</summary>
        public string projectId { get; }
        /// <summary>PROJECT.proj_short_name.</summary>
        public string shortName { get; }
        /// <summary>PROJECT.last_recalc_date.</summary>
        public DateTime dataDate { get; }

        public bool Equals(ProjectInfo other) =>
            other != null && filePath == other.filePath && projectId == other.projectId
            && shortName == other.shortName && dataDate == other.dataDate;
        public override bool Equals(object obj) => Equals(obj as ProjectInfo);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ProjectInfo);
        public override int GetHashCode() => HashCode.Combine(filePath, projectId, shortName, dataDate);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
        public override string ToString() => $"{shortName} ({dataDate:yyyy-MM-dd HH:mm}, {filePath})";
    }

    /// <summary>A working period within a day, as offsets from midnight.</summary>
    [Serializable]
    public readonly struct WorkPeriod
    {
        public WorkPeriod(TimeSpan start, TimeSpan finish)
        {
            Start = start;
            Finish = finish;
        }

        public TimeSpan Start { get; }
        public TimeSpan Finish { get; }
    }

    /// <summary>
    /// A calendar of the XER CALENDAR table: its hours per day and, with full calendar data, the
    /// working periods of each weekday (Sunday first) and the dates whose periods differ.
    /// </summary>
    [Serializable]
    public sealed class Calendar
    {
        public Calendar(string id, string name, double hoursPerDay, WorkPeriod[][] week, IReadOnlyDictionary<DateTime, WorkPeriod[]> exceptions)
        {
            Id = id;
            Name = name;
            HoursPerDay = hoursPerDay;
            Week = week;
            Exceptions = exceptions;
        }

        public string Id { get; }
        public string Name { get; }
        public double HoursPerDay { get; }
        public WorkPeriod[][] Week { get; }
        public IReadOnlyDictionary<DateTime, WorkPeriod[]> Exceptions { get; }
    }

    /// <summary>A node of the project's WBS (XER PROJWBS); the project node has no parent.</summary>
    [Serializable]
    public sealed class WbsNode
    {
        public WbsNode(string id, FSharpValueOption<string> parentId, string code, string name)
        {
            Id = id;
            ParentId = parentId;
            Code = code;
            Name = name;
        }

        public string Id { get; }
        public FSharpValueOption<string> ParentId { get; }
        public string Code { get; }
        public string Name { get; }
    }

    /// <summary>An activity (XER TASK). Durations are in working minutes.</summary>
    [Serializable]
    public sealed class Activity
    {
        public Activity(string id, string code, string name, string wbsId, string calendarId, ActivityType type,
                        ActivityConstraint constraint, int remainingDuration,
                        FSharpValueOption<DateTime> actualStart, FSharpValueOption<DateTime> actualFinish)
        {
            Id = id;
            Code = code;
            Name = name;
            WbsId = wbsId;
            CalendarId = calendarId;
            Type = type;
            Constraint = constraint;
            RemainingDuration = remainingDuration;
            ActualStart = actualStart;
            ActualFinish = actualFinish;
        }

        public string Id { get; }
        public string Code { get; }
        public string Name { get; }
        public string WbsId { get; }
        public string CalendarId { get; }
        public ActivityType Type { get; }
        public ActivityConstraint Constraint { get; }
        public int RemainingDuration { get; }
        public FSharpValueOption<DateTime> ActualStart { get; }
        public FSharpValueOption<DateTime> ActualFinish { get; }
    }

    /// <summary>A relationship (XER TASKPRED). The lag is in working minutes.</summary>
    [Serializable]
    public sealed class Relationship
    {
        public Relationship(string predecessorId, string successorId, RelationshipType type, int lag)
        {
            PredecessorId = predecessorId;
            SuccessorId = successorId;
            Type = type;
            Lag = lag;
        }

        public string PredecessorId { get; }
        public string SuccessorId { get; }
        public RelationshipType Type { get; }
        public int Lag { get; }
    }

    /// <summary>One parsed project: one snapshot of the schedule at its data date.</summary>
    [Serializable]
    public sealed class Schedule
    {
        public Schedule(ProjectInfo project, DateTime plannedStart, Calendar[] calendars, WbsNode[] wbsNodes,
                        Activity[] activities, Relationship[] relationships, XerParser.AdvancedScheduleFeatureStats advancedFeatures)
        {
            Project = project;
            PlannedStart = plannedStart;
            Calendars = calendars;
            WbsNodes = wbsNodes;
            Activities = activities;
            Relationships = relationships;
            AdvancedFeatures = advancedFeatures;
        }

        public ProjectInfo Project { get; }
        public DateTime DataDate => Project.dataDate;
        /// <summary>PROJECT.plan_start_date.</summary>
        public DateTime PlannedStart { get; }
        public Calendar[] Calendars { get; }
        public WbsNode[] WbsNodes { get; }
        public Activity[] Activities { get; }
        public Relationship[] Relationships { get; }
        public XerParser.AdvancedScheduleFeatureStats AdvancedFeatures { get; }
    }
}
