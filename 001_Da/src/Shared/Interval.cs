using System;

namespace Da.Shared
{
    /// <summary>
    /// The part of its period a timeline node covers, as fractions of the period: 0 at the
    /// period's start, 1 at its end.
    /// </summary>
    [Serializable]
    public readonly record struct Interval(double start, double finish);

    /// <summary>A stretch of an axis, from Start to Finish.</summary>
    [Serializable]
    public readonly record struct CoordinateInterval(double Start, double Finish);
}
