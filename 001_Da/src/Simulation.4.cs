/*
 * Defines the event details a simulation step can carry and the value records inside them.
 * SimulationEventDetail is a tagged class hierarchy: the integer tag set by each case's
 * constructor selects one of five cases. Four cases wrap an array of per-activity records, and the
 * schedule-edit case pairs an AnnotatedSyntheticEvent with an optional int. Callers build cases
 * through the New* factories and test them with the Is* properties or Tag. Equality and ordering
 * compare tags first and only then look at the payload. FinishJump, ActivityInterval and
 * EarlyActual compare, order and hash field by field.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Runtime = Microsoft.FSharp.Core.LanguagePrimitives;

namespace Da
{
  public static partial class Simulation
  {

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract partial class SimulationEventDetail : global::System.IEquatable<SimulationEventDetail>, global::System.Collections.IStructuralEquatable, global::System.IComparable<SimulationEventDetail>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Case discriminator, fixed at construction by each case subclass (0 to 4, matching Tags).
      /// Every Is* property, Equals and CompareTo read it before casting to a case type, so a
      /// subclass passing the wrong number would make those casts fail.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SimulationEventDetail(int _tag)
      {
        this._tag = _tag;
      }

      /// <summary>
      /// The case constructors are internal, so code outside the assembly creates detail values
      /// through these factories.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      public static global::Da.Simulation.SimulationEventDetail NewStartJumps(global::Da.Simulation.StartJump[] item) => new global::Da.Simulation.SimulationEventDetail.StartJumps(item);
      /// <summary>
      /// A cheap tag test that needs no type check or cast; the other Is* properties follow the
      /// same pattern.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)] [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsStartJumps { [global::System.Diagnostics.DebuggerNonUserCode] get { return this._tag == 0; } }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      public static global::Da.Simulation.SimulationEventDetail NewFinishJumps(global::Da.Simulation.FinishJump[] item) => new global::Da.Simulation.SimulationEventDetail.FinishJumps(item);
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsFinishJumps {  [global::System.Diagnostics.DebuggerNonUserCode] get { return this._tag == 1; } }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      public static global::Da.Simulation.SimulationEventDetail NewEarlyActuals(global::Da.Simulation.EarlyActual[] item) => new global::Da.Simulation.SimulationEventDetail.EarlyActuals(item);
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsEarlyActuals {  [global::System.Diagnostics.DebuggerNonUserCode] get { return this._tag == 2; } }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
      public static global::Da.Simulation.SimulationEventDetail NewInterval(global::Da.Simulation.ActivityInterval[] item) => new global::Da.Simulation.SimulationEventDetail.Interval(item);
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsInterval {  [global::System.Diagnostics.DebuggerNonUserCode] get { return this._tag == 3; } }

      /// <summary>
      /// item2 is an F# value option, so a schedule edit carries either ValueNone or ValueSome with
      /// an int alongside the annotated event.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
      public static global::Da.Simulation.SimulationEventDetail NewScheduleEdit(global::Da.AnnotatedSyntheticEvent item1, global::Microsoft.FSharp.Core.FSharpValueOption<int> item2) => new global::Da.Simulation.SimulationEventDetail.ScheduleEdit(item1, item2);
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsScheduleEdit {  [global::System.Diagnostics.DebuggerNonUserCode] get { return this._tag == 4; } }

      /// <summary>
      /// Exposes the raw discriminator so callers can switch on it against the Tags constants
      /// instead of testing type by type.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public int Tag { [global::System.Diagnostics.DebuggerNonUserCode] get { return this._tag; } }

      /// <summary>
      /// The case numbers, for switching on Tag.
      /// </summary>
      public static class Tags
      {
        /// <summary>
        /// These values must stay equal to the numbers the case constructors pass to the base
        /// constructor and to the CompilationMapping indices on the factories, or switches on Tag
        /// will pick the wrong case.
        /// </summary>
        public const int StartJumps = 0;
        public const int FinishJumps = 1;
        public const int EarlyActuals = 2;
        public const int Interval = 3;
        public const int ScheduleEdit = 4;
      }

      /// <summary>
      /// The timeline reads the schedule-edit case under these names: such an event forms its own
      /// partition and has no per-activity sub-events.
      /// </summary>
      public bool IsExcess => this._tag == 4;
      public bool IsReady => this._tag == 4;

      /// <summary>
      /// Debugger text produced through F# structured "%A" formatting, so the debugger shows the
      /// case name with its payload.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal object __DebugDisplay() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Da.Simulation.SimulationEventDetail, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
      /// <summary>
      /// Also uses F# "%A" formatting, so ToString prints the case and its array or edit contents
      /// rather than the type name.
      /// </summary>
      public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Da.Simulation.SimulationEventDetail, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Da.Simulation.SimulationEventDetail>("%+A")).Invoke(this);

      /// <summary>
      /// Orders details by case first and hands same-case pairs to bks with no comparer.
      /// </summary>
      public int CompareTo(global::Da.Simulation.SimulationEventDetail obj)
      {
        if (((object)this) != null)
        {
            if (((object)obj) != null)
            {
                int tagResult = _tag;
                int otherTag = obj._tag;
                // The tag difference is returned as is, not clamped to -1 or 1: StartJumps (0)
                // against Interval (3) gives -3. Callers should only test the sign.
                return tagResult == otherTag ? bks(this, obj, null) : tagResult - otherTag;
            }
            return 1;
        }
        // A non-null value sorts after null, and two nulls compare as equal.
        return (((object)obj) != null) ? -1 : 0;
      }

      /// <summary>
      /// The cast throws InvalidCastException when obj is some other type; a null obj passes the
      /// cast and compares as smaller.
      /// </summary>
      public int CompareTo(object obj) => this.CompareTo((global::Da.Simulation.SimulationEventDetail)obj);

      /// <summary>
      /// Same ordering as the typed CompareTo, but same-case pairs go to bkt together with the
      /// supplied comparer.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        // Casting before the null test is fine, because a null reference casts to null without
        // throwing.
        var objTyped = (global::Da.Simulation.SimulationEventDetail)obj;
        if (((object)this) != null)
        {
            if (((object)((global::Da.Simulation.SimulationEventDetail)obj)) != null)
            {
                int tagResult = _tag;
                int otherTag = objTyped._tag;
                return tagResult == otherTag ? bkt(comp, this, objTyped, null) : tagResult - otherTag;
            }
            return 1;
        }
        return (((object)((global::Da.Simulation.SimulationEventDetail)obj)) != null) ? -1 : 0;
      }

      /// <summary>
      /// Returns 0 for a null reference; otherwise the hash comes from bku with the given comparer.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        return ((object)this) == null ? 0 : bku(comp, this, null);
      }

      /// <summary>
      /// Hashes through the F# generic equality comparer, so plain GetHashCode takes the same bku
      /// path as the comparer-based overload.
      /// </summary>
      public sealed override int GetHashCode() => this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Any obj that is not a SimulationEventDetail, including null, yields false. Matching
      /// details go to bkv with the comparer.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        if (((object)this) == null)
            return ((object)obj) == null;
        var other = obj as global::Da.Simulation.SimulationEventDetail;
        if (other != null)
            return bkv(this, other, comp, null);
        return false;
      }

      /// <summary>
      /// Two details are equal only when their tags match and their payloads compare equal case by
      /// case.
      /// </summary>
      public bool Equals(global::Da.Simulation.SimulationEventDetail obj)
      {
        if (((object)this) != null)
        {
            if (((object)obj) != null)
            {
                int tagResult = _tag;
                int otherTag = obj._tag;
                if (tagResult == otherTag)
                {
                    switch (this.Tag)
                    {
                        // The default branch handles tag 0 (StartJumps). The cast is valid only
                        // because the tags were checked equal just above.
                        default:
                            {
                                var thisDU = (global::Da.Simulation.SimulationEventDetail.StartJumps)(object)this;
                                var otherDU = (global::Da.Simulation.SimulationEventDetail.StartJumps)(object)obj;
                                // F# generic equality compares arrays element by element, so two
                                // separate arrays with equal contents count as equal.
                                return Runtime.HashCompare.GenericEqualityERIntrinsic(thisDU.item, otherDU.item);
                            }
                        case 1:
                            {
                                var thisDU = (global::Da.Simulation.SimulationEventDetail.FinishJumps)(object)this;
                                var otherDU = (global::Da.Simulation.SimulationEventDetail.FinishJumps)(object)obj;
                                return Runtime.HashCompare.GenericEqualityERIntrinsic(thisDU.item, otherDU.item);
                            }
                        case 2:
                            {
                                var thisDU = (global::Da.Simulation.SimulationEventDetail.EarlyActuals)(object)this;
                                var otherDU = (global::Da.Simulation.SimulationEventDetail.EarlyActuals)(object)obj;
                                return Runtime.HashCompare.GenericEqualityERIntrinsic(thisDU.item, otherDU.item);
                            }
                        case 3:
                            {
                                var thisDU = (global::Da.Simulation.SimulationEventDetail.Interval)(object)this;
                                var otherDU = (global::Da.Simulation.SimulationEventDetail.Interval)(object)obj;
                                return Runtime.HashCompare.GenericEqualityERIntrinsic(thisDU.item, otherDU.item);
                            }
                        case 4:
                            {
                                var thisDU = (global::Da.Simulation.SimulationEventDetail.ScheduleEdit)(object)this;
                                var otherDU = (global::Da.Simulation.SimulationEventDetail.ScheduleEdit)(object)obj;
                                // Equal only when the events match through their own Equals and
                                // both optional ints match, so ValueNone differs from ValueSome 0.
                                return thisDU.item1.Equals(otherDU.item1) && Runtime.HashCompare.GenericEqualityERIntrinsic(thisDU.item2, otherDU.item2);
                            }
                    }
                }
                // Different tags mean different cases, so the payloads are never compared.
                return false;
            }
            return false;
        }
        else
            return ((object)obj) == null;
      }

      /// <summary>
      /// The as-cast turns a foreign type into null, and the typed Equals then returns false for a
      /// non-null receiver.
      /// </summary>
      public sealed override bool Equals(object obj) => this.Equals(obj as global::Da.Simulation.SimulationEventDetail);

      /// <summary>
      /// Tag-0 case holding the StartJump array; it passes 0 to the base constructor.
      /// </summary>
      [global::System.Serializable]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(SimulationEventDetail.StartJumpsDebugView))]
      [global::System.Runtime.CompilerServices.SpecialName]
      public class StartJumps : global::Da.Simulation.SimulationEventDetail
      {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Da.Simulation.StartJump[] item;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal StartJumps(global::Da.Simulation.StartJump[] item) : base(0) { this.item = item; }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public global::Da.Simulation.StartJump[] Item { [global::System.Diagnostics.DebuggerNonUserCode()] get { return this.item; } }
      }

      [global::System.Serializable]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(SimulationEventDetail.FinishJumpsDebugView))]
      [global::System.Runtime.CompilerServices.SpecialName]
      public partial class FinishJumps : global::Da.Simulation.SimulationEventDetail
      {
        /// <summary>
        /// Tag-1 case; it passes 1 to the base constructor and keeps its FinishJump array in item.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Da.Simulation.FinishJump[] item;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal FinishJumps(global::Da.Simulation.FinishJump[] item) : base(1) { this.item = item; }
      }
    }

    public partial struct FinishJump : global::System.IEquatable<global::Da.Simulation.FinishJump>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Da.Simulation.FinishJump>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Compares fields in declaration order with short-circuiting. Only criticality uses the
        /// supplied comparer, and a boxed value of another type gives false.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => obj is global::Da.Simulation.FinishJump x && this.activityId == x.activityId && this.newFinish == x.newFinish && this.isPostponement == x.isPostponement && this.criticality.Equals(x.criticality, comp);
        /// <summary>
        /// Stores the arguments unchanged, with no range or consistency checks between newFinish
        /// and isPostponement.
        /// </summary>
        public FinishJump(int activityId, int newFinish, bool isPostponement, global::Da.Simulation.Criticality criticality)
        {
          this.activityId = activityId;
          this.newFinish = newFinish;
          this.isPostponement = isPostponement;
          this.criticality = criticality;
        }
        public int ActivityId { get { return this.activityId; } }
        public int NewFinish { get { return this.newFinish; } }
        public bool IsPostponement { get { return this.isPostponement; } }
        public global::Da.Simulation.Criticality Criticality { get { return this.criticality; } }
        /// <summary>
        /// Same field test as the comparer overload, but criticality uses its own default Equals.
        /// </summary>
        public bool Equals(global::Da.Simulation.FinishJump obj) => 
            this.activityId == obj.activityId &&
            this.newFinish == obj.newFinish &&
            this.isPostponement == obj.isPostponement &&
            this.criticality.Equals(obj.criticality);
        /// <summary>
        /// Unboxes only a real FinishJump; null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is global::Da.Simulation.FinishJump x && this.Equals(x);
    }

    /// <summary>
    /// Value record pairing an activity with an interval status and a criticality; ordering,
    /// hashing and equality all use exactly these three fields.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.Struct]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public struct ActivityInterval : global::System.IEquatable<global::Da.Simulation.ActivityInterval>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Da.Simulation.ActivityInterval>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Fields are internal and writable inside the assembly, while outside code reads them only
        /// through the getters below.
        /// </summary>
        internal int activityId;
        internal global::Da.Simulation.IntervalStatus status;
        internal global::Da.Simulation.Criticality criticality;
        /// <summary>
        /// Boxes the argument and uses the F# generic comparer, so typed and untyped comparisons
        /// order the same way.
        /// </summary>
        public int CompareTo(global::Da.Simulation.ActivityInterval obj) => this.CompareTo((object)obj, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => this.CompareTo((global::Da.Simulation.ActivityInterval)obj);
        /// <summary>
        /// Lexicographic order: activityId, then status, then criticality. For example, (3, status
        /// 1) against (3, status 2) ties on id and returns negative from status, and criticality is
        /// never consulted.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
          // Unboxing a null obj throws NullReferenceException, and an obj of another type throws
          // InvalidCastException.
          var other = (global::Da.Simulation.ActivityInterval)obj;
          int result = this.activityId.CompareTo(other.activityId);
          if (result != 0)
              return result;
          // Status is compared by its underlying int, so the numeric order of the enum values sets
          // the sort order.
          result = ((int)this.status).CompareTo((int)other.status);
          if (result != 0)
              return result;
          return this.criticality.CompareTo((object)other.criticality, comp);
        }
        /// <summary>
        /// Folds the fields in reverse declaration order, starting from 0. Each step shifts the
        /// running hash left by 6 and right by 2, adds the field's value and adds the constant. In
        /// the default unchecked context these additions wrap instead of throwing.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
          int hash = 0;
          // The first step has hash 0, so it reduces to the constant plus criticality's hash.
          hash = -1640531527 + (this.criticality.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + ((int)this.status + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (this.activityId + ((hash << 6) + (hash >> 2)));
          return hash;
        }
        /// <summary>
        /// Uses the F# generic equality comparer, so the plain hash matches the comparer-based one
        /// for the same value.
        /// </summary>
        public override int GetHashCode() => this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Equal values give equal hashes here because this test and the hash use the same three
        /// fields.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => obj is global::Da.Simulation.ActivityInterval x && this.activityId == x.activityId && this.status == x.status && this.criticality.Equals(x.criticality, comp);
        public ActivityInterval(int activityId, global::Da.Simulation.IntervalStatus status, global::Da.Simulation.Criticality criticality)
        {
          this.activityId = activityId;
          this.status = status;
          this.criticality = criticality;
        }
        public int ActivityId { get { return this.activityId; } }
        public global::Da.Simulation.IntervalStatus Status { get { return this.status; } }
        public global::Da.Simulation.Criticality Criticality { get { return this.criticality; } }
        public bool Equals(global::Da.Simulation.ActivityInterval obj) => 
            this.activityId == obj.activityId && 
            this.status == obj.status && 
            this.criticality.Equals(obj.criticality);
        public override bool Equals(object obj) => obj is global::Da.Simulation.ActivityInterval x && this.Equals(x);
    }

    /// <summary>
    /// Value record describing an activity's early actual: a forecast, a working-time delta,
    /// whether it concerns a start, whether that start is forced, and a criticality.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    [global::Microsoft.FSharp.Core.Struct]
    public struct EarlyActual : global::System.IEquatable<global::Da.Simulation.EarlyActual>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Da.Simulation.EarlyActual>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// All six fields take part in ordering, hashing and equality, so adding a field means
        /// updating CompareTo, GetHashCode and both Equals overloads together.
        /// </summary>
        internal int activityId;
        internal int forecast;
        internal int workingTimeDelta;
        internal bool isStart;
        internal bool forcedStart;
        internal global::Da.Simulation.Criticality criticality;
        public int CompareTo(global::Da.Simulation.EarlyActual obj) => this.CompareTo((object)obj, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => this.CompareTo((global::Da.Simulation.EarlyActual)obj);
        /// <summary>
        /// Lexicographic over six fields in declaration order. Two actuals for activity 5 with
        /// forecasts 10 and 12 order by forecast alone, and the later fields are checked only while
        /// every earlier one ties.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
          var other = (global::Da.Simulation.EarlyActual)obj;
          int result = this.activityId.CompareTo(other.activityId);
          if (result != 0)
              return result;
          result = this.forecast.CompareTo(other.forecast);
          if (result != 0)
              return result;
          result = this.workingTimeDelta.CompareTo(other.workingTimeDelta);
          if (result != 0)
              return result;
          // Boolean CompareTo ranks false before true, so for the same earlier fields an end
          // actual sorts before a start actual.
          result = this.isStart.CompareTo(other.isStart);
          if (result != 0)
              return result;
          result = this.forcedStart.CompareTo(other.forcedStart);
          if (result != 0)
              return result;
          return this.criticality.CompareTo((object)other.criticality, comp);
        }
        /// <summary>
        /// Same fold as ActivityInterval, but over six fields, with criticality folded first and
        /// activityId last.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
          int hash = 0;
          hash = -1640531527 + (this.criticality.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          // Booleans enter the fold as 1 or 0.
          hash = -1640531527 + ((this.forcedStart ? 1 : 0) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + ((this.isStart ? 1 : 0) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (this.workingTimeDelta + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (this.forecast + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (this.activityId + ((hash << 6) + (hash >> 2)));
          return hash;
        }
        public override int GetHashCode() => this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Compares fields in declaration order and stops at the first mismatch; criticality alone
        /// uses the supplied comparer.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => obj is global::Da.Simulation.EarlyActual x && this.activityId == x.activityId && this.forecast == x.forecast && this.workingTimeDelta == x.workingTimeDelta && this.isStart == x.isStart && this.forcedStart == x.forcedStart && this.criticality.Equals(x.criticality, comp);
        public EarlyActual(int activityId, int forecast, int workingTimeDelta, bool isStart, bool forcedStart, global::Da.Simulation.Criticality criticality)
        {
          this.activityId = activityId;
          this.forecast = forecast;
          this.workingTimeDelta = workingTimeDelta;
          this.isStart = isStart;
          this.forcedStart = forcedStart;
          this.criticality = criticality;
        }

        public int ActivityId => this.activityId;
        public int Forecast => this.forecast;
        public int WorkingTimeDelta => this.workingTimeDelta;
        public bool IsStart => this.isStart;
        public bool ForcedStart => this.forcedStart;
        public global::Da.Simulation.Criticality Criticality => this.criticality;
        public bool Equals(global::Da.Simulation.EarlyActual obj) =>
            this.activityId == obj.activityId &&
            this.forecast == obj.forecast &&
            this.workingTimeDelta == obj.workingTimeDelta &&
            this.isStart == obj.isStart &&
            this.forcedStart == obj.forcedStart &&
            this.criticality.Equals(obj.criticality);
        /// <summary>
        /// Unboxes only a real EarlyActual; null or a foreign type gives false without throwing.
        /// </summary>
        public override bool Equals(object obj) => obj is global::Da.Simulation.EarlyActual x && this.Equals(x);
    }
  }
}
