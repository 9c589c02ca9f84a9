/*
 * Holds the diff-simulation result record and the simulation parameters record, plus small F#
 * function objects that filter, compare and merge simulation events and derive per-activity values
 * from schedule inputs. The event-equality objects test event details by tag. For array-valued
 * details they load the first event's array into a dictionary keyed by activity id, then check
 * that every entry of the second array finds a matching entry there. Each such object keeps its
 * dictionaries as fields and clears them at the start of each comparison, so consecutive calls on
 * one instance share that storage. MergeEventGroup collapses a group of events into one event
 * carrying a new index, and RemainingLagByActivity and aaj map activity ids and forward-pass
 * output to integer results.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Simulation
    {
        public sealed partial class DiffSimulation
        {
            /// <summary>
            /// The sequence number in CompilationMapping gives this member's position among the F#
            /// record fields; F# reflection and %A printing use that order, so renumbering changes
            /// both.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public UtilFs.Collections.TypedIndexArray<SimulationEvent> events { get { return this.blm; } }

            /// <summary>
            /// Pairs of an int with a SyntheticEvent, returned exactly as passed to the
            /// constructor.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public (int, SyntheticEvent)[] scheduleEditEvents { get { return this.bln; } }

            /// <summary>
            /// How many ScheduleEdit events (forecast duration changes) the remaining-duration
            /// updates slot recorded. The timeline gives them a group node of their own when there
            /// are two or more, and reserves its node ids by this count.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public int numRemDurationUpdates { get { return this.blo; } }

            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public UtilFs.Collections.TypedIndexArray<int> initialRemLags { get { return this.blp; } }

            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public int initialTargetFinish { get { return this.blq; } }

            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public int maxProjectFinish { get { return this.blr; } }

            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
            public int maxActivityFloat { get { return this.bls; } }

            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
            public DurationConsumptionInterval[] consumptionIntervals { get { return this.blt; } }

            /// <summary>
            /// Stores all nine arguments unchanged and checks none of them. Null arrays, negative
            /// counts or a count that disagrees with scheduleEditEvents are kept as given. diff
            /// goes into bll, which none of the properties in this class return.
            /// </summary>
            public DiffSimulation(Customization.CustomizedDiff diff, UtilFs.Collections.TypedIndexArray<SimulationEvent> events, (int, SyntheticEvent)[] scheduleEditEvents, int numRemDurationUpdates, UtilFs.Collections.TypedIndexArray<int> initialRemLags, int initialTargetFinish, int maxProjectFinish, int maxActivityFloat, DurationConsumptionInterval[] consumptionIntervals)
            {
                this.bll = diff;
                this.blm = events;
                this.bln = scheduleEditEvents;
                this.blo = numRemDurationUpdates;
                this.blp = initialRemLags;
                this.blq = initialTargetFinish;
                this.blr = maxProjectFinish;
                this.bls = maxActivityFloat;
                this.blt = consumptionIntervals;
            }

            public override string ToString()
            {
                // Uses F# structured formatting with %+A, which prints field names together with
                // their values.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<DiffSimulation,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<DiffSimulation,string>,Microsoft.FSharp.Core.Unit,string,string,DiffSimulation>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Immutable record pairing a backward-pass target with nearCriticalMax. Equality, hashing
        /// and ordering are structural over both fields, so two instances built from equal values
        /// behave as equal keys in dictionaries and sorted collections.
        /// </summary>
        [Serializable]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class SimulationParameters : IEquatable<SimulationParameters>, System.Collections.IStructuralEquatable, IComparable<SimulationParameters>, IComparable, System.Collections.IStructuralComparable
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly SchedulingEngine.BackwardPassTarget _target;

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _nearCriticalMax;

            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public SchedulingEngine.BackwardPassTarget target { get { return this._target; } }

            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public int nearCriticalMax { get { return this._nearCriticalMax; } }

            /// <summary>
            /// Internal aliases that return the same two fields as target and nearCriticalMax.
            /// </summary>
            internal SchedulingEngine.BackwardPassTarget blu => this._target;
            internal int blv => this._nearCriticalMax;

            public SimulationParameters(SchedulingEngine.BackwardPassTarget target, int nearCriticalMax)
            {
                this._target = target;
                this._nearCriticalMax = nearCriticalMax;
            }

            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<SimulationParameters,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<SimulationParameters,string>,Microsoft.FSharp.Core.Unit,string,string,SimulationParameters>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by target first, using F# generic comparison, and falls back to
            /// nearCriticalMax only when the targets tie. Example: with equal targets, 3 against 5
            /// gives -1. A null argument gives 1, so a non-null instance sorts after null.
            /// </summary>
            public int CompareTo(SimulationParameters obj) {
                if (this != null) {
                    if (obj != null) {
                        int c = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer.Compare(this._target, obj._target);
                        if (c < 0) {
                            return c;
                        } else {
                            if (c > 0) {
                                return c;
                            } else {
                                int i = this._nearCriticalMax;
                                int j = obj._nearCriticalMax;
                                if (i < j) {
                                    return -1;
                                } else {
                                    return i > j ? 1 : 0;
                                }
                            }
                        }
                    } else {
                        return 1;
                    }
                } else {
                    if (obj != null) {
                        return -1;
                    } else {
                        return 0;
                    }
                }
            }

            /// <summary>
            /// The cast throws InvalidCastException when obj is some other type. A null obj casts
            /// to null and then compares as 1.
            /// </summary>
            public int CompareTo(object obj) {
                return this.CompareTo((SimulationParameters)obj);
            }

            /// <summary>
            /// Same ordering as the typed overload, except that target is compared through the
            /// supplied comparer. nearCriticalMax is still compared as a plain int.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp) {
                SimulationParameters other = (SimulationParameters)obj;
                if (this != null) {
                    if (other != null) {
                        int c = this._target.CompareTo((object)other._target, comp);
                        if (c < 0) {
                            return c;
                        } else {
                            if (c > 0) {
                                return c;
                            } else {
                                int i = this._nearCriticalMax;
                                int j = other._nearCriticalMax;
                                if (i < j) {
                                    return -1;
                                } else {
                                    return i > j ? 1 : 0;
                                }
                            }
                        }
                    } else {
                        return 1;
                    }
                } else {
                    if (other != null) {
                        return -1;
                    } else {
                        return 0;
                    }
                }
            }

            /// <summary>
            /// Starts from 0 and mixes nearCriticalMax and then the target's hash. Each step adds
            /// the value to shifted copies of the running total and then adds a fixed constant.
            /// Because both steps read the same fields that Equals compares, equal records get
            /// equal hashes. Swapping the two steps would change every hash value.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp) {
                if (this != null) {
                    int num = 0;
                    num = -1640531527 + (this._nearCriticalMax + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (this._target.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    return num;
                } else {
                    return 0;
                }
            }

            /// <summary>
            /// Routes through the F# generic equality comparer so that this hash agrees with
            /// Equals(object).
            /// </summary>
            public sealed override int GetHashCode() {
                return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or for any object that is not a SimulationParameters.
            /// Otherwise the target is compared with the supplied comparer and nearCriticalMax with
            /// ==.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
                if (this != null) {
                    SimulationParameters other = (obj as SimulationParameters);
                    if (other == null) {
                        return false;
                    } else {
                        if (this._target.Equals((object)other._target, comp)) {
                            return this._nearCriticalMax == other._nearCriticalMax;
                        } else {
                            return false;
                        }
                    }
                } else {
                    return (obj == null);
                }
            }

            /// <summary>
            /// A null argument gives false. The target is compared with its own Equals overload
            /// rather than through a comparer.
            /// </summary>
            public bool Equals(SimulationParameters obj) {
                if (this != null) {
                    if (obj != null) {
                        if (this._target.Equals(obj._target)) {
                            return this._nearCriticalMax == obj._nearCriticalMax;
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return (obj == null);
                }
            }

            /// <summary>
            /// Returns false for null or a different type before delegating to the typed Equals.
            /// </summary>
            public sealed override bool Equals(object obj) {
                SimulationParameters other = (obj as SimulationParameters);
                if (other != null) {
                    return this.Equals(other);
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true for every event whose detail is not tag 4, the ScheduleEdit case
        /// (SimulationEventsEqual casts tag 4 to ScheduleEdit). It can therefore strip
        /// schedule-edit events from a sequence. The class holds no state, so one shared Instance
        /// serves all callers.
        /// </summary>
        [Serializable]
        internal sealed class NotScheduleEditPredicate : Microsoft.FSharp.Core.FSharpFunc<SimulationEvent, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal NotScheduleEditPredicate() {}
            public override bool Invoke(SimulationEvent evt) {
                return !(evt.blh.Tag == 4);
            }

            internal static readonly NotScheduleEditPredicate Instance = new NotScheduleEditPredicate();
        }

        /// <summary>
        /// Predicate over the second event's start jumps. It looks each jump up by activity id in
        /// the dictionary built from the first event's jumps.
        /// </summary>
        [Serializable]
        internal sealed class StartJumpMatches : Microsoft.FSharp.Core.FSharpFunc<StartJump, bool>
        {
            public Dictionary<int, (int, bool, Criticality)> jumps1ByActId;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal StartJumpMatches(Dictionary<int, (int, bool, Criticality)> jumps1ByActId) {
                this.jumps1ByActId = jumps1ByActId;
            }
            /// <summary>
            /// An activity id missing from the dictionary means no match. Example: the first event
            /// holds {7: (12, true, c)}, so a jump for activity 7 with newStart 12, isPostponement
            /// true and criticality c matches. The same jump with newStart 13 does not, and a jump
            /// for activity 8 does not either.
            /// </summary>
            public override bool Invoke(StartJump jump2) {
                FSharpValueOption<(int, bool, Criticality)> found;
                int activityId = jump2.activityId;
                found = UtilFs.General.tryGet<int, (int, bool, Criticality)>(this.jumps1ByActId, activityId);
                if (found.Tag == 0) {
                    return false;
                } else {
                    int newStart;
                    bool isPostponement;
                    Criticality criticality;
                    (int, bool, Criticality) entry = found.Item;
                    newStart = entry.Item1;
                    entry = found.Item;
                    isPostponement = entry.Item2;
                    entry = found.Item;
                    criticality = entry.Item3;
                    // Both scalar fields must match before criticality is compared with F#
                    // structural equality.
                    if (jump2.newStart == newStart&&jump2.isPostponement == isPostponement) {
                        return jump2.criticality.Equals(criticality, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                    } else {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup-and-compare test as StartJumpMatches, with newFinish in place of newStart.
        /// </summary>
        [Serializable]
        internal sealed class FinishJumpMatches : Microsoft.FSharp.Core.FSharpFunc<FinishJump, bool>
        {
            public Dictionary<int, (int, bool, Criticality)> jumps1ByActId;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal FinishJumpMatches(Dictionary<int, (int, bool, Criticality)> jumps1ByActId) {
                this.jumps1ByActId = jumps1ByActId;
            }
            public override bool Invoke(FinishJump jump2) {
                FSharpValueOption<(int, bool, Criticality)> found;
                int activityId = jump2.activityId;
                found = UtilFs.General.tryGet<int, (int, bool, Criticality)>(this.jumps1ByActId, activityId);
                if (found.Tag == 0) {
                    return false;
                } else {
                    int newFinish;
                    bool isPostponement;
                    Criticality criticality;
                    (int, bool, Criticality) entry = found.Item;
                    newFinish = entry.Item1;
                    entry = found.Item;
                    isPostponement = entry.Item2;
                    entry = found.Item;
                    criticality = entry.Item3;
                    if (jump2.newFinish == newFinish&&jump2.isPostponement == isPostponement) {
                        return jump2.criticality.Equals(criticality, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                    } else {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Predicate over the second event's early actuals. Tuple positions are (forecast,
        /// workingTimeDelta, isStart, forcedStart, criticality), as packed by
        /// SimulationEventsEqual. The fields below are read out of order but by position, so that
        /// layout must stay in step with the Add call.
        /// </summary>
        [Serializable]
        internal sealed class EarlyActualMatches : Microsoft.FSharp.Core.FSharpFunc<EarlyActual, bool>
        {
            public Dictionary<int, (int, int, bool, bool, Criticality)> actuals1ByActId;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal EarlyActualMatches(Dictionary<int, (int, int, bool, bool, Criticality)> actuals1ByActId) {
                this.actuals1ByActId = actuals1ByActId;
            }
            public override bool Invoke(EarlyActual actual2) {
                FSharpValueOption<(int, int, bool, bool, Criticality)> found;
                int activityId = actual2.activityId;
                found = UtilFs.General.tryGet<int, (int, int, bool, bool, Criticality)>(this.actuals1ByActId, activityId);
                if (found.Tag == 0) {
                    return false;
                } else {
                    int forecast;
                    bool isStart;
                    int workingTimeDelta;
                    bool forcedStart;
                    Criticality criticality;
                    (int, int, bool, bool, Criticality) entry = found.Item;
                    workingTimeDelta = entry.Item2;
                    entry = found.Item;
                    isStart = entry.Item3;
                    entry = found.Item;
                    forecast = entry.Item1;
                    entry = found.Item;
                    forcedStart = entry.Item4;
                    entry = found.Item;
                    criticality = entry.Item5;
                    // All four scalars must be equal before the criticality check runs. Any single
                    // difference rejects the actual.
                    if (actual2.forecast == forecast&&actual2.workingTimeDelta == workingTimeDelta&&actual2.isStart == isStart&&actual2.forcedStart == forcedStart) {
                        return actual2.criticality.Equals(criticality, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                    } else {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts an interval when its activity id is present in the first event's dictionary with
        /// the same status and a structurally equal criticality.
        /// </summary>
        [Serializable]
        internal sealed class ActivityIntervalMatches : Microsoft.FSharp.Core.FSharpFunc<ActivityInterval, bool>
        {
            public Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal ActivityIntervalMatches(Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId) {
                this.intervals1ByActId = intervals1ByActId;
            }
            public override bool Invoke(ActivityInterval interval2) {
                FSharpValueOption<(IntervalStatus, Criticality)> found;
                int activityId = interval2.activityId;
                found = UtilFs.General.tryGet<int, (IntervalStatus, Criticality)>(this.intervals1ByActId, activityId);
                if (found.Tag == 0) {
                    return false;
                } else {
                    IntervalStatus status;
                    Criticality criticality;
                    (IntervalStatus, Criticality) entry = found.Item;
                    status = entry.Item1;
                    entry = found.Item;
                    criticality = entry.Item2;
                    if (interval2.status == status) {
                        return interval2.criticality.Equals(criticality, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                    } else {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Tests two simulation events for equality. The detail tags must match, the detail
        /// contents must match regardless of array order, and ble, blf and blg must each be equal.
        /// </summary>
        [Serializable]
        internal sealed class SimulationEventsEqual : Microsoft.FSharp.Core.FSharpFunc<Tuple<SimulationEvent, SimulationEvent>, bool>
        {
            /// <summary>
            /// The three dictionaries are owned by this instance and reused across calls.
            /// jumps1ByActId serves both the start-jump and the finish-jump branch, since both
            /// store the same tuple shape.
            /// </summary>
            public Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId;

            public Dictionary<int, (int, bool, Criticality)> jumps1ByActId;

            public Dictionary<int, (int, int, bool, bool, Criticality)> actuals1ByActId;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal SimulationEventsEqual(Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId, Dictionary<int, (int, bool, Criticality)> jumps1ByActId, Dictionary<int, (int, int, bool, bool, Criticality)> actuals1ByActId) {
                this.intervals1ByActId = intervals1ByActId;
                this.jumps1ByActId = jumps1ByActId;
                this.actuals1ByActId = actuals1ByActId;
            }
            public override bool Invoke(Tuple<SimulationEvent, SimulationEvent> tupledArg) {
                bool detailsEqual;
                SimulationEvent first = tupledArg.Item1;
                SimulationEvent second = tupledArg.Item2;
                // When the two tags differ, detailsEqual is false in each branch, whichever case
                // the first event holds.
                if (first.blh.Tag == 0) {
                    if (second.blh.Tag == 0) {
                        StartJump[] jumps1 = ((SimulationEventDetail.StartJumps)first.blh).item;
                        StartJump[] jumps2 = ((SimulationEventDetail.StartJumps)second.blh).item;
                        // Comparing lengths first lets the lookup test stand in for an
                        // order-insensitive comparison. Example: [A, B] against [B, A] passes both
                        // checks, while [A] against [A, B] fails here.
                        if (jumps1.Length != jumps2.Length) {
                            detailsEqual = false;
                        } else {
                            // Clearing is required because the dictionary survives from the
                            // previous call. Stale entries could let a jump in the second array
                            // match an activity that is absent from the first.
                            this.jumps1ByActId.Clear();
                            for (int i = 0; i < jumps1.Length; i++) {
                                StartJump jump = jumps1[i];
                                // Dictionary.Add throws ArgumentException if two start jumps in
                                // the first array share an activity id, so ids must be unique
                                // within one event.
                                this.jumps1ByActId.Add(jump.activityId, (jump.newStart, jump.isPostponement, jump.criticality));
                            }
                            // ForAll stops at the first non-matching jump. Two empty arrays pass,
                            // since the lengths are equal and nothing needs checking.
                            detailsEqual = Microsoft.FSharp.Collections.ArrayModule.ForAll<StartJump>(new StartJumpMatches(this.jumps1ByActId), jumps2);
                        }
                    } else {
                        detailsEqual = false;
                    }
                } else if (first.blh.Tag == 1) {
                    if (second.blh.Tag == 1) {
                        // Same procedure as the start-jump branch, keyed by activity id with
                        // (newFinish, isPostponement, criticality).
                        FinishJump[] jumps1 = ((SimulationEventDetail.FinishJumps)first.blh).item;
                        FinishJump[] jumps2 = ((SimulationEventDetail.FinishJumps)second.blh).item;
                        if (jumps1.Length != jumps2.Length) {
                            detailsEqual = false;
                        } else {
                            this.jumps1ByActId.Clear();
                            for (int i = 0; i < jumps1.Length; i++) {
                                FinishJump jump = jumps1[i];
                                this.jumps1ByActId.Add(jump.activityId, (jump.newFinish, jump.isPostponement, jump.criticality));
                            }
                            detailsEqual = Microsoft.FSharp.Collections.ArrayModule.ForAll<FinishJump>(new FinishJumpMatches(this.jumps1ByActId), jumps2);
                        }
                    } else {
                        detailsEqual = false;
                    }
                } else if (first.blh.Tag == 2) {
                    if (second.blh.Tag == 2) {
                        // Early actuals use their own five-field dictionary. As above, a duplicate
                        // activity id in the first array makes Add throw.
                        EarlyActual[] actuals1 = ((SimulationEventDetail.EarlyActuals)first.blh).item;
                        EarlyActual[] actuals2 = ((SimulationEventDetail.EarlyActuals)second.blh).item;
                        if (actuals1.Length != actuals2.Length) {
                            detailsEqual = false;
                        } else {
                            this.actuals1ByActId.Clear();
                            for (int i = 0; i < actuals1.Length; i++) {
                                EarlyActual actual = actuals1[i];
                                this.actuals1ByActId.Add(actual.activityId, (actual.forecast, actual.workingTimeDelta, actual.isStart, actual.forcedStart, actual.criticality));
                            }
                            detailsEqual = Microsoft.FSharp.Collections.ArrayModule.ForAll<EarlyActual>(new EarlyActualMatches(this.actuals1ByActId), actuals2);
                        }
                    } else {
                        detailsEqual = false;
                    }
                } else if (first.blh.Tag == 3) {
                    if (second.blh.Tag == 3) {
                        // Intervals are compared by activity id on status and criticality only.
                        ActivityInterval[] intervals1 = ((SimulationEventDetail.Interval)first.blh).item;
                        ActivityInterval[] intervals2 = ((SimulationEventDetail.Interval)second.blh).item;
                        if (intervals1.Length != intervals2.Length) {
                            detailsEqual = false;
                        } else {
                            this.intervals1ByActId.Clear();
                            for (int i = 0; i < intervals1.Length; i++) {
                                ActivityInterval interval = intervals1[i];
                                this.intervals1ByActId.Add(interval.activityId, (interval.status, interval.criticality));
                            }
                            detailsEqual = Microsoft.FSharp.Collections.ArrayModule.ForAll<ActivityInterval>(new ActivityIntervalMatches(this.intervals1ByActId), intervals2);
                        }
                    } else {
                        detailsEqual = false;
                    }
                } else if (first.blh.Tag == 4) {
                    if (second.blh.Tag == 4) {
                        // Schedule edits carry two items rather than an array, so both are
                        // compared directly with F# structural equality and no dictionary is used.
                        SimulationEventDetail.ScheduleEdit edit1 = (SimulationEventDetail.ScheduleEdit)first.blh;
                        SimulationEventDetail.ScheduleEdit edit2 = (SimulationEventDetail.ScheduleEdit)second.blh;
                        if (edit1.item1.Equals(edit2.item1, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                            detailsEqual = edit1.item2.Equals(edit2.item2, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                        } else {
                            detailsEqual = false;
                        }
                    } else {
                        detailsEqual = false;
                    }
                } else {
                    // A tag outside 0 to 4 never counts as equal, even when both events carry that
                    // same tag.
                    detailsEqual = false;
                }
                // Equal details are not enough: ble, blf and blg must also match exactly, so
                // identical details on events with different values in those fields compare
                // unequal.
                return (((detailsEqual&&first.ble == second.ble)&&first.blf == second.blf)&&first.blg == second.blg);
            }
        }

        /// <summary>
        /// Collapses a group of events into one event that carries the new index idx.
        /// </summary>
        [Serializable]
        internal sealed class MergeEventGroup : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, SimulationEvent[], SimulationEvent>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal MergeEventGroup() {}
            public override SimulationEvent Invoke(int idx, SimulationEvent[] group) {
                // A single event is copied with only its index replaced, so no summing takes
                // place.
                if (group.Length==1) {
                    SimulationEvent single = group[0];
                    return new SimulationEvent(idx,single.ble,single.blf,single.blg,single.blh);
                }
                int total = 0;
                for (int i = 0; i < group.Length; i++)
                {
                    // Checked addition throws OverflowException if the sum of blg exceeds int
                    // range, rather than wrapping.
                    total = checked(total + group[i].blg);
                }
                // Takes ble and the detail from the first event, blf from the last, and blg as the
                // sum over the whole group. Example: blg values 3, 4 and 2 give 9. An empty group
                // skips the loop and then throws IndexOutOfRangeException at group[0].
                return new SimulationEvent(idx,group[0].ble,group[group.Length-1].blf,total,group[0].blh);
            }

            internal static readonly MergeEventGroup Instance = new MergeEventGroup();
        }

        /// <summary>
        /// Performs the same status-and-criticality test as ActivityIntervalMatches, for use by
        /// IntervalEventsEqual.
        /// </summary>
        [Serializable]
        internal sealed class IntervalStatusMatches : Microsoft.FSharp.Core.FSharpFunc<ActivityInterval, bool>
        {
            public Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal IntervalStatusMatches(Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId) {
                this.intervals1ByActId = intervals1ByActId;
            }
            public override bool Invoke(ActivityInterval interval2) {
                FSharpValueOption<(IntervalStatus, Criticality)> found;
                int activityId = interval2.activityId;
                found = UtilFs.General.tryGet<int, (IntervalStatus, Criticality)>(this.intervals1ByActId, activityId);
                if (found.Tag == 0) {
                    return false;
                } else {
                    IntervalStatus status;
                    Criticality criticality;
                    (IntervalStatus, Criticality) entry = found.Item;
                    status = entry.Item1;
                    entry = found.Item;
                    criticality = entry.Item2;
                    if (interval2.status == status) {
                        return interval2.criticality.Equals(criticality, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                    } else {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// A looser equality than SimulationEventsEqual. Only interval details are compared, and
        /// ble, blf and blg are ignored, so two interval events with the same per-activity status
        /// and criticality are equal whatever those fields hold.
        /// </summary>
        [Serializable]
        internal sealed class IntervalEventsEqual : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<SimulationEvent, SimulationEvent, bool>
        {
            public Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal IntervalEventsEqual(Dictionary<int, (IntervalStatus, Criticality)> intervals1ByActId) {
                this.intervals1ByActId = intervals1ByActId;
            }
            public override bool Invoke(SimulationEvent simEvent1, SimulationEvent simEvent2) {
                (SimulationEventDetail, SimulationEventDetail) details = (simEvent1.blh, simEvent2.blh);
                // Any event that is not tag 3 makes the result false, including two schedule-edit
                // events that are equal to each other.
                if (details.Item1.Tag == 3) {
                    if (details.Item2.Tag == 3) {
                        ActivityInterval[] intervals1 = ((SimulationEventDetail.Interval)details.Item1).item;
                        ActivityInterval[] intervals2 = ((SimulationEventDetail.Interval)details.Item2).item;
                        if (intervals1.Length != intervals2.Length) {
                            return false;
                        } else {
                            // The shared dictionary is cleared first for the same reason as in
                            // SimulationEventsEqual. A repeated activity id in the first array
                            // makes Add throw.
                            this.intervals1ByActId.Clear();
                            for (int i = 0; i < intervals1.Length; i++) {
                                ActivityInterval interval = intervals1[i];
                                this.intervals1ByActId.Add(interval.activityId, (interval.status, interval.criticality));
                            }
                            return Microsoft.FSharp.Collections.ArrayModule.ForAll<ActivityInterval>(new IntervalStatusMatches(this.intervals1ByActId), intervals2);
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Maps an activity id to a pair of that id and a lag clamped at zero. The lag is bur from
        /// the activity's entry in scheduleInputs.byw minus the amount the diff records for it in
        /// bmi.byn.
        /// </summary>
        [Serializable]
        internal sealed class RemainingLagByActivity : Microsoft.FSharp.Core.FSharpFunc<int, Tuple<int, int>>
        {
            public Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs;

            public Customization.CustomizedDiff diff;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal RemainingLagByActivity(Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs, Customization.CustomizedDiff diff) {
                this.scheduleInputs = scheduleInputs;
                this.diff = diff;
            }
            public override Tuple<int, int> Invoke(int actId) {
                // Both arrays are indexed directly by actId through rawArrayUnsafe, so an id
                // outside either array's bounds throws IndexOutOfRangeException.
                int consumed = this.diff.bmi.byn.rawArrayUnsafe[actId];
                int remaining = this.scheduleInputs.byw.rawArrayUnsafe[actId].bur - consumed;
                int lag;
                // Negative differences are clamped to zero. Example: bur 10 with 4 consumed gives
                // lag 6, while bur 10 with 12 consumed gives 0, not -2.
                if (0 < remaining) {
                    lag = remaining;
                }
                else {
                    lag = 0;
                }
                return new Tuple<int, int>(actId,lag);
            }
        }

        [Serializable]
        internal sealed partial class aaj : Microsoft.FSharp.Core.FSharpFunc<Types.ScheduleCalculationForwardPassOutput, int>
        {
            /// <summary>
            /// Captures the schedule inputs and backward-pass target so that getTargetFinish can be
            /// applied to each forward-pass output.
            /// </summary>
            public Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs;

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public SchedulingEngine.BackwardPassTarget target;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal aaj(Types.ScheduleInputs<Calendars.ProcessedCalendar> scheduleInputs, SchedulingEngine.BackwardPassTarget target) {
                this.scheduleInputs = scheduleInputs;
                this.target = target;
            }
            /// <summary>
            /// Passes the captured target and inputs together with this forward pass to
            /// getTargetFinish, and returns its result unchanged.
            /// </summary>
            public override int Invoke(Types.ScheduleCalculationForwardPassOutput forwardPass) {
                return getTargetFinish(this.target, this.scheduleInputs, forwardPass);
            }
        }
    }
}
