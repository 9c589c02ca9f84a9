using System;
using System.Windows;
using Microsoft.FSharp.Core;

namespace Da.Shared
{
    /// <summary>How a network vertex is drawn.</summary>
    public enum VertexStyle
    {
        Normal,
        /// <summary>Laid out but not drawn.</summary>
        Hidden,
        /// <summary>A layout slot no activity uses.</summary>
        Unused,
    }

    /// <summary>How a network edge is drawn.</summary>
    public enum EdgeStyle
    {
        Normal,
        Critical,
        NearCritical,
    }

    /// <summary>One vertex of the laid-out network: its centre and how it is drawn.</summary>
    [Serializable]
    public struct VertexData
    {
        public Point center;
        public VertexStyle style;

        public VertexData(Point center, VertexStyle style)
        {
            this.center = center;
            this.style = style;
        }
    }

    /// <summary>
    /// The fixed geometry of one network edge: the centres of its two vertices and, for a bent
    /// edge, the midpoint it passes through.
    /// </summary>
    [Serializable]
    public readonly record struct EdgeStaticData(Point center1, Point center2, bool useMidpoint, Point midpoint);

    /// <summary>
    /// What the network view draws: vertices and edges by id, each vertex's colour and label, each
    /// edge's style and whether it shows, plus the vertex highlighted by the activity search. The
    /// colours, labels, styles, visibility and highlight are changed in place on the same object.
    /// </summary>
    [Serializable]
    public sealed class NetworkRenderInputs
    {
        /// <summary>Identifies this layout; callouts name the layout they belong to.</summary>
        public Guid Id { get; }
        public VertexData[] VertexData { get; }
        public EdgeStaticData[] EdgeStaticData { get; }
        /// <summary>The colour of each vertex under the colour mode.</summary>
        public Color[] VertexColors { get; }
        /// <summary>The label of each vertex under the label mode.</summary>
        public string[] VertexLabels { get; }
        /// <summary>How each edge is drawn: critical, near-critical or normal.</summary>
        public EdgeStyle[] EdgeStyles { get; }
        /// <summary>Whether each edge shows: its relationship is in the schedule shown.</summary>
        public bool[] EdgeVisibility { get; }

        public FSharpValueOption<int> HighlightedVertex { get; private set; }
        /// <summary>True when the view should bring the highlighted vertex into sight.</summary>
        public bool BringHighlightIntoView { get; private set; }

        public NetworkRenderInputs(Guid id, VertexData[] vertexData, EdgeStaticData[] edgeStaticData)
        {
            Id = id;
            VertexData = vertexData;
            EdgeStaticData = edgeStaticData;
            VertexColors = new Color[vertexData.Length];
            VertexLabels = new string[vertexData.Length];
            EdgeStyles = new EdgeStyle[edgeStaticData.Length];
            EdgeVisibility = new bool[edgeStaticData.Length];
        }

        public void SetHighlightedVertex(FSharpValueOption<int> vertexId, bool bringIntoView)
        {
            HighlightedVertex = vertexId;
            BringHighlightIntoView = bringIntoView;
        }
    }

    /// <summary>One bar of the Gantt view.</summary>
    [Serializable]
    public readonly record struct GanttBar(DateTime start, DateTime finish);

    /// <summary>
    /// What the Gantt view draws: one bar per activity id, plus a last bar that stands for no
    /// activity, and the bar highlighted by the activity search.
    /// </summary>
    [Serializable]
    public sealed class GanttRenderInputs
    {
        public GanttBar[] BarData { get; }

        public FSharpValueOption<int> HighlightedBar { get; private set; }
        /// <summary>True when the view should bring the highlighted bar into sight.</summary>
        public bool BringHighlightIntoView { get; private set; }

        public GanttRenderInputs(GanttBar[] barData)
        {
            BarData = barData;
        }

        public void SetHighlightedBar(FSharpValueOption<int> barId, bool bringIntoView)
        {
            HighlightedBar = barId;
            BringHighlightIntoView = bringIntoView;
        }
    }
}
