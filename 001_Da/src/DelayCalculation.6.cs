/*
 * Supplies F# function objects and a tag-only union type for the delay calculation.
 * ChainWbsNodeName turns an array of chain links into the WBS node name of the first link's
 * activity, using two index tables it captures at construction. SnapshotFacet is a value type with
 * thirteen cases that carry no data, so its equality, ordering and hashing depend only on the
 * integer tag. The remaining classes wrap each specific change event into the matching
 * SyntheticEvent case, and IsNotWbsRoot is a predicate that rejects WBS name-change events aimed
 * at the schedule's root node.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;


namespace Da {
public static partial class DelayCalculation
{
    /// <summary>
    /// Function object from a chain of links to a WBS node name, resolved through the
    /// activity-to-node table and then the global node table.
    /// </summary>
    [Serializable]
    internal sealed class ChainWbsNodeName : FSharpFunc<Trees.ChainLink[], string> {
        
        /// <summary>
        /// Node table indexed by the values stored in actWbsNodes; Invoke reads only the Name of
        /// the entry it selects.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public UtilFs.Collections.TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes;
        /// <summary>
        /// Maps each activity index to an index into globalWbsNodes, so every value stored here
        /// must be a valid position in that table.
        /// </summary>
        public UtilFs.Collections.TypedIndexArray<int> actWbsNodes;

        /// <summary>
        /// Keeps both tables as given, and Invoke reads them on every call.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal ChainWbsNodeName(
            UtilFs.Collections.TypedIndexArray<Types.UnifiedWbsNode> globalWbsNodes,
            UtilFs.Collections.TypedIndexArray<int> actWbsNodes)
        {
            this.globalWbsNodes = globalWbsNodes;
            this.actWbsNodes = actWbsNodes;
        }

        /// <summary>
        /// Looks only at the first link, so an empty array throws IndexOutOfRangeException; for
        /// example, if chainLinks[0].ActivityIndex is 5 and actWbsNodes holds 2 at position 5, the
        /// result is globalWbsNodes[2].Name.
        /// </summary>
        public override string Invoke(Trees.ChainLink[] chainLinks) {
            int activity = chainLinks[0].ActivityIndex;
            // The first hop goes from activity index to WBS node index; an activity index outside
            // actWbsNodes fails here, before any name is read.
            int wbsNode = actWbsNodes.rawArrayUnsafe[activity];
            // The second hop reads the name of that node from the global table.
            return globalWbsNodes.rawArrayUnsafe[wbsNode].Name;
        }
    }

    /// <summary>
    /// Union value whose only state is _tag, numbered 0 for CalRevision up to 12 for RelLag. Two
    /// values with the same tag are equal in every respect, and the tag order is the sort order.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.StructLayout(
        System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Struct]
    internal struct SnapshotFacet : IEquatable<SnapshotFacet>, IComparable<SnapshotFacet>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable
    {
        /// <summary>
        /// The case number, set only by the constructors; every comparison, equality test and hash
        /// below reads this field alone.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int _tag;
        
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int Tag { [System.Diagnostics.DebuggerNonUserCode] get {
            return _tag;
        } }

        /// <summary>
        /// Backs the DebuggerDisplay attribute, formatting the value with F# structured printing at
        /// the "%+0.8A" format.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SnapshotFacet, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Uses F# "%+A" structured formatting, so the text shows the case name rather than the raw
        /// tag number.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SnapshotFacet, string>, Unit, string, string, SnapshotFacet>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Tag 0. Each case property builds a fresh value, and since no case stores data, two
        /// values from the same property are always equal.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet CalRevision {
            get { 
                return new SnapshotFacet(0, false);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsCalRevision {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag
             == 0;}}
        
        /// <summary>
        /// Tag 1; the byte argument only selects a constructor overload and is discarded.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActExistence {
            get { 
                return new SnapshotFacet(1, (byte)0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActExistence {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 1;}}
        
        /// <summary>
        /// Tag 2.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActCalendarId {
            get { 
                return new SnapshotFacet(2, (sbyte)0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActCalendarId {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 2;}}
        
        /// <summary>
        /// Tag 3.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActType {
            get { 
                return new SnapshotFacet(3, '\0');
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActType {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 3;}}
        
        /// <summary>
        /// Tag 4.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActConstraint {
            get { 
                return new SnapshotFacet(4, (short)0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActConstraint {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 4;}}
        
        /// <summary>
        /// Tag 5.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActRemDuration {
            get { 
                return new SnapshotFacet(5, 0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActRemDuration {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 5;}}
        
        /// <summary>
        /// Tag 6.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActActualStart {
            get { 
                return new SnapshotFacet(6, (ushort)0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActActualStart {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 6;}}
        
        /// <summary>
        /// Tag 7; from here on the constructors take two dummy arguments, so the number of
        /// overloads can go above the count of distinct single parameter types.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActActualFinish {
            get { 
                return new SnapshotFacet(7, 0u, false);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActActualFinish {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 7;}}
        
        /// <summary>
        /// Tag 8.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActWbsNode {
            get { 
                return new SnapshotFacet(8, 0u, (byte)0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActWbsNode {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 8;}}
        
        /// <summary>
        /// Tag 9.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet ActName {
            get { 
                return new SnapshotFacet(9, 0u, (sbyte)0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsActName {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 9;}}
        
        /// <summary>
        /// Tag 10.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet WbsNodeName {
            get { 
                return new SnapshotFacet(10, 0u, '\0');
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsWbsNodeName {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 10;}}
        
        /// <summary>
        /// Tag 11.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet RelExistence {
            get { 
                return new SnapshotFacet(11, 0u, (short)0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsRelExistence {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 11;}}
        
        /// <summary>
        /// Tag 12, the highest tag, so RelLag sorts after every other case.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static SnapshotFacet RelLag {
            get { 
                return new SnapshotFacet(12, 0u, 0);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsRelLag {[System.Diagnostics.DebuggerNonUserCode] get {return this.Tag == 12;}}
        
        /// <summary>
        /// Each constructor stores only the tag and ignores its other arguments, whose types exist
        /// only to give every overload a distinct signature.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, bool a) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, byte a) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, sbyte a) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, char a) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, short a) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, int a) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, ushort a) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, uint a, bool b) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, uint a, byte b) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, uint a, sbyte b) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, uint a, char b) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, uint a, short b) {
            this._tag = _tag;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal SnapshotFacet(int _tag, uint a, int b) {
            this._tag = _tag;
        }

        /// <summary>
        /// Orders by tag number, and the result is the tag difference, not just -1 or 1: ActName
        /// (9) against CalRevision (0) returns 9. Tags stay within 0 to 12, so the subtraction
        /// cannot overflow.
        /// </summary>
        public int CompareTo(SnapshotFacet obj) {
            int tag1 = this._tag;
            int tag2 = obj._tag;
            if (tag1 == tag2) {
                return 0;
            }
            return tag1 - tag2;
        }

        /// <summary>
        /// Unboxes without a type test, so a boxed value of another type throws
        /// InvalidCastException and null throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj) {
            return this.CompareTo((SnapshotFacet)obj);
        }

        /// <summary>
        /// The comparer argument is not used; the result is the same tag difference as the typed
        /// CompareTo, and the same cast rules apply to obj.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            SnapshotFacet _ = ((SnapshotFacet)obj);
            int tag1 = this._tag;
            int tag2 = _._tag;
            if (tag1 == tag2) {
                return 0;
            }
            return tag1 - tag2;
        }

        /// <summary>
        /// The hash is the tag itself, from 0 to 12, so equal values always hash alike and the
        /// comparer is not consulted.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            return this._tag;
        }

        /// <summary>
        /// Routes through the comparer overload, so the result is still just the tag.
        /// </summary>
        public override int GetHashCode() {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false, rather than throwing, for null or any object that is not a SnapshotFacet,
        /// because the type test fails in both cases.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            if (!(obj is SnapshotFacet)) {
                return false;
            }
            SnapshotFacet _ = ((SnapshotFacet)obj);
            int tag1 = this._tag;
            int tag2 = _._tag;
            return tag1 == tag2;
        }

        /// <summary>
        /// Two values are equal exactly when their tags match, which is consistent with CompareTo
        /// returning 0 and with the tag-based hash.
        /// </summary>
        public bool Equals(SnapshotFacet obj) {
            int tag1 = this._tag;
            int tag2 = obj._tag;
            return tag1 == tag2;
        }

        /// <summary>
        /// Type-tests before unboxing, so this override never throws on foreign objects or null.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is SnapshotFacet)) {
                return false;
            }
            return this.Equals((SnapshotFacet)obj);
        }
    }
    /// <summary>
    /// Converters like this one hold no state, so the single shared Instance can be passed wherever
    /// a function from the event type to SyntheticEvent is expected.
    /// </summary>
    [Serializable]
    internal sealed class ToStructureChanged : FSharpFunc<StructureChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToStructureChanged() {
        }

        /// <summary>
        /// Wraps the event unchanged in the StructureChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(StructureChangedEvent arg0) {
            return SyntheticEvent.NewStructureChanged(arg0);
        }

        internal static readonly ToStructureChanged Instance = new ToStructureChanged();
    }
    /// <summary>
    /// Stateless wrapper that lifts a calendar-edit event into SyntheticEvent.
    /// </summary>
    [Serializable]
    internal sealed class ToCalendarEdited : FSharpFunc<CalendarEditedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToCalendarEdited() {
        }

        /// <summary>
        /// Produces the CalendarEdited case carrying the given event.
        /// </summary>
        public override SyntheticEvent Invoke(CalendarEditedEvent arg0) {
            return SyntheticEvent.NewCalendarEdited(arg0);
        }

        internal static readonly ToCalendarEdited Instance = new ToCalendarEdited();
    }
    /// <summary>
    /// Stateless wrapper for calendar reassignment events; the class name and the union case name
    /// differ, but the mapping is one to one.
    /// </summary>
    [Serializable]
    internal sealed class ToCalendarReassigned : FSharpFunc<ActivityCalendarReassignedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToCalendarReassigned() {
        }

        /// <summary>
        /// Produces the CalendarReassigned case.
        /// </summary>
        public override SyntheticEvent Invoke(ActivityCalendarReassignedEvent arg0) {
            return SyntheticEvent.NewCalendarReassigned(arg0);
        }

        internal static readonly ToCalendarReassigned Instance = new ToCalendarReassigned();
    }
    /// <summary>
    /// Stateless wrapper for activity type change events.
    /// </summary>
    [Serializable]
    internal sealed class ToActivityTypeChanged : FSharpFunc<ActivityTypeChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToActivityTypeChanged() {
        }

        /// <summary>
        /// Produces the ActivityTypeChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(ActivityTypeChangedEvent arg0) {
            return SyntheticEvent.NewActivityTypeChanged(arg0);
        }

        internal static readonly ToActivityTypeChanged Instance = new ToActivityTypeChanged();
    }
    /// <summary>
    /// Stateless wrapper for constraint change events.
    /// </summary>
    [Serializable]
    internal sealed class ToConstraintChanged : FSharpFunc<ConstraintChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToConstraintChanged() {
        }

        /// <summary>
        /// Produces the ConstraintChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(ConstraintChangedEvent arg0) {
            return SyntheticEvent.NewConstraintChanged(arg0);
        }

        internal static readonly ToConstraintChanged Instance = new ToConstraintChanged();
    }
    /// <summary>
    /// Stateless wrapper for improperly changed actual start events.
    /// </summary>
    [Serializable]
    internal sealed class ToActualStartImproperlyChanged : FSharpFunc<ActualStartImproperlyChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToActualStartImproperlyChanged() {
        }

        /// <summary>
        /// Produces the ActualStartImproperlyChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(ActualStartImproperlyChangedEvent arg0) {
            return SyntheticEvent.NewActualStartImproperlyChanged(arg0);
        }

        internal static readonly ToActualStartImproperlyChanged Instance = new ToActualStartImproperlyChanged();
    }
    /// <summary>
    /// Stateless wrapper for improperly changed actual finish events.
    /// </summary>
    [Serializable]
    internal sealed class ToActualFinishImproperlyChanged : FSharpFunc<ActualFinishImproperlyChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToActualFinishImproperlyChanged() {
        }

        /// <summary>
        /// Produces the ActualFinishImproperlyChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(ActualFinishImproperlyChangedEvent arg0) {
            return SyntheticEvent.NewActualFinishImproperlyChanged(arg0);
        }

        internal static readonly ToActualFinishImproperlyChanged Instance = new ToActualFinishImproperlyChanged();
    }
    /// <summary>
    /// Stateless wrapper for activity WBS node change events.
    /// </summary>
    [Serializable]
    internal sealed class ToActivityWbsNodeChanged : FSharpFunc<ActivityWbsNodeChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToActivityWbsNodeChanged() {
        }

        /// <summary>
        /// Produces the ActivityWbsNodeChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(ActivityWbsNodeChangedEvent arg0) {
            return SyntheticEvent.NewActivityWbsNodeChanged(arg0);
        }

        internal static readonly ToActivityWbsNodeChanged Instance = new ToActivityWbsNodeChanged();
    }
    /// <summary>
    /// Stateless wrapper for activity name change events.
    /// </summary>
    [Serializable]
    internal sealed class ToActivityNameChanged : FSharpFunc<ActivityNameChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToActivityNameChanged() {
        }

        /// <summary>
        /// Produces the ActivityNameChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(ActivityNameChangedEvent arg0) {
            return SyntheticEvent.NewActivityNameChanged(arg0);
        }

        internal static readonly ToActivityNameChanged Instance = new ToActivityNameChanged();
    }
    /// <summary>
    /// Stateless wrapper for lag change events on relationships.
    /// </summary>
    [Serializable]
    internal sealed class ToLagChanged : FSharpFunc<LagChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToLagChanged() {
        }

        /// <summary>
        /// Produces the LagChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(LagChangedEvent arg0) {
            return SyntheticEvent.NewLagChanged(arg0);
        }

        internal static readonly ToLagChanged Instance = new ToLagChanged();
    }
    /// <summary>
    /// Predicate over WBS name-change events that needs a schedule, so unlike the converters it has
    /// no shared Instance and must be built per schedule.
    /// </summary>
    [Serializable]
    internal sealed class IsNotWbsRoot : FSharpFunc<WbsNodeNameChangedEvent, bool> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal IsNotWbsRoot(Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule) {
            this.unifiedSchedule = unifiedSchedule;
        }

        /// <summary>
        /// Returns false only when the event's WbsNodeId equals the Id of projmgr.WbsRoot, so name
        /// changes to the root are dropped and all other nodes pass.
        /// </summary>
        public override bool Invoke(WbsNodeNameChangedEvent evt) {
            return !(evt.WbsNodeId == unifiedSchedule.projmgr.WbsRoot.Id);
        }

        /// <summary>
        /// Set by the constructor; Invoke reads projmgr.WbsRoot.Id from it on every event.
        /// </summary>
        public Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule;
    }
    /// <summary>
    /// Stateless wrapper for WBS node name change events, suited to events that have already passed
    /// IsNotWbsRoot.
    /// </summary>
    [Serializable]
    internal sealed class ToWbsNodeNameChanged : FSharpFunc<WbsNodeNameChangedEvent, SyntheticEvent> {
        
        [System.Diagnostics.DebuggerNonUserCode]
        internal ToWbsNodeNameChanged() {
        }

        /// <summary>
        /// Produces the WbsNodeNameChanged case.
        /// </summary>
        public override SyntheticEvent Invoke(WbsNodeNameChangedEvent arg0) {
            return SyntheticEvent.NewWbsNodeNameChanged(arg0);
        }

        internal static readonly ToWbsNodeNameChanged Instance = new ToWbsNodeNameChanged();
    }
}
}
