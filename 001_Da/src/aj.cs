/*
 * Holds what changed between two snapshots as one serializable record: the snapshots before and
 * after, the structure change batches, and one array of events per kind of edit. Each constructor
 * parameter is stored once in a read-only property. Fields hands all sixteen values to
 * StructuralRecord, and the short-named properties return some of those same values under other
 * names.
 */
using System;

namespace Da
{
    /// <summary>
    /// The changes between two consecutive snapshots, as DelayCalculation.diffSnapshots finds
    /// them: the structure change batches and one array per kind of edit.
    /// </summary>
    [Serializable]
    public sealed class aj(
        int id,
        Types.adb before,
        Types.adb after,
        ScheduleStructure.abe[] structureChanges,
        CalendarEditedEvent[] calendarsEdited,
        ActivityStartedEvent[] activitiesStarted,
        ActivityFinishedEvent[] activitiesFinished,
        ActivityCalendarReassignedEvent[] calendarsReassigned,
        ActivityTypeChangedEvent[] activityTypesChanged,
        ConstraintChangedEvent[] constraintsChanged,
        ActualStartImproperlyChangedEvent[] actualStartsImproperlyChanged,
        ActualFinishImproperlyChangedEvent[] actualFinishesImproperlyChanged,
        ActivityWbsNodeChangedEvent[] activityWbsNodesChanged,
        ActivityNameChangedEvent[] activityNamesChanged,
        LagChangedEvent[] lagsChanged,
        WbsNodeNameChangedEvent[] wbsNodeNamesChanged) : StructuralRecord
    {
        /// <summary>
        /// Each property is set once from its constructor parameter and has no setter, so a record
        /// cannot be pointed at other values after construction.
        /// </summary>
        public int id { get; } = id;
        public Types.adb before { get; } = before;
        public Types.adb after { get; } = after;
        /// <summary>
        /// This array and every event array below are kept as passed, not copied. A caller that
        /// changes an element after construction changes this record's contents too.
        /// </summary>
        public ScheduleStructure.abe[] structureChanges { get; } = structureChanges;
        public CalendarEditedEvent[] calendarsEdited { get; } = calendarsEdited;
        public ActivityStartedEvent[] activitiesStarted { get; } = activitiesStarted;
        public ActivityFinishedEvent[] activitiesFinished { get; } = activitiesFinished;
        public ActivityCalendarReassignedEvent[] calendarsReassigned { get; } = calendarsReassigned;
        public ActivityTypeChangedEvent[] activityTypesChanged { get; } = activityTypesChanged;
        public ConstraintChangedEvent[] constraintsChanged { get; } = constraintsChanged;
        public ActualStartImproperlyChangedEvent[] actualStartsImproperlyChanged { get; } = actualStartsImproperlyChanged;
        public ActualFinishImproperlyChangedEvent[] actualFinishesImproperlyChanged { get; } = actualFinishesImproperlyChanged;
        public ActivityWbsNodeChangedEvent[] activityWbsNodesChanged { get; } = activityWbsNodesChanged;
        public ActivityNameChangedEvent[] activityNamesChanged { get; } = activityNamesChanged;
        public LagChangedEvent[] lagsChanged { get; } = lagsChanged;
        public WbsNodeNameChangedEvent[] wbsNodeNamesChanged { get; } = wbsNodeNamesChanged;

        /// <summary>
        /// Lists every stored value in the order of the constructor's parameters, for
        /// StructuralRecord to use. A property added to the record but not added here is left out
        /// of what StructuralRecord receives.
        /// </summary>
        protected override object[] Fields =>
        [
            id, before, after, structureChanges, calendarsEdited, activitiesStarted, activitiesFinished,
            calendarsReassigned, activityTypesChanged, constraintsChanged, actualStartsImproperlyChanged,
            actualFinishesImproperlyChanged, activityWbsNodesChanged, activityNamesChanged, lagsChanged,
            wbsNodeNamesChanged
        ];

        /// <summary>
        /// Each of these returns the property it names and stores nothing of its own. id,
        /// activitiesStarted and activitiesFinished have no such alias, so code reading them must
        /// use the full names.
        /// </summary>
        public Types.adb afn => before;
        public Types.adb afo => after;
        public ScheduleStructure.abe[] afp => structureChanges;
        public CalendarEditedEvent[] afq => calendarsEdited;
        public ActivityCalendarReassignedEvent[] aft => calendarsReassigned;
        public ActivityTypeChangedEvent[] afu => activityTypesChanged;
        public ConstraintChangedEvent[] afv => constraintsChanged;
        public ActualStartImproperlyChangedEvent[] afw => actualStartsImproperlyChanged;
        public ActualFinishImproperlyChangedEvent[] afx => actualFinishesImproperlyChanged;
        public ActivityWbsNodeChangedEvent[] afy => activityWbsNodesChanged;
        public ActivityNameChangedEvent[] afz => activityNamesChanged;
        public LagChangedEvent[] aga => lagsChanged;
        public WbsNodeNameChangedEvent[] agb => wbsNodeNamesChanged;
    }
}
