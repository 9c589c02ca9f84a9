using System.Threading.Tasks;
using Da.Shared;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        /// <summary>
        /// The messages of the program, as an F# union: Tag numbers the cases in the order below,
        /// cases without fields are shared instances, the others are the nested classes with their
        /// fields and NewX factories.
        /// </summary>
        public class Msg
        {
            public int Tag { get; }

            protected Msg(int tag)
            {
                Tag = tag;
            }

            /// <summary>The Tag of each case without fields that update tells apart.</summary>
            public static class Tags
            {
                public const int Exit = 1;
                public const int FlushLogs = 2;
                public const int StepBack = 5;
                public const int StepForward = 6;
                public const int ToggleShowDelayAnnotations = 18;
                public const int PrevAnnotationPage = 20;
                public const int NextAnnotationPage = 21;
                public const int ToggleIsFindActive = 25;
            }

            /// <summary>Does nothing.</summary>
            public static Msg NoOp { get; } = new Msg(0);

            /// <summary>Closes the program.</summary>
            public static Msg Exit { get; } = new Msg(1);

            /// <summary>Writes out the buffered log messages.</summary>
            public static Msg FlushLogs { get; } = new Msg(2);

            /// <summary>A message of the dataset loading.</summary>
            public static Msg NewDatasetManagement(Da.DatasetManagement.Msg item) => new DatasetManagement(item);

            public sealed class DatasetManagement : Msg
            {
                public Da.DatasetManagement.Msg Item { get; }

                internal DatasetManagement(Da.DatasetManagement.Msg item) : base(3)
                {
                    Item = item;
                }
            }

            /// <summary>Selects a timeline node, or clears the selection.</summary>
            public static Msg NewSelectTimelineNode(FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>> item) => new SelectTimelineNode(item);

            public sealed class SelectTimelineNode : Msg
            {
                public FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>> Item { get; }

                internal SelectTimelineNode(FSharpValueOption<ListSelection<FSharpValueOption<int>, int, Controls.SuperListBoxSelectionOffsetMode>> item) : base(4)
                {
                    Item = item;
                }
            }

            /// <summary>Selects the previous page of timeline nodes.</summary>
            public static Msg StepBack { get; } = new Msg(5);

            /// <summary>Selects the next page of timeline nodes.</summary>
            public static Msg StepForward { get; } = new Msg(6);

            /// <summary>Rebuilds the timeline with another partition scheme.</summary>
            public static Msg NewSetPartitionScheme(TimelinePartitionScheme item) => new SetPartitionScheme(item);

            public sealed class SetPartitionScheme : Msg
            {
                public TimelinePartitionScheme Item { get; }

                internal SetPartitionScheme(TimelinePartitionScheme item) : base(7)
                {
                    Item = item;
                }
            }

            /// <summary>Finds and highlights an activity of the activity list.</summary>
            public static Msg NewSetActivityToFind(FSharpValueOption<ElementHandle> item) => new SetActivityToFind(item);

            public sealed class SetActivityToFind : Msg
            {
                public FSharpValueOption<ElementHandle> Item { get; }

                internal SetActivityToFind(FSharpValueOption<ElementHandle> item) : base(8)
                {
                    Item = item;
                }
            }

            /// <summary>Shows an activity (by id) in the network view.</summary>
            public static Msg NewGoToNetworkActivity(FSharpValueOption<int> item) => new GoToNetworkActivity(item);

            public sealed class GoToNetworkActivity : Msg
            {
                public FSharpValueOption<int> Item { get; }

                internal GoToNetworkActivity(FSharpValueOption<int> item) : base(9)
                {
                    Item = item;
                }
            }

            /// <summary>Shows an activity (by id) in the Gantt view.</summary>
            public static Msg NewGoToGanttActivity(FSharpValueOption<int> item) => new GoToGanttActivity(item);

            public sealed class GoToGanttActivity : Msg
            {
                public FSharpValueOption<int> Item { get; }

                internal GoToGanttActivity(FSharpValueOption<int> item) : base(10)
                {
                    Item = item;
                }
            }

            /// <summary>Selects a network vertex.</summary>
            public static Msg NewSelectNetworkNode(int item) => new SelectNetworkNode(item);

            public sealed class SelectNetworkNode : Msg
            {
                public int Item { get; }

                internal SelectNetworkNode(int item) : base(11)
                {
                    Item = item;
                }
            }

            /// <summary>How the network labels activities.</summary>
            public static Msg NewSetLabelsMode(LabelsMode item) => new SetLabelsMode(item);

            public sealed class SetLabelsMode : Msg
            {
                public LabelsMode Item { get; }

                internal SetLabelsMode(LabelsMode item) : base(12)
                {
                    Item = item;
                }
            }

            /// <summary>What the network colours activities by.</summary>
            public static Msg NewSetColorsMode(ColorsMode item) => new SetColorsMode(item);

            public sealed class SetColorsMode : Msg
            {
                public ColorsMode Item { get; }

                internal SetColorsMode(ColorsMode item) : base(13)
                {
                    Item = item;
                }
            }

            /// <summary>Opens or closes the legend pane.</summary>
            public static Msg NewSetIsLegendPaneExpanded(bool item) => new SetIsLegendPaneExpanded(item);

            public sealed class SetIsLegendPaneExpanded : Msg
            {
                public bool Item { get; }

                internal SetIsLegendPaneExpanded(bool item) : base(14)
                {
                    Item = item;
                }
            }

            /// <summary>Shows or hides the near-critical activities.</summary>
            public static Msg NewSetShowNearCritical(bool item) => new SetShowNearCritical(item);

            public sealed class SetShowNearCritical : Msg
            {
                public bool Item { get; }

                internal SetShowNearCritical(bool item) : base(15)
                {
                    Item = item;
                }
            }

            /// <summary>The near-critical float threshold, in minutes.</summary>
            public static Msg NewSetNearCriticalThreshold(int item) => new SetNearCriticalThreshold(item);

            public sealed class SetNearCriticalThreshold : Msg
            {
                public int Item { get; }

                internal SetNearCriticalThreshold(int item) : base(16)
                {
                    Item = item;
                }
            }

            /// <summary>Shows or hides the delay annotations.</summary>
            public static Msg NewSetShowDelayAnnotations(bool item) => new SetShowDelayAnnotations(item);

            public sealed class SetShowDelayAnnotations : Msg
            {
                public bool Item { get; }

                internal SetShowDelayAnnotations(bool item) : base(17)
                {
                    Item = item;
                }
            }

            /// <summary>Switches the delay annotations on or off.</summary>
            public static Msg ToggleShowDelayAnnotations { get; } = new Msg(18);

            /// <summary>Replaces the pages of delay annotations.</summary>
            public static Msg NewSetAnnotationPages(FSharpValueOption<AnnotationPage[]> item) => new SetAnnotationPages(item);

            public sealed class SetAnnotationPages : Msg
            {
                public FSharpValueOption<AnnotationPage[]> Item { get; }

                internal SetAnnotationPages(FSharpValueOption<AnnotationPage[]> item) : base(19)
                {
                    Item = item;
                }
            }

            /// <summary>Shows the previous page of delay annotations.</summary>
            public static Msg PrevAnnotationPage { get; } = new Msg(20);

            /// <summary>Shows the next page of delay annotations.</summary>
            public static Msg NextAnnotationPage { get; } = new Msg(21);

            /// <summary>Expands or collapses a node of the WBS tree.</summary>
            public static Msg NewSetWbsNodeExpanded(bool isExpanded, int id) => new SetWbsNodeExpanded(isExpanded, id);

            public sealed class SetWbsNodeExpanded : Msg
            {
                public bool isExpanded { get; }
                public int id { get; }

                internal SetWbsNodeExpanded(bool isExpanded, int id) : base(22)
                {
                    this.isExpanded = isExpanded;
                    this.id = id;
                }
            }

            /// <summary>Selects an activity of the activity list.</summary>
            public static Msg NewSetSelectedActivityViewHandle(FSharpValueOption<ElementHandle> item) => new SetSelectedActivityViewHandle(item);

            public sealed class SetSelectedActivityViewHandle : Msg
            {
                public FSharpValueOption<ElementHandle> Item { get; }

                internal SetSelectedActivityViewHandle(FSharpValueOption<ElementHandle> item) : base(23)
                {
                    Item = item;
                }
            }

            /// <summary>Switches the activity search on or off.</summary>
            public static Msg NewSetIsFindActive(bool item) => new SetIsFindActive(item);

            public sealed class SetIsFindActive : Msg
            {
                public bool Item { get; }

                internal SetIsFindActive(bool item) : base(24)
                {
                    Item = item;
                }
            }

            /// <summary>Switches the activity search on or off, opening the search box when it comes on.</summary>
            public static Msg ToggleIsFindActive { get; } = new Msg(25);

            /// <summary>Opens the search with a text; opened completes once it is shown.</summary>
            public static Msg NewOpenSearchTab(string searchText, Task<Unit> opened) => new OpenSearchTab(searchText, opened);

            public sealed class OpenSearchTab : Msg
            {
                public string searchText { get; }
                public Task<Unit> opened { get; }

                internal OpenSearchTab(string searchText, Task<Unit> opened) : base(26)
                {
                    this.searchText = searchText;
                    this.opened = opened;
                }
            }
        }
    }
}
