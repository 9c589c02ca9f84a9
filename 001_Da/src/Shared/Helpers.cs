using System;
using System.Globalization;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Da.Shared
{
    /// <summary>Texts and colours shared by the views.</summary>
    public static class Helpers
    {
        public static class Colors
        {
            /// <summary>The colour of things that have no colour of their own.</summary>
            public static Color gray { get; } = new Color(128, 128, 128);
        }

        /// <summary>
        /// A duration in minutes as days, to one decimal: "2d", "1.5d", "-0.5d". A day is
        /// hoursPerDay working hours when given, else 24 hours.
        /// </summary>
        public static string getDurationString(FSharpValueOption<double> hoursPerDay, int minutes)
        {
            double minutesPerDay = (hoursPerDay.IsSome && hoursPerDay.Value > 0.0 ? hoursPerDay.Value : 24.0) * 60.0;
            double days = Math.Round(minutes / minutesPerDay, 1);
            return days.ToString("0.#", CultureInfo.InvariantCulture) + "d";
        }

        /// <summary>A duration in working minutes as days of the calendar's working hours.</summary>
        public static string getWorkingDurationString(Calendars.ConversionFactors conversionFactors, int minutes) =>
            getDurationString(FSharpValueOption<double>.NewValueSome(conversionFactors.HoursPerDay), minutes);

        /// <summary>A relationship type as FS, SS, FF or SF.</summary>
        public static string printRelTypeAbbrev(Primavera.RelationshipType relType) =>
            relType switch
            {
                Primavera.RelationshipType.FinishToStart => "FS",
                Primavera.RelationshipType.StartToStart => "SS",
                Primavera.RelationshipType.FinishToFinish => "FF",
                Primavera.RelationshipType.StartToFinish => "SF",
                _ => relType.ToString(),
            };

        /// <summary>A constraint in short, such as "SOA 3/1/2021" or "ASAP".</summary>
        public static string printConstraintAbbrev(Primavera.ActivityConstraint constraint) =>
            printConstraintWith(constraint, true);

        /// <summary>A constraint in full, such as "Start On Or After Mon, 3/1/2021".</summary>
        public static string printConstraint(Primavera.ActivityConstraint constraint) =>
            printConstraintWith(constraint, false);

        private static string printConstraintWith(Primavera.ActivityConstraint constraint, bool abbrev)
        {
            string dated(string shortName, string longName, DateTime date) =>
                abbrev
                    ? $"{shortName} {date.ToString("M/d/yyyy", CultureInfo.InvariantCulture)}"
                    : $"{longName} {getNiceDateTimeStringWithYear(date)}";
            string early(Primavera.EarlyDateConstraint c) =>
                c is Primavera.EarlyDateConstraint.StartOnOrAfter
                    ? dated("SOA", "Start On Or After", c.Item)
                    : dated("FOA", "Finish On Or After", c.Item);
            string late(Primavera.LateDateConstraint c) =>
                c is Primavera.LateDateConstraint.StartOnOrBefore
                    ? dated("SOB", "Start On Or Before", c.Item)
                    : dated("FOB", "Finish On Or Before", c.Item);
            string joiner = abbrev ? ", " : " and ";
            switch (constraint)
            {
                case Primavera.ActivityConstraint.StartOn c: return dated("SO", "Start On", c.Item);
                case Primavera.ActivityConstraint.FinishOn c: return dated("FO", "Finish On", c.Item);
                case Primavera.ActivityConstraint.MandatoryStart c: return dated("MS", "Mandatory Start On", c.Item);
                case Primavera.ActivityConstraint.MandatoryFinish c: return dated("MF", "Mandatory Finish On", c.Item);
                case Primavera.ActivityConstraint.EarlyDate c:
                    return c.Item.Item2.IsSome ? early(c.Item.Item1) + joiner + late(c.Item.Item2.Item) : early(c.Item.Item1);
                case Primavera.ActivityConstraint.LateDate c:
                    return c.Item.Item2.IsSome ? late(c.Item.Item1) + joiner + early(c.Item.Item2.Item) : late(c.Item.Item1);
                default:
                    return constraint.IsAsLateAsPossible
                        ? (abbrev ? "ALAP" : "As Late As Possible")
                        : (abbrev ? "ASAP" : "As Soon As Possible");
            }
        }

        /// <summary>A time of day, such as "8:00 AM".</summary>
        public static string getNiceTimeString(DateTime t) => t.ToString("h:mm tt", CultureInfo.InvariantCulture);

        /// <summary>
        /// A date as "Mon, 3/1", with the time of day added when it is not midnight:
        /// "Mon, 3/1 8:00 AM".
        /// </summary>
        public static TextFragment[] getNiceDateTimeFragments(DateTime t) => dateFragments(t, "M/d");

        /// <summary>As getNiceDateTimeFragments, with the year: "Mon, 3/1/2021".</summary>
        public static TextFragment[] getNiceDateTimeFragmentsWithYear(DateTime t) => dateFragments(t, "M/d/yyyy");

        /// <summary>The text of getNiceDateTimeFragmentsWithYear.</summary>
        public static string getNiceDateTimeStringWithYear(DateTime t) =>
            string.Concat(getNiceDateTimeFragmentsWithYear(t).Select(f => f.text));

        /// <summary>Two instants joined by " - ".</summary>
        public static TextFragment[] getNiceDateRangeFragments(DateTime start, DateTime finish) =>
            getNiceDateTimeFragments(start)
                .Append(new TextFragment(" - ", false, TextFragmentEmphasis.Normal))
                .Concat(getNiceDateTimeFragments(finish))
                .ToArray();

        /// <summary>The start and finish of an update period, each with its year.</summary>
        public static (string, string) getPerformancePeriodDateStrings(DateTime periodStart, DateTime periodFinish) =>
            (getNiceDateTimeStringWithYear(periodStart), getNiceDateTimeStringWithYear(periodFinish));

        private static TextFragment[] dateFragments(DateTime t, string dateFormat)
        {
            var day = new TextFragment(t.ToString("ddd, ", CultureInfo.InvariantCulture), false, TextFragmentEmphasis.Faded);
            var date = new TextFragment(t.ToString(dateFormat, CultureInfo.InvariantCulture), false, TextFragmentEmphasis.Emphasized);
            if (t.TimeOfDay == TimeSpan.Zero)
            {
                return new[] { day, date };
            }
            return new[] { day, date, new TextFragment(" " + getNiceTimeString(t), false, TextFragmentEmphasis.Normal) };
        }
    }
}
