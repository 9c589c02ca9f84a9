/*
 * Defines the data for one update period of a schedule. A two-case struct union marks a slot as
 * either a wrapped synthetic event or a remaining-duration update. A minutes-based period boundary
 * and an immutable record complete it; the record bundles the snapshots before and after the
 * period with actual starts, finishes and synthetic-event slots. The slot union supplies its own
 * ordering, hashing and equality, which all look at the case tag first and consult the wrapped
 * event only when both sides are the event case. The record compares by reference and takes its
 * period ends from the two snapshots' data dates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Da
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class Customization
  {
    /// <summary>
    /// Case 0 carries a SyntheticEvent in item, while case 1, RemDurationUpdates, carries nothing
    /// and leaves item null. Comparison subtracts tags, so every case-0 slot sorts before every
    /// case-1 slot.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Struct]
    public struct SyntheticEventSlot : IEquatable<SyntheticEventSlot>, IStructuralEquatable, IComparable<SyntheticEventSlot>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Meaningful only when _tag is 0; the case-1 constructor stores null here, so reading Item
      /// on a RemDurationUpdates slot gives null.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SyntheticEvent item;

      /// <summary>
      /// 0 for a synthetic event and 1 for RemDurationUpdates; every comparison, hash and equality
      /// method branches on it first.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _tag;

      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      public static SyntheticEventSlot NewSyntheticEvent(SyntheticEvent item)
      {
        return new SyntheticEventSlot(item, 0, false);
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public bool IsSyntheticEvent
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 0;
        }
      }

      /// <summary>
      /// Builds a fresh value on each read. Equality and comparison for case 1 look only at the
      /// tag, so all such values are interchangeable.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static SyntheticEventSlot RemDurationUpdates
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        get
        {
          return new SyntheticEventSlot(1, (byte)0);
        }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public bool IsRemDurationUpdates
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 1;
        }
      }

      /// <summary>
      /// The unused bool only distinguishes this overload from the tag-and-byte constructor below.
      /// </summary>
      [DebuggerNonUserCode]
      internal SyntheticEventSlot(SyntheticEvent item, int _tag, bool a)
      {
        this.item = item;
        this._tag = _tag;
      }

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      public SyntheticEvent Item
      {
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }

      /// <summary>
      /// The byte parameter is ignored; it only separates this overload from the one that takes an
      /// event.
      /// </summary>
      [DebuggerNonUserCode]
      internal SyntheticEventSlot(int _tag, byte a)
      {
        this.item = null;
        this._tag = _tag;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public int Tag
      {
        [DebuggerNonUserCode]
        get
        {
          return _tag;
        }
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SyntheticEventSlot, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SyntheticEventSlot, string>, Unit, string, string, SyntheticEventSlot>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by tag first. For two case-0 slots it then orders by the wrapped events, using the
      /// F# generic comparer.
      /// </summary>
      public int CompareTo(SyntheticEventSlot obj)
      {
        int tag = _tag;
        int tag2 = obj._tag;
        if (tag == tag2)
        {
          if (Tag == 0)
          {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            SyntheticEvent syntheticEvent = item;
            SyntheticEvent obj2 = obj.item;
            return syntheticEvent.CompareTo(obj2, genericComparer);
          }

          return 0;
        }

        // Example: a case-0 slot against a RemDurationUpdates slot gives 0 - 1 = -1, so the event
        // slot sorts first.
        return tag - tag2;
      }

      public int CompareTo(object obj)
      {
        // Unboxes obj to a slot, so passing any other type throws instead of returning a
        // comparison.
        return CompareTo((SyntheticEventSlot)obj);
      }

      /// <summary>
      /// Works like CompareTo(SyntheticEventSlot), except that the caller's comparer, not the
      /// generic one, is passed down to the wrapped event.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        SyntheticEventSlot syntheticEventSlot = (SyntheticEventSlot)obj;
        int tag = _tag;
        int tag2 = syntheticEventSlot._tag;
        if (tag == tag2)
        {
          if (Tag == 0)
          {
            SyntheticEvent syntheticEvent = item;
            SyntheticEvent obj2 = syntheticEventSlot.item;
            return syntheticEvent.CompareTo(obj2, comp);
          }

          return 0;
        }

        return tag - tag2;
      }

      /// <summary>
      /// Case 1 hashes to its tag, 1; case 0 mixes the event's hash into a seed of 0.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        int num = 0;
        if (Tag == 0)
        {
          num = 0;
          int hashValue = num;
          SyntheticEvent value = item;
          // With hashValue 0 both shift terms are 0, so an event hashing to 10 gives -1640531527 +
          // 10 = -1640531517.
          hashValue = ((-1640531527 + value.GetHashCode(comp)) + (hashValue << 6) + (hashValue >> 2));
          return hashValue;
        }

        return _tag;
      }

      public override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Returns false for an object that is not a slot. Otherwise equal tags alone mean equal for
      /// case 1, and case 0 defers to the wrapped event's comparer-aware Equals.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<SyntheticEventSlot>(obj))
        {
          return false;
        }

        SyntheticEventSlot syntheticEventSlot = (SyntheticEventSlot)obj;
        int tag = _tag;
        int tag2 = syntheticEventSlot._tag;
        if (tag == tag2)
        {
          if (Tag == 0)
          {
            SyntheticEvent syntheticEvent = item;
            SyntheticEvent obj2 = syntheticEventSlot.item;
            return syntheticEvent.Equals(obj2, comp);
          }

          return true;
        }

        return false;
      }

      /// <summary>
      /// Follows the same tag rule as the comparer overload, but case 0 uses the event's own
      /// Equals.
      /// </summary>
      public bool Equals(SyntheticEventSlot obj)
      {
        int tag = _tag;
        int tag2 = obj._tag;
        if (tag == tag2)
        {
          if (Tag == 0)
          {
            return item.Equals(obj.item);
          }

          return true;
        }

        return false;
      }

      public override bool Equals(object obj)
      {
        if (!LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<SyntheticEventSlot>(obj))
        {
          return false;
        }

        return Equals((SyntheticEventSlot)obj);
      }
    }

    /// <summary>
    /// One end of an update period, in minutes after the base date.
    /// </summary>
    [Serializable]
    public readonly struct PeriodBoundary(int minutes)
    {
      /// <summary>
      /// Keeps the argument as given; no range check is made, so any int, including a negative one,
      /// is accepted.
      /// </summary>
      public int minutes { get; } = minutes;
    }

    /// <summary>
    /// Equality is by reference, so two diffs built from identical arguments are still unequal.
    /// </summary>
    [Serializable]
    [ReferenceEquality]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CustomizedDiff
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _id;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly Types.adb _before;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly Types.adb _after;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ScheduleStructure.abq _beforeStructure;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ActivityStartedEvent[] _actualStarts;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ActivityFinishedEvent[] _actualFinishes;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int[] _inProgressActsAtPeriodStart;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly IndexedSlots<int, int, SyntheticEventSlot>[] _syntheticEventsSlots;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly HashSet<int> _actsWithImproperStarts;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public int id
      {
        get
        {
          return _id;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public Types.adb before
      {
        get
        {
          return _before;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public Types.adb after
      {
        get
        {
          return _after;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public ScheduleStructure.abq beforeStructure
      {
        get
        {
          return _beforeStructure;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public ActivityStartedEvent[] actualStarts
      {
        get
        {
          return _actualStarts;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public ActivityFinishedEvent[] actualFinishes
      {
        get
        {
          return _actualFinishes;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public int[] inProgressActsAtPeriodStart
      {
        get
        {
          return _inProgressActsAtPeriodStart;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public IndexedSlots<int, int, SyntheticEventSlot>[] syntheticEventsSlots
      {
        get
        {
          return _syntheticEventsSlots;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public HashSet<int> actsWithImproperStarts
      {
        get
        {
          return _actsWithImproperStarts;
        }
      }

      /// <summary>
      /// These short-named members return the same fields as the named properties above and add no
      /// logic.
      /// </summary>
      public int bmg => _id;
      public Types.adb bmh => _before;
      public Types.adb bmi => _after;
      public ScheduleStructure.abq bmj => _beforeStructure;
      public ActivityStartedEvent[] bmk => _actualStarts;
      public ActivityFinishedEvent[] bml => _actualFinishes;
      public HashSet<int> bmo => _actsWithImproperStarts;

      /// <summary>
      /// The start of the period: the data date of the snapshot before it.
      /// </summary>
      public PeriodBoundary periodStart => new PeriodBoundary(_before.dataDate);

      /// <summary>
      /// The end of the period: the data date of the snapshot after it.
      /// </summary>
      public PeriodBoundary periodFinish => new PeriodBoundary(_after.dataDate);

      /// <summary>
      /// Assigns every argument straight to its field with no null or length checks. The fields are
      /// readonly, but the arrays and set are kept as passed, so later changes made through the
      /// caller's references show up here.
      /// </summary>
      public CustomizedDiff(int id, Types.adb before, Types.adb after, ScheduleStructure.abq beforeStructure, ActivityStartedEvent[] actualStarts, ActivityFinishedEvent[] actualFinishes, int[] inProgressActsAtPeriodStart, IndexedSlots<int, int, SyntheticEventSlot>[] syntheticEventsSlots, HashSet<int> actsWithImproperStarts)
      {
        _id = id;
        _before = before;
        _after = after;
        _beforeStructure = beforeStructure;
        _actualStarts = actualStarts;
        _actualFinishes = actualFinishes;
        _inProgressActsAtPeriodStart = inProgressActsAtPeriodStart;
        _syntheticEventsSlots = syntheticEventsSlots;
        _actsWithImproperStarts = actsWithImproperStarts;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CustomizedDiff, string>, Unit, string, string, CustomizedDiff>("%+A")).Invoke(this);
      }
    }
  }
}
