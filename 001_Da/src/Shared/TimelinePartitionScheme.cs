using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// How a simulated update period is cut into timeline events. The tags are the ones the
    /// timeline code switches on: Compressed 0, Daily 1, Grouped 2, Weekly 3.
    /// </summary>
    [Serializable]
    public sealed class TimelinePartitionScheme : IEquatable<TimelinePartitionScheme>, IStructuralEquatable
    {
        private static readonly string[] names = { "Compressed", "Daily", "Grouped", "Weekly" };

        public int Tag { get; }

        private TimelinePartitionScheme(int tag)
        {
            Tag = tag;
        }

        /// <summary>One event per simulation event.</summary>
        public static TimelinePartitionScheme Compressed { get; } = new TimelinePartitionScheme(0);
        /// <summary>One event per day.</summary>
        public static TimelinePartitionScheme Daily { get; } = new TimelinePartitionScheme(1);
        /// <summary>Events grouped by kind.</summary>
        public static TimelinePartitionScheme Grouped { get; } = new TimelinePartitionScheme(2);
        /// <summary>One event per week, Sunday to Sunday.</summary>
        public static TimelinePartitionScheme Weekly { get; } = new TimelinePartitionScheme(3);

        public bool IsCompressedArray => Tag == 0;
        public bool IsDailyArray => Tag == 1;
        public bool IsWeeklyArray => Tag == 3;

        public bool Equals(TimelinePartitionScheme other) => other is not null && Tag == other.Tag;
        public override bool Equals(object obj) => Equals(obj as TimelinePartitionScheme);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as TimelinePartitionScheme);
        public override int GetHashCode() => Tag;
        public int GetHashCode(IEqualityComparer comp) => Tag;
        public override string ToString() => names[Tag];
    }
}
