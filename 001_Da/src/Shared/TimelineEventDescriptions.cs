using System;

namespace Da.Shared
{
    /// <summary>
    /// What the details panel says about a selected timeline node; each kind of node or edit has
    /// its own description. The common tail is the name of the project target (proj), the net
    /// shift of the target finish in minutes (net) and that shift as a duration text (netText).
    /// </summary>
    public interface ITimelineEventDescription
    {
    }

    [Serializable]
    public sealed record ScheduleEditGroupDescription(int numTimelineEventDescendents, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record StructureChangedDescription(bool isInversion, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record CalendarEditedDescription(string fromVersionName, string toVersionName, int activityCount, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record CalendarReassignedDescription(string fromCalendar, string toCalendar, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record ActivityTypeChangedDescription(Color activityColor, bool fromIsTask, string fromLabel, bool toIsTask, string toLabel, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record ConstraintChangedDescription(bool fromIsNotAsap, string fromText, bool toIsNotAsap, string toText, string proj, int net, string netText) : ITimelineEventDescription;

    /// <summary>An actual start (isStart) or finish that changed after it was recorded.</summary>
    [Serializable]
    public sealed record ActualDateImproperlyChangedDescription(bool isStart, DateTime? from, DateTime? to, DateTime periodStart, bool alsoAdjustedOther, string setRemDurText, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record ForecastDurationChangedDescription(bool isOriginal, string periodStart, string periodFinish, string fromDuration, string toDuration, int deltaDuration, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record ActivityWbsNodeChangedDescription(string fromCode, string fromName, string toCode, string toName, string proj) : ITimelineEventDescription;

    [Serializable]
    public sealed record NameChangedDescription(string fromName, string toName, string proj) : ITimelineEventDescription;

    [Serializable]
    public sealed record LagChangedDescription(bool fromNonZero, string fromLag, bool toNonZero, string toLag, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record WbsNodeNameChangedDescription(string wbsCode, string fromName, string toName, string proj) : ITimelineEventDescription;

    /// <summary>Progress in one update period: how many activities moved, pushed and pulled the target.</summary>
    [Serializable]
    public sealed record ProgressDescription(int period, int activityCount, int activitiesPushed, int activitiesPulled, int push, int pull, int netShift, string proj, int net, string netText) : ITimelineEventDescription;

    [Serializable]
    public sealed record PeriodDescription(DateTime periodStartDate, DateTime periodFinishDate, string proj, int net, string netText) : ITimelineEventDescription;
}
