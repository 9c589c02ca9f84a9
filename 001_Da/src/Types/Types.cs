using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Primavera;
using UtilFs.Collections;

namespace Types
{
    /// <summary>
    /// What the running program hands to the long computations (the simulation of a dataset).
    /// </summary>
    public sealed class ApplicationContext
    {
    }

    /// <summary>The relationships of one activity: a run of consecutive relationship ids.</summary>
    [Serializable]
    public readonly struct RelsHandle
    {
        public RelsHandle(int firstRelId, int count)
        {
            this.firstRelId = firstRelId;
            this.count = count;
        }

        public int firstRelId { get; }
        public int count { get; }
    }

    /// <summary>A relationship of the unified network, between two global activity ids.</summary>
    [Serializable]
    public sealed class UnifiedRel
    {
        public UnifiedRel(int id, int predecessor, int successor, RelationshipType relType)
        {
            this.id = id;
            this.predecessor = predecessor;
            this.successor = successor;
            this.relType = relType;
        }

        public readonly int id;
        public readonly int predecessor;
        public readonly int successor;
        public readonly RelationshipType relType;

        // The names callers read these fields by.
        public int bxi => id;
        public int bxj => predecessor;
        public int bxk => successor;
        public RelationshipType bxl => relType;
    }

    /// <summary>The activities and relationships of all snapshots in one index space.</summary>
    [Serializable]
    public sealed class UnifiedNetwork
    {
        public UnifiedNetwork(TypedIndexArray<string> activityCodes, TypedIndexArray<string> activityNames,
                              TypedIndexArray<UnifiedRel> relationships)
        {
            this.activityCodes = activityCodes;
            this.activityNames = activityNames;
            this.relationships = relationships;
        }

        /// <summary>Activity code per global activity id; ids are numbered predecessors first.</summary>
        public readonly TypedIndexArray<string> activityCodes;
        /// <summary>Activity name per name id (an activity's name id can differ between snapshots).</summary>
        public readonly TypedIndexArray<string> activityNames;
        /// <summary>Relationships by id; the predecessors of one activity have consecutive ids, in
        /// the order of their successors' ids.</summary>
        public readonly TypedIndexArray<UnifiedRel> relationships;

        // The names callers read these fields by.
        public TypedIndexArray<string> bxu => activityCodes;
        public TypedIndexArray<string> bxw => activityNames;
        public TypedIndexArray<UnifiedRel> bxo => relationships;
    }

    /// <summary>A calendar of the unified schedule (all versions of one calendar).</summary>
    [Serializable]
    public sealed class UnifiedCalendar
    {
        public UnifiedCalendar(string name)
        {
            this.name = name;
        }

        public readonly string name;

        // The names callers read these fields by.
        public string bws => name;
    }

    /// <summary>
    /// One version of a calendar: the calendar as one or more snapshots have it. Equal versions
    /// mean an unchanged calendar.
    /// </summary>
    [Serializable]
    public sealed class UnifiedCalendarVersion : IEquatable<UnifiedCalendarVersion>, IStructuralEquatable
    {
        public UnifiedCalendarVersion(int versionIdx, int processedCalendarIdx, string name, Calendars.ConversionFactors conversionFactors)
        {
            this.versionIdx = versionIdx;
            this.processedCalendarIdx = processedCalendarIdx;
            this.name = name;
            this.conversionFactors = conversionFactors;
        }

        /// <summary>Index of this version in the schedule's calendar versions (and calendar views).</summary>
        public readonly int versionIdx;
        /// <summary>Index of this version's processed calendar in the schedule's newCalendars.</summary>
        public readonly int processedCalendarIdx;
        public readonly string name;
        public readonly Calendars.ConversionFactors conversionFactors;

        // The names callers read these fields by.
        public int bwk => versionIdx;
        public int bwm => processedCalendarIdx;
        public string bwn => name;
        public Calendars.ConversionFactors workingTimeCalendar => conversionFactors;

