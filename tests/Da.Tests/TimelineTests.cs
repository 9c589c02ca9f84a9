using System;
using System.Collections.Generic;
using System.Linq;
using Da;
using Da.Shared;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using static Da.Simulation;

namespace Da.Tests
{
    /// <summary>
    /// The timeline: partitions of a simulation under each scheme, the tree of a period, stepping
    /// over the visible nodes and the node / event / simulation pointers.
    /// </summary>
    public class TimelineTests
    {
        // One hand-built update period, Fri 2024-01-05 00:00 to Tue 01-09 00:00 (minutes 0 to
        // 5760), activities A, B, C. Its synthetic forest: the remaining-duration updates slot
        // (node 0) and a group (node 3) of two name edits (leaves 1 and 2). The simulation: the
        // two forecast duration changes of the slot (+480, -240), the two name edits (0), then
        // progress: A postpones Fri and Sat morning (+1440, +720), C jumps at Sat 12:00 (+60), A
        // stalls until Mon 00:00 (-2160), B starts early at Mon 00:00 (-30). Net 270.
        static readonly DateTime PlannedStart = new DateTime(2024, 1, 5);

        static SimulationEvent Edit(int idx, AnnotatedSyntheticEvent edit, FSharpValueOption<int> nodeId, int delta) =>
            new SimulationEvent(idx, 0, 0, delta, SimulationEventDetail.NewScheduleEdit(edit, nodeId));

        static SimulationEvent Interval(int idx, int start, int finish, int delta, IntervalStatus status) =>
            new SimulationEvent(idx, start, finish, delta, SimulationEventDetail.NewInterval(new[] { new ActivityInterval(0, status, Criticality.Critical) }));

        static Types.adb Snapshot(int idx, int dataDate) =>
            new Types.adb(idx, dataDate, TypedIndexArray<bool>.Empty, TypedIndexArray<int>.Empty, TypedIndexArray<Types.UnifiedCalendarVersion>.Empty,
                TypedIndexArray<bool>.Empty, TypedIndexArray<int>.Empty, TypedIndexArray<Primavera.ActivityType>.Empty, TypedIndexArray<Primavera.ActivityConstraint>.Empty,
                TypedIndexArray<int>.Empty, TypedIndexArray<int>.Empty, TypedIndexArray<int>.Empty, TypedIndexArray<int>.Empty,
                TypedIndexArray<int>.Empty, TypedIndexArray<int>.Empty, TypedIndexArray<bool>.Empty, TypedIndexArray<int>.Empty);

