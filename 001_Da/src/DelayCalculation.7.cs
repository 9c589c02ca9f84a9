/*
 * Turns one schedule diff into synthetic event nodes and supplies the small function objects used
 * around those nodes. DiffEventNodesSequence is a resumable generator. It yields a
 * RemDurationUpdatesSlot group node first, then at most one node for each non-empty change array
 * of the diff, in a fixed order, with every node drawing on the same nextId counter. The recorder
 * classes append (id, flag) pairs to a list supplied by the caller, and the selector classes each
 * return one column of a Types.adb snapshot. DiffSlotsAssigner walks a diff's event forest through
 * NodeTraverser and EventSlotChooser, then rebuilds the CustomizedDiff with those slots and a
 * recomputed index list. ScheduleInputsOutputsCache holds the per-key dictionaries used as caches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using UtilFs.Collections;
namespace Da
{
  public static partial class DelayCalculation
  {
    /// <summary>
    /// Lazy sequence of SyntheticEventNode for one diff, driven by the pc state number. Each
    /// GenerateNext call produces at most one node into current and records in pc where to resume.
    /// For example, a diff with afp empty, two afq entries and one aga entry yields three nodes:
    /// the slot group (pc 1), a calendar-edited group (pc 4) and a lag-changed group (pc 12). The
    /// following call then ends the sequence with pc 14.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class DiffEventNodesSequence : GeneratedSequenceBase<SyntheticEventNode>
    {
      /// <summary>
      /// Read only when inversionSourceProject is set, to look up the boh values of the bcw entries
      /// at diff.afn.byd and diff.afo.byd.
      /// </summary>
      public DelayCalculation.StructureAnalyzedDataset dataset;

      /// <summary>
      /// Used only by the IsNotWbsRoot filter applied to diff.agb before the final group is made.
      /// </summary>
      public Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule;

      /// <summary>
      /// Mutable reference cell passed to bbv and makeEventGroup for every node. GetFreshEnumerator
      /// passes the same cell on, so a second enumeration keeps using the counter the first one
      /// left behind rather than starting over.
      /// </summary>
      public FSharpRef<int> nextId;

      public aj diff;

      /// <summary>
      /// Passed unchanged to every node this sequence creates.
      /// </summary>
      public int instant;

      /// <summary>
      /// When set, the whole afp array is reported as one StructureInverted leaf carrying this
      /// project value, instead of a group of StructureChanged events.
      /// </summary>
      public FSharpValueOption<int> inversionSourceProject;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int pc;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public SyntheticEventNode current;

      public DiffEventNodesSequence(
        DelayCalculation.StructureAnalyzedDataset dataset,
        Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule,
        FSharpRef<int> nextId,
        aj diff,
        int instant,
        FSharpValueOption<int> inversionSourceProject,
        int pc,
        SyntheticEventNode current)
      {
        this.dataset = dataset;
        this.unifiedSchedule = unifiedSchedule;
        this.nextId = nextId;
        this.diff = diff;
        this.instant = instant;
        this.inversionSourceProject = inversionSourceProject;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Returns 1 after placing a new node in current and 0 once the sequence is exhausted. The
      /// checks are tried in order, and each uses pc &lt; k so that a resumed call skips every
      /// category at or before the one already emitted, including any that were empty.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<SyntheticEventNode> next)
      {
        // First call (pc 0 from GetFreshEnumerator): always emits an empty RemDurationUpdatesSlot
        // group before any change data, even when the diff has no changes.
        if (pc < 1 || pc > 14)
        {
          pc = 1;
          current = DelayCalculation.bbv(nextId, instant, SyntheticEventNodeType.NewGroup(SyntheticEventGroupType.RemDurationUpdatesSlot), new SyntheticEventNode[0]);
          return 1;
        }
        // Requires pc == 1 exactly, so structure changes are only considered right after the
        // opening group. If afp is empty, control falls through to the calendar check.
        if (pc == 1 && diff.afp.Length > 0)
        {
          if (inversionSourceProject.IsSome)
          {
            int item = inversionSourceProject.Item;
            pc = 2;
            // A single leaf covers the whole afp array. pc becomes 2, which still passes the next
            // pc < 4 test, so afq is considered on the following call.
            current = DelayCalculation.bbv(nextId, instant, SyntheticEventNodeType.NewLeaf(SyntheticEvent.NewStructureInverted(new StructureInvertedEvent(item, diff.afp, this.dataset.bcw.rawArrayUnsafe[diff.afn.byd].boh, this.dataset.bcw.rawArrayUnsafe[diff.afo.byd].boh))), new SyntheticEventNode[0]);
            return 1;
          }
          ScheduleStructure.abe[] structureChanges = diff.afp;
          int length = structureChanges.Length;
          StructureChangedEvent[] structureChangedEventArray = new StructureChangedEvent[length];
          // Each structure change is paired with diff.afo.byd before the array is grouped.
          for (int index = 0; index < length; ++index)
            structureChangedEventArray[index] = new StructureChangedEvent(diff.afo.byd, structureChanges[index]);
          pc = 3;
          current = DelayCalculation.makeEventGroup<StructureChangedEvent>(nextId, instant, structureChangedEventArray, DelayCalculation.ToStructureChanged.Instance);
          return 1;
        }
        if (pc < 4 && diff.afq.Length > 0)
        {
          pc = 4;
          current = DelayCalculation.makeEventGroup<CalendarEditedEvent>(nextId, instant, diff.afq, DelayCalculation.ToCalendarEdited.Instance);
          return 1;
        }
        if (pc < 5 && diff.aft.Length > 0)
        {
          pc = 5;
          current = DelayCalculation.makeEventGroup<ActivityCalendarReassignedEvent>(nextId, instant, diff.aft, DelayCalculation.ToCalendarReassigned.Instance);
          return 1;
        }
        if (pc < 6 && diff.afu.Length > 0)
        {
          pc = 6;
          current = DelayCalculation.makeEventGroup<ActivityTypeChangedEvent>(nextId, instant, diff.afu, DelayCalculation.ToActivityTypeChanged.Instance);
          return 1;
        }
        if (pc < 7 && diff.afv.Length > 0)
        {
          pc = 7;
          current = DelayCalculation.makeEventGroup<ConstraintChangedEvent>(nextId, instant, diff.afv, DelayCalculation.ToConstraintChanged.Instance);
          return 1;
        }
        if (pc < 8 && diff.afw.Length > 0)
        {
          pc = 8;
          current = DelayCalculation.makeEventGroup<ActualStartImproperlyChangedEvent>(nextId, instant, diff.afw, DelayCalculation.ToActualStartImproperlyChanged.Instance);
          return 1;
        }
        if (pc < 9 && diff.afx.Length > 0)
        {
          pc = 9;
          current = DelayCalculation.makeEventGroup<ActualFinishImproperlyChangedEvent>(nextId, instant, diff.afx, DelayCalculation.ToActualFinishImproperlyChanged.Instance);
          return 1;
        }
        if (pc < 10 && diff.afy.Length > 0)
        {
          pc = 10;
          current = DelayCalculation.makeEventGroup<ActivityWbsNodeChangedEvent>(nextId, instant, diff.afy, DelayCalculation.ToActivityWbsNodeChanged.Instance);
          return 1;
        }
        if (pc < 11 && diff.afz.Length > 0)
        {
          pc = 11;
          current = DelayCalculation.makeEventGroup<ActivityNameChangedEvent>(nextId, instant, diff.afz, DelayCalculation.ToActivityNameChanged.Instance);
          return 1;
        }
        if (pc < 12 && diff.aga.Length > 0)
        {
          pc = 12;
          current = DelayCalculation.makeEventGroup<LagChangedEvent>(nextId, instant, diff.aga, DelayCalculation.ToLagChanged.Instance);
          return 1;
        }
        if (pc < 13 && diff.agb.Length > 0)
        {
          // Entries that IsNotWbsRoot rejects are dropped. If none remain, no node is produced and
          // control reaches the end-of-sequence state below.
          WbsNodeNameChangedEvent[] nameChangedEventArray = ArrayModule.Filter<WbsNodeNameChangedEvent>(new DelayCalculation.IsNotWbsRoot(unifiedSchedule), diff.agb);
          if (nameChangedEventArray.Length > 0)
          {
            pc = 13;
            current = DelayCalculation.makeEventGroup<WbsNodeNameChangedEvent>(nextId, instant, nameChangedEventArray, DelayCalculation.ToWbsNodeNameChanged.Instance);
            return 1;
          }
        }
        // Reached when no category above yielded a node. pc 14 makes every later call return 0 as
        // well.
        this.pc = 14;
        this.current = null;
        return 0;
      }

      /// <summary>
      /// Forces the finished state, so any later GenerateNext call returns 0 without producing
      /// nodes.
      /// </summary>
      public override void Close() => this.pc = 14;

      public override bool CheckClose => false;

      [DebuggerNonUserCode]
      public override SyntheticEventNode LastGenerated => this.current;

      [DebuggerNonUserCode]
      public override IEnumerator<SyntheticEventNode> GetFreshEnumerator() => new DelayCalculation.DiffEventNodesSequence(this.dataset, this.unifiedSchedule, this.nextId, this.diff, this.instant, this.inversionSourceProject, 0, null);
    }

    /// <summary>
    /// Appends (actId, true) to the shared actExistenceChanges list. Calls are recorded in the
    /// order they arrive, and repeated ids are kept as repeated entries.
    /// </summary>
    [Serializable]
    internal sealed class AddedActivityRecorder : FSharpFunc<int, Unit>
    {
      public List<ValueTuple<int, bool>> actExistenceChanges;

      [DebuggerNonUserCode]
      internal AddedActivityRecorder(List<ValueTuple<int, bool>> actExistenceChanges) => this.actExistenceChanges = actExistenceChanges;

      public override Unit Invoke(int actId)
      {
        this.actExistenceChanges.Add(new ValueTuple<int, bool>(actId, true));
        // null is how F# unit is represented when returned from C#.
        return null;
      }
    }

    /// <summary>
    /// Counterpart of AddedActivityRecorder. It appends (actId, false) to the same kind of list, so
    /// one list can hold both additions and removals in call order.
    /// </summary>
    [Serializable]
    internal sealed class RemovedActivityRecorder : FSharpFunc<int, Unit>
    {
      public List<ValueTuple<int, bool>> actExistenceChanges;

      [DebuggerNonUserCode]
      internal RemovedActivityRecorder(List<ValueTuple<int, bool>> actExistenceChanges) => this.actExistenceChanges = actExistenceChanges;

      public override Unit Invoke(int actId)
      {
        this.actExistenceChanges.Add(new ValueTuple<int, bool>(actId, false));
        return null;
      }
    }

    /// <summary>
    /// Appends (relId, true) to relExistenceChanges and keeps call order and duplicates.
    /// </summary>
    [Serializable]
    internal sealed class AddedRelationshipRecorder : FSharpFunc<int, Unit>
    {
      public List<ValueTuple<int, bool>> relExistenceChanges;

      [DebuggerNonUserCode]
      internal AddedRelationshipRecorder(List<ValueTuple<int, bool>> relExistenceChanges) => this.relExistenceChanges = relExistenceChanges;

      public override Unit Invoke(int relId)
      {
        this.relExistenceChanges.Add(new ValueTuple<int, bool>(relId, true));
        return null;
      }
    }

    /// <summary>
    /// Appends (relId, false) to relExistenceChanges. Paired with AddedRelationshipRecorder on a
    /// shared list, the flag tells additions from removals.
    /// </summary>
    [Serializable]
    internal sealed class RemovedRelationshipRecorder : FSharpFunc<int, Unit>
    {
      public List<ValueTuple<int, bool>> relExistenceChanges;

      [DebuggerNonUserCode]
      internal RemovedRelationshipRecorder(List<ValueTuple<int, bool>> relExistenceChanges) => this.relExistenceChanges = relExistenceChanges;

      public override Unit Invoke(int relId)
      {
        this.relExistenceChanges.Add(new ValueTuple<int, bool>(relId, false));
        return null;
      }
    }

    /// <summary>
    /// Stateless projection of a snapshot to its byg column. Its single Instance can be shared
    /// because it holds no fields. The selectors below follow the same pattern, one per column.
    /// </summary>
    [Serializable]
    internal sealed class IntColumnASelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal IntColumnASelector()
      {
      }

      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.byg;

      internal static readonly DelayCalculation.IntColumnASelector Instance = new DelayCalculation.IntColumnASelector();
    }

    [Serializable]
    internal sealed class CalendarVersionsSelector : FSharpFunc<Types.adb, TypedIndexArray<Types.UnifiedCalendarVersion>>
    {
      [DebuggerNonUserCode]
      internal CalendarVersionsSelector()
      {
      }

      /// <summary>
      /// Returns the byh column, holding one Types.UnifiedCalendarVersion per index.
      /// </summary>
      public override TypedIndexArray<Types.UnifiedCalendarVersion> Invoke(Types.adb snapshot) => snapshot.byh;

      internal static readonly DelayCalculation.CalendarVersionsSelector Instance = new DelayCalculation.CalendarVersionsSelector();
    }

    [Serializable]
    internal sealed class BoolColumnASelector : FSharpFunc<Types.adb, TypedIndexArray<bool>>
    {
      [DebuggerNonUserCode]
      internal BoolColumnASelector()
      {
      }

      /// <summary>
      /// Returns the boolean byi column.
      /// </summary>
      public override TypedIndexArray<bool> Invoke(Types.adb snapshot) => snapshot.byi;

      internal static readonly DelayCalculation.BoolColumnASelector Instance = new DelayCalculation.BoolColumnASelector();
    }

    [Serializable]
    internal sealed class IntColumnBSelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal IntColumnBSelector()
      {
      }

      /// <summary>
      /// Returns the integer byj column.
      /// </summary>
      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.byj;

      internal static readonly DelayCalculation.IntColumnBSelector Instance = new DelayCalculation.IntColumnBSelector();
    }

    [Serializable]
    internal sealed class ActivityTypesSelector : FSharpFunc<Types.adb, TypedIndexArray<Primavera.ActivityType>>
    {
      [DebuggerNonUserCode]
      internal ActivityTypesSelector()
      {
      }

      /// <summary>
      /// Returns the byk column of Primavera.ActivityType values.
      /// </summary>
      public override TypedIndexArray<Primavera.ActivityType> Invoke(Types.adb snapshot) => snapshot.byk;

      internal static readonly DelayCalculation.ActivityTypesSelector Instance = new DelayCalculation.ActivityTypesSelector();
    }

    [Serializable]
    internal sealed class ActivityConstraintsSelector : FSharpFunc<Types.adb, TypedIndexArray<Primavera.ActivityConstraint>>
    {
      [DebuggerNonUserCode]
      internal ActivityConstraintsSelector()
      {
      }

      /// <summary>
      /// Returns the byl column of Primavera.ActivityConstraint values.
      /// </summary>
      public override TypedIndexArray<Primavera.ActivityConstraint> Invoke(Types.adb snapshot) => snapshot.byl;

      internal static readonly DelayCalculation.ActivityConstraintsSelector Instance = new DelayCalculation.ActivityConstraintsSelector();
    }

    [Serializable]
    internal sealed class IntColumnCSelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal IntColumnCSelector()
      {
      }

      /// <summary>
      /// Returns the integer bym column.
      /// </summary>
      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.bym;

      internal static readonly DelayCalculation.IntColumnCSelector Instance = new DelayCalculation.IntColumnCSelector();
    }

    [Serializable]
    internal sealed class StartColumnSelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal StartColumnSelector()
      {
      }

      /// <summary>
      /// Returns the byo column, the same column DiffSlotsAssigner tests against int.MaxValue.
      /// </summary>
      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.byo;

      internal static readonly DelayCalculation.StartColumnSelector Instance = new DelayCalculation.StartColumnSelector();
    }

    [Serializable]
    internal sealed class FinishColumnSelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal FinishColumnSelector()
      {
      }

      /// <summary>
      /// Returns the byp column, the same column DiffSlotsAssigner tests against int.MaxValue.
      /// </summary>
      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.byp;

      internal static readonly DelayCalculation.FinishColumnSelector Instance = new DelayCalculation.FinishColumnSelector();
    }

    [Serializable]
    internal sealed class IntColumnDSelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal IntColumnDSelector()
      {
      }

      /// <summary>
      /// Returns the integer byq column.
      /// </summary>
      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.byq;

      internal static readonly DelayCalculation.IntColumnDSelector Instance = new DelayCalculation.IntColumnDSelector();
    }

    [Serializable]
    internal sealed class IntColumnESelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal IntColumnESelector()
      {
      }

      /// <summary>
      /// Returns the integer byr column.
      /// </summary>
      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.byr;

      internal static readonly DelayCalculation.IntColumnESelector Instance = new DelayCalculation.IntColumnESelector();
    }

    [Serializable]
    internal sealed class BoolColumnBSelector : FSharpFunc<Types.adb, TypedIndexArray<bool>>
    {
      [DebuggerNonUserCode]
      internal BoolColumnBSelector()
      {
      }

      /// <summary>
      /// Returns the boolean byt column.
      /// </summary>
      public override TypedIndexArray<bool> Invoke(Types.adb snapshot) => snapshot.byt;

      internal static readonly DelayCalculation.BoolColumnBSelector Instance = new DelayCalculation.BoolColumnBSelector();
    }

    [Serializable]
    internal sealed class IntColumnFSelector : FSharpFunc<Types.adb, TypedIndexArray<int>>
    {
      [DebuggerNonUserCode]
      internal IntColumnFSelector()
      {
      }

      /// <summary>
      /// Returns the integer byu column.
      /// </summary>
      public override TypedIndexArray<int> Invoke(Types.adb snapshot) => snapshot.byu;

      internal static readonly DelayCalculation.IntColumnFSelector Instance = new DelayCalculation.IntColumnFSelector();
    }

    [Serializable]
    internal sealed class ActualStartEventKeySelector : FSharpFunc<ActualStartImproperlyChangedEvent, int>
    {
      [DebuggerNonUserCode]
      internal ActualStartEventKeySelector()
      {
      }

      /// <summary>
      /// Key function that gives the integer aei field of an ActualStartImproperlyChangedEvent.
      /// </summary>
      public override int Invoke(ActualStartImproperlyChangedEvent evt) => evt.aei;

      internal static readonly DelayCalculation.ActualStartEventKeySelector Instance = new DelayCalculation.ActualStartEventKeySelector();
    }

    [Serializable]
    internal sealed class EventSlotChooser : FSharpFunc<SyntheticEventNode, FSharpValueOption<IndexedSlots<int, int, Customization.SyntheticEventSlot>>>
    {
      [DebuggerNonUserCode]
      internal EventSlotChooser()
      {
      }

      /// <summary>
      /// A Leaf node gives a slot holding its event, keyed by node.afi and node.afh. A Group whose
      /// tag is 3 gives a RemDurationUpdates slot under the same keys. Every other group gives
      /// ValueNone, so choosev drops it.
      /// </summary>
      public override FSharpValueOption<IndexedSlots<int, int, Customization.SyntheticEventSlot>> Invoke(
        SyntheticEventNode node)
      {
        SyntheticEventNodeType syntheticEventNodeType = node.afj;
        if (syntheticEventNodeType is SyntheticEventNodeType.Leaf leaf)
          return FSharpValueOption<IndexedSlots<int, int, Customization.SyntheticEventSlot>>.NewValueSome(new IndexedSlots<int, int, Customization.SyntheticEventSlot>(node.afi, node.afh, Customization.SyntheticEventSlot.NewSyntheticEvent(leaf.item)));
        // Assumes any node that is not a Leaf is a Group. A node of another kind would make this
        // cast throw InvalidCastException.
        SyntheticEventGroupType syntheticEventGroupType = ((SyntheticEventNodeType.Group) syntheticEventNodeType).item;
        if (syntheticEventGroupType.Tag == 3)
          return FSharpValueOption<IndexedSlots<int, int, Customization.SyntheticEventSlot>>.NewValueSome(new IndexedSlots<int, int, Customization.SyntheticEventSlot>(node.afi, node.afh, Customization.SyntheticEventSlot.RemDurationUpdates));
        return FSharpValueOption<IndexedSlots<int, int, Customization.SyntheticEventSlot>>.ValueNone;
      }

      internal static readonly DelayCalculation.EventSlotChooser Instance = new DelayCalculation.EventSlotChooser();
    }

    [Serializable]
    internal sealed class NodeTraverser : FSharpFunc<SyntheticEventNode, IEnumerable<SyntheticEventNode>>
    {
      [DebuggerNonUserCode]
      internal NodeTraverser()
      {
      }

      /// <summary>
      /// Expands one root node through SyntheticForest.traverse, so Collect can flatten a whole
      /// forest into one node sequence.
      /// </summary>
      public override IEnumerable<SyntheticEventNode> Invoke(SyntheticEventNode node) => SyntheticForest.traverse(node);

      internal static readonly DelayCalculation.NodeTraverser Instance = new DelayCalculation.NodeTraverser();
    }

    /// <summary>
    /// Rebuilds a CustomizedDiff with fresh slot and index arrays. All other fields are carried
    /// over unchanged.
    /// </summary>
    [Serializable]
    internal sealed class DiffSlotsAssigner : FSharpFunc<Customization.CustomizedDiff, Customization.CustomizedDiff>
    {
      public DelayCalculation.StructureAnalyzedDataset dataset;

      /// <summary>
      /// Indexed by diff.bmg. The entry at that index is the array of root nodes whose slots are
      /// collected.
      /// </summary>
      public TypedIndexArray<SyntheticEventNode[]> syntheticEventForests;

      [DebuggerNonUserCode]
      internal DiffSlotsAssigner(
        DelayCalculation.StructureAnalyzedDataset dataset,
        TypedIndexArray<SyntheticEventNode[]> syntheticEventForests)
      {
        this.dataset = dataset;
        this.syntheticEventForests = syntheticEventForests;
      }

      public override Customization.CustomizedDiff Invoke(Customization.CustomizedDiff diff)
      {
        DelayCalculation.EventSlotChooser chooser = DelayCalculation.EventSlotChooser.Instance;
        // Flattens every root in the forest for diff.bmg through NodeTraverser, keeps only what
        // EventSlotChooser accepts, and materialises the result so it can be stored in the new
        // diff.
        IndexedSlots<int, int, Customization.SyntheticEventSlot>[] array = Microsoft.FSharp.Collections.SeqModule.ToArray<IndexedSlots<int, int, Customization.SyntheticEventSlot>>(UtilFsCandidates.Seq.choosev<SyntheticEventNode, IndexedSlots<int, int, Customization.SyntheticEventSlot>>(chooser, Microsoft.FSharp.Collections.SeqModule.Collect<SyntheticEventNode, IEnumerable<SyntheticEventNode>, SyntheticEventNode>(DelayCalculation.NodeTraverser.Instance, this.syntheticEventForests.rawArrayUnsafe[diff.bmg])));
        int by = diff.bmg;
        Types.adb cf = diff.bmh;
        Types.adb ct = diff.bmi;
        ScheduleStructure.abq abq = diff.bmj;
        ActivityStartedEvent[] activityStartedEvents = diff.bmk;
        ActivityFinishedEvent[] activityFinishedEvents = diff.bml;
        List<int> intList = new List<int>();
        // The snapshot is taken from dataset.bct.bcr.bcq at diff.bmh.byd, not from the diff's own
        // bmh value.
        Types.adb snapshot = this.dataset.bct.bcr.bcq.rawArrayUnsafe[diff.bmh.byd];
        // Collects each index whose byo value is below int.MaxValue while its byp value equals
        // int.MaxValue. For example, byo [5, MaxValue, 3] with byp [9, MaxValue, MaxValue] gives
        // [2]. The loop relies on byp being at least as long as byo.
        for (int index = 0; index < snapshot.byo.rawArrayUnsafe.Length; ++index)
        {
          if (snapshot.byo.rawArrayUnsafe[index] < int.MaxValue && snapshot.byp.rawArrayUnsafe[index] == int.MaxValue)
            intList.Add(index);
        }
        // The newly computed index list and slot array take the seventh and eighth positions, and
        // bmo is passed through as is.
        return new Customization.CustomizedDiff(by, cf, ct, abq, activityStartedEvents, activityFinishedEvents, intList.ToArray(), array, diff.bmo);
      }
    }

    /// <summary>
    /// Maps an id to structure.bom[id]. An id outside the array throws IndexOutOfRangeException.
    /// </summary>
    [Serializable]
    internal sealed class FirstStructureIdMapper : FSharpFunc<int, int>
    {
      public ScheduleStructure.abq structure;

      [DebuggerNonUserCode]
      internal FirstStructureIdMapper(ScheduleStructure.abq structure) => this.structure = structure;

      public override int Invoke(int id) => this.structure.bom.rawArrayUnsafe[id];
    }

    /// <summary>
    /// Same lookup as FirstStructureIdMapper, through structure.bom. It is kept as a separate class
    /// so two structures can each have their own mapper instance.
    /// </summary>
    [Serializable]
    internal sealed class SecondStructureIdMapper : FSharpFunc<int, int>
    {
      public ScheduleStructure.abq structure;

      [DebuggerNonUserCode]
      internal SecondStructureIdMapper(ScheduleStructure.abq structure) => this.structure = structure;

      public override int Invoke(int id) => this.structure.bom.rawArrayUnsafe[id];
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ScheduleInputsOutputsCache
    {
      /// <summary>
      /// The only member here declared as a ConcurrentDictionary, mapping an int key to a plain
      /// object. The three caches below are declared only through IDictionary.
      /// </summary>
      internal ConcurrentDictionary<int, object> diffLocks;
      /// <summary>
      /// Each entry pairs the schedule inputs with a flag and an optional SimulationPtr.
      /// </summary>
      internal IDictionary<int, ValueTuple<Types.ScheduleInputs<Calendars.ProcessedCalendar>, bool, FSharpValueOption<Simulation.SimulationPtr>>> inputsCache;
      /// <summary>
      /// Each entry holds the calculation outputs together with the backward-pass target and an
      /// optional SimulationPtr.
      /// </summary>
      internal IDictionary<int, ValueTuple<Types.ScheduleCalculationOutputs, SchedulingEngine.BackwardPassTarget, FSharpValueOption<Simulation.SimulationPtr>>> outputsCache;
      /// <summary>
      /// Each entry pairs a column of ints with the CustomizedDiff stored alongside it.
      /// </summary>
      internal IDictionary<int, ValueTuple<TypedIndexArray<int>, Customization.CustomizedDiff>> initialRemLagsCache;
    }
  }
}
