using System;
using System.Collections.Generic;
using System.Linq;
using Calendars;
using Primavera;
using Types;
using UtilFs.Collections;

namespace Da.Tests
{
    /// <summary>
    /// The scheduling engine on a small hand-built network, and the simulation of the test updates.
    /// </summary>
    public class SimulationTests
    {
        // Minute 0 is Monday 2025-01-06 08:00. Five-day calendar: Monday to Friday 08-12 and
        // 13-17; seven-day calendar: every day 08-16.
        private static readonly DateTime BaseDate = new DateTime(2025, 1, 6, 8, 0, 0);

        private static ProcessedCalendar MakeCalendar(bool sevenDays)
        {
            var week = new WorkPeriod[7][];
            for (int day = 0; day < 7; day++)
            {
                bool weekend = day == (int)DayOfWeek.Saturday || day == (int)DayOfWeek.Sunday;
                week[day] = sevenDays ? new[] { new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.FromHours(16)) }
                    : weekend ? new WorkPeriod[0]
                    : new[] { new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.FromHours(12)), new WorkPeriod(TimeSpan.FromHours(13), TimeSpan.FromHours(17)) };
            }
            var calendar = new Calendar(sevenDays ? "D" : "S", "", 8, week, new Dictionary<DateTime, WorkPeriod[]>());
            return ProcessedCalendar.create(calendar, BaseDate, BaseDate.AddDays(28));
        }

        private const int S = 0, D = 1;
        private const int A = 0, B = 1, C = 2, Dd = 3, F = 4, G = 5, E = 6;

        private static ActivityParameters Act(int id, int calendar, int duration, ActivityType type = ActivityType.Task, int constraint = 0) =>
            new ActivityParameters { activityIdInSourceData = id, calendarId = calendar, remainingDuration = duration, predsOffset_activityType = (int)type, activityConstraint = constraint };

        /// <summary>
        /// A (S, 16 h) -FS+4h-> B (D, 8 h) -> E; A -SS+8h-> C (S, 8 h); C -FF+2h-> Dd (S, 4 h) -> E;
        /// C -SF+1h-> F (D, 4 h) -> E; G (S, 8 h, start on or after Wednesday 13:00) -> E, a finish
        /// milestone. Lags count in the successor's calendar.
        /// </summary>
        private static ScheduleInputs<ProcessedCalendar> Network()
        {
            var ends = new[]
            {
                (A, B, RelationshipType.FinishToStart, 240), (A, C, RelationshipType.StartToStart, 480),
                (C, Dd, RelationshipType.FinishToFinish, 120), (C, F, RelationshipType.StartToFinish, 60),
                (B, E, RelationshipType.FinishToStart, 0), (Dd, E, RelationshipType.FinishToStart, 0),
                (F, E, RelationshipType.FinishToStart, 0), (G, E, RelationshipType.FinishToStart, 0),
            };
            var inputs = new ScheduleInputs<ProcessedCalendar>
            {
                dataDate = 0,
                activities = new TypedIndexArray<ActivityParameters>(new[]
                {
                    Act(A, S, 960), Act(B, D, 480), Act(C, S, 480), Act(Dd, S, 240), Act(F, D, 240),
                    Act(G, S, 480, constraint: (3180 << 3) + 3), Act(E, S, 0, ActivityType.FinishMilestone),
                }),
                processedCalendars = new TypedIndexArray<ProcessedCalendar>(new[] { MakeCalendar(false), MakeCalendar(true) }),
                relationshipEnds = new TypedIndexArray<UnifiedRel>(ends.Select((rel, id) => new UnifiedRel(id, rel.Item1, rel.Item2, rel.Item3)).ToArray()),
                relationships = new TypedIndexArray<RelationshipParameters>(ends.Select((rel, id) => SchedulingEngine.packRelationship(id, rel.Item3, true, rel.Item4)).ToArray()),
                lags = new TypedIndexArray<int>(ends.Select(rel => rel.Item4).ToArray()),
                remainingLags = new TypedIndexArray<int>(new int[ends.Length]),
            };
            return inputs;
        }

        private static (ScheduleCalculationForwardPassOutput, ScheduleCalculationBackwardPassOutput, HashSet<int>) Schedule(
            ScheduleInputs<ProcessedCalendar> inputs, SchedulingEngine.ForwardPassMode mode, SchedulingEngine.BackwardPassTarget target)
        {
            int n = inputs.activities.rawArrayUnsafe.Length;
            var buffers = new ScheduleCalculationBuffers(n, inputs.relationships.rawArrayUnsafe.Length);
            var forward = new ScheduleCalculationForwardPassOutput(n);
            var backward = new ScheduleCalculationBackwardPassOutput(n);
            var criticalSet = new HashSet<int>();
            // P6 mode fills the remaining lags from the lags.
            SchedulingEngine.forwardPass(SchedulingEngine.ForwardPassMode.P6, false, inputs, buffers, forward, SchedulingEngine.Impulse.None, SchedulingEngine.ImpulseDataModule.empty);
            SchedulingEngine.schedule(mode, target, inputs, buffers, forward, backward);
            SchedulingEngine.computeCriticalSet(SchedulingEngine.CriticalSetCalculationMode.Normal, inputs, buffers, forward, backward, criticalSet);
            return (forward, backward, criticalSet);
        }

        [Fact]
        public void CpmDatesFloatsAndCriticalSetOfTheHandBuiltNetwork()
        {
            var (forward, backward, criticalSet) = Schedule(Network(), SchedulingEngine.ForwardPassMode.P6, SchedulingEngine.BackwardPassTarget.ProjectFinish);
            // A Mon 08:00 - Tue 17:00. B: 4 h of lag on the seven-day calendar from Tue 17:00 is
            // Wed 12:00, 8 h later Thu 12:00. C starts 8 h into A: Tue 08:00 - Tue 17:00. Dd
            // finishes 2 h after C: Wed 10:00, so starts Tue 15:00. F finishes 1 h (seven-day)
            // after C starts: Tue 09:00, so starts Mon 13:00. G waits for Wed 13:00 and ends Thu
            // 12:00, with B; E follows them.
            Assert.Equal(new[] { 0, 3120, 1440, 1860, 300, 3180, 4560 }, forward.remainingEarlyStarts.rawArrayUnsafe);
            Assert.Equal(new[] { 1980, 4560, 1980, 3000, 1500, 4560, 4560 }, forward.remainingEarlyFinishes.rawArrayUnsafe);
            Assert.Equal(4560, forward.projectFinish);
            // Finish floats in working minutes: C could end Thu 10:00 (Dd's FF), Dd and F Thu 12:00.
            Assert.Equal(new[] { 0, 0, 600, 600, 1140, 0, 0 }, backward.finishTotalFloats.rawArrayUnsafe);
            Assert.Equal(new[] { true, true, false, false, false, true, true }, backward.isFinishCritical.rawArrayUnsafe);
            // A -> B, B -> E and G -> E drive the finish.
            Assert.Equal(new[] { 0, 4, 7 }, criticalSet.OrderBy(id => id).ToArray());
        }

        [Fact]
        public void BackwardPassToAnActivityBoundsOnlyItsPredecessors()
        {
            var (_, backward, criticalSet) = Schedule(Network(), SchedulingEngine.ForwardPassMode.P6, new SchedulingEngine.BackwardPassTarget.Activity(C));
            // C is driven by A's start, so both are critical; the rest are not before C.
            Assert.Equal(new[] { 0, int.MaxValue, 0, int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue }, backward.startTotalFloats.rawArrayUnsafe);
            Assert.Equal(new[] { 1 }, criticalSet.ToArray());
        }

        [Theory]
        // A in progress at Monday 17:00 with 8 h left: P6 resumes it at Tuesday 08:00, SDA at the
        // data date; it finishes Tuesday 17:00 either way.
        [InlineData(SchedulingEngine.ForwardPassMode.P6, 1440)]
        [InlineData(SchedulingEngine.ForwardPassMode.SDA, 540)]
        public void AnInProgressActivityResumesAtTheDataDate(SchedulingEngine.ForwardPassMode mode, int remainingStart)
        {
            var inputs = Network();
            inputs.dataDate = 540;
            inputs.activities.rawArrayUnsafe[A].actualStart = 0;
            inputs.activities.rawArrayUnsafe[A].remainingDuration = 480;
            var (forward, _, _) = Schedule(inputs, mode, SchedulingEngine.BackwardPassTarget.ProjectFinish);
            Assert.Equal(ActivityStatus.InProgress, forward.activityStatuses.rawArrayUnsafe[A]);
            Assert.Equal((remainingStart, 1980), (forward.remainingEarlyStarts.rawArrayUnsafe[A], forward.remainingEarlyFinishes.rawArrayUnsafe[A]));
            // C's SS lag runs from A's actual start: it still starts Tuesday 08:00.
            Assert.Equal(1440, forward.remainingEarlyStarts.rawArrayUnsafe[C]);
        }
        // The three updates analysed and simulated towards the project finish.
        private static readonly Lazy<(DelayCalculation.CustomizedDataset, DelayCalculation.ScheduleInputsOutputsCache, DelayCalculation.SimulatedDataset)> simulated = new(() =>
        {
            var customized = DelayCalculation.customizeDataset(DelayCalculation.analyzeStructures(DelayCalculation.diffDataset(DelayCalculation.unifyDataset(TestData.LoadUpdates()))));
            var cache = new DelayCalculation.ScheduleInputsOutputsCache();
            return (customized, cache, DelayCalculation.simulateDataset(new ApplicationContext(), cache, SchedulingEngine.BackwardPassTarget.ProjectFinish, customized));
        });

        private static Simulation.DiffSimulation Period(int diffId) => simulated.Value.Item3.simulations.rawArrayUnsafe[diffId];

        [Theory]
        // Update 1 and update 2 both finish Tue 2025-02-25 17:00: Roofing waits for its start on
        // or after Feb 17 either way. Update 3 finishes Tue 2025-03-04 16:00: Foundations' last
        // 40 h run from Feb 3, Framing's 96 h to Feb 18 17:00, Roofing (now seven-day, not before
        // Feb 24) to Feb 28 16:00 and the inspection's 16 h to Mar 4 16:00.
        [InlineData(0, 72540, 72540)]
        [InlineData(1, 72540, 82560)]
        // ontime-2 records exactly what ontime-1 planned: both finish Thu 2026-03-26 11:00.
        [InlineData(0, 34800, 34800, "ontime-1.xer", "ontime-2.xer")]
        public void TargetFinishDeltasOfAPeriodAddUpToTheChangeBetweenTheUpdates(int diffId, int before, int after, params string[] fileNames)
        {
            var simulation = fileNames.Length == 0 ? Period(diffId) : TestData.Simulate(fileNames).simulations.rawArrayUnsafe[diffId];
            Assert.Equal(before, simulation.initialTargetFinish);
            Assert.Equal(after - before, simulation.events.rawArrayUnsafe.Sum(e => e.targetFinishDelta));
            // Progress moved the finish only in the period whose finish changed (edits did too).
            Assert.Equal(after != before, simulation.events.rawArrayUnsafe.Any(e => e.detail.IsInterval && e.targetFinishDelta > 0));
            // A period that keeps its finish has no event that moves it: in the first update
            // Roofing's constraint absorbs the changes, and ontime-2's progress follows the plan.
            Assert.Equal(after == before, simulation.events.rawArrayUnsafe.All(e => e.targetFinishDelta == 0));
            // Across an interval the finish keeps its pace: still, or moving with the data date;
            // the jumps over non-working time are events of their own.
            Assert.All(simulation.events.rawArrayUnsafe.Where(e => e.detail.IsInterval),
                e => Assert.Contains(e.targetFinishDelta, new[] { 0, e.finish - e.start, e.start - e.finish }));
        }

        [Fact]
        public void ReplayingToAnEventReproducesTheScheduleOfThatInstant()
        {
            var (customized, cache, _) = simulated.Value;
            var simulation = Period(1);
            var events = simulation.events.rawArrayUnsafe;
            int targetFinish = simulation.initialTargetFinish;
            for (int k = 0; k < events.Length; k++)
            {
                targetFinish += events[k].targetFinishDelta;
                // Only the last event at an instant leaves the schedule of that instant.
                if (k + 1 < events.Length && events[k + 1].start == events[k].finish && !events[k].detail.IsScheduleEdit) continue;
                using var cached = DelayCalculation.checkOutDiffInputs(cache, 1, customized, simulation.diff);
                Simulation.playBackSimulation(customized.unified.schedule, customized.snapshots, customized.analyzed.structures,
                    new Simulation.SimulationPtr(simulation, Microsoft.FSharp.Core.FSharpValueOption<int>.NewValueSome(k), events[k].finish), cached.inputs);
                var outputs = DelayCalculation.createScheduleOutputs(cached.inputs);
                SchedulingEngine.schedule(SchedulingEngine.ForwardPassMode.SDA, SchedulingEngine.BackwardPassTarget.ProjectFinish, cached.inputs, outputs.earlyStartSchedule, outputs.earlyFinishSchedule, outputs.backwardPassSchedule);
                Assert.Equal((k, targetFinish), (k, outputs.earlyFinishSchedule.projectFinish));
            }
        }

        [Fact]
        public void CheckingOutTheLastEventOfAPeriodReplaysItsEditsAndKeepsTheInitialLags()
        {
            var partitioned = TimelineModule.partitionDataset(Da.Shared.TimelinePartitionScheme.Weekly, TimelineModule.IsCollapsedChoice.NothingIsCollapsed, new Controls.SuperListBoxController(), simulated.Value.Item3);
            var cache = new DelayCalculation.ScheduleInputsOutputsCache();
            var simulation = Period(0);
            int lastNode = partitioned.timeline.timelineEventNodesByPeriod.rawArrayUnsafe[0].all.rawArrayUnsafe.Length - 1;
            var ptr = new TimelineEventPtr(partitioned.timeline, 0, Microsoft.FSharp.Core.FSharpValueOption<int>.NewValueSome(lastNode), simulation.diff.after.dataDate);
            using (var cached = DelayCalculation.checkOutEventInputsAndOutputs(cache, ptr, partitioned, SchedulingEngine.BackwardPassTarget.ProjectFinish))
            {
                // Every event of the period, the lag edit of Permit -> Foundations (8 h to 16 h) last.
                Assert.Equal(simulation.events.rawArrayUnsafe.Length - 1, TimelineModule.convertToSimPtr(partitioned.simulated.simulations, ptr).idx.Value);
                Assert.Equal(960, cached.inputs.remainingLags.rawArrayUnsafe[2]);
                Assert.Equal(72540, cached.outputs.earlyFinishSchedule.projectFinish);
            }
            // The lags kept for rewinding are those before the replay, and the outputs are
            // recorded with the target and the event they were computed for.
            Assert.Equal(480, cache.initialRemLagsCache[0].Item1.rawArrayUnsafe[2]);
            var (_, target, lastSimulation) = cache.outputsCache[0];
            Assert.Equal(SchedulingEngine.BackwardPassTarget.ProjectFinish, target);
            Assert.True(lastSimulation.IsSome);
        }

        [Fact]
        public void APeriodsInputsAreLentOutOnlyOnce()
        {
            var (customized, cache, _) = simulated.Value;
            var diff = customized.diffs.rawArrayUnsafe[0];
            using (DelayCalculation.checkOutDiffInputs(cache, 0, customized, diff))
            {
                Assert.Equal("that diff is already checked out", Assert.Throws<Exception>(() => DelayCalculation.checkOutDiffInputs(cache, 0, customized, diff)).Message);
            }
            Assert.Equal("attempting to check in for a diff that is not checked out", Assert.Throws<Exception>(() => DelayCalculation.checkInDiffInputs(cache, 0)).Message);
        }
    }
}
