using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Da;
using Da.Shared;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using Xunit;
using static Da.Annotations.TimelineNodeDetailsModule;

namespace Da.Tests
{
    /// <summary>The loaded dataset's view state: details, network and Gantt inputs, hover cards, search.</summary>
    public class ViewStateTests
    {
        /// <summary>
        /// One load is shared by every test in the class, so a test that writes into it affects the
        /// others.
        /// </summary>
        private static readonly Lazy<Annotations.sn> loaded = new Lazy<Annotations.sn>(() =>
        {
            var paths = new[] { "update1.xer", "update2.xer", "update3.xer" }.Select(f => Path.Combine(AppContext.BaseDirectory, "data", f)).ToArray();
            var result = DatasetManagement.loadFiles(new Types.ApplicationContext(), paths);
            // On failure the message shows the load error text.
            Assert.True(result.IsOk, result.IsOk ? "" : result.ErrorValue);
            return result.ResultValue;
        });

        /// <summary>
        /// An activity's id is its position in activityCodes; IndexOf gives −1 for an unknown code.
        /// </summary>
        private static int idOf(Annotations.sn model, string code) =>
            System.Array.IndexOf(model.unifiedSchedule.network.activityCodes.rawArrayUnsafe, code);

        /// <summary>
        /// Each call starts from a fresh Program.init state and selects only the given node id, so
        /// selections never build on one another.
        /// </summary>
        private static Annotations.TimelineNodeDetails select(Annotations.sn model, TimelineNode node) =>
            Program.aig(Program.init().Item1,
                FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
                    new ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.ValueNone, node.id, Controls.SuperListBoxSelectionOffsetMode.Nearest)),
                model, null).timelineState.nodeDetails;

        /// <summary>
        /// ToList runs every selection now, not at each enumeration.
        /// </summary>
        private static IEnumerable<Annotations.TimelineNodeDetails> periodDetails(Annotations.sn model, int period) =>
            model.partitioned.timeline.nodes.rawArrayUnsafe.Where(node => node.periodIdx == period).Select(node => select(model, node)).ToList();

        /// <summary>(line type, activity code) of every line of a structure change's four sections.</summary>
        private static List<(string section, StructureChangesLineItemType type, string code)> structureLines(StructureChangesLineItems items) =>
            items.structureChangesListSource.Sections.SelectMany((section, idx) => section.Elements.Cast<ActivityOrRelationshipLineItem>()
                .Select(item => (new[] { "removedRels", "removedActs", "addedRels", "addedActs" }[idx], item.lineType, item.activityView.code))).ToList();

        [Fact]
        public void PeriodNodeShowsItsDatesAndNoLines()
        {
            var model = loaded.Value;
            var details = select(model, model.partitioned.timeline.periodNodes.rawArrayUnsafe[0]);
            Assert.Equal(Da.Shared.TimelineNodeType.Period, details.nodeType);
            var description = Assert.IsType<PeriodDescription>(details.description);
            Assert.Equal(new DateTime(2025, 1, 6, 8, 0, 0), description.periodStartDate);
            Assert.Equal(new DateTime(2025, 1, 20, 8, 0, 0), description.periodFinishDate);
            Assert.IsType<EmptyLineItems>(details.lineItems);
        }

        [Fact]
        public void StructureChangeListsTheAddedActivityAndTheChangedRelationships()
        {
            // Update 2 adds A1045 between A1030 and A1060 and drops A1010 -> A1030.
            var model = loaded.Value;
            // Period 0 spans update1 to update2.
            var lines = periodDetails(model, 0).Select(d => d.lineItems).OfType<StructureChangesLineItems>().SelectMany(structureLines).ToList();
            Assert.Contains(("addedActs", StructureChangesLineItemType.Activity, "A1045"), lines);
            Assert.Contains(("addedRels", StructureChangesLineItemType.RelationshipPredecessor, "A1030"), lines);
            Assert.Contains(("addedRels", StructureChangesLineItemType.RelationshipSuccessor, "A1045"), lines);
            Assert.Contains(("addedRels", StructureChangesLineItemType.RelationshipPredecessor, "A1045"), lines);
            Assert.Contains(("addedRels", StructureChangesLineItemType.RelationshipSuccessor, "A1060"), lines);
            Assert.Contains(("removedRels", StructureChangesLineItemType.RelationshipPredecessor, "A1010"), lines);
            Assert.Contains(("removedRels", StructureChangesLineItemType.RelationshipSuccessor, "A1030"), lines);
            // A1010 loses a relationship but stays, so nothing lands in the removed activities
            // section.
            Assert.DoesNotContain(lines, line => line.section == "removedActs");
        }

        [Fact]
        public void GroupNodeSummarisesItsEventsWithoutLines()
        {
            var model = loaded.Value;
            var groups = model.partitioned.timeline.nodes.rawArrayUnsafe.Where(node => node.nodeType is Da.TimelineNodeType.NodeGroup).ToList();
            Assert.NotEmpty(groups);
            foreach (var group in groups)
            {
                var details = select(model, group);
                Assert.Equal(Da.Shared.TimelineNodeType.Group, details.nodeType);
                var description = Assert.IsType<ScheduleEditGroupDescription>(details.description);
                Assert.True(description.numTimelineEventDescendents > 0);
                Assert.IsType<EmptyLineItems>(details.lineItems);
            }
        }

        [Fact]
        public void ProgressNodesListOnlyTheActivitiesThatProgressed()
        {
            // In the first period A1000 and A1010 run to plan; only A1020 starts late and stalls.
            var model = loaded.Value;
            var progress = periodDetails(model, 0).Where(d => d.nodeType == Da.Shared.TimelineNodeType.Progress).ToList();
            Assert.NotEmpty(progress);
            // The cast throws if a progress node carries other line items. Only section 0 is read.
            var codes = progress.SelectMany(d => ((ActivityDelayListLineItems)d.lineItems).activitiyDelaysListSource.Sections[0].Elements.Cast<ActivityOrDelayLineItem>())
                .Where(item => item.type == ActivityOrDelayLineItemType.Activity).Select(item => item.activityView.code).ToHashSet();
            Assert.Equal(new[] { "A1020" }, codes);
        }

        [Fact]
        public void LineItemsNameTheirActivityAndShowTheirCalloutsOnThePage()
        {
            var model = loaded.Value;
            var (node, details) = model.partitioned.timeline.nodes.rawArrayUnsafe.Select(n => (n, select(model, n)))
                .First(x => x.Item2.lineItems is StructureChangesLineItems items && structureLines(items).Contains(("addedActs", StructureChangesLineItemType.Activity, "A1045")));
            var simulation = model.partitioned.simulated.simulations.rawArrayUnsafe[node.periodIdx];
            // Section 3 holds the added activities, and A1045 is the only one, so element 0 is it.
            // ElementHandle(3, 0) below names the same line.
            var added = (ActivityOrRelationshipLineItem)((StructureChangesLineItems)details.lineItems).structureChangesListSource.Sections[3].Elements[0];
            Assert.Equal(idOf(model, "A1045"), getLineItemActivityId(details, simulation, node.partition, new ElementHandle(3, 0)).Value);
            // A page holding the line's id makes its callout visible; the empty page hides it
            // again.
            updateCalloutVisibilityInLineItems(new AnnotationPage(new[] { added.id.Value }), simulation, node.partition, details);
            Assert.True(added.IsCalloutVisible);
            Assert.Contains(details.geometryCalloutData.annotations, annotation => annotation.id == added.id.Value);
            updateCalloutVisibilityInLineItems(new AnnotationPage(new int[0]), simulation, node.partition, details);
            Assert.False(added.IsCalloutVisible);
        }

        [Fact]
        public void GanttHasABarPerActivityAndOneForNoActivity()
        {
            // Update 1: Design (40 h on the 5-day calendar) runs from the project start through Friday.
            var model = loaded.Value;
            var bars = model.ganttView.renderInputs.BarData;
            // The extra bar is for the "no activity" entry.
            Assert.Equal(model.unifiedSchedule.network.activityCodes.rawArrayUnsafe.Length + 1, bars.Length);
            // Design is 40 h on the 5-day calendar: Monday 6 January 08:00 to Friday 10 January
            // 17:00.
            Assert.Equal(new GanttBar(new DateTime(2025, 1, 6, 8, 0, 0), new DateTime(2025, 1, 10, 17, 0, 0)), bars[idOf(model, "A1010")]);
            Assert.Equal("A1010 Design", model.ganttView.actCodeAndNameLabels.rawArrayUnsafe[idOf(model, "A1010")]);
        }

        [Theory]
        [InlineData("a104", false, new[] { "A1040", "A1045" })]
        [InlineData("FOUND", false, new[] { "A1030" })]
        [InlineData("", true, new[] { "", "A1000", "A1040", "A1045" })]
        public void SearchMatchesCodeOrNameAndKeepsTheNoActivityEntry(string text, bool firstMatches, string[] someCodes)
        {
            var views = new Annotations.GlobalActivityViews(
                new Types.GlobalActivityView(FSharpValueOption<int>.ValueNone, "", "(no activity)", Helpers.Colors.gray),
                new[] { ("A1000", "Start"), ("A1030", "Foundations"), ("A1040", "Framing"), ("A1045", "Plumbing") }
                    .Select((a, id) => new Types.GlobalActivityView(FSharpValueOption<int>.NewValueSome(id), a.Item1, a.Item2, Helpers.Colors.gray)).ToArray());
            var section = Assert.Single(((ISearchableListSource)views).Query(text));
            Assert.Equal(!firstMatches, section.IsFirstElementPhantom);
            var shown = section.SortedVisibleElementIdxs.Select(idx => views.GetActivityView(new ElementHandle(0, idx)).code).ToList();
            Assert.Equal(0, section.SortedVisibleElementIdxs[0]);
            Assert.Equal(someCodes.Where(c => c != "").Prepend("").ToList(), text == "" ? shown.Where(someCodes.Contains).ToList() : shown);
            // A handle and an id name the same view.
            var handle = views.GetActivityElementHandle(FSharpValueOption<int>.NewValueSome(3));
            // Same is identity: a handle and an id lead to one view object.
            Assert.Same(views.GetActivityView(FSharpValueOption<int>.NewValueSome(3)), views.GetActivityView(handle));
            Assert.Equal("", views.GetActivityView(FSharpValueOption<int>.ValueNone).code);
        }

        [Fact]
        public void HoverCardShowsTheActivityAndItsDrawnNeighbours()
        {
            // In update 1, A1030 follows A1010 and A1020 and leads to A1040.
            var model = loaded.Value;
            var geometry = model.partitioned.analyzed.structures.rawArrayUnsafe[0].geometry;
            int vertex(string code) => geometry.activityGeometries[idOf(model, code)].vertexId;
            var card = ((IVertexHoverDataLookup)model).Query(vertex("A1030"));
            Assert.Equal("A1030", card.vertex.Item.code);
            Assert.Equal("Foundations", card.vertex.Item.name);
            // Predecessor order is not fixed, so both sides are sorted.
            Assert.Equal(new[] { vertex("A1010"), vertex("A1020") }.OrderBy(v => v), card.predecessors.Select(p => p.vertexId).OrderBy(v => v));
            Assert.Equal(new[] { vertex("A1040") }, card.successors.Select(p => p.vertexId));
            Assert.All(card.predecessors.Concat(card.successors), pair => Assert.NotNull(pair.edgeId));
        }

        [Fact]
        public void NetworkHasOneVertexPerDrawnActivityAndEdgesJoinTheirActivities()
        {
            var model = loaded.Value;
            var rendering = model.networkView.renderInputs;
            var geometry = model.partitioned.analyzed.structures.rawArrayUnsafe[0].geometry;
            var network = model.unifiedSchedule.network;
            Assert.Equal(geometry.vertexCount, rendering.VertexData.Length);
            // The drawing is laid out for every activity; those not yet in update 1 are hidden.
            Assert.Equal(8, rendering.VertexData.Count(v => v.style == VertexStyle.Normal));
            Assert.Equal(VertexStyle.Hidden, rendering.VertexData[geometry.activityGeometries[idOf(model, "A1045")].vertexId].style);
            // Eight distinct centres mean no two drawn vertices overlap.
            Assert.Equal(8, rendering.VertexData.Where(v => v.style == VertexStyle.Normal).Select(v => v.center).Distinct().Count());
            var hidden = new List<string>();
            int shownEdges = 0;
            foreach (var kv in geometry.relationshipGeometries)
            {
                // Collapsed and any other geometries have no edge slot and are skipped through −1.
                int edgeId = kv.Value switch
                {
                    Trees.RelationshipGeometry.TreeEdge e => e._treeEdgeId,
                    Trees.RelationshipGeometry.NonTreeEdge e => e._nonTreeEdgeId,
                    _ => -1,
                };
                if (edgeId < 0) continue;
                var rel = network.relationships.rawArrayUnsafe[kv.Key];
                Assert.Equal(rendering.VertexData[geometry.activityGeometries[rel.predecessor].vertexId].center, rendering.EdgeStaticData[edgeId].center1);
                Assert.Equal(rendering.VertexData[geometry.activityGeometries[rel.successor].vertexId].center, rendering.EdgeStaticData[edgeId].center2);
                if (rendering.EdgeVisibility[edgeId]) shownEdges++;
                else hidden.Add($"{network.activityCodes.rawArrayUnsafe[rel.predecessor]}-{network.activityCodes.rawArrayUnsafe[rel.successor]}");
            }
            Assert.Equal(8, shownEdges);
            // Each hidden edge touches A1045 or is otherwise absent from update 1.
            Assert.Equal(new[] { "A1030-A1045", "A1040-A1060", "A1045-A1060" }, hidden.OrderBy(h => h));
        }

        [Fact]
        public void LayoutCentresFathersOverTheirChildrenAndDrawsEveryEdge()
        {
            // 0 -> 1 -> 3 and 0 -> 2 as tree edges, 2 -> 3 as a non-tree edge; vertex 4 has no activity.
            var rels = new[] { (0, 1), (0, 2), (1, 3), (2, 3) }
                .Select((r, id) => new Types.UnifiedRel(id, r.Item1, r.Item2, Primavera.RelationshipType.FinishToStart)).ToArray();
            var network = new Types.UnifiedNetwork(new TypedIndexArray<string>(new[] { "A", "B", "C", "D" }), new TypedIndexArray<string>(new[] { "a", "b", "c", "d" }), new TypedIndexArray<Types.UnifiedRel>(rels));
            // Five vertices for four activities leaves vertex 4 without one.
            var geometry = new ScheduleStructure.StructureGeometry(
                Enumerable.Range(0, 4).ToDictionary(id => id, id => new Trees.ActivityGeometry(id, 0)),
                new Dictionary<int, Trees.RelationshipGeometry>
                {
                    [0] = new Trees.RelationshipGeometry.TreeEdge(0), [1] = new Trees.RelationshipGeometry.TreeEdge(1),
                    [2] = new Trees.RelationshipGeometry.TreeEdge(2), [3] = new Trees.RelationshipGeometry.NonTreeEdge(3),
                }, 5, 4);
            var rendering = Annotations.layoutNetwork(geometry, network);
            var c = rendering.VertexData.Select(v => v.center).ToArray();
            // Columns are 200 apart by depth along tree edges. D sits one column past its tree
            // father B; the non-tree edge from C does not move it.
            Assert.Equal(new[] { 0.0, 200.0, 200.0, 400.0 }, c.Take(4).Select(p => p.X));
            // Siblings are 60 apart with the father centred between them; D stays level with B.
            Assert.Equal(60.0, Math.Abs(c[2].Y - c[1].Y));
            Assert.Equal((c[1].Y + c[2].Y) / 2, c[0].Y);
            Assert.Equal(c[1].Y, c[3].Y);
            Assert.Equal(VertexStyle.Unused, rendering.VertexData[4].style);
            // Edge data keeps relationship id order, the non-tree edge included.
            Assert.Equal(rels.Select(r => (c[r.predecessor], c[r.successor])), rendering.EdgeStaticData.Select(e => (e.center1, e.center2)));
        }

        /// <summary>
        /// Six colour modes; label modes cycle through three by tag % 3.
        /// </summary>
        public static IEnumerable<object[]> ColorModes() =>
            Enumerable.Range(0, 6).Select(tag => new object[] { tag });

        [Theory]
        [MemberData(nameof(ColorModes))]
        public void ColoursAndLabelsFollowTheModes(int colorTag)
        {
            var model = loaded.Value;
            var view = model.networkView;
            var rendering = view.renderInputs;
            var geometry = model.partitioned.analyzed.structures.rawArrayUnsafe[0].geometry;
            int vertex(string code) => geometry.activityGeometries[idOf(model, code)].vertexId;
            var colorsMode = Program.colorModes[colorTag];
            var labelsMode = Program.labelModes[colorTag % 3];
            // Only the colour and label modes differ from the loaded model.
            var changed = new Annotations.sn(model.name, model.simulationSettings, model.unifiedSchedule, model.partitioned, model.timelineState, model.scheduleCache,
                new Annotations.NetworkViewState(view.isLegendPaneExpanded, colorsMode, labelsMode, view.showNearCritical, view.nearCriticalThreshold, view.nearCriticalThresholdMax,
                    view.annotations, rendering, view.singleActCodeAndNameLabels, view.chainCodeOnlyLabelCache, view.chainCodeAndNameLabelCache),
                model.ganttView, model.scheduleElementViews, model.activityFind);
            // The assertions read colours and labels back from the rendering object handed in. The
            // refresh is therefore expected to write into it, and that object belongs to the
            // shared loaded model too.
            Annotations.refreshNetworkRenderInputs(changed);
            Color color(string code) => rendering.VertexColors[vertex(code)];
            var views = model.scheduleElementViews;
            var bars = model.ganttView.renderInputs.BarData;
            switch (colorTag)
            {
                case 0:
                    Assert.All(new[] { "A1000", "A1030", "A1050" }, code => Assert.Equal(Helpers.Colors.gray, color(code)));
                    break;
                case 1:
                    // Design, Construction and Closeout each have a colour of their own.
                    Assert.Equal(color("A1030"), color("A1050"));
                    Assert.Equal(color("A1000"), color("A1020"));
                    Assert.Equal(3, new[] { "A1010", "A1030", "A1070" }.Select(color).Distinct().Count());
                    break;
                case 2:
                    Assert.Equal(color("A1010"), color("A1030"));
                    Assert.NotEqual(color("A1010"), color("A1020"));
                    break;
                case 3:
                    // A1050 must start on or after 2025-02-17.
                    Assert.Equal(Annotations.ActivityConstraintColors.startOnOrAfter, color("A1050"));
                    Assert.Equal(Annotations.ActivityConstraintColors.asap, color("A1030"));
                    break;
                default:
                    // Mode 4 colours by the bar's start, mode 5 by its finish.
                    var bar = bars[idOf(model, "A1060")];
                    Assert.Equal(views.timeColorer.GetColor(colorTag == 4 ? bar.start : bar.finish), color("A1060"));
                    // The hover card names the month band too.
                    var card = ((IVertexHoverDataLookup)changed).Query(vertex("A1060"));
                    Assert.Equal(views.timeColorer.GetLabel(colorTag == 4 ? bar.start : bar.finish), card.vertex.Item.customText);
                    break;
            }
            // Labels by tag % 3: none, code, then code and name.
            Assert.Equal(new[] { "", "A1030", "A1030 Foundations" }[colorTag % 3], rendering.VertexLabels[vertex("A1030")]);
        }

        [Fact]
        public void GeometryBatchHidesRemovedAndShowsAddedElements()
        {
            var vertices = new VertexData[3];
            var edgeStyles = new[] { EdgeStyle.Critical, EdgeStyle.Critical };
            var edgeVisibility = new[] { true, false };
            var actGeos = new Dictionary<int, Trees.ActivityGeometry> { [10] = new(0, 0), [11] = new(1, 0), [12] = new(2, 0) };
            var relGeos = new Dictionary<int, Trees.RelationshipGeometry> { [20] = new Trees.RelationshipGeometry.TreeEdge(0), [21] = new Trees.RelationshipGeometry.NonTreeEdge(1), [22] = new Trees.RelationshipGeometry.Collapsed(2, 0) };
            var batch = new ScheduleStructure.abe(
                new[] { new ScheduleStructure.abc(new[] { 12 }, new[] { 21, 22 }) },
                new[] { new ScheduleStructure.abc(new[] { 11 }, new int[0]) },
                new int[0], new[] { 20 });
            new Program.ApplyGeometryBatch(vertices, edgeStyles, edgeVisibility, actGeos, relGeos).Invoke(batch);
            // Activity 11 ends hidden while 10 and 12 end drawn normally.
            Assert.Equal(new[] { VertexStyle.Normal, VertexStyle.Hidden, VertexStyle.Normal }, vertices.Select(v => v.style));
            // Relationship 20's edge goes from shown to hidden, and 21's from hidden to shown. The
            // collapsed 22 has no edge slot.
            Assert.Equal(new[] { false, true }, edgeVisibility);
            // Both edges drop their Critical style, the one just hidden included.
            Assert.Equal(new[] { EdgeStyle.Normal, EdgeStyle.Normal }, edgeStyles);
        }

        [Theory]
        [InlineData(Primavera.ActivityType.Task, "Task Dependent")]
        [InlineData(Primavera.ActivityType.ResourceDependent, "Resource Dependent")]
        [InlineData((Primavera.ActivityType)7, "Unknown")]
        public void ActivityTypeLabels(Primavera.ActivityType type, string label) =>
            Assert.Equal(label, Annotations.getActivityTypeLabel(type));

        [Fact]
        public void SingleActivityCalloutKeepsPushAndPullApart()
        {
            var view = new Types.GlobalActivityView(FSharpValueOption<int>.NewValueSome(4), "A1040", "Framing", Helpers.Colors.gray);
            var annotation = Assert.Single(createCalendarReassignedAnnotations(view, new System.Windows.Point(1, 2), "msg", new TargetFinishStats(0, 960, 480, 480, 960, 480)));
            var summary = Assert.Single(Assert.Single(annotation.subannotations).items).summary;
            // Push and pull stay separate: 960 and 480, with net 480 = 960 − 480.
            Assert.Equal((960.0, 480.0, 480.0), (summary.push, summary.pull, summary.net));
        }
    }
}
