using System;
using System.Collections;

namespace Da
{
    /// <summary>
    /// How one timeline partition moved the target finish: the target finish it started from,
    /// the total push (positive moves) and pull (magnitude of negative moves), their net, and the
    /// largest push and pull one activity made in it. Times are minutes. Equal by value.
    /// </summary>
    [Serializable]
    public sealed class TargetFinishStats : IEquatable<TargetFinishStats>, IStructuralEquatable
    {
        public int initialTargetFinish { get; }
        /// <summary>Total of the positive moves (free slack taken).</summary>
        public int push { get; }
        /// <summary>Total magnitude of the negative moves (positive float used).</summary>
        public int pull { get; }
        /// <summary>push - pull.</summary>
        public int net { get; }
        public int maxBarPush { get; }
        public int maxBarPull { get; }

        public TargetFinishStats(int initialTargetFinish, int push, int pull, int net, int maxBarPush, int maxBarPull)
        {
            this.initialTargetFinish = initialTargetFinish;
            this.push = push;
            this.pull = pull;
            this.net = net;
            this.maxBarPush = maxBarPush;
            this.maxBarPull = maxBarPull;
        }

        // Other names the callers read the same fields under.
        public int pushes => push;
        public int pulls => pull;
        public int totalDelta => net;
        /// <summary>The net move, added to the running target finish between partitions.</summary>
        public int numTargets => net;
        public int agi => pull;
        public int agj => net;
        public int agk => maxBarPush;
        public int agl => maxBarPull;

        public bool Equals(TargetFinishStats other) =>
            other is not null
            && initialTargetFinish == other.initialTargetFinish && push == other.push && pull == other.pull
            && net == other.net && maxBarPush == other.maxBarPush && maxBarPull == other.maxBarPull;

        public override bool Equals(object obj) => Equals(obj as TargetFinishStats);

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as TargetFinishStats);

        public override int GetHashCode() => HashCode.Combine(initialTargetFinish, push, pull, net, maxBarPush, maxBarPull);

        public int GetHashCode(IEqualityComparer comp) => GetHashCode();

        public override string ToString() =>
            $"target finish {initialTargetFinish}: push {push}, pull {pull}, net {net}, max push {maxBarPush}, max pull {maxBarPull}";
    }
}
