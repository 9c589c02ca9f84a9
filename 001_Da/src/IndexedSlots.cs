using System;

namespace Da
{
    /// <summary>
    /// One slot of an update period's event order: the instant it happens at, the id of the
    /// synthetic event node it comes from, and what happens there.
    /// </summary>
    [Serializable]
    public sealed class IndexedSlots<TInstant, TNodeId, TSlot>(TInstant instant, TNodeId nodeId, TSlot slot)
    {
        public TInstant instant { get; } = instant;
        public TNodeId nodeId { get; } = nodeId;
        public TSlot slot { get; } = slot;

        public override string ToString() => $"{instant} {nodeId} {slot}";
    }
}