        public bool Equals(UnifiedCalendarVersion other) =>
            other != null && versionIdx == other.versionIdx && processedCalendarIdx == other.processedCalendarIdx
            && name == other.name && Equals(conversionFactors, other.conversionFactors);
        public override bool Equals(object obj) => Equals(obj as UnifiedCalendarVersion);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as UnifiedCalendarVersion);
        public override int GetHashCode() => HashCode.Combine(versionIdx, processedCalendarIdx, name, conversionFactors);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    /// <summary>
    /// The calendars of the unified schedule: the calendars, all their versions and one processed
    /// calendar per version.
    /// </summary>
    [Serializable]
    public sealed class UnifiedCalendars<TCalendar>
    {
        public UnifiedCalendars(TypedIndexArray<UnifiedCalendar> calendars, TypedIndexArray<UnifiedCalendarVersion> calendarVersions, TypedIndexArray<TCalendar> newCalendars)
        {
            this.calendars = calendars;
            this.calendarVersions = calendarVersions;
            this.newCalendars = newCalendars;
        }

        public readonly TypedIndexArray<UnifiedCalendar> calendars;
        public readonly TypedIndexArray<UnifiedCalendarVersion> calendarVersions;
        /// <summary>The processed calendar of each version, indexed by UnifiedCalendarVersion.processedCalendarIdx.</summary>
        public readonly TypedIndexArray<TCalendar> newCalendars;

        // The names callers read these fields by.
        public TypedIndexArray<UnifiedCalendar> bwu => calendars;
        public TypedIndexArray<UnifiedCalendarVersion> versions => calendarVersions;
        public TypedIndexArray<UnifiedCalendarVersion> bwv => calendarVersions;
        public TypedIndexArray<TCalendar> bww => newCalendars;
    }

    /// <summary>A node of the unified WBS; the root has no parent.</summary>
    [Serializable]
    public sealed class UnifiedWbsNode
    {
        public UnifiedWbsNode(int id, string code, string name, UnifiedWbsNode parent)
        {
            Id = id;
            this.code = code;
            Name = name;
            Parent = parent;
            Depth = parent == null ? 0 : parent.Depth + 1;
        }

        public int Id { get; }
        public readonly string code;
        public string Name { get; }
        /// <summary>The parent node, null for the root.</summary>
        public UnifiedWbsNode Parent { get; }
        /// <summary>0 for the root.</summary>
        public int Depth { get; }

        // The names callers read these fields by.
        public int bxa => Id;
        public string bwy => Name;
    }

    /// <summary>
    /// The WBS of the unified schedule: its nodes and the WBS node names by name id. A node stands
    /// for one path of WBS codes below the project node; the root, node 0, is the project node of
    /// every snapshot, and each node is named as in the last snapshot that has it.
    /// </summary>
    [Serializable]
    public sealed class UnifiedWbs
    {
        public UnifiedWbs(TypedIndexArray<UnifiedWbsNode> nodes, TypedIndexArray<string> names, UnifiedWbsNode wbsRoot)
        {
            this.nodes = nodes;
            this.names = names;
            WbsRoot = wbsRoot;
        }

        public readonly TypedIndexArray<UnifiedWbsNode> nodes;
        public readonly TypedIndexArray<string> names;
        public UnifiedWbsNode WbsRoot { get; }

        // The name callers read these fields by.
        public TypedIndexArray<UnifiedWbsNode> bxd => nodes;
    }

    /// <summary>Lookups between the ways the unified relationships are stored.</summary>
    [Serializable]
    public sealed class UnifiedSourceData
    {
        public UnifiedSourceData(TypedIndexArray<int> predRelIdForRelId)
        {
            this.predRelIdForRelId = predRelIdForRelId;
        }

        /// <summary>For each relationship id, its position in ScheduleInputs.predRelationships.</summary>
        public readonly TypedIndexArray<int> predRelIdForRelId;
    }

