using System;
using System.Collections;

namespace Calendars
{
    /// <summary>
    /// The factors that turn working minutes into days and back (CALENDAR.day_hr_cnt).
    /// </summary>
    [Serializable]
    public sealed class ConversionFactors : IEquatable<ConversionFactors>, IStructuralEquatable
    {
        public ConversionFactors(double hoursPerDay)
        {
            HoursPerDay = hoursPerDay;
        }

        public double HoursPerDay { get; }

        public bool Equals(ConversionFactors other) => other != null && HoursPerDay.Equals(other.HoursPerDay);
        public override bool Equals(object obj) => Equals(obj as ConversionFactors);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ConversionFactors);
        public override int GetHashCode() => HoursPerDay.GetHashCode();
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    /// <summary>
    /// The tables of a processed calendar, indexed by minutes after the dataset's base date. They
    /// cover whole days from the base date up to the calendar's horizon.
    /// </summary>
    [Serializable]
    public sealed class CalendarBuffers
    {
        public CalendarBuffers(int[] workingRunAt, int[] workingTimeAtDay)
        {
            this.workingRunAt = workingRunAt;
            this.workingTimeAtDay = workingTimeAtDay;
        }

        /// <summary>
        /// For each minute, the length of the working run starting there when the minute is
        /// working time; when it is not, minus the minutes to the next working minute (or to the
        /// end of the table when no working minute follows), so never more than -1.
        /// </summary>
        public int[] workingRunAt;

        /// <summary>
        /// The working minutes before minute 1440 * d, for every day d of the table and the end
        /// of the table.
        /// </summary>
        public int[] workingTimeAtDay;

        // The names callers read these fields by.
        public int[] bsv => workingRunAt;
    }

    /// <summary>
    /// A working-time calendar prepared for the scheduling engine: minutes after the base date map
    /// to working time (working minutes after the base date) and back. Minutes before the base
    /// date or beyond the horizon count as working time, so the arithmetic is defined for every
    /// minute, but is only true to the calendar within the horizon.
    /// </summary>
    [Serializable]
    public sealed class ProcessedCalendar
    {
        private const int MinutesPerDay = 1440;

        public ProcessedCalendar(CalendarBuffers buffers)
        {
            this.buffers = buffers;
        }

        public CalendarBuffers buffers;

        /// <summary>
        /// Lays the calendar's week and exceptions over the days from the base date up to until
        /// (rounded up to whole days). The calendar must have been read with
        /// XerParser.CalendarMode.FullCalendarData.
        /// </summary>
        public static ProcessedCalendar create(Primavera.Calendar calendar, DateTime baseDate, DateTime until)
        {
            int days = Math.Max(0, (int)Math.Ceiling((until - baseDate).TotalMinutes / MinutesPerDay));
            int horizon = days * MinutesPerDay;
            int[] runs = new int[horizon];
            // Mark the working minutes with 1, day by day of the calendar.
            for (DateTime date = baseDate.Date; date < baseDate.AddMinutes(horizon); date = date.AddDays(1))
            {
                Primavera.WorkPeriod[] periods;
                if (!calendar.Exceptions.TryGetValue(date, out periods))
                {
                    periods = calendar.Week[(int)date.DayOfWeek];
                }
                int dayStart = (int)(date - baseDate).TotalMinutes;
                foreach (Primavera.WorkPeriod period in periods)
                {
                    int from = Math.Max(0, dayStart + (int)period.Start.TotalMinutes);
                    int to = Math.Min(horizon, dayStart + (int)period.Finish.TotalMinutes);
                    for (int minute = from; minute < to; minute++)
                    {
                        runs[minute] = 1;
                    }
                }
            }
            // Then, from the end, the run lengths and the distances to the next working minute.
            for (int minute = horizon - 1; minute >= 0; minute--)
            {
                int next = minute + 1 < horizon ? runs[minute + 1] : 0;
                runs[minute] = runs[minute] > 0 ? Math.Max(next, 0) + 1 : Math.Min(next, 0) - 1;
            }
            int[] workingTimeAtDay = new int[days + 1];
            for (int day = 0; day < days; day++)
            {
                int worked = 0;
                for (int minute = day * MinutesPerDay; minute < (day + 1) * MinutesPerDay; minute++)
                {
                    if (runs[minute] > 0) worked++;
                }
                workingTimeAtDay[day + 1] = workingTimeAtDay[day] + worked;
            }
            return new ProcessedCalendar(new CalendarBuffers(runs, workingTimeAtDay));
        }

        /// <summary>The working minutes from the base date up to the given minute.</summary>
        public int ToWorkingTime(int minute)
        {
            int[] runs = buffers.workingRunAt;
            int[] atDay = buffers.workingTimeAtDay;
            if (minute <= 0) return minute;
            if (minute >= runs.Length) return atDay[atDay.Length - 1] + (minute - runs.Length);
            int position = minute / MinutesPerDay * MinutesPerDay;
            int worked = atDay[minute / MinutesPerDay];
            // Step over the runs and gaps of the day up to the minute.
            while (position < minute)
            {
                int run = runs[position];
                int step = Math.Min(Math.Abs(run), minute - position);
                if (run > 0) worked += step;
                position += step;
            }
            return worked;
        }

        /// <summary>
        /// The first minute at which the calendar has worked the given working minutes: where work
        /// ending with that working minute finishes (at the end of a work period, not at the start
        /// of the next one). The inverse of ToWorkingTime.
        /// </summary>
        public int FinishInstant(long workingTime)
        {
            int[] runs = buffers.workingRunAt;
            int[] atDay = buffers.workingTimeAtDay;
            int total = atDay[atDay.Length - 1];
            if (workingTime <= 0) return (int)workingTime;
            if (workingTime > total) return (int)(runs.Length + (workingTime - total));
            // The last day that starts with less worked, then its runs.
            int low = 0, high = atDay.Length - 1;
            while (high - low > 1)
            {
                int mid = (low + high) / 2;
                if (atDay[mid] < workingTime) low = mid; else high = mid;
            }
            int position = low * MinutesPerDay;
            long worked = atDay[low];
            while (true)
            {
                int run = runs[position];
                if (run > 0 && worked + run >= workingTime) return (int)(position + (workingTime - worked));
                if (run > 0) worked += run;
                position += Math.Abs(run);
            }
        }

        /// <summary>The minute itself when it is working time, else the next working minute.</summary>
        private int NextWorkingInstant(int minute)
        {
            int[] runs = buffers.workingRunAt;
            if (minute < 0 || minute >= runs.Length || runs[minute] > 0) return minute;
            return minute - runs[minute];
        }

        /// <summary>
        /// The minute at which work starts after the given working minutes: the next working
        /// minute after them (at the start of a work period, not at the end of the previous one).
        /// </summary>
        public int StartInstant(long workingTime) => NextWorkingInstant(FinishInstant(workingTime));
    }
}
