namespace Da.Shared
{
    /// <summary>The kind of timeline node a details panel describes.</summary>
    public enum TimelineNodeType
    {
        Activity,
        Group,
        Progress,
        Period,
    }
}
