/*
 * Defines a small value type that points at a place in a timeline: the timeline object, a data
 * period, an optional event index and an instant. It adds alias properties over the same fields
 * and F#-style structural equality and hashing.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da {

    /// <summary>
    /// Being a readonly struct, it is copied on assignment and can't be null. eventIdx holds
    /// ValueNone when no event index is set, and copies of one pointer share the same Timeline
    /// reference.
    /// </summary>
    [Serializable]
    [Struct]
    public readonly struct TimelineEventPtr :
        IEquatable<TimelineEventPtr>,
        IStructuralEquatable {

        internal readonly Timeline _timeline;
        internal readonly int _period;
        internal readonly FSharpValueOption<int> _eventIdx;
        internal readonly int _dataDate;
        public Timeline timeline { get => _timeline; }
        public int period { get => _period; }
        public FSharpValueOption<int> eventIdx { get => _eventIdx; }
        public int dataDate { get => _dataDate; }

        // Other names the callers read the same fields under.
        /// <summary>The data period, an index into the per-period diffs and simulations.</summary>
        public int ahi => _period;
        public int periodIdx => _period;
        public int diffId => _period;
        public int diffIdx => _period;
        public FSharpValueOption<int> evtIdx => _eventIdx;
        /// <summary>The instant (minutes from the planned start) the pointer stands at.</summary>
        public int ptrIdx => _dataDate;

        public TimelineEventPtr(Timeline timeline,int period,FSharpValueOption<int> eventIdx,int dataDate) {
            _timeline = timeline;
            _period = period;
            _eventIdx = eventIdx;
            _dataDate = dataDate;
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TimelineEventPtr,string>>(new PrintfFormat<FSharpFunc<TimelineEventPtr,string>,Unit,string,string,TimelineEventPtr>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Mixes dataDate, eventIdx, period and then timeline with the step num = -1640531527 +
        /// (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). The timeline's share comes from its
        /// own structural hash, so the pointer's hash depends on Timeline's hashing.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            int num = 0;
            num = -1640531527 + (_dataDate + ((num << 6) + (num >> 2)));
            num = -1640531527 + (_eventIdx.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (_period + ((num << 6) + (num >> 2)));
            return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Timeline>(comp,_timeline) + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// A boxed value of another type, or null, fails the type test and yields false. Otherwise
        /// the timeline is compared first, then period, eventIdx and dataDate, stopping at the
        /// first mismatch.
        /// </summary>
        public bool Equals(object obj,System.Collections.IEqualityComparer comp) {
            if (LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<TimelineEventPtr>(obj)) {
                TimelineEventPtr tep = (TimelineEventPtr)obj;
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Timeline>(comp,_timeline,tep._timeline) && (_period == tep._period && (_eventIdx.Equals(tep._eventIdx,comp) && _dataDate == tep._dataDate))) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Needs no boxing or type test. The timeline and eventIdx go through the F# ER equality
        /// helper instead of a supplied comparer.
        /// </summary>
        public bool Equals(TimelineEventPtr obj) {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Timeline>(_timeline,obj._timeline) && (_period == obj._period && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<int>>(_eventIdx,obj._eventIdx) && _dataDate == obj._dataDate))) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Unboxes and defers to the typed overload; null and other types give false.
        /// </summary>
        public override bool Equals(object obj) {
            if (LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<TimelineEventPtr>(obj)) {
                return Equals((TimelineEventPtr)obj);
            }
            return false;
        }

    }

}
