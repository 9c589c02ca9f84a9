/*
 * Function objects for the Elmish-style update loop, each an FSharpFunc that Program passes around
 * as a value. A few map ids or chain links to display colours, one hands a geometry batch to
 * Program.aib, and two translate messages or timeline pointers. The rest are update handlers: each
 * is built with the current Program.Model and a parameter, is invoked with the loaded dataset
 * (Annotations.sn), and returns a new model with that dataset wrapped in ValueSome plus a command
 * list. The handlers copy every dataset and view field except the ones they change. Some also act
 * on shared controls (list box, highlights) or refresh network render inputs before returning.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Numerics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Quotations;
using Microsoft.FSharp.Reflection;
using FSharp.Collections.ParallelSeq;
using VertexData = Da.Shared.VertexData;
using EdgeStyle = Da.Shared.EdgeStyle;
using Elmish.WPF;
using Microsoft.Win32;
using System.Windows;
using Serilog;

namespace Da
{
    public static partial class Program
    {
        internal sealed partial class ActivityFinishColorer : FSharpFunc<int, Da.Shared.Color>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ActivityFinishColorer(DateTime baseDate, Annotations.TimeColorer timeColorer, UtilFs.Collections.TypedIndexArray<int> actRemFinishes, UtilFs.Collections.TypedIndexArray<Types.ActivityParameters> activities)
            {
                this.baseDate = baseDate;
                this.timeColorer = timeColorer;
                this.actRemFinishes = actRemFinishes;
                this.activities = activities;
            }
            /// <summary>
            /// Colours an activity by its finish, in minutes from baseDate. The finish is taken
            /// from the activity's own parameters when set, else from actRemFinishes at the same
            /// index; a negative finish gives gray.
            /// </summary>
            public override Da.Shared.Color Invoke(int actId)
            {
                Types.ActivityParameters a = this.activities.rawArrayUnsafe[actId];
                int finish;
                // 2147483647 is int.MaxValue and marks "no value in but", so the remaining-finish
                // array is read instead.
                if (a.but < 2147483647)
                {
                    finish = a.but;
                }
                else
                {
                    finish = this.actRemFinishes.rawArrayUnsafe[actId];
                }
                int b = finish;
                // Any negative finish is shown in gray and never reaches the time colourer.
                if (b < 0)
                {
                    return Da.Shared.Helpers.Colors.gray;
                }
                // The minutes are added to baseDate before colouring; for example, b = 90 colours
                // the time baseDate plus 1 hour 30 minutes.
                return timeColorer.GetColor(baseDate.AddMinutes(((double)b)));
            }
        }
        /// <summary>
        /// Predicate that is true for every colour other than the one it was built with.
        /// </summary>
        [Serializable]
        internal sealed class ColorDiffersFrom : FSharpFunc<Da.Shared.Color, bool>
        {
            public Da.Shared.Color firstColor;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ColorDiffersFrom(Da.Shared.Color firstColor)
            {
                this.firstColor = firstColor;
            }
            public override bool Invoke(Da.Shared.Color color)
            {
                // F# generic equality is used rather than reference equality, so a separate Color
                // instance with equal contents counts as the same colour.
                return !color.Equals(firstColor, LanguagePrimitives.GenericEqualityComparer);
            }
        }
        /// <summary>
        /// Colours a chain link by passing its bpi value to the lookup given at construction; the
        /// lookup alone decides the colour.
        /// </summary>
        [Serializable]
        internal sealed class ChainLinkColorer : FSharpFunc<Trees.ChainLink, Da.Shared.Color>
        {
            public FSharpFunc<int, Da.Shared.Color> colorSetIdLookup;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ChainLinkColorer(FSharpFunc<int, Da.Shared.Color> colorSetIdLookup)
            {
                this.colorSetIdLookup = colorSetIdLookup;
            }
            public override Da.Shared.Color Invoke(Trees.ChainLink chainLink)
            {
                return colorSetIdLookup.Invoke(chainLink.bpi);
            }
        }
        /// <summary>
        /// Holds the vertex, edge-style and edge-visibility arrays and the two geometry lookups, so
        /// that one closure can be applied to each batch in turn.
        /// </summary>
        [Serializable]
        internal sealed class ApplyGeometryBatch : FSharpFunc<ScheduleStructure.abe, Unit>
        {
            public VertexData[] vertices;
            public EdgeStyle[] edgeStyles;
            public bool[] edgeVisibility;
            public Dictionary<int, Trees.ActivityGeometry> actGeoLookup;
            public Dictionary<int, Trees.RelationshipGeometry> relGeoLookup;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ApplyGeometryBatch(VertexData[] vertices, EdgeStyle[] edgeStyles, bool[] edgeVisibility, Dictionary<int, Trees.ActivityGeometry> actGeoLookup, Dictionary<int, Trees.RelationshipGeometry> relGeoLookup)
            {
                this.vertices = vertices;
                this.edgeStyles = edgeStyles;
                this.edgeVisibility = edgeVisibility;
                this.actGeoLookup = actGeoLookup;
                this.relGeoLookup = relGeoLookup;
            }
            public override Unit Invoke(ScheduleStructure.abe batch)
            {
                // All captured arrays and dictionaries are passed as they are, so whatever aib
                // writes into them is seen by every later batch and by the holder of the arrays.
                Program.aib(vertices, edgeStyles, edgeVisibility, actGeoLookup, relGeoLookup, batch);
                // Unit is represented by null in F# interop, so null is the normal return here.
                return null;
            }
        }
        /// <summary>
        /// Lifts a DatasetManagement message into Program.Msg so child commands can be mapped into
        /// the program's message type.
        /// </summary>
        [Serializable]
        internal sealed class WrapDatasetManagementMsg : FSharpFunc<DatasetManagement.Msg, Program.Msg>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal WrapDatasetManagementMsg()
            {
            }
            public override Program.Msg Invoke(DatasetManagement.Msg arg0)
            {
                return Program.Msg.NewDatasetManagement(arg0);
            }
            /// <summary>
            /// Stateless, so one shared instance serves every call.
            /// </summary>
            internal readonly static WrapDatasetManagementMsg Instance = new WrapDatasetManagementMsg();
        }
        /// <summary>
        /// Update handler that applies a list-box selection to the timeline. With no selection it
        /// clears the timeline and annotation pages; with one it defers to Program.aig.
        /// </summary>
        [Serializable]
        internal sealed class SelectTimelineNode : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>> props;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SelectTimelineNode(Program.Model model, FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>> props)
            {
                this.model = model;
                this.props = props;
            }
            /// <summary>
            /// Returns the model with only the dataset replaced and never issues a command.
            /// </summary>
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                Annotations.sn updatedDataset;
                int? noSelection = null;
                Annotations.sn newDataset;
                // Tag 0 is ValueNone: the list box has nothing selected.
                if (this.props.Tag == 0)
                {
                    // The shared list box in the model is cleared directly, as a side effect,
                    // before the new dataset is built.
                    this.model.aix.Select(noSelection, Controls.SuperListBoxSelectionOffsetMode.None);
                    string name = dataset.azn;
                    Annotations.SimulationSettings settings = dataset.azo;
                    Types.UnifiedSchedule<Calendars.ProcessedCalendar> schedule = dataset.azp;
                    DelayCalculation.PartitionedDataset partitioned = dataset.azq;
                    // The cleared timeline has no selected node, both times at DateTime.MinValue
                    // and empty node details.
                    Annotations.TimelineState clearedTimeline = new Annotations.TimelineState(FSharpValueOption<TimelineNodePtr>.ValueNone, DateTime.MinValue, DateTime.MinValue, Annotations.TimelineNodeDetailsModule.empty);
                    DelayCalculation.ScheduleInputsOutputsCache cache = dataset.azs;
                    // Every field is copied except the timeline and the annotation pages, which
                    // become an empty array with selected index -1, so no page can be picked until
                    // a node is chosen again.
                    newDataset = new Annotations.sn(name, settings, schedule, partitioned, clearedTimeline, cache, new Annotations.NetworkViewState(dataset.azt.axy, dataset.azt.axz, dataset.azt.aya, dataset.azt.ayb, dataset.azt.ayc, dataset.azt.ayd, new Annotations.AnnotationState(dataset.azt.aye.axt, dataset.azt.aye.axu, new Da.Shared.AnnotationPage[]{}, (-1), dataset.azt.aye.axx), dataset.azt.ayf, dataset.azt.ayg, dataset.azt.ayh, dataset.azt.ayi), dataset.azu, dataset.azv, dataset.azw);
                }
                else
                {
                    // A real selection goes to aig with the captured model and selection; its
                    // result becomes the dataset.
                    newDataset = Program.aig(model, props, dataset, null);
                }
                updatedDataset = newDataset;
                // aix is kept from the captured model because the list box itself was only
                // modified in place, not replaced.
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(new Program.Model(this.model.aiu, this.model.aiv, FSharpValueOption<Annotations.sn>.NewValueSome(updatedDataset), this.model.aix, this.model.aiy, this.model.aiz, this.model.aja), FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
            }
        }
        /// <summary>
        /// Update handler that changes how network vertices are labelled.
        /// </summary>
        [Serializable]
        internal sealed class SetLabelsMode : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public Da.Shared.LabelsMode mode;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetLabelsMode(Program.Model model, Da.Shared.LabelsMode mode)
            {
                this.model = model;
                this.mode = mode;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                Annotations.NetworkViewState view = dataset.azt;
                // Only aya takes the new mode; the vertex labels are then set anew for it.
                Annotations.sn updatedDataset = new Annotations.sn(dataset.azn, dataset.azo, dataset.azp, dataset.azq, dataset.azr, dataset.azs, new Annotations.NetworkViewState(view.axy, view.axz, this.mode, view.ayb, view.ayc, view.ayd, view.aye, view.ayf, view.ayg, view.ayh, view.ayi), dataset.azu, dataset.azv, dataset.azw);
                // Must run on the new dataset, after it is built, because it reads the updated
                // view state.
                Annotations.refreshNetworkRenderInputs(updatedDataset);
                return Program.withDataset(this.model, updatedDataset);
            }
        }
        /// <summary>
        /// Update handler that stores whether the network view is expanded.
        /// </summary>
        [Serializable]
        internal sealed class SetNetworkViewExpanded : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public bool isExpanded;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetNetworkViewExpanded(Program.Model model, bool isExpanded)
            {
                this.model = model;
                this.isExpanded = isExpanded;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                Annotations.NetworkViewState updatedView;
                Annotations.NetworkViewState view = dataset.azt;
                // Only axy changes; unlike the label and colour modes, nothing is refreshed, so
                // render inputs stay as they were.
                updatedView = new Annotations.NetworkViewState(this.isExpanded, view.axz, view.aya, view.ayb, view.ayc, view.ayd, view.aye, view.ayf, view.ayg, view.ayh, view.ayi);
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(new Program.Model(this.model.aiu, this.model.aiv, FSharpValueOption<Annotations.sn>.NewValueSome(new Annotations.sn(dataset.azn, dataset.azo, dataset.azp, dataset.azq, dataset.azr, dataset.azs, updatedView, dataset.azu, dataset.azv, dataset.azw)), this.model.aix, this.model.aiy, this.model.aiz, this.model.aja), FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
            }
        }
        /// <summary>
        /// Update handler that changes how network vertices are coloured.
        /// </summary>
        [Serializable]
        internal sealed class SetColorsMode : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public Da.Shared.ColorsMode mode;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetColorsMode(Program.Model model, Da.Shared.ColorsMode mode)
            {
                this.model = model;
                this.mode = mode;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                Annotations.NetworkViewState view = dataset.azt;
                // Only axz takes the new mode; the vertex colours are then set anew for it.
                Annotations.sn updatedDataset = new Annotations.sn(dataset.azn, dataset.azo, dataset.azp, dataset.azq, dataset.azr, dataset.azs, new Annotations.NetworkViewState(view.axy, this.mode, view.aya, view.ayb, view.ayc, view.ayd, view.aye, view.ayf, view.ayg, view.ayh, view.ayi), dataset.azu, dataset.azv, dataset.azw);
                Annotations.refreshNetworkRenderInputs(updatedDataset);
                return Program.withDataset(this.model, updatedDataset);
            }
        }
        /// <summary>
        /// Turns a timeline node pointer into a list-box selection, so a node can be selected in
        /// the list from its pointer.
        /// </summary>
        [Serializable]
        internal sealed class NodePtrToSelection : FSharpFunc<TimelineNodePtr, ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal NodePtrToSelection()
            {
            }
            public override ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode> Invoke(TimelineNodePtr nodePtr)
            {
                // The pointer's ahg becomes the selected value and ahf the offset, read in Offset
                // mode.
                return new ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.NewValueSome(nodePtr.ahg), nodePtr.ahf, Controls.SuperListBoxSelectionOffsetMode.Offset);
            }
            /// <summary>
            /// Stateless, so one shared instance serves every call.
            /// </summary>
            internal readonly static NodePtrToSelection Instance = new NodePtrToSelection();
        }
        /// <summary>
        /// Update handler that regroups the timeline under a new partition scheme.
        /// </summary>
        [Serializable]
        internal sealed class SetTimelinePartitionScheme : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public Da.Shared.TimelinePartitionScheme scheme;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetTimelinePartitionScheme(Program.Model model, Da.Shared.TimelinePartitionScheme scheme)
            {
                this.model = model;
                this.scheme = scheme;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                // The simulations stay; only the timeline is built anew, its list box becomes the
                // program's and its first selectable node is selected.
                DelayCalculation.PartitionedDataset partitioned = DatasetManagement.partition(dataset.azq.bdj, this.scheme);
                // keepViewSettings is given the old dataset and the new one, so the user's view
                // settings carry over onto the rebuilt dataset.
                Annotations.sn updatedDataset = DatasetManagement.keepViewSettings(dataset, Annotations.createDataset(dataset.azn, dataset.azo, partitioned, dataset.azs));
                // The model takes the new timeline's list box in place of aix, and the returned
                // commands come from selectFirstNode.
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(new Program.Model(this.model.aiu, this.model.aiv, FSharpValueOption<Annotations.sn>.NewValueSome(updatedDataset), partitioned.timeline.listBox, this.model.aiy, this.model.aiz, this.model.aja), DatasetManagement.selectFirstNode(partitioned.timeline));
            }
        }
        /// <summary>
        /// Update handler that shows or hides annotations and updates callout visibility on the
        /// page in use.
        /// </summary>
        [Serializable]
        internal sealed class ShowAnnotations : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public bool show;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ShowAnnotations(Program.Model model, bool show)
            {
                this.model = model;
                this.show = show;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                Annotations.AnnotationState annotations;
                Annotations.AnnotationState current = dataset.azt.aye;
                // Only the shown flag changes; pages, selected index and the other fields are
                // kept.
                annotations = new Annotations.AnnotationState(this.show, current.axu, current.axv, current.axw, current.axx);
                Da.Shared.AnnotationPage selectedPage;
                // A page is used only when annotations are shown and the index is in range; for
                // example, index -1 or an index equal to the page count falls back to emptyPage.
                if (this.show && 0 <= annotations.axw && annotations.axw < annotations.axv.Length)
                {
                    selectedPage = annotations.axv[annotations.axw];
                }
                else
                {
                    selectedPage = Program.emptyPage;
                }
                Da.Shared.AnnotationPage page = selectedPage;
                FSharpValueOption<TimelineNodePtr> selectedNode = dataset.azr.aza;
                // Callouts are updated only when the timeline has a selected node (Tag other than
                // 0 is ValueSome).
                if (selectedNode.Tag != 0)
                {
                    TimelineNodePtr nodePtr = selectedNode.Item;
                    TimelineNode node = nodePtr.Node;
                    Da.Shared.AnnotationPage targetPage = page;
                    UtilFs.Collections.TypedIndexArray<Simulation.DiffSimulation> simulations = dataset.azq.bdj.bdi;
                    int simulationIndex = node.agp;
                    // The node's agp picks the simulation; the call works on the chosen page,
                    // which is emptyPage when annotations are hidden or the index is out of range.
                    Annotations.TimelineNodeDetailsModule.updateCalloutVisibilityInLineItems(targetPage, simulations.rawArrayUnsafe[simulationIndex], node.agr, dataset.azr.azd);
                }
                string name = dataset.azn;
                Annotations.SimulationSettings settings = dataset.azo;
                Types.UnifiedSchedule<Calendars.ProcessedCalendar> schedule = dataset.azp;
                DelayCalculation.PartitionedDataset partitioned = dataset.azq;
                Annotations.TimelineState timeline = dataset.azr;
                DelayCalculation.ScheduleInputsOutputsCache cache = dataset.azs;
                Annotations.sn updatedDataset;
                Annotations.NetworkViewState view = dataset.azt;
                // The network view is rebuilt with the new annotation state; all other dataset
                // fields are carried over.
                updatedDataset = new Annotations.sn(name, settings, schedule, partitioned, timeline, cache, new Annotations.NetworkViewState(view.axy, view.axz, view.aya, view.ayb, view.ayc, view.ayd, annotations, view.ayf, view.ayg, view.ayh, view.ayi), dataset.azu, dataset.azv, dataset.azw);
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(new Program.Model(this.model.aiu, this.model.aiv, FSharpValueOption<Annotations.sn>.NewValueSome(updatedDataset), this.model.aix, this.model.aiy, this.model.aiz, this.model.aja), FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
            }
        }
        /// <summary>
        /// Update handler that stores the network view's show flag.
        /// </summary>
        [Serializable]
        internal sealed class SetNetworkViewShow : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public bool show;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetNetworkViewShow(Program.Model model, bool show)
            {
                this.model = model;
                this.show = show;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                Annotations.sn updatedDataset;
                string name = dataset.azn;
                Annotations.SimulationSettings settings = dataset.azo;
                Types.UnifiedSchedule<Calendars.ProcessedCalendar> schedule = dataset.azp;
                DelayCalculation.PartitionedDataset partitioned = dataset.azq;
                Annotations.TimelineState timeline = dataset.azr;
                DelayCalculation.ScheduleInputsOutputsCache cache = dataset.azs;
                Annotations.NetworkViewState view = dataset.azt;
                // Only ayb takes the new value; no refresh follows.
                updatedDataset = new Annotations.sn(name, settings, schedule, partitioned, timeline, cache, new Annotations.NetworkViewState(view.axy, view.axz, view.aya, this.show, view.ayc, view.ayd, view.aye, view.ayf, view.ayg, view.ayh, view.ayi), dataset.azu, dataset.azv, dataset.azw);
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(new Program.Model(this.model.aiu, this.model.aiv, FSharpValueOption<Annotations.sn>.NewValueSome(updatedDataset), this.model.aix, this.model.aiy, this.model.aiz, this.model.aja), FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
            }
        }
        /// <summary>
        /// Update handler that sets the network view threshold, held between zero and the view's
        /// ayd.
        /// </summary>
        [Serializable]
        internal sealed class SetNetworkViewThreshold : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public int threshold;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetNetworkViewThreshold(Program.Model model, int threshold)
            {
                this.model = model;
                this.threshold = threshold;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                Annotations.sn updatedDataset;
                int nonNegative;
                // The lower bound is applied first; for example, -5 becomes 0.
                if (this.threshold < 0)
                {
                    nonNegative = 0;
                }
                else
                {
                    nonNegative = this.threshold;
                }
                int clamped;
                int lower = nonNegative;
                // ayd is the upper bound; with ayd = 10, a request of 12 becomes 10, while 7 stays
                // 7.
                int maximum = dataset.azt.ayd;
                if (lower < maximum)
                {
                    clamped = lower;
                }
                else
                {
                    clamped = maximum;
                }
                // Since the upper bound is applied last, it wins when ayd is below zero.
                int newThreshold = clamped;
                string name = dataset.azn;
                Annotations.SimulationSettings settings = dataset.azo;
                Types.UnifiedSchedule<Calendars.ProcessedCalendar> schedule = dataset.azp;
                DelayCalculation.PartitionedDataset partitioned = dataset.azq;
                Annotations.TimelineState timeline = dataset.azr;
                DelayCalculation.ScheduleInputsOutputsCache cache = dataset.azs;
                Annotations.NetworkViewState view = dataset.azt;
                updatedDataset = new Annotations.sn(name, settings, schedule, partitioned, timeline, cache, new Annotations.NetworkViewState(view.axy, view.axz, view.aya, view.ayb, newThreshold, view.ayd, view.aye, view.ayf, view.ayg, view.ayh, view.ayi), dataset.azu, dataset.azv, dataset.azw);
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(new Program.Model(this.model.aiu, this.model.aiv, FSharpValueOption<Annotations.sn>.NewValueSome(updatedDataset), this.model.aix, this.model.aiy, this.model.aiz, this.model.aja), FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
            }
        }
        /// <summary>
        /// Update handler that expands or collapses one WBS node and relabels the WBS tree to
        /// match.
        /// </summary>
        [Serializable]
        internal sealed class SetNodeExpanded : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public bool isExpanded;
            public int id;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetNodeExpanded(Program.Model model, bool isExpanded, int id)
            {
                this.model = model;
                this.isExpanded = isExpanded;
                this.id = id;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                // A node is collapsed while everything below it takes its label. Collapsing gives
                // the node's label to all below it; expanding gives each child a label of its own
                // (a hue by its id, so no two nodes labelled so share one) and that label to all
                // below the child.
                WbsTrees.WbsNodeView[] views = dataset.azv.ayx.rawArrayUnsafe;
                WbsTrees.WbsNodeView node = views[this.id];
                // A copy of the current labels, indexed by node Id, which the branches below edit
                // before any view is rebuilt.
                WbsTrees.WbsNodeLabel[] labels = views.Select(view => view.label).ToArray();
                if (!this.isExpanded)
                {
                    // Collapsing leaves the node's own label unchanged and writes it over every
                    // descendant's entry.
                    foreach (WbsTrees.IWbsNode below in ((WbsTrees.IWbsNode)node).Descendants())
                    {
                        labels[((WbsTrees.WbsNodeView)below).Id] = node.label;
                    }
                }
                else
                {
                    // Expanding reaches only the direct children and their subtrees; the node's
                    // own label stays as it is.
                    foreach (WbsTrees.WbsNodeView child in node.children)
                    {
                        // The hue is spread by Id over the number of views; for example, Id 3 of
                        // 12 views gives 360 × 3 / 12 = 90. The name comes from the schedule's WBS
                        // node at the same index, so view Ids must match WBS node indices.
                        labels[child.Id] = new WbsTrees.WbsNodeLabel(child.Id, Annotations.hueColor(360.0 * child.Id / views.Length), dataset.azp.wbs.nodes.rawArrayUnsafe[child.Id].Name);
                        foreach (WbsTrees.IWbsNode below in ((WbsTrees.IWbsNode)child).Descendants())
                        {
                            // Each descendant reuses the label just written for its child, so a
                            // whole subtree shows one colour.
                            labels[((WbsTrees.WbsNodeView)below).Id] = labels[child.Id];
                        }
                    }
                }
                // Filled during the walk below, one slot per Id reached from the root.
                WbsTrees.WbsNodeView[] updatedViews = new WbsTrees.WbsNodeView[views.Length];
                // Rebuilds a view bottom-up: its children are rebuilt first, inside the
                // constructor call, and the assignment both stores the view at its Id and returns
                // it for the parent's child array.
                WbsTrees.WbsNodeView relabel(WbsTrees.WbsNodeView view) =>
                    updatedViews[view.Id] = new WbsTrees.WbsNodeView(view.Id, view.code, labels[view.Id], view.children.Select(relabel).ToArray());
                Annotations.ScheduleElementViews elements = dataset.azv;
                // Only nodes reachable from the root are rebuilt and stored; the result is the new
                // root passed to ScheduleElementViews.
                WbsTrees.WbsNodeView root = relabel(elements.rootWbsNodeView);
                Annotations.sn updatedDataset = new Annotations.sn(dataset.azn, dataset.azo, dataset.azp, dataset.azq, dataset.azr, dataset.azs, dataset.azt, dataset.azu, new Annotations.ScheduleElementViews(elements.activityViews, elements.calendarViews, elements.constraintViews, elements.sortedCalendarViews, new UtilFs.Collections.TypedIndexArray<WbsTrees.WbsNodeView>(updatedViews), root, elements.timeColorer), dataset.azw);
                // The WBS colours of the network follow the labels.
                Annotations.refreshNetworkRenderInputs(updatedDataset);
                return Program.withDataset(this.model, updatedDataset);
            }
        }
        /// <summary>
        /// Update handler that turns activity find on or off and syncs the network and bar-chart
        /// highlights.
        /// </summary>
        [Serializable]
        internal sealed class SetActivityFindActive : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public bool openSearchAutomatically;
            public bool isActive;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetActivityFindActive(Program.Model model, bool openSearchAutomatically, bool isActive)
            {
                this.model = model;
                this.openSearchAutomatically = openSearchAutomatically;
                this.isActive = isActive;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                FSharpValueOption<Annotations.ActivityToFind> found;
                Annotations.ActivityToFind activity;
                // Switching from active to inactive clears both highlights; the controls are
                // changed in place before the model is returned.
                if (dataset.azw.azi && !this.isActive)
                {
                    dataset.azt.ayf.SetHighlightedVertex(FSharpValueOption<int>.ValueNone, true);
                    dataset.azu.ayj.SetHighlightedBar(FSharpValueOption<int>.ValueNone, true);
                }
                else if (!dataset.azw.azi && this.isActive)
                {
                    // Switching from inactive to active restores highlights only when a found
                    // activity is stored. When the flag does not change, neither highlight is
                    // touched.
                    found = dataset.azw.azk;
                    if (found.Tag != 0)
                    {
                        activity = found.Item;
                        dataset.azt.ayf.SetHighlightedVertex(activity.azg, true);
                        dataset.azu.ayj.SetHighlightedBar(activity.azh, true);
                    }
                }
                Annotations.ActivityFindState findState;
                Annotations.ActivityFindState currentFind = dataset.azw;
                // The found activity is kept in either direction, so turning find back on can
                // highlight it again.
                findState = new Annotations.ActivityFindState(this.isActive, this.openSearchAutomatically, currentFind.azk);
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(new Program.Model(this.model.aiu, this.model.aiv, FSharpValueOption<Annotations.sn>.NewValueSome(new Annotations.sn(dataset.azn, dataset.azo, dataset.azp, dataset.azq, dataset.azr, dataset.azs, dataset.azt, dataset.azu, dataset.azv, findState)), this.model.aix, this.model.aiy, this.model.aiz, this.model.aja), FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
            }
        }
        [Serializable]
        internal sealed partial class SetSelectedElement : FSharpFunc<Annotations.sn, Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Program.Model model;
            public FSharpValueOption<Da.Shared.ElementHandle> handle;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SetSelectedElement(Program.Model model, FSharpValueOption<Da.Shared.ElementHandle> handle)
            {
                this.model = model;
                this.handle = handle;
            }
            public override Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>> Invoke(Annotations.sn dataset)
            {
                // The selected activity is the target the simulation measures; ValueNone or the
                // "no activity" element is the project finish. A new target simulates the
                // dataset anew.
                FSharpValueOption<int> activityId = this.handle.IsSome ? dataset.azv.activityViews.GetActivityView(this.handle.Item).id : FSharpValueOption<int>.ValueNone;
                // The element handle is taken from the resolved activity id rather than copied
                // from the input, so the stored handle always matches the target.
                Annotations.SimulationSettings settings = new Annotations.SimulationSettings(
                    activityId.IsSome ? new SchedulingEngine.BackwardPassTarget.Activity(activityId.Item) : SchedulingEngine.BackwardPassTarget.ProjectFinish,
                    dataset.azv.activityViews.GetActivityElementHandle(activityId));
                // When the new settings equal the current ones, the model is returned unchanged
                // with no command, so reselecting the same target does not rerun the simulation.
                if (settings.Equals(dataset.azo))
                {
                    return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(this.model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>.Empty);
                }
                // The model itself is returned unchanged; the new settings reach the dataset only
                // through the Simulate message sent to DatasetManagement.
                return new Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>(this.model, Elmish.Cmd.ofMsg(Program.Msg.NewDatasetManagement(DatasetManagement.Msg.NewSimulate(settings))));
            }
        }
    }
}
