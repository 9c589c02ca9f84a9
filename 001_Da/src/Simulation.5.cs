/*
 * Defines the records that make up a simulation's output. The detail cases each wrap a payload and
 * carry a fixed tag. SimulationEvent pairs a detail with an index, a start, a finish and a target
 * finish delta. DurationConsumptionInterval is a value of a start, a finish and activity ids, and
 * DiffSimulation holds a customized diff together with its indexed events. SimulationEvent and
 * DurationConsumptionInterval compare, hash and test equality field by field in declaration order,
 * so they can be sorted and used as keys, while DiffSimulation compares by reference. Debugger
 * proxy classes show each case's hidden payload field under the name Item.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da
{
    public static partial class Simulation
    {
        public abstract partial class SimulationEventDetail : IEquatable<SimulationEventDetail>, IComparable<SimulationEventDetail>, IStructuralEquatable, IComparable, IStructuralComparable
        {
            public partial class FinishJumps : SimulationEventDetail
            {
                /// <summary>
                /// Returns the FinishJump array this case holds. The mapping attribute marks it as
                /// field 0 of the case with tag 1, the same position that FinishJumpsDebugView
                /// reports.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public FinishJump[] Item => item;
            }

            /// <summary>
            /// Detail case with tag 2 that carries an array of early actuals. The debugger shows it
            /// through EarlyActualsDebugView rather than through its raw fields.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(EarlyActualsDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            public class EarlyActuals : SimulationEventDetail
            {
                /// <summary>
                /// Hidden from the debugger because the proxy already shows the same array as Item.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly EarlyActual[] item;

                /// <summary>
                /// Passing 2 to the base constructor fixes this case's Tag. Code that tests Tag,
                /// such as SimulationEvent.IsScheduleEdit for tag 4, relies on these numbers
                /// staying as they are.
                /// </summary>
                [DebuggerNonUserCode]
                internal EarlyActuals(EarlyActual[] item)
                    : base(2)
                {
                    // Stores the array reference as given without copying it, so later changes to
                    // the caller's array show through Item.
                    this.item = item;
                }

                /// <summary>
                /// Returns the stored array itself. Readonly only stops the reference from being
                /// replaced, so callers can still change the elements.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public EarlyActual[] Item => item;
            }

            /// <summary>
            /// Detail case with tag 3 that carries an array of activity intervals.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(IntervalDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            public class Interval : SimulationEventDetail
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly ActivityInterval[] item;

                /// <summary>
                /// Tag 3 goes to the base. A new case must take an unused tag, or Tag-based checks
                /// would mistake one case for another.
                /// </summary>
                [DebuggerNonUserCode]
                internal Interval(ActivityInterval[] item)
                    : base(3)
                {
                    // Keeps the caller's array reference, so the caller and Item share the same
                    // elements.
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
                [DebuggerNonUserCode]
                public ActivityInterval[] Item => item;
            }

            /// <summary>
            /// Detail case with tag 4 that records one schedule edit: the annotated synthetic event
            /// that was applied and an optional node id.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(ScheduleEditDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            public class ScheduleEdit : SimulationEventDetail
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly AnnotatedSyntheticEvent item1;

                /// <summary>
                /// A struct option, so holding it needs no separate allocation. ValueNone and
                /// ValueSome tell an absent id from a present one.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly FSharpValueOption<int> item2;

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
                public AnnotatedSyntheticEvent Item1
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item1;
                    }
                }

                /// <summary>
                /// The id of the synthetic event node of the period's forest (in
                /// CustomizedDataset.syntheticEventForests) the edit was applied from: a leaf, or the
                /// remaining-duration updates slot for a forecast duration change. The timeline hangs
                /// each edit under that node; an edit with no leaf id goes under the slot.
                /// </summary>
                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
                public FSharpValueOption<int> Item2
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item2;
                    }
                }

                /// <summary>
                /// IsScheduleEdit on SimulationEvent tests for exactly this tag 4, so the two must
                /// change together.
                /// </summary>
                [DebuggerNonUserCode]
                internal ScheduleEdit(AnnotatedSyntheticEvent item1, FSharpValueOption<int> item2)
                    : base(4)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }
            }

            /// <summary>
            /// Debugger proxy for the case with tag 0. It reads the case's internal item field
            /// directly, so the payload appears as Item even though the field itself is hidden.
            /// </summary>
            [SpecialName]
            internal class StartJumpsDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal StartJumps _obj;

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public StartJump[] Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }

                /// <summary>
                /// The debugger builds the proxy from the instance being inspected and keeps it for
                /// the getters to read.
                /// </summary>
                [DebuggerNonUserCode]
                public StartJumpsDebugView(StartJumps obj)
                {
                    _obj = obj;
                }
            }

            /// <summary>
            /// Proxy for the tag 1 case. It reads the same internal field that FinishJumps.Item
            /// returns.
            /// </summary>
            [SpecialName]
            internal class FinishJumpsDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal FinishJumps _obj;

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public FinishJump[] Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }

                [DebuggerNonUserCode]
                public FinishJumpsDebugView(FinishJumps obj)
                {
                    _obj = obj;
                }
            }

            /// <summary>
            /// Proxy for the tag 2 case. It shows the early-actuals array without exposing the
            /// hidden field.
            /// </summary>
            [SpecialName]
            internal class EarlyActualsDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal EarlyActuals _obj;

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public EarlyActual[] Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }

                [DebuggerNonUserCode]
                public EarlyActualsDebugView(EarlyActuals obj)
                {
                    _obj = obj;
                }
            }

            /// <summary>
            /// Proxy for the tag 3 case. It shows the activity intervals as Item.
            /// </summary>
            [SpecialName]
            internal class IntervalDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal Interval _obj;

                [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
                [DebuggerNonUserCode]
                public ActivityInterval[] Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }

                [DebuggerNonUserCode]
                public IntervalDebugView(Interval obj)
                {
                    _obj = obj;
                }
            }

            /// <summary>
            /// Proxy for the tag 4 case. It shows both payload fields, keeping their field
            /// positions 0 and 1 within case 4.
            /// </summary>
            [SpecialName]
            internal class ScheduleEditDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal ScheduleEdit _obj;

                [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
                [DebuggerNonUserCode]
                public AnnotatedSyntheticEvent Item1
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item1;
                    }
                }

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
                public FSharpValueOption<int> Item2
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item2;
                    }
                }

                [DebuggerNonUserCode]
                public ScheduleEditDebugView(ScheduleEdit obj)
                {
                    _obj = obj;
                }
            }
        }

        /// <summary>
        /// Record for one simulation event. Comparison, hashing and equality all use idx, start,
        /// finish and targetFinishDelta in that order, and then the detail.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class SimulationEvent : IEquatable<SimulationEvent>, IComparable<SimulationEvent>, IStructuralEquatable, IComparable, IStructuralComparable
        {
            /// <summary>
            /// First key of every comparison, so events with different idx values never reach the
            /// later fields.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _idx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _start;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _finish;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _targetFinishDelta;

            /// <summary>
            /// Detail case. Comparison, hashing and equality all hand off to it as their last step.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal SimulationEventDetail _detail;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int idx => _idx;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int start => _start;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int finish => _finish;

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public int targetFinishDelta => _targetFinishDelta;

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public SimulationEventDetail detail => _detail;

            /// <summary>
            /// Other names the callers read the same fields under.
            /// </summary>
            internal int ble => _start;
            internal int blf => _finish;
            internal int blg => _targetFinishDelta;
            internal SimulationEventDetail blh => _detail;
            public int Start => _start;
            public int Finish => _finish;
            /// <summary>
            /// Duration and the lowercase duration both return the target finish delta field.
            /// </summary>
            public int Duration => _targetFinishDelta;
            public SimulationEventDetail Detail => _detail;
            /// <summary>
            /// time reads the start field, and lastWorkingPeriodIdx reads the finish field.
            /// </summary>
            public int time => _start;
            public int lastWorkingPeriodIdx => _finish;
            public int duration => _targetFinishDelta;
            public SimulationEventDetail details => _detail;

            /// <summary>
            /// True when the detail carries tag 4, the tag that the ScheduleEdit constructor passes
            /// to the base.
            /// </summary>
            public bool IsScheduleEdit => _detail.Tag == 4;

            public SimulationEvent(int idx, int start, int finish, int targetFinishDelta, SimulationEventDetail detail)
            {
                _idx = idx;
                _start = start;
                _finish = finish;
                _targetFinishDelta = targetFinishDelta;
                _detail = detail;
            }

            public override string ToString()
            {
                // Prints the record structurally with the %+A format, nested detail case included.
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SimulationEvent, string>, Unit, string, string, SimulationEvent>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders lexicographically: idx, then start, finish and targetFinishDelta, and only
            /// when all four match, the detail. For example, events (1, 5, ...) and (1, 7, ...) tie
            /// on idx and are decided by start, which gives a negative result for the first. A null
            /// argument sorts before any event, and two nulls compare as 0.
            /// </summary>
            public int CompareTo(SimulationEvent obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = LanguagePrimitives.GenericComparer.Compare(_idx, obj._idx);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        int num2 = LanguagePrimitives.GenericComparer.Compare(_start, obj._start);
                        if (num2 < 0)
                        {
                            return num2;
                        }

                        if (num2 > 0)
                        {
                            return num2;
                        }

                        int num3 = LanguagePrimitives.GenericComparer.Compare(_finish, obj._finish);
                        if (num3 < 0)
                        {
                            return num3;
                        }

                        if (num3 > 0)
                        {
                            return num3;
                        }

                        int num4 = LanguagePrimitives.GenericComparer.Compare(_targetFinishDelta, obj._targetFinishDelta);
                        if (num4 < 0)
                        {
                            return num4;
                        }

                        if (num4 > 0)
                        {
                            return num4;
                        }

                        // When all numeric fields tie, the result comes from the detail, compared
                        // with the generic comparer.
                        return _detail.CompareTo((object)obj._detail, LanguagePrimitives.GenericComparer);
                    }

                    return 1;
                }

                return (obj != null) ? (-1) : 0;
            }

            /// <summary>
            /// Casts the argument, so an object of another type throws InvalidCastException. Null
            /// casts to a null event, which the typed overload ranks below this one.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((SimulationEvent)obj);
            }

            /// <summary>
            /// Uses the same field order as the typed overload. The integers use int.CompareTo, and
            /// the supplied comparer is only passed on to the detail.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                SimulationEvent simulationEvent = (SimulationEvent)obj;
                if (this != null)
                {
                    if ((SimulationEvent)obj != null)
                    {
                        int num = _idx.CompareTo(simulationEvent._idx);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        int num2 = _start.CompareTo(simulationEvent._start);
                        if (num2 < 0)
                        {
                            return num2;
                        }

                        if (num2 > 0)
                        {
                            return num2;
                        }

                        int num3 = _finish.CompareTo(simulationEvent._finish);
                        if (num3 < 0)
                        {
                            return num3;
                        }

                        if (num3 > 0)
                        {
                            return num3;
                        }

                        int num4 = _targetFinishDelta.CompareTo(simulationEvent._targetFinishDelta);
                        if (num4 < 0)
                        {
                            return num4;
                        }

                        if (num4 > 0)
                        {
                            return num4;
                        }

                        return _detail.CompareTo((object)simulationEvent._detail, comp);
                    }

                    return 1;
                }

                return (((SimulationEvent)obj != null) ? (-1) : 0);
            }

            /// <summary>
            /// Mixes the fields in reverse order, detail first and idx last. Each step adds the
            /// field and shifted copies of the running value to a fixed constant. Starting from 0,
            /// the first step gives -1640531527 plus the detail hash. Overflow wraps in the default
            /// unchecked context. These are the same fields Equals checks, so equal events hash
            /// equal.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + (int)(_detail.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (_targetFinishDelta + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (_finish + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (_start + ((num << 6) + (num >> 2)));
                    return -1640531527 + (int)(_idx + ((num << 6) + (num >> 2)));
                }

                return 0;
            }

            /// <summary>
            /// Uses the generic equality comparer, so the detail hashes the same way that
            /// Equals(object, comparer) compares it.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or any non-event argument. Otherwise it compares the four
            /// integers and, if all match, compares the detail with the given comparer.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is SimulationEvent simulationEvent)
                    {
                        if (_idx == simulationEvent._idx)
                        {
                            if (_start == simulationEvent._start)
                            {
                                if (_finish == simulationEvent._finish)
                                {
                                    if (_targetFinishDelta == simulationEvent._targetFinishDelta)
                                    {
                                        return _detail.Equals(simulationEvent._detail, comp);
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

                return obj == null;
            }

            /// <summary>
            /// Typed equality. A null argument gives false, and the detail is compared with its own
            /// Equals.
            /// </summary>
            public bool Equals(SimulationEvent obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (_idx == obj._idx)
                        {
                            if (_start == obj._start)
                            {
                                if (_finish == obj._finish)
                                {
                                    if (_targetFinishDelta == obj._targetFinishDelta)
                                    {
                                        return _detail.Equals(obj._detail);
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

                return obj == null;
            }

            /// <summary>
            /// Sends any SimulationEvent to the typed Equals, so both paths agree. Other types and
            /// null give false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is SimulationEvent simulationEvent)
                {
                    return ((IEquatable<SimulationEvent>)this).Equals(simulationEvent);
                }

                return false;
            }
        }

        /// <summary>
        /// Value record of a start, a finish and an array of activity ids, ordered by start, then
        /// finish, then the array contents.
        /// </summary>
        [Serializable]
        [Struct]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public struct DurationConsumptionInterval : IEquatable<DurationConsumptionInterval>, IComparable<DurationConsumptionInterval>, IStructuralEquatable, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _start;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int _finish;

            /// <summary>
            /// Stored as the given reference. In a default-initialized struct this field is null.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int[] _activityIds;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int start => _start;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int finish => _finish;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int[] activityIds => _activityIds;

            internal int bli => _start;
            internal int blj => _finish;
            internal int[] blk => _activityIds;

            public DurationConsumptionInterval(int start, int finish, int[] activityIds)
            {
                _start = start;
                _finish = finish;
                _activityIds = activityIds;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DurationConsumptionInterval, string>, Unit, string, string, DurationConsumptionInterval>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Uses the same lexicographic scheme as SimulationEvent. For example, (0, 4, [1])
            /// sorts before (0, 6, [0]) because finish decides before the arrays are looked at.
            /// </summary>
            public int CompareTo(DurationConsumptionInterval obj)
            {
                int num = LanguagePrimitives.GenericComparer.Compare(_start, obj._start);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                int num2 = LanguagePrimitives.GenericComparer.Compare(_finish, obj._finish);
                if (num2 < 0)
                {
                    return num2;
                }

                if (num2 > 0)
                {
                    return num2;
                }

                // Generic comparison looks at the arrays' contents rather than their references.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, _activityIds, obj._activityIds);
            }

            /// <summary>
            /// Unboxes the argument, so null throws NullReferenceException and a boxed value of
            /// another type throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((DurationConsumptionInterval)obj);
            }

            /// <summary>
            /// Compares start and finish with int.CompareTo. The given comparer is used only for
            /// the id arrays.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                DurationConsumptionInterval durationConsumptionInterval = (DurationConsumptionInterval)obj;
                int num = _start.CompareTo(durationConsumptionInterval._start);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                int num2 = _finish.CompareTo(durationConsumptionInterval._finish);
                if (num2 < 0)
                {
                    return num2;
                }

                if (num2 > 0)
                {
                    return num2;
                }

                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _activityIds, durationConsumptionInterval._activityIds);
            }

            /// <summary>
            /// Hashes the id array contents first, then finish, then start, with the same mixing
            /// steps as SimulationEvent. Two different array objects holding equal ids therefore
            /// give equal hashes.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num = 0;
                num = -1640531527 + (int)(LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _activityIds) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_finish + ((num << 6) + (num >> 2)));
                return -1640531527 + (_start + ((num << 6) + (num >> 2)));
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null and for objects that are not intervals. Otherwise start and
            /// finish must match before the arrays are compared by content with the given comparer.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is DurationConsumptionInterval))
                {
                    return false;
                }

                DurationConsumptionInterval durationConsumptionInterval = (DurationConsumptionInterval)obj;
                if (_start == durationConsumptionInterval._start)
                {
                    if (_finish == durationConsumptionInterval._finish)
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _activityIds, durationConsumptionInterval._activityIds);
                    }

                    return false;
                }

                return false;
            }

            /// <summary>
            /// Typed equality with the arrays compared by content, so two intervals holding
            /// distinct arrays of the same ids are equal.
            /// </summary>
            public bool Equals(DurationConsumptionInterval obj)
            {
                if (_start == obj._start)
                {
                    if (_finish == obj._finish)
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_activityIds, obj._activityIds);
                    }

                    return false;
                }

                return false;
            }

            /// <summary>
            /// Unboxes only after the type check, so an argument of the wrong type returns false
            /// instead of throwing.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is DurationConsumptionInterval))
                {
                    return false;
                }

                return Equals((DurationConsumptionInterval)obj);
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        [ReferenceEquality]
        public sealed partial class DiffSimulation
        {
            /// <summary>
            /// The ReferenceEquality attribute makes two DiffSimulation objects equal only when
            /// they are the same instance, whatever their fields hold. This field holds the
            /// customized diff that the diff property returns.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Customization.CustomizedDiff bll;

            /// <summary>
            /// Events in a TypedIndexArray. Events and both of its aliases return this one
            /// instance.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal TypedIndexArray<SimulationEvent> blm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal (int, SyntheticEvent)[] bln;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int blo;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal TypedIndexArray<int> blp;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int blq;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int blr;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int bls;

            /// <summary>
            /// Array of duration consumption intervals held next to the events.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal DurationConsumptionInterval[] blt;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public Customization.CustomizedDiff diff => bll;

            /// <summary>
            /// Other names the callers read the events under.
            /// </summary>
            public TypedIndexArray<SimulationEvent> Events => blm;
            /// <summary>
            /// Returns the same array as Events, so any change made through one name is seen
            /// through the others.
            /// </summary>
            public TypedIndexArray<SimulationEvent> simulationEvents => blm;
            public TypedIndexArray<SimulationEvent> eventsArray => blm;
        }
    }
}
