/*
 * Builds the detail view for one timeline node: a description record, a list of line items, a
 * geometry callout with annotations placed on the rendered network, and the node's summary. Group
 * and period nodes get a description, empty line items and a callout that keeps only the rendering
 * id. Event nodes find their simulated event through period, partition and event indices. Schedule
 * edits branch by edit kind, each resolving activity views, names and drawing positions into its
 * own description type. Structure changes run four passes over shared reusable buffers, giving
 * each annotation an id in its own numeric block, and other events are broken into per-activity
 * sub-events whose push and pull feed a progress description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Da.Shared;

namespace Da
{
    public static partial class Annotations
    {
        public static partial class TimelineNodeDetailsModule
        {
            /// <summary>
            /// Returns the details for nodePtr's node, chosen by node type and, for events, by the
            /// simulated event's detail. Every handled path returns; a node type or edit variant
            /// that no branch matches ends in an exception. The bar scalar, annotation set id and
            /// node id are put into each callout that is not left at its empty defaults.
            /// </summary>
            public static Annotations.TimelineNodeDetails forTimelineNode(Annotations.SimulationSettings simSettings,
              DelayCalculation.PartitionedDataset partitioned, DelayCalculation.CachedScheduleInputsAndOutputs inputsOutputs,
                                      Annotations.ScheduleElementViews views, Guid annotationSetId,
                                      Da.Shared.NetworkRenderInputs rendering, TimelineNodePtr nodePtr)
            {
                // Local wrapper that turns a C# projection into an F# function so the UtilFs
                // sortBy can reorder a List<T>. Its result is never returned, so every caller
                // relies on the passed list itself being reordered before it is iterated.
                static void sortBy<T, TKey>(Func<T, TKey> projection, List<T> list) =>
                    UtilFs.Collections.ResizeArray.sortBy(FuncConvert.FromFunc(projection), list);

                (double, double) geometryPosition(Da.Shared.GeometryType geometryType, FSharpValueOption<int> geometryIdx)
                {
                    // With no geometry index there is nothing to look up, so both coordinates are
                    // double.MinValue; all such entries share this lowest key and sort together at
                    // one end, and the render arrays are never indexed with a missing value.
                    if (geometryIdx.IsNone) return (double.MinValue, double.MinValue);
                    // geometryType decides which render array the index refers to: EdgeStaticData
                    // for edges, VertexData for everything else, so an edge index must never reach
                    // the vertex array.
                    var position = geometryType.IsEdge
                        ? getEdgeAnnotationPoint(rendering.EdgeStaticData[geometryIdx.Item])
                        : rendering.VertexData[geometryIdx.Item].center;
                    return (position.X, position.Y);
                }

                // Lookups shared by every branch below. The structure, and with it the activity
                // and relationship geometry, is selected by the inputs' scheduleIdx, while
                // schedule, network and planned start come from the unified dataset.
                var node = nodePtr.Node;
                // inputs supplies activities, calendars and WBS name indices, and is also what
                // getProjectNameAndRev reads for every description.
                var inputs = inputsOutputs.inputs;
                var structure = partitioned.analyzed.structures.rawArrayUnsafe[inputs.scheduleIdx];
                // activityGeos maps an activity index to its vertex id and layout index; relGeos
                // maps a relationship index to the geometry variant it is drawn as.
                var activityGeos = structure.geometry.activityGeometries;
                var relGeos = structure.geometry.relationshipGeometries;
                var schedule = partitioned.unified.schedule;
                var network = schedule.network;
                // plannedStart is the wall-clock origin: the actual-date, forecast and step-period
                // branches add minute offsets to it.
                var plannedStartTimeWallClock = schedule.plannedStart;
                // Bar scale for callouts as the reciprocal of the timeline's largest push/pull
                // size, so a maximum of 8 gives 0.125 and bars stay within one unit. A maximum of
                // 0 falls back to 1.0 so the division never runs on zero.
                var scalarMaxPushPullSizeOrig =
                    nodePtr.timeline.maxPushPullSize == 0
                        ? 1.0
                        : 1.0 / nodePtr.timeline.maxPushPullSize;

                // Three node types are handled; each case returns, so the exception after the
                // switch is reached only by a type none of them match.
                switch (node.nodeType)
                {
                    // Group nodes describe their descendant event count and net push/pull with no
                    // line items; the callout takes the rendering id and copies every other field
                    // from GeometryCalloutDataModule.empty.
                    case TimelineNodeType.NodeGroup grp:
                        return new TimelineNodeDetails(node.title.fragments,
                                                       Da.Shared.TimelineNodeType.Group,
                                                       new Da.Shared.ScheduleEditGroupDescription(
                                                           grp.item.numTimelineEventDescendents,
                                                           getProjectNameAndRev(simSettings, inputs),
                                                           node.pushPull.net, node.summary.netText),
                                                       new Da.Shared.EmptyLineItems(),
                                                       new Da.Shared.GeometryCalloutData(
                                                           rendering.Id,
                                                           Da.Shared.GeometryCalloutDataModule.empty.annotationSetId,
                                                           Da.Shared.GeometryCalloutDataModule.empty.calloutId,
                                                           Da.Shared.GeometryCalloutDataModule.empty.barScalar,
                                                           Da.Shared.GeometryCalloutDataModule.empty.annotations),
                                                       node.summary);
                    // Event nodes: the simulation is picked by the node's period, the partition by
                    // period and event index on the timeline, and the partition's simEventIdx
                    // selects the simulated event whose detail decides everything that follows.
                    case TimelineNodeType.TimelineEvent eventW:
                        var evt = eventW.item;
                        var simEvt = partitioned.simulated.simulations.rawArrayUnsafe[node.periodIdx];
                        // Both indexes are unchecked raw array accesses, so periodIdx and eventIdx
                        // must be valid for the timeline the pointer belongs to.
                        var partition = nodePtr.timeline.timelineEventNodesByPeriod.rawArrayUnsafe[node.periodIdx]
                                               .nodes.rawArrayUnsafe[evt.eventIdx].partition;
                        var simEvtDetail = simEvt.events.rawArrayUnsafe[partition.simEventIdx].detail;
                        // Schedule edits are handled below one variant at a time, each returning
                        // its own description; any other detail skips this block and falls through
                        // to the progress breakdown after it.
                        if (simEvtDetail is Simulation.SimulationEventDetail.ScheduleEdit editEvtW)
                        {
                            var editEvt = editEvtW.item1;
                            // Structure changes and inversions share one routine of four passes:
                            // removed relationships, removed activities, added relationships,
                            // added activities. Each pass appends to anns and to its own line item
                            // list, and the order of the passes is the order of the lists in the
                            // result.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedStructureChanged ||
                                editEvt is AnnotatedSyntheticEvent.AnnotatedStructureInverted)
                            {
                                // Annotation ids must not clash between passes or between vertices
                                // and edges. Edges are shifted past the vertices by vertexCount +
                                // 1, and each pass gets its own block of idBlockSize, the smallest
                                // power of ten above vertexCount + edgeCount. Example: 40 vertices
                                // and 55 edges give log10(96) ≈ 1.98, rounded up to 2, so
                                // idBlockSize is 100 and edgeIdOffset is 41; edge 54 gets 95 in
                                // the removed pass and 295 in the added pass. This holds while
                                // indices stay below their counts.
                                var edgeIdOffset = structure.geometry.vertexCount + 1;
                                var idBlockSize =
                                    (int)Math.Pow(10, Math.Ceiling(Math.Log10(structure.geometry.vertexCount + structure.geometry.edgeCount + 1)));
                                // Relationships grouped by the geometry that draws them, keyed by
                                // element type plus optional index, each carrying the id and add
                                // flag produced by analyzeRelationship; the list beside it is a
                                // scratch copy of one group for sorting.
                                var relsCollapsedByGeometry = new Microsoft.Collections.Extensions.MultiValueDictionary<(Da.Shared.GeometryType, FSharpValueOption<int>), (
                                    Types.UnifiedRel rel, int id, bool add)>();
                                var relsCollapsedByGeometryRelList = new List<(Types.UnifiedRel rel, int id, bool add)>();
                                // Scratch list of the dictionary's key/group pairs, refilled
                                // before each relationship pass so the groups can be sorted by
                                // position.
                                var relsCollapsedByGeometryList =
                                    new List<KeyValuePair<(Da.Shared.GeometryType, FSharpValueOption<int>),
                                        IReadOnlyCollection<(Types.UnifiedRel rel, int id, bool add)>>>();
                                // Activities grouped by the optional vertex that draws them, each
                                // with activity index and layout index; the ValueNone key collects
                                // activities that have no geometry.
                                var relsCollapsedByTreeNodeId = new Microsoft.Collections.Extensions.MultiValueDictionary<FSharpValueOption<int>, (
                                    int actIdx, int layoutIndex)>();
                                var relsCollapsedByTreeNodeIdInnerList = new List<(int actIdx, int layoutIndex)>();
                                var relsCollapsedByTreeNodeIdList =
                                    new List<KeyValuePair<FSharpValueOption<int>,
                                            IReadOnlyCollection<(int actIdx, int layoutIndex)>>>();
                                // Four output lists, one per pass, handed to ChangesListSource in
                                // pass order; anns gathers the annotations of all passes into one
                                // callout.
                                var structRelsRemoveLineItems = new List<ActivityOrRelationshipLineItem>();
                                var structRelsRemoveAnnLineItems = new List<ActivityOrRelationshipLineItem>();
                                var structRelsAddRelLineItems = new List<ActivityOrRelationshipLineItem>();
                                var structRelsAddAnnLineItems = new List<ActivityOrRelationshipLineItem>();
                                var anns = new List<Da.Shared.GeometryAnnotation>();
                                relsCollapsedByGeometry.Clear();
                                switch (editEvt)
                                {
                                    // Removed pass for a single fragnet: its removed fragnet
                                    // relationships are analysed with true and its removed tree
                                    // edges with false, all into relsCollapsedByGeometry.
                                    case AnnotatedSyntheticEvent.AnnotatedStructureChanged annStruct:
                                        var structChanged = annStruct.item;
                                        SeqModule.Iterate(
                                            analyzeRelationship(relGeos, relsCollapsedByGeometry, network, true),
                                            structChanged.fragnet.IterateAllRemovedFragnetRelationships()); // Check for collapsed relationships with nodes that will be removed
                                        SeqModule.Iterate(
                                            analyzeRelationship(relGeos, relsCollapsedByGeometry, network, false),
                                            structChanged.fragnet.removedTreeEdges); // Check for collapsed relationships with tree edges that will be removed
                                        break;
                                    // An inversion holds several subfragnets; each is analysed in
                                    // the same way and their entries merge into the one
                                    // dictionary, so relationships on the same geometry from
                                    // different subfragnets land under one key.
                                    case AnnotatedSyntheticEvent.AnnotatedStructureInverted annInvStruct:
                                        var item = annInvStruct.item;
                                        for (var i = 0; i < item.subfragnets.Length; i++)
                                        {
                                            var subfrag = item.subfragnets[i];
                                            SeqModule.Iterate(
                                                analyzeRelationship(relGeos, relsCollapsedByGeometry, network,
                                                    true),
                                                subfrag
                                                    .IterateAllRemovedFragnetRelationships()); // Check for collapsed relationships with nodes that will be removed
                                            SeqModule.Iterate(
                                                analyzeRelationship(relGeos, relsCollapsedByGeometry, network,
                                                    false),
                                                subfrag.removedTreeEdges); // Check for collapsed relationships with tree edges that will be removed
                                        }

                                        break;
                                    // Only the two variants admitted by the enclosing check reach
                                    // this switch, so the default branch never runs.
                                    default:
                                        throw new Exception("impossible");
                                }

                                // One scratch list of subannotations, cleared for every geometry
                                // group and reused by all four passes despite its name.
                                var structRelRemoveAnnList = new List<Da.Shared.GeometrySubannotation>();
                                relsCollapsedByGeometryList.Clear();
                                // The dictionary is copied into a list of key/group pairs so the
                                // groups can be ordered by on-screen position, X then Y, making
                                // callout order follow the drawing.
                                relsCollapsedByGeometryList.AddRange(relsCollapsedByGeometry);
                                sortBy(
                                    kvp => geometryPosition(kvp.Key.Item1, kvp.Key.Item2),
                                    relsCollapsedByGeometryList);
                                foreach (var kvp in relsCollapsedByGeometryList)
                                {
                                    // Turns a geometry key into an annotation id and anchor point:
                                    // no index gives ValueNone and a MinValue point; an edge gets
                                    // its index plus edgeIdOffset and the edge annotation point; a
                                    // vertex keeps its own index and uses its center. Example:
                                    // with 40 vertices, edge 3 gets id 44 while vertex 3 keeps id
                                    // 3.
                                    var geometryId = kvp.Key.Item2.IsNone
                                        ? (FSharpValueOption<int>.ValueNone, new System.Windows.Point(Double.MinValue, Double.MinValue))
                                        : kvp.Key.Item1.IsEdge
                                            ? (FSharpValueOption<int>.NewValueSome(kvp.Key.Item2.Item + edgeIdOffset),
                                               getEdgeAnnotationPoint(rendering.EdgeStaticData[kvp.Key.Item2.Item]))
                                            : (FSharpValueOption<int>.NewValueSome(kvp.Key.Item2.Item),
                                               rendering.VertexData[kvp.Key.Item2.Item].center);
                                    var point = geometryId.Item2;
                                    var geomIdSome = geometryId.Item1;
                                    // Relationships within one geometry are ordered by the id
                                    // analyzeRelationship assigned, so line items and
                                    // subannotations come out in a repeatable order.
                                    relsCollapsedByGeometryRelList.Clear();
                                    relsCollapsedByGeometryRelList.AddRange(kvp.Value);
                                    sortBy(r => r.id, relsCollapsedByGeometryRelList);
                                    structRelRemoveAnnList.Clear();
                                    for (var i = 0; i < relsCollapsedByGeometryRelList.Count; i++)
                                    {
                                        var relItem = relsCollapsedByGeometryRelList[i];
                                        var collapsedRel = relItem.rel;
                                        var relIsAdded = relItem.add;
                                        // The two activity views supply the codes and names used
                                        // both in the subannotation text and in the line items.
                                        var v1Desc = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(collapsedRel.predecessor));
                                        var v2Desc = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(collapsedRel.successor));
                                        // Only entries whose add flag is off and whose geometry id
                                        // resolved become subannotations, labelled predecessor
                                        // code, relationship type abbreviation, successor code,
                                        // with names beneath; every entry still yields line items
                                        // below.
                                        if (!relIsAdded && geomIdSome.IsSome)
                                            structRelRemoveAnnList.Add(new
                                                Da.Shared.GeometrySubannotation($"{v1Desc.code} ⮞ {Helpers.printRelTypeAbbrev(collapsedRel.relType)} ⮞ {v2Desc.code}",
                                                                      $"{v1Desc.name} ⮞ {v2Desc.name}",
                                                                      Da.Shared.GeometrySubannotationIcon.Relationship,
                                                                      new Da.Shared.GeometrySubannotationItem[] { }));
                                        // Each relationship produces two line items, predecessor
                                        // then successor, sharing the geometry id (ValueNone when
                                        // undrawn) and the type abbreviation.
                                        var relAbbrev = Helpers.printRelTypeAbbrev(collapsedRel.relType);
                                        var r1 = new ActivityOrRelationshipLineItem(geomIdSome, v1Desc,
                                                                                    Da.Shared.StructureChangesLineItemType
                                                                                        .RelationshipPredecessor,
                                                                                    relAbbrev, false, false);
                                        var r2 = new ActivityOrRelationshipLineItem(geomIdSome, v2Desc,
                                                                                    Da.Shared.StructureChangesLineItemType
                                                                                        .RelationshipSuccessor,
                                                                                    relAbbrev, false, false);
                                        structRelsRemoveLineItems.Add(r1);
                                        structRelsRemoveLineItems.Add(r2);
                                    }

                                    // A group becomes an annotation only when it gathered
                                    // subannotations; the id check guards the .Item access, since
                                    // ValueNone carries no value.
                                    if (structRelRemoveAnnList.Count > 0)
                                    {
                                        if (geomIdSome.IsNone) continue;
                                        var idx = geomIdSome.Item;
                                        // The id-sorted list is reversed, so subannotations appear
                                        // in descending id order; ToArray copies it out because
                                        // the scratch list is cleared for the next group.
                                        structRelRemoveAnnList.Reverse();
                                        anns.Add(new Da.Shared.GeometryAnnotation(idx, kvp.Key.Item1, point,
                                                                        structRelRemoveAnnList.ToArray()));
                                    }
                                }

                                // Files an activity under the vertex that draws it, with its
                                // layout index; activities missing from activityGeos go under
                                // ValueNone with layout index -1 so they still get line items.
                                Action<int> analyzeActivity = id =>
                                {
                                    if (activityGeos.TryGetValue(id, out var actGeo))
                                        relsCollapsedByTreeNodeId.Add(FSharpValueOption<int>.NewValueSome(actGeo.vertexId),
                                                                      (id, actGeo.layoutIndex));
                                    else
                                        relsCollapsedByTreeNodeId.Add(FSharpValueOption<int>.ValueNone, (id, -1));
                                };
                                // Cleared so activity groups start empty; the same dictionary is
                                // cleared again before the added-activities pass.
                                relsCollapsedByTreeNodeId.Clear();
                                // Removed activities come from the fragnet, or from every
                                // subfragnet for an inversion, all merged into the one dictionary.
                                switch (editEvt)
                                {
                                    case AnnotatedSyntheticEvent.AnnotatedStructureChanged annStruct:
                                        var structChanged = annStruct.item;
                                        SeqModule.Iterate(FuncConvert.FromAction(analyzeActivity), structChanged.fragnet.IterateAllRemovedActivities());
                                        break;
                                    case AnnotatedSyntheticEvent.AnnotatedStructureInverted annInvStruct:
                                        var item = annInvStruct.item;
                                        for (var i = 0; i < item.subfragnets.Length; i++)
                                        {
                                            var subfrag = item.subfragnets[i];
                                            SeqModule.Iterate(FuncConvert.FromAction(analyzeActivity), subfrag.IterateAllRemovedActivities());
                                        }

                                        break;
                                    default:
                                        throw new Exception("impossible");
                                }

                                // Key/group pairs are copied out and ordered by vertex center,
                                // with the ValueNone group on the MinValue key.
                                relsCollapsedByTreeNodeIdList.Clear();
                                relsCollapsedByTreeNodeIdList.AddRange(relsCollapsedByTreeNodeId);
                                sortBy(kvp => geometryPosition(Da.Shared.GeometryType.Node, kvp.Key), relsCollapsedByTreeNodeIdList);
                                foreach (var kvp in relsCollapsedByTreeNodeIdList)
                                {
                                    // Removed-activity ids use the second block: idBlockSize plus
                                    // the vertex index, so vertex 7 with a block of 100 gives 107.
                                    var geometryId = kvp.Key.IsNone
                                        ? (FSharpValueOption<int>.ValueNone, new System.Windows.Point(Double.MinValue, Double.MinValue))
                                        : (FSharpValueOption<int>.NewValueSome(idBlockSize + kvp.Key.Item),
                                           rendering.VertexData[kvp.Key.Item].center);
                                    var point = geometryId.Item2;
                                    var geomIdSome = geometryId.Item1;
                                    relsCollapsedByTreeNodeIdInnerList.Clear();
                                    relsCollapsedByTreeNodeIdInnerList.AddRange(kvp.Value);
                                    // Within one vertex, activities are ordered by activity index.
                                    sortBy(s => s.actIdx, relsCollapsedByTreeNodeIdInnerList);
                                    structRelRemoveAnnList.Clear();
                                    for (var i = 0; i < relsCollapsedByTreeNodeIdInnerList.Count; i++)
                                    {
                                        var item = relsCollapsedByTreeNodeIdInnerList[i];
                                        var treeVertId = item.actIdx;
                                        var v1Desc = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(treeVertId));
                                        // The switch has one case only: a subannotation with the
                                        // activity's code and name is added when the vertex is
                                        // known, nothing otherwise, and the line item below is
                                        // added either way.
                                        switch (geomIdSome)
                                        {
                                            case var _ when geomIdSome.IsSome:
                                                structRelRemoveAnnList.Add(new Da.Shared.GeometrySubannotation(v1Desc.code, v1Desc.name,
                                                                                                     Da.Shared.GeometrySubannotationIcon
                                                                                                         .Relationship,
                                                                                                     new
                                                                                                         Da.Shared.GeometrySubannotationItem[]
                                                                                                         { }));
                                                break;
                                        }

                                        // Activity line items carry an empty relationship
                                        // abbreviation and go to structRelsRemoveAnnLineItems, the
                                        // second list of the result.
                                        var r1 = new ActivityOrRelationshipLineItem(geomIdSome, v1Desc,
                                                                                    Da.Shared.StructureChangesLineItemType
                                                                                        .Activity, "", false, false);
                                        structRelsRemoveAnnLineItems.Add(r1);
                                    }

                                    // Same rule as for relationships: only non-empty groups with a
                                    // vertex are annotated, reversed to descending activity index
                                    // and always as Node type.
                                    if (structRelRemoveAnnList.Count > 0)
                                    {
                                        if (geomIdSome.IsNone) continue;
                                        var idx = geomIdSome.Item;
                                        structRelRemoveAnnList.Reverse();
                                        anns.Add(new Da.Shared.GeometryAnnotation(idx, Da.Shared.GeometryType.Node, point,
                                                                        structRelRemoveAnnList.ToArray()));
                                    }
                                }

                                // Must be cleared here: the dictionary still holds the removed
                                // relationships, which would otherwise be listed and annotated
                                // again as additions.
                                relsCollapsedByGeometry.Clear();
                                // Added fragnet relationships and added tree edges mirror the
                                // removed pass, with the same true and false arguments to
                                // analyzeRelationship.
                                switch (editEvt)
                                {
                                    case AnnotatedSyntheticEvent.AnnotatedStructureChanged annStruct:
                                        var structChanged = annStruct.item;
                                        SeqModule.Iterate(
                                            analyzeRelationship(relGeos, relsCollapsedByGeometry, network, true),
                                            structChanged.fragnet.IterateAllAddedFragnetRelationships()); // Check for collapsed relationships which will be added
                                        SeqModule.Iterate(
                                            analyzeRelationship(relGeos, relsCollapsedByGeometry, network,
                                                                false),
                                            structChanged.fragnet.addedTreeEdges); // Check for collapsed relationships with tree edges that will be added
                                        break;
                                    case AnnotatedSyntheticEvent.AnnotatedStructureInverted annInvStruct:
                                        var item = annInvStruct.item;
                                        for (var i = 0; i < item.subfragnets.Length; i++)
                                        {
                                            var subfrag = item.subfragnets[i];
                                            SeqModule.Iterate(
                                                analyzeRelationship(relGeos, relsCollapsedByGeometry, network,
                                                    true),
                                                subfrag
                                                    .IterateAllAddedFragnetRelationships()); // Check for collapsed relationships which will be added
                                            SeqModule.Iterate(
                                                analyzeRelationship(relGeos, relsCollapsedByGeometry, network,
                                                    false), subfrag.addedTreeEdges); // Check for collapsed relationships with tree edges that will be added
                                        }

                                        break;
                                    default:
                                        throw new Exception("impossible");
                                }

                                // Groups are copied out and sorted by position exactly as in the
                                // removed pass.
                                relsCollapsedByGeometryList.Clear();
                                relsCollapsedByGeometryList.AddRange(relsCollapsedByGeometry);
                                sortBy(
                                    kvp => geometryPosition(kvp.Key.Item1, kvp.Key.Item2),
                                    relsCollapsedByGeometryList);
                                foreach (var kvp in relsCollapsedByGeometryList)
                                {
                                    // Added-relationship ids use the third block: 2 × idBlockSize
                                    // plus the vertex index, or plus the edge index and
                                    // edgeIdOffset for edges. With a block of 100 and an offset of
                                    // 41, edge 3 gets 244.
                                    var geometryId = kvp.Key.Item2.IsNone
                                        ? (FSharpValueOption<int>.ValueNone, new System.Windows.Point(Double.MinValue, Double.MinValue))
                                        : kvp.Key.Item1.IsEdge
                                            ? (FSharpValueOption<int>.NewValueSome(2 * idBlockSize + kvp.Key.Item2.Item +
                                                                                   edgeIdOffset),
                                               getEdgeAnnotationPoint(rendering.EdgeStaticData[kvp.Key.Item2.Item]))
                                            : (FSharpValueOption<int>.NewValueSome(2 * idBlockSize + kvp.Key.Item2.Item),
                                               rendering.VertexData[kvp.Key.Item2.Item].center);
                                    var point = geometryId.Item2;
                                    var geomIdSome = geometryId.Item1;
                                    relsCollapsedByGeometryRelList.Clear();
                                    relsCollapsedByGeometryRelList.AddRange(kvp.Value);
                                    sortBy(r => r.id, relsCollapsedByGeometryRelList);
                                    structRelRemoveAnnList.Clear();
                                    for (var i = 0; i < relsCollapsedByGeometryRelList.Count; i++)
                                    {
                                        var relItem = relsCollapsedByGeometryRelList[i];
                                        var collapsedRel = relItem.rel;
                                        var relIsAdded = relItem.add;
                                        var v1Desc = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(collapsedRel.predecessor));
                                        var v2Desc = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(collapsedRel.successor));
                                        // Same filter as the removed pass, but marked with the
                                        // RelationshipAdd icon.
                                        if (!relIsAdded && geomIdSome.IsSome)
                                            structRelRemoveAnnList.Add(new
                                                Da.Shared.GeometrySubannotation($"{v1Desc.code} ⮞ {Helpers.printRelTypeAbbrev(collapsedRel.relType)} ⮞ {v2Desc.code}",
                                                                      $"{v1Desc.name} ⮞ {v2Desc.name}",
                                                                      Da.Shared.GeometrySubannotationIcon.RelationshipAdd,
                                                                      new Da.Shared.GeometrySubannotationItem[] { }));
                                        var relAbbrev = Helpers.printRelTypeAbbrev(collapsedRel.relType);
                                        var r1 = new ActivityOrRelationshipLineItem(geomIdSome, v1Desc,
                                                                                    Da.Shared.StructureChangesLineItemType
                                                                                        .RelationshipPredecessor, relAbbrev,
                                                                                    false, false);
                                        var r2 = new ActivityOrRelationshipLineItem(geomIdSome, v2Desc,
                                                                                    Da.Shared.StructureChangesLineItemType
                                                                                        .RelationshipSuccessor, relAbbrev,
                                                                                    false, false);
                                        // These line items feed the third list given to
                                        // ChangesListSource.
                                        structRelsAddRelLineItems.Add(r1);
                                        structRelsAddRelLineItems.Add(r2);
                                    }

                                    if (structRelRemoveAnnList.Count > 0)
                                    {
                                        if (geomIdSome.IsNone) continue;
                                        var idx = geomIdSome.Item;
                                        structRelRemoveAnnList.Reverse();
                                        anns.Add(new Da.Shared.GeometryAnnotation(idx, kvp.Key.Item1, point,
                                                                        structRelRemoveAnnList.ToArray()));
                                    }
                                }

                                // Cleared of the removed activities before the added ones are
                                // collected.
                                relsCollapsedByTreeNodeId.Clear();
                                switch (editEvt)
                                {
                                    case AnnotatedSyntheticEvent.AnnotatedStructureChanged annStruct:
                                        var structChanged = annStruct.item;
                                        SeqModule.Iterate(FuncConvert.FromAction(analyzeActivity), structChanged.fragnet.IterateAllAddedActivities());
                                        break;
                                    case AnnotatedSyntheticEvent.AnnotatedStructureInverted annInvStruct:
                                        var item = annInvStruct.item;
                                        for (var i = 0; i < item.subfragnets.Length; i++)
                                        {
                                            var subfrag = item.subfragnets[i];
                                            SeqModule.Iterate(FuncConvert.FromAction(analyzeActivity), subfrag.IterateAllAddedActivities());
                                        }

                                        break;
                                    default:
                                        throw new Exception("impossible");
                                }

                                relsCollapsedByTreeNodeIdList.Clear();
                                relsCollapsedByTreeNodeIdList.AddRange(relsCollapsedByTreeNodeId);
                                sortBy(kvp => geometryPosition(Da.Shared.GeometryType.Node, kvp.Key), relsCollapsedByTreeNodeIdList);
                                foreach (var kvp in relsCollapsedByTreeNodeIdList)
                                {
                                    // Added-activity ids use the fourth block: 3 × idBlockSize
                                    // plus the vertex index, e.g. 307 for vertex 7 with a block of
                                    // 100.
                                    var geometryId = kvp.Key.IsNone
                                        ? (FSharpValueOption<int>.ValueNone, new System.Windows.Point(Double.MinValue, Double.MinValue))
                                        : (FSharpValueOption<int>.NewValueSome(3 * idBlockSize + kvp.Key.Item),
                                           rendering.VertexData[kvp.Key.Item].center);
                                    var point = geometryId.Item2;
                                    var geomIdSome = geometryId.Item1;
                                    relsCollapsedByTreeNodeIdInnerList.Clear();
                                    relsCollapsedByTreeNodeIdInnerList.AddRange(kvp.Value);
                                    sortBy(s => s.actIdx, relsCollapsedByTreeNodeIdInnerList);
                                    structRelRemoveAnnList.Clear();
                                    for (var i = 0; i < relsCollapsedByTreeNodeIdInnerList.Count; i++)
                                    {
                                        var item = relsCollapsedByTreeNodeIdInnerList[i];
                                        var treeVertId = item.actIdx;
                                        var v1Desc = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(treeVertId));
                                        switch (geomIdSome)
                                        {
                                            // Subannotation only for activities with a vertex,
                                            // marked with RelationshipAdd.
                                            case var _ when geomIdSome.IsSome:
                                                structRelRemoveAnnList.Add(new Da.Shared.GeometrySubannotation(v1Desc.code, v1Desc.name,
                                                                                                     Da.Shared.GeometrySubannotationIcon
                                                                                                         .RelationshipAdd,
                                                                                                     new
                                                                                                         Da.Shared.GeometrySubannotationItem[]
                                                                                                         { }));
                                                break;
                                        }

                                        var r1 = new ActivityOrRelationshipLineItem(geomIdSome, v1Desc,
                                                                                    Da.Shared.StructureChangesLineItemType
                                                                                        .Activity, "", false, false);
                                        // Fourth list for ChangesListSource.
                                        structRelsAddAnnLineItems.Add(r1);
                                    }

                                    if (structRelRemoveAnnList.Count > 0)
                                    {
                                        if (geomIdSome.IsNone) continue;
                                        var idx = geomIdSome.Item;
                                        structRelRemoveAnnList.Reverse();
                                        anns.Add(new Da.Shared.GeometryAnnotation(idx, Da.Shared.GeometryType.Node, point,
                                                                        structRelRemoveAnnList.ToArray()));
                                    }
                                }

                                // The description flags whether the edit was an inversion; the
                                // four lists go in pass order, and the callout carries every
                                // annotation gathered across all passes.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.StructureChangedDescription(
                                                                   editEvt is AnnotatedSyntheticEvent.AnnotatedStructureInverted,
                                                                   getProjectNameAndRev(simSettings, inputs),
                                                                   node.pushPull.net, node.summary.netText),
                                                               new Da.Shared.StructureChangesLineItems(
                                                                   new
                                                                       ChangesListSource(structRelsRemoveLineItems,
                                                                                                         structRelsRemoveAnnLineItems,
                                                                                                         structRelsAddRelLineItems,
                                                                                                         structRelsAddAnnLineItems)),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig, anns.ToArray()),
                                                               node.summary);
                            }

                            // Calendar edits list every activity that passes the flag test and
                            // uses the edited calendar, rather than a single activity.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedCalendarEdited calendarEditedEvtW)
                            {
                                var calendarEditedEvt = calendarEditedEvtW.item;
                                var activitiesLineItemsList =
                                    new List<(ActivityLineItem activityLineItem, FSharpValueOption<Da.Shared.GeometryAnnotation>
                                        geometryAnnotation, int vertexIndex)>();
                                var actSource = inputs.activities;
                                // Walks every activity input; actIdx always equals i.
                                for (int i = 0; i < (actSource.rawArrayUnsafe).Length; i++)
                                {
                                    var actIdx = i * 1;
                                    var actInputs = actSource.rawArrayUnsafe[actIdx];
                                    // An activity is kept only when its flags masked with 192
                                    // equal 128 and its calendar index matches the edited
                                    // calendar.
                                    if ((actInputs.flags & 192) != 128 || actInputs.calendarIdx != calendarEditedEvt.calendarIdx) continue;
                                    var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(actIdx));
                                    // Activities with geometry get a Node annotation keyed by
                                    // activity index at their vertex center, with one
                                    // subannotation of code and name, and keep their layout index;
                                    // others get no annotation and vertex index -1.
                                    var (geometryAnnotation, vertexIndex) = activityGeos.TryGetValue(actIdx, out var actGeo)
                                        ? (FSharpValueOption<Da.Shared.GeometryAnnotation>.NewValueSome(
                                               new Da.Shared.GeometryAnnotation(actIdx, Da.Shared.GeometryType.Node,
                                                                                rendering.VertexData[actGeo.vertexId].center,
                                                                                new Da.Shared.GeometrySubannotation[]
                                                                                {
                                                                                    new(actView.code, actView.name,
                                                                                        Da.Shared.GeometrySubannotationIcon
                                                                                           .None, new Da.Shared.GeometrySubannotationItem[]
                                                                                        { }),
                                                                                })), actGeo.layoutIndex)
                                        : (FSharpValueOption<Da.Shared.GeometryAnnotation>.ValueNone, -1);
                                    activitiesLineItemsList.Add((new ActivityLineItem(actIdx, actView), geometryAnnotation,
                                                                 vertexIndex));
                                }

                                // Orders by annotation center X, then Y, then layout index;
                                // activities without an annotation all share the key (0.0, 0.0,
                                // -1).
                                sortBy(
                                    line => (line.geometryAnnotation.IsSome ? line.geometryAnnotation.Value.centerPoint.X : 0.0,
                                             line.geometryAnnotation.IsSome ? line.geometryAnnotation.Value.centerPoint.Y : 0.0,
                                             line.vertexIndex), activitiesLineItemsList);
                                // From and to calendar version names come from the schedule's
                                // calendar versions; the count given is the number of matched
                                // activities.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.CalendarEditedDescription(
                                                                   schedule.calendars.versions.rawArrayUnsafe[calendarEditedEvt.fromVersionIdx]
                                                                           .name, schedule.calendars.versions.rawArrayUnsafe[calendarEditedEvt.toVersionIdx]
                                                                          .name, activitiesLineItemsList.Count,
                                                                   getProjectNameAndRev(simSettings, inputs),
                                                                   node.pushPull.net, node.summary.netText),
                                                               new Da.Shared.ActivitiesListLineItems(
                                                                   getFlatListSource(Guid.NewGuid(), activitiesLineItemsList.Select(line => line.activityLineItem).ToArray())),
                                                               activitiesLineItemsList.Count > 250
                                                                   ? new
                                                                         Da.Shared.GeometryCalloutData(
                                                                             rendering.Id,
                                                                             Da.Shared.GeometryCalloutDataModule.empty.annotationSetId,
                                                                             Da.Shared.GeometryCalloutDataModule.empty.calloutId,
                                                                             Da.Shared.GeometryCalloutDataModule.empty.barScalar,
                                                                             Da.Shared.GeometryCalloutDataModule.empty.annotations)
                                                                   : new
                                                                         Da.Shared.GeometryCalloutData(
                                                                             rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig,
                                                                             activitiesLineItemsList
                                                                                 .Where(item => item.geometryAnnotation.IsSome)
                                                                                 .Select(item => item.geometryAnnotation.Value)
                                                                                 .ToArray()),
                                                               node.summary);
                            }

                            // Calendar reassignment: one activity, one line item, and a callout
                            // message built from the two calendar names.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedCalendarReassigned calendarReassign)
                            {
                                var calendarReassignEvt = calendarReassign.item;
                                // Unlike the structure and calendar-edit branches, activityGeos is
                                // indexed directly here and in the single-activity branches below,
                                // so the edited activity must have a geometry entry.
                                var actGeos = activityGeos[calendarReassignEvt.activityIdx];
                                // actIdx holds the vertex id: it indexes VertexData for the
                                // annotation anchor, while the view and line item use the event's
                                // activity index.
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(calendarReassignEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(calendarReassignEvt.activityIdx, actView);
                                // Calendar names come from inputs.calendars by the event's from
                                // and to indices and appear in both the callout message and the
                                // description.
                                var calFromStr = inputs.calendars.rawArrayUnsafe[calendarReassignEvt.fromCalendarIdx].name;
                                var calToStr = inputs.calendars.rawArrayUnsafe[calendarReassignEvt.toCalendarIdx].name;
                                var reflectionMsg = $"Assigned Calendar: {calFromStr} → {calToStr}";
                                // createCalendarReassignedAnnotations is reused by the other
                                // single-activity edits below with their own message, so all of
                                // them get annotations of the same shape at the activity's vertex.
                                var anns = createCalendarReassignedAnnotations(actView,
                                                                               rendering.VertexData[actIdx].center,
                                                                               reflectionMsg, node.pushPull);
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.CalendarReassignedDescription(
                                                                   calFromStr, calToStr,
                                                                   getProjectNameAndRev(simSettings, inputs),
                                                                   node.pushPull.net, node.summary.netText),
                                                               new Da.Shared.ActivitiesListLineItems(
                                                                   getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig, anns),
                                                               node.summary);
                            }

                            // Activity type change, with readable labels from getActivityTypeLabel
                            // for both sides.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedActivityTypeChanged actTypeChangedW)
                            {
                                var actTypeChangedEvt = actTypeChangedW.item;
                                var actGeos = activityGeos[actTypeChangedEvt.activityIdx];
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(actTypeChangedEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(actTypeChangedEvt.activityIdx, actView);
                                var prevActType = Annotations.getActivityTypeLabel(actTypeChangedEvt.fromType);
                                var newActType = Annotations.getActivityTypeLabel(actTypeChangedEvt.toType);
                                var anns = createCalendarReassignedAnnotations(
                                    actView, rendering.VertexData[actIdx].center,
                                    $"Activity Type: {prevActType} → {newActType}",
                                    node.pushPull);
                                // Each side is flagged when its type is Task or TaskDependent; the
                                // description gets the activity colour plus flag and label for the
                                // old and new type.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.ActivityTypeChangedDescription(
                                                                   actView.color, actTypeChangedEvt.fromType == Primavera.ActivityType.Task
                                                                                      || actTypeChangedEvt.fromType ==
                                                                                          Primavera.ActivityType
                                                                                                   .TaskDependent,
                                                                   prevActType, actTypeChangedEvt.toType == Primavera.ActivityType.Task
                                                                                    || actTypeChangedEvt.toType ==
                                                                                        Primavera.ActivityType
                                                                                                 .TaskDependent, newActType,
                                                                   getProjectNameAndRev(simSettings, inputs),
                                                                   node.pushPull.net, node.summary.netText),
                                                               new Da.Shared.ActivitiesListLineItems(
                                                                   getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig, anns),
                                                               node.summary);
                            }

                            // Constraint change: the callout message uses the abbreviated
                            // constraints, the description the full text.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedConstraintChanged consChW)
                            {
                                var consChEvt = consChW.item;
                                var actGeos = activityGeos[consChEvt.activityIdx];
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(consChEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(consChEvt.activityIdx, actView);
                                var anns = createCalendarReassignedAnnotations(
                                    actView, rendering.VertexData[actIdx].center,
                                    $"Constraint: {Helpers.printConstraintAbbrev(consChEvt.fromConstraint)} → {Helpers.printConstraintAbbrev(consChEvt.toConstraint)}",
                                    node.pushPull);
                                // A side is flagged when its constraint differs from
                                // AsSoonAsPossible.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.ConstraintChangedDescription(
                                                                   !consChEvt.fromConstraint.Equals(Primavera.ActivityConstraint.AsSoonAsPossible),
                                                                   Helpers.printConstraint(consChEvt.fromConstraint),
                                                                   !consChEvt.toConstraint.Equals(Primavera.ActivityConstraint.AsSoonAsPossible),
                                                                   Helpers.printConstraint(consChEvt.toConstraint),
                                                                   getProjectNameAndRev(simSettings, inputs),
                                                                   node.pushPull.net, node.summary.netText),
                                                               new Da.Shared.ActivitiesListLineItems(
                                                                   getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig, anns),
                                                               node.summary);
                            }

                            // Actual start change: the event sits inside a wrapper that also
                            // carries alsoAdjustedFinish and setRemDur.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedActualStartImproperlyChanged
                                actStartImprChangedW)
                            {
                                var actStartImprChangedP = actStartImprChangedW.item;
                                var actStartImprChangedEvt = actStartImprChangedP.@event;
                                var actGeos = activityGeos[actStartImprChangedEvt.activityIdx];
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(actStartImprChangedEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(actStartImprChangedEvt.activityIdx, actView);
                                // Start values are minute offsets from the planned start mapped to
                                // DateTime; ValueNone stays ValueNone. Example: an offset of 90
                                // gives the planned start plus 1.5 hours.
                                var fromStart = ValueOption.Map(FuncConvert.FromFunc<int, DateTime>(t => plannedStartTimeWallClock.AddMinutes(t)),
                                                                actStartImprChangedEvt.fromStart);
                                var toStart = ValueOption.Map(FuncConvert.FromFunc<int, DateTime>(t => plannedStartTimeWallClock.AddMinutes(t)),
                                                              actStartImprChangedEvt.toStart);
                                // A missing value reads "N/A"; a present one uses
                                // DateTime.ToString with the current culture. The discard arm
                                // never runs, since a value option is either none or some.
                                var fromStartStr = fromStart switch
                                {
                                    var t when t.IsNone => "N/A",
                                    var t when t.IsSome => t.Value.ToString(),
                                    _ => throw new Exception("impossible")
                                };
                                var toStartStr = toStart switch
                                {
                                    var t when t.IsNone => "N/A",
                                    var t when t.IsSome => t.Value.ToString(),
                                    _ => throw new Exception("impossible")
                                };
                                var reflectionMsg =
                                    $"Actual Start: {fromStartStr} → {toStartStr}";
                                var anns = createCalendarReassignedAnnotations(actView, rendering.VertexData[actIdx].center,
                                                                               reflectionMsg, node.pushPull);
                                // The timeline event pointer gives the diff index; that diff's
                                // periodStart in minutes becomes the step's wall-clock start.
                                var eventIdx = TimelineModule.convertToEventPtr(nodePtr).diffIdx;
                                var stepPeriod = partitioned.customized.diffs.rawArrayUnsafe[eventIdx];
                                // true marks a start change; dates pass as nullables, and
                                // setRemDur becomes "Set Rem. Duration: ..." text, or "" when
                                // absent.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.ActualDateImproperlyChangedDescription(
                                                                   true, ValueOption.ToNullable(fromStart), ValueOption.ToNullable(toStart),
                                                                   plannedStartTimeWallClock.AddMinutes(stepPeriod.periodStart.minutes),
                                                                   actStartImprChangedP.alsoAdjustedFinish, UtilFs.ValueOption.getOrElse(
                                                                    "",
                                                                    ValueOption.Map(FuncConvert.FromFunc<int, string>(v =>
                                                                     $"Set Rem. Duration: {Da.Shared.Helpers.getDurationString(FSharpValueOption<double>.ValueNone, v)}"),
                                                                     actStartImprChangedP.setRemDur)),
                                                                   getProjectNameAndRev(simSettings, inputs), node.pushPull.net,
                                                                   node.summary.netText), new Da.Shared.ActivitiesListLineItems(getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig,
                                                                   anns), node.summary);
                            }

                            // Mirror of the start branch for actual finish, with alsoAdjustedStart
                            // in the same slot.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedActualFinishImproperlyChanged
                                actFinishImprChangedW)
                            {
                                var actFinishImprChangedP = actFinishImprChangedW.item;
                                var actFinishImprChangedEvt = actFinishImprChangedP.@event;
                                var actGeos = activityGeos[actFinishImprChangedEvt.activityIdx];
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(actFinishImprChangedEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(actFinishImprChangedEvt.activityIdx, actView);
                                // Finish values are minute offsets from the planned start, mapped
                                // the same way.
                                var fromFinish = ValueOption.Map(FuncConvert.FromFunc<int, DateTime>(t => plannedStartTimeWallClock.AddMinutes(t)),
                                                                 actFinishImprChangedEvt.fromFinish);
                                var toFinish = ValueOption.Map(FuncConvert.FromFunc<int, DateTime>(t => plannedStartTimeWallClock.AddMinutes(t)),
                                                               actFinishImprChangedEvt.toFinish);
                                var fromFinishStr = fromFinish switch
                                {
                                    var t when t.IsNone => "N/A",
                                    var t when t.IsSome => t.Value.ToString(),
                                    _ => throw new Exception("impossible")
                                };
                                var toFinishStr = toFinish switch
                                {
                                    var t when t.IsNone => "N/A",
                                    var t when t.IsSome => t.Value.ToString(),
                                    _ => throw new Exception("impossible")
                                };
                                var reflectionMsg =
                                    $"Actual Finish: {fromFinishStr} → {toFinishStr}";
                                var anns = createCalendarReassignedAnnotations(actView, rendering.VertexData[actIdx].center,
                                                                               reflectionMsg, node.pushPull);
                                var eventIdx = TimelineModule.convertToEventPtr(nodePtr).diffIdx;
                                var stepPeriod = partitioned.customized.diffs.rawArrayUnsafe[eventIdx];
                                // false marks a finish change.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.ActualDateImproperlyChangedDescription(
                                                                   false, ValueOption.ToNullable(fromFinish), ValueOption.ToNullable(toFinish),
                                                                   plannedStartTimeWallClock.AddMinutes(stepPeriod.periodStart.minutes),
                                                                   actFinishImprChangedP.alsoAdjustedStart, UtilFs.ValueOption.getOrElse(
                                                                    "",
                                                                    ValueOption.Map(FuncConvert.FromFunc<int, string>(v =>
                                                                     $"Set Rem. Duration: {Da.Shared.Helpers.getDurationString(FSharpValueOption<double>.ValueNone, v)}"),
                                                                     actFinishImprChangedP.setRemDur)),
                                                                   getProjectNameAndRev(simSettings, inputs), node.pushPull.net,
                                                                   node.summary.netText), new Da.Shared.ActivitiesListLineItems(getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig,
                                                                   anns), node.summary);
                            }

                            // Forecast duration change, shown with the step period it belongs to.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedForecastDurationChanged fcstDurChW)
                            {
                                var fcstDurChEvt = fcstDurChW.item;
                                var actGeos = activityGeos[fcstDurChEvt.activityIdx];
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(fcstDurChEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(fcstDurChEvt.activityIdx, actView);
                                // Durations are formatted with the conversion factors of the
                                // activity's own calendar.
                                var cal = inputs.activities.rawArrayUnsafe[fcstDurChEvt.activityIdx].calendarIdx;
                                var calObj = inputs.calendars.rawArrayUnsafe[cal].conversionFactors;
                                var fcstDurFromEditStr = Helpers.getWorkingDurationString(calObj, fcstDurChEvt.fromDuration);
                                var fcstDurToEditStr = Helpers.getWorkingDurationString(calObj, fcstDurChEvt.toDuration);
                                // The delta is a raw difference, e.g. 480 to 960 gives 480 and a
                                // shrinking duration gives a negative value; it is passed
                                // unformatted.
                                var deltaDur = fcstDurChEvt.toDuration - fcstDurChEvt.fromDuration;
                                var reflectionMsg = $"Rem. Duration: {fcstDurFromEditStr} → {fcstDurToEditStr}";
                                var anns = createCalendarReassignedAnnotations(actView, rendering.VertexData[actIdx].center,
                                                                               reflectionMsg, node.pushPull);
                                // The diff's period start and finish minutes become wall-clock
                                // times and then display strings for the description.
                                var eventIdx = TimelineModule.convertToEventPtr(nodePtr).diffIdx;
                                var stepPeriod = partitioned.customized.diffs.rawArrayUnsafe[eventIdx];
                                var stepStart = plannedStartTimeWallClock.AddMinutes(stepPeriod.periodStart.minutes);
                                var stepEnd = plannedStartTimeWallClock.AddMinutes(stepPeriod.periodFinish.minutes);
                                var (stepPeriodStart, stepPeriodFinish) = Da.Shared.Helpers.getPerformancePeriodDateStrings(stepStart, stepEnd);
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.ForecastDurationChangedDescription(
                                                                   false, stepPeriodStart, stepPeriodFinish, fcstDurFromEditStr,
                                                                   fcstDurToEditStr, deltaDur, getProjectNameAndRev(simSettings, inputs),
                                                                   node.pushPull.net, node.summary.netText),
                                                               new Da.Shared.ActivitiesListLineItems(
                                                                   getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId,
                                                                   node.id, scalarMaxPushPullSizeOrig,
                                                                   anns), node.summary);
                            }

                            // WBS node change for one activity.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedActivityWbsNodeChanged actWbsNodeCh)
                            {
                                var actWbsNodeChgEvt = actWbsNodeCh.item;
                                var actGeos = activityGeos[actWbsNodeChgEvt.activityIdx];
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(actWbsNodeChgEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(actWbsNodeChgEvt.activityIdx, actView);
                                // Codes come from schedule.wbs.nodes by WBS index, while names go
                                // through inputs.wbsNameIdx, which maps a WBS index to a position
                                // in schedule.wbs.names.
                                var wbsFromEdit = schedule.wbs.nodes.rawArrayUnsafe[actWbsNodeChgEvt.fromWbsIdx];
                                var wbsToEdit = schedule.wbs.nodes.rawArrayUnsafe[actWbsNodeChgEvt.toWbsIdx];
                                var wbsFromStr = schedule.wbs.names.rawArrayUnsafe[inputs.wbsNameIdx.rawArrayUnsafe[actWbsNodeChgEvt.fromWbsIdx]];
                                var wbsToStr = schedule.wbs.names.rawArrayUnsafe[inputs.wbsNameIdx.rawArrayUnsafe[actWbsNodeChgEvt.toWbsIdx]];
                                var reflectionMsg = $"WBS: {wbsFromStr} → {wbsToStr}";
                                var anns = createCalendarReassignedAnnotations(actView, rendering.VertexData[actIdx].center,
                                                                               reflectionMsg, node.pushPull);
                                // This description takes code and name for both sides and, unlike
                                // most, no push/pull values.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.ActivityWbsNodeChangedDescription(
                                                                   wbsFromEdit.code, wbsFromStr,
                                                                   wbsToEdit.code, wbsToStr,
                                                                   getProjectNameAndRev(simSettings, inputs)),
                                                               new Da.Shared.ActivitiesListLineItems(getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig,
                                                                   anns), node.summary);
                            }

                            // Activity rename: both names come from network.activityNames by the
                            // event's name indices.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedActivityNameChanged actNameCh)
                            {
                                var actNameChgEvt = actNameCh.item;
                                var actGeos = activityGeos[actNameChgEvt.activityIdx];
                                var actIdx = actGeos.vertexId;
                                var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(actNameChgEvt.activityIdx));
                                var actLineItem = new ActivityLineItem(actNameChgEvt.activityIdx, actView);
                                var nameFromStr = network.activityNames.rawArrayUnsafe[actNameChgEvt.fromNameIdx];
                                var nameToStr = network.activityNames.rawArrayUnsafe[actNameChgEvt.toNameIdx];
                                var reflectionMsg = $"Name: {nameFromStr} → {nameToStr}";
                                var anns = createCalendarReassignedAnnotations(actView, rendering.VertexData[actIdx].center,
                                                                               reflectionMsg, node.pushPull);
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.NameChangedDescription(nameFromStr, nameToStr,
                                                                   getProjectNameAndRev(simSettings, inputs)),
                                                               new Da.Shared.ActivitiesListLineItems(getFlatListSource(Guid.NewGuid(), new[] { actLineItem })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId, node.id, scalarMaxPushPullSizeOrig,
                                                                   anns), node.summary);
                            }

                            // Lag change concerns a relationship rather than an activity; both
                            // lags are formatted with the predecessor's calendar hours per day.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedLagChanged lagCh)
                            {
                                var lagChgEvt = lagCh.item;
                                var act1 = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(lagChgEvt.predecessorIdx));
                                var act2 = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(lagChgEvt.successorIdx));
                                var cal = inputs.activities.rawArrayUnsafe[lagChgEvt.predecessorIdx].calendarIdx;
                                var numHrsPerDay = inputs.calendars.rawArrayUnsafe[cal].conversionFactors.HoursPerDay;
                                var origStr = Da.Shared.Helpers.getDurationString(FSharpValueOption<double>.NewValueSome(numHrsPerDay),
                                                                        lagChgEvt.fromLag);
                                var newStr = Da.Shared.Helpers.getDurationString(FSharpValueOption<double>.NewValueSome(numHrsPerDay),
                                                                       lagChgEvt.toLag);
                                var reflectionMsg = $"Lag: {origStr} → {newStr}";
                                // The relationship's geometry variant picks the anchor: tree and
                                // non-tree edges annotate the edge at its annotation point, a
                                // collapsed relationship annotates node _nodeId at its center. The
                                // raw index is used as id, with no offset.
                                var rel = relGeos[lagChgEvt.relIdx];
                                var (idx, elType, pt) = rel switch
                                {
                                    Trees.RelationshipGeometry.TreeEdge
                                    { _treeEdgeId: var treeEdgeId } =>
                                        (treeEdgeId, Da.Shared.GeometryType.Edge,
                                         getEdgeAnnotationPoint(rendering.EdgeStaticData[treeEdgeId])),
                                    Trees.RelationshipGeometry.NonTreeEdge
                                    { _nonTreeEdgeId: var nonTreeEdgeId } =>
                                        (nonTreeEdgeId, Da.Shared.GeometryType.Edge,
                                         getEdgeAnnotationPoint(rendering.EdgeStaticData[nonTreeEdgeId])),
                                    Trees.RelationshipGeometry.Collapsed
                                    { _nodeId: var nodeId } =>
                                        (nodeId, Da.Shared.GeometryType.Node, rendering.VertexData[nodeId].center),
                                    _ => throw new Exception("impossible")
                                };
                                // The relationship type comes from network.relationships by the
                                // same relIdx used for the geometry.
                                var annRel = network.relationships.rawArrayUnsafe[lagChgEvt.relIdx];
                                var annRelDir = Helpers.printRelTypeAbbrev(annRel.relType);
                                // Push/pull summary for the callout item built from node totals;
                                // its duration text uses the absolute net, so nets of -3 and 3
                                // give the same text.
                                var summary =
                                    new Da.Shared.PushPullSummary((double)node.pushPull.push, (double)node.pushPull.pull,
                                                                  (double)node.pushPull.net,
                                                                  Da.Shared.Helpers.getDurationString(
                                                                      FSharpValueOption<double>.ValueNone,
                                                                      Math.Abs(node.pushPull.net)));
                                // Two line items, predecessor then successor, sharing the
                                // relationship's geometry id.
                                var r1 = new ActivityOrRelationshipLineItem(FSharpValueOption<int>.NewValueSome(idx), act1,
                                                                            Da.Shared.StructureChangesLineItemType
                                                                                .RelationshipPredecessor, annRelDir, false,
                                                                            false);
                                var r2 = new ActivityOrRelationshipLineItem(FSharpValueOption<int>.NewValueSome(idx), act2,
                                                                            Da.Shared.StructureChangesLineItemType
                                                                                .RelationshipSuccessor, annRelDir, false,
                                                                            false);

                                // The flags tell whether the old and new lag are non-zero; the
                                // callout holds one annotation with one subannotation whose item
                                // carries the message and the summary.
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.LagChangedDescription(lagChgEvt.fromLag != 0,
                                                                                                   origStr,
                                                                                                   lagChgEvt.toLag != 0,
                                                                                                   newStr,
                                                                                                   getProjectNameAndRev(simSettings, inputs),
                                                                                                   node.pushPull.net,
                                                                                                   node.summary.netText),
                                                               new Da.Shared.RelationshipsListLineItems(getFlatListSource(Guid.NewGuid(), new[] { r1, r2 })),
                                                               new Da.Shared.GeometryCalloutData(
                                                                   rendering.Id, annotationSetId,
                                                                   node.id, scalarMaxPushPullSizeOrig,
                                                                   new[]
                                                                   {
                                                                       new Da.Shared.GeometryAnnotation(idx, elType, pt, new[]
                                                                       {
                                                                           new Da.Shared.GeometrySubannotation($"{act1.code} ⮞ {annRelDir} ⮞ {act2.code}",
                                                                                                     $"{act1.name} ⮞ {act2.name}",
                                                                                                     Da.Shared.GeometrySubannotationIcon
                                                                                                        .None, new
                                                                                                         Da.Shared.GeometrySubannotationItem[]
                                                                                                         {
                                                                                                             new(reflectionMsg,
                                                                                                                 summary),
                                                                                                         })
                                                                       }),
                                                                   }), node.summary);
                            }

                            // WBS node rename: no activity or geometry is involved, so the line
                            // items are empty and the callout is GeometryCalloutDataModule.empty
                            // itself, without this rendering's id.
                            if (editEvt is AnnotatedSyntheticEvent.AnnotatedWbsNodeNameChanged wbsNodeNmCh)
                            {
                                var wbsNodeNmChgEvt = wbsNodeNmCh.item;
                                var wbs = schedule.wbs.nodes.rawArrayUnsafe[wbsNodeNmChgEvt.wbsIdx];
                                // Names are indexed directly by the event's name indices, unlike
                                // the WBS change branch, which maps through wbsNameIdx.
                                var wbsNameFromStr = schedule.wbs.names.rawArrayUnsafe[wbsNodeNmChgEvt.fromNameIdx];
                                var wbsNameToStr = schedule.wbs.names.rawArrayUnsafe[wbsNodeNmChgEvt.toNameIdx];
                                return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Group,
                                                               new Da.Shared.WbsNodeNameChangedDescription(wbs.code,
                                                                   wbsNameFromStr, wbsNameToStr,
                                                                   getProjectNameAndRev(simSettings, inputs)),
                                                               new Da.Shared.EmptyLineItems(),
                                                               Da.Shared.GeometryCalloutDataModule.empty,
                                                               node.summary);
                            }

                            // An edit variant that no branch above handles ends here.
                            throw new Exception("impossible");
                        }

                        // Progress path: the simulated event's sub-events become per-activity line
                        // items and node annotations.
                        var activityOrDelayList = new List<ActivityOrDelayLineItem>();
                        var tAnns = new List<Da.Shared.GeometryAnnotation>();
                        // getSubEvents yields the sub-events of this partition of the simulated
                        // event.
                        var subEvents = TimelineModule.getSubEvents(simEvt, inputs, nodePtr.timeline, partition);
                        var subEventsByActivity = new Microsoft.Collections.Extensions.MultiValueDictionary<int, TimelineSubEvent>();
                        var subEventGroups = new List<KeyValuePair<int, IReadOnlyCollection<TimelineSubEvent>>>();
                        var activitySubEvents = new List<TimelineSubEvent>();
                        var geometrySubannotationItemListTL = new List<Da.Shared.GeometrySubannotationItem>();
                        // Sub-events are grouped by activity index so each activity gets one
                        // header and one annotation.
                        for (var i = 0; i < subEvents.Length; i++)
                        {
                            var se = subEvents[i];
                            subEventsByActivity.Add(se.activityIdx, se);
                        }

                        subEventGroups.AddRange(subEventsByActivity);
                        // Activity groups are ordered by total push, then total pull, then total
                        // delayed, with the activity index as the last tie-break.
                        sortBy(actGroup => (actGroup.Value.Sum(s => s.pushPull.push),
                                            actGroup.Value.Sum(s => s.pushPull.pull),
                                            actGroup.Value.Sum(s => s.pushPull.delayed),
                                            actGroup.Key), subEventGroups);
                        // nAPLA counts activities with any sub-event push above zero and nAPLD
                        // those with any pull above zero; an activity with push on one sub-event
                        // and pull on another counts in both.
                        var nAPLA = 0;
                        var nAPLD = 0;
                        foreach (var kvp in subEventGroups)
                        {
                            // Each activity first gets a header line item with empty text, summary
                            // and sequence, followed by one Delay item per sub-event.
                            var actView = views.activities.GetActivityView(FSharpValueOption<int>.NewValueSome(kvp.Key));
                            var gets = new ActivityOrDelayLineItem(kvp.Key, actView, "",
                                                                   Da.Shared.PushPullSummaryModule.empty,
                                                                   Da.Shared.PushPullSequenceModule.empty,
                                                                   Da.Shared.ActivityOrDelayLineItemType.Activity);
                            activityOrDelayList.Add(gets);
                            // Scratch list refilled for every activity.
                            activitySubEvents.Clear();
                            activitySubEvents.AddRange(kvp.Value);
                            // Within an activity, sub-events are ordered by kind: postponement,
                            // early start, stall, early finish.
                            sortBy(d => SubEventTypeOrder.Instance.Invoke(d), activitySubEvents);
                            // Per-activity flags feeding nAPLA and nAPLD.
                            var isAp = false;
                            var isAd = false;
                            geometrySubannotationItemListTL.Clear();
                            for (var i = 0; i < activitySubEvents.Count; i++)
                            {
                                var s = activitySubEvents[i];
                                var getsD = new ActivityOrDelayLineItem(kvp.Key, actView, s.description, s.pushPull, s.sequence,
                                                                        Da.Shared.ActivityOrDelayLineItemType.Delay);
                                activityOrDelayList.Add(getsD);
                                // Only sub-events with positive push or pull become callout items;
                                // every sub-event becomes a line item, so one with push and pull
                                // of 0 is listed but not drawn.
                                if (s.pushPull.push > 0.0 || s.pushPull.pull > 0.0)
                                {
                                    var gsaiT = new Da.Shared.GeometrySubannotationItem(s.description, s.pushPull);
                                    geometrySubannotationItemListTL.Add(gsaiT);
                                    if (s.pushPull.push > 0.0) isAp = true;
                                    if (s.pushPull.pull > 0.0) isAd = true;
                                }
                            }

                            if (isAp) nAPLA++;
                            if (isAd) nAPLD++;
                            // Activities with at least one callout item get a Node annotation
                            // keyed by activity index at its vertex center; activityGeos is
                            // indexed directly, so such an activity needs geometry.
                            if (geometrySubannotationItemListTL.Count > 0)
                            {
                                // Callout items appear in the reverse of that order.
                                geometrySubannotationItemListTL.Reverse();
                                var gel = new Da.Shared.GeometrySubannotation(actView.code, actView.name,
                                                                    Da.Shared.GeometrySubannotationIcon.None,
                                                                    geometrySubannotationItemListTL
                                                                       .ToArray());
                                tAnns.Add(new Da.Shared.GeometryAnnotation(kvp.Key, Da.Shared.GeometryType.Node,
                                                                 rendering.VertexData[activityGeos[kvp.Key].vertexId].center,
                                                                 new[] { gel }));
                            }
                        }

                        // The activity count is the number of distinct activity keys; the net
                        // push/pull is passed both among the totals and beside the summary text.
                        var descriptionTL = new
                            Da.Shared.ProgressDescription(node.period, subEventsByActivity.Count,
                                                          nAPLA, nAPLD,
                                                          node.pushPull.push, node.pushPull.pull, node.pushPull.net,
                                                          getProjectNameAndRev(simSettings, inputs),
                                                          node.pushPull.net, node.summary.netText);
                        // Callout for all activity annotations, scaled by the timeline's maximum
                        // push/pull.
                        var cdTL = new Da.Shared.GeometryCalloutData(
                            rendering.Id, annotationSetId, node.id,
                            scalarMaxPushPullSizeOrig,
                            tAnns.ToArray());
                        // Progress is the only node type built from the sub-event breakdown.
                        return new TimelineNodeDetails(node.title.fragments, Da.Shared.TimelineNodeType.Progress,
                                                       descriptionTL, new Da.Shared.ActivityDelayListLineItems(
                                                           getFlatListSource(Guid.NewGuid(), activityOrDelayList.ToArray())),
                                                       cdTL, node.summary);
                    // Period nodes: start and finish dates, no line items, and a callout that
                    // keeps only the rendering id.
                    case TimelineNodeType.TimelinePeriod periodW:
                        var periodDates = periodW.item;
                        return new TimelineNodeDetails(node.title.fragments,
                                                       Da.Shared.TimelineNodeType.Period,
                                                       new Da.Shared.PeriodDescription(
                                                           periodDates.periodStartDate, periodDates.periodFinishDate,
                                                           getProjectNameAndRev(simSettings, inputs),
                                                           node.pushPull.net, node.summary.netText),
                                                       new Da.Shared.EmptyLineItems(),
                                                       new Da.Shared.GeometryCalloutData(
                                                           rendering.Id,
                                                           Da.Shared.GeometryCalloutDataModule.empty.annotationSetId,
                                                           Da.Shared.GeometryCalloutDataModule.empty.calloutId,
                                                           Da.Shared.GeometryCalloutDataModule.empty.barScalar,
                                                           Da.Shared.GeometryCalloutDataModule.empty.annotations),
                                                       node.summary);
                }

                // Reached only when the node's type matches none of the cases.
                throw new Exception("impossible");
            }
        }
    }
}
