using System;
using System.Collections.Generic;
using System.Linq;
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        /// <summary>
        /// The state of the program: what is being done and what went wrong, the loaded dataset,
        /// the timeline list box, the buffered log lines, the window title, and whether Exit is
        /// refused. The members after the constructor are what the dataset bindings show, read
        /// from the loaded dataset (they are read only while one is loaded).
        /// </summary>
        [Serializable]
        public sealed class Model
        {
            /// <summary>The operation in progress, such as loading files; none when idle.</summary>
            public FSharpValueOption<string> pendingOperation { get; }
            /// <summary>The last failure to show to the user.</summary>
            public FSharpValueOption<string> lastError { get; }
            public FSharpValueOption<Annotations.sn> dataset { get; }
            public Controls.SuperListBoxController listBox_Timeline { get; }
            /// <summary>Log lines not yet written out; FlushLogs writes them.</summary>
            public FSharpList<string> pendingLogLines { get; }
            public string windowTitle { get; }
            /// <summary>While true, the exit command does nothing.</summary>
            public bool exitDisabled { get; }

            public Model(FSharpValueOption<string> pendingOperation, FSharpValueOption<string> lastError, FSharpValueOption<Annotations.sn> dataset, Controls.SuperListBoxController listBox_Timeline, FSharpList<string> pendingLogLines, string windowTitle, bool exitDisabled)
            {
                this.pendingOperation = pendingOperation;
                this.lastError = lastError;
                this.dataset = dataset;
                this.listBox_Timeline = listBox_Timeline;
                this.pendingLogLines = pendingLogLines;
                this.windowTitle = windowTitle;
                this.exitDisabled = exitDisabled;
            }

            // The names Program.2.cs and Program.4.cs read the fields by.
            internal FSharpValueOption<string> aiu => pendingOperation;
            internal FSharpValueOption<string> aiv => lastError;
            internal Controls.SuperListBoxController aix => listBox_Timeline;
            internal FSharpList<string> aiy => pendingLogLines;
            internal string aiz => windowTitle;
            internal bool aja => exitDisabled;

            private Annotations.sn loaded => dataset.Item;
            private Tuple<Model, Annotations.sn> datasetState => Tuple.Create(this, dataset.Item);

            public DateTime RenderedInstant => computeCursorInstant(datasetState);
            public DateTime RenderedTargetFinish => loaded.timelineState.targetFinish;
            public double pushPullSummaryScalar => computeCursorFraction(datasetState);
            public IEnumerable<TimelinePartitionScheme> timelinePartitionSchemes => computeAvailablePartitionSchemes(datasetState);
            public int selectedTimelinePartitionSchemeIndex => computeSelectedPartitionSchemeIndex(datasetState);
            public Annotations.TimelineNodeDetails selectedTimelineElementDetails => computeSelectedLogItem(datasetState);
            public GanttRenderInputs GanttRenderInputs => computeGanttRenderInputs(datasetState);
            public NetworkRenderInputs NetworkRenderInputs => computeNetworkRenderInputs(datasetState);
            public IEnumerable<LabelsMode> labelModes => computeAvailableLabelModes(datasetState);
            public int selectedLabelModeIndex => computeSelectedLabelModeIndex(datasetState);
            public bool isLegendPaneExpanded => computeShowNetworkLegend(datasetState);
            public bool isColorModeSet => computeWbsColorsCheckOn(datasetState);
            public IEnumerable<ColorsMode> colorModes => computeAvailableColorModes(datasetState);
            public int selectedColorModeIndex => computeSelectedColorIndex(datasetState);
            public IVertexHoverDataLookup vertexHoverDataLookup => getAnnotations(datasetState);
            public bool showNearCritical => computeShowNearCritical(datasetState);
            /// <summary>The near-critical threshold in days.</summary>
            public double nearCriticalness => computeNearCriticalThresholdFractionGetter(datasetState);
            /// <summary>The range of the near-critical threshold in whole days.</summary>
            public (double Min, double Max) primaryNearCriticalRange => (0.0, computeNearCriticalThresholdDaysFloatGetter(datasetState));
            public bool isWbsTreeVisible => computeShowWbsInGantt(datasetState);
            public bool areCalendarViewsVisible => computeShowCalendarsInGantt(datasetState);
            public bool areConstraintViewsVisible => computeShowConstraintsInGantt(datasetState);
            /// <summary>The start and finish date colour modes show the legend of years.</summary>
            public bool areTimeRangeViewsVisible =>
                loaded.networkView.colorsMode.Equals(ColorsMode.StartDateColors) || loaded.networkView.colorsMode.Equals(ColorsMode.FinishDateColors);

            public bool showDelayAnnotations => loaded.networkView.annotations.show;
            public FSharpValueOption<AnnotationPage[]> annotationPages => FSharpValueOption<AnnotationPage[]>.NewValueSome(loaded.networkView.annotations.pages);
            /// <summary>The selected page counted from 1; 0 when no page is selected.</summary>
            public int selectedAnnotationPageNumber => selectedAnnotationPageIsValid ? loaded.networkView.annotations.selectedPageIdx + 1 : 0;
            /// <summary>The selected page counted from 0; -1 when no page is selected.</summary>
            public int selectedAnnotationPageNumberOffset => selectedAnnotationPageIsValid ? loaded.networkView.annotations.selectedPageIdx : -1;
            /// <summary>The selected page while annotations are shown, else the empty page.</summary>
            public AnnotationPage selectedAnnotationPage =>
                showDelayAnnotations && selectedAnnotationPageIsValid
                    ? loaded.networkView.annotations.pages[loaded.networkView.annotations.selectedPageIdx]
                    : emptyPage;

            private bool selectedAnnotationPageIsValid =>
                0 <= loaded.networkView.annotations.selectedPageIdx && loaded.networkView.annotations.selectedPageIdx < loaded.networkView.annotations.pages.Length;

            public IEnumerable<Annotations.ActivityConstraintView> constraintViews => loaded.scheduleElementViews.constraintViews;
            public IEnumerable<Types.CalendarView> calendarViews => loaded.scheduleElementViews.sortedCalendarViews;
            public IEnumerable<Annotations.TimeRangeView> timeRangeViews => loaded.scheduleElementViews.timeColorer.YearViews;
            public Annotations.GlobalActivityViews activityViews => loaded.scheduleElementViews.activityViews;
            /// <summary>The activity the simulation measures the target against.</summary>
            public ElementHandle selectedActivityViewHandle => loaded.simulationSettings.targetHandle;
            public bool openSearchWhenGainingVisibility => loaded.activityFind.openFindSearchAutomatically;
            public bool isFindActive => loaded.activityFind.isActive;
            public FSharpValueOption<ElementHandle> activityViewToFindHandle =>
                loaded.activityFind.activity.IsSome
                    ? FSharpValueOption<ElementHandle>.NewValueSome(loaded.activityFind.activity.Item.handle)
                    : FSharpValueOption<ElementHandle>.ValueNone;
        }
    }
}
