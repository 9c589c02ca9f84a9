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
    /// What the network view draws: vertices and edges by id, plus the vertex highlighted by the
    /// activity search. The highlight is changed in place on the same object.
    /// </summary>
    [Serializable]
    public sealed class NetworkRenderInputs
    {
        /// <summary>Identifies this layout; callouts name the layout they belong to.</summary>
        public Guid Id { get; }
        public VertexData[] VertexData { get; }
        public EdgeStaticData[] EdgeStaticData { get; }

        public FSharpValueOption<int> HighlightedVertex { get; private set; }
        /// <summary>True when the view should bring the highlighted vertex into sight.</summary>
        public bool BringHighlightIntoView { get; private set; }

        public NetworkRenderInputs(Guid id, VertexData[] vertexData, EdgeStaticData[] edgeStaticData)
        {
            Id = id;
            VertexData = vertexData;
            EdgeStaticData = edgeStaticData;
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
