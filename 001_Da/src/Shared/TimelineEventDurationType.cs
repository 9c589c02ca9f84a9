namespace Da.Shared
{
    /// <summary>How a timeline event's label relates to the time it covers.</summary>
    public enum TimelineEventDurationType
    {
        /// <summary>A single point in time.</summary>
        Instant,
        /// <summary>A span with both ends shown.</summary>
        Finite,
        /// <summary>A span labelled by its start.</summary>
        LeftAligned,
        /// <summary>A span of whole days.</summary>
        Span,
        /// <summary>One whole week.</summary>
        Week,
    }
}
