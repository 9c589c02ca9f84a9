/*
 * Drives the whole WPF application through its Elmish.WPF bindings, read and written by name. Each
 * test builds a new Application and Window, runs the program on the window, and keeps the window's
 * DataContext as the main view-model. From there it reaches the loading and dataset view-models.
 * Tests load XER files with the loading view-model's LoadFilesCommand, then set bindings or
 * execute commands on the dataset view-model. They check the instant, titles, render inputs and
 * selections that each message leaves behind. One test also calls the update functions directly on
 * a model built without any window.
 */
using System;
using System.Linq;
using System.Windows;
using Da;
using Da.Shared;
using Elmish.WPF;
using Microsoft.FSharp.Core;
using DatasetVm = Elmish.WPF.ViewModel<System.Tuple<Da.Program.Model, Da.Annotations.sn>, Da.Program.Msg>;
using LoadingVm = Elmish.WPF.ViewModel<System.Tuple<Da.Program.Model, Da.Program.Model>, Da.DatasetManagement.Msg>;
using MainVm = Elmish.WPF.ViewModel<Da.Program.Model, Da.Program.Msg>;
using WbsNodeVms = System.Collections.Generic.List<Elmish.WPF.ViewModel<System.Tuple<System.Tuple<Da.Program.Model, Da.Annotations.sn>, WbsTrees.WbsNodeView>, Da.Program.Msg>>;

namespace Da.Tests
{
    /// <summary>
    /// The program run as the start runs it, worked through its bindings by their names: the
    /// window's DataContext is the main view-model, "Dataset" the loaded dataset's and
    /// "DatasetManagement" the loading's.
    /// </summary>
    public class ProgramTests
    {
        // The updates' data dates; the planned start is the first.
        private static readonly DateTime update1 = new DateTime(2025, 1, 6, 8, 0, 0);
        /// <summary>
        /// The three data dates are 14 days apart, so 6 January to 3 February spans the 28 days
        /// that NearCriticalThresholdMaxValue reports.
        /// </summary>
        private static readonly DateTime update2 = new DateTime(2025, 1, 20, 8, 0, 0);
        private static readonly DateTime update3 = new DateTime(2025, 2, 3, 8, 0, 0);

        /// <summary>
        /// Kept so the exit test can post work to this application's dispatcher and run its loop.
        /// </summary>
        private readonly Application app;
        /// <summary>
        /// Its DataContext is set by runWindowWithConfig and is read right after it in the
        /// constructor.
        /// </summary>
        private readonly Window window = new Window();
        private readonly MainVm main;

        public ProgramTests()
        {
            // Messages dispatched on the application's thread are handled at once.
            app = new Application();
            // xUnit creates a new instance for each test, so each test gets its own
            // ApplicationContext, program and window, and no state leaks between tests.
            var program = Elmish.ProgramModule.mkProgram(Program.il.ano, new Program.im(new Types.ApplicationContext()), Program.io.anp);
            // This must come before the next line, which casts the DataContext that this call
            // sets.
            Elmish.WPF.Program.runWindowWithConfig(ElmConfig.Default, window, program);
            main = (MainVm)window.DataContext;
        }

        /// <summary>
        /// Read again on every access, so after each dispatched message it returns the current
        /// sub-view-model, not one cached from an earlier model.
        /// </summary>
        private LoadingVm Loading => (LoadingVm)main["DatasetManagement"];
        /// <summary>
        /// After a load that fails this is null, which the failing-load theory asserts.
        /// </summary>
        private DatasetVm Dataset => (DatasetVm)main["Dataset"];

        /// <summary>
        /// Test file names become paths through TestData.PathOf, and the resulting array is the
        /// command parameter.
        /// </summary>
        private void Load(params string[] fileNames) =>
            Loading.Execute("LoadFilesCommand", fileNames.Select(TestData.PathOf).ToArray());

        private DatasetVm LoadUpdates()
        {
            // This loads the standard set of three updates; Dataset is read only after the load,
            // because the load is what creates it.
            Load(TestData.Updates);
            return Dataset;
        }

        /// <summary>
        /// Joins the text of every title fragment, so Contains checks can find activity codes that
        /// are split across fragments.
        /// </summary>
        private static string Title(DatasetVm dataset) =>
            string.Concat(((Annotations.TimelineNodeDetails)dataset["SelectedTimelineElementDetails"]).title.Select(fragment => fragment.text));