    /// <summary>
    /// The network, calendars and WBS of all snapshots of one schedule in one index space. Times
    /// are minutes after plannedStart, the base date. A unified schedule is equal only to itself.
    /// </summary>
    [Serializable]
    public sealed class UnifiedSchedule<TCalendar> : IEquatable<UnifiedSchedule<TCalendar>>, IStructuralEquatable
    {
        public UnifiedSchedule(DateTime plannedStart, UnifiedNetwork network, UnifiedCalendars<TCalendar> calendarSource, UnifiedWbs wbs, UnifiedSourceData sourceData)
        {
            this.plannedStart = plannedStart;
            this.network = network;
            this.calendarSource = calendarSource;
            this.wbs = wbs;
            this.sourceData = sourceData;
        }

        public readonly DateTime plannedStart;
        public readonly UnifiedNetwork network;
        public readonly UnifiedCalendars<TCalendar> calendarSource;
        public readonly UnifiedWbs wbs;
        public readonly UnifiedSourceData sourceData;

        // The names callers read these fields by.
        public DateTime bxz => plannedStart;
        public UnifiedNetwork bya => network;
        public UnifiedCalendars<TCalendar> byb => calendarSource;
        public UnifiedCalendars<TCalendar> calendars => calendarSource;
        public UnifiedWbs byc => wbs;
        public UnifiedWbs projmgr => wbs;

        public bool Equals(UnifiedSchedule<TCalendar> other) => ReferenceEquals(this, other);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public bool Equals(object obj, IEqualityComparer comp) => ReferenceEquals(this, obj);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public int GetHashCode(IEqualityComparer comp) => RuntimeHelpers.GetHashCode(this);
    }

    public static class UnifiedSchedule
    {
        /// <summary>A schedule with no activities, calendars or WBS nodes.</summary>
        public static UnifiedSchedule<TCalendar> empty<TCalendar>()
        {
            var root = new UnifiedWbsNode(0, "", "", null);
            return new UnifiedSchedule<TCalendar>(
                DateTime.MinValue,
                new UnifiedNetwork(TypedIndexArray<string>.Empty, TypedIndexArray<string>.Empty, TypedIndexArray<UnifiedRel>.Empty),
                new UnifiedCalendars<TCalendar>(TypedIndexArray<UnifiedCalendar>.Empty, TypedIndexArray<UnifiedCalendarVersion>.Empty, TypedIndexArray<TCalendar>.Empty),
                new UnifiedWbs(new TypedIndexArray<UnifiedWbsNode>(new[] { root }), new TypedIndexArray<string>(new[] { "" }), root),
                new UnifiedSourceData(TypedIndexArray<int>.Empty));
        }
    }

    /// <summary>
    /// One snapshot in the unified index space (the schedule summary, or compressed snapshot): per
    /// WBS node, calendar, activity and relationship of the unified schedule, the value this
    /// snapshot has. Times are minutes after the base date; int.MaxValue means no date.
    /// </summary>
    [Serializable]
    public sealed class adb
    {
        public adb(int snapshotIdx, int dataDate,
                   TypedIndexArray<bool> wbsNodeExists, TypedIndexArray<int> wbsNodeNames,
                   TypedIndexArray<UnifiedCalendarVersion> calendarVersions,
                   TypedIndexArray<bool> activityExists, TypedIndexArray<int> activityCalendars,
                   TypedIndexArray<ActivityType> activityTypes, TypedIndexArray<ActivityConstraint> activityConstraints,
                   TypedIndexArray<int> forecastDurations, TypedIndexArray<int> remainingDurs,
                   TypedIndexArray<int> actualStarts, TypedIndexArray<int> actualFinishes,
                   TypedIndexArray<int> activityWbsNodes, TypedIndexArray<int> activityNames,
                   TypedIndexArray<bool> relationshipExists, TypedIndexArray<int> lags)
        {
            this.snapshotIdx = snapshotIdx;
            this.dataDate = dataDate;
            this.wbsNodeExists = wbsNodeExists;
            this.wbsNodeNames = wbsNodeNames;
            this.calendarVersions = calendarVersions;
            this.activityExists = activityExists;
            this.activityCalendars = activityCalendars;
            this.activityTypes = activityTypes;
            this.activityConstraints = activityConstraints;
            this.forecastDurations = forecastDurations;
            this.remainingDurs = remainingDurs;
            this.actualStarts = actualStarts;
            this.actualFinishes = actualFinishes;
            this.activityWbsNodes = activityWbsNodes;
            this.activityNames = activityNames;
            this.relationshipExists = relationshipExists;
            this.lags = lags;
        }

