/*
 * Builds the Elmish.WPF binding list for a loaded dataset, whose model is a tuple of the program's
 * Model and an sn value. datasetBindings gathers the bindings in an array and converts it to an
 * FSharpList. Each binding reads part of the tuple, mostly Item1, or turns view input into a Msg.
 * The private helpers let C# lambdas be passed to Elmish.WPF's curried F# functions:
 * FuncConvert.FromFunc wraps each Func as an FSharpFunc, and Invoke applies the returned function
 * to the property name the view binds to.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Elmish;
using static Da.Annotations;
using Da.Shared;
using UtilFs;
using Microsoft.FSharp.Core;
using Path = System.IO.Path;
using Elmish.WPF;
using Microsoft.FSharp.Collections;
using static Da.Program;
using DatasetModel = System.Tuple<Da.Program.Model, Da.Annotations.sn>;

namespace Da
{
    /// <summary>
    /// The Program.
    /// </summary>
    public static partial class Program
    {
        /// <summary>
        /// The bindings of a loaded dataset.
        /// </summary>
        public static FSharpList<Binding<Tuple<Model, sn>, Msg>> datasetBindings()
        {
            // Two-way setters build their Msg from the new value alone and ignore the model
            // argument. WbsRootNodes is the only entry that reads Item2: it flattens the root WBS
            // node's descendants, casting each to WbsNodeView, so a node of another type would
            // make Cast throw. subModelSeq keys each item by Id, so items are matched across
            // updates by that key, and each item gets wbsNodeViewBindings.
            // ActivityNameClickedCommand always returns Some, so the command is never disabled. A
            // Choice2Of2 parameter opens search for Q.toCodeName of the activity's name, and any
            // other parameter, including null, opens it with an empty string.
            return
                new[] {
                    OneWayBinding(x => x.Item1.RenderedInstant, "RenderedInstant"),
                    OneWayBinding(x => x.Item1.RenderedTargetFinish, "RenderedTargetFinish"),
                    OneWayBinding(x => x.Item1.pushPullSummaryScalar, "PushPullSummaryScalar"),
                    OneWayBinding(x => x.Item1.timelinePartitionSchemes.ToArray(), "TimelinePartitionSchemes"),
                    TwoWayBinding(x => x.Item1.selectedTimelinePartitionSchemeIndex, v => x => SetTimelinePartitionSchemeIndex(v), "SelectedTimelinePartitionSchemeIndex"),
                    CmdBinding(x => StepBack, "StepBackCommand"),
                    CmdBinding(x => StepForward, "StepForwardCommand"),
                    OneWayBinding(x => x.Item1.selectedTimelineElementDetails, "SelectedTimelineElementDetails"),
                    CmdParamBinding(p => x => goToActivityInGantt(p, x), "ActivateTimelineElementDetailsLineItemCommand"),
                    OneWayBinding(x => x.Item1.GanttRenderInputs, "GanttRenderInputs"),
                    CmdParamIfBinding(p => x => goToNetworkActivity(p, x), "FindNodeCommand"),
                    CmdParamBinding(p => x => handleSetCurrentInstant(p, x), "SetCurrentInstantCommand"),
                    OneWayBinding(x => x.Item1.NetworkRenderInputs, "NetworkRenderInputs"),
                    OneWayBinding(x => x.Item1.labelModes.ToArray(), "LabelModes"),
                    TwoWayBinding(x => x.Item1.selectedLabelModeIndex, v => x => SetLabelModeIndex(v), "SelectedLabelModeIndex"),
                    TwoWayBinding(x => x.Item1.isLegendPaneExpanded, v => x => SetIsLegendPaneExpanded(v), "IsLegendPaneExpanded"),
                    OneWayBinding(x => x.Item1.isColorModeSet, "IsColorModeSet"),
                    OneWayBinding(x => x.Item1.colorModes.ToArray(), "ColorModes"),
                    TwoWayBinding(x => x.Item1.selectedColorModeIndex, v => x => SetColorModeIndex(v), "SelectedColorModeIndex"),
                    OneWayBinding(x => x.Item1.vertexHoverDataLookup, "VertexHoverDataLookup"),
                    CmdParamIfBinding(p => x => computeClickTimelineNode(p, x), "SelectNodeCommand"),
                    CmdParamIfOptionBinding(p => x => p is FSharpChoice<VertexEdgeIdPair, ActivityViewModel>.Choice2Of2 edge ? FSharpOption<Msg>.Some(OpenSearchTab(Q.toCodeName(edge.Item.name), Task.FromResult(unitVal))) : FSharpOption<Msg>.Some(OpenSearchTab(String.Empty, Task.FromResult(unitVal))), "ActivityNameClickedCommand"),
                    TwoWayBinding(x => x.Item1.showNearCritical, v => x => SetShowNearCritical(v), "ShowNearCritical"),
                    TwoWayBinding(x => x.Item1.nearCriticalness, v => x => SetSearchNearCriticalness(v), "NearCriticalThreshold"),
                    OneWayBinding(x => x.Item1.primaryNearCriticalRange.Max, "NearCriticalThresholdMaxValue"),
                    OneWayBinding(x => x.Item1.isWbsTreeVisible, "IsWbsTreeVisible"),
                    OneWayBinding(x => x.Item1.areCalendarViewsVisible, "AreCalendarViewsVisible"),
                    OneWayBinding(x => x.Item1.areConstraintViewsVisible, "AreConstraintViewsVisible"),
                    OneWayBinding(x => x.Item1.areTimeRangeViewsVisible, "AreTimeRangeViewsVisible"),
                    TwoWayBinding(x => x.Item1.showDelayAnnotations, v => x => SetShowDelayAnnotations(v), "ShowDelayAnnotations"),
                    CmdBinding(x => ToggleShowDelayAnnotations, "ToggleShowDelayAnnotationsCommand"),
                    TwoWayOptBinding(x => x.Item1.annotationPages, v => x => SetAnnotationPages(v), "AnnotationPages"),
                    OneWayBinding(x => x.Item1.selectedAnnotationPageNumber, "SelectedAnnotationPageNumber"),
                    OneWayBinding(x => x.Item1.selectedAnnotationPageNumberOffset, "SelectedAnnotationPageNumberOffset"),
                    OneWayBinding(x => x.Item1.selectedAnnotationPage, "SelectedAnnotationPage"),
                    CmdBinding(x => PrevAnnotationPage, "PrevAnnotationPageCommand"),
                    CmdBinding(x => NextAnnotationPage, "NextAnnotationPageCommand"),
                    Binding.subModelSeq<DatasetModel, WbsTrees.WbsNodeView[], WbsTrees.WbsNodeView, int, Msg>(
                        FuncConvert.FromFunc<DatasetModel, WbsTrees.WbsNodeView[]>(x => ((WbsTrees.IWbsNode) x.Item2.scheduleElementViews.rootWbsNodeView).Descendants().Cast<WbsTrees.WbsNodeView>().ToArray()),
                        FuncConvert.FromFunc<WbsTrees.WbsNodeView, int>(x => x.Id),
                        FuncConvert.FromFunc<Unit, FSharpList<Binding<Tuple<DatasetModel, WbsTrees.WbsNodeView>, Msg>>>(_ => wbsNodeViewBindings)).Invoke("WbsRootNodes"),
                    OneWayBinding(constraintView => constraintView.Item1.constraintViews.ToArray(), "ConstraintViews"),
                    OneWayBinding(constraintView => constraintView.Item1.calendarViews.ToArray(), "CalendarViews"),
                    OneWayBinding(constraintView => constraintView.Item1.timeRangeViews.ToArray(), "TimeRangeViews"),
                    OneWayBinding(constraintView => constraintView.Item1.activityViews, "ActivityViews"),
                    TwoWayBinding(constraintView => constraintView.Item1.selectedActivityViewHandle, v => constraintView => SetSelectActivityViewHandle(v), "SelectedActivityViewHandle"),
                    OneWayBinding(f => f.Item1.openSearchWhenGainingVisibility, "OpenSearchWhenGainingVisibility"),
                    TwoWayBinding(c => c.Item1.isFindActive, v => c => SetIsFindActive(v), "IsFindActive"),
                    CmdBinding(_ => ToggleIsFindActive, "ToggleIsFindActiveCommand"),
                    TwoWayOptBinding(c => c.Item1.activityViewToFindHandle, v => c => SetActivityViewToFind(v), "ActivityViewToFindHandle"),
                }.ToFSharpList();
        }

        /// <summary>
        /// Wraps get as an FSharpFunc for Binding.oneWay, which returns a function from name to
        /// binding; Invoke applies the name. The view only reads the value, and nothing it does
        /// produces a Msg.
        /// </summary>
        private static Binding<DatasetModel, Msg> OneWayBinding<T>(Func<DatasetModel, T> get, string name) =>
            Binding.oneWay<DatasetModel, T, Msg>(FuncConvert.FromFunc(get)).Invoke(name);

        /// <summary>
        /// The setter is curried: set(v) gives a function from the model to a Msg, and that inner
        /// Func is wrapped separately so Elmish.WPF receives a value-to-FSharpFunc function. The
        /// third argument to Binding.twoWay is passed as null.
        /// </summary>
        private static Binding<DatasetModel, Msg> TwoWayBinding<T>(Func<DatasetModel, T> get, Func<T, Func<DatasetModel, Msg>> set, string name) =>
            Binding.twoWay<DatasetModel, T, Msg>(
                FuncConvert.FromFunc(get),
                FuncConvert.FromFunc<T, FSharpFunc<DatasetModel, Msg>>(v => FuncConvert.FromFunc(set(v))),
                null).Invoke(name);

        /// <summary>
        /// Same shape as TwoWayBinding, but the model value and the setter's input are
        /// FSharpValueOption, so an absent value crosses the binding as ValueNone. This form is
        /// used for AnnotationPages and ActivityViewToFindHandle.
        /// </summary>
        private static Binding<DatasetModel, Msg> TwoWayOptBinding<T>(Func<DatasetModel, FSharpValueOption<T>> get, Func<FSharpValueOption<T>, Func<DatasetModel, Msg>> set, string name) =>
            Binding.twoWayOpt<DatasetModel, T, Msg>(
                FuncConvert.FromFunc(get),
                FuncConvert.FromFunc<FSharpValueOption<T>, FSharpFunc<DatasetModel, Msg>>(v => FuncConvert.FromFunc(set(v))),
                null).Invoke(name);

        /// <summary>
        /// exec receives only the model, so commands built here take no parameter from the view.
        /// Every call site ignores the model and returns a fixed Msg such as StepBack or
        /// NextAnnotationPage.
        /// </summary>
        private static Binding<DatasetModel, Msg> CmdBinding(Func<DatasetModel, Msg> exec, string name) =>
            Binding.cmd<DatasetModel, Msg>(FuncConvert.FromFunc(exec), null).Invoke(name);

        /// <summary>
        /// The view's command parameter arrives as an untyped object p, and exec(p) yields a
        /// function from the model to a Msg. Callers such as goToActivityInGantt and
        /// handleSetCurrentInstant must inspect p's runtime type themselves.
        /// </summary>
        private static Binding<DatasetModel, Msg> CmdParamBinding(Func<object, Func<DatasetModel, Msg>> exec, string name) =>
            Binding.cmdParam<DatasetModel, Msg>(
                FuncConvert.FromFunc<object, FSharpFunc<DatasetModel, Msg>>(p => FuncConvert.FromFunc(exec(p))),
                null).Invoke(name);

        /// <summary>
        /// exec returns FSharpValueOption, so a ValueNone result yields no message for that
        /// parameter and model. FindNodeCommand and SelectNodeCommand use this form, letting
        /// goToNetworkActivity and computeClickTimelineNode decline a parameter.
        /// </summary>
        private static Binding<DatasetModel, Msg> CmdParamIfBinding(Func<object, Func<DatasetModel, FSharpValueOption<Msg>>> exec, string name) =>
            Binding.cmdParamIf<DatasetModel, Msg>(
                FuncConvert.FromFunc<object, FSharpFunc<DatasetModel, FSharpValueOption<Msg>>>(p => FuncConvert.FromFunc(exec(p))),
                null,
                null).Invoke(name);

        /// <summary>
        /// Same call as CmdParamIfBinding, but exec returns FSharpOption instead of
        /// FSharpValueOption, so a different Binding.cmdParamIf overload is chosen by the function
        /// type. In this list only ActivityNameClickedCommand uses it.
        /// </summary>
        private static Binding<DatasetModel, Msg> CmdParamIfOptionBinding(Func<object, Func<DatasetModel, FSharpOption<Msg>>> exec, string name) =>
            Binding.cmdParamIf<DatasetModel, Msg>(
                FuncConvert.FromFunc<object, FSharpFunc<DatasetModel, FSharpOption<Msg>>>(p => FuncConvert.FromFunc(exec(p))),
                null,
                null).Invoke(name);
    }
}
