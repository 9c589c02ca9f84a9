using System;

namespace Da.Shared
{
    /// <summary>How a network node was clicked.</summary>
    [Serializable]
    public sealed class ClickType
    {
        public int Tag { get; }

        private ClickType(int tag)
        {
            Tag = tag;
        }

        public static ClickType LeftSingle { get; } = new ClickType(0);
        public static ClickType LeftDouble { get; } = new ClickType(1);

        public bool IsLeftDouble => Tag == 1;
    }

    /// <summary>The command parameter of a click on a network node.</summary>
    [Serializable]
    public sealed record NodeClickParameters(int nodeId, ClickType clickType);

    /// <summary>The command parameter of the instant view when the user picks an instant.</summary>
    [Serializable]
    public sealed record SetCurrentInstantParameter(DateTime instant);
}
