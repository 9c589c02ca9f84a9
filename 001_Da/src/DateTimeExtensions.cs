using System;
using System.Globalization;

namespace Da
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The week the date falls in, weeks running Sunday to Saturday: the year and week number
        /// of the week's Sunday, so every day of one week gives the same pair, across a new year
        /// too.
        /// </summary>
        public static (int year, int week) YearWeek(this DateTime date)
        {
            DateTime sunday = date.Date.AddDays(-(int)date.DayOfWeek);
            int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(sunday, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
            return (sunday.Year, week);
        }
    }
}