        /// <summary>
        /// The handle's second field is the index of the first view whose code matches; for a code
        /// that is absent, FindIndex yields -1.
        /// </summary>
        private static ElementHandle HandleOf(DatasetVm dataset, string activityCode) =>
            new ElementHandle(0, Array.FindIndex(((Annotations.GlobalActivityViews)dataset["ActivityViews"]).views, view => view.code == activityCode));

        /// <summary>
        /// Resolves the handle back to its activity view and unwraps the id, which is the index
        /// used into the Gantt BarData array.
        /// </summary>
        private static int IdOf(DatasetVm dataset, string activityCode) =>
            ((Annotations.GlobalActivityViews)dataset["ActivityViews"]).GetActivityView(HandleOf(dataset, activityCode)).id.Item;

        [Fact]
        public void LoadedUpdatesStepForwardToTheSecondDataDateAndBack()
        {
            DatasetVm dataset = LoadUpdates();
            Assert.Null(Loading["LoadError"]);
            // The first node is selected, at the planned start; there is none before it.
            Assert.Equal(update1, dataset["RenderedInstant"]);
            string first = Title(dataset);
            // At the first node a step back changes nothing, so the title stays the same.
            dataset.Execute("StepBackCommand");
            Assert.Equal(first, Title(dataset));

            DateTime previous = update1;
            // The bound of 100 steps stops the test from hanging if the instant never reaches
            // update2. Each step must not move the instant back.
            for (int step = 0; step < 100 && (DateTime)dataset["RenderedInstant"] < update2; step++)
            {
                dataset.Execute("StepForwardCommand");
                Assert.True((DateTime)dataset["RenderedInstant"] >= previous);
                previous = (DateTime)dataset["RenderedInstant"];
            }
            // The first period's progress ends at the second update's data date.
            Assert.Equal(update2, dataset["RenderedInstant"]);
            dataset.Execute("StepBackCommand");
            // One step back from the period's end lands on a node earlier than update2.
            Assert.True((DateTime)dataset["RenderedInstant"] < update2);
        }

        [Fact]
        public void AnInstantSelectsTheLastNodeThereOrTheProgressNodeCoveringIt()
        {
            DatasetVm dataset = LoadUpdates();
            // Setting exactly update2 picks the last node at that instant, not the first.
            dataset.Execute("SetCurrentInstantCommand", new SetCurrentInstantParameter(update2));
            // The second update's last edit at its data date: the lag of A1020 -> A1030, 8 h to 16 h.
            Assert.Equal(update2, dataset["RenderedInstant"]);
            Assert.Contains("A1020", Title(dataset));
            Assert.Contains("A1030", Title(dataset));
            // No edit begins at Wed 8 January 10:00: the progress node that covers it is shown at that instant.
            DateTime inside = new DateTime(2025, 1, 8, 10, 0, 0);
            // 10:00 falls inside the node's 08:00 to 12:00 range, and the shown instant is the
            // requested one, not the node's start.
            dataset.Execute("SetCurrentInstantCommand", new SetCurrentInstantParameter(inside));
            Assert.Equal(inside, dataset["RenderedInstant"]);
            Assert.Equal("Wed, 1/8 8:00 AM until Wed, 1/8 12:00 PM", Title(dataset));
        }