        static DelayCalculation.SimulatedDataset HandBuiltDataset()
        {
            var empty = Types.UnifiedSchedule.empty<Calendars.ProcessedCalendar>();
            var schedule = new Types.UnifiedSchedule<Calendars.ProcessedCalendar>(PlannedStart,
                new Types.UnifiedNetwork(new TypedIndexArray<string>(new[] { "A", "B", "C" }), new TypedIndexArray<string>(new[] { "a", "b", "c" }), TypedIndexArray<Types.UnifiedRel>.Empty),
                empty.calendarSource, empty.wbs, empty.sourceData);
            var unified = new DelayCalculation.ScheduleWithSnapshots(schedule, TypedIndexArray<Types.adb>.Empty);
            var renameA = new ActivityNameChangedEvent(0, 0, 1);
            var renameB = new ActivityNameChangedEvent(1, 1, 2);
            var forest = new[]
            {
                new SyntheticEventNode(0, 0, SyntheticEventNodeType.NewGroup(SyntheticEventGroupType.RemDurationUpdatesSlot), new SyntheticEventNode[0]),
                new SyntheticEventNode(3, 0, SyntheticEventNodeType.NewGroup(SyntheticEventGroupType.DefaultCategoryRoot), new[]
                {
                    new SyntheticEventNode(1, 0, SyntheticEventNodeType.NewLeaf(SyntheticEvent.NewActivityNameChanged(renameA)), new SyntheticEventNode[0]),
                    new SyntheticEventNode(2, 0, SyntheticEventNodeType.NewLeaf(SyntheticEvent.NewActivityNameChanged(renameB)), new SyntheticEventNode[0]),
                }),
            };
            var diff = new Customization.CustomizedDiff(0, Snapshot(0, 0), Snapshot(1, 5760), null, new ActivityStartedEvent[0], new ActivityFinishedEvent[0],
                new int[0], new IndexedSlots<int, int, Customization.SyntheticEventSlot>[0], new HashSet<int>());
            var events = new[]
            {
                Edit(0, AnnotatedSyntheticEvent.NewAnnotatedForecastDurationChanged(new ForecastDurationChangedEvent(0, 480, 960)), FSharpValueOption<int>.NewValueSome(0), 480),
                Edit(1, AnnotatedSyntheticEvent.NewAnnotatedForecastDurationChanged(new ForecastDurationChangedEvent(1, 480, 240)), FSharpValueOption<int>.NewValueSome(0), -240),
                Edit(2, AnnotatedSyntheticEvent.NewAnnotatedActivityNameChanged(renameA), FSharpValueOption<int>.NewValueSome(1), 0),
                Edit(3, AnnotatedSyntheticEvent.NewAnnotatedActivityNameChanged(renameB), FSharpValueOption<int>.NewValueSome(2), 0),
                Interval(4, 0, 1440, 1440, IntervalStatus.Postponing),
                Interval(5, 1440, 2160, 720, IntervalStatus.Postponing),
                new SimulationEvent(6, 2160, 2160, 60, SimulationEventDetail.NewStartJumps(new[] { new StartJump(2, 2220, true, Criticality.Critical) })),
                Interval(7, 2160, 4320, -2160, IntervalStatus.Stalling),
                new SimulationEvent(8, 4320, 4320, -30, SimulationEventDetail.NewEarlyActuals(new[] { new EarlyActual(1, 4350, 30, true, false, Criticality.Critical) })),
            };
            var simulation = new DiffSimulation(diff, new TypedIndexArray<SimulationEvent>(events), new (int, SyntheticEvent)[0], 2,
                TypedIndexArray<int>.Empty, 10000, 0, 0, new DurationConsumptionInterval[0]);
            var customized = new DelayCalculation.CustomizedDataset(DelayCalculation.StructureAnalyzedDatasetModule.empty, DelayCalculation.EnrichedDatasetModule.empty, unified,
                TypedIndexArray<Types.adb>.Empty, TypedIndexArray<ScheduleStructure.abq>.Empty, new TypedIndexArray<SyntheticEventNode[]>(new[] { forest }),
                new TypedIndexArray<Customization.CustomizedDiff>(new[] { diff }));
            return new DelayCalculation.SimulatedDataset(customized, DelayCalculation.StructureAnalyzedDatasetModule.empty, DelayCalculation.EnrichedDatasetModule.empty, unified,
                new TypedIndexArray<DiffSimulation>(new[] { simulation }));
        }

        static TimelinePartitionScheme Scheme(string name) =>
            new[] { TimelinePartitionScheme.Compressed, TimelinePartitionScheme.Daily, TimelinePartitionScheme.Grouped, TimelinePartitionScheme.Weekly }
                .Single(scheme => scheme.ToString() == name);

        /// <summary>The tree below a node as ids: "1(2(3 4) 5)".</summary>
        static string Shape(TimelineNode node) =>
            node.childNodes.Count == 0 ? $"{node.id}" : $"{node.id}({string.Join(" ", node.childNodes.Select(Shape))})";

        static string Text(TimelineNodeDescription description) => string.Concat(description.agm.Select(fragment => fragment.text));

