using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>Whether a shift of the target finish pushed it out or cut it back, on or off the critical path.</summary>
    public enum PushPullType
    {
        CriticalPush,
        CriticalCutback,
        NormalPush,
        NormalCutback,
    }

    /// <summary>
    /// How far something pushed the target finish out (push) and pulled it in (pull), the net of
    /// the two, and the net as a duration text.
    /// </summary>
    [Serializable]
    public sealed class PushPullSummary : IEquatable<PushPullSummary>, IStructuralEquatable
    {
        public double push { get; }
        public double pull { get; }
        public double net { get; }
        public string netText { get; }
        /// <summary>How far the target finish ended up delayed: the net of push and pull.</summary>
        public double delayed => net;

        public PushPullSummary(double push, double pull, double net, string netText)
        {
            this.push = push;
            this.pull = pull;
            this.net = net;
            this.netText = netText;
        }

        public bool Equals(PushPullSummary other) =>
            other is not null && push.Equals(other.push) && pull.Equals(other.pull) && net.Equals(other.net) && string.Equals(netText, other.netText);
        public override bool Equals(object obj) => Equals(obj as PushPullSummary);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as PushPullSummary);
        public override int GetHashCode() => HashCode.Combine(push, pull, net, netText);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    public static class PushPullSummaryModule
    {
        /// <summary>No push, no pull.</summary>
        public static PushPullSummary empty { get; } = new PushPullSummary(0.0, 0.0, 0.0, "");
    }

    /// <summary>
    /// Where along an event the pushes and cutbacks happened: spans and single points, as
    /// fractions of the event's length.
    /// </summary>
    [Serializable]
    public sealed record PushPullSequence((CoordinateInterval, PushPullType)[] intervals, (double, PushPullType)[] points);

    public static class PushPullSequenceModule
    {
        public static PushPullSequence empty { get; } =
            new PushPullSequence(new (CoordinateInterval, PushPullType)[0], new (double, PushPullType)[0]);
    }
}