        [Fact]
        public void PartitionSchemeLabelAndColourModesAndTheNearCriticalThresholdChange()
        {
            DatasetVm dataset = LoadUpdates();
            // Index 1 of the scheme list is Daily, as the next assertions confirm.
            dataset["SelectedTimelinePartitionSchemeIndex"] = 1;
            Assert.Equal(1, dataset["SelectedTimelinePartitionSchemeIndex"]);
            Assert.Equal(TimelinePartitionScheme.Daily, ((TimelinePartitionScheme[])dataset["TimelinePartitionSchemes"])[1]);
            // The new timeline starts selected at its first node again.
            Assert.Equal(update1, dataset["RenderedInstant"]);

            dataset["SelectedLabelModeIndex"] = 0;
            Assert.Equal(0, dataset["SelectedLabelModeIndex"]);
            // Label mode 0 gives every vertex an empty label; mode 2 includes activity codes.
            Assert.All(((NetworkRenderInputs)dataset["NetworkRenderInputs"]).VertexLabels, label => Assert.Equal("", label));
            dataset["SelectedLabelModeIndex"] = 2;
            Assert.Contains(((NetworkRenderInputs)dataset["NetworkRenderInputs"]).VertexLabels, label => label.Contains("A1000"));

            dataset["SelectedColorModeIndex"] = 1;
            // Colour mode 1 shows the WBS tree; mode 5 hides it and shows the time-range views
            // instead.
            Assert.Equal(true, dataset["IsColorModeSet"]);
            Assert.Equal(true, dataset["IsWbsTreeVisible"]);
            dataset["SelectedColorModeIndex"] = 5;
            Assert.Equal(true, dataset["AreTimeRangeViewsVisible"]);
            Assert.Equal(false, dataset["IsWbsTreeVisible"]);

            // Up to the 28 days the updates span.
            Assert.Equal(28.0, dataset["NearCriticalThresholdMaxValue"]);
            dataset["ShowNearCritical"] = true;
            dataset["NearCriticalThreshold"] = 2.5;
            Assert.Equal(2.5, dataset["NearCriticalThreshold"]);
            // A value above the maximum is clamped: 40.0 becomes 28.0.
            dataset["NearCriticalThreshold"] = 40.0;
            Assert.Equal(28.0, dataset["NearCriticalThreshold"]);

            // A scheme the list does not hold, Grouped, selects none.
            var appCtx = new Types.ApplicationContext();
            // Builds a model without the window: the LoadFiles message is applied to
            // Program.init's model, and only Item1 of each result, the model, is kept. The
            // commands in Item2 are dropped.
            Program.Model model = DatasetManagement.update(appCtx, DatasetManagement.Msg.NewLoadFiles(TestData.Updates.Select(TestData.PathOf).ToArray()), Program.init().Item1).Item1;
            model = Program.update(appCtx, Program.Msg.NewSetPartitionScheme(TimelinePartitionScheme.Grouped), model).Item1;
            // Grouped is not in the scheme list, so the index is -1.
            Assert.Equal(-1, Program.computeSelectedPartitionSchemeIndex(Tuple.Create(model, model.dataset.Item)));
        }

        [Fact]
        public void FindOpensAndFindsAnActivity()
        {
            DatasetVm dataset = LoadUpdates();
            // The last node, in the second period: the views show the third update's schedule,
            // whose finish milestone ends at the target finish.
            dataset.Execute("SetCurrentInstantCommand", new SetCurrentInstantParameter(update3));
            // At update3 the Gantt bar of A1070, found through its id, ends at the rendered target
            // finish.
            Assert.Equal(dataset["RenderedTargetFinish"], ((GanttRenderInputs)dataset["GanttRenderInputs"]).BarData[IdOf(dataset, "A1070")].finish);
            dataset.Execute("ToggleIsFindActiveCommand");
            Assert.Equal(true, dataset["IsFindActive"]);
            Assert.Equal(true, dataset["OpenSearchWhenGainingVisibility"]);

            ElementHandle foundations = HandleOf(dataset, "A1030");
            // Setting the handle highlights the matching Gantt bar by activity id, and a network
            // vertex as well.
            dataset["ActivityViewToFindHandle"] = foundations;
            Assert.Equal(foundations, dataset["ActivityViewToFindHandle"]);
            Assert.Equal(FSharpValueOption<int>.NewValueSome(IdOf(dataset, "A1030")), ((GanttRenderInputs)dataset["GanttRenderInputs"]).HighlightedBar);
            Assert.True(((NetworkRenderInputs)dataset["NetworkRenderInputs"]).HighlightedVertex.IsSome);

            // Switching the search off takes the highlights away; the name of an activity opens it on that activity.
            dataset.Execute("ToggleIsFindActiveCommand");
            Assert.Equal(false, dataset["IsFindActive"]);
            // With find switched off, no Gantt bar stays highlighted.
            Assert.True(((GanttRenderInputs)dataset["GanttRenderInputs"]).HighlightedBar.IsNone);
            ActivityViewModel framing = Startup.Annotations.emptyActivityViewModel;
            // Only the code and name are given; the id and label colour come from the empty view
            // model.
            dataset.Execute("ActivityNameClickedCommand", FSharpChoice<VertexEdgeIdPair, ActivityViewModel>.NewChoice2Of2(
                new ActivityViewModel(framing.id, "A1040", "Framing", framing.labelColor, "", "", "", "", DateTime.MinValue, DateTime.MinValue, false, false, 0, 0, default, default, false)));
            Assert.Equal(true, dataset["IsFindActive"]);
            Assert.Equal(HandleOf(dataset, "A1040"), dataset["ActivityViewToFindHandle"]);
        }