        static Timeline HandBuiltTimeline(TimelineModule.IsCollapsedChoice isCollapsedChoice) =>
            TimelineModule.partitionDataset(TimelinePartitionScheme.Grouped, isCollapsedChoice, new Controls.SuperListBoxController(), HandBuiltDataset()).timeline;

        // The test data's first period runs Mon 2025-01-06 08:00 to Mon 01-20 08:00 (minutes 0 to
        // 20160); weeks start Sun 01-12 and 01-19 (minutes 8160 and 18240). Its six schedule edits
        // (a remaining duration, two structure batches, a calendar, a name, a lag) come at its end.
        [Fact]
        public void WeeklyPartitionsOfTheTestData()
        {
            DelayCalculation.SimulatedDataset simulated = TestData.Simulate();

            var (partitions, _, _) = TimelineModule.partitionSimulationByPlanOrFact(TimelinePartitionScheme.Weekly,
                simulated.unified.schedule.plannedStart, simulated.simulations.rawArrayUnsafe[0]);

            Assert.Equal("0-8160:0-25 8160-18240:25-41 18240-20160:41-45 20160-20160:46-46 20160-20160:47-47 20160-20160:48-48 20160-20160:49-49 20160-20160:50-50 20160-20160:51-51",
                string.Join(" ", partitions.rawArrayUnsafe.Select(p => $"{p.Start}-{p.Finish}:{p.StartIndex}-{p.EndIndex}")));
        }

        // The program's timeline of the test data by weeks: per period its weeks, then the
        // remaining-duration update, the group of the two structure batches and the other edits.
        [Fact]
        public void TheWeeklyTimelineOfTheTestData()
        {
            DelayCalculation.SimulatedDataset simulated = TestData.Simulate();
            Timeline timeline = DatasetManagement.partition(simulated, TimelinePartitionScheme.Weekly).timeline;

            Assert.Equal(new[] { "0(1 2 3 4 5(6 7) 8 9 10)", "11(12 13 14 15 16(17 18) 19 20 21 22 23 24 25)" },
                timeline.periodNodes.rawArrayUnsafe.Select(Shape));
            Assert.Equal("Data Period: Mon, 1/20/2025 8:00 AM → Mon, 2/3/2025 8:00 AM", Text(timeline.periodNodes.rawArrayUnsafe[1].description));
            Assert.Equal(new[] { "Mon, 1/20 8:00 AM", "Sun, 1/26", "Sun, 2/2 through Mon, 2/3", "Structures Edited (2)" },
                new[] { 12, 13, 14, 16 }.Select(id => Text(timeline.nodes.rawArrayUnsafe[id].description)));
            Assert.Equal(TimelineEventDurationType.Week, timeline.nodes.rawArrayUnsafe[13].durationType);
            // The stats of a period's nodes add up to that period's change of target finish: none
            // in the first, 72540 to 82560 in the second (a stall's interval counts its length).
            Assert.Equal(new[] { 0, 10020 }, timeline.periodNodes.rawArrayUnsafe.Select(period => period.childNodes.Sum(node => node.targetFinishStats.net)));

            // Simulations handed in out of period order number their nodes in the order given.
            Assert.Equal(new[] { 0, 15 }, TimelineModule.iterateDataPeriodAndCreateTimelineEvents(TimelinePartitionScheme.Weekly, simulated.unified.schedule.plannedStart,
                simulated.unified.schedule, simulated.customized.syntheticEventForests, simulated.simulations.rawArrayUnsafe.Reverse().ToArray()).Select(period => period.node.id));
        }

