/*
 * Models a closed set of thirteen event cases, each wrapping one event value, in the shape
 * FSharp.Core expects of a union type. Each nested case class passes a fixed integer tag (0 to 12)
 * to the base constructor. That tag drives the Is* properties, ordering, hashing and equality, and
 * the case constructors are internal, so code outside the assembly builds values only through the
 * static New* factories. Comparison and equality first compare tags, then cast the other value to
 * the same case and delegate to the wrapped item, using FSharp.Core's generic helpers for the two
 * cases whose item is a MultiEditEvent. Debugger views go through per-case proxy classes that
 * expose only Item.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Da
{
  /// <summary>
  /// The SumType mapping lets FSharp.Core reflection and the %A formatter used by ToString
  /// recognise the nested classes as union cases rather than ordinary subclasses. DebuggerDisplay
  /// routes the debugger's one-line summary through __DebugDisplay.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.SumType)]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Serializable]
  public abstract class AnnotatedSyntheticEvent :
    IComparable,
    IComparable<AnnotatedSyntheticEvent>,
    IEquatable<AnnotatedSyntheticEvent>,
    IStructuralComparable,
    IStructuralEquatable
  {
    #region PublicNestedTypes


    /// <summary>
    /// Case with tag 0, wrapping a StructureChangedEvent. Its DebuggerTypeProxy makes the debugger
    /// show the Item property instead of the raw field.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedStructureChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedStructureChanged : AnnotatedSyntheticEvent
    {
      /// <summary>
      /// Hidden from the debugger because the proxy already shows the same value as Item. The base
      /// class's equality, hash and comparison read this field directly, not the property.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly StructureChangedEvent item;

      /// <summary>
      /// Internal, so outside the assembly this case can only be built through
      /// NewAnnotatedStructureChanged. Passing 0 ties the instance to tag 0, which
      /// IsAnnotatedStructureChanged and the tag-first ordering rely on.
      /// </summary>
      [DebuggerNonUserCode]
      internal AnnotatedStructureChanged(StructureChangedEvent item) : base(0)
      {
        this.item = item;
      }

      /// <summary>
      /// The Field mapping (case 0, field 0) is how FSharp.Core reflection locates the single
      /// payload of this case.
      /// </summary>
      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      public StructureChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 1, wrapping a StructureInvertedEvent; it sorts after every tag 0 value
    /// regardless of the items.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedStructureInvertedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedStructureInverted : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly StructureInvertedEvent item;

      /// <summary>
      /// The tag 1 passed here must match the UnionCase 1 mapping on NewAnnotatedStructureInverted
      /// and the Tag == 1 test in IsAnnotatedStructureInverted. If they drift apart, case checks
      /// and casts in the comparison code go wrong.
      /// </summary>
      [DebuggerNonUserCode]
      internal AnnotatedStructureInverted(StructureInvertedEvent item) : base(1)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      public StructureInvertedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 2, wrapping a CalendarEditedEvent.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedCalendarEditedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedCalendarEdited : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly CalendarEditedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedCalendarEdited(CalendarEditedEvent item) : base(2)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      public CalendarEditedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 3. Its payload type is ActivityCalendarReassignedEvent, whose name differs
    /// from the case name, so search by this class when tracing where such events are wrapped.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedCalendarReassignedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedCalendarReassigned : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ActivityCalendarReassignedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedCalendarReassigned(ActivityCalendarReassignedEvent item) : base(3)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      public ActivityCalendarReassignedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 4, wrapping an ActivityTypeChangedEvent.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedActivityTypeChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedActivityTypeChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ActivityTypeChangedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedActivityTypeChanged(ActivityTypeChangedEvent item) : base(4)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
      public ActivityTypeChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 5, wrapping a ConstraintChangedEvent.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedConstraintChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedConstraintChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ConstraintChangedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedConstraintChanged(ConstraintChangedEvent item) : base(5)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
      public ConstraintChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 6. Its payload is the generic MultiEditEvent instantiated with bool,
    /// ActualStartImproperlyChangedEvent and an optional int. For that reason comparison, hashing
    /// and equality reach it through FSharp.Core's generic intrinsics instead of calling methods on
    /// the item.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedActualStartImproperlyChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedActualStartImproperlyChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly MultiEditEvent<bool, ActualStartImproperlyChangedEvent, FSharpValueOption<int>> item;

      /// <summary>
      /// Takes the fully instantiated MultiEditEvent, so a MultiEditEvent with other type arguments
      /// cannot be wrapped in this case.
      /// </summary>
      [DebuggerNonUserCode]
      internal AnnotatedActualStartImproperlyChanged(MultiEditEvent<bool, ActualStartImproperlyChangedEvent, FSharpValueOption<int>> item) : base(6)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
      public MultiEditEvent<bool, ActualStartImproperlyChangedEvent, FSharpValueOption<int>> Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 7, with the same payload shape as tag 6 but carrying
    /// ActualFinishImproperlyChangedEvent. It uses the same generic intrinsics in the comparison
    /// and equality code.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedActualFinishImproperlyChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedActualFinishImproperlyChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly MultiEditEvent<bool, ActualFinishImproperlyChangedEvent, FSharpValueOption<int>> item;

      [DebuggerNonUserCode]
      internal AnnotatedActualFinishImproperlyChanged(MultiEditEvent<bool, ActualFinishImproperlyChangedEvent, FSharpValueOption<int>> item) : base(7)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
      public MultiEditEvent<bool, ActualFinishImproperlyChangedEvent, FSharpValueOption<int>> Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 8, wrapping a ForecastDurationChangedEvent.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedForecastDurationChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedForecastDurationChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ForecastDurationChangedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedForecastDurationChanged(ForecastDurationChangedEvent item) : base(8)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
      public ForecastDurationChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 9, wrapping an ActivityWbsNodeChangedEvent.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedActivityWbsNodeChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedActivityWbsNodeChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ActivityWbsNodeChangedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedActivityWbsNodeChanged(ActivityWbsNodeChangedEvent item) : base(9)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
      public ActivityWbsNodeChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 10, wrapping an ActivityNameChangedEvent.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedActivityNameChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedActivityNameChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ActivityNameChangedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedActivityNameChanged(ActivityNameChangedEvent item) : base(10)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
      public ActivityNameChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 11, wrapping a LagChangedEvent.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedLagChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedLagChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly LagChangedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedLagChanged(LagChangedEvent item) : base(11)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 11, 0)]
      public LagChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Case with tag 12, the highest tag, so under CompareTo a value of this case sorts after
    /// values of every other case.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(AnnotatedSyntheticEvent.AnnotatedWbsNodeNameChangedDebugTypeProxy))]
    [Serializable]
    public class AnnotatedWbsNodeNameChanged : AnnotatedSyntheticEvent
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly WbsNodeNameChangedEvent item;

      [DebuggerNonUserCode]
      internal AnnotatedWbsNodeNameChanged(WbsNodeNameChangedEvent item) : base(12)
      {
        this.item = item;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 12, 0)]
      public WbsNodeNameChangedEvent Item { [DebuggerNonUserCode] get => item; }
    }

    /// <summary>
    /// Debugger view for the tag 0 case. The debugger constructs it with the event instance and
    /// displays its public members, so only Item appears.
    /// </summary>
    internal class AnnotatedStructureChangedDebugTypeProxy
    {
      /// <summary>
      /// Hidden so the expanded view lists just Item and not the wrapped case object a second time.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedStructureChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedStructureChangedDebugTypeProxy(AnnotatedStructureChanged obj)
      {
        _obj = obj;
      }

      /// <summary>
      /// Reads the internal field directly, which the proxy can do because it is nested in the same
      /// type.
      /// </summary>
      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      public StructureChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 1 case, built the same way as the other proxies: hold the case
    /// object, expose its item.
    /// </summary>
    internal class AnnotatedStructureInvertedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedStructureInverted _obj;

      [DebuggerNonUserCode]
      public AnnotatedStructureInvertedDebugTypeProxy(AnnotatedStructureInverted obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      public StructureInvertedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 2 case.
    /// </summary>
    internal class AnnotatedCalendarEditedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedCalendarEdited _obj;

      [DebuggerNonUserCode]
      public AnnotatedCalendarEditedDebugTypeProxy(AnnotatedCalendarEdited obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      public CalendarEditedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 3 case, exposing the ActivityCalendarReassignedEvent payload.
    /// </summary>
    internal class AnnotatedCalendarReassignedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedCalendarReassigned _obj;

      [DebuggerNonUserCode]
      public AnnotatedCalendarReassignedDebugTypeProxy(AnnotatedCalendarReassigned obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      public ActivityCalendarReassignedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 4 case.
    /// </summary>
    internal class AnnotatedActivityTypeChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedActivityTypeChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedActivityTypeChangedDebugTypeProxy(AnnotatedActivityTypeChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
      public ActivityTypeChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 5 case.
    /// </summary>
    internal class AnnotatedConstraintChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedConstraintChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedConstraintChangedDebugTypeProxy(AnnotatedConstraintChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
      public ConstraintChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 6 case; Item shows the whole MultiEditEvent, so its own members
    /// appear one level further down.
    /// </summary>
    internal class AnnotatedActualStartImproperlyChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedActualStartImproperlyChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedActualStartImproperlyChangedDebugTypeProxy(AnnotatedActualStartImproperlyChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
      public MultiEditEvent<bool, ActualStartImproperlyChangedEvent, FSharpValueOption<int>> Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 7 case, shaped like the tag 6 view.
    /// </summary>
    internal class AnnotatedActualFinishImproperlyChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedActualFinishImproperlyChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedActualFinishImproperlyChangedDebugTypeProxy(AnnotatedActualFinishImproperlyChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
      public MultiEditEvent<bool, ActualFinishImproperlyChangedEvent, FSharpValueOption<int>> Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 8 case.
    /// </summary>
    internal class AnnotatedForecastDurationChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedForecastDurationChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedForecastDurationChangedDebugTypeProxy(AnnotatedForecastDurationChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
      public ForecastDurationChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 9 case.
    /// </summary>
    internal class AnnotatedActivityWbsNodeChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedActivityWbsNodeChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedActivityWbsNodeChangedDebugTypeProxy(AnnotatedActivityWbsNodeChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
      public ActivityWbsNodeChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 10 case.
    /// </summary>
    internal class AnnotatedActivityNameChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedActivityNameChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedActivityNameChangedDebugTypeProxy(AnnotatedActivityNameChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
      public ActivityNameChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 11 case.
    /// </summary>
    internal class AnnotatedLagChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedLagChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedLagChangedDebugTypeProxy(AnnotatedLagChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 11, 0)]
      public LagChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }

    /// <summary>
    /// Debugger view for the tag 12 case, the last of the per-case proxies.
    /// </summary>
    internal class AnnotatedWbsNodeNameChangedDebugTypeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AnnotatedWbsNodeNameChanged _obj;

      [DebuggerNonUserCode]
      public AnnotatedWbsNodeNameChangedDebugTypeProxy(AnnotatedWbsNodeNameChanged obj)
      {
        _obj = obj;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 12, 0)]
      public WbsNodeNameChangedEvent Item { [DebuggerNonUserCode] get => _obj.item; }
    }
    #endregion

    /// <summary>
    /// Case number fixed at construction. It is readonly, so an instance never changes case, and
    /// equal tags are what make the per-case casts in CompareTo and Equals succeed.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Internal, so only code in this assembly can supply a tag; each nested case passes its own
    /// constant.
    /// </summary>
    [DebuggerNonUserCode]
    internal AnnotatedSyntheticEvent(int _tag)
    {
      this._tag = _tag;
    }

    /// <summary>
    /// Returns the base type, so callers hold the union and tell cases apart by Tag, the Is*
    /// properties or a type test on the nested class.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedStructureChanged(StructureChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedStructureChanged(item);

    /// <summary>
    /// True only when Tag is 0. It reads the tag rather than testing the runtime type, so it
    /// depends on the constructor having passed the matching constant.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAnnotatedStructureChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 0;
    }

    /// <summary>
    /// Factory for tag 1; like every New* method, each call allocates a new case object.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedStructureInverted(StructureInvertedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedStructureInverted(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedStructureInverted
    {
      [DebuggerNonUserCode]
      get => Tag == 1;
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedCalendarEdited(CalendarEditedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedCalendarEdited(item);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAnnotatedCalendarEdited
    {
      [DebuggerNonUserCode]
      get => Tag == 2;
    }

    /// <summary>
    /// Takes ActivityCalendarReassignedEvent; the UnionCase index 3 matches the tag the case
    /// constructor passes.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedCalendarReassigned(ActivityCalendarReassignedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedCalendarReassigned(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedCalendarReassigned
    {
      [DebuggerNonUserCode]
      get => Tag == 3;
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedActivityTypeChanged(ActivityTypeChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedActivityTypeChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedActivityTypeChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 4;
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedConstraintChanged(ConstraintChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedConstraintChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedConstraintChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 5;
    }

    /// <summary>
    /// Factory for tag 6, taking the MultiEditEvent payload as is; the wrapped value is stored in
    /// the readonly field and never replaced afterwards.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedActualStartImproperlyChanged(MultiEditEvent<bool, ActualStartImproperlyChangedEvent, FSharpValueOption<int>> item) =>
      new AnnotatedSyntheticEvent.AnnotatedActualStartImproperlyChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedActualStartImproperlyChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 6;
    }

    /// <summary>
    /// Factory for tag 7, the finish-side counterpart of tag 6.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedActualFinishImproperlyChanged(MultiEditEvent<bool, ActualFinishImproperlyChangedEvent, FSharpValueOption<int>> item) =>
      new AnnotatedSyntheticEvent.AnnotatedActualFinishImproperlyChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedActualFinishImproperlyChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 7;
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedForecastDurationChanged(ForecastDurationChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedForecastDurationChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedForecastDurationChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 8;
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedActivityWbsNodeChanged(ActivityWbsNodeChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedActivityWbsNodeChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedActivityWbsNodeChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 9;
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedActivityNameChanged(ActivityNameChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedActivityNameChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedActivityNameChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 10;
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedLagChanged(LagChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedLagChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedLagChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 11;
    }

    /// <summary>
    /// Factory for tag 12, the last union case index.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 12)]
    public static AnnotatedSyntheticEvent
      NewAnnotatedWbsNodeNameChanged(WbsNodeNameChangedEvent item) =>
      new AnnotatedSyntheticEvent.AnnotatedWbsNodeNameChanged(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAnnotatedWbsNodeNameChanged
    {
      [DebuggerNonUserCode]
      get => Tag == 12;
    }

    /// <summary>
    /// Public read of _tag, used by every Is* property. Hidden from the debugger view so the
    /// expanded object shows the proxy's Item instead.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag
    {
      [DebuggerNonUserCode]
      get => _tag;
    }

    /// <summary>
    /// Formats through FSharp.Core's %A structured printer with the + flag and a 0.8 width and
    /// precision setting. The nq in the DebuggerDisplay expression makes the debugger show the text
    /// without surrounding quotes.
    /// </summary>
    [DebuggerNonUserCode]
    internal object __DebugDisplay() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AnnotatedSyntheticEvent, string>>(
        new PrintfFormat<FSharpFunc<AnnotatedSyntheticEvent, string>, Unit, string, string, string>("%+0.8A"))
      .Invoke(this);

    /// <summary>
    /// Uses %+A, the same structured printer without the width and precision setting, so the text
    /// names the case and prints the wrapped item's formatted contents.
    /// </summary>
    public override string ToString() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AnnotatedSyntheticEvent, string>>(
        new PrintfFormat<FSharpFunc<AnnotatedSyntheticEvent, string>, Unit, string, string, AnnotatedSyntheticEvent>("%+A"))
      .Invoke(this);

    /// <summary>
    /// Supplies FSharp.Core's generic comparer and hands off to the three-argument overload, which
    /// does all the work.
    /// </summary>
    public int CompareTo(AnnotatedSyntheticEvent obj) =>
      CompareTo((object)obj, LanguagePrimitives.GenericComparer);

    /// <summary>
    /// A non-null argument of any other type makes the cast throw InvalidCastException. A null
    /// argument becomes a null event, and the core overload then returns 1.
    /// </summary>
    public int CompareTo(object obj) =>
      CompareTo((AnnotatedSyntheticEvent)obj);

    /// <summary>
    /// Orders first by case tag, then within a case by the wrapped item using comp.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      // Throws InvalidCastException when obj is of an unrelated type; null passes through as null.
      var other = (AnnotatedSyntheticEvent)obj;

      // Any event sorts after null.
      if (other == null)
      {
        return 1;
      }

      // Different cases are ordered by tag alone. Example: this is
      // AnnotatedForecastDurationChanged (tag 8) and other is AnnotatedCalendarReassigned (tag 3);
      // 8 - 3 = 5, positive, so this sorts after. With tags 0 to 12 the difference stays between
      // -12 and 12.
      if (_tag != other._tag)
      {
        return _tag - other._tag;
      }

      // Tags are equal here, so casting other to this value's case class matches the case the tag
      // belongs to.
      switch (this)
      {
        // The item's own CompareTo receives comp, so the comparer choice carries down into the
        // payload's comparison.
        case AnnotatedStructureChanged self:
          return self.item.CompareTo(((AnnotatedStructureChanged)other).item, comp);
        case AnnotatedStructureInverted self:
          return self.item.CompareTo(((AnnotatedStructureInverted)other).item, comp);
        case AnnotatedCalendarEdited self:
          return self.item.CompareTo(((AnnotatedCalendarEdited)other).item, comp);
        case AnnotatedCalendarReassigned self:
          return self.item.CompareTo(((AnnotatedCalendarReassigned)other).item, comp);
        case AnnotatedActivityTypeChanged self:
          return self.item.CompareTo(((AnnotatedActivityTypeChanged)other).item, comp);
        case AnnotatedConstraintChanged self:
          return self.item.CompareTo(((AnnotatedConstraintChanged)other).item, comp);
        // The MultiEditEvent payload is compared through FSharp.Core's generic comparison with
        // comp, which walks the generic type structurally.
        case AnnotatedActualStartImproperlyChanged self:
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            comp, self.item, ((AnnotatedActualStartImproperlyChanged)other).item);
        case AnnotatedActualFinishImproperlyChanged self:
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            comp, self.item, ((AnnotatedActualFinishImproperlyChanged)other).item);
        case AnnotatedForecastDurationChanged self:
          return self.item.CompareTo(((AnnotatedForecastDurationChanged)other).item, comp);
        case AnnotatedActivityWbsNodeChanged self:
          return self.item.CompareTo(((AnnotatedActivityWbsNodeChanged)other).item, comp);
        case AnnotatedActivityNameChanged self:
          return self.item.CompareTo(((AnnotatedActivityNameChanged)other).item, comp);
        case AnnotatedLagChanged self:
          return self.item.CompareTo(((AnnotatedLagChanged)other).item, comp);
        case AnnotatedWbsNodeNameChanged self:
          return self.item.CompareTo(((AnnotatedWbsNodeNameChanged)other).item, comp);
        // Reached only for a subclass outside the thirteen listed cases; such values compare as
        // equal.
        default:
          return 0;
      }
    }

    /// <summary>
    /// Hashes the wrapped item with comp, then mixes in the tag so that equal items in different
    /// cases usually hash apart.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int itemHash;

      switch (this)
      {
        case AnnotatedStructureChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedStructureInverted self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedCalendarEdited self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedCalendarReassigned self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedActivityTypeChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedConstraintChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        // The generic MultiEditEvent payload is hashed through FSharp.Core's generic hashing with
        // comp.
        case AnnotatedActualStartImproperlyChanged self:
          itemHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, self.item);
          break;
        case AnnotatedActualFinishImproperlyChanged self:
          itemHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, self.item);
          break;
        case AnnotatedForecastDurationChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedActivityWbsNodeChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedActivityNameChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedLagChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        case AnnotatedWbsNodeNameChanged self:
          itemHash = self.item.GetHashCode(comp);
          break;
        // An unlisted subclass hashes to 0 without the tag mixing below.
        default:
          return 0;
      }

      // Adds a fixed offset, the item hash and a tag term, wrapping on overflow. Example: tag 5
      // gives (5 << 6) + (5 >> 2) = 320 + 1 = 321, so the result is -1640531527 + itemHash + 321.
      return unchecked(-1640531527 + (itemHash + ((_tag << 6) + (_tag >> 2))));
    }

    /// <summary>
    /// Sealed so no case can override it, and it hashes with FSharp.Core's generic equality
    /// comparer, keeping one hashing path for all cases.
    /// </summary>
    public sealed override int GetHashCode() =>
      GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Structural equality with a caller-supplied comparer: the tags must match, then the items
    /// must be equal under comp.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      // The type pattern fails for null and for unrelated types, and a tag mismatch means
      // different cases, so all of these return false without looking at items.
      if (!(obj is AnnotatedSyntheticEvent other) || _tag != other._tag)
      {
        return false;
      }

      // Equal tags guarantee that the casts in each branch target the other value's actual case
      // class.
      switch (this)
      {
        case AnnotatedStructureChanged self:
          return self.item.Equals(((AnnotatedStructureChanged)other).item, comp);
        case AnnotatedStructureInverted self:
          return self.item.Equals(((AnnotatedStructureInverted)other).item, comp);
        case AnnotatedCalendarEdited self:
          return self.item.Equals(((AnnotatedCalendarEdited)other).item, comp);
        case AnnotatedCalendarReassigned self:
          return self.item.Equals(((AnnotatedCalendarReassigned)other).item, comp);
        case AnnotatedActivityTypeChanged self:
          return self.item.Equals(((AnnotatedActivityTypeChanged)other).item, comp);
        case AnnotatedConstraintChanged self:
          return self.item.Equals(((AnnotatedConstraintChanged)other).item, comp);
        // The MultiEditEvent payload is compared with FSharp.Core's generic equality under comp.
        case AnnotatedActualStartImproperlyChanged self:
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(
            comp, self.item, ((AnnotatedActualStartImproperlyChanged)other).item);
        case AnnotatedActualFinishImproperlyChanged self:
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(
            comp, self.item, ((AnnotatedActualFinishImproperlyChanged)other).item);
        case AnnotatedForecastDurationChanged self:
          return self.item.Equals(((AnnotatedForecastDurationChanged)other).item, comp);
        case AnnotatedActivityWbsNodeChanged self:
          return self.item.Equals(((AnnotatedActivityWbsNodeChanged)other).item, comp);
        case AnnotatedActivityNameChanged self:
          return self.item.Equals(((AnnotatedActivityNameChanged)other).item, comp);
        case AnnotatedLagChanged self:
          return self.item.Equals(((AnnotatedLagChanged)other).item, comp);
        case AnnotatedWbsNodeNameChanged self:
          return self.item.Equals(((AnnotatedWbsNodeNameChanged)other).item, comp);
        // Unlisted subclasses are never equal, even to themselves, under this overload.
        default:
          return false;
      }
    }

    /// <summary>
    /// Typed equality without a comparer; each branch uses the item's own Equals.
    /// </summary>
    public bool Equals(AnnotatedSyntheticEvent obj)
    {
      // Null or a different case gives false before any item is inspected.
      if (obj == null || _tag != obj._tag)
      {
        return false;
      }

      switch (this)
      {
        case AnnotatedStructureChanged self:
          return self.item.Equals(((AnnotatedStructureChanged)obj).item);
        case AnnotatedStructureInverted self:
          return self.item.Equals(((AnnotatedStructureInverted)obj).item);
        case AnnotatedCalendarEdited self:
          return self.item.Equals(((AnnotatedCalendarEdited)obj).item);
        case AnnotatedCalendarReassigned self:
          return self.item.Equals(((AnnotatedCalendarReassigned)obj).item);
        case AnnotatedActivityTypeChanged self:
          return self.item.Equals(((AnnotatedActivityTypeChanged)obj).item);
        case AnnotatedConstraintChanged self:
          return self.item.Equals(((AnnotatedConstraintChanged)obj).item);
        // The generic payload goes through FSharp.Core's ER generic equality intrinsic, since
        // MultiEditEvent is compared here without a comparer argument.
        case AnnotatedActualStartImproperlyChanged self:
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
            self.item, ((AnnotatedActualStartImproperlyChanged)obj).item);
        case AnnotatedActualFinishImproperlyChanged self:
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
            self.item, ((AnnotatedActualFinishImproperlyChanged)obj).item);
        case AnnotatedForecastDurationChanged self:
          return self.item.Equals(((AnnotatedForecastDurationChanged)obj).item);
        case AnnotatedActivityWbsNodeChanged self:
          return self.item.Equals(((AnnotatedActivityWbsNodeChanged)obj).item);
        case AnnotatedActivityNameChanged self:
          return self.item.Equals(((AnnotatedActivityNameChanged)obj).item);
        case AnnotatedLagChanged self:
          return self.item.Equals(((AnnotatedLagChanged)obj).item);
        case AnnotatedWbsNodeNameChanged self:
          return self.item.Equals(((AnnotatedWbsNodeNameChanged)obj).item);
        // As in the comparer overload, an unlisted subclass is never equal.
        default:
          return false;
      }
    }

    /// <summary>
    /// Sealed and forwarded to the typed overload, so null and non-event arguments return false and
    /// all cases share one equality path.
    /// </summary>
    public sealed override bool Equals(object obj) =>
      obj is AnnotatedSyntheticEvent other && Equals(other);
  }
}
