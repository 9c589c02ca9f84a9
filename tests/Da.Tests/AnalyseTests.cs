using System;
using System.Collections.Generic;
using System.Linq;
using Da;
using Microsoft.FSharp.Core;
using Primavera;
using UtilFs.Collections;

namespace Da.Tests
{
    /// <summary>
    /// Unify, diff, structure and customise (issue 6), on the three XER updates and on small
    /// schedules built by hand.
    /// </summary>
    public class AnalyseTests
    {
        // Global activity ids: predecessors are numbered first, so A1045 (added in update 2)
        // comes before its successor A1060.
        const int A1000 = 0, A1010 = 1, A1020 = 2, A1030 = 3, A1040 = 4, A1050 = 5, A1045 = 6, A1060 = 7, A1070 = 8;
        // Relationship ids run by successor, each successor's predecessors in the order first seen.
        const int A1020_A1030 = 2, A1010_A1030 = 3, A1030_A1045 = 6, A1045_A1060 = 8, A1040_A1060 = 9;
        // WBS nodes by path (the project node is the root) and calendars by id, in order first seen.
        const int CON = 2, CLO = 3, Calendar1 = 0, Calendar2 = 1;
        // Minutes after the base date 2025-01-06 08:00 (plan start).
        const int Jan13 = 7 * 1440, Jan15At16 = 9 * 1440 + 480, Jan16 = 10 * 1440, Jan20 = 14 * 1440;

        static readonly Lazy<DelayCalculation.CustomizedDataset> updates = new(() => Analyse(TestData.LoadUpdates()));

        static DelayCalculation.CustomizedDataset Analyse(DelayCalculation.LoadedDataset loaded) =>
            DelayCalculation.customizeDataset(DelayCalculation.analyzeStructures(DelayCalculation.diffDataset(DelayCalculation.unifyDataset(loaded))));

        static aj Diff(int id) => updates.Value.diffed.diffs.rawArrayUnsafe[id];

        static Types.adb Snapshot(int idx) => updates.Value.unified.snapshots.rawArrayUnsafe[idx];

        static int[] Present(TypedIndexArray<bool> exists) =>
            Enumerable.Range(0, exists.rawArrayUnsafe.Length).Where(i => exists.rawArrayUnsafe[i]).ToArray();

        [Fact]
        public void UnifiedNetworkHoldsEachActivityOnceWithStableIds()
        {
            Types.UnifiedSchedule<Calendars.ProcessedCalendar> schedule = updates.Value.unified.schedule;
            Assert.Equal(new[] { "A1000", "A1010", "A1020", "A1030", "A1040", "A1050", "A1045", "A1060", "A1070" },
                schedule.network.activityCodes.rawArrayUnsafe);
            Assert.Equal(new DateTime(2025, 1, 6, 8, 0, 0), schedule.plannedStart);
            Assert.Equal(new[] { 0, Jan20, 28 * 1440 },
                updates.Value.unified.snapshots.rawArrayUnsafe.Select(snapshot => snapshot.dataDate).ToArray());

            int[] allButA1045 = { A1000, A1010, A1020, A1030, A1040, A1050, A1060, A1070 };
            Assert.Equal(allButA1045, Present(Snapshot(0).activityExists));
            Assert.Equal(Enumerable.Range(0, 9), Present(Snapshot(1).activityExists));
            Assert.Equal(allButA1045, Present(Snapshot(2).activityExists));

            // A1060 keeps its id through its rename; its names are kept by name id.
            string NameOf(int snapshot, int act) => schedule.network.activityNames.rawArrayUnsafe[Snapshot(snapshot).activityNames.rawArrayUnsafe[act]];
            Assert.Equal(new[] { "Inspection", "Final Inspection", "Final Inspection" }, new[] { 0, 1, 2 }.Select(s => NameOf(s, A1060)));

            // Each relationship once, by predecessor, successor and type.
            Types.UnifiedRel[] rels = schedule.network.relationships.rawArrayUnsafe;
            Assert.Equal(11, rels.Length);
            Assert.Equal((A1045, A1060, RelationshipType.FinishToStart), (rels[A1045_A1060].predecessor, rels[A1045_A1060].successor, rels[A1045_A1060].relType));
            Assert.Equal((A1030, A1040, RelationshipType.StartToStart), (rels[4].predecessor, rels[4].successor, rels[4].relType));
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 7, 10 }, Present(Snapshot(0).relationshipExists));
            Assert.Equal(new[] { 0, 1, 2, 4, 5, 6, 7, 8, 10 }, Present(Snapshot(1).relationshipExists));
            Assert.Equal(new[] { 0, 1, 2, 4, 5, 7, 9, 10 }, Present(Snapshot(2).relationshipExists));

