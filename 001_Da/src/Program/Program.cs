/*
 * Drives the main window's Elmish loop: init builds the empty model, update routes each message to
 * a new model and command list, and bindings expose the model to the WPF view. Dataset-management,
 * exit and log-flush messages are handled in any state, and every other message is dropped until a
 * dataset is loaded. Once one is loaded, the handlers here return a copy of the dataset with one
 * part replaced, wrapped in a new Model. Highlights go through the render inputs' setters, and
 * remembered annotation pages are written into a dictionary that each copy carries along. aig
 * selects a timeline node and rebuilds what the views show for it, and aib restyles the network
 * drawing for one batch of structure changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Da.Shared;
using Elmish.WPF;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        /// <summary>F#'s unit value.</summary>
        internal static Unit unitVal => null;

        /// <summary>The page shown when no annotation page is selected.</summary>
        internal static AnnotationPage emptyPage => h.o.Program.anq;
        internal static TimelinePartitionScheme[] partitionSchemes => h.o.Program.anu;
        internal static LabelsMode[] labelModes => h.o.Program.ans;
        internal static ColorsMode[] colorModes => h.o.Program.ant;

        // The messages the dataset bindings send.
        internal static Msg StepBack => Msg.StepBack;
        internal static Msg StepForward => Msg.StepForward;
        internal static Msg ToggleShowDelayAnnotations => Msg.ToggleShowDelayAnnotations;
        internal static Msg PrevAnnotationPage => Msg.PrevAnnotationPage;
        internal static Msg NextAnnotationPage => Msg.NextAnnotationPage;
        internal static Msg ToggleIsFindActive => Msg.ToggleIsFindActive;
        /// <summary>
        /// The index and visibility setters go through compute…Msg helpers whose second argument is
        /// null, which is how F#'s unit value is represented (see unitVal).
        /// </summary>
        internal static Msg SetTimelinePartitionSchemeIndex(int idx) => computeSetPartitionSchemeMsg(idx, null);
        internal static Msg SetLabelModeIndex(int idx) => computeSetLabelsModeMsg(idx, null);
        internal static Msg SetColorModeIndex(int idx) => computeSetColorsModeMsg(idx, null);
        internal static Msg SetIsLegendPaneExpanded(bool isExpanded) => computeSetShowNetworkLegendMsg(isExpanded, null);
        internal static Msg SetShowNearCritical(bool show) => computeSetShowNearCriticalMsg(show, null);
        /// <summary>The threshold comes in days.</summary>
        internal static Msg SetSearchNearCriticalness(double days) => computeSetNearCriticalThresholdMsg(days, null);
        /// <summary>
        /// These wrap their argument directly in a message case, with no helper in between.
        /// </summary>
        internal static Msg SetShowDelayAnnotations(bool show) => Msg.NewSetShowDelayAnnotations(show);
        internal static Msg SetAnnotationPages(FSharpValueOption<AnnotationPage[]> pages) => Msg.NewSetAnnotationPages(pages);
        /// <summary>
        /// The handle is always wrapped as ValueSome, so this message cannot clear the selected
        /// view handle.
        /// </summary>
        internal static Msg SetSelectActivityViewHandle(ElementHandle handle) => Msg.NewSetSelectedActivityViewHandle(FSharpValueOption<ElementHandle>.NewValueSome(handle));
        internal static Msg SetIsFindActive(bool isActive) => Msg.NewSetIsFindActive(isActive);
        /// <summary>
        /// ValueNone is allowed here; update passes it to findActivity, which then clears the
        /// activity to find.
        /// </summary>
        internal static Msg SetActivityViewToFind(FSharpValueOption<ElementHandle> handle) => Msg.NewSetActivityToFind(handle);
        internal static Msg OpenSearchTab(string searchText, Task<Unit> opened) => Msg.NewOpenSearchTab(searchText, opened);

        /// <summary>Up to two selectable nodes before the selected timeline node, nearest first.</summary>
        internal static FSharpValueOption<TimelineNode[]> getTwoPrevNodes(Annotations.sn dataset)
        {
            // ValueNone means no node is selected, which differs from ValueSome holding whatever
            // array the timeline module returns for the selected pointer.
            FSharpValueOption<TimelineNodePtr> selected = dataset.timelineState.selectedNode;
            return selected.IsSome
                ? FSharpValueOption<TimelineNode[]>.NewValueSome(TimelineModule.tryGetPrevVisibleSelectableNodes(2, selected.Item))
                : FSharpValueOption<TimelineNode[]>.ValueNone;
        }

        /// <summary>Up to two selectable nodes after the selected timeline node, nearest first.</summary>
        internal static FSharpValueOption<TimelineNode[]> getTwoNextNodes(Annotations.sn dataset)
        {
            // Mirrors getTwoPrevNodes, searching forward from the same selected pointer.
            FSharpValueOption<TimelineNodePtr> selected = dataset.timelineState.selectedNode;
            return selected.IsSome
                ? FSharpValueOption<TimelineNode[]>.NewValueSome(TimelineModule.tryGetNextVisibleSelectableNodes(2, selected.Item))
                : FSharpValueOption<TimelineNode[]>.ValueNone;
        }

        /// <summary>The program with no dataset loaded, and no commands.</summary>
        internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> init()
        {
            // Pending operation, last error and dataset start as ValueNone, the log buffer empty
            // and exit enabled. The list box controller is created once here and passed unchanged
            // into every Model this file builds afterwards.
            Model model = new Model(
                FSharpValueOption<string>.ValueNone,
                FSharpValueOption<string>.ValueNone,
                FSharpValueOption<Annotations.sn>.ValueNone,
                new Controls.SuperListBoxController(),
                FSharpList<string>.Empty,
                "Schedule delay analysis",
                false);
            // An empty command list means the Elmish runtime starts no side effects at startup.
            return Tuple.Create(model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
        }

        /// <summary>
        /// Applies a message. The messages about the loaded dataset do nothing while none is
        /// loaded; each of them rebuilds the dataset through its update step.
        /// </summary>
        internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> update(Types.ApplicationContext appCtx, Msg msg, Model model)
        {
            // This first switch handles the messages that need no dataset. Anything it does not
            // match falls through to the dataset check below.
            switch (msg)
            {
                case Msg.DatasetManagement m:
                    // Dataset management receives the whole model and returns its own model and
                    // commands, which are passed straight back.
                    return DatasetManagement.update(appCtx, m.Item, model);
                case Msg { Tag: Msg.Tags.Exit }:
                    // Exit ends the application's message loop.
                    System.Windows.Application.Current.Shutdown();
                    // The model is returned as is; the shutdown is a side effect performed inside
                    // update, not a command.
                    return unchanged(model);
                case Msg { Tag: Msg.Tags.FlushLogs }:
                    // Each buffered line is written to Serilog at Information level. The model is
                    // then rebuilt with an empty buffer, so a second FlushLogs does not log the
                    // same lines again.
                    foreach (string line in model.pendingLogLines)
                    {
                        Serilog.Log.Information(line);
                    }
                    return Tuple.Create(new Model(model.pendingOperation, model.lastError, model.dataset, model.listBox_Timeline, FSharpList<string>.Empty, model.windowTitle, model.exitDisabled), noCommands);
            }
            // Past this check a dataset exists. For example, StepForward sent before any load
            // returns the model untouched.
            if (model.dataset.IsNone)
            {
                return unchanged(model);
            }
            Annotations.sn dataset = model.dataset.Item;
            // Read once, because the toggle, page and paging cases below all start from the
            // current annotation state.
            Annotations.AnnotationState annotations = dataset.networkView.annotations;
            switch (msg)
            {
                // Cases like this build a handler object from the model and the message payload;
                // invoking it on the dataset yields the next model and commands.
                case Msg.SelectTimelineNode m:
                    return new SelectTimelineNode(model, m.Item).Invoke(dataset);
                case Msg { Tag: Msg.Tags.StepBack }:
                    // StepBack and StepForward do not change the model themselves. They compute
                    // another message from the model and dataset and feed it back into update, so
                    // its effect happens within the same step.
                    return update(appCtx, scrollShortListBoxForTimelineSelectionChanged(Tuple.Create(model, dataset)), model);
                case Msg { Tag: Msg.Tags.StepForward }:
                    return update(appCtx, scrollShortListBoxForTimelineNextPage(Tuple.Create(model, dataset)), model);
                case Msg.SetPartitionScheme m:
                    return new SetTimelinePartitionScheme(model, m.Item).Invoke(dataset);
                case Msg.SetActivityToFind m:
                    // Keeps the current active flag, so setting the activity to find neither
                    // starts nor stops the search.
                    return withDataset(model, findActivity(dataset, m.Item, dataset.activityFind.isActive));
                case Msg.GoToNetworkActivity m:
                    // Showing an activity in a view is finding it there.
                    return withDataset(model, findActivity(dataset, handleOf(dataset, m.Item), true));
                case Msg.GoToGanttActivity m:
                    // Same path as the network case: the activity id is turned into a handle and
                    // found with the search forced on.
                    return withDataset(model, findActivity(dataset, handleOf(dataset, m.Item), true));
                case Msg.SelectNetworkNode m:
                    // A vertex id that no activity geometry in the shown structure carries leaves
                    // the model unchanged. Otherwise the activity is found with the active flag
                    // kept as it is.
                    FSharpValueOption<int> activityId = activityAtVertex(dataset, m.Item);
                    return activityId.IsNone ? unchanged(model) : withDataset(model, findActivity(dataset, handleOf(dataset, activityId), dataset.activityFind.isActive));
                case Msg.SetLabelsMode m:
                    return new SetLabelsMode(model, m.Item).Invoke(dataset);
                case Msg.SetColorsMode m:
                    return new SetColorsMode(model, m.Item).Invoke(dataset);
                case Msg.SetIsLegendPaneExpanded m:
                    return new SetNetworkViewExpanded(model, m.Item).Invoke(dataset);
                case Msg.SetShowNearCritical m:
                    return new SetNetworkViewShow(model, m.Item).Invoke(dataset);
                case Msg.SetNearCriticalThreshold m:
                    return new SetNetworkViewThreshold(model, m.Item).Invoke(dataset);
                case Msg.SetShowDelayAnnotations m:
                    return new ShowAnnotations(model, m.Item).Invoke(dataset);
                case Msg { Tag: Msg.Tags.ToggleShowDelayAnnotations }:
                    // Toggling reuses the ShowAnnotations handler with the negated flag, so both
                    // message forms share one path.
                    return new ShowAnnotations(model, !annotations.show).Invoke(dataset);
                case Msg.SetAnnotationPages m:
                    // The view hands in the pages of the selected node's callouts; a node shown
                    // before turns to the page it was left on.
                    AnnotationPage[] pages = m.Item.IsSome ? m.Item.Item : new AnnotationPage[] { };
                    // -1 marks that there is no page; when pages exist the default is the first.
                    // Example: three pages and a cached index of 2 give page 2, while a cached 5
                    // fails the bound check and the default 0 stays.
                    int pageIdx = pages.Length > 0 ? 0 : -1;
                    // The cache is keyed by the selected node's list index. The length check stops
                    // a remembered index from pointing past a shorter set of pages.
                    if (dataset.timelineState.selectedNode.IsSome && annotations.cachedSelectedPageByTimelineNode.TryGetValue(dataset.timelineState.selectedNode.Item.listIndex, out int cachedPageIdx) && cachedPageIdx < pages.Length)
                    {
                        pageIdx = cachedPageIdx;
                    }
                    // The show flag is passed unchanged, so the handler only reapplies the current
                    // visibility to a dataset that carries the new pages.
                    return new ShowAnnotations(model, annotations.show).Invoke(
                        withAnnotations(dataset, new Annotations.AnnotationState(annotations.show, annotations.setId, pages, pageIdx, annotations.cachedSelectedPageByTimelineNode)));
                case Msg { Tag: Msg.Tags.PrevAnnotationPage }:
                    // Paging past either end is clamped in selectAnnotationPage: Prev on page 0
                    // asks for -1 and stays on 0.
                    return new ShowAnnotations(model, annotations.show).Invoke(selectAnnotationPage(dataset, annotations.selectedPageIdx - 1));
                case Msg { Tag: Msg.Tags.NextAnnotationPage }:
                    // Next on the last of three pages asks for 3 and stays on 2.
                    return new ShowAnnotations(model, annotations.show).Invoke(selectAnnotationPage(dataset, annotations.selectedPageIdx + 1));
                case Msg.SetWbsNodeExpanded m:
                    // The message carries named fields; the expansion flag and the WBS node id are
                    // passed in that order.
                    return new SetNodeExpanded(model, m.isExpanded, m.id).Invoke(dataset);
                case Msg.SetSelectedActivityViewHandle m:
                    return new SetSelectedElement(model, m.Item).Invoke(dataset);
                case Msg.SetIsFindActive m:
                    // Passes false as the handler's first flag, unlike the toggle and the
                    // OpenSearchTab case, which both pass true.
                    return new SetActivityFindActive(model, false, m.Item).Invoke(dataset);
                case Msg { Tag: Msg.Tags.ToggleIsFindActive }:
                    return new SetActivityFindActive(model, true, !dataset.activityFind.isActive).Invoke(dataset);
                case Msg.OpenSearchTab m:
                    // The search opens on the activity whose name the text is, when there is one.
                    int viewIdx = Array.FindIndex(dataset.scheduleElementViews.activityViews.views, view => view.id.IsSome && Q.toCodeName(view.name) == m.searchText);
                    // A match becomes a handle built from 0 and the view's index. With no match
                    // the dataset stays as it is, but the search is switched on either way.
                    Annotations.sn found = viewIdx < 0 ? dataset : findActivity(dataset, FSharpValueOption<ElementHandle>.NewValueSome(new ElementHandle(0, viewIdx)), dataset.activityFind.isActive);
                    return new SetActivityFindActive(model, true, true).Invoke(found);
                default:
                    // Any message neither switch names, NoOp among them, changes nothing.
                    return unchanged(model);
            }
        }

        /// <summary>
        /// A shared empty command list for every reply that starts no side effects.
        /// </summary>
        private static FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>> noCommands => FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty;

        private static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> unchanged(Model model) => Tuple.Create(model, noCommands);

        /// <summary>The model with the dataset replaced, and no commands.</summary>
        internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> withDataset(Model model, Annotations.sn dataset) =>
            Tuple.Create(new Model(model.pendingOperation, model.lastError, FSharpValueOption<Annotations.sn>.NewValueSome(dataset), model.listBox_Timeline, model.pendingLogLines, model.windowTitle, model.exitDisabled), noCommands);

        /// <summary>
        /// Copies the dataset and its network view field by field, replacing only the annotation
        /// state. Every other field is passed along unchanged, so a new field on either type must
        /// be added to this call too.
        /// </summary>
        private static Annotations.sn withAnnotations(Annotations.sn dataset, Annotations.AnnotationState annotations)
        {
            Annotations.NetworkViewState view = dataset.networkView;
            return new Annotations.sn(dataset.name, dataset.simulationSettings, dataset.unifiedSchedule, dataset.partitioned, dataset.timelineState, dataset.scheduleCache,
                new Annotations.NetworkViewState(view.isLegendPaneExpanded, view.colorsMode, view.labelsMode, view.showNearCritical, view.nearCriticalThreshold, view.nearCriticalThresholdMax, annotations, view.renderInputs, view.singleActCodeAndNameLabels, view.chainCodeOnlyLabelCache, view.chainCodeAndNameLabelCache),
                dataset.ganttView, dataset.scheduleElementViews, dataset.activityFind);
        }

        /// <summary>
        /// Turns to the annotation page at the index, kept within the pages, and remembers it for
        /// the selected timeline node.
        /// </summary>
        private static Annotations.sn selectAnnotationPage(Annotations.sn dataset, int pageIdx)
        {
            Annotations.AnnotationState annotations = dataset.networkView.annotations;
            // With no pages there is nothing to turn to, so the dataset comes back as is and the
            // cache is not touched.
            if (annotations.pages.Length == 0)
            {
                return dataset;
            }
            // Clamps the index to 0..Length-1: with four pages, 7 gives 3 and -2 gives 0.
            int selectedPageIdx = Math.Max(0, Math.Min(pageIdx, annotations.pages.Length - 1));
            if (dataset.timelineState.selectedNode.IsSome)
            {
                // Written into the dictionary object itself, which the new state receives too. The
                // remembered page therefore survives the copy, and SetAnnotationPages reads it
                // back when this node's pages arrive again.
                annotations.cachedSelectedPageByTimelineNode[dataset.timelineState.selectedNode.Item.listIndex] = selectedPageIdx;
            }
            return withAnnotations(dataset, new Annotations.AnnotationState(annotations.show, annotations.setId, annotations.pages, selectedPageIdx, annotations.cachedSelectedPageByTimelineNode));
        }

        /// <summary>The analysed structure of the schedule the views show for the selected node.</summary>
        private static ScheduleStructure.abq currentStructure(Annotations.sn dataset)
        {
            // The cached schedule for the selected node is checked out and disposed when the using
            // block ends. Only its schedule index is read, to pick the matching analysed
            // structure.
            using (DelayCalculation.CachedScheduleInputsAndOutputs shown = Annotations.checkOutShownSchedule(dataset.scheduleCache, dataset.partitioned, dataset.simulationSettings, dataset.timelineState.selectedNode))
            {
                return dataset.partitioned.analyzed.structures.rawArrayUnsafe[shown.inputs.scheduleIdx];
            }
        }

        /// <summary>The activity drawn at a network vertex, in the structure of the schedule shown.</summary>
        private static FSharpValueOption<int> activityAtVertex(Annotations.sn dataset, int vertexId)
        {
            // Scans every activity geometry, and the first whose vertex id matches wins. Example:
            // geometries {7 → vertex 3, 9 → vertex 5} and vertex 5 give ValueSome 9. Each call
            // checks out the shown schedule again through currentStructure.
            foreach (KeyValuePair<int, Trees.ActivityGeometry> geometry in currentStructure(dataset).geometry.activityGeometries)
            {
                if (geometry.Value.vertexId == vertexId)
                {
                    return FSharpValueOption<int>.NewValueSome(geometry.Key);
                }
            }
            return FSharpValueOption<int>.ValueNone;
        }

        /// <summary>
        /// The activity id, present or not, is handed to the views as is, and the result is always
        /// wrapped in ValueSome, so findActivity always receives a handle from here.
        /// </summary>
        private static FSharpValueOption<ElementHandle> handleOf(Annotations.sn dataset, FSharpValueOption<int> activityId) =>
            FSharpValueOption<ElementHandle>.NewValueSome(dataset.scheduleElementViews.activityViews.GetActivityElementHandle(activityId));

        /// <summary>
        /// Makes the activity at the handle the one to find (none clears it), and highlights its
        /// vertex and bar while the search is active, switching the search on when asked.
        /// </summary>
        private static Annotations.sn findActivity(Annotations.sn dataset, FSharpValueOption<ElementHandle> handle, bool isActive)
        {
            FSharpValueOption<Annotations.ActivityToFind> activity = FSharpValueOption<Annotations.ActivityToFind>.ValueNone;
            if (handle.IsSome)
            {
                // The view at the handle may have no activity id; in that case the vertex id below
                // stays ValueNone.
                FSharpValueOption<int> activityId = dataset.scheduleElementViews.activityViews.GetActivityView(handle.Item).id;
                FSharpValueOption<int> vertexId = FSharpValueOption<int>.ValueNone;
                // The vertex is looked up in the structure of the schedule shown for the selected
                // node, not in one fixed structure.
                if (activityId.IsSome && currentStructure(dataset).geometry.activityGeometries.TryGetValue(activityId.Item, out Trees.ActivityGeometry geometry))
                {
                    vertexId = FSharpValueOption<int>.NewValueSome(geometry.vertexId);
                }
                activity = FSharpValueOption<Annotations.ActivityToFind>.NewValueSome(new Annotations.ActivityToFind(handle.Item, activityId, vertexId, activityId));
            }
            // With the search off, the existing highlights are left as they were, but the find
            // state still records the activity.
            if (isActive)
            {
                // ValueNone clears the highlight. The true argument is the same flag the Gantt
                // inputs expose as BringHighlightIntoView.
                dataset.networkView.renderInputs.SetHighlightedVertex(activity.IsSome ? activity.Item.vertexId : FSharpValueOption<int>.ValueNone, true);
                dataset.ganttView.renderInputs.SetHighlightedBar(activity.IsSome ? activity.Item.barId : FSharpValueOption<int>.ValueNone, true);
            }
            // The find state keeps the auto-open setting and takes the new active flag and
            // activity.
            return new Annotations.sn(dataset.name, dataset.simulationSettings, dataset.unifiedSchedule, dataset.partitioned, dataset.timelineState, dataset.scheduleCache,
                dataset.networkView, dataset.ganttView, dataset.scheduleElementViews, new Annotations.ActivityFindState(isActive, dataset.activityFind.openFindSearchAutomatically, activity));
        }

        /// <summary>
        /// The main window's bindings: the title, flushing the logs, exit, the loaded dataset
        /// (null while none is loaded) and the loading of datasets.
        /// </summary>
        internal static FSharpList<Binding<Model, Msg>> bindings(Model model, FSharpFunc<Msg, Unit> dispatch)
        {
            // The bindings are built as an array and turned into an F# list for Elmish.WPF. Each
            // Invoke gives the property name the XAML binds to, and the Dataset sub-model is
            // absent while model.dataset is ValueNone.
            return new[]
            {
                Binding.oneWay<Model, string, Msg>(FuncConvert.FromFunc<Model, string>(m => m.windowTitle)).Invoke("WindowTitle"),
                Binding.cmd<Model, Msg>(ij.anm, null).Invoke("FlushLogsCommand"),
                Binding.cmd<Model, Msg>(ik.ann, null).Invoke("ExitCommand"),
                Binding.subModelOpt<Model, Annotations.sn, Msg>(
                    FuncConvert.FromFunc<Model, FSharpValueOption<Annotations.sn>>(m => m.dataset),
                    FuncConvert.FromFunc<Unit, FSharpList<Binding<Tuple<Model, Annotations.sn>, Msg>>>(_ => datasetBindings())).Invoke("Dataset"),
                Binding.subModel<Model, Model, DatasetManagement.Msg, Msg>(
                    FuncConvert.FromFunc<Model, Model>(m => m),
                    WrapDatasetManagementMsg.Instance,
                    FuncConvert.FromFunc<Unit, FSharpList<Binding<Tuple<Model, Model>, DatasetManagement.Msg>>>(_ => DatasetManagement.bindings())).Invoke("DatasetManagement"),
            }.ToFSharpList();
        }

        /// <summary>
        /// The bindings of one node of the WBS tree: its code, the name and colour of its label,
        /// and whether it is expanded (its children label themselves rather than take its label).
        /// </summary>
        internal static FSharpList<Binding<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, Msg>> wbsNodeViewBindings =>
            new[]
            {
                Binding.oneWay<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, string, Msg>(FuncConvert.FromFunc<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, string>(x => x.Item2.code)).Invoke("Code"),
                Binding.oneWay<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, string, Msg>(FuncConvert.FromFunc<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, string>(x => x.Item2.label.name)).Invoke("Label"),
                Binding.oneWay<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, Color, Msg>(FuncConvert.FromFunc<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, Color>(x => x.Item2.label.color)).Invoke("Color"),
                Binding.twoWay<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, bool, Msg>(
                    FuncConvert.FromFunc<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, bool>(x => x.Item2.children.Length > 0 && x.Item2.children[0].label.labelNodeId != x.Item2.label.labelNodeId),
                    FuncConvert.FromFunc<bool, FSharpFunc<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, Msg>>(isExpanded => FuncConvert.FromFunc<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, Msg>(x => Msg.NewSetWbsNodeExpanded(isExpanded, x.Item2.Id))),
                    null).Invoke("IsExpanded"),
            }.ToFSharpList();

        /// <summary>Selects the timeline node a selection names, and shows its details.</summary>
        internal static Annotations.sn aig(Model model, FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>> selection, Annotations.sn dataset, Unit unitVar)
        {
            // Expects selection to be ValueSome, because its Item is read without a check.
            ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode> selected = selection.Item;
            // The list box is moved first, a side effect on the controller the model keeps, before
            // any new dataset is built.
            model.listBox_Timeline.Select(selected.index, selected.offsetMode);
            Timeline timeline = dataset.partitioned.timeline;
            // The same index is used for the list box position and for the timeline's node array,
            // so the two must stay aligned.
            TimelineNode node = timeline.nodes.rawArrayUnsafe[selected.index];
            // With no position given the selection stands at the node's start.
            TimelineNodePtr nodePtr = new TimelineNodePtr(timeline, selected.index, selected.at.IsSome ? selected.at.Item : node.simulationPartition.Start);
            DateTime plannedStart = dataset.unifiedSchedule.plannedStart;
            Annotations.NetworkViewState view = dataset.networkView;
            Annotations.AnnotationState annotations = view.annotations;
            // The schedule checked out is the one for the new pointer, not the currently selected
            // node, so the details, bars and render inputs describe where the selection is going.
            // It is disposed when the block ends.
            using (DelayCalculation.CachedScheduleInputsAndOutputs shown = Annotations.checkOutShownSchedule(dataset.scheduleCache, dataset.partitioned, dataset.simulationSettings, FSharpValueOption<TimelineNodePtr>.NewValueSome(nodePtr)))
            {
                Annotations.TimelineNodeDetails details = Annotations.TimelineNodeDetailsModule.forTimelineNode(dataset.simulationSettings, dataset.partitioned, shown, dataset.scheduleElementViews, annotations.setId, view.renderInputs, nodePtr);
                // The Gantt bars of the shown schedule, with the highlighted bar kept.
                GanttRenderInputs bars = new GanttRenderInputs(Annotations.getGanttBars(plannedStart, shown.inputs, shown.outputs));
                // The highlighted bar and its bring-into-view flag are copied from the previous
                // Gantt inputs onto the freshly built bars.
                bars.SetHighlightedBar(dataset.ganttView.renderInputs.HighlightedBar, dataset.ganttView.renderInputs.BringHighlightIntoView);
                // The target finish is the one the node ends with.
                Annotations.TimelineState timelineState = new Annotations.TimelineState(FSharpValueOption<TimelineNodePtr>.NewValueSome(nodePtr), plannedStart.AddMinutes(nodePtr.ptrIdx),
                    plannedStart.AddMinutes(node.targetFinishStats.initialTargetFinish + node.targetFinishStats.net), details);
                // The view lays out the new callouts and hands in their pages (SetAnnotationPages).
                Annotations.sn selectedDataset = withAnnotations(
                    new Annotations.sn(dataset.name, dataset.simulationSettings, dataset.unifiedSchedule, dataset.partitioned, timelineState, dataset.scheduleCache, view,
                        new Annotations.GanttViewState(bars, dataset.ganttView.actCodeAndNameLabels), dataset.scheduleElementViews, dataset.activityFind),
                    new Annotations.AnnotationState(annotations.show, annotations.setId, new AnnotationPage[] { }, -1, annotations.cachedSelectedPageByTimelineNode));
                // Times in the new state are minutes after plannedStart; for example, a pointer at
                // 90 from an 08:00 start stands at 09:30. The pages were reset to none with index
                // -1 above, so the old callouts do not carry over before SetAnnotationPages
                // arrives.
                Annotations.updateNetworkRenderInputs(selectedDataset, shown.inputs, shown.outputs);
                return selectedDataset;
            }
        }

        /// <summary>Moves the timeline to the instant the instant view hands in.</summary>
        internal static Msg setCurrentInstant(object param, Annotations.sn dataset, Unit unitVar)
        {
            // param must be a SetCurrentInstantParameter, or the cast throws. The difference is
            // cut to whole minutes by the int cast: 150.5 minutes after the planned start gives
            // 150.
            int instant = (int)(((SetCurrentInstantParameter)param).instant - dataset.unifiedSchedule.plannedStart).TotalMinutes;
            FSharpValueOption<TimelineNode> node = TimelineModule.getLastSyntheticNodeAtInstant(true, instant, dataset.partitioned.timeline);
            // No edit begins at the instant: the last progress node that covers it stands in.
            TimelineNode covering = node.IsSome ? node.Item : TimelineModule.getProgressEventNodesIntersectingInstant(instant, dataset.partitioned.timeline).LastOrDefault();
            // LastOrDefault yields null when no progress node covers the instant, and NoOp is sent
            // instead.
            if (covering == null)
            {
                return Msg.NoOp;
            }
            // The selection carries the exact instant as its position in Offset mode, so aig
            // places the pointer at that instant rather than at the node's start.
            return Msg.NewSelectTimelineNode(FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
                new ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.NewValueSome(instant), covering.listIndex, Controls.SuperListBoxSelectionOffsetMode.Offset)));
        }

        /// <summary>Selects the timeline node where the clicked activity's change ends in the Gantt view.</summary>
        /// <remarks>
        /// The change that ends is the last finish jump of the vertex's activity in the selected
        /// node's period (the first period while none is selected); none, and nothing is selected.
        /// </remarks>
        internal static FSharpValueOption<Msg> goToTimelineNodeForGanttChangeEnd(Annotations.sn dataset, NodeClickParameters click, Unit unitVar)
        {
            // A click on a vertex with no activity gives ValueNone here, which makes the predicate
            // below false for every event, so no message is produced.
            FSharpValueOption<int> activityId = activityAtVertex(dataset, click.nodeId);
            // The simulation events and the timeline lookup below both use this one period index.
            int period = dataset.timelineState.selectedNode.IsSome ? dataset.timelineState.selectedNode.Item.Node.periodIdx : 0;
            Simulation.SimulationEvent[] events = dataset.partitioned.simulated.simulations.rawArrayUnsafe[period].events.rawArrayUnsafe;
            // The search runs from the end, so among several finish-jump events that name the
            // activity the latest wins. For example, matches at indices 4 and 11 give 11.
            int lastJump = Array.FindLastIndex(events, evt =>
                evt.detail is Simulation.SimulationEventDetail.FinishJumps jumps && activityId.IsSome && jumps.Item.Any(jump => jump.ActivityId == activityId.Item));
            if (lastJump < 0)
            {
                return FSharpValueOption<Msg>.ValueNone;
            }
            // Maps the period and event index to the timeline event node that holds that event.
            // The event's finish time becomes the selection position.
            TimelineNode node = TimelineModule.getEventNodeContainingSimEvent(period, lastJump, dataset.partitioned.timeline);
            return FSharpValueOption<Msg>.NewValueSome(Msg.NewSelectTimelineNode(FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
                new ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.NewValueSome(events[lastJump].finish), node.listIndex, Controls.SuperListBoxSelectionOffsetMode.Offset))));
        }

        /// <summary>
        /// Applies one batch of structure changes to the network drawing: vertex positions and
        /// styles, edge styles and which edges show.
        /// </summary>
        internal static void aib(VertexData[] vertices, EdgeStyle[] edgeStyles, bool[] edgeVisibility, Dictionary<int, Trees.ActivityGeometry> actGeoLookup, Dictionary<int, Trees.RelationshipGeometry> relGeoLookup, ScheduleStructure.abe batch)
        {
            // The vertices keep their places: removed activities hide theirs, added ones show
            // them. Removed relationships hide their edges; added ones show them, drawn plain.
            void setVertexStyles(IEnumerable<int> activities, VertexStyle style)
            {
                // Activities without geometry are skipped. The style is written into the vertex
                // array at the geometry's vertex id.
                foreach (int activity in activities)
                    if (actGeoLookup.TryGetValue(activity, out var geometry))
                        vertices[geometry.vertexId].style = style;
            }
            void setEdgesVisible(IEnumerable<int> relationships, bool isVisible)
            {
                foreach (int relationship in relationships)
                {
                    // A missing relationship leaves geometry null, which only the discard arm
                    // matches, giving -1. That relationship is then skipped rather than throwing.
                    relGeoLookup.TryGetValue(relationship, out var geometry);
                    int edgeId = geometry switch
                    {
                        Trees.RelationshipGeometry.TreeEdge treeEdge => treeEdge._treeEdgeId,
                        Trees.RelationshipGeometry.NonTreeEdge nonTreeEdge => nonTreeEdge._nonTreeEdgeId,
                        _ => -1,
                    };
                    if (edgeId < 0) continue;
                    edgeVisibility[edgeId] = isVisible;
                    edgeStyles[edgeId] = EdgeStyle.Normal;
                }
            }
            // Removals run before additions, so an item listed in both ends up shown. For example,
            // an activity removed and re-added in one batch keeps a Normal vertex.
            setVertexStyles(batch.IterateAllRemovedActivities(), VertexStyle.Hidden);
            setVertexStyles(batch.IterateAllAddedActivities(), VertexStyle.Normal);
            // Every edge touched here has its style reset to Normal, whether it is being hidden or
            // shown.
            setEdgesVisible(batch.IterateAllRemovedRelationships(), false);
            setEdgesVisible(batch.IterateAllAddedRelationships(), true);
        }
    }
}
