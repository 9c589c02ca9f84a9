using System;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Core;
using Primavera;

namespace Da.Tests
{
    /// <summary>
    /// The XER test data under data/ (copied next to the tests), loaded the way the program loads
    /// it: the projects of each file are listed, each becomes a snapshot, and
    /// DelayCalculation.loadDataset parses them.
    /// </summary>
    public static class TestData
    {
        /// <summary>The three updates of the DEMO project, earliest first.</summary>
        public static readonly string[] Updates = { "update1.xer", "update2.xer", "update3.xer" };

        public static string PathOf(string fileName) => Path.Combine(AppContext.BaseDirectory, "data", fileName);

        /// <summary>The snapshots of the files' projects, numbered in the order given.</summary>
        public static DelayCalculation.SnapshotToLoad[] Snapshots(params string[] fileNames) =>
            fileNames
                .SelectMany((fileName, xerNodeId) => XerParser.readProjectInfos(PathOf(fileName)).ResultValue
                    .Select(info => (xerNodeId, info)))
                .Select((snapshot, index) => new DelayCalculation.SnapshotToLoad(snapshot.xerNodeId, index, snapshot.info))
                .ToArray();

        /// <summary>Loads the files (all three updates when none are named).</summary>
        public static FSharpResult<DelayCalculation.LoadedDataset, DelayCalculation.LoadFailureInfo> Load(params string[] fileNames) =>
            DelayCalculation.loadDataset(Snapshots(fileNames.Length == 0 ? Updates : fileNames));

        /// <summary>The three updates, loaded.</summary>
        public static DelayCalculation.LoadedDataset LoadUpdates() => Load().ResultValue;

        /// <summary>The files (all three updates when none are named) analysed and simulated towards the project finish.</summary>
        public static DelayCalculation.SimulatedDataset Simulate(params string[] fileNames) =>
            DelayCalculation.simulateDataset(new Types.ApplicationContext(), new DelayCalculation.ScheduleInputsOutputsCache(), SchedulingEngine.BackwardPassTarget.ProjectFinish,
                DelayCalculation.customizeDataset(DelayCalculation.analyzeStructures(DelayCalculation.diffDataset(DelayCalculation.unifyDataset(Load(fileNames).ResultValue)))));
    }
}