            // Calendar 1 has a version per content: the exception added in update 2 makes a new one.
            Assert.Equal(new[] { 0, 2, 2 }, new[] { 0, 1, 2 }.Select(s => Snapshot(s).calendarVersions.rawArrayUnsafe[Calendar1].versionIdx));
            Assert.Equal(new[] { 1, 1, 1 }, new[] { 0, 1, 2 }.Select(s => Snapshot(s).calendarVersions.rawArrayUnsafe[Calendar2].versionIdx));
            // WBS nodes by path under the project node; a node is named as in the last update.
            Assert.Equal(new[] { "Demo Project", "Design", "Construction", "Handover" }, schedule.wbs.nodes.rawArrayUnsafe.Select(node => node.Name));
            Assert.Same(schedule.wbs.nodes.rawArrayUnsafe[0], schedule.wbs.nodes.rawArrayUnsafe[CLO].Parent);
        }

        [Fact]
        public void DiffOfUpdates1And2ReportsEachChange()
        {
            aj diff = Diff(0);
            // Structure: the removed relationship A1010->A1030 is a batch of its own, then A1045
            // comes with the two relationships that tie it in.
            Assert.Equal(2, diff.structureChanges.Length);
            Assert.Equal(new[] { A1010_A1030 }, diff.structureChanges[0].removedTreeEdges);
            Assert.Empty(diff.structureChanges[0].addedFragnets);
            ScheduleStructure.abc added = Assert.Single(diff.structureChanges[1].addedFragnets);
            Assert.Equal(new[] { A1045 }, added.activities);
            Assert.Equal(new[] { A1030_A1045, A1045_A1060 }, added.relationships);
            Assert.Empty(diff.structureChanges[1].removedFragnets);

            CalendarEditedEvent edited = Assert.Single(diff.calendarsEdited);
            Assert.Equal((Calendar1, 0, 2), (edited.adq, edited.fromVersionIdx, edited.adt));
            Assert.Equal(new[] { (A1000, 0), (A1010, 0), (A1020, Jan13) }, diff.activitiesStarted.Select(e => (e.adg, e.adh)));
            Assert.Equal(new[] { (A1000, 0), (A1010, 4 * 1440 + 540) }, diff.activitiesFinished.Select(e => (e.adi, e.adj)));
            LagChangedEvent lag = Assert.Single(diff.lagsChanged);
            Assert.Equal((A1020_A1030, A1020, A1030, 480, 960), (lag.aez, lag.afa, lag.afb, lag.oldLag, lag.newLag));
            ActivityNameChangedEvent renamed = Assert.Single(diff.activityNamesChanged);
            Assert.Equal(A1060, renamed.aew);
            // The duration change of A1040 (80 h to 96 h) shows in the remaining durations.
            Assert.Equal((4800, 5760), (diff.before.forecastDurations.rawArrayUnsafe[A1040], diff.after.forecastDurations.rawArrayUnsafe[A1040]));

            Assert.Empty(diff.calendarsReassigned);
            Assert.Empty(diff.activityTypesChanged);
            Assert.Empty(diff.constraintsChanged);
            Assert.Empty(diff.actualStartsImproperlyChanged);
            Assert.Empty(diff.actualFinishesImproperlyChanged);
            Assert.Empty(diff.activityWbsNodesChanged);
            Assert.Empty(diff.wbsNodeNamesChanged);
        }

        [Fact]
        public void DiffOfUpdates2And3ReportsEachChange()
        {
            aj diff = Diff(1);
            // A1045 goes with its relationships, then A1040->A1060 is added.
            Assert.Equal(2, diff.structureChanges.Length);
            ScheduleStructure.abc removed = Assert.Single(diff.structureChanges[0].removedFragnets);
            Assert.Equal(new[] { A1045 }, removed.activities);
            Assert.Equal(new[] { A1030_A1045, A1045_A1060 }, removed.relationships);
            Assert.Equal(new[] { A1040_A1060 }, diff.structureChanges[1].addedTreeEdges);
            Assert.Empty(diff.structureChanges[1].removedTreeEdges);

            ActivityCalendarReassignedEvent reassigned = Assert.Single(diff.calendarsReassigned);
            Assert.Equal((A1050, Calendar1, Calendar2), (reassigned.adv, reassigned.fromCalendarIdx, reassigned.toCalendarIdx));
            ActivityTypeChangedEvent retyped = Assert.Single(diff.activityTypesChanged);
            Assert.Equal((2, A1060, ActivityType.TaskDependent, ActivityType.ResourceDependent), (retyped.snapshotIdx, retyped.adz, retyped.fromType, retyped.toType));
            ActivityWbsNodeChangedEvent moved = Assert.Single(diff.activityWbsNodesChanged);
            Assert.Equal((A1050, CON, CLO), (moved.aet, moved.oldNodeId, moved.newNodeId));
            WbsNodeNameChangedEvent wbsRenamed = Assert.Single(diff.wbsNodeNamesChanged);
            Assert.Equal(CLO, wbsRenamed.wbsNodeId);
            Assert.Equal(("Closeout", "Handover"), (updates.Value.unified.schedule.wbs.names.rawArrayUnsafe[wbsRenamed.oldNameId], updates.Value.unified.schedule.wbs.names.rawArrayUnsafe[wbsRenamed.newNameId]));
            // Start on or after 2025-02-17 08:00 (day 42) moves to 2025-02-24 08:00 (day 49).
            ConstraintChangedEvent constraint = Assert.Single(diff.constraintsChanged);
            Assert.Equal((A1050, (42 * 1440 << 3) + 3, (49 * 1440 << 3) + 3), (constraint.aec, constraint.oldPacked, constraint.newPacked));

            // Progress dated before update 2's data date is not a start or finish of the period.
            Assert.Empty(diff.activitiesStarted);
            Assert.Empty(diff.activitiesFinished);
            ActualStartImproperlyChangedEvent start = Assert.Single(diff.actualStartsImproperlyChanged);
            Assert.Equal((A1030, FSharpValueOption<int>.ValueNone, FSharpValueOption<int>.NewValueSome(Jan16)), (start.aei, start.fromStart, start.toStart));
            ActualFinishImproperlyChangedEvent finish = Assert.Single(diff.actualFinishesImproperlyChanged);
            Assert.Equal((A1020, FSharpValueOption<int>.NewValueSome(Jan15At16)), (finish.aem, finish.toFinish));

            Assert.Empty(diff.calendarsEdited);
            Assert.Empty(diff.lagsChanged);
            Assert.Empty(diff.activityNamesChanged);
        }

        [Fact]
        public void IdenticalUpdatesGiveEmptyEventArrays()
        {
            DelayCalculation.LoadedDataset loaded = TestData.Load("update2.xer", "update3.xer").ResultValue;
            Schedule update2 = loaded.schedules.rawArrayUnsafe[0];
            var twice = new DelayCalculation.LoadedDataset(new TypedIndexArray<ProjectInfo>(new[] { update2.Project, update2.Project }),
                new TypedIndexArray<Schedule>(new[] { update2, update2 }), loaded.baseDate, "twice", TimeSpan.Zero);
            aj diff = Assert.Single(DelayCalculation.diffDataset(DelayCalculation.unifyDataset(twice)).diffs.rawArrayUnsafe);
            System.Array[] eventArrays =
            {
                diff.structureChanges, diff.calendarsEdited, diff.activitiesStarted, diff.activitiesFinished, diff.calendarsReassigned,
                diff.activityTypesChanged, diff.constraintsChanged, diff.actualStartsImproperlyChanged, diff.actualFinishesImproperlyChanged,
                diff.activityWbsNodesChanged, diff.activityNamesChanged, diff.lagsChanged, diff.wbsNodeNamesChanged,
            };
            Assert.All(eventArrays, events => Assert.Empty(events));
        }

        [Fact]
        public void UpdatesWithoutLoopsShareOneStructureInTopologicalOrder()
        {
            DelayCalculation.CustomizedDataset dataset = updates.Value;
            ScheduleStructure.abq structure = Assert.Single(dataset.analyzed.structures.rawArrayUnsafe);
            Assert.All(dataset.structuresByProject.rawArrayUnsafe, byProject => Assert.Same(structure, byProject));
            // The ids are already topological, so the reversed order runs from the last id down.
            Assert.Equal(Enumerable.Range(0, 9).Reverse(), structure.reversedTopoSortedActivityIds.rawArrayUnsafe);
            Assert.Equal(8 - A1045, structure.reversedTopoSortIndexInStructure.rawArrayUnsafe[A1045]);
            Assert.Equal(A1045 + 1, structure.faz.Item1[structure.bkv.rawArrayUnsafe[A1045]]);
        }

        [Fact]
        public void CustomisedPeriodsCarryTheirEventsAsSlots()
        {
            DelayCalculation.CustomizedDataset dataset = updates.Value;
            // Period 1: the remaining durations, both structure batches under one group, the
            // calendar edit, the rename and the lag change, all at the period's start.
            SyntheticEventNode[] forest = dataset.syntheticEventForests.rawArrayUnsafe[0];
            Assert.Equal(5, forest.Length);
            Assert.Equal(2, forest[1].children.Length);
            Customization.CustomizedDiff period1 = dataset.diffs.rawArrayUnsafe[0];
            Assert.Equal(new[] { -1, (int)SyntheticEvent.Tags.StructureChanged, (int)SyntheticEvent.Tags.StructureChanged, (int)SyntheticEvent.Tags.CalendarEdited,
                    (int)SyntheticEvent.Tags.ActivityNameChanged, (int)SyntheticEvent.Tags.LagChanged },
                period1.syntheticEventsSlots.Select(slot => slot.slot.IsRemDurationUpdates ? -1 : slot.slot.Item.Tag));
            Assert.All(period1.syntheticEventsSlots, slot => Assert.Equal(0, slot.instant));
            Assert.Empty(period1.inProgressActsAtPeriodStart);
            Assert.Same(dataset.structuresByProject.rawArrayUnsafe[0], period1.beforeStructure);

            // Period 2 starts with A1020 in progress; A1030's back-dated start is improper.
            Customization.CustomizedDiff period2 = dataset.diffs.rawArrayUnsafe[1];
            Assert.Equal(new[] { A1020 }, period2.inProgressActsAtPeriodStart);
            Assert.Equal(new[] { A1030 }, period2.actsWithImproperStarts);
            Assert.All(period2.syntheticEventsSlots, slot => Assert.Equal(Jan20, slot.instant));
            // Node ids run on across the periods.
            Assert.True(period2.syntheticEventsSlots.Min(slot => slot.nodeId) > period1.syntheticEventsSlots.Max(slot => slot.nodeId));
        }

        /// <summary>A schedule of the activities (8 h each, one calendar) with FS relationships.</summary>
        static Schedule Handmade(DateTime dataDate, string[] codes, params (string pred, string succ)[] rels)
        {
            var week = Enumerable.Range(0, 7).Select(_ => new[] { new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.FromHours(16)) }).ToArray();
            var calendar = new Calendar("1", "Seven Day", 8, week, new Dictionary<DateTime, WorkPeriod[]>());
            Activity[] acts = codes
                .Select(code => new Activity(code, code, code, "W", "1", ActivityType.TaskDependent, ActivityConstraint.AsSoonAsPossible, 480,
                    FSharpValueOption<DateTime>.ValueNone, FSharpValueOption<DateTime>.ValueNone))
                .ToArray();
            return new Schedule(new ProjectInfo("handmade.xer", "1", "LOOP", dataDate), new DateTime(2025, 1, 6), new[] { calendar },
                new[] { new WbsNode("W", FSharpValueOption<string>.ValueNone, "LOOP", "Loop") }, acts,
                rels.Select(rel => new Relationship(rel.pred, rel.succ, RelationshipType.FinishToStart, 0)).ToArray(),
                new XerParser.AdvancedScheduleFeatureStats(0, 0, 0));
        }

        static DelayCalculation.CustomizedDataset AnalyseHandmade(Schedule first, Schedule second) =>
            Analyse(new DelayCalculation.LoadedDataset(new TypedIndexArray<ProjectInfo>(new[] { first.Project, second.Project }),
                new TypedIndexArray<Schedule>(new[] { first, second }), new DateTime(2025, 1, 6), "handmade", TimeSpan.Zero));

        [Fact]
        public void AddedActivitiesJoinFragnetsByTheirRelationships()
        {
            // A->C becomes B->C; D->E->C and A->F come in. Ids: A 0, B 1, D 2, E 3, C 4, F 5;
            // relationships: D->E 0, A->C 1, B->C 2, E->C 3, A->F 4.
            DelayCalculation.CustomizedDataset dataset = AnalyseHandmade(
                Handmade(new DateTime(2025, 1, 6), new[] { "A", "B", "C" }, ("A", "C")),
                Handmade(new DateTime(2025, 1, 13), new[] { "A", "B", "C", "D", "E", "F" }, ("B", "C"), ("D", "E"), ("E", "C"), ("A", "F")));
            Assert.Equal(new[] { "A", "B", "D", "E", "C", "F" }, dataset.unified.schedule.network.activityCodes.rawArrayUnsafe);

            ScheduleStructure.abe[] batches = dataset.diffed.diffs.rawArrayUnsafe[0].structureChanges;
            Assert.Equal(3, batches.Length);
            Assert.Equal(new[] { 2 }, batches[0].addedTreeEdges);
            Assert.Equal(new[] { 1 }, batches[0].removedTreeEdges);
            Assert.Equal(new[] { "2 3 / 0 3", "5 / 4" }, batches.Skip(1).Select(batch => Assert.Single(batch.addedFragnets))
                .Select(fragnet => $"{string.Join(" ", fragnet.activities)} / {string.Join(" ", fragnet.relationships)}"));
        }

        [Fact]
        public void ReversedRelationshipSwitchesStructureAtOnce()
        {
            DelayCalculation.CustomizedDataset dataset = AnalyseHandmade(
                Handmade(new DateTime(2025, 1, 6), new[] { "A", "B" }, ("A", "B")),
                Handmade(new DateTime(2025, 1, 13), new[] { "A", "B" }, ("B", "A")));

            // A is met first but waits for its predecessor B (from the second update): B gets
            // id 0, and the relationship B->A, closing the loop, is resolved last.
            Types.UnifiedNetwork network = dataset.unified.schedule.network;
            Assert.Equal(new[] { "B", "A" }, network.activityCodes.rawArrayUnsafe);
            Assert.Equal(new[] { (1, 0), (0, 1) }, network.relationships.rawArrayUnsafe.Select(rel => (rel.predecessor, rel.successor)));

            // Together the two updates loop, so each has its own structure.
            Assert.Equal(new[] { 0, 1 }, dataset.structuresByProject.rawArrayUnsafe.Select(structure => structure.id));
            Assert.Equal(new[] { 0, 1 }, dataset.analyzed.structures.rawArrayUnsafe[0].reversedTopoSortedActivityIds.rawArrayUnsafe);
            Assert.Equal(new[] { 1, 0 }, dataset.analyzed.structures.rawArrayUnsafe[1].reversedTopoSortedActivityIds.rawArrayUnsafe);
            SyntheticEventNode[] forest = dataset.syntheticEventForests.rawArrayUnsafe[0];
            // The period switches to the second structure in one event, taking both batches
            // (removing A->B, adding B->A) from the second update.
            Assert.Equal(2, forest.Length);
            SyntheticEvent inverted = Assert.IsType<SyntheticEventNodeType.Leaf>(forest[1].nodeType).item;
            StructureInvertedEvent inversion = Assert.IsType<SyntheticEvent.StructureInverted>(inverted).item;
            Assert.Equal((1, 0, 1, 2), (inversion.toSnapshotId, inversion.beforeStructure, inversion.afterStructure, inversion.changes.Length));
        }
    }
}