        // Schedule edits stay partitions of their own under every scheme; event 0 opening a
        // partition; days split at midnight; weeks (Sunday to Saturday) counted in minutes. The
        // nets of each scheme add up to the period's 270.
        [Theory]
        [InlineData("Compressed", "0-0:0-0=480 0-0:1-1=-240 0-0:2-2=0 0-0:3-3=0 0-1440:4-4=1440 1440-2160:5-5=720 2160-2160:6-6=60 2160-4320:7-7=-2160 4320-4320:8-8=-30")]
        [InlineData("Grouped", "0-0:0-0=480 0-0:1-1=-240 0-0:2-2=0 0-0:3-3=0 0-2160:4-5=2160 2160-2160:6-6=60 2160-4320:7-7=-2160 4320-4320:8-8=-30")]
        [InlineData("Daily", "0-0:0-0=480 0-0:1-1=-240 0-0:2-2=0 0-0:3-3=0 0-1440:4-4=1440 1440-2880:5-7=60 2880-4320:7-7=-1440 4320-4320:8-8=-30")]
        [InlineData("Weekly", "0-0:0-0=480 0-0:1-1=-240 0-0:2-2=0 0-0:3-3=0 0-2880:4-7=1500 2880-4320:7-8=-1470")]
        public void PartitionsAndTheirNetsUnderEachScheme(string scheme, string expected)
        {
            var (partitions, stats, _) = TimelineModule.partitionSimulationByPlanOrFact(Scheme(scheme), PlannedStart, HandBuiltDataset().simulations.rawArrayUnsafe[0]);

            Assert.Equal(expected, string.Join(" ", partitions.rawArrayUnsafe.Zip(stats.rawArrayUnsafe,
                (p, s) => $"{p.Start}-{p.Finish}:{p.StartIndex}-{p.EndIndex}={s.net}")));
            Assert.Equal(270, stats.rawArrayUnsafe.Sum(s => s.net));
            // Each partition starts from the target finish the ones before it left.
            Assert.Equal(10000 + 270 - stats.rawArrayUnsafe.Last().net, stats.rawArrayUnsafe.Last().initialTargetFinish);
        }

        [Fact]
        public void TheTreeOfAPeriod()
        {
            Timeline timeline = HandBuiltTimeline(TimelineModule.IsCollapsedChoice.NothingIsCollapsed);
            TimelineNode root = timeline.periodNodes.rawArrayUnsafe[0];

            // The slot's two forecast changes (group 1), the name edits (group 4), then the four
            // progress partitions.
            Assert.Equal("0(1(2 3) 4(5 6) 7 8 9 10)", Shape(root));
            Assert.True(root.parentNode.IsNone);
            Assert.Equal(new[] { 0, 3 }, root.childNodes.Take(2).Select(group => group.syntheticNodeId.Value));
            Assert.Equal(" - forecast durations changed (2)", Text(root.childNodes[0].description));
            Assert.Equal(" - activity names changed (2)", Text(root.childNodes[1].description));
            Assert.Equal(" - forecast duration changed - A", Text(timeline.nodes.rawArrayUnsafe[2].description));

            // The stats of the period's nodes add up to the period's change of target finish.
            Assert.Equal((2700, 2430, 270), (root.targetFinishStats.push, root.targetFinishStats.pull, root.targetFinishStats.net));
            Assert.Equal(270, root.childNodes.Sum(node => node.targetFinishStats.net));
            Assert.Equal(240, root.childNodes[0].targetFinishStats.net);
            Assert.Equal(2160, timeline.maxPushPullSize);

            PeriodTimelineEventNodes eventNodes = timeline.timelineEventNodesByPeriod.rawArrayUnsafe[0];
            Assert.Equal(new[] { 2, 3, 5, 6, 7, 8, 9, 10 }, eventNodes.all.rawArrayUnsafe.Select(node => node.id));
            Assert.Equal(new[] { 7, 8, 9, 10 }, eventNodes.progress.Select(node => node.id));
            Assert.Equal(new[] { 2, 3, 5, 6 }, eventNodes.synthetic.Select(node => node.id));
        }