        /// <summary>Index of the snapshot (also of its structure).</summary>
        public readonly int snapshotIdx;
        public readonly int dataDate;
        public readonly TypedIndexArray<bool> wbsNodeExists;
        /// <summary>Name id per WBS node.</summary>
        public readonly TypedIndexArray<int> wbsNodeNames;
        /// <summary>The version each calendar has in this snapshot; a calendar the snapshot lacks
        /// keeps the previous snapshot's version (its first version before it appears).</summary>
        public readonly TypedIndexArray<UnifiedCalendarVersion> calendarVersions;
        public readonly TypedIndexArray<bool> activityExists;
        public readonly TypedIndexArray<int> activityCalendars;
        public readonly TypedIndexArray<ActivityType> activityTypes;
        public readonly TypedIndexArray<ActivityConstraint> activityConstraints;
        /// <summary>Remaining duration per activity as a forecast that may be customised.</summary>
        public readonly TypedIndexArray<int> forecastDurations;
        /// <summary>Remaining duration per activity as loaded.</summary>
        public readonly TypedIndexArray<int> remainingDurs;
        public readonly TypedIndexArray<int> actualStarts;
        public readonly TypedIndexArray<int> actualFinishes;
        public readonly TypedIndexArray<int> activityWbsNodes;
        /// <summary>Name id per activity.</summary>
        public readonly TypedIndexArray<int> activityNames;
        public readonly TypedIndexArray<bool> relationshipExists;
        public readonly TypedIndexArray<int> lags;

        // The names callers read these fields by.
        public int byd => snapshotIdx;
        public int bye => dataDate;
        public TypedIndexArray<bool> byf => wbsNodeExists;
        public TypedIndexArray<int> byg => wbsNodeNames;
        public TypedIndexArray<UnifiedCalendarVersion> byh => calendarVersions;
        public TypedIndexArray<bool> byi => activityExists;
        public TypedIndexArray<int> byj => activityCalendars;
        public TypedIndexArray<ActivityType> byk => activityTypes;
        public TypedIndexArray<ActivityConstraint> byl => activityConstraints;
        public TypedIndexArray<int> bym => forecastDurations;
        public TypedIndexArray<int> byn => remainingDurs;
        public TypedIndexArray<int> byo => actualStarts;
        public TypedIndexArray<int> byp => actualFinishes;
        public TypedIndexArray<int> byq => activityWbsNodes;
        public TypedIndexArray<int> byr => activityNames;
        public TypedIndexArray<bool> byt => relationshipExists;
        public TypedIndexArray<int> byu => lags;
    }

    /// <summary>Where an activity stands at the data date.</summary>
    public enum ActivityStatus
    {
        Unstarted = 0,
        InProgress = 1,
        Complete = 2,
    }

    /// <summary>
    /// The scheduling data of one activity. A class: code edits an element through a copy of the
    /// reference and expects the array to see it. Times are minutes after the base date;
    /// int.MaxValue means no date.
    /// </summary>
    [Serializable]
    public sealed class ActivityParameters
    {
        /// <summary>Index of the activity in the snapshot arrays; -1 while the activity is not in the schedule.</summary>
        public int activityIdInSourceData;
        public int calendarId;
        /// <summary>The activity type (Primavera.ActivityType) in the low three bits, the predecessor offset above.</summary>
        public int predsOffset_activityType;
        /// <summary>The packed constraint: (minutes &lt;&lt; 3) + kind, kind 5 for as late as possible.</summary>
        public int activityConstraint;
        public int remainingDuration;
        public int actualStart = int.MaxValue;
        public int actualFinish = int.MaxValue;

