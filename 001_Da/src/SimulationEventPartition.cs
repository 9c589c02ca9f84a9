using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    /// <summary>
    /// One timeline partition of a period's simulation: a time span (minutes from the planned
    /// start) and the inclusive range of simulation events it covers. Equal by value.
    /// </summary>
    [Serializable]
    [Struct]
    public readonly struct SimulationEventPartition : IEquatable<SimulationEventPartition>, IStructuralEquatable
    {
        /// <summary>Start of the span, in minutes from the planned start.</summary>
        public int Start { get; }
        /// <summary>Finish of the span, in minutes from the planned start.</summary>
        public int Finish { get; }
        /// <summary>Index of the first simulation event in the partition.</summary>
        public int StartIndex { get; }
        /// <summary>Index of the last simulation event in the partition (inclusive).</summary>
        public int EndIndex { get; }

        public SimulationEventPartition(int start, int finish, int startIndex, int endIndex)
        {
            Start = start;
            Finish = finish;
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        // Other names the callers read the same fields under.
        public int agc => Start;
        public int agd => Finish;
        public int age => StartIndex;
        public int agf => EndIndex;
        public int scheduleStart => Start;
        public int scheduleFinish => Finish;
        public int firstEventNodeIdx => StartIndex;
        public int lastEventNodeIdx => EndIndex;
        public int simEventIdx => StartIndex;

        public bool Equals(SimulationEventPartition other) =>
            Start == other.Start && Finish == other.Finish && StartIndex == other.StartIndex && EndIndex == other.EndIndex;

        public override bool Equals(object obj) => obj is SimulationEventPartition other && Equals(other);

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);

        public override int GetHashCode() => HashCode.Combine(Start, Finish, StartIndex, EndIndex);

        public int GetHashCode(IEqualityComparer comp) => GetHashCode();

        public override string ToString() => $"[{Start}, {Finish}] events {StartIndex}..{EndIndex}";
    }
}
