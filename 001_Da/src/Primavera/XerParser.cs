using System;
using System.Collections;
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
                this.strict = strict;
                this.calendarMode = calendarMode;
            }

            /// <summary>When set, a row with an unknown value fails the parse instead of being skipped.</summary>
            public bool strict { get; }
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

            public bool usesAny => externalRelationships > 0 || expectedFinishDates > 0 || resourceLevelledActivities > 0;

            public bool Equals(AdvancedScheduleFeatureStats other) =>
                other != null && externalRelationships == other.externalRelationships
                && expectedFinishDates == other.expectedFinishDates
                && resourceLevelledActivities == other.resourceLevelledActivities;
            public override bool Equals(object obj) => Equals(obj as AdvancedScheduleFeatureStats);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as AdvancedScheduleFeatureStats);
            public override int GetHashCode() => HashCode.Combine(externalRelationships, expectedFinishDates, resourceLevelledActivities);
            public int GetHashCode(IEqualityComparer comp) => GetHashCode();
            public override string ToString() =>
                $"{externalRelationships} external relationships, {expectedFinishDates} expected finish dates, {resourceLevelledActivities} levelled activities";
        }

        /// <summary>Lists the projects of an XER file (its PROJECT table).</summary>
        public static FSharpResult<ProjectInfo[], ParseScheduleError> readProjectInfos(string filePath)
        {
            throw new NotImplementedException("pending: Load XER snapshots: XerParser, calendars and DelayCalculation.loadDataset");
        }

        /// <summary>
        /// Parses one project of an XER file into a schedule; the schedule counts the advanced
        /// features it uses in AdvancedFeatures.
        /// </summary>
        public static FSharpResult<Schedule, ParseScheduleError> parseSchedule(Options options, ProjectInfo project)
        {
            throw new NotImplementedException("pending: Load XER snapshots: XerParser, calendars and DelayCalculation.loadDataset");
        }
    }
}
