using System;
using System.Collections.Generic;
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
        internal static Msg SetTimelinePartitionSchemeIndex(int idx) => computeSetPartitionSchemeMsg(idx, null);
        internal static Msg SetLabelModeIndex(int idx) => computeSetLabelsModeMsg(idx, null);
        internal static Msg SetColorModeIndex(int idx) => computeSetColorsModeMsg(idx, null);
        internal static Msg SetIsLegendPaneExpanded(bool isExpanded) => computeSetShowNetworkLegendMsg(isExpanded, null);
        internal static Msg SetShowNearCritical(bool show) => computeSetShowNearCriticalMsg(show, null);
        /// <summary>The threshold comes in days.</summary>
        internal static Msg SetSearchNearCriticalness(double days) => computeSetNearCriticalThresholdMsg(days, null);
        internal static Msg SetShowDelayAnnotations(bool show) => Msg.NewSetShowDelayAnnotations(show);
        internal static Msg SetAnnotationPages(FSharpValueOption<AnnotationPage[]> pages) => Msg.NewSetAnnotationPages(pages);
        internal static Msg SetSelectActivityViewHandle(ElementHandle handle) => Msg.NewSetSelectedActivityViewHandle(FSharpValueOption<ElementHandle>.NewValueSome(handle));
        internal static Msg SetIsFindActive(bool isActive) => Msg.NewSetIsFindActive(isActive);
        internal static Msg SetActivityViewToFind(FSharpValueOption<ElementHandle> handle) => Msg.NewSetActivityToFind(handle);
        internal static Msg OpenSearchTab(string searchText, Task<Unit> opened) => Msg.NewOpenSearchTab(searchText, opened);

        /// <summary>Up to two selectable nodes before the selected timeline node, nearest first.</summary>
        internal static FSharpValueOption<TimelineNode[]> getTwoPrevNodes(Annotations.sn dataset)
        {
            FSharpValueOption<TimelineNodePtr> selected = dataset.timelineState.selectedNode;
            return selected.IsSome
                ? FSharpValueOption<TimelineNode[]>.NewValueSome(TimelineModule.tryGetPrevVisibleSelectableNodes(2, selected.Item))
                : FSharpValueOption<TimelineNode[]>.ValueNone;
        }

        /// <summary>Up to two selectable nodes after the selected timeline node, nearest first.</summary>
        internal static FSharpValueOption<TimelineNode[]> getTwoNextNodes(Annotations.sn dataset)
        {
            FSharpValueOption<TimelineNodePtr> selected = dataset.timelineState.selectedNode;
            return selected.IsSome
                ? FSharpValueOption<TimelineNode[]>.NewValueSome(TimelineModule.tryGetNextVisibleSelectableNodes(2, selected.Item))
                : FSharpValueOption<TimelineNode[]>.ValueNone;
        }

        /// <summary>The program with no dataset loaded, and no commands.</summary>
        internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> init()
        {
            Model model = new Model(
                FSharpValueOption<string>.ValueNone,
                FSharpValueOption<string>.ValueNone,
                FSharpValueOption<Annotations.sn>.ValueNone,
                new Controls.SuperListBoxController(),
                FSharpList<string>.Empty,
                "Schedule delay analysis",
                false);
            return Tuple.Create(model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty);
        }

        internal static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> update(Types.ApplicationContext appCtx, Msg msg, Model model)
        {
            throw new NotImplementedException("pending: The program: Model, Msg, update, bindings, DatasetManagement and the start");
        }

        internal static FSharpList<Binding<Model, Msg>> bindings(Model model, FSharpFunc<Msg, Unit> dispatch)
        {
            throw new NotImplementedException("pending: The program: Model, Msg, update, bindings, DatasetManagement and the start");
        }

        /// <summary>The bindings of one node of the WBS tree.</summary>
        internal static FSharpList<Binding<Tuple<Tuple<Model, Annotations.sn>, WbsTrees.WbsNodeView>, Msg>> wbsNodeViewBindings =>
            throw new NotImplementedException("pending: The program: Model, Msg, update, bindings, DatasetManagement and the start");

        /// <summary>Selects the timeline node a selection names, and shows its details.</summary>
        internal static Annotations.sn aig(Model model, FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>> selection, Annotations.sn dataset, Unit unitVar)
        {
            throw new NotImplementedException("pending: The program: Model, Msg, update, bindings, DatasetManagement and the start");
        }

        /// <summary>Moves the timeline to the instant the instant view hands in.</summary>
        internal static Msg setCurrentInstant(object param, Annotations.sn dataset, Unit unitVar)
        {
            throw new NotImplementedException("pending: The program: Model, Msg, update, bindings, DatasetManagement and the start");
        }

        /// <summary>Selects the timeline node where the clicked activity's change ends in the Gantt view.</summary>
        internal static FSharpValueOption<Msg> goToTimelineNodeForGanttChangeEnd(Annotations.sn dataset, NodeClickParameters click, Unit unitVar)
        {
            throw new NotImplementedException("pending: The program: Model, Msg, update, bindings, DatasetManagement and the start");
        }

        /// <summary>
        /// Applies one batch of structure changes to the network drawing: vertex positions and
        /// styles, edge styles and which edges show.
        /// </summary>
        internal static void aib(VertexData[] vertices, EdgeStyle[] edgeStyles, bool[] edgeVisibility, Dictionary<int, Trees.ActivityGeometry> actGeoLookup, Dictionary<int, Trees.RelationshipGeometry> relGeoLookup, ScheduleStructure.abe batch)
        {
            throw new NotImplementedException("pending: The loaded dataset's view state: details, network and Gantt inputs, hover cards, search");
        }
    }
}