        // The names callers read these fields by.
        public int activityId => activityIdInSourceData;
        public int calendarIdx { get => calendarId; set => calendarId = value; }
        public int bitFlags => activityConstraint;
        /// <summary>Status bits: 128 while the activity is in the schedule (a source index), 64 once it has finished.</summary>
        public int flags => (activityIdInSourceData >= 0 ? 128 : 0) | (actualFinish < int.MaxValue ? 64 : 0);
        public int bun => calendarId;
        public int buo => predsOffset_activityType;
        public int bur => remainingDuration;
        public int bus => actualStart;
        public int but => actualFinish;
    }

    /// <summary>
    /// The scheduling data of one relationship, packed in one word: from the top bit down, exists,
    /// ignored, has lag (bit 29), unused, is final, the relationship type and the id.
    /// </summary>
    [Serializable]
    public struct RelationshipParameters
    {
        public int exists_ignored_hasLag_unused_isFinal_relType_id;

        // The names callers read these fields by.
        public int buu => exists_ignored_hasLag_unused_isFinal_relType_id;
        public int RelSloppyBit_RestOfBits => exists_ignored_hasLag_unused_isFinal_relType_id;
    }

    /// <summary>
    /// The inputs of the scheduling engine for one schedule state. Mutable: the simulation replays
    /// changes and progress on it in place.
    /// </summary>
    [Serializable]
    public sealed class ScheduleInputs<TCalendar>
    {
        public int dataDate;
        /// <summary>Index of the current structure of the network.</summary>
        public int currentStructure;
        public TypedIndexArray<ActivityParameters> activities;
        /// <summary>Name id per activity.</summary>
        public TypedIndexArray<int> activityNames;
        /// <summary>WBS node per activity.</summary>
        public TypedIndexArray<int> activityToWbs;
        /// <summary>Name id per WBS node.</summary>
        public TypedIndexArray<int> wbsNodeNames;
        /// <summary>The processed calendar per calendar id.</summary>
        public TypedIndexArray<TCalendar> processedCalendars;
        /// <summary>The calendar version per calendar id.</summary>
        public TypedIndexArray<UnifiedCalendarVersion> calendars;
        public TypedIndexArray<ActivityConstraint> constraints;
        /// <summary>Relationships by id.</summary>
        public TypedIndexArray<RelationshipParameters> relationships;
        /// <summary>The same relationships stored a second time, in predecessor order.</summary>
        public RelationshipParameters[] predRelationships;
        /// <summary>The predecessor, successor and type of each relationship id.</summary>
        public TypedIndexArray<UnifiedRel> relationshipEnds;
        public TypedIndexArray<int> lags;
        public TypedIndexArray<int> remainingLags;
        /// <summary>The current structure's activities in reversed topological order (the engine orders the activities itself).</summary>
        public TypedIndexArray<int> topoSortedActivityIds;
        /// <summary>Critical and near-critical activities, ordered by position in the current structure.</summary>
        public List<int> critAndNearCriticalActivities;

        // The names callers read these fields by.
        public int structure { get => currentStructure; set => currentStructure = value; }
        public int scheduleIdx => currentStructure;
        public TypedIndexArray<UnifiedCalendarVersion> calendarVersions => calendars;
        public TypedIndexArray<ActivityConstraint> ActivityConstraints => constraints;
        public TypedIndexArray<int> wbsNameIdx => wbsNodeNames;
        public TypedIndexArray<ActivityParameters> byw => activities;
        public TypedIndexArray<int> byx => activityNames;
        public TypedIndexArray<int> byy => activityToWbs;
        public TypedIndexArray<TCalendar> bza => processedCalendars;
        public TypedIndexArray<UnifiedCalendarVersion> bzb => calendars;
        public TypedIndexArray<int> bzf => remainingLags;
        public TypedIndexArray<int> bzg => wbsNodeNames;
        public List<int> bzj => critAndNearCriticalActivities;
    }

