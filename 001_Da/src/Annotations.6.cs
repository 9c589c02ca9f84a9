/*
 * Maps a selected line item in a timeline node's details back to the id of the activity it shows.
 * It also supplies the small types those detail lists are built from. SectionCategoryHeader is a
 * value-compared record used as a section's header item. ElementsSection, ElementsSource and the
 * two Removed* sections adapt arrays and lists to the IListSource/IListSection shape. The
 * remaining function objects turn groups of activities or relationships into a position pair and a
 * level, reading node centres and edge annotation points from a NetworkRenderInputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Da.Shared;
using Microsoft.Collections.Extensions;
using Microsoft.FSharp.Core;

namespace Da
{
  public static partial class Annotations
  {
    public static partial class TimelineNodeDetailsModule
    {
      /// <summary>
      /// Exposes the set held at Da.Startup.Annotations.criticalSetRelIds under this name; the
      /// getter returns that member's value directly, with no copy made here.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Value)]
      internal static HashSet<int> selectedPageIds => Da.Startup.Annotations.criticalSetRelIds;

      /// <summary>
      /// The event's detail kind picks which concrete line-item collection details.lineItems is
      /// cast to, so details must have been built for the same event. A mismatch makes the cast
      /// throw InvalidCastException rather than return ValueNone.
      /// </summary>
      [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
      public static FSharpValueOption<int> getLineItemActivityId(Annotations.TimelineNodeDetails details, Simulation.DiffSimulation simulation, SimulationEventPartition timelineEvent, ElementHandle handle)
      {
        // timelineEvent.age is used as a direct index into the simulation's raw event array, so it
        // must be a valid index there.
        Simulation.SimulationEventDetail eventDetail = simulation.eventsArray.rawArrayUnsafe[timelineEvent.age].details;
        // Only schedule edits branch further on the edit kind; every other event kind is read from
        // the activity-delay list.
        if (eventDetail.IsScheduleEdit)
        {
          Simulation.SimulationEventDetail.ScheduleEdit scheduleEdit = (Simulation.SimulationEventDetail.ScheduleEdit) eventDetail;
          // The tag selects both the list type and how the handle is read: structure changes
          // honour handle.sectionIdx, while the lag-change and default branches always read
          // section 0.
          switch (scheduleEdit.Item1.Tag)
          {
            case 0: // AnnotatedStructureChanged
            case 1: // AnnotatedStructureInverted
            {
              // Structure-change lists can hold several sections, so both indices of the handle
              // are needed here.
              IReadOnlyList<IListSection> sections = ((StructureChangesLineItems) (object) details.lineItems).structureChangesListSource.Sections;
              // Elements is a non-generic IList, so the item is cast to the concrete line-item
              // type before its activity view can be read.
              ActivityOrRelationshipLineItem structureLineItem = (ActivityOrRelationshipLineItem) sections[handle.sectionIdx].Elements[handle.elementIdx];
              return structureLineItem.activityView.id;
            }
            case 11: // AnnotatedLagChanged
            {
              // Lag changes are shown in a single-section relationship list, so only
              // handle.elementIdx matters and handle.sectionIdx is ignored.
              ActivityOrRelationshipLineItem relationshipLineItem = (ActivityOrRelationshipLineItem) ((RelationshipsListLineItems) (object) details.lineItems).relationshipsListSource.Sections[0].Elements[handle.elementIdx];
              return relationshipLineItem.activityView.id;
            }
            case 12: // AnnotatedWbsNodeNameChanged
              // A WBS rename has no line item that maps to an activity, so nothing is returned.
              return FSharpValueOption<int>.ValueNone;
            // Any other schedule-edit tag is treated as an activity-list edit and read from
            // section 0 of the activities list.
            default:
            {
              ActivityLineItem activityLineItem = (ActivityLineItem) ((ActivitiesListLineItems) (object) details.lineItems).activitiesListSource.Sections[0].Elements[handle.elementIdx];
              return activityLineItem.activityView.id;
            }
          }
        }
        // Reached for every non-schedule-edit event; the delay list is read from section 0 with
        // handle.elementIdx.
        ActivityOrDelayLineItem delayLineItem = (ActivityOrDelayLineItem) ((ActivityDelayListLineItems) (object) details.lineItems).activitiyDelaysListSource.Sections[0].Elements[handle.elementIdx];
        return delayLineItem.activityView.id;
      }

      /// <summary>
      /// Immutable header for a list section, holding a category label and a count. Equality,
      /// hashing and ordering all use both fields. Ordering compares the category ordinally first,
      /// then the number.
      /// </summary>
      [Serializable]
      [CompilationMapping(SourceConstructFlags.RecordType)]
      public sealed class SectionCategoryHeader : IEquatable<TimelineNodeDetailsModule.SectionCategoryHeader>, IStructuralEquatable, IComparable<TimelineNodeDetailsModule.SectionCategoryHeader>, IComparable, IStructuralComparable
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _category;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _number;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string category => this._category;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int number => this._number;

        public SectionCategoryHeader(string category, int number) : base()
        {
          this._category = category;
          this._number = number;
          return;
        }

        public override string ToString()
        {
          return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TimelineNodeDetailsModule.SectionCategoryHeader, string>>(new PrintfFormat<FSharpFunc<TimelineNodeDetailsModule.SectionCategoryHeader, string>, Unit, string, string, TimelineNodeDetailsModule.SectionCategoryHeader>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by category using ordinal character comparison, so "B" sorts before "a". Ties
        /// fall through to the number. For example ("Removed Activities", 3) against ("Removed
        /// Activities", 5) gives -1.
        /// </summary>
        public int CompareTo(TimelineNodeDetailsModule.SectionCategoryHeader obj)
        {
          if ((object) this != null)
          {
            if ((object) obj != null)
            {
              int ordinal1 = string.CompareOrdinal(this._category, obj._category);
              if (ordinal1 != 0)
                return ordinal1;
              int ownNumber = this._number;
              int number = obj._number;
              // Returns -1, 0 or 1 through comparisons instead of subtracting. Subtraction could
              // overflow, as with int.MinValue - 1, and report the wrong sign.
              return ownNumber >= number ? (ownNumber <= number ? 0 : 1) : -1;
            }
            // A non-null header sorts after null.
            return 1;
          }
          // When the receiver is null, two nulls compare equal and null sorts first.
          return obj == null ? 0 : -1;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any object of another type; a null argument
        /// reaches the typed overload and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
          return this.CompareTo((TimelineNodeDetailsModule.SectionCategoryHeader) obj);
        }

        /// <summary>
        /// Same ordering as the typed CompareTo; the supplied comparer is not consulted, and the
        /// string order is always ordinal.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
          TimelineNodeDetailsModule.SectionCategoryHeader sectionCategoryHeader = (TimelineNodeDetailsModule.SectionCategoryHeader) obj;
          if ((object) this != null)
          {
            if ((TimelineNodeDetailsModule.SectionCategoryHeader) obj != null)
            {
              int ordinal = string.CompareOrdinal(this._category, sectionCategoryHeader._category);
              if (ordinal != 0)
                return ordinal;
              int ownNumber = this._number;
              int number = sectionCategoryHeader._number;
              return ownNumber >= number ? (ownNumber <= number ? 0 : 1) : -1;
            }
            return 1;
          }
          return (TimelineNodeDetailsModule.SectionCategoryHeader) obj == null ? 0 : -1;
        }

        /// <summary>
        /// Mixes the number first and the category second, each with a shift-and-add step, so
        /// swapping values between fields changes the hash. The comparer argument is not used.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
          if ((object) this != null)
          {
            int h = 0;
            // With h starting at 0 the shifts contribute nothing, so after this step h is
            // -1640531527 + _number; for number 2 that is -1640531525.
            h = -1640531527 + (this._number + ((h << 6) + (h >> 2)));
            int num = -1640531527;
            string s = this._category;
            int genericHash;
            // A null category contributes 0, matching Equals, which treats two null categories as
            // equal.
            if (s != null)
              genericHash = ((object) s).GetHashCode();
            else
              genericHash = 0;
            // The running hash is shifted left 6 and right 2, added to the category hash, then
            // offset again; int arithmetic wraps silently on overflow.
            h = num + (genericHash + ((h << 6) + (h >> 2)));
            return h;
          }
          // A null receiver hashes to 0.
          return 0;
        }

        /// <summary>
        /// Delegates to the comparer overload, so both hash paths give the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
          return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal only when the other object is a SectionCategoryHeader with the same category
        /// string and number; the comparer is ignored.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
          if ((object) this != null)
          {
            TimelineNodeDetailsModule.SectionCategoryHeader sectionCategoryHeader = obj as TimelineNodeDetailsModule.SectionCategoryHeader;
            return sectionCategoryHeader != null && string.Equals(this._category, sectionCategoryHeader._category) && this._number == sectionCategoryHeader._number;
          }
          // True only when both sides are null.
          return !(obj != null);
        }

        /// <summary>
        /// The string comparison is ordinal and case-sensitive, consistent with CompareTo returning
        /// 0 only for identical categories.
        /// </summary>
        public bool Equals(TimelineNodeDetailsModule.SectionCategoryHeader obj)
        {
          if ((object) this != null)
            return obj != null && string.Equals(this._category, obj._category) && this._number == obj._number;
          return !(obj != null);
        }

        /// <summary>
        /// Any non-header object, including null, is unequal before the typed overload runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
          TimelineNodeDetailsModule.SectionCategoryHeader sectionCategoryHeader = obj as TimelineNodeDetailsModule.SectionCategoryHeader;
          return sectionCategoryHeader != null && this.Equals(sectionCategoryHeader);
        }
      }

      [Serializable]
      [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
      [SpecialName]
      [CompilationMapping(SourceConstructFlags.Closure)]
      internal sealed partial class ElementsSection<T> : IListSection
      {
        /// <summary>
        /// Exposed as the section's IList without copying, so writes through Elements change this
        /// array; being an array, the list is fixed-size and Add or Remove throw
        /// NotSupportedException.
        /// </summary>
        public T[] elements;

        internal ElementsSection(T[] elements)
        {
          this.elements = elements;
        }

        /// <summary>
        /// Sections built this way carry no header item.
        /// </summary>
        object IListSection.SectionItem => null;
        IList IListSection.Elements => (IList) this.elements;
      }

      /// <summary>
      /// A single-section list source over one array, identified by the given Guid.
      /// </summary>
      [Serializable]
      [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
      [SpecialName]
      [CompilationMapping(SourceConstructFlags.Closure)]
      internal sealed class ElementsSource<T> : IListSource
      {
        public Guid id;
        public T[] elements;

        internal ElementsSource(Guid id, T[] elements)
        {
          this.id = id;
          this.elements = elements;
        }

        Guid IListSource.Id => this.id;

        /// <summary>
        /// A new one-element section array and section object are created on every read; they share
        /// the same elements array, so contents agree across reads, but the section instances do
        /// not.
        /// </summary>
        IReadOnlyList<IListSection> IListSource.Sections => (IReadOnlyList<IListSection>) new IListSection[1]
        {
          (IListSection) new TimelineNodeDetailsModule.ElementsSection<T>(this.elements)
        };
      }

      /// <summary>
      /// Turns a relationship group keyed by (geometry kind, optional index) into a position pair.
      /// The group's collection is not read.
      /// </summary>
      [Serializable]
      internal sealed class RelationshipGroupPosition : FSharpFunc<KeyValuePair<ValueTuple<Da.Shared.GeometryType, FSharpValueOption<int>>, IReadOnlyCollection<ValueTuple<Types.UnifiedRel, int, bool>>>, ValueTuple<double, double>>
      {
        public Da.Shared.NetworkRenderInputs rendering;
        [DebuggerNonUserCode]
        internal RelationshipGroupPosition(Da.Shared.NetworkRenderInputs rendering)
        {
          this.rendering = rendering;
        }

        public override ValueTuple<double, double> Invoke(KeyValuePair<ValueTuple<Da.Shared.GeometryType, FSharpValueOption<int>>, IReadOnlyCollection<ValueTuple<Types.UnifiedRel, int, bool>>> kvp)
        {
          System.Windows.Point result;
          ValueTuple<Da.Shared.GeometryType, FSharpValueOption<int>> key = kvp.Key;
          Da.Shared.GeometryType item1Of2 = key.Item1;
          // Edge keys resolve through the edge's annotation point and other keys through the
          // vertex centre, both using the same index into their respective arrays.
          if (item1Of2.IsEdge)
          {
            FSharpValueOption<int> item2Of2 = key.Item2;
            if (item2Of2.IsSome)
            {
              int index = item2Of2.Value;
              result = TimelineNodeDetailsModule.getEdgeAnnotationPoint(this.rendering.EdgeStaticData[index]);
            }
            else
              result = new System.Windows.Point(double.MinValue, double.MinValue);
          }
          else
          {
            FSharpValueOption<int> item2Of2 = key.Item2;
            if (item2Of2.IsSome)
            {
              int index = item2Of2.Value;
              result = this.rendering.VertexData[index].center;
            }
            else
              result = new System.Windows.Point(double.MinValue, double.MinValue);
          }
          System.Windows.Point point = result;
          // Returns (-Y, X); for a centre at (40, 120) the pair is (-120, 40). The sentinel point
          // becomes (double.MaxValue, double.MinValue), because negating double.MinValue gives
          // double.MaxValue.
          return new ValueTuple<double, double>(-point.Y, point.X);
        }
      }

      /// <summary>
      /// Reads the level carried as the middle element of each relationship tuple; it holds no
      /// state, so one shared Instance serves all callers.
      /// </summary>
      [Serializable]
      internal sealed class RelationshipGroupLevel : FSharpFunc<ValueTuple<Types.UnifiedRel, int, bool>, int>
      {
        [DebuggerNonUserCode]
        internal RelationshipGroupLevel()
        {
        }

        public override int Invoke(ValueTuple<Types.UnifiedRel, int, bool> _arg1)
        {
          return _arg1.Item2;
        }

        internal static readonly TimelineNodeDetailsModule.RelationshipGroupLevel Instance = new TimelineNodeDetailsModule.RelationshipGroupLevel();
      }

      /// <summary>
      /// Last step of a curried three-string function wrapper: it passes the third string to the
      /// wrapped function and returns its string result unchanged.
      /// </summary>
      [Serializable]
      internal sealed class ApplyFormatArg3 : FSharpFunc<string, string>
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo3;
        [DebuggerNonUserCode]
        internal ApplyFormatArg3(FSharpFunc<string, string> clo3)
        {
          this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
          return this.clo3.Invoke(arg30);
        }
      }

      /// <summary>
      /// Applies the second string to the wrapped function and wraps the resulting one-string
      /// function in ApplyFormatArg3.
      /// </summary>
      [Serializable]
      internal sealed class ApplyFormatArg2 : FSharpFunc<string, FSharpFunc<string, string>>
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;
        [DebuggerNonUserCode]
        internal ApplyFormatArg2(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
          this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
          FSharpFunc<string, string> fsharpFunc1 = this.clo2.Invoke(arg20);
          return (FSharpFunc<string, string>) new TimelineNodeDetailsModule.ApplyFormatArg3(fsharpFunc1);
        }
      }

      /// <summary>
      /// Entry point of the chain: each Invoke applies one string and returns the next wrapper, so
      /// three successive calls with three strings produce the final string.
      /// </summary>
      [Serializable]
      internal sealed class ApplyFormatArg1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
        [DebuggerNonUserCode]
        internal ApplyFormatArg1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
          this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
          FSharpFunc<string, FSharpFunc<string, string>> fsharpFunc1 = this.clo1.Invoke(arg10);
          return (FSharpFunc<string, FSharpFunc<string, string>>) new TimelineNodeDetailsModule.ApplyFormatArg2(fsharpFunc1);
        }
      }

      /// <summary>
      /// Adds one activity to a multi-valued grouping keyed by its geometry's xOffset; many
      /// activities can share one key.
      /// </summary>
      [Serializable]
      internal sealed class AddActivityToGroup : FSharpFunc<int, Unit>
      {
        public Dictionary<int, Trees.ActivityGeometry> activityGeometryLookup;
        public MultiValueDictionary<FSharpValueOption<int>, ValueTuple<int, int>> actGrouper;
        [DebuggerNonUserCode]
        internal AddActivityToGroup(Dictionary<int, Trees.ActivityGeometry> activityGeometryLookup, MultiValueDictionary<FSharpValueOption<int>, ValueTuple<int, int>> actGrouper)
        {
          this.activityGeometryLookup = activityGeometryLookup;
          this.actGrouper = actGrouper;
        }

        public override Unit Invoke(int actId)
        {
          // Activities missing from the geometry lookup are still recorded, not skipped.
          FSharpValueOption<Trees.ActivityGeometry> valueOption1 = UtilFs.General.tryGetValue<int, Trees.ActivityGeometry>((IDictionary<int, Trees.ActivityGeometry>) this.activityGeometryLookup, actId);
          if (valueOption1.IsNone)
          {
            // Missing geometry puts the activity under the ValueNone key with level -1; for id 7
            // that is ValueNone -> (7, -1).
            this.actGrouper.Add(FSharpValueOption<int>.ValueNone, new ValueTuple<int, int>(actId, -1));
            return null;
          }
          Trees.ActivityGeometry activityGeometry = valueOption1.Value;
          FSharpValueOption<int> fsharpValueOption = FSharpValueOption<int>.NewValueSome(activityGeometry.xOffset);
          // With geometry xOffset 4 and skipLevel 2, activity 7 is filed as Some 4 -> (7, 2).
          this.actGrouper.Add(fsharpValueOption, new ValueTuple<int, int>(actId, activityGeometry.skipLevel));
          // Returns null, which is how the F# Unit value is represented.
          return null;
        }
      }

      /// <summary>
      /// Turns an activity group key into a position pair by reading VertexData at the key's value.
      /// For groups built by AddActivityToGroup, that value is the geometry's xOffset.
      /// </summary>
      [Serializable]
      internal sealed class ActivityGroupPosition : FSharpFunc<KeyValuePair<FSharpValueOption<int>, IReadOnlyCollection<ValueTuple<int, int>>>, ValueTuple<double, double>>
      {
        public Da.Shared.NetworkRenderInputs rendering;
        [DebuggerNonUserCode]
        internal ActivityGroupPosition(Da.Shared.NetworkRenderInputs rendering)
        {
          this.rendering = rendering;
        }

        public override ValueTuple<double, double> Invoke(KeyValuePair<FSharpValueOption<int>, IReadOnlyCollection<ValueTuple<int, int>>> kvp)
        {
          FSharpValueOption<int> key = kvp.Key;
          if (key.IsNone)
            return new ValueTuple<double, double>(double.MinValue, double.MinValue);
          int index = key.Value;
          System.Windows.Point point = this.rendering.VertexData[index].center;
          // Same (-Y, X) ordering as the relationship groups: a centre at (10, 50) gives (-50,
          // 10).
          return new ValueTuple<double, double>(-point.Y, point.X);
        }
      }

      /// <summary>
      /// Reads the second tuple element, which AddActivityToGroup fills with the skip level, or
      /// with -1 when geometry is missing.
      /// </summary>
      [Serializable]
      internal sealed class ActivityGroupLevel : FSharpFunc<ValueTuple<int, int>, int>
      {
        [DebuggerNonUserCode]
        internal ActivityGroupLevel()
        {
        }

        public override int Invoke(ValueTuple<int, int> a)
        {
          return a.Item2;
        }

        internal static readonly TimelineNodeDetailsModule.ActivityGroupLevel Instance = new TimelineNodeDetailsModule.ActivityGroupLevel();
      }

      /// <summary>
      /// Same key-to-position mapping as RelationshipGroupPosition, including the sentinel
      /// (double.MaxValue, double.MinValue) for keys with no index.
      /// </summary>
      [Serializable]
      internal sealed class RelationshipGroupPositionOther : FSharpFunc<KeyValuePair<ValueTuple<Da.Shared.GeometryType, FSharpValueOption<int>>, IReadOnlyCollection<ValueTuple<Types.UnifiedRel, int, bool>>>, ValueTuple<double, double>>
      {
        public Da.Shared.NetworkRenderInputs rendering;
        [DebuggerNonUserCode]
        internal RelationshipGroupPositionOther(Da.Shared.NetworkRenderInputs rendering)
        {
          this.rendering = rendering;
        }

        public override ValueTuple<double, double> Invoke(KeyValuePair<ValueTuple<Da.Shared.GeometryType, FSharpValueOption<int>>, IReadOnlyCollection<ValueTuple<Types.UnifiedRel, int, bool>>> kvp)
        {
          System.Windows.Point point;
          ValueTuple<Da.Shared.GeometryType, FSharpValueOption<int>> key = kvp.Key;
          Da.Shared.GeometryType item1Of2 = key.Item1;
          if (item1Of2.IsEdge)
          {
            FSharpValueOption<int> item2Of2 = key.Item2;
            if (item2Of2.IsSome)
            {
              int index = item2Of2.Value;
              point = TimelineNodeDetailsModule.getEdgeAnnotationPoint(this.rendering.EdgeStaticData[index]);
            }
            else
              point = new System.Windows.Point(double.MinValue, double.MinValue);
          }
          else
          {
            FSharpValueOption<int> item2Of2 = key.Item2;
            if (item2Of2.IsSome)
            {
              int index = item2Of2.Value;
              point = this.rendering.VertexData[index].center;
            }
            else
              point = new System.Windows.Point(double.MinValue, double.MinValue);
          }
          System.Windows.Point point1 = point;
          return new ValueTuple<double, double>(-point1.Y, point1.X);
        }
      }

      /// <summary>
      /// Same level lookup as RelationshipGroupLevel: the middle element of the relationship tuple,
      /// through a shared stateless Instance.
      /// </summary>
      [Serializable]
      internal sealed class RelationshipGroupLevelOther : FSharpFunc<ValueTuple<Types.UnifiedRel, int, bool>, int>
      {
        [DebuggerNonUserCode]
        internal RelationshipGroupLevelOther()
        {
        }

        public override int Invoke(ValueTuple<Types.UnifiedRel, int, bool> _arg2)
        {
          return _arg2.Item2;
        }

        internal static readonly TimelineNodeDetailsModule.RelationshipGroupLevelOther Instance = new TimelineNodeDetailsModule.RelationshipGroupLevelOther();
      }

      /// <summary>
      /// Final step of the second three-string wrapper chain; it returns the wrapped function's
      /// string unchanged.
      /// </summary>
      [Serializable]
      internal sealed class ApplyFormatArg3Other : FSharpFunc<string, string>
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo3;
        [DebuggerNonUserCode]
        internal ApplyFormatArg3Other(FSharpFunc<string, string> clo3)
        {
          this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
          return this.clo3.Invoke(arg30);
        }
      }

      /// <summary>
      /// Applies the second string and wraps the result in ApplyFormatArg3Other.
      /// </summary>
      [Serializable]
      internal sealed class ApplyFormatArg2Other : FSharpFunc<string, FSharpFunc<string, string>>
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;
        [DebuggerNonUserCode]
        internal ApplyFormatArg2Other(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
          this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
          FSharpFunc<string, string> fsharpFunc1 = this.clo2.Invoke(arg20);
          return (FSharpFunc<string, string>) new TimelineNodeDetailsModule.ApplyFormatArg3Other(fsharpFunc1);
        }
      }

      /// <summary>
      /// Entry point of the second chain; it behaves like ApplyFormatArg1, but each step yields the
      /// *Other wrapper types.
      /// </summary>
      [Serializable]
      internal sealed class ApplyFormatArg1Other : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
        [DebuggerNonUserCode]
        internal ApplyFormatArg1Other(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
          this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
          FSharpFunc<string, FSharpFunc<string, string>> fsharpFunc1 = this.clo1.Invoke(arg10);
          return (FSharpFunc<string, FSharpFunc<string, string>>) new TimelineNodeDetailsModule.ApplyFormatArg2Other(fsharpFunc1);
        }
      }

      /// <summary>
      /// Same mapping as ActivityGroupPosition: ValueNone gives (double.MinValue, double.MinValue),
      /// and any other key gives the vertex centre as (-Y, X).
      /// </summary>
      [Serializable]
      internal sealed class ActivityGroupPositionOther : FSharpFunc<KeyValuePair<FSharpValueOption<int>, IReadOnlyCollection<ValueTuple<int, int>>>, ValueTuple<double, double>>
      {
        public Da.Shared.NetworkRenderInputs rendering;
        [DebuggerNonUserCode]
        internal ActivityGroupPositionOther(Da.Shared.NetworkRenderInputs rendering)
        {
          this.rendering = rendering;
        }

        public override ValueTuple<double, double> Invoke(KeyValuePair<FSharpValueOption<int>, IReadOnlyCollection<ValueTuple<int, int>>> kvp)
        {
          FSharpValueOption<int> key = kvp.Key;
          if (key.IsNone)
            return new ValueTuple<double, double>(double.MinValue, double.MinValue);
          int index = key.Value;
          System.Windows.Point point = this.rendering.VertexData[index].center;
          return new ValueTuple<double, double>(-point.Y, point.X);
        }
      }

      /// <summary>
      /// Same as ActivityGroupLevel: returns the second element of the (id, level) pair.
      /// </summary>
      [Serializable]
      internal sealed class ActivityGroupLevelOther : FSharpFunc<ValueTuple<int, int>, int>
      {
        [DebuggerNonUserCode]
        internal ActivityGroupLevelOther()
        {
        }

        public override int Invoke(ValueTuple<int, int> a)
        {
          return a.Item2;
        }

        internal static readonly TimelineNodeDetailsModule.ActivityGroupLevelOther Instance = new TimelineNodeDetailsModule.ActivityGroupLevelOther();
      }

      /// <summary>
      /// Single section listing removed relationships, with a header built from the list.
      /// </summary>
      [Serializable]
      [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
      [SpecialName]
      [CompilationMapping(SourceConstructFlags.Closure)]
      internal sealed class RemovedRelationshipsSection : IListSection
      {
        /// <summary>
        /// Held by reference and exposed as Elements, so items added to this list later show up in
        /// the section and in its header count.
        /// </summary>
        public List<TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedRelElements;

        internal RemovedRelationshipsSection(List<TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedRelElements)
        {
          this.removedRelElements = removedRelElements;
        }

        /// <summary>
        /// A new header is built on each read, but SectionCategoryHeader compares by value, so
        /// reads with the same count are equal. The number is Count / 2 with integer division: 6
        /// elements give 3, 5 give 2.
        /// </summary>
        object IListSection.SectionItem => (object) new TimelineNodeDetailsModule.SectionCategoryHeader("Removed Relationships", this.removedRelElements.Count / 2);
        IList IListSection.Elements => (IList) this.removedRelElements;
      }

      [Serializable]
      [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
      [SpecialName]
      [CompilationMapping(SourceConstructFlags.Closure)]
      internal sealed class RemovedActivitiesSection : IListSection
      {
        /// <summary>
        /// Held by reference, like the relationship list, so the header count tracks the list's
        /// current size.
        /// </summary>
        public List<TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedActElements;

        internal RemovedActivitiesSection(List<TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedActElements)
        {
          this.removedActElements = removedActElements;
        }

        /// <summary>
        /// The header number is the full element count; for 4 removed activity items it reads
        /// ("Removed Activities", 4).
        /// </summary>
        object IListSection.SectionItem => (object) new TimelineNodeDetailsModule.SectionCategoryHeader("Removed Activities", this.removedActElements.Count);
        IList IListSection.Elements => (IList) this.removedActElements;
      }
    }
  }
}
