using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da
{
    public static partial class DelayCalculation
    {
        /// <summary>
        /// Makes a node of a synthetic event forest at the instant and gives it the next node id.
        /// The children are made first, so a parent's id is larger than its children's.
        /// </summary>
        internal static SyntheticEventNode bbv(FSharpRef<int> nextId, int instant, SyntheticEventNodeType nodeType, SyntheticEventNode[] children)
        {
            int nodeId = nextId.contents;
            nextId.contents = nodeId + 1;
            return new SyntheticEventNode(nodeId, instant, nodeType, children);
        }

        /// <summary>
        /// Builds the loaded dataset once every snapshot has parsed. The schedules come in the
        /// order of sortedSnapshots, earliest data date first; the base date is the earliest planned
        /// start among them.
        /// </summary>
        internal static FSharpResult<LoadedDataset, LoadFailureInfo> bbj(SnapshotToLoad[] snapshots, Stopwatch stopwatch, SnapshotToLoad[] sortedSnapshots, ValueTuple<int, Primavera.Schedule>[] schedules, Unit unitVar)
        {
            Primavera.ProjectInfo[] projectInfos = sortedSnapshots.Select(snapshot => snapshot.projectInfo).ToArray();
            Primavera.Schedule[] parsed = schedules.OrderBy(schedule => schedule.Item1).Select(schedule => schedule.Item2).ToArray();
            DateTime baseDate = parsed.Min(schedule => schedule.PlannedStart);
            // Callouts are kept per dataset: the same projects at the same data dates give the same
            // id.
            string datasetId = string.Join(";", projectInfos.Select(info => $"{info.projectId}@{info.dataDate:yyyy-MM-dd HH:mm}"));
            LoadedDataset dataset = new LoadedDataset(new TypedIndexArray<Primavera.ProjectInfo>(projectInfos), new TypedIndexArray<Primavera.Schedule>(parsed), baseDate, datasetId, stopwatch.Elapsed);
            return FSharpResult<LoadedDataset, LoadFailureInfo>.NewOk(dataset);
        }

        /// <summary>
        /// Allocates the engine outputs sized for the inputs.
        /// </summary>
        internal static Types.ScheduleCalculationOutputs createScheduleOutputs(Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs)
        {
            int numActivities = inputs.activities.rawArrayUnsafe.Length;
            int numRelationships = inputs.relationships.rawArrayUnsafe.Length;
            return new Types.ScheduleCalculationOutputs(
                new Types.ScheduleCalculationBuffers(numActivities, numRelationships),
                new Types.ScheduleCalculationForwardPassOutput(numActivities),
                new Types.ScheduleCalculationBackwardPassOutput(numActivities),
                new HashSet<int>());
        }

        internal sealed partial class SimulateDiff
        {
            public override Simulation.DiffSimulation Invoke(Customization.CustomizedDiff diff)
            {
                return Simulation.doSimulation(ctx, inputsCache, dataset, simParams, unifiedSchedule, diff);
            }
        }

        /// <summary>
        /// The data date of a snapshot, by which snapshots are ordered.
        /// </summary>
        [Serializable]
        internal sealed class SnapshotDataDate : FSharpFunc<SnapshotToLoad, DateTime>
        {
            public override DateTime Invoke(SnapshotToLoad snapshot) => snapshot.projectInfo.dataDate;

            internal static readonly SnapshotDataDate Instance = new SnapshotDataDate();
        }

        /// <summary>
        /// Parses one snapshot. A snapshot that uses scheduling features the engine does not model
        /// fails as UsesUnsupportedFeatures.
        /// </summary>
        [Serializable]
        internal sealed class ParseSnapshot : FSharpFunc<SnapshotToLoad, FSharpResult<Primavera.Schedule, LoadFailure>>
        {
            public Primavera.XerParser.Options options;

            internal ParseSnapshot(Primavera.XerParser.Options options)
            {
                this.options = options;
            }

            public override FSharpResult<Primavera.Schedule, LoadFailure> Invoke(SnapshotToLoad snapshot)
            {
                FSharpResult<Primavera.Schedule, Primavera.XerParser.ParseScheduleError> parsed = Primavera.XerParser.parseSchedule(options, snapshot.projectInfo);
                if (parsed.IsError)
                {
                    return FSharpResult<Primavera.Schedule, LoadFailure>.NewError(LoadFailure.NewParseError(parsed.ErrorValue));
                }
                Primavera.Schedule schedule = parsed.ResultValue;
                if (schedule.AdvancedFeatures.usesAny)
                {
                    return FSharpResult<Primavera.Schedule, LoadFailure>.NewError(LoadFailure.NewUsesUnsupportedFeatures(schedule.AdvancedFeatures));
                }
                return FSharpResult<Primavera.Schedule, LoadFailure>.NewOk(schedule);
            }
        }

        /// <summary>
        /// Hands a parse result on unchanged, for partitioning the results.
        /// </summary>
        [Serializable]
        internal sealed class ParseResult : FSharpFunc<FSharpResult<Primavera.Schedule, LoadFailure>, FSharpResult<Primavera.Schedule, LoadFailure>>
        {
            public override FSharpResult<Primavera.Schedule, LoadFailure> Invoke(FSharpResult<Primavera.Schedule, LoadFailure> result) => result;

            internal static readonly ParseResult Instance = new ParseResult();
        }

        /// <summary>
        /// The time of an actual start, by which the period's starts are ordered.
        /// </summary>
        [Serializable]
        internal sealed class ActualStartTime : FSharpFunc<ActivityStartedEvent, int>
        {
            public override int Invoke(ActivityStartedEvent evt) => evt.actualStart;

            internal static readonly ActualStartTime Instance = new ActualStartTime();
        }

        /// <summary>
        /// The time of an actual finish, by which the period's finishes are ordered.
        /// </summary>
        [Serializable]
        internal sealed class ActualFinishTime : FSharpFunc<ActivityFinishedEvent, int>
        {
            public override int Invoke(ActivityFinishedEvent evt) => evt.actualFinish;

            internal static readonly ActualFinishTime Instance = new ActualFinishTime();
        }

        /// <summary>
        /// Maps relationships to the id of the deepest WBS node that holds both ends of every one
        /// of them. Throws on no relationships.
        /// </summary>
        [Serializable]
        internal sealed class RelsCommonWbsNode : FSharpFunc<IEnumerable<Types.UnifiedRel>, int>
        {
            public TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes;
            public TypedIndexArray<int> actWbsNodes;

            internal RelsCommonWbsNode(TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes, TypedIndexArray<int> actWbsNodes)
            {
                this.globalWbsNodes = globalWbsNodes;
                this.actWbsNodes = actWbsNodes;
            }

            public override int Invoke(IEnumerable<Types.UnifiedRel> rels)
            {
                Types.UnifiedWbsNode common = null;
                foreach (Types.UnifiedRel rel in rels)
                {
                    foreach (int activity in new[] { rel.bxj, rel.bxk })
                    {
                        Types.UnifiedWbsNode node = globalWbsNodes.rawArrayUnsafe[actWbsNodes.rawArrayUnsafe[activity]];
                        common = common == null ? node : WbsTrees.WbsTree.getDeepestCommonAncestor(common, node);
                    }
                }
                if (common == null)
                {
                    throw new ArgumentException("no relationships", nameof(rels));
                }
                return common.bxa;
            }
        }

        /// <summary>
        /// Maps an activity to the name of its WBS node.
        /// </summary>
        [Serializable]
        internal sealed class ActivityWbsNodeName : FSharpFunc<int, string>
        {
            public TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes;
            public TypedIndexArray<int> actWbsNodes;

            internal ActivityWbsNodeName(TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes, TypedIndexArray<int> actWbsNodes)
            {
                this.globalWbsNodes = globalWbsNodes;
                this.actWbsNodes = actWbsNodes;
            }

            public override string Invoke(int activity) =>
                globalWbsNodes.rawArrayUnsafe[actWbsNodes.rawArrayUnsafe[activity]].Name;
        }
    }
}
