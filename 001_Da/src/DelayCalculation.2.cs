/*
 * Lends out cached per-diff scheduling inputs and outputs under a check-out/check-in discipline,
 * runs a simulation for every diff in parallel, and defines small structurally comparable value
 * types. On the first check-out of a diff, the inputs and outputs are built, a P6 forward pass is
 * run, and a copy of the remaining lags is stored as a baseline. Later check-outs rewind those
 * inputs. Each returned wrapper carries a callback that checks the diff back in through the cache.
 * Event check-outs that need outputs rerun scheduling and the critical-set calculation only when
 * the backward-pass target or the simulation differs from the one last computed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da {
    public static partial class DelayCalculation {
        /// <summary>
        /// Gets a diff's inputs through one of two paths. On a cache miss it builds fresh inputs
        /// and outputs and registers them already checked out. On a hit it rewinds the existing
        /// inputs, so every caller starts from a clean state.
        /// </summary>
        internal static CachedScheduleInputs checkOutDiffInputs(ScheduleInputsOutputsCache cache, int diffId, CustomizedDataset dataset, Customization.CustomizedDiff diff) {
            if (!cache.inputsCache.TryGetValue(diffId, out var cached)) {
                var sink = createScheduleInputs(dataset, diffId);
                var outputs = createScheduleOutputs(sink);
                SchedulingEngine.forwardPass(SchedulingEngine.ForwardPassMode.P6, false, sink, outputs.earlyStartSchedule, outputs.earlyFinishSchedule, SchedulingEngine.Impulse.None, SchedulingEngine.ImpulseDataModule.empty);

                cache.inputsCache.Add(diffId, (sink, true, FSharpValueOption<Simulation.SimulationPtr>.ValueNone));
                cache.outputsCache.Add(diffId, (outputs, SchedulingEngine.BackwardPassTarget.ProjectFinish, FSharpValueOption<Simulation.SimulationPtr>.ValueNone));
                // The remaining lags are copied right after the forward pass, so later changes to
                // sink.remainingLags leave the saved baseline intact. The diff object is stored
                // with the copy so that later calls can tell whether the baseline still applies.
                cache.initialRemLagsCache.Add(diffId, (new TypedIndexArray<int>(ArrayModule.Copy(sink.remainingLags.rawArrayUnsafe)), diff));

                // This is supposed to "loan" the data for the duration that the returned struct remains in scope, though this is a crude structure.
                return new CachedScheduleInputs(sink, () => cache.checkInInputs(diffId));
            }

            var (inputs, checkedOut, _) = cached;
            // The checked-out flag stops the same mutable inputs from being handed to two users at
            // once. A caller must run the check-in callback before this diff can be checked out
            // again.
            if (checkedOut) {
                throw new Exception("that diff is already checked out");
            }

            var (initialRemLags, lastCheckedInDiff) = cache.initialRemLagsCache[diffId];
            // This is a reference comparison, not a content one. Only the exact diff object stored
            // last time lets the saved lags be reused. A different object, even with equal
            // contents, goes down the slower path: rewind without lags, a new forward pass, and a
            // new baseline.
            if (ReferenceEquals(lastCheckedInDiff, diff)) {
                rewindScheduleInputs(dataset, FSharpValueOption<TypedIndexArray<int>>.NewValueSome(initialRemLags), diffId, inputs);
            } else {
                rewindScheduleInputs(dataset, FSharpValueOption<TypedIndexArray<int>>.ValueNone, diffId, inputs);

                // Reset forward pass
                var outputs = cache.outputsCache[diffId].Item1;
                SchedulingEngine.forwardPass(SchedulingEngine.ForwardPassMode.P6, false, inputs, outputs.earlyStartSchedule, outputs.earlyFinishSchedule, SchedulingEngine.Impulse.None, SchedulingEngine.ImpulseDataModule.empty);

                // Store new base state and target
                cache.initialRemLagsCache[diffId] = (new TypedIndexArray<int>(ArrayModule.Copy(inputs.remainingLags.rawArrayUnsafe)), diff);
                // The target is reset to ProjectFinish and the simulation to none. Because the
                // stored simulation is then ValueNone, the next checkOutEventInputsAndOutputs call
                // sees a mismatch against its ValueSome simulation and recomputes the outputs.
                cache.outputsCache[diffId] = (outputs, SchedulingEngine.BackwardPassTarget.ProjectFinish, FSharpValueOption<Simulation.SimulationPtr>.ValueNone);
            }

            // Mark this diff as checked out
            cache.inputsCache[diffId] = (inputs, true, FSharpValueOption<Simulation.SimulationPtr>.ValueNone);

            // This is supposed to "loan" the data for the duration that the returned struct remains in scope, though this is a crude structure.
            return new CachedScheduleInputs(inputs, () => cache.checkInInputs(diffId));
        }

        /// <summary>
        /// The cache's own checkOutInputs method does the actual check-out. The check-in callback
        /// is keyed only by ptr.diffId, so every event of one diff shares a single checked-out
        /// flag.
        /// </summary>
        internal static CachedScheduleInputs checkOutEventInputs(ScheduleInputsOutputsCache cache, TimelineEventPtr ptr, PartitionedDataset dataset) {
            var inputs = cache.checkOutInputs(dataset, ptr);
            return new CachedScheduleInputs(inputs, () => cache.checkInInputs(ptr.diffId));
        }

        /// <summary>
        /// Outputs are cached per diff together with the target and simulation used to compute
        /// them. For example, if two calls pass the same ptr and target, the first runs schedule
        /// and computeCriticalSet and records both values, and the second returns the stored
        /// outputs unchanged.
        /// </summary>
        internal static CachedScheduleInputsAndOutputs checkOutEventInputsAndOutputs(ScheduleInputsOutputsCache cache, TimelineEventPtr ptr, PartitionedDataset dataset, SchedulingEngine.BackwardPassTarget backwardPassTarget) {
            var inputs = cache.checkOutInputs(dataset, ptr);
            var (outputs, lastTarget, lastSimulation) = cache.outputsCache[ptr.diffId];
            var simulation = TimelineModule.convertToSimPtr(dataset.simulated.simulations, ptr);

            // The two checks are joined with OR, so a change in either the target or the
            // simulation is enough to force a full reschedule. computeCriticalSet must run after
            // schedule because it reads the three schedules that schedule fills.
            if (!lastTarget.Equals(backwardPassTarget) || !lastSimulation.Equals(FSharpValueOption<Simulation.SimulationPtr>.NewValueSome(simulation))) {
                SchedulingEngine.schedule(SchedulingEngine.ForwardPassMode.SDA, backwardPassTarget, inputs, outputs.earlyStartSchedule, outputs.earlyFinishSchedule, outputs.backwardPassSchedule);
                SchedulingEngine.computeCriticalSet(SchedulingEngine.CriticalSetCalculationMode.Normal, inputs, outputs.earlyStartSchedule, outputs.earlyFinishSchedule, outputs.backwardPassSchedule, outputs.criticalSet);
                cache.outputsCache[ptr.diffId] = (outputs, backwardPassTarget, FSharpValueOption<Simulation.SimulationPtr>.NewValueSome(simulation));
            }

            return new CachedScheduleInputsAndOutputs(inputs, outputs, () => cache.checkInInputs(ptr.diffId));
        }

        /// <summary>
        /// Clears the checked-out flag and keeps the inputs and simulation pointer as they are.
        /// Checking in a diff that is not checked out throws, so a callback that runs twice fails
        /// on its second call.
        /// </summary>
        internal static void checkInDiffInputs(ScheduleInputsOutputsCache cache, int diffId) {
            var (sink, checkedOut, simPtr) = cache.inputsCache[diffId];

            if (!checkedOut) {
                throw new Exception("attempting to check in for a diff that is not checked out");
            }

            cache.inputsCache[diffId] = (sink, false, simPtr);
        }

        public static SimulatedDataset simulateDataset(Types.ApplicationContext ctx, ScheduleInputsOutputsCache inputsCache, SchedulingEngine.BackwardPassTarget target, CustomizedDataset dataset) {
            // Every diff is simulated with the same parameters, which combine the requested target
            // with 0.
            var schedParameters = new Simulation.SimulationParameters(target, 0);

            var unified = dataset.unified.schedule;

            // AsOrdered keeps the results in the same order as dataset.diffs, so element i of
            // the result belongs to diff i. The simulations still run concurrently against one
            // shared inputsCache.
            var diffs = dataset.diffs.rawArrayUnsafe
                .AsParallel()
                .AsOrdered()
                .Select(diff => Simulation.doSimulation(ctx, inputsCache, dataset, schedParameters, unified, diff))
                .ToArray();

            // The result keeps the dataset's analyzed, diffed and unified stages and adds the
            // per-diff simulations. These are indexed in the same order as dataset.diffs.
            return new SimulatedDataset(
                dataset,
                dataset.analyzed,
                dataset.diffed,
                dataset.unified,
                new TypedIndexArray<Simulation.DiffSimulation>(diffs));
        }

        /// Represents the state of visiting a node in DFS.
        [Serializable]
        public struct VisitState : IEquatable<VisitState>, IStructuralEquatable, IComparable<VisitState>, IComparable, IStructuralComparable {
            /// <summary>
            /// Holds 0 for NotVisited, 1 for Visiting and 2 for Visited. Equality, hashing and
            /// ordering all use only this tag.
            /// </summary>
            internal readonly int _tag;

            internal VisitState(int tag) {
                _tag = tag;
            }

            public static VisitState NotVisited => new VisitState(0);
            public static VisitState Visiting => new VisitState(1);
            public static VisitState Visited => new VisitState(2);

            public bool IsNotVisited => Tag == 0;
            public bool IsVisiting => Tag == 1;
            public bool IsVisited => Tag == 2;

            public int Tag => _tag;

            public override string ToString() {
                switch (_tag) {
                    case 0: return "NotVisited";
                    case 1: return "Visiting";
                    // Any tag other than 0 or 1 prints as Visited.
                    default: return "Visited";
                }
            }

            public int CompareTo(VisitState obj) {
                // Subtracting the tags orders NotVisited before Visiting before Visited. For
                // example, Visited compared with NotVisited gives 2.
                return _tag - obj._tag;
            }

            public int CompareTo(object obj) {
                return CompareTo((VisitState)obj);
            }

            /// <summary>
            /// The comparer argument is ignored. Comparison always uses the tag order, and a
            /// non-VisitState argument throws on the cast.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                return CompareTo((VisitState)obj);
            }

            public int GetHashCode(IEqualityComparer comp) {
                return _tag;
            }

            public override int GetHashCode() {
                return _tag;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                return obj is VisitState other && Equals(other);
            }

            public bool Equals(VisitState obj) {
                return _tag == obj._tag;
            }

            public override bool Equals(object obj) {
                return obj is VisitState other && Equals(other);
            }
        }

        /// <summary>
        /// Pairs a start index with a length. Two instances are equal only when both fields match,
        /// and ordering compares startIdx first and then length.
        /// </summary>
        [Serializable]
        public struct SubArrayRef : IEquatable<SubArrayRef>, IStructuralEquatable, IComparable<SubArrayRef>, IComparable, IStructuralComparable {
            public int startIdx { get; }
            public int length { get; }

            public SubArrayRef(int startIdx, int length) {
                this.startIdx = startIdx;
                this.length = length;
            }

            public override string ToString() {
                return $"{{ startIdx = {startIdx}\n  length = {length} }}";
            }

            public int CompareTo(SubArrayRef obj) {
                int result = startIdx.CompareTo(obj.startIdx);
                if (result != 0) {
                    return result;
                }
                return length.CompareTo(obj.length);
            }

            public int CompareTo(object obj) {
                return CompareTo((SubArrayRef)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                return CompareTo((SubArrayRef)obj);
            }

            public int GetHashCode(IEqualityComparer comp) {
                int hash = 0;
                // The hash starts at 0 and folds in length and then startIdx. Each step adds the
                // same constant and a shifted mix of the running value, so swapping the two fields
                // normally changes the result.
                hash = -1640531527 + (length + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (startIdx + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// The comparer is unused here, so structural equality is the same as field equality.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                return obj is SubArrayRef other && Equals(other);
            }

            public bool Equals(SubArrayRef obj) {
                return startIdx == obj.startIdx && length == obj.length;
            }

            public override bool Equals(object obj) {
                return obj is SubArrayRef other && Equals(other);
            }
        }

        /// <summary>
        /// Groups the two node ids with the project info. Equality and hashing cover all three
        /// fields.
        /// </summary>
        [Serializable]
        public sealed class SnapshotToLoad : IEquatable<SnapshotToLoad>, IStructuralEquatable {
            public int xerNodeId { get; }
            public int snapshotNodeId { get; }
            public Primavera.ProjectInfo projectInfo { get; }

            public SnapshotToLoad(int xerNodeId, int snapshotNodeId, Primavera.ProjectInfo projectInfo) {
                this.xerNodeId = xerNodeId;
                this.snapshotNodeId = snapshotNodeId;
                this.projectInfo = projectInfo;
            }

            public override string ToString() {
                return $"{{ xerNodeId = {xerNodeId}\n  snapshotNodeId = {snapshotNodeId}\n  projectInfo = {projectInfo} }}";
            }

            public int GetHashCode(IEqualityComparer comp) {
                int hash = 0;
                // A null projectInfo contributes 0, so hashing never calls the comparer on null.
                // The fields are folded in reverse declaration order.
                hash = -1640531527 + ((projectInfo == null ? 0 : comp.GetHashCode(projectInfo)) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (snapshotNodeId + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (xerNodeId + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Here projectInfo is compared with the supplied comparer. The typed Equals below uses
            /// object.Equals instead, so the two overloads can disagree when the comparer does.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                return obj is SnapshotToLoad other
                    && xerNodeId == other.xerNodeId
                    && snapshotNodeId == other.snapshotNodeId
                    && comp.Equals(projectInfo, other.projectInfo);
            }

            public bool Equals(SnapshotToLoad obj) {
                // A null argument returns false before any field is read.
                return obj != null
                    && xerNodeId == obj.xerNodeId
                    && snapshotNodeId == obj.snapshotNodeId
                    && Equals(projectInfo, obj.projectInfo);
            }

            public override bool Equals(object obj) {
                return obj is SnapshotToLoad other && Equals(other);
            }
        }

        public abstract partial class LoadFailure : IEquatable<LoadFailure>, IStructuralEquatable {
            /// <summary>
            /// The internal constructor keeps subclasses of this union inside the assembly, so only
            /// its defined cases can exist.
            /// </summary>
            internal LoadFailure() {
            }

            /// <summary>
            /// Wraps an XER schedule parse error in the ParseError case.
            /// </summary>
            public static LoadFailure NewParseError(Primavera.XerParser.ParseScheduleError item) {
                return new ParseError(item);
            }
        }
    }
}
