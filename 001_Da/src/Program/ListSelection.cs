using System;

namespace Da
{
    /// <summary>
    /// A request to select a row of a list box: an optional position to stand at within the row
    /// (for a timeline node, the instant in minutes; none stands at the row's own start), the
    /// row's index in the list, and how the list scrolls to it.
    /// </summary>
    [Serializable]
    public sealed record ListSelection<TAt, TIndex, TMode>(TAt at, TIndex index, TMode offsetMode);
}
