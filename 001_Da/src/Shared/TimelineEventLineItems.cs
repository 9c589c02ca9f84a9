using System;

namespace Da.Shared
{
    /// <summary>The list shown under a timeline node's description; each kind has its own list.</summary>
    public interface ITimelineEventLineItems
    {
    }

    /// <summary>The role of a line in a structure-change list.</summary>
    public enum StructureChangesLineItemType
    {
        RelationshipPredecessor,
        RelationshipSuccessor,
        Activity,
    }

    /// <summary>A line of a progress list: an activity, or one delay of the activity above it.</summary>
    public enum ActivityOrDelayLineItemType
    {
        Activity,
        Delay,
    }

    [Serializable]
    public sealed class EmptyLineItems : ITimelineEventLineItems
    {
    }

    [Serializable]
    public sealed record StructureChangesLineItems(IListSource structureChangesListSource) : ITimelineEventLineItems;

    [Serializable]
    public sealed record ActivitiesListLineItems(IListSource activitiesListSource) : ITimelineEventLineItems;

    [Serializable]
    public sealed record RelationshipsListLineItems(IListSource relationshipsListSource) : ITimelineEventLineItems;

    [Serializable]
    public sealed record ActivityDelayListLineItems(IListSource activitiyDelaysListSource) : ITimelineEventLineItems;
}
