/*
 * Replays a recorded simulation onto a schedule's inputs up to a cutoff, and defines small
 * immutable value types with structural equality, ordering and hashing. playBackSimulation reads
 * the cutoff from the pointer and stores it as the data date. It then walks three lists held by
 * the simulation: duration consumption, start history and finish history. From these it sets
 * remaining durations, actual starts and actual finishes on activities. If the pointer holds a
 * snapshot ordinal, it finally applies each synthetic event up to that ordinal. Each walk stops at
 * the first entry beyond its limit, so later entries are never examined even if they would
 * qualify.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Da
{
    public static partial class Simulation
    {
        /// <summary>
        /// Mutates the activities reached through scheduleInputs, in four passes whose order
        /// matters. The finish pass runs after the consumption pass, so a finished activity's
        /// remaining duration ends at 0 whatever the consumption pass computed. The synthetic
        /// events run last, so they see the replayed activity state. The attribute marks five
        /// separate argument groups, one per parameter, so F# callers see the method curried.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        public static void playBackSimulation
        (Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule, 
        UtilFs.Collections.TypedIndexArray<Types.adb> snapshots,
        UtilFs.Collections.TypedIndexArray<ScheduleStructure.abq> structures,
        Simulation.SimulationPtr ptr,
        Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs)
        {
            // ptr.bmd supplies the recorded lists read below: blt for consumption, bll for start
            // and finish history, bln for synthetic events.
            var simulation = ptr.bmd;
            // Whatever its local name, this value is used as a time: it becomes the data date and
            // is the cutoff each activity pass compares against.
            var projectId = ptr.bmf;
            // The cutoff is stored on the inputs before any activity is touched, so the inputs and
            // the replayed state share one data date.
            scheduleInputs.dataDate = projectId;
            var durationConsumption = simulation.blt;
            int ix = 0;
            // ix advances only when an entry is processed, and loop turns false at the first entry
            // not before the cutoff. The scan therefore ends there, and the entries after it are
            // ignored.
            bool loop = true;
            while (ix < durationConsumption.Length && loop)
            {
                var item = durationConsumption[ix];
                var from = item.bli;
                // Strict comparison: an entry that begins exactly at the cutoff consumed no time
                // before it, so it is skipped and the scan ends.
                if (from < projectId)
                {
                    var actIds = item.blk;
                    for (int index = 0; index < actIds.Length; ++index)
                    {
                        var actId = actIds[index];
                        // The activity is found by raw index actId into byw, and its calendar by
                        // the activity's bun into bza.
                        var act = scheduleInputs.byw.rawArrayUnsafe[actId];
                        var cal = scheduleInputs.bza.rawArrayUnsafe[act.bun];
                        var from0 = item.bli;
                        var to = item.blj;
                        // Clamps the interval's end to the cutoff, so only time before it counts.
                        // Example: with a cutoff of 100, an entry from 80 to 120 is measured as 80
                        // to 100, while an entry from 80 to 90 keeps 90.
                        var to0 = to < projectId ? to : projectId;
                        // Consumed duration is measured in the activity's own calendar: both ends
                        // are converted with ToWorkingTime and subtracted.
                        var actualDur = cal.ToWorkingTime(to0) - cal.ToWorkingTime(from0);
                        // The remaining duration is assigned, not accumulated. If one activity
                        // appears in several qualifying entries, the last entry processed decides
                        // its value.
                        act.remainingDuration = act.bur - actualDur;
                    }
                    ix++;
                }
                else
                    loop = false;
            }
            // The start and finish history are replayed separately, and both use <=. An event
            // exactly at the cutoff therefore counts as having happened, unlike the strict test on
            // consumption entries.
            var actHistory = simulation.bll;
            var activitiesArray = scheduleInputs.byw;
            ix = 0;
            loop = true;
            while (ix < actHistory.bmk.Length && loop)
            {
                var item = actHistory.bmk[ix];
                // The scan stops at the first start record after the cutoff. Records before it set
                // actualStart in list order, so a later record for the same activity overwrites an
                // earlier one.
                if (item.adh <= projectId)
                {
                    var activityId = item.adg;
                    var act = activitiesArray.rawArrayUnsafe[activityId];
                    act.actualStart = item.adh;
                    ix++;
                }
                else
                    loop = false;
            }
            ix = 0;
            loop = true;
            while (ix < actHistory.bml.Length && loop)
            {
                var item = actHistory.bml[ix];
                // Finish records use the same cutoff rule: records up to and including the cutoff
                // are applied, and the first one after it ends the scan.
                if (item.adj <= projectId)
                {
                    var activityId = item.adi;
                    var act = activitiesArray.rawArrayUnsafe[activityId];
                    // When bus still holds the Int32.MaxValue sentinel, the finish time is also
                    // written as actualStart. Playback then never leaves such an activity finished
                    // without a start value.
                    if (act.bus == Int32.MaxValue)
                        act.actualStart = item.adj;
                    act.actualFinish = item.adj;
                    // Zero remaining overrides any value the consumption pass set, which is why
                    // that pass runs first.
                    act.remainingDuration = 0;
                    ix++;
                }
                else
                    loop = false;
            }

            // When bme holds no snapshot ordinal, playback ends after the activity updates and no
            // synthetic events are applied.
            if (!ptr.bme.IsSome)
                return;
            int snapShotPtrId = ptr.bme.Value;
            var events = simulation.bln;
            ix = 0;
            loop = true;
            // Events are pairs of an ordinal and an event. They are applied in list order while
            // the ordinal is at most the snapshot ordinal. Example: snapshot ordinal 4 with
            // ordinals 1, 3, 4, 6 applies three events and stops at 6.
            while (ix < events.Length && loop)
            {
                var pair = events[ix];
                // Item1 is cast to int before the comparison with the snapshot ordinal.
                var ord = (int)pair.Item1;
                if (ord <= snapShotPtrId)
                {
                    var evt = pair.Item2;
                    // applySyntheticEvent is the only use of unifiedSchedule, snapshots and
                    // structures in this method. It receives the scheduleInputs updated by the
                    // passes above.
                    applySyntheticEvent
                    (unifiedSchedule, snapshots, structures, scheduleInputs, evt);
                    ix++;
                }
                else
                    loop = false;
            }

        }


        /// <summary>
        /// Immutable pair of a sample number and a SampleDriver, compared field by field. Ordering
        /// uses sample first, then driver by its integer value. Example: (2, driver 1) sorts before
        /// (3, driver 0), and (2, driver 0) sorts before (2, driver 1). Equality requires both
        /// fields to match.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        [Struct]
        internal struct SampleRecord : IEquatable<SampleRecord>, IStructuralEquatable, IComparable<SampleRecord>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int sampleValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal int sample
            {
                get
                {
                    return this.sampleValue;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Simulation.SampleDriver driverValue;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal Simulation.SampleDriver driver
            {
                get
                {
                    return this.driverValue;
                }
            }

            internal SampleRecord(int sample, Simulation.SampleDriver driver)
            {
                this.sampleValue = sample;
                this.driverValue = driver;
            }

            /// <summary>
            /// Formats through F# printf with %+A, which prints the structured record layout.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SampleRecord, string>>(new PrintfFormat<FSharpFunc<SampleRecord, string>, Unit, string, string, SampleRecord>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Uses explicit less-than and greater-than tests rather than subtraction, so values
            /// near the int limits still order correctly and the result is always -1, 0 or 1.
            /// </summary>
            public int CompareTo(SampleRecord obj)
            {
                int num2 = this.sampleValue;
                int num3 = obj.sampleValue;
                int num5 = num2 < num3 ? -1 : ((num2 > num3) ? 1 : 0);
                if (num5 != 0)
                {
                    return num5;
                }
                Simulation.SampleDriver sampleDriver = this.driverValue;
                Simulation.SampleDriver sampleDriver2 = obj.driverValue;
                if ((int)sampleDriver < (int)sampleDriver2)
                {
                    return -1;
                }
                if ((int)sampleDriver > (int)sampleDriver2)
                {
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Unboxes obj directly, so a null or a value of another type throws instead of
            /// returning an ordering.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((SampleRecord)obj);
            }

            /// <summary>
            /// Gives the same ordering as the typed CompareTo. Both fields are compared as plain
            /// integers, so comp is not consulted.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                SampleRecord obj2 = (SampleRecord)obj;
                int num2 = this.sampleValue;
                int num3 = obj2.sampleValue;
                int num5 = num2 < num3 ? -1 : ((num2 > num3) ? 1 : 0);
                if (num5 != 0)
                {
                    return num5;
                }
                Simulation.SampleDriver sampleDriver = this.driverValue;
                Simulation.SampleDriver sampleDriver2 = obj2.driverValue;
                if ((int)sampleDriver < (int)sampleDriver2)
                {
                    return -1;
                }
                if ((int)sampleDriver > (int)sampleDriver2)
                {
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Mixes driver first and sample second into an accumulator that starts at 0. Each step
            /// adds a fixed constant, the field value, and the accumulator shifted left by 6 and
            /// right by 2. Example: driver 0 leaves the constant itself after the first step.
            /// Arithmetic is unchecked, so overflow wraps. Records that are Equal mix the same
            /// values and hash alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int rngval = 0;
                int num = (int)this.driverValue;
                rngval = -1640531527 + (num + ((rngval << 6) + (rngval >> 2)));
                int num2 = this.sampleValue;
                rngval = -1640531527 + (num2 + ((rngval << 6) + (rngval >> 2)));
                return rngval;
            }

            public override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or any other type. Otherwise it compares both fields
            /// directly, with the same result as the typed Equals.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                bool result;
                if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<SampleRecord>(obj))
                {
                    result = false;
                }
                else
                {
                    SampleRecord sampleRecord = (SampleRecord)obj;
                    result = (this.sampleValue == sampleRecord.sampleValue && this.driverValue == sampleRecord.driverValue);
                }
                return result;
            }

            public bool Equals(SampleRecord obj)
            {
                return this.sampleValue == obj.sampleValue && this.driverValue == obj.driverValue;
            }

            public override bool Equals(object obj)
            {
                bool result;
                if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<SampleRecord>(obj))
                {
                    result = false;
                }
                else
                {
                    result = this.Equals((SampleRecord)obj);
                }
                return result;
            }
        }

        /// <summary>
        /// Wraps an index lookup as an FSharpFunc, so it can be passed as an int-to-int function.
        /// Invoke returns structure.bom at the given activity's index.
        /// </summary>
        [Serializable]
        internal sealed class StartOrdinalLookup : FSharpFunc<int, int>
        {
            public ScheduleStructure.abq structure;

            [DebuggerNonUserCode]
            internal StartOrdinalLookup(ScheduleStructure.abq structure)
            {
                this.structure = structure;
            }

            public override int Invoke(int actId)
            {
                return this.structure.bom.rawArrayUnsafe[actId];
            }
        }

        /// <summary>
        /// Predicate closure holding an ordinal table and one activity's ordinal. Invoke is true
        /// only when the given activity's ordinal is strictly greater. Example: ordinals[7] = 5
        /// with actOrdinal 5 gives false; with actOrdinal 4 it gives true.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StartsAfterOrdinal
        {
            public UtilFs.Collections.TypedIndexArray<int> ordinals;

            public int actOrdinal;

            public StartsAfterOrdinal(UtilFs.Collections.TypedIndexArray<int> ordinals, int actOrdinal)
            {
                this.ordinals = ordinals;
                this.actOrdinal = actOrdinal;
            }

            internal bool Invoke(int actId)
            {
                return this.ordinals.rawArrayUnsafe[actId] > this.actOrdinal;
            }
        }

        /// <summary>
        /// Reads structure.bom at the activity's index, exactly as StartOrdinalLookup does, and
        /// exposes it as an int-to-int FSharpFunc.
        /// </summary>
        [Serializable]
        internal sealed class FinishOrdinalLookup : FSharpFunc<int, int>
        {
            public ScheduleStructure.abq structure;

            [DebuggerNonUserCode]
            internal FinishOrdinalLookup(ScheduleStructure.abq structure)
            {
                this.structure = structure;
            }

            public override int Invoke(int actId)
            {
                return this.structure.bom.rawArrayUnsafe[actId];
            }
        }

        /// <summary>
        /// Applies the same strict greater-than test as StartsAfterOrdinal, over whichever ordinal
        /// table and activity ordinal it is built with.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class FinishesAfterOrdinal
        {
            public UtilFs.Collections.TypedIndexArray<int> ordinals;

            public int actOrdinal;

            public FinishesAfterOrdinal(UtilFs.Collections.TypedIndexArray<int> ordinals, int actOrdinal)
            {
                this.ordinals = ordinals;
                this.actOrdinal = actOrdinal;
            }

            internal bool Invoke(int actId)
            {
                return this.ordinals.rawArrayUnsafe[actId] > this.actOrdinal;
            }
        }

        /// <summary>
        /// Three-case union held as an integer tag: Critical = 0, NearCritical = 1, NonCritical =
        /// 2. Ordering, equality and hashing all use the tag alone, so Critical sorts first and
        /// NonCritical last. default(Criticality) has tag 0 and therefore equals Critical.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
        [Struct]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public struct Criticality : IEquatable<Criticality>, IStructuralEquatable, IComparable<Criticality>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Simulation.Criticality Critical
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get
                {
                    // Each case getter builds a new value. The second constructor argument only
                    // selects an overload and is discarded.
                    return new Simulation.Criticality(0, false);
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsCritical
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._tag == 0;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Simulation.Criticality NearCritical
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
                get
                {
                    return new Simulation.Criticality(1, (byte)0);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsNearCritical
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._tag == 1;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Simulation.Criticality NonCritical
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
                get
                {
                    return new Simulation.Criticality(2, (sbyte)0);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsNonCritical
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._tag == 2;
                }
            }

            /// <summary>
            /// The three constructors differ only in the type of the ignored second parameter. Each
            /// one just stores the tag.
            /// </summary>
            [DebuggerNonUserCode]
            internal Criticality(int _tag, bool _unused)
            {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal Criticality(int _tag, byte _unused)
            {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal Criticality(int _tag, sbyte _unused)
            {
                this._tag = _tag;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._tag;
                }
            }

            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                // Backs the DebuggerDisplay attribute on the struct, formatting the value through
                // F# printf.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Simulation.Criticality, string>>(new PrintfFormat<FSharpFunc<Simulation.Criticality, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Simulation.Criticality, string>>(new PrintfFormat<FSharpFunc<Simulation.Criticality, string>, Unit, string, string, Simulation.Criticality>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Returns the raw tag difference rather than -1, 0 or 1. Critical against NonCritical
            /// gives -2, so callers should test only the sign. Tags lie in 0..2, so the difference
            /// cannot overflow.
            /// </summary>
            public int CompareTo(Simulation.Criticality obj)
            {
                int tag = this._tag;
                int tag2 = obj._tag;
                if (tag == tag2)
                {
                    return 0;
                }
                return tag - tag2;
            }

            public int CompareTo(object obj)
            {
                Simulation.Criticality criticality = (Simulation.Criticality)obj;
                return this.CompareTo(criticality);
            }

            /// <summary>
            /// Unboxes obj, so a null or another type throws. The ordering is then the same tag
            /// difference as the typed overload, and comp is not used.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Simulation.Criticality criticality = (Simulation.Criticality)obj;
                int tag = this._tag;
                int tag2 = criticality._tag;
                if (tag == tag2)
                {
                    return 0;
                }
                return tag - tag2;
            }

            /// <summary>
            /// The hash is the tag itself, 0, 1 or 2, so equal cases always hash alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return this._tag;
            }

            public override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or any other type. Otherwise two values are equal exactly
            /// when their tags match.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                bool result;
                if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Simulation.Criticality>(obj))
                {
                    result = false;
                }
                else
                {
                    Simulation.Criticality criticality = (Simulation.Criticality)obj;
                    result = (this._tag == criticality._tag);
                }
                return result;
            }

            public bool Equals(Simulation.Criticality obj)
            {
                return this._tag == obj._tag;
            }

            public override bool Equals(object obj)
            {
                bool result;
                if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Simulation.Criticality>(obj))
                {
                    result = false;
                }
                else
                {
                    result = this.Equals((Simulation.Criticality)obj);
                }
                return result;
            }
        }

        /// <summary>
        /// Immutable value pairing an activity id with a new start, a postponement flag and a
        /// criticality. Ordering goes by activityId, then newStart, then isPostponement with false
        /// before true, then criticality. Equality compares all four fields.
        /// </summary>
        [Serializable]
        [Struct]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public struct StartJump : IEquatable<StartJump>, IStructuralEquatable, IComparable<StartJump>, IComparable, IStructuralComparable
        {
            internal readonly int activityId;

            internal readonly int newStart;

            internal readonly bool isPostponement;

            internal readonly Simulation.Criticality criticality;

            public int CompareTo(Simulation.StartJump obj)
            {
                // genericComparer is passed only to the criticality comparison, which orders by
                // tag without consulting it.
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                int num2 = this.activityId;
                int num3 = obj.activityId;
                int num5 = num2 < num3 ? -1 : ((num2 > num3) ? 1 : 0);
                if (num5 != 0)
                {
                    return num5;
                }
                num3 = this.newStart;
                int num6 = obj.newStart;
                int num8 = num3 < num6 ? -1 : ((num3 > num6) ? 1 : 0);
                if (num8 != 0)
                {
                    return num8;
                }
                bool other = this.isPostponement;
                bool other2 = obj.isPostponement;
                // Booleans become 0 or 1, so a jump without the postponement flag orders before an
                // otherwise equal one with it.
                int num10 = (other ? 1 : 0) < (other2 ? 1 : 0) ? -1 : (((other ? 1 : 0) > (other2 ? 1 : 0)) ? 1 : 0);
                if (num10 != 0)
                {
                    return num10;
                }
                Simulation.Criticality criticality = this.criticality;
                Simulation.Criticality obj2 = obj.criticality;
                // Criticality breaks the last tie by tag. Here the result can be -2 or 2, not only
                // -1, 0 or 1.
                return criticality.CompareTo((object)obj2, genericComparer);
            }

            public int CompareTo(object obj)
            {
                return this.CompareTo((Simulation.StartJump)obj);
            }

            /// <summary>
            /// Unboxes obj, so a null or another type throws. It then follows the same four-step
            /// order as the typed CompareTo and forwards comp to the criticality step.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Simulation.StartJump startJump = (Simulation.StartJump)obj;
                int num2 = this.activityId;
                int num3 = startJump.activityId;
                int num5 = num2 < num3 ? -1 : ((num2 > num3) ? 1 : 0);
                if (num5 != 0)
                {
                    return num5;
                }
                num3 = this.newStart;
                int num6 = startJump.newStart;
                int num8 = num3 < num6 ? -1 : ((num3 > num6) ? 1 : 0);
                if (num8 != 0)
                {
                    return num8;
                }
                bool other = this.isPostponement;
                bool other2 = startJump.isPostponement;
                int num10 = (other ? 1 : 0) < (other2 ? 1 : 0) ? -1 : (((other ? 1 : 0) > (other2 ? 1 : 0)) ? 1 : 0);
                if (num10 != 0)
                {
                    return num10;
                }
                Simulation.Criticality criticality = this.criticality;
                Simulation.Criticality obj2 = startJump.criticality;
                return criticality.CompareTo((object)obj2, comp);
            }

            /// <summary>
            /// Mixes the fields in the reverse of the comparison order: criticality by its tag, the
            /// flag as 0 or 1, newStart, and activityId last. It uses the same shift-and-add step
            /// as SampleRecord. Every compared field is mixed in, so jumps that are Equal hash
            /// alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int rngval = 0;
                Simulation.Criticality criticality = this.criticality;
                rngval = -1640531527 + (criticality.GetHashCode(comp) + ((rngval << 6) + (rngval >> 2)));
                rngval = -1640531527 + ((this.isPostponement ? 1 : 0) + ((rngval << 6) + (rngval >> 2)));
                int num = this.newStart;
                rngval = -1640531527 + (num + ((rngval << 6) + (rngval >> 2)));
                int num2 = this.activityId;
                rngval = -1640531527 + (num2 + ((rngval << 6) + (rngval >> 2)));
                return rngval;
            }

            public override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or any other type. Otherwise all four fields must match, and
            /// comp is forwarded only to the criticality check.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                bool result;
                if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Simulation.StartJump>(obj))
                {
                    result = false;
                }
                else
                {
                    Simulation.StartJump startJump = (Simulation.StartJump)obj;
                    result = (this.activityId == startJump.activityId && this.newStart == startJump.newStart && this.isPostponement == startJump.isPostponement && this.criticality.Equals((object)startJump.criticality, comp));
                }
                return result;
            }

            /// <summary>
            /// Stores the four values as given, with no check on ids or times.
            /// </summary>
            public StartJump(int activityId, int newStart, bool isPostponement, Simulation.Criticality criticality)
            {
                this.activityId = activityId;
                this.newStart = newStart;
                this.isPostponement = isPostponement;
                this.criticality = criticality;
            }

            public int ActivityId
            {
                get
                {
                    return this.activityId;
                }
            }

            public int NewStart
            {
                get
                {
                    return this.newStart;
                }
            }

            public bool IsPostponement
            {
                get
                {
                    return this.isPostponement;
                }
            }

            public Simulation.Criticality Criticality
            {
                get
                {
                    return this.criticality;
                }
            }

            /// <summary>
            /// Typed equality matches the object overload: activity, new start, flag and
            /// criticality tag must all match.
            /// </summary>
            public bool Equals(Simulation.StartJump obj)
            {
                return this.activityId == obj.activityId && this.newStart == obj.newStart && this.isPostponement == obj.isPostponement && this.criticality.Equals(obj.criticality);
            }

            public override bool Equals(object obj)
            {
                bool result;
                if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<Simulation.StartJump>(obj))
                {
                    result = false;
                }
                else
                {
                    result = this.Equals((Simulation.StartJump)obj);
                }
                return result;
            }
        }

        [Serializable]
        [Struct]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public partial struct FinishJump : IEquatable<FinishJump>, IStructuralEquatable, IComparable<FinishJump>, IComparable, IStructuralComparable
        {
            internal readonly int activityId;

            internal readonly int newFinish;

            internal readonly bool isPostponement;

            internal readonly Simulation.Criticality criticality;

            /// <summary>
            /// Orders FinishJump values like StartJump, with newFinish in place of newStart:
            /// activityId, newFinish, postponement flag with false first, then criticality by tag.
            /// </summary>
            public int CompareTo(Simulation.FinishJump obj)
            {
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                int num2 = this.activityId;
                int num3 = obj.activityId;
                int num5 = num2 < num3 ? -1 : ((num2 > num3) ? 1 : 0);
                if (num5 != 0)
                {
                    return num5;
                }
                num3 = this.newFinish;
                int num6 = obj.newFinish;
                int num8 = num3 < num6 ? -1 : ((num3 > num6) ? 1 : 0);
                if (num8 != 0)
                {
                    return num8;
                }
                bool other = this.isPostponement;
                bool other2 = obj.isPostponement;
                int num10 = (other ? 1 : 0) < (other2 ? 1 : 0) ? -1 : (((other ? 1 : 0) > (other2 ? 1 : 0)) ? 1 : 0);
                if (num10 != 0)
                {
                    return num10;
                }
                Simulation.Criticality criticality = this.criticality;
                Simulation.Criticality obj2 = obj.criticality;
                return criticality.CompareTo((object)obj2, genericComparer);
            }

            public int CompareTo(object obj)
            {
                return this.CompareTo((Simulation.FinishJump)obj);
            }

            /// <summary>
            /// Unboxes obj, so a null or another type throws. It then uses the same comparison
            /// chain, forwarding comp to the criticality step.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Simulation.FinishJump finishJump = (Simulation.FinishJump)obj;
                int num2 = this.activityId;
                int num3 = finishJump.activityId;
                int num5 = num2 < num3 ? -1 : ((num2 > num3) ? 1 : 0);
                if (num5 != 0)
                {
                    return num5;
                }
                num3 = this.newFinish;
                int num6 = finishJump.newFinish;
                int num8 = num3 < num6 ? -1 : ((num3 > num6) ? 1 : 0);
                if (num8 != 0)
                {
                    return num8;
                }
                bool other = this.isPostponement;
                bool other2 = finishJump.isPostponement;
                int num10 = (other ? 1 : 0) < (other2 ? 1 : 0) ? -1 : (((other ? 1 : 0) > (other2 ? 1 : 0)) ? 1 : 0);
                if (num10 != 0)
                {
                    return num10;
                }
                Simulation.Criticality criticality = this.criticality;
                Simulation.Criticality obj2 = finishJump.criticality;
                return criticality.CompareTo((object)obj2, comp);
            }

            /// <summary>
            /// Mixes criticality, flag, newFinish and activityId in that order with the same
            /// shift-and-add step. Arithmetic is unchecked, so overflow wraps.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int rngval = 0;
                Simulation.Criticality criticality = this.criticality;
                rngval = -1640531527 + (criticality.GetHashCode(comp) + ((rngval << 6) + (rngval >> 2)));
                rngval = -1640531527 + ((this.isPostponement ? 1 : 0) + ((rngval << 6) + (rngval >> 2)));
                int num = this.newFinish;
                rngval = -1640531527 + (num + ((rngval << 6) + (rngval >> 2)));
                int num2 = this.activityId;
                rngval = -1640531527 + (num2 + ((rngval << 6) + (rngval >> 2)));
                return rngval;
            }

            /// <summary>
            /// Delegates to the comparer-taking overload with F#'s generic equality comparer. The
            /// value itself comes only from the four fields.
            /// </summary>
            public override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
        }
    }
}
