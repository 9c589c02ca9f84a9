using System;
using System.Collections.Generic;
using System.Linq;
using Elmish.WPF;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    /// <summary>
    /// Turns the XER files the view hands in into a loaded dataset.
    /// </summary>
    public static class DatasetManagement
    {
        /// <summary>The messages of the dataset loading, as an F# union.</summary>
        public abstract class Msg
        {
            public int Tag { get; }

            private Msg(int tag)
            {
                Tag = tag;
            }

            /// <summary>Loads the XER snapshots at these paths as one dataset.</summary>
            public static Msg NewLoadFiles(string[] paths) => new LoadFiles(paths);

            public sealed class LoadFiles : Msg
            {
                public string[] Item { get; }

                internal LoadFiles(string[] item) : base(0)
                {
                    Item = item;
                }
            }

            /// <summary>Simulates the loaded dataset anew with these settings.</summary>
            public static Msg NewSimulate(Annotations.SimulationSettings settings) => new Simulate(settings);

            public sealed class Simulate : Msg
            {
                public Annotations.SimulationSettings Item { get; }

                internal Simulate(Annotations.SimulationSettings item) : base(1)
                {
                    Item = item;
                }
            }
        }

        /// <summary>
        /// Loads the files as one dataset, or simulates the loaded dataset anew keeping its
        /// partition scheme and the view settings. The new dataset replaces the one before, its
        /// timeline list box becomes the program's and its first selectable node is selected; a
        /// failure leaves no dataset and is shown as the last error.
        /// </summary>
        internal static Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> update(Types.ApplicationContext appCtx, Msg msg, Program.Model model)
        {
            FSharpResult<Annotations.sn, string> loaded;
            switch (msg)
            {
                case Msg.LoadFiles m:
                    loaded = loadFiles(appCtx, m.Item);
                    break;
                case Msg.Simulate m when model.dataset.IsSome:
                    Annotations.sn dataset = model.dataset.Item;
                    loaded = FSharpResult<Annotations.sn, string>.NewOk(keepViewSettings(dataset,
                        simulate(appCtx, dataset.name, dataset.partitioned.customized, m.Item, dataset.partitioned.timeline.partitionScheme)));
                    break;
                default:
                    return Tuple.Create(model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
            }
            if (loaded.IsOk)
            {
                Annotations.sn dataset = loaded.ResultValue;
                Program.Model withDataset = new Program.Model(FSharpValueOption<string>.ValueNone, FSharpValueOption<string>.ValueNone, FSharpValueOption<Annotations.sn>.NewValueSome(dataset),
                    dataset.partitioned.timeline.listBox, model.pendingLogLines.Append($"Loaded {dataset.name}").ToFSharpList(), model.windowTitle, model.exitDisabled);
                return Tuple.Create(withDataset, selectFirstNode(dataset.partitioned.timeline));
            }
            Program.Model failed = new Program.Model(FSharpValueOption<string>.ValueNone, FSharpValueOption<string>.NewValueSome(loaded.ErrorValue), FSharpValueOption<Annotations.sn>.ValueNone,
                model.listBox_Timeline, model.pendingLogLines.Append(loaded.ErrorValue).ToFSharpList(), model.windowTitle, model.exitDisabled);
            return Tuple.Create(failed, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
        }

        /// <summary>The command that selects the first row of a new timeline that can be selected.</summary>
        internal static FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>> selectFirstNode(Timeline timeline)
        {
            FSharpValueOption<TimelineNode> first = TimelineModule.tryGetFirstVisibleSelectableNode(timeline);
            if (first.IsNone)
            {
                return FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty;
            }
            return Elmish.Cmd.ofMsg(Program.Msg.NewSelectTimelineNode(FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
                new ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.ValueNone, first.Item.listIndex, Controls.SuperListBoxSelectionOffsetMode.Nearest))));
        }

        /// <summary>
        /// Lists the projects of the files, loads them as the snapshots of one dataset, analyses
        /// the updates, simulates them and builds the timeline and the view state. A file whose
        /// projects can't be listed, a snapshot that fails to load and a set of snapshots
        /// loadDataset refuses give the message to show.
        /// </summary>
        internal static FSharpResult<Annotations.sn, string> loadFiles(Types.ApplicationContext appCtx, string[] paths)
        {
            List<DelayCalculation.SnapshotToLoad> snapshots = new List<DelayCalculation.SnapshotToLoad>();
            for (int fileIdx = 0; fileIdx < paths.Length; fileIdx++)
            {
                FSharpResult<Primavera.ProjectInfo[], Primavera.XerParser.ParseScheduleError> projects = Primavera.XerParser.readProjectInfos(paths[fileIdx]);
                if (projects.IsError)
                {
                    return FSharpResult<Annotations.sn, string>.NewError($"{paths[fileIdx]}: {projects.ErrorValue}");
                }
                foreach (Primavera.ProjectInfo project in projects.ResultValue)
                {
                    snapshots.Add(new DelayCalculation.SnapshotToLoad(fileIdx, snapshots.Count, project));
                }
            }
            FSharpResult<DelayCalculation.LoadedDataset, DelayCalculation.LoadFailureInfo> loaded;
            try
            {
                loaded = DelayCalculation.loadDataset(snapshots.ToArray());
            }
            catch (Exception refusal)
            {
                // Fewer than two snapshots, or two with the same data date.
                return FSharpResult<Annotations.sn, string>.NewError(refusal.Message);
            }
            if (loaded.IsError)
            {
                return FSharpResult<Annotations.sn, string>.NewError(string.Join(Environment.NewLine,
                    loaded.ErrorValue.problemsByProject.Select(problem => $"{problem.Item1.projectInfo}: {describe(problem.Item2)}")));
            }
            DelayCalculation.LoadedDataset dataset = loaded.ResultValue;
            string name = string.Join(", ", dataset.projectInfos.rawArrayUnsafe.Select(info => info.shortName).Distinct());
            DelayCalculation.CustomizedDataset customized = analyse(dataset);
            Annotations.SimulationSettings settings = new Annotations.SimulationSettings(SchedulingEngine.BackwardPassTarget.ProjectFinish, h.o.Program.anr);
            return FSharpResult<Annotations.sn, string>.NewOk(simulate(appCtx, name, customized, settings, Program.partitionSchemes[0]));
        }

        private static string describe(DelayCalculation.LoadFailure failure) =>
            failure is DelayCalculation.LoadFailure.ParseError parseError
                ? parseError.Item.ToString()
                : $"uses scheduling features the analysis does not model ({((DelayCalculation.LoadFailure.UsesUnsupportedFeatures)failure).Item})";

        /// <summary>
        /// Unifies the loaded snapshots, diffs each pair of consecutive ones, analyses the network
        /// structures and customises each update period.
        /// </summary>
        private static DelayCalculation.CustomizedDataset analyse(DelayCalculation.LoadedDataset dataset) =>
            DelayCalculation.customizeDataset(DelayCalculation.analyzeStructures(DelayCalculation.diffDataset(DelayCalculation.unifyDataset(dataset))));

        /// <summary>
        /// Simulates every update period towards the settings' target, builds the timeline with
        /// the partition scheme and the first view state of the dataset.
        /// </summary>
        internal static Annotations.sn simulate(Types.ApplicationContext appCtx, string name, DelayCalculation.CustomizedDataset customized, Annotations.SimulationSettings settings, Da.Shared.TimelinePartitionScheme partitionScheme)
        {
            DelayCalculation.ScheduleInputsOutputsCache cache = new DelayCalculation.ScheduleInputsOutputsCache();
            DelayCalculation.SimulatedDataset simulated = DelayCalculation.simulateDataset(appCtx, cache, settings.target, customized);
            return Annotations.createDataset(name, settings, partition(simulated, partitionScheme), cache);
        }

        /// <summary>
        /// Builds the timeline of the simulated dataset with the partition scheme, on a list box
        /// of its own with no row collapsed.
        /// </summary>
        internal static DelayCalculation.PartitionedDataset partition(DelayCalculation.SimulatedDataset simulated, Da.Shared.TimelinePartitionScheme partitionScheme)
        {
            return TimelineModule.partitionDataset(partitionScheme, TimelineModule.IsCollapsedChoice.NothingIsCollapsed, new Controls.SuperListBoxController(), simulated);
        }

        /// <summary>
        /// The view state built anew for the dataset, with the view settings the user made on
        /// the one before: the legend, the colour and label modes, the near-critical display and
        /// threshold (within the new maximum) and whether annotations show.
        /// </summary>
        internal static Annotations.sn keepViewSettings(Annotations.sn previous, Annotations.sn created)
        {
            Annotations.NetworkViewState before = previous.networkView;
            Annotations.NetworkViewState view = created.networkView;
            Annotations.AnnotationState annotations = view.annotations;
            Annotations.sn dataset = new Annotations.sn(created.name, created.simulationSettings, created.unifiedSchedule, created.partitioned, created.timelineState, created.scheduleCache,
                new Annotations.NetworkViewState(before.isLegendPaneExpanded, before.colorsMode, before.labelsMode, before.showNearCritical, Math.Min(before.nearCriticalThreshold, view.nearCriticalThresholdMax), view.nearCriticalThresholdMax,
                    new Annotations.AnnotationState(before.annotations.show, annotations.setId, annotations.pages, annotations.selectedPageIdx, annotations.cachedSelectedPageByTimelineNode),
                    view.renderInputs, view.singleActCodeAndNameLabels, view.chainCodeOnlyLabelCache, view.chainCodeAndNameLabelCache),
                created.ganttView, created.scheduleElementViews, created.activityFind);
            Annotations.refreshNetworkRenderInputs(dataset);
            return dataset;
        }

        /// <summary>
        /// The bindings of the dataset loading: the command the view hands the XER paths to (an
        /// array of paths) and the last load failure (null when there is none).
        /// </summary>
        internal static FSharpList<Binding<Tuple<Program.Model, Program.Model>, Msg>> bindings() =>
            new[]
            {
                Binding.cmdParam<Tuple<Program.Model, Program.Model>, Msg>(
                    FuncConvert.FromFunc<object, FSharpFunc<Tuple<Program.Model, Program.Model>, Msg>>(paths => FuncConvert.FromFunc<Tuple<Program.Model, Program.Model>, Msg>(_ => Msg.NewLoadFiles((string[])paths))),
                    null).Invoke("LoadFilesCommand"),
                Binding.oneWay<Tuple<Program.Model, Program.Model>, string, Msg>(
                    FuncConvert.FromFunc<Tuple<Program.Model, Program.Model>, string>(m => m.Item2.lastError.IsSome ? m.Item2.lastError.Item : null)).Invoke("LoadError"),
            }.ToFSharpList();
    }
}