    /// <summary>Working memory of the scheduling engine, reused between runs.</summary>
    [Serializable]
    public sealed class ScheduleCalculationBuffers
    {
        public ScheduleCalculationBuffers(int numActivities, int numRelationships)
        {
            this.numActivities = numActivities;
            this.numRelationships = numRelationships;
            predOffsets = new int[numActivities + 1];
            predRelIds = new int[numRelationships];
            succOffsets = new int[numActivities + 1];
            succRelIds = new int[numRelationships];
            order = new int[numActivities];
            pendingPreds = new int[numActivities];
            earlyStarts = new int[numActivities];
            earlyFinishes = new int[numActivities];
            lateStarts = new long[numActivities];
            lateFinishes = new long[numActivities];
            startsMove = new bool[numActivities];
            finishesMove = new bool[numActivities];
        }

        public readonly int numActivities;
        public readonly int numRelationships;
        /// <summary>Whether the relationship lists below have been filled from the inputs.</summary>
        public bool relationshipListsFilled;
        /// <summary>The relationship ids into each activity: predRelIds[predOffsets[a] .. predOffsets[a + 1]).</summary>
        public readonly int[] predOffsets;
        public readonly int[] predRelIds;
        /// <summary>The relationship ids out of each activity: succRelIds[succOffsets[a] .. succOffsets[a + 1]).</summary>
        public readonly int[] succOffsets;
        public readonly int[] succRelIds;
        /// <summary>The activities of the last pass in topological order; orderLength of them are in the schedule.</summary>
        public readonly int[] order;
        public int orderLength;
        public readonly int[] pendingPreds;
        /// <summary>Remaining early start and finish of each activity in working minutes of its calendar.</summary>
        public readonly int[] earlyStarts;
        public readonly int[] earlyFinishes;
        /// <summary>Late start and finish in working minutes of the activity's calendar; long.MaxValue when the target does not bound them.</summary>
        public readonly long[] lateStarts;
        public readonly long[] lateFinishes;
        /// <summary>Whether the remaining start and finish of each activity move with the data date just after it.</summary>
        public readonly bool[] startsMove;
        public readonly bool[] finishesMove;
    }

    /// <summary>
    /// What a forward pass computes. Times are minutes after the base date; completed activities
    /// keep their actual dates, and activities not in the schedule count as complete at minute 0.
    /// </summary>
    [Serializable]
    public sealed class ScheduleCalculationForwardPassOutput
    {
        public ScheduleCalculationForwardPassOutput(int numActivities)
        {
            activityStatuses = new TypedIndexArray<ActivityStatus>(new ActivityStatus[numActivities]);
            remainingEarlyStarts = new TypedIndexArray<int>(new int[numActivities]);
            remainingEarlyFinishes = new TypedIndexArray<int>(new int[numActivities]);
        }

        public readonly TypedIndexArray<ActivityStatus> activityStatuses;
        public readonly TypedIndexArray<int> remainingEarlyStarts;
        public readonly TypedIndexArray<int> remainingEarlyFinishes;
        public int projectFinish;

        // The names callers read these fields by.
        public TypedIndexArray<ActivityStatus> bvc => activityStatuses;
        public TypedIndexArray<int> bvi => remainingEarlyStarts;
        public TypedIndexArray<int> bvj => remainingEarlyFinishes;
        public int bvl => projectFinish;
    }

    /// <summary>
    /// What a backward pass computes: total floats in working minutes of each activity's calendar
    /// (int.MaxValue where the target does not bound the activity, and for completed activities)
    /// and criticality (float zero or below).
    /// </summary>
    [Serializable]
    public sealed class ScheduleCalculationBackwardPassOutput
    {
        public ScheduleCalculationBackwardPassOutput(int numActivities)
        {
            startTotalFloats = new TypedIndexArray<int>(new int[numActivities]);
            finishTotalFloats = new TypedIndexArray<int>(new int[numActivities]);
            isStartCritical = new TypedIndexArray<bool>(new bool[numActivities]);
            isFinishCritical = new TypedIndexArray<bool>(new bool[numActivities]);
        }

