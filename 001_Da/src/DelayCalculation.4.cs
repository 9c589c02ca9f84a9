/*
 * Defines immutable record types for the stages of a delay-calculation pipeline, each holding the
 * previous stage's results. uu pairs a ut value with a TypedIndexArray<aj>.
 * StructureAnalyzedDataset wraps a uu with structure arrays. CustomizedDataset adds snapshots,
 * synthetic event forests and customized diffs. SimulatedDataset adds simulations, and
 * PartitionedDataset adds a Timeline. Each later stage stores the earlier stage objects and
 * repeats their shared fields at top level, and all except CustomizedDataset define structural
 * hashing and equality over every field.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using UtilFs;
using UtilFs.Collections;
using ut = Da.DelayCalculation.ScheduleWithSnapshots;
using System;
using System.Diagnostics;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using System.Collections.Generic;
using LanguagePrimitives = Microsoft.FSharp.Core.LanguagePrimitives;

namespace Da
{
    public static partial class DelayCalculation
    {
        public sealed partial class uu : global::System.IEquatable<uu>,global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// Field index 0 places this property first among the record's fields for F#
            /// reflection, which is also the order the %+A formatting in ToString lists them.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public ut unified
            {
                get
                {
                    return this.bcr;
                }
            }

            /// <summary>
            /// Field index 1 makes diffs the second record field for F# reflection and printing.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public TypedIndexArray<aj> diffs
            {
                get
                {
                    return this.bcs;
                }
            }

            /// <summary>
            /// Stores both arguments exactly as given, with no null or size checks, and nothing in
            /// the shown code reassigns them afterwards.
            /// </summary>
            public uu(
              ut unified,
              TypedIndexArray<aj> diffs
            )
            {
                bcr = unified;
                bcs = diffs;
            }

            public override string ToString()
            {
                // Formats the whole value with F# structured printing ("%+A"), which recurses into
                // the nested ut and array, so output grows with the size of diffs.
                return PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<uu,string>,Unit,string,string,uu>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Hash that must agree with Equals(object, IEqualityComparer) for the same comparer:
            /// both use comp on the array, and the ut part gets comp through its own
            /// GetHashCode(comp).
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    int hash = 0;
                    // With hash still 0, both shift terms are 0, so this step yields just the
                    // constant plus the array's hash. Fields are folded in from last-declared to
                    // first.
                    hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<aj>>(comp, this.bcs) + ((hash << 6) + (hash >> 2));
                    // Mixes the running value before adding the next field. For example, a running
                    // value of 4 adds (4 << 6) + (4 >> 2) = 256 + 1 = 257. The int arithmetic is
                    // unchecked and wraps on overflow, and >> keeps the sign, so -8 >> 2 is -2.
                    // This is a direct method call on bcr, so a null unified makes hashing throw.
                    hash = -1640531527 + this.bcr.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    return hash;
                }
                return 0;
            }

            /// <summary>
            /// Uses F# generic equality's comparer, so the result matches what F# collections and
            /// structural comparisons compute for this value.
            /// </summary>
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality under a caller-supplied comparer. It returns false for any
            /// object that is not a uu, including null, and compares unified before diffs.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    uu other = obj as uu;
                    if (other != null)
                    {
                        // Short-circuits: when unified differs, the possibly large diffs array is
                        // never compared.
                        if (this.bcr.Equals((object)other.bcr, comp))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<aj>>(comp, this.bcs, other.bcs);
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// Typed equality uses the F# equivalence-relation form of generic equality instead of
            /// a comparer, so floating NaN values inside the parts compare equal to themselves
            /// here.
            /// </summary>
            public bool Equals(uu obj)
            {
                if ((object)this != null)
                {
                    if ((object)obj != null)
                    {
                        if (this.bcr.Equals(obj.bcr))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<aj>>(this.bcs, obj.bcs);
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// A null argument or one of another type returns false. Anything else goes to the
            /// typed Equals, so both paths share the same field order and semantics.
            /// </summary>
            public override bool Equals(object obj)
            {
                uu other = obj as uu;
                if (other != null)
                {
                    return Equals(other);
                }

                return false;
            }
        }

        /// <summary>
        /// First pipeline stage after diffing. It holds the uu, the ut it was built from, and two
        /// arrays of ScheduleStructure.abq, one per structures index and one per project index.
        /// Equality and hashing cover all four fields.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class StructureAnalyzedDataset : global::System.IEquatable<StructureAnalyzedDataset>,global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// Backing fields are hidden from the debugger, so the variable views show only the
            /// public properties that read them.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal uu _diffed;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal ut _unified;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TypedIndexArray<ScheduleStructure.abq> _structures;

            /// <summary>
            /// A second abq array, kept separate from _structures and exposed as
            /// structuresByProject, so its indexing can differ from that array's.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TypedIndexArray<ScheduleStructure.abq> _structuresByProject;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public uu diffed
            {
                get
                {
                    return this._diffed;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public ut unified
            {
                get
                {
                    return this._unified;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public TypedIndexArray<ScheduleStructure.abq> structures
            {
                get
                {
                    return this._structures;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public TypedIndexArray<ScheduleStructure.abq> structuresByProject
            {
                get
                {
                    return this._structuresByProject;
                }
            }

            /// <summary>
            /// Internal shorthand accessors that return exactly the same fields as diffed,
            /// structures and structuresByProject.
            /// </summary>
            internal uu bct => this._diffed;
            internal TypedIndexArray<ScheduleStructure.abq> bcv => this._structures;
            internal TypedIndexArray<ScheduleStructure.abq> bcw => this._structuresByProject;

            /// <summary>
            /// Copies each argument into its field without checking that unified matches
            /// diffed.unified or that either array is non-null.
            /// </summary>
            public StructureAnalyzedDataset(
              uu diffed,
              ut unified,
              TypedIndexArray<ScheduleStructure.abq> structures,
              TypedIndexArray<ScheduleStructure.abq> structuresByProject
            )
            {
                _diffed = diffed;
                _unified = unified;
                _structures = structures;
                _structuresByProject = structuresByProject;
            }

            public override string ToString()
            {
                return PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<StructureAnalyzedDataset,string>,Unit,string,string,StructureAnalyzedDataset>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Combines the four fields in reverse order (structuresByProject, structures, unified,
            /// diffed) with the same shift-and-add step as uu, so the last field's hash is mixed
            /// most times.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    int hash = 0;
                    hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<ScheduleStructure.abq>>(comp, this._structuresByProject) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<ScheduleStructure.abq>>(comp, this._structures) + ((hash << 6) + (hash >> 2));
                    // _unified and _diffed get a direct GetHashCode(comp) call, so either being
                    // null throws NullReferenceException instead of hashing.
                    hash = -1640531527 + this._unified.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._diffed.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    return hash;
                }

                return 0;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares diffed, then unified, then structures, then structuresByProject under comp.
            /// The first mismatch returns false, so the cheaper nested record checks run before the
            /// array comparisons.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    StructureAnalyzedDataset other = obj as StructureAnalyzedDataset;
                    if (other != null)
                    {
                        // Delegates to uu's comparer-aware equality, so the comparer reaches down
                        // into the diffs array as well.
                        if (this._diffed.Equals((object)other._diffed, comp))
                        {
                            if (this._unified.Equals((object)other._unified, comp))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<ScheduleStructure.abq>>(comp, this._structures, other._structures))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<ScheduleStructure.abq>>(comp, this._structuresByProject, other._structuresByProject);
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// Same field order as the comparer overload, but each part uses its typed Equals or F#
            /// equivalence-relation equality, which treats NaN as equal to itself.
            /// </summary>
            public bool Equals(StructureAnalyzedDataset obj)
            {
                if ((object)this != null)
                {
                    if ((object)obj != null)
                    {
                        if (this._diffed.Equals(obj._diffed))
                        {
                            if (this._unified.Equals(obj._unified))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<ScheduleStructure.abq>>(this._structures, obj._structures))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<ScheduleStructure.abq>>(this._structuresByProject, obj._structuresByProject);
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// Rejects null and non-StructureAnalyzedDataset values with false before handing off
            /// to the typed overload.
            /// </summary>
            public override bool Equals(object obj)
            {
                StructureAnalyzedDataset other = obj as StructureAnalyzedDataset;
                if (other != null)
                {
                    return Equals(other);
                }

                return false;
            }
        }

        /// <summary>
        /// Stage after structure analysis. ReferenceEquality and the lack of any Equals or
        /// GetHashCode override mean two instances are equal only when they are the same object,
        /// even if every field matches.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        [ReferenceEquality]
        public sealed class CustomizedDataset
        {
            /// <summary>
            /// The analyzed stage is kept whole, alongside top-level copies of its diffed, unified
            /// and structuresByProject values.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal StructureAnalyzedDataset _analyzed;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal uu _diffed;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal ut _unified;

            /// <summary>
            /// Per-index Types.adb values, exposed as snapshots and through the internal bda
            /// accessor.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TypedIndexArray<Types.adb> _snapshots;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TypedIndexArray<ScheduleStructure.abq> _structuresByProject;

            /// <summary>
            /// Each index holds its own array of SyntheticEventNode roots, which is why the element
            /// type is an array rather than a single node.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TypedIndexArray<SyntheticEventNode[]> _syntheticEventForests;

            /// <summary>
            /// Per-index Customization.CustomizedDiff values, separate from the uu-level diffs held
            /// in _diffed.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TypedIndexArray<Customization.CustomizedDiff> _diffs;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public StructureAnalyzedDataset analyzed
            {
                get
                {
                    return this._analyzed;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public uu diffed
            {
                get
                {
                    return this._diffed;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public ut unified
            {
                get
                {
                    return this._unified;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public TypedIndexArray<Types.adb> snapshots
            {
                get
                {
                    return this._snapshots;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public TypedIndexArray<ScheduleStructure.abq> structuresByProject
            {
                get
                {
                    return this._structuresByProject;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public TypedIndexArray<SyntheticEventNode[]> syntheticEventForests
            {
                get
                {
                    return this._syntheticEventForests;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public TypedIndexArray<Customization.CustomizedDiff> diffs
            {
                get
                {
                    return this._diffs;
                }
            }

            /// <summary>
            /// Internal shorthand for analyzed and snapshots, returning the same fields as the
            /// public properties.
            /// </summary>
            internal StructureAnalyzedDataset bcx => this._analyzed;
            internal TypedIndexArray<Types.adb> bda => this._snapshots;

            /// <summary>
            /// Stores all seven arguments as given. It does not check that diffed, unified or
            /// structuresByProject match the copies inside analyzed.
            /// </summary>
            public CustomizedDataset(
              StructureAnalyzedDataset analyzed,
              uu diffed,
              ut unified,
              TypedIndexArray<Types.adb> snapshots,
              TypedIndexArray<ScheduleStructure.abq> structuresByProject,
              TypedIndexArray<SyntheticEventNode[]> syntheticEventForests,
              TypedIndexArray<Customization.CustomizedDiff> diffs
            )
            {
                _analyzed = analyzed;
                _diffed = diffed;
                _unified = unified;
                _snapshots = snapshots;
                _structuresByProject = structuresByProject;
                _syntheticEventForests = syntheticEventForests;
                _diffs = diffs;
            }

            public override string ToString()
            {
                // Structured printing descends into the nested analyzed dataset as well, so the
                // diffed and unified data appear more than once in the output.
                return PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<CustomizedDataset,string>,Unit,string,string,CustomizedDataset>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Simulation stage. It holds the customized and analyzed stages, the shared diffed and
        /// unified values, and one Simulation.DiffSimulation per index. Unlike CustomizedDataset it
        /// defines structural equality and hashing.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class SimulatedDataset : global::System.IEquatable<SimulatedDataset>,global::System.Collections.IStructuralEquatable
        {
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal CustomizedDataset _customized;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal StructureAnalyzedDataset _analyzed;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal uu _diffed;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal ut _unified;

            /// <summary>
            /// Simulation results indexed through TypedIndexArray, also reachable internally as
            /// bdi.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TypedIndexArray<Simulation.DiffSimulation> _simulations;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public CustomizedDataset customized
            {
                get
                {
                    return this._customized;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public StructureAnalyzedDataset analyzed
            {
                get
                {
                    return this._analyzed;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public uu diffed
            {
                get
                {
                    return this._diffed;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public ut unified
            {
                get
                {
                    return this._unified;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public TypedIndexArray<Simulation.DiffSimulation> simulations
            {
                get
                {
                    return this._simulations;
                }
            }

            /// <summary>
            /// Internal shorthand returning the same fields as customized and simulations.
            /// </summary>
            internal CustomizedDataset bde => this._customized;
            internal TypedIndexArray<Simulation.DiffSimulation> bdi => this._simulations;

            /// <summary>
            /// Assigns the five arguments directly, with no check that analyzed equals
            /// customized.analyzed or that the shared fields agree.
            /// </summary>
            public SimulatedDataset(
              CustomizedDataset customized,
              StructureAnalyzedDataset analyzed,
              uu diffed,
              ut unified,
              TypedIndexArray<Simulation.DiffSimulation> simulations
            )
            {
                _customized = customized;
                _analyzed = analyzed;
                _diffed = diffed;
                _unified = unified;
                _simulations = simulations;
            }

            public override string ToString()
            {
                return PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SimulatedDataset,string>,Unit,string,string,SimulatedDataset>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Folds simulations, unified, diffed, analyzed and customized in that order. The
            /// customized hash comes from CustomizedDataset's default object hash, so it depends on
            /// which instance is held, not its contents.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    int hash = 0;
                    hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<Simulation.DiffSimulation>>(comp, this._simulations) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._unified.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._diffed.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._analyzed.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    // CustomizedDataset overrides no GetHashCode, so this hashes by object
                    // identity and two value-identical customized stages usually hash differently.
                    hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<CustomizedDataset>(comp, this._customized) + ((hash << 6) + (hash >> 2));
                    return hash;
                }

                return 0;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares customized first, which is a cheap reference check, then analyzed, diffed
            /// and unified, and finally the simulations array. Any mismatch returns false at once.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    SimulatedDataset other = obj as SimulatedDataset;
                    if (other != null)
                    {
                        // CustomizedDataset has reference equality, so this passes only when both
                        // datasets hold the very same CustomizedDataset instance.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<CustomizedDataset>(comp, this._customized, other._customized))
                        {
                            // Recurses into StructureAnalyzedDataset's comparer-aware equality, so
                            // diffed and unified are also compared inside analyzed before the
                            // top-level copies are compared again.
                            if (this._analyzed.Equals((object)other._analyzed, comp))
                            {
                                if (this._diffed.Equals((object)other._diffed, comp))
                                {
                                    if (this._unified.Equals((object)other._unified, comp))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<Simulation.DiffSimulation>>(comp, this._simulations, other._simulations);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// Same field order as the comparer overload, using typed Equals and F#
            /// equivalence-relation equality for the arrays.
            /// </summary>
            public bool Equals(SimulatedDataset obj)
            {
                if ((object)this != null)
                {
                    if ((object)obj != null)
                    {
                        // As in the comparer overload, this succeeds only for the same
                        // CustomizedDataset instance on both sides.
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<CustomizedDataset>(this._customized, obj._customized))
                        {
                            if (this._analyzed.Equals(obj._analyzed))
                            {
                                if (this._diffed.Equals(obj._diffed))
                                {
                                    if (this._unified.Equals(obj._unified))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<Simulation.DiffSimulation>>(this._simulations, obj._simulations);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// Null or values of another type give false. Anything else goes through the typed
            /// overload.
            /// </summary>
            public override bool Equals(object obj)
            {
                SimulatedDataset other = obj as SimulatedDataset;
                if (other != null)
                {
                    return Equals(other);
                }

                return false;
            }
        }

        /// <summary>
        /// Final stage shown here. It holds the simulated, customized and analyzed stages, the
        /// shared diffed and unified values, and a Timeline, with structural equality and hashing
        /// over all six fields.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class PartitionedDataset : global::System.IEquatable<PartitionedDataset>,global::System.Collections.IStructuralEquatable
        {
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal SimulatedDataset _simulated;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal CustomizedDataset _customized;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal StructureAnalyzedDataset _analyzed;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal uu _diffed;

            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal ut _unified;

            /// <summary>
            /// The only field this stage adds. The others repeat objects already reachable through
            /// _simulated.
            /// </summary>
            [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Timeline _timeline;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public SimulatedDataset simulated
            {
                get
                {
                    return this._simulated;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public CustomizedDataset customized
            {
                get
                {
                    return this._customized;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public StructureAnalyzedDataset analyzed
            {
                get
                {
                    return this._analyzed;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public uu diffed
            {
                get
                {
                    return this._diffed;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public ut unified
            {
                get
                {
                    return this._unified;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public Timeline timeline
            {
                get
                {
                    return this._timeline;
                }
            }

            /// <summary>
            /// Internal shorthand for simulated, returning the same field.
            /// </summary>
            internal SimulatedDataset bdj => this._simulated;

            /// <summary>
            /// Stores the six arguments unchanged. It does not check that customized, analyzed,
            /// diffed or unified match the copies inside simulated.
            /// </summary>
            public PartitionedDataset(
              SimulatedDataset simulated,
              CustomizedDataset customized,
              StructureAnalyzedDataset analyzed,
              uu diffed,
              ut unified,
              Timeline timeline
            )
            {
                _simulated = simulated;
                _customized = customized;
                _analyzed = analyzed;
                _diffed = diffed;
                _unified = unified;
                _timeline = timeline;
            }

            public override string ToString()
            {
                return PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<PartitionedDataset,string>,Unit,string,string,PartitionedDataset>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Mixes the six field hashes from timeline back to simulated. Hashing simulated
            /// rehashes its own nested fields, so the same diffed and unified data is hashed
            /// several times per call.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    int hash = 0;
                    // Timeline goes through the F# generic helper rather than a direct call, so it
                    // hashes with the supplied comparer.
                    hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Timeline>(comp, this._timeline) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._unified.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._diffed.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._analyzed.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    // Identity-based, as in SimulatedDataset: a different CustomizedDataset
                    // instance with the same contents changes this hash.
                    hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<CustomizedDataset>(comp, this._customized) + ((hash << 6) + (hash >> 2));
                    hash = -1640531527 + this._simulated.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
                    return hash;
                }

                return 0;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Checks simulated first, then customized by reference, then analyzed, diffed, unified
            /// and timeline, returning false at the first difference.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    PartitionedDataset other = obj as PartitionedDataset;
                    if (other != null)
                    {
                        // SimulatedDataset's equality already compares its own customized,
                        // analyzed, diffed and unified, so the later checks here repeat that work
                        // on the top-level copies.
                        if (this._simulated.Equals((object)other._simulated, comp))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<CustomizedDataset>(comp, this._customized, other._customized))
                            {
                                if (this._analyzed.Equals((object)other._analyzed, comp))
                                {
                                    if (this._diffed.Equals((object)other._diffed, comp))
                                    {
                                        if (this._unified.Equals((object)other._unified, comp))
                                        {
                                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Timeline>(comp, this._timeline, other._timeline);
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// Typed counterpart with the same order, using typed Equals on the records and F#
            /// equivalence-relation equality for CustomizedDataset and Timeline.
            /// </summary>
            public bool Equals(PartitionedDataset obj)
            {
                if ((object)this != null)
                {
                    if ((object)obj != null)
                    {
                        if (this._simulated.Equals(obj._simulated))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<CustomizedDataset>(this._customized, obj._customized))
                            {
                                if (this._analyzed.Equals(obj._analyzed))
                                {
                                    if (this._diffed.Equals(obj._diffed))
                                    {
                                        if (this._unified.Equals(obj._unified))
                                        {
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Timeline>(this._timeline, obj._timeline);
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !((object)obj != null);
            }

            /// <summary>
            /// Returns false for null or non-PartitionedDataset objects and otherwise defers to the
            /// typed overload.
            /// </summary>
            public override bool Equals(object obj)
            {
                PartitionedDataset other = obj as PartitionedDataset;
                if (other != null)
                {
                    return Equals(other);
                }

                return false;
            }
        }
    }
}