        [Fact]
        public void AnnotationPagesTurnWithinThePagesAndAreKeptPerNode()
        {
            DatasetVm dataset = LoadUpdates();
            // Two pages: page 1 holds id 1, and page 2 holds ids 2 and 3.
            AnnotationPage[] pages = { new AnnotationPage(new[] { 1 }), new AnnotationPage(new[] { 2, 3 }) };
            dataset["AnnotationPages"] = pages;
            Assert.Equal(1, dataset["SelectedAnnotationPageNumber"]);
            dataset.Execute("NextAnnotationPageCommand");
            // Two Next commands on two pages stop at page 2; turning never goes past the last
            // page.
            dataset.Execute("NextAnnotationPageCommand");
            Assert.Equal(2, dataset["SelectedAnnotationPageNumber"]);
            Assert.Equal(pages[1], dataset["SelectedAnnotationPage"]);

            // Another node's pages start at the first; back at this node its page is the one left.
            dataset.Execute("StepForwardCommand");
            // Before its pages are set, the new node reports page 0.
            Assert.Equal(0, dataset["SelectedAnnotationPageNumber"]);
            dataset["AnnotationPages"] = pages;
            Assert.Equal(1, dataset["SelectedAnnotationPageNumber"]);
            dataset.Execute("StepBackCommand");
            // The pages are set again after returning, and the node's earlier page, 2, is
            // restored.
            dataset["AnnotationPages"] = pages;
            Assert.Equal(2, dataset["SelectedAnnotationPageNumber"]);
            dataset.Execute("PrevAnnotationPageCommand");
            // Two Prev commands stop at page 1.
            dataset.Execute("PrevAnnotationPageCommand");
            Assert.Equal(1, dataset["SelectedAnnotationPageNumber"]);

            dataset.Execute("ToggleShowDelayAnnotationsCommand");
            Assert.Equal(false, dataset["ShowDelayAnnotations"]);
            // With delay annotations hidden, the selected page has no ids.
            Assert.Empty(((AnnotationPage)dataset["SelectedAnnotationPage"]).ids);
        }

        [Fact]
        public void AnActivityAsTheTargetSimulatesTheDatasetAnew()
        {
            DatasetVm dataset = LoadUpdates();
            DateTime projectFinish = (DateTime)dataset["RenderedTargetFinish"];
            ElementHandle roofing = HandleOf(dataset, "A1050");
            // Selecting A1050 makes it the backward-pass target, so the rendered target finish
            // becomes Roofing's, before the project finish read earlier.
            dataset["SelectedActivityViewHandle"] = roofing;
            Assert.Equal(roofing, dataset["SelectedActivityViewHandle"]);
            // Roofing comes before the inspection and the finish milestone.
            Assert.True((DateTime)dataset["RenderedTargetFinish"] < projectFinish);
        }

        [Fact]
        public void AWbsNodeExpandsToLabelItsChildrenAndCollapsesBack()
        {
            // wbs1/wbs2 are update1/update2 with A1010 in ENG (Engineering) below DES (Design).
            Load("wbs1.xer", "wbs2.xer");
            // Keyed by Code, so two root nodes with the same code would make ToDictionary throw.
            var nodes = ((WbsNodeVms)Dataset["WbsRootNodes"])
                .ToDictionary(node => (string)node["Code"]);
            Assert.Equal(new[] { "CLO", "CON", "DES", "ENG" }, nodes.Keys.OrderBy(code => code));
            Assert.Equal(false, nodes["DES"]["IsExpanded"]);
            // While DES is collapsed, ENG carries its parent's label.
            Assert.Equal("Design", nodes["ENG"]["Label"]);

            nodes["DES"]["IsExpanded"] = true;
            Assert.Equal(true, nodes["DES"]["IsExpanded"]);
            Assert.Equal("Engineering", nodes["ENG"]["Label"]);
            // Expanding gives ENG its own colour; collapsing makes it share DES's colour again.
            Assert.NotEqual(nodes["DES"]["Color"], nodes["ENG"]["Color"]);

            nodes["DES"]["IsExpanded"] = false;
            Assert.Equal("Design", nodes["ENG"]["Label"]);
            Assert.Equal(nodes["DES"]["Color"], nodes["ENG"]["Color"]);
        }

