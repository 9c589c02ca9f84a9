using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Da.Shared
{
    /// <summary>The glow around a hovered activity: none, or for the least or nearly least float.</summary>
    public enum OverlayNodeGlowStyle
    {
        None,
        MinFloat,
        NearMinFloat,
    }

    /// <summary>How the edge into a hovered activity is drawn, by criticality and progress.</summary>
    public enum OverlayEdgeStyle
    {
        Normal,
        StraightActivePastDueCritical,
        StraightActiveCritical,
        StraightPastDueSubcriticalActivePastDue,
        StraightActivePastDueSubcritical,
        StraightActiveSubcritical,
    }

    /// <summary>The hover card of one activity in the network view.</summary>
    [Serializable]
    public sealed record ActivityViewModel(
        FSharpValueOption<int> id,
        string code,
        string name,
        Color labelColor,
        string labelCode,
        string labelName,
        string calendarName,
        string customText,
        DateTime es,
        DateTime ef,
        bool esIsDefined,
        bool efIsDefined,
        int crtlFloat,
        int totFloat,
        OverlayNodeGlowStyle glowStyle,
        OverlayEdgeStyle predEdgeStyle,
        bool isSelected);

    /// <summary>What a hovered vertex shows. Its one case is an activity.</summary>
    [Serializable]
    public sealed class VertexViewModel
    {
        public ActivityViewModel Item { get; }

        private VertexViewModel(ActivityViewModel item)
        {
            Item = item;
        }

        public static VertexViewModel NewActivityViewModel(ActivityViewModel item) => new VertexViewModel(item);
    }

    /// <summary>A neighbouring vertex and the edge that leads to it, if one is drawn.</summary>
    [Serializable]
    public readonly record struct VertexEdgeIdPair(int vertexId, int? edgeId);

    /// <summary>The hover card of a vertex and its predecessor and successor vertices.</summary>
    [Serializable]
    public sealed class VertexHoverData
    {
        public VertexViewModel vertex { get; }
        public List<VertexEdgeIdPair> predecessors { get; }
        public List<VertexEdgeIdPair> successors { get; }

        public VertexHoverData(VertexViewModel vertex, List<VertexEdgeIdPair> predecessors, List<VertexEdgeIdPair> successors)
        {
            this.vertex = vertex;
            this.predecessors = predecessors;
            this.successors = successors;
        }
    }

    /// <summary>Answers the hover card of a vertex by its id.</summary>
    public interface IVertexHoverDataLookup
    {
        VertexHoverData Query(int vertexId);
    }
}
