/*
 * Holds shared empty and default values used at startup: blank activity and hover view models,
 * empty timeline-node details, a default width list and an empty critical-relationship set.
 */
using System;
using System.Collections.Generic;
using Da.Shared;
using Microsoft.FSharp.Core;

namespace Da.Startup
{
    static class Annotations
    {
        internal static readonly double[] defaultWidths = new double[] { 234d, 88d, 188d, 46d, 287d };

        internal static readonly ActivityViewModel emptyActivityViewModel = new ActivityViewModel(
            FSharpValueOption<int>.ValueNone, "", "", Helpers.Colors.gray, "", "", "", "",
            DateTime.MinValue, DateTime.MinValue, false, false, 0, 0,
            default(OverlayNodeGlowStyle), default(OverlayEdgeStyle), false);

        /// <summary>
        /// Both pair lists are mutable and shared through this static field, so adding to them
        /// changes every user of the empty hover data.
        /// </summary>
        internal static readonly Da.Shared.VertexHoverData emptyVertexHoverData = new Da.Shared.VertexHoverData(
            VertexViewModel.NewActivityViewModel(Da.Annotations.VertexHoverData.emptyActivityViewModel),
            new List<VertexEdgeIdPair>(),
            new List<VertexEdgeIdPair>());

        internal static readonly Da.Annotations.TimelineNodeDetails emptyTimelineNodeDetails = new Da.Annotations.TimelineNodeDetails(
            new TextFragment[0],
            Da.Shared.TimelineNodeType.Activity,
            new Da.Annotations.TimelineNodeDetailsModule.sp(),
            new Da.Annotations.TimelineNodeDetailsModule.sq(),
            GeometryCalloutDataModule.empty,
            PushPullSummaryModule.empty);

        /// <summary>
        /// When passed to getRelationshipEdgeStyle, this empty set means no edge takes the critical
        /// styles.
        /// </summary>
        internal static readonly HashSet<int> criticalSetRelIds = new HashSet<int>();
    }
}
