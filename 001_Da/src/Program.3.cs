/*
 * Adapter functions that a view layer calls with a pair of the model and its annotations, either
 * to read a display value or to turn a UI action into a Msg. Getters mostly read fields of the
 * annotations (Item2). Handlers that take an object parameter return Msg.NoOp or an empty option
 * when the parameter has the wrong type, when required data is absent or, for some, when the model
 * has a pending operation. Index getters and message builders share the static arrays
 * partitionSchemes, labelModes and colorModes: a getter finds the current value's position, and
 * the matching builder maps a chosen index back to a value. The timeline scrolling handlers also
 * scroll the list box directly, as a side effect, before returning a message.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Da.Shared;

namespace Da
{
    public static partial class Program
    {
        internal static DateTime computeCursorInstant(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.timeline.cursorInstant;
        }

        /// <summary>
        /// Converts the maximum push/pull size into a step fraction: a size of 4 gives 0.25. A size
        /// of zero returns 1.0 rather than dividing by zero.
        /// </summary>
        internal static double computeCursorFraction(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            if (annotations.project.timeline.maxPushPullSize == 0)
            {
                return 1.0;
            }
            return 1.0 / annotations.project.timeline.maxPushPullSize;
        }

        internal static TimelinePartitionScheme[] computeAvailablePartitionSchemes(Tuple<Model, Annotations.sn> state)
        {
            return partitionSchemes;
        }

        /// <summary>
        /// Array.FindIndex returns -1 when the project's scheme is not in partitionSchemes.
        /// Matching uses F# generic structural equality, not reference equality.
        /// </summary>
        internal static int computeSelectedPartitionSchemeIndex(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return Array.FindIndex(partitionSchemes, mode_ =>
                mode_.Equals(annotations.project.timeline.partitionScheme, LanguagePrimitives.GenericEqualityComparer));
        }

        /// <summary>
        /// An index of -1 means nothing is selected and yields NoOp. Any other index is read
        /// straight from partitionSchemes, so it must lie within that array.
        /// </summary>
        internal static Msg computeSetPartitionSchemeMsg(int idx, Tuple<Model, Annotations.sn> state)
        {
            if (idx == -1)
            {
                return Msg.NoOp;
            }
            return Msg.NewSetPartitionScheme(partitionSchemes[idx]);
        }

        /// <summary>
        /// Asks getTwoPrevNodes for up to two earlier nodes and selects the first one's listIndex
        /// with Nearest offset and no explicit offset. When only one node comes back, the list is
        /// also scrolled to the top. When there are none, it scrolls to the top and sends no
        /// message.
        /// </summary>
        internal static Msg scrollShortListBoxForTimelineSelectionChanged(Tuple<Model, Annotations.sn> state)
        {
            var model_ = state.Item1;
            var annotations = state.Item2;
            FSharpValueOption<TimelineNode[]> twoNodes = getTwoPrevNodes(annotations);
            if (twoNodes.IsSome && twoNodes.Item.Length > 0)
            {
                if (twoNodes.Item.Length == 1)
                {
                    model_.listBox_Timeline.ScrollToTop();
                }
                return Msg.NewSelectTimelineNode(
                    FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
                        new ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>(
                            // this is 'ValueNone' here:
                            FSharpValueOption<int>.ValueNone,
                            twoNodes.Item[0].listIndex,
                            Controls.SuperListBoxSelectionOffsetMode.Nearest)));
            }
            model_.listBox_Timeline.ScrollToTop();
            return Msg.NoOp;
        }

        /// <summary>
        /// Mirror of the previous-page handler, using getTwoNextNodes and scrolling to the bottom
        /// instead of the top.
        /// </summary>
        internal static Msg scrollShortListBoxForTimelineNextPage(Tuple<Model, Annotations.sn> state)
        {
            var model_ = state.Item1;
            var annotations = state.Item2;
            FSharpValueOption<TimelineNode[]> twoNodes = getTwoNextNodes(annotations);
            if (twoNodes.IsSome && twoNodes.Item.Length > 0)
            {
                if (twoNodes.Item.Length == 1)
                {
                    model_.listBox_Timeline.ScrollToBottom();
                }
                return Msg.NewSelectTimelineNode(
                    FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
                        new ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>(
                            // this is 'ValueNone' here:
                            FSharpValueOption<int>.ValueNone,
                            twoNodes.Item[0].listIndex,
                            Controls.SuperListBoxSelectionOffsetMode.Nearest)));
            }
            model_.listBox_Timeline.ScrollToBottom();
            return Msg.NoOp;
        }

        internal static Annotations.TimelineNodeDetails computeSelectedLogItem(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.timeline.nodeDetails;
        }

        /// <summary>
        /// Works only for an ElementHandle parameter while a timeline node is current. It takes the
        /// node's DiffSimulation by its ident, resolves the clicked line item to an activity id at
        /// the node's end offset, then maps that id to the Gantt element handle the find message
        /// needs. A missing handle, node or activity id gives NoOp.
        /// </summary>
        internal static Msg goToActivityInGantt(object param, Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            if (!(param is ElementHandle elementHandle_))
            {
                return Msg.NoOp;
            }
            FSharpValueOption<TimelineNodePtr> nodePtr = annotations.timeline.nodePtr;
            if (nodePtr.IsNone)
            {
                return Msg.NoOp;
            }
            TimelineNode node = nodePtr.Item.Node;
            // rawArrayUnsafe is indexed directly by node.ident, so the ident must be a valid
            // position in the simulations array.
            Simulation.DiffSimulation diffSim = annotations.project.simulated.simulations.rawArrayUnsafe[node.ident];

            FSharpValueOption<int> activityId = Annotations.TimelineNodeDetailsModule.getLineItemActivityId(
                annotations.timeline.nodeDetails, diffSim, node.endOffsetMinutes, elementHandle_);
            if (activityId.IsNone)
            {
                return Msg.NoOp;
            }
            return Msg.NewSetActivityToFind(
                FSharpValueOption<ElementHandle>.NewValueSome(
                    annotations.activities.ganttProjection.GetActivityElementHandle(
                        FSharpValueOption<int>.NewValueSome(activityId.Item))));
        }

        internal static GanttRenderInputs computeGanttRenderInputs(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.gantt.renderInputs;
        }

        /// <summary>
        /// Runs only for an int parameter while no operation is pending; otherwise it returns no
        /// message at all. The last bar index maps to ValueNone and any other index passes through:
        /// with 5 bars, index 4 gives ValueNone and index 2 gives Some 2.
        /// </summary>
        internal static FSharpValueOption<Msg> goToNetworkActivity(object param, Tuple<Model, Annotations.sn> state)
        {
            var model_ = state.Item1;
            var annotations = state.Item2;
            if (param is int index && model_.pendingOperation.IsNone)
            {
                FSharpValueOption<int> activityIndex;
                if (index == annotations.gantt.renderInputs.BarData.Length - 1)
                {
                    activityIndex = FSharpValueOption<int>.ValueNone;
                }
                else
                {
                    activityIndex = FSharpValueOption<int>.NewValueSome(index * 1);
                }
                return FSharpValueOption<Msg>.NewValueSome(Msg.NewGoToNetworkActivity(activityIndex));
            }
            return FSharpValueOption<Msg>.ValueNone;
        }

        /// <summary>
        /// Only checks the parameter's type here; the parameter is then passed on untouched to
        /// setCurrentInstant, with null as its third argument.
        /// </summary>
        internal static Msg handleSetCurrentInstant(object param, Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            if (!(param is SetCurrentInstantParameter))
            {
                return Msg.NoOp;
            }
            return setCurrentInstant(param, annotations, null);
        }

        internal static NetworkRenderInputs computeNetworkRenderInputs(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.network.renderInputs;
        }

        internal static LabelsMode[] computeAvailableLabelModes(Tuple<Model, Annotations.sn> state)
        {
            return labelModes;
        }

        /// <summary>
        /// Unlike Array.FindIndex above, F# ArrayModule.FindIndex throws when no element matches
        /// instead of returning -1, so the current labels mode must be one of labelModes.
        /// </summary>
        internal static int computeSelectedLabelModeIndex(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return ArrayModule.FindIndex(
                FuncConvert.FromFunc<LabelsMode, bool>(mode_ =>
                    mode_.Equals(annotations.network.labelsMode, LanguagePrimitives.GenericEqualityComparer)),
                labelModes);
        }

        /// <summary>
        /// -1 yields NoOp; other indices are read directly from labelModes.
        /// </summary>
        internal static Msg computeSetLabelsModeMsg(int idx, Tuple<Model, Annotations.sn> state)
        {
            if (idx == -1)
            {
                return Msg.NoOp;
            }
            return Msg.NewSetLabelsMode(labelModes[idx]);
        }

        internal static bool computeShowNetworkLegend(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.network.showLegend;
        }

        internal static Msg computeSetShowNetworkLegendMsg(bool isExpanded, Tuple<Model, Annotations.sn> state)
        {
            return Msg.NewSetIsLegendPaneExpanded(isExpanded);
        }

        /// <summary>
        /// The WBS colors check shows as on for every colors mode except NoColors, not only for
        /// WbsColors.
        /// </summary>
        internal static bool computeWbsColorsCheckOn(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return !annotations.network.colorsMode.Equals(ColorsMode.NoColors, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static ColorsMode[] computeAvailableColorModes(Tuple<Model, Annotations.sn> state)
        {
            return colorModes;
        }

        /// <summary>
        /// Same lookup as for labels modes: ArrayModule.FindIndex throws rather than returning -1
        /// when the current colors mode is not in colorModes.
        /// </summary>
        internal static int computeSelectedColorIndex(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return ArrayModule.FindIndex(
                FuncConvert.FromFunc<ColorsMode, bool>(mode_ =>
                    mode_.Equals(annotations.network.colorsMode, LanguagePrimitives.GenericEqualityComparer)),
                colorModes);
        }

        /// <summary>
        /// -1 yields NoOp; other indices are read directly from colorModes.
        /// </summary>
        internal static Msg computeSetColorsModeMsg(int idx, Tuple<Model, Annotations.sn> state)
        {
            if (idx == -1)
            {
                return Msg.NoOp;
            }
            return Msg.NewSetColorsMode(colorModes[idx]);
        }

        internal static Annotations.sn getAnnotations(Tuple<Model, Annotations.sn> state)
        {
            return state.Item2;
        }

        /// <summary>
        /// Converts days into minutes at 1440 per day, and the cast truncates toward zero: 1.5 days
        /// gives 2160 minutes, and 0.0007 days (1.008 minutes) gives 1.
        /// </summary>
        internal static Msg computeSetNearCriticalThresholdMsg(double thresh, Tuple<Model, Annotations.sn> state)
        {
            return Msg.NewSetNearCriticalThreshold((int)(thresh * 1440d));
        }

        /// <summary>
        /// Turns the near-critical limit in minutes into whole days, rounding up: 2000 minutes
        /// gives 1.39, which becomes 2. It reads nearCriticalLimitMinutes, while the fraction
        /// getter below reads nearCriticalThresholdMinutes.
        /// </summary>
        internal static double computeNearCriticalThresholdDaysFloatGetter(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return Math.Ceiling(annotations.network.nearCriticalLimitMinutes / 1440d);
        }

        /// <summary>
        /// Returns the threshold as fractional days, for example 2160 minutes gives 1.5, but only
        /// while near-critical display is on; otherwise it returns 0.
        /// </summary>
        internal static double computeNearCriticalThresholdFractionGetter(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            if (annotations.network.showNearCritical)
            {
                return annotations.network.nearCriticalThresholdMinutes / 1440d;
            }
            return 0d;
        }

        internal static bool computeShowNearCritical(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.network.showNearCritical;
        }

        internal static Msg computeSetShowNearCriticalMsg(bool show, Tuple<Model, Annotations.sn> state)
        {
            return Msg.NewSetShowNearCritical(show);
        }

        /// <summary>
        /// Needs NodeClickParameters and no pending operation; otherwise it returns no message. A
        /// left double click goes to the Gantt change end for the node, with null as the third
        /// argument. Every other click type just selects the network node by its id.
        /// </summary>
        internal static FSharpValueOption<Msg> computeClickTimelineNode(object param, Tuple<Model, Annotations.sn> state)
        {
            var model_ = state.Item1;
            var annotations = state.Item2;
            if (param is NodeClickParameters param_ && model_.pendingOperation.IsNone)
            {
                if (param_.clickType.IsLeftDouble)
                {
                    return goToTimelineNodeForGanttChangeEnd(annotations, param_, null);
                }
                return FSharpValueOption<Msg>.NewValueSome(Msg.NewSelectNetworkNode(param_.nodeId));
            }
            return FSharpValueOption<Msg>.ValueNone;
        }

        /// <summary>
        /// Returns FSharpOption rather than ValueOption, unlike the other click handlers. The
        /// parameter must be a boxed FSharpValueOption&lt;int&gt;. ValueNone passes through
        /// unchanged, and the mapping multiplies by 1, so Some values keep the same index.
        /// </summary>
        internal static FSharpOption<Msg> computeGoToGanttActivity(object param, Tuple<Model, Annotations.sn> state)
        {
            var model_ = state.Item1;
            if (param is FSharpValueOption<int> activityIndex && model_.pendingOperation.IsNone)
            {
                return FSharpOption<Msg>.Some(
                    Msg.NewGoToGanttActivity(
                        ValueOption.Map(FuncConvert.FromFunc<int, int>(id => id * 1), activityIndex)));
            }
            return FSharpOption<Msg>.None;
        }

        /// <summary>
        /// The three Gantt overlay flags each test the single network colors mode, so each is true
        /// only when that mode is its own value.
        /// </summary>
        internal static bool computeShowWbsInGantt(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.network.colorsMode.Equals(ColorsMode.WbsColors, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static bool computeShowCalendarsInGantt(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.network.colorsMode.Equals(ColorsMode.CalendarColors, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static bool computeShowConstraintsInGantt(Tuple<Model, Annotations.sn> state)
        {
            var annotations = state.Item2;
            return annotations.network.colorsMode.Equals(ColorsMode.ConstraintColors, LanguagePrimitives.GenericEqualityComparer);
        }
    }
}