        [Theory]
        [InlineData("no enough project infos to analyze", "update1.xer")]
        [InlineData("duplicate data dates", "update1.xer", "update1.xer")]
        [InlineData("broken.xer", "broken.xer", "update2.xer")]
        public void AFileSetThatDoesNotLoadShowsTheMessageAndNoDataset(string message, params string[] fileNames)
        {
            // A good load comes first, so the null Dataset afterwards shows that a failed load
            // also drops the dataset loaded before it.
            LoadUpdates();
            Load(fileNames);
            // The message is matched as a substring of LoadError.
            Assert.Contains(message, (string)Loading["LoadError"]);
            Assert.Null(Dataset);
        }

        [Fact]
        public void EveryDatasetBindingReadsAndItsCommandsRun()
        {
            DatasetVm dataset = LoadUpdates();
            foreach (string name in dataset.Names)
            {
                // ActivityViewToFindHandle is the only binding allowed to be null, since nothing
                // is being searched for yet.
                Assert.True(dataset[name] != null || name == "ActivityViewToFindHandle", name);
            }
            foreach (var node in (WbsNodeVms)dataset["WbsRootNodes"])
            {
                // Every root node starts collapsed and has a label.
                Assert.Equal(false, node["IsExpanded"]);
                Assert.NotNull(node["Label"]);
            }
            // In the second period, the node of the third update's move of A1050 to another WBS
            // node lists A1050.
            dataset.Execute("SetCurrentInstantCommand", new SetCurrentInstantParameter(update3));
            // Stepping back from the last node reaches the node for the move of A1050; its first
            // details line item is then activated.
            dataset.Execute("StepBackCommand");
            Assert.True(dataset.Execute("ActivateTimelineElementDetailsLineItemCommand", new ElementHandle(0, 0)));
            Assert.Equal(HandleOf(dataset, "A1050"), dataset["ActivityViewToFindHandle"]);
            // A Gantt bar shows its activity in the network: the search finds it.
            int permit = IdOf(dataset, "A1020");
            // The parameter is the activity id, the same number used into BarData.
            Assert.True(dataset.Execute("FindNodeCommand", permit));
            Assert.Equal(true, dataset["IsFindActive"]);
            Assert.Equal(FSharpValueOption<int>.NewValueSome(permit), ((GanttRenderInputs)dataset["GanttRenderInputs"]).HighlightedBar);
            // A click on its vertex finds it again: element 0 is "no activity", element id + 1 the activity.
            int vertex = ((NetworkRenderInputs)dataset["NetworkRenderInputs"]).HighlightedVertex.Item;
            // Cleared first so that the next assertion shows the click itself set the handle.
            dataset["ActivityViewToFindHandle"] = null;
            Assert.True(dataset.Execute("SelectNodeCommand", new NodeClickParameters(vertex, ClickType.LeftSingle)));
            Assert.Equal(new ElementHandle(0, permit + 1), dataset["ActivityViewToFindHandle"]);
            // A double click goes to Permit's last finish jump in the period, Fri 31 January 13:00.
            Assert.True(dataset.Execute("SelectNodeCommand", new NodeClickParameters(vertex, ClickType.LeftDouble)));
            Assert.Equal(new DateTime(2025, 1, 31, 13, 0, 0), dataset["RenderedInstant"]);
            // The main view-model's command still runs at the end of the session.
            Assert.True(main.Execute("FlushLogsCommand"));
        }

        [Fact]
        public void ExitEndsTheApplicationsLoop()
        {
            bool ran = false;
            // Exit is sent before the loop starts. The callback queued below never runs, because
            // Run returns first.
            main.Execute("ExitCommand");
            app.Dispatcher.BeginInvoke(() => ran = true);
            app.Run(window);
            Assert.False(ran);
        }
    }
}
