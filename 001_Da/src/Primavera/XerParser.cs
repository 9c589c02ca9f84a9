/*
 * Turns an XER file into lists of ProjectInfo and into Schedule snapshots. readTables reads the
 * file once and keeps only the named tables as Rows indexed by field name, and readSchedule
 * filters those rows by project id into calendars, WBS nodes, activities and relationships. A
 * fault in the file is raised as an XerFormatException carrying the file line, and attempt, behind
 * both public entry points, turns it or an IO failure into a ParseScheduleError result. Options
 * decides whether an unknown code fails the parse or drops the record, and how much of each
 * calendar's clndr_data the recursive CalendarNode reader decodes. Activities are read before
 * relationships because their kept and skipped ids decide which relationships are kept, dropped or
 * counted as external.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;

namespace Primavera
{
    /// <summary>
    /// Reads Primavera P6 XER files: tab-separated lines, `%T` a table name, `%F` its field names,
    /// `%R` one row, `%E` the end.
    /// </summary>
    public static class XerParser
    {
        /// <summary>How much of the CALENDAR table's clndr_data is read.</summary>
        public enum CalendarMode
        {
            /// <summary>Only the hours per day of each calendar.</summary>
            HoursPerDayOnly = 0,
            /// <summary>The working periods of the week and the exceptions as well.</summary>
            FullCalendarData = 1,
        }

        /// <summary>Parse options.</summary>
        [Serializable]
        public sealed class Options
        {
            public Options(bool strict, CalendarMode calendarMode)
            {
                // Both values are fixed at construction; every read below consults them, so one
                // Options instance gives the same behaviour for all projects parsed with it.
                this.strict = strict;
                this.calendarMode = calendarMode;
            }

            /// <summary>
            /// When set, an unknown task type, relationship type or constraint type fails the
            /// parse; otherwise the activity (with its relationships) or the relationship is
            /// skipped and the constraint ignored.
            /// </summary>
            public bool strict { get; }
            /// <summary>
            /// With HoursPerDayOnly, readCalendar returns before clndr_data is touched, so a
            /// malformed calendar tree cannot fail the parse in that mode.
            /// </summary>
            public CalendarMode calendarMode { get; }
        }

        /// <summary>Why a project could not be parsed: the line of the file and what was wrong there.</summary>
        [Serializable]
        public sealed class ParseScheduleError : IEquatable<ParseScheduleError>, IStructuralEquatable
        {
            public ParseScheduleError(int line, string message)
            {
                this.line = line;
                this.message = message;
            }

            /// <summary>1-based line of the file, 0 when the error concerns the file as a whole.</summary>
            public int line { get; }
            public string message { get; }

            public bool Equals(ParseScheduleError other) => other != null && line == other.line && message == other.message;
            public override bool Equals(object obj) => Equals(obj as ParseScheduleError);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ParseScheduleError);
            public override int GetHashCode() => HashCode.Combine(line, message);
            public int GetHashCode(IEqualityComparer comp) => GetHashCode();
            public override string ToString() => line > 0 ? $"line {line}: {message}" : message;
        }

        /// <summary>
        /// How often a project uses scheduling features the engine does not model; a project with
        /// any of them is refused rather than analysed wrongly.
        /// </summary>
        [Serializable]
        public sealed class AdvancedScheduleFeatureStats : IEquatable<AdvancedScheduleFeatureStats>, IStructuralEquatable
        {
            public AdvancedScheduleFeatureStats(int externalRelationships, int expectedFinishDates, int resourceLevelledActivities)
            {
                this.externalRelationships = externalRelationships;
                this.expectedFinishDates = expectedFinishDates;
                this.resourceLevelledActivities = resourceLevelledActivities;
            }

            /// <summary>Relationships to activities of other projects.</summary>
            public int externalRelationships { get; }
            /// <summary>Activities with an expected finish date.</summary>
            public int expectedFinishDates { get; }
            /// <summary>Activities whose dates come from resource levelling.</summary>
            public int resourceLevelledActivities { get; }

            /// <summary>
            /// True as soon as any one count is positive; for example 0 external relationships, 0
            /// expected finishes and 1 levelled activity still gives true.
            /// </summary>
            public bool usesAny => externalRelationships > 0 || expectedFinishDates > 0 || resourceLevelledActivities > 0;

            public bool Equals(AdvancedScheduleFeatureStats other) =>
                other != null && externalRelationships == other.externalRelationships
                && expectedFinishDates == other.expectedFinishDates
                && resourceLevelledActivities == other.resourceLevelledActivities;
            public override bool Equals(object obj) => Equals(obj as AdvancedScheduleFeatureStats);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as AdvancedScheduleFeatureStats);
            public override int GetHashCode() => HashCode.Combine(externalRelationships, expectedFinishDates, resourceLevelledActivities);
            public int GetHashCode(IEqualityComparer comp) => GetHashCode();
            /// <summary>
            /// The text lists all three counts, zeros included.
            /// </summary>
            public override string ToString() =>
                $"{externalRelationships} external relationships, {expectedFinishDates} expected finish dates, {resourceLevelledActivities} levelled activities";
        }

        /// <summary>Lists the projects of an XER file (its PROJECT table).</summary>
        public static FSharpResult<ProjectInfo[], ParseScheduleError> readProjectInfos(string filePath) =>
            attempt(() => table(readTables(filePath, "PROJECT"), "PROJECT").Rows
                .Select(row => new ProjectInfo(filePath, row.Get("proj_id"), row.Get("proj_short_name"), row.GetDate("last_recalc_date")))
                .ToArray());

        /// <summary>
        /// Parses one project of an XER file into a schedule; the schedule counts the advanced
        /// features it uses in AdvancedFeatures.
        /// </summary>
        public static FSharpResult<Schedule, ParseScheduleError> parseSchedule(Options options, ProjectInfo project) =>
            attempt(() => readSchedule(options, project));

        /// <summary>A fault of the file, or a file that cannot be read, becomes the error.</summary>
        private static FSharpResult<T, ParseScheduleError> attempt<T>(Func<T> read)
        {
            try
            {
                // read() runs inside the try, so every XerFormatException thrown while reading
                // tables or building the result is caught here.
                return FSharpResult<T, ParseScheduleError>.NewOk(read());
            }
            catch (XerFormatException e)
            {
                // The exception's Line becomes the error line, so a maintainer throwing
                // XerFormatException must pass the line of the offending row or table.
                return FSharpResult<T, ParseScheduleError>.NewError(new ParseScheduleError(e.Line, e.Message));
            }
            catch (IOException e)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException and
                // land here too; any other exception type is not caught and leaves the public
                // methods as an exception.
                return FSharpResult<T, ParseScheduleError>.NewError(new ParseScheduleError(0, e.Message));
            }
        }

        private static Schedule readSchedule(Options options, ProjectInfo project)
        {
            // The file is read again for each parse, so a file that changed since readProjectInfos
            // is read as it is now.
            Dictionary<string, Table> tables = readTables(project.filePath, "PROJECT", "CALENDAR", "PROJWBS", "TASK", "TASKPRED");
            string projectId = project.projectId;
            // The project row is found by proj_id only; the ProjectInfo's other fields are not
            // compared with the file.
            Row projectRow = table(tables, "PROJECT").Rows.FirstOrDefault(row => row.Get("proj_id") == projectId)
                ?? throw new XerFormatException(0, $"project {projectId} is not in the file");

            // Global calendars have no project.
            Calendar[] calendars = table(tables, "CALENDAR").Rows
                .Where(row => row.GetOptional("proj_id") == "" || row.GetOptional("proj_id") == projectId)
                .Select(row => readCalendar(options, row))
                .ToArray();

            // A node becomes a root when it is flagged as the project node or has an empty parent
            // id, so a project node whose parent_wbs_id is set still ends up with no parent.
            WbsNode[] wbsNodes = table(tables, "PROJWBS").Rows
                .Where(row => row.Get("proj_id") == projectId)
                .Select(row => new WbsNode(row.Get("wbs_id"),
                    row.Get("proj_node_flag") == "Y" || row.Get("parent_wbs_id") == "" ? FSharpValueOption<string>.ValueNone : FSharpValueOption<string>.NewValueSome(row.Get("parent_wbs_id")),
                    row.Get("wbs_short_name"), row.Get("wbs_name")))
                .ToArray();

            var activities = new List<Activity>();
            // Ids of activities dropped for an unknown task type; the relationship loop uses them
            // to drop, rather than count as external, the relationships that touch those
            // activities.
            var skipped = new HashSet<string>();
            int expectedFinishDates = 0;
            int resourceLevelledActivities = 0;
            // A missing field reads as empty, which is not "N", so a PROJECT table without
            // sched_use_expect_end_flag counts expected finish dates as in use.
            bool usesExpectedFinish = projectRow.GetOptional("sched_use_expect_end_flag") != "N";
            foreach (Row row in table(tables, "TASK").Rows.Where(row => row.Get("proj_id") == projectId))
            {
                FSharpValueOption<ActivityType> type = readActivityType(options, row);
                if (type.IsNone)
                {
                    // Only reachable when not strict; with strict, readActivityType has already
                    // thrown.
                    skipped.Add(row.Get("task_id"));
                    continue;
                }
                FSharpValueOption<DateTime> actualStart = row.GetOptionalDate("act_start_date");
                // Each activity's constraint and remaining duration are parsed here, so a bad
                // cstr_date or remain_drtn_hr_cnt fails the whole schedule at that row's line.
                activities.Add(new Activity(row.Get("task_id"), row.Get("task_code"), row.Get("task_name"), row.Get("wbs_id"), row.Get("clndr_id"),
                    type.Value, readConstraint(options, row), hoursToMinutes(row, "remain_drtn_hr_cnt"),
                    actualStart, row.GetOptionalDate("act_end_date")));
                // Only activities that have an expected finish and no actual finish are counted; a
                // finished activity's expected finish date is ignored.
                if (usesExpectedFinish && row.GetOptional("expect_end_date") != "" && row.GetOptional("act_end_date") == "")
                {
                    expectedFinishDates++;
                }
                // A leveller puts the remaining early start of an activity not yet started after
                // its early start.
                FSharpValueOption<DateTime> remainingEarlyStart = row.GetOptionalDate("restart_date");
                FSharpValueOption<DateTime> earlyStart = row.GetOptionalDate("early_start_date");
                // All three conditions must hold: for example an unstarted activity with
                // restart_date one day after early_start_date counts, while a started one, or one
                // missing either date, never does.
                if (actualStart.IsNone && remainingEarlyStart.IsSome && earlyStart.IsSome && remainingEarlyStart.Value > earlyStart.Value)
                {
                    resourceLevelledActivities++;
                }
            }

            // A relationship with one end outside the project's activities is external.
            var activityIds = new HashSet<string>(activities.Select(activity => activity.Id));
            var relationships = new List<Relationship>();
            int externalRelationships = 0;
            // TASKPRED rows are not filtered by project; the project is decided by whether each
            // end is one of the kept activity ids.
            foreach (Row row in table(tables, "TASKPRED").Rows)
            {
                string predecessorId = row.Get("pred_task_id");
                string successorId = row.Get("task_id");
                // This check must come before the membership test: a skipped id is not in
                // activityIds, so a relationship from a skipped activity to a kept one would
                // otherwise be counted as external.
                if (skipped.Contains(predecessorId) || skipped.Contains(successorId))
                {
                    continue;
                }
                bool predecessorInProject = activityIds.Contains(predecessorId);
                bool successorInProject = activityIds.Contains(successorId);
                // Exactly one end in the project makes it external; it is counted but not added,
                // so the schedule holds no reference to foreign activities.
                if (predecessorInProject != successorInProject)
                {
                    externalRelationships++;
                }
                else if (predecessorInProject)
                {
                    FSharpValueOption<RelationshipType> type = readRelationshipType(options, row);
                    // An unknown pred_type drops just this relationship when not strict; the lag
                    // is parsed only for relationships that are kept.
                    if (type.IsSome)
                    {
                        relationships.Add(new Relationship(predecessorId, successorId, type.Value, hoursToMinutes(row, "lag_hr_cnt")));
                    }
                }
            }

            // plan_start_date is required: an empty or malformed value fails the parse at the
            // project row's line.
            return new Schedule(project, projectRow.GetDate("plan_start_date"), calendars, wbsNodes, activities.ToArray(), relationships.ToArray(),
                new AdvancedScheduleFeatureStats(externalRelationships, expectedFinishDates, resourceLevelledActivities));
        }

        private static FSharpValueOption<ActivityType> readActivityType(Options options, Row row)
        {
            // Codes are matched case-sensitively; any other text, the empty string included, goes
            // to the default branch.
            switch (row.Get("task_type"))
            {
                case "TT_Task": return FSharpValueOption<ActivityType>.NewValueSome(ActivityType.TaskDependent);
                case "TT_Rsrc": return FSharpValueOption<ActivityType>.NewValueSome(ActivityType.ResourceDependent);
                case "TT_Mile": return FSharpValueOption<ActivityType>.NewValueSome(ActivityType.StartMilestone);
                case "TT_FinMile": return FSharpValueOption<ActivityType>.NewValueSome(ActivityType.FinishMilestone);
                case "TT_LOE": return FSharpValueOption<ActivityType>.NewValueSome(ActivityType.LevelOfEffort);
                case "TT_WBS": return FSharpValueOption<ActivityType>.NewValueSome(ActivityType.WBSSummary);
                default:
                    // With strict this throws, so the ValueNone below is only returned when not
                    // strict.
                    unknownValue(options, row, "task_type");
                    return FSharpValueOption<ActivityType>.ValueNone;
            }
        }

        private static FSharpValueOption<RelationshipType> readRelationshipType(Options options, Row row)
        {
            switch (row.Get("pred_type"))
            {
                case "PR_FS": return FSharpValueOption<RelationshipType>.NewValueSome(RelationshipType.FinishToStart);
                case "PR_SS": return FSharpValueOption<RelationshipType>.NewValueSome(RelationshipType.StartToStart);
                case "PR_FF": return FSharpValueOption<RelationshipType>.NewValueSome(RelationshipType.FinishToFinish);
                case "PR_SF": return FSharpValueOption<RelationshipType>.NewValueSome(RelationshipType.StartToFinish);
                default:
                    unknownValue(options, row, "pred_type");
                    return FSharpValueOption<RelationshipType>.ValueNone;
            }
        }

        /// <summary>
        /// The constraint of cstr_type/cstr_date; an early and a late constraint combine with the
        /// secondary constraint cstr_type2/cstr_date2. An unknown type counts as no constraint.
        /// </summary>
        private static ActivityConstraint readConstraint(Options options, Row row)
        {
            // Both parts are always read, so an unknown or undated secondary type still fails a
            // strict parse even when the primary constraint ignores it.
            object primary = readConstraintPart(options, row, "cstr_type", "cstr_date");
            object secondary = readConstraintPart(options, row, "cstr_type2", "cstr_date2");
            switch (primary)
            {
                // A dated or AsLateAsPossible primary stands alone and any secondary is dropped.
                case ActivityConstraint constraint:
                    return constraint;
                case EarlyDateConstraint early:
                    // The secondary is kept only when it is of the opposite kind: CS_MSOA with
                    // CS_MEOB gives EarlyDate(StartOnOrAfter, some FinishOnOrBefore), while
                    // CS_MSOA with CS_MEOA gives EarlyDate(StartOnOrAfter, none).
                    return new ActivityConstraint.EarlyDate((early, secondary is LateDateConstraint secondaryLate
                        ? FSharpValueOption<LateDateConstraint>.NewValueSome(secondaryLate) : FSharpValueOption<LateDateConstraint>.ValueNone));
                case LateDateConstraint late:
                    return new ActivityConstraint.LateDate((late, secondary is EarlyDateConstraint secondaryEarly
                        ? FSharpValueOption<EarlyDateConstraint>.NewValueSome(secondaryEarly) : FSharpValueOption<EarlyDateConstraint>.ValueNone));
                // Reached when the primary is empty, CS_ASAP or unknown; a secondary set without a
                // primary is then ignored.
                default:
                    return ActivityConstraint.AsSoonAsPossible;
            }
        }

        /// <summary>One constraint field: an ActivityConstraint, an EarlyDateConstraint, a LateDateConstraint or null.</summary>
        private static object readConstraintPart(Options options, Row row, string typeField, string dateField)
        {
            string type = row.GetOptional(typeField);
            // An empty type also covers a table without the field, since GetOptional returns
            // empty; no date is read for these.
            if (type == "" || type == "CS_ASAP")
            {
                return null;
            }
            // AsLateAsPossible carries no date, so the date field is not read for it.
            if (type == "CS_ALAP")
            {
                return ActivityConstraint.AsLateAsPossible;
            }
            // For every other type the date field is required and must match one of the DateFormat
            // patterns, else the parse fails at this row.
            DateTime date = row.GetDate(dateField);
            switch (type)
            {
                case "CS_MSO": return new ActivityConstraint.StartOn(date);
                case "CS_MEO": return new ActivityConstraint.FinishOn(date);
                case "CS_MANDSTART": return new ActivityConstraint.MandatoryStart(date);
                case "CS_MANDFIN": return new ActivityConstraint.MandatoryFinish(date);
                case "CS_MSOA": return new EarlyDateConstraint.StartOnOrAfter(date);
                case "CS_MEOA": return new EarlyDateConstraint.FinishOnOrAfter(date);
                case "CS_MSOB": return new LateDateConstraint.StartOnOrBefore(date);
                case "CS_MEOB": return new LateDateConstraint.FinishOnOrBefore(date);
                default:
                    unknownValue(options, row, typeField);
                    return null;
            }
        }

        private static void unknownValue(Options options, Row row, string field)
        {
            // Not strict means the caller's default value stands and the row continues, so this
            // method only ever returns normally or throws.
            if (options.strict)
            {
                throw new XerFormatException(row.Line, $"unknown {field} {row.Get(field)}");
            }
        }

        /// <summary>
        /// Hours times 60, rounded to the nearest minute: 7.5 gives 450, 1.25 gives 75, and an
        /// empty field gives 0 through GetNumber. Math.Round rounds a midpoint to the even
        /// neighbour.
        /// </summary>
        private static int hoursToMinutes(Row row, string field) => (int)Math.Round(row.GetNumber(field) * 60.0);

        /// <summary>
        /// A calendar with its clndr_data read as far as the options say: a tree of nodes
        /// `(0||name(params)(children))`; DaysOfWeek holds the days 1 (Sunday) to 7 (Saturday) with
        /// their work periods `(s|08:00|f|12:00)`, Exceptions the dates (day serials from
        /// 1899-12-30) with theirs, none for a day off.
        /// </summary>
        private static Calendar readCalendar(Options options, Row row)
        {
            string id = row.Get("clndr_id");
            string name = row.Get("clndr_name");
            double hoursPerDay = row.GetNumber("day_hr_cnt");
            // Seven slots indexed 0 (Sunday) to 6 (Saturday), matching the day numbers 1 to 7 of
            // DaysOfWeek minus one.
            var week = new WorkPeriod[7][];
            var exceptions = new Dictionary<DateTime, WorkPeriod[]>();
            if (options.calendarMode == CalendarMode.HoursPerDayOnly)
            {
                // This mode returns an empty week array rather than seven empty days, so users of
                // Week must check its length before indexing by weekday.
                return new Calendar(id, name, hoursPerDay, new WorkPeriod[0][], exceptions);
            }
            for (int day = 0; day < 7; day++)
            {
                // With full data every weekday starts with no work periods, so a day the data
                // leaves out is a day off.
                week[day] = new WorkPeriod[0];
            }
            // All whitespace and control characters are stripped, so the tree reader never has to
            // skip spaces or line breaks inside clndr_data.
            string text = new string(row.Get("clndr_data").Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray());
            // An empty clndr_data leaves seven days off and no exceptions, without an error.
            if (text != "")
            {
                try
                {
                    int position = 0;
                    CalendarNode root = CalendarNode.Read(text, ref position);
                    // A missing DaysOfWeek or Exceptions child is treated as having no children.
                    foreach (CalendarNode day in root.Child("DaysOfWeek")?.Children ?? new List<CalendarNode>())
                    {
                        // The node name is the day number; a number outside 1 to 7 indexes outside
                        // the array and is reported below as bad clndr_data. A repeated day
                        // overwrites the earlier one.
                        week[int.Parse(day.Name, CultureInfo.InvariantCulture) - 1] = readWorkPeriods(day);
                    }
                    foreach (CalendarNode exception in root.Child("Exceptions")?.Children ?? new List<CalendarNode>())
                    {
                        // The d parameter counts days from 1899-12-30: 1 gives 1899-12-31 and 2
                        // gives 1900-01-01. A repeated date keeps the last entry.
                        DateTime date = new DateTime(1899, 12, 30).AddDays(int.Parse(exception.Param("d"), CultureInfo.InvariantCulture));
                        exceptions[date] = readWorkPeriods(exception);
                    }
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException || e is OverflowException)
                {
                    throw new XerFormatException(row.Line, $"bad clndr_data of calendar {id}");
                }
            }
            return new Calendar(id, name, hoursPerDay, week, exceptions);
        }

        private static WorkPeriod[] readWorkPeriods(CalendarNode day) =>
            day.Children.Select(period =>
            {
                // Both s and f are required; Param throws FormatException when either is missing.
                TimeSpan start = TimeSpan.Parse(period.Param("s"), CultureInfo.InvariantCulture);
                TimeSpan finish = TimeSpan.Parse(period.Param("f"), CultureInfo.InvariantCulture);
                // A period that ends at midnight ends with 00:00.
                return new WorkPeriod(start, finish <= start ? finish + TimeSpan.FromDays(1) : finish);
            }).ToArray();

        /// <summary>A node of clndr_data: its name, its parameters (key|value|key|value) and its children.</summary>
        private sealed class CalendarNode
        {
            /// <summary>
            /// The text after "||" in the header; for days this is the day number and for lists
            /// names such as DaysOfWeek.
            /// </summary>
            public string Name;
            public string[] Params;
            public List<CalendarNode> Children = new List<CalendarNode>();

            /// <summary>
            /// The first child with that name, or null; callers use ?. to treat absence as empty.
            /// </summary>
            public CalendarNode Child(string name) => Children.FirstOrDefault(child => child.Name == name);

            public string Param(string key)
            {
                // Keys sit at even positions with the value after them: in
                // ["s","08:00","f","12:00"], Param("f") finds index 2 and returns "12:00".
                int index = System.Array.IndexOf(Params, key);
                if (index < 0 || index % 2 != 0 || index + 1 >= Params.Length) throw new FormatException($"no {key}");
                return Params[index + 1];
            }

            /// <summary>
            /// Reads one node shaped (header(params)(children)) starting at position and leaves
            /// position just after its closing bracket, which lets the loop below read sibling
            /// children one after another.
            /// </summary>
            public static CalendarNode Read(string text, ref int position)
            {
                var node = new CalendarNode();
                expect(text, ref position, '(');
                string header = readUntil(text, ref position, '(');
                // The name is everything after the first "||": a header of "0||DaysOfWeek" gives
                // DaysOfWeek.
                node.Name = header.Substring(header.IndexOf("||", StringComparison.Ordinal) + 2);
                expect(text, ref position, '(');
                string parameters = readUntil(text, ref position, ')');
                // An empty parameter list gives an empty array rather than one empty string, so
                // Param on it always throws FormatException.
                node.Params = parameters == "" ? new string[0] : parameters.Split('|');
                expect(text, ref position, ')');
                expect(text, ref position, '(');
                // Children continue while the next character opens a node; running past the end of
                // the text throws IndexOutOfRangeException, which readCalendar turns into a format
                // error.
                while (text[position] == '(')
                {
                    node.Children.Add(Read(text, ref position));
                }
                // The first bracket closes the children list and the second closes the node
                // itself.
                expect(text, ref position, ')');
                expect(text, ref position, ')');
                return node;
            }

            private static void expect(string text, ref int position, char c)
            {
                // Indexing beyond the text throws IndexOutOfRangeException here as well, so
                // truncated data never reads past the end.
                if (text[position] != c) throw new FormatException($"'{c}' expected at {position}");
                position++;
            }

            private static string readUntil(string text, ref int position, char c)
            {
                // The search starts at position, and position is left on the delimiter itself, not
                // after it, so the caller's next expect consumes it.
                int end = text.IndexOf(c, position);
                if (end < 0) throw new FormatException($"'{c}' expected after {position}");
                string part = text.Substring(position, end - position);
                position = end;
                return part;
            }
        }

        /// <summary>A fault in an XER file at a line (0 for the file as a whole).</summary>
        private sealed class XerFormatException : Exception
        {
            /// <summary>
            /// Private, so it only leaves the class through attempt, which turns it into a
            /// ParseScheduleError.
            /// </summary>
            public XerFormatException(int line, string message) : base(message) { Line = line; }
            public int Line { get; }
        }

        /// <summary>A table of the file: its field names and its rows.</summary>
        private sealed class Table
        {
            /// <summary>
            /// The line of the %F row is kept so that a missing field can be reported where the
            /// field names were given.
            /// </summary>
            public Table(string name, int line, string[] fields)
            {
                Name = name;
                Line = line;
                Fields = new Dictionary<string, int>();
                for (int i = 0; i < fields.Length; i++)
                {
                    // Maps each field name to its column; if a name repeats, the later column
                    // wins.
                    Fields[fields[i]] = i;
                }
            }

            public string Name { get; }
            public int Line { get; }
            public Dictionary<string, int> Fields { get; }
            public List<Row> Rows { get; } = new List<Row>();
        }

        /// <summary>A row of a table with the line it is on; a missing trailing value reads as empty.</summary>
        private sealed class Row
        {
            private readonly Table table;
            private readonly string[] values;

            public Row(Table table, int line, string[] values)
            {
                this.table = table;
                this.values = values;
                Line = line;
            }

            public int Line { get; }

            public string Get(string field)
            {
                // An absent field is an error of the table, so it is reported at the %F line
                // rather than at this row's line.
                if (!table.Fields.TryGetValue(field, out int index))
                {
                    throw new XerFormatException(table.Line, $"table {table.Name} has no field {field}");
                }
                // Rows shorter than the field list read as empty past their end, matching exports
                // that drop trailing empty values.
                return index < values.Length ? values[index] : "";
            }

            /// <summary>The value, or empty when the table has no such field.</summary>
            public string GetOptional(string field) => table.Fields.ContainsKey(field) ? Get(field) : "";

            /// <summary>
            /// Only the exact DateFormat patterns are accepted, with the invariant culture; an
            /// empty value fails here, so optional dates must go through GetOptionalDate.
            /// </summary>
            public DateTime GetDate(string field)
            {
                if (!DateTime.TryParseExact(Get(field), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    throw new XerFormatException(Line, $"{field} is not a date: '{Get(field)}'");
                }
                return date;
            }

            /// <summary>
            /// Empty or absent gives none; any other text must be a valid date or the parse fails.
            /// </summary>
            public FSharpValueOption<DateTime> GetOptionalDate(string field) =>
                GetOptional(field) == "" ? FSharpValueOption<DateTime>.ValueNone : FSharpValueOption<DateTime>.NewValueSome(GetDate(field));

            public double GetNumber(string field)
            {
                string value = Get(field);
                // An empty number reads as zero rather than as an error.
                if (value == "") return 0.0;
                // The invariant culture makes the decimal separator a dot whatever the machine's
                // locale.
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    throw new XerFormatException(Line, $"{field} is not a number: '{value}'");
                }
                return number;
            }
        }

        /// <summary>
        /// The second pattern accepts a one-digit hour such as 7:30; the third accepts seconds.
        /// </summary>
        private static readonly string[] DateFormat = { "yyyy-MM-dd HH:mm", "yyyy-MM-dd H:mm", "yyyy-MM-dd HH:mm:ss" };

        /// <summary>The table, empty when the file has none (an export leaves empty tables out).</summary>
        private static Table table(Dictionary<string, Table> tables, string name) =>
            tables.TryGetValue(name, out Table found) ? found : new Table(name, 0, new string[0]);

        /// <summary>
        /// Reads the named tables of an XER file: `%T` starts a table, `%F` gives its field names,
        /// `%R` a row, `%E` ends the file. Other tables are passed over, and reading stops once
        /// the named tables are read.
        /// </summary>
        private static Dictionary<string, Table> readTables(string filePath, params string[] names)
        {
            // A table is entered here at its %F line, so its presence in this dictionary means its
            // field names have been seen.
            var tables = new Dictionary<string, Table>();
            string current = null;
            Table currentTable = null;
            int line = 0;
            foreach (string text in File.ReadLines(filePath, FileEncoding))
            {
                line++;
                string[] values = text.Split('\t');
                // The first line must begin with ERMHDR; only its first tab-separated value is
                // checked.
                if (line == 1)
                {
                    if (values[0] != "ERMHDR") throw new XerFormatException(1, "not an XER file: no ERMHDR line");
                    continue;
                }
                switch (values[0])
                {
                    case "%T":
                        // All named tables have been entered and a new table starts, so the rows
                        // already collected are complete; the rest of the file is not read. This
                        // relies on each named table appearing once.
                        if (tables.Count == names.Length) return tables;
                        current = values.Length > 1 ? values[1] : "";
                        // Reset so that a %R after a new %T but before its %F is caught below
                        // rather than added to the previous table.
                        currentTable = null;
                        break;
                    case "%F":
                        if (current == null) throw new XerFormatException(line, "field names outside a table");
                        // Field names of unrequested tables are passed over, leaving currentTable
                        // null; their rows are skipped by the same check below.
                        if (names.Contains(current))
                        {
                            currentTable = new Table(current, line, values.Skip(1).ToArray());
                            tables[current] = currentTable;
                        }
                        break;
                    case "%R":
                        if (current == null) throw new XerFormatException(line, "row outside a table");
                        if (names.Contains(current))
                        {
                            if (currentTable == null) throw new XerFormatException(line, $"row of table {current} before its field names");
                            // The values after the %R marker line up with the field names after
                            // %F, both having dropped the marker.
                            currentTable.Rows.Add(new Row(currentTable, line, values.Skip(1).ToArray()));
                        }
                        break;
                    // The end marker stops reading even if some named tables were never found;
                    // table then supplies empty ones.
                    case "%E":
                        return tables;
                }
            }
            // No lines at all means an empty file, which gets the same error as a missing header.
            if (line == 0) throw new XerFormatException(1, "not an XER file: no ERMHDR line");
            return tables;
        }

        /// <summary>XER files are written in the Windows code page.</summary>
        private static readonly Encoding FileEncoding = windows1252();

        private static Encoding windows1252()
        {
            // On .NET Core code page 1252 is only available after registering
            // CodePagesEncodingProvider; without it GetEncoding(1252) throws. Registering again is
            // harmless.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(1252);
        }
    }
}