        public readonly TypedIndexArray<int> startTotalFloats;
        public readonly TypedIndexArray<int> finishTotalFloats;
        public readonly TypedIndexArray<bool> isStartCritical;
        public readonly TypedIndexArray<bool> isFinishCritical;

        // The names callers read these fields by.
        public TypedIndexArray<int> bvo => startTotalFloats;
        public TypedIndexArray<int> bvp => finishTotalFloats;
        public TypedIndexArray<bool> bvv => isStartCritical;
        public TypedIndexArray<bool> bvw => isFinishCritical;
    }

    /// <summary>Everything one engine run fills in.</summary>
    [Serializable]
    public sealed class ScheduleCalculationOutputs
    {
        public ScheduleCalculationOutputs(ScheduleCalculationBuffers earlyStartSchedule, ScheduleCalculationForwardPassOutput earlyFinishSchedule,
                                          ScheduleCalculationBackwardPassOutput backwardPassSchedule, HashSet<int> criticalSet)
        {
            this.earlyStartSchedule = earlyStartSchedule;
            this.earlyFinishSchedule = earlyFinishSchedule;
            this.backwardPassSchedule = backwardPassSchedule;
            this.criticalSet = criticalSet;
        }

        public readonly ScheduleCalculationBuffers earlyStartSchedule;
        public readonly ScheduleCalculationForwardPassOutput earlyFinishSchedule;
        public readonly ScheduleCalculationBackwardPassOutput backwardPassSchedule;
        /// <summary>Ids of the relationships on the critical path.</summary>
        public readonly HashSet<int> criticalSet;

        // The names callers read these fields by.
        public ScheduleCalculationBuffers bwg => earlyStartSchedule;
        public ScheduleCalculationForwardPassOutput bwh => earlyFinishSchedule;
    }

    /// <summary>An activity as the activity list shows it.</summary>
    [Serializable]
    public sealed class GlobalActivityView : IEquatable<GlobalActivityView>, IStructuralEquatable
    {
        public GlobalActivityView(FSharpValueOption<int> id, string code, string name, Da.Shared.Color color)
        {
            this.id = id;
            this.code = code;
            this.name = name;
            this.color = color;
        }

        /// <summary>The global activity id; none for the "no activity" entry.</summary>
        public readonly FSharpValueOption<int> id;
        public readonly string code;
        public readonly string name;
        public readonly Da.Shared.Color color;

        public bool Equals(GlobalActivityView other) =>
            other != null && id.Equals(other.id) && code == other.code && name == other.name
            && EqualityComparer<Da.Shared.Color>.Default.Equals(color, other.color);
        public override bool Equals(object obj) => Equals(obj as GlobalActivityView);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as GlobalActivityView);
        public override int GetHashCode() => HashCode.Combine(id, code, name, color);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    /// <summary>A calendar version as the legend shows it, with its colour.</summary>
    [Serializable]
    public sealed class CalendarView : IEquatable<CalendarView>, IStructuralEquatable
    {
        public CalendarView(UnifiedCalendarVersion calendarVersion, Da.Shared.Color color)
        {
            this.calendarVersion = calendarVersion;
            this.color = color;
        }

        public readonly UnifiedCalendarVersion calendarVersion;
        public readonly Da.Shared.Color color;

        // The names callers read these fields by.
        public UnifiedCalendarVersion bzk => calendarVersion;
        public Da.Shared.Color bzl => color;

        public bool Equals(CalendarView other) =>
            other != null && Equals(calendarVersion, other.calendarVersion)
            && EqualityComparer<Da.Shared.Color>.Default.Equals(color, other.color);
        public override bool Equals(object obj) => Equals(obj as CalendarView);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as CalendarView);
        public override int GetHashCode() => HashCode.Combine(calendarVersion, color);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }
}