        // The slot's group (synthetic node 0) is collapsed: stepping passes over its events.
        [Theory]
        [InlineData(5, true, new[] { 6, 7 })]
        [InlineData(6, true, new[] { 7, 8 })]
        [InlineData(10, true, new int[0])]
        [InlineData(7, false, new[] { 6, 5 })]
        [InlineData(5, false, new[] { 1 })]
        public void SteppingOverTheVisibleNodesWithAGroupCollapsed(int fromId, bool forward, int[] expected)
        {
            Timeline timeline = HandBuiltTimeline(new TimelineModule.IsCollapsedChoice.NodesInSetsAreCollapsed(new HashSet<int>(), new HashSet<int> { 0 }));
            var current = new TimelineNodePtr(timeline, fromId, timeline.nodes.rawArrayUnsafe[fromId].partition.Start);

            TimelineNode[] nodes = forward
                ? TimelineModule.tryGetNextVisibleSelectableNodes(2, current)
                : TimelineModule.tryGetPrevVisibleSelectableNodes(2, current);

            Assert.Equal(expected, nodes.Select(node => node.id));
            Assert.Equal(1, TimelineModule.tryGetFirstVisibleSelectableNode(timeline).Value.id);
        }

        // At Sat 12:00 (2160) three progress nodes meet; the last schedule edit node starting at
        // 0 is the second name edit, shown by its group when the group (synthetic node 3) is
        // collapsed.
        [Fact]
        public void LookUpsByInstant()
        {
            Timeline timeline = HandBuiltTimeline(new TimelineModule.IsCollapsedChoice.NodesInSetsAreCollapsed(new HashSet<int>(), new HashSet<int> { 3 }));

            Assert.Equal(new[] { 7, 8, 9 }, TimelineModule.getProgressEventNodesIntersectingInstant(2160, timeline).Select(node => node.id));
            Assert.Equal(6, TimelineModule.getLastSyntheticNodeAtInstant(false, 0, timeline).Value.id);
            Assert.Equal(4, TimelineModule.getLastSyntheticNodeAtInstant(true, 0, timeline).Value.id);
            Assert.True(TimelineModule.getLastSyntheticNodeAtInstant(true, 2160, timeline).IsNone);

            // At the end of the test data's first period (20160) the week ending there and the next
            // period's first week, starting there, meet.
            Timeline weekly = DatasetManagement.partition(TestData.Simulate(), TimelinePartitionScheme.Weekly).timeline;
            Assert.Equal(new[] { 3, 12 }, TimelineModule.getProgressEventNodesIntersectingInstant(20160, weekly).Select(node => node.id));
        }

        // An event node is found by the instant, any other node by its last event; the simulation
        // pointer stands at the last simulation event of that partition, which leads back to the
        // event node.
        [Theory]
        [InlineData(8, 2160, 5, 6, 8)]
        [InlineData(4, 0, 3, 3, 6)]
        public void NodeToEventPointerToSimulationPointerAndBack(int nodeId, int instant, int evtIdx, int simEventIdx, int backId)
        {
            DelayCalculation.PartitionedDataset dataset = TimelineModule.partitionDataset(TimelinePartitionScheme.Grouped,
                TimelineModule.IsCollapsedChoice.NothingIsCollapsed, new Controls.SuperListBoxController(), HandBuiltDataset());
            var nodePtr = new TimelineNodePtr(dataset.timeline, nodeId, instant);

            TimelineEventPtr eventPtr = TimelineModule.convertToEventPtr(nodePtr);
            SimulationPtr simPtr = TimelineModule.convertToSimPtr(dataset.simulated.simulations, eventPtr);

            Assert.Equal((0, evtIdx, instant), (eventPtr.period, eventPtr.eventIdx.Value, eventPtr.dataDate));
            Assert.Equal((simEventIdx, instant), (simPtr.idx.Value, simPtr.dataDate));
            Assert.Same(dataset.simulated.simulations.rawArrayUnsafe[0], simPtr.simulation);
            Assert.Equal(backId, TimelineModule.getEventNodeContainingSimEvent(eventPtr.period, simPtr.idx.Value, dataset.timeline).id);
        }
    }
}
