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
    /// The per-minute tables of a processed calendar, indexed by minutes after the dataset's base
    /// date.
    /// </summary>
    [Serializable]
    public sealed class CalendarBuffers
    {
        public CalendarBuffers(int[] workingRunAt)
        {
            this.workingRunAt = workingRunAt;
        }

        /// <summary>
        /// For each minute, the length of the working run starting there when the minute is
        /// working time, and zero or less when it is not.
        /// </summary>
        public int[] workingRunAt;

        // The names callers read these fields by.
        public int[] bsv => workingRunAt;
    }

    /// <summary>
    /// A working-time calendar prepared for the scheduling engine: minutes after the base date map
    /// to working time and back.
    /// </summary>
    [Serializable]
    public sealed class ProcessedCalendar
    {
        public ProcessedCalendar(CalendarBuffers buffers)
        {
            this.buffers = buffers;
        }

        public CalendarBuffers buffers;

        /// <summary>The working minutes from the base date up to the given minute.</summary>
        public int ToWorkingTime(int minute)
        {
            throw new NotImplementedException("pending: Load XER snapshots: XerParser, calendars and DelayCalculation.loadDataset");
        }
    }
}
