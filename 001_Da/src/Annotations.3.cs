/*
 * Defines record-like classes that the Annotations module uses to hold schedule view collections,
 * timeline cursor state and activity search state. Each class with a shown constructor stores
 * every argument in an internal field, and a read-only property of the same name returns it.
 * Equality and hashing are structural: two instances match when their fields match, checked in
 * declaration order. The object overloads of Equals return false for null or for any argument of
 * another type. The hash methods fold field hashes from the last field back to the first with a
 * shift-and-add mix, and the parameterless GetHashCode routes through the F# generic equality
 * comparer so it agrees with Equals. ActivityToFind and ActivityFindState also define an ordering,
 * in which a null instance sorts before any non-null one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Da
{
	public static partial class Annotations
	{
		public sealed partial class ActivityConstraintView: System.IEquatable<Annotations.ActivityConstraintView>, System.Collections.IStructuralEquatable, System.IComparable<Annotations.ActivityConstraintView>, System.IComparable, System.Collections.IStructuralComparable
		{
			/// <summary>
			/// Two views are equal when their _actConstraint strings match under the static
			/// string.Equals, which compares ordinally and treats two nulls as equal, and their
			/// _color values are equal; a null argument gives false.
			/// </summary>
			public bool Equals(Annotations.ActivityConstraintView obj)
			{
				if (this != null)
				{
					if (obj != null)
					{
						if (string.Equals(this._actConstraint, obj._actConstraint))
						{
							Da.Shared.Color color = this._color;
							return color.Equals(obj._color);
						}
						return false;
					}
					return false;
				}
				return !(obj != null);
			}
			/// <summary>
			/// The as cast yields null both for a null argument and for an object of another type,
			/// so both cases return false; otherwise the typed Equals decides.
			/// </summary>
			public sealed override bool Equals(object obj)
			{
				Annotations.ActivityConstraintView a = obj as Annotations.ActivityConstraintView;
				if (a != null)
				{
					return this.Equals(a);
				}
				return false;
			}
		}

		/// <summary>
		/// Groups seven view collections and helpers that travel together as one value; F# generic
		/// equality compares the arrays in it element by element rather than by reference.
		/// </summary>
		[System.Serializable]
		public sealed class ScheduleElementViews: System.IEquatable<Annotations.ScheduleElementViews>, System.Collections.IStructuralEquatable
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Annotations.GlobalActivityViews _activityViews;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal UtilFs.Collections.TypedIndexArray<Types.CalendarView> _calendarViews;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Annotations.ActivityConstraintView[] _constraintViews;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Types.CalendarView[] _sortedCalendarViews;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal UtilFs.Collections.TypedIndexArray<WbsTrees.WbsNodeView> _wbsNodeViews;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal WbsTrees.WbsNodeView _rootWbsNodeView;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Annotations.TimeColorer _timeColorer;
			/// <summary>
			/// The properties return the stored fields directly, so a caller writing into the
			/// returned arrays changes this record's contents and therefore its equality and hash.
			/// </summary>
			public Annotations.GlobalActivityViews activityViews
			{
				get { return this._activityViews; }
			}
			public UtilFs.Collections.TypedIndexArray<Types.CalendarView> calendarViews
			{
				get { return this._calendarViews; }
			}
			public Annotations.ActivityConstraintView[] constraintViews
			{
				get { return this._constraintViews; }
			}
			public Types.CalendarView[] sortedCalendarViews
			{
				get { return this._sortedCalendarViews; }
			}
			public UtilFs.Collections.TypedIndexArray<WbsTrees.WbsNodeView> wbsNodeViews
			{
				get { return this._wbsNodeViews; }
			}
			public WbsTrees.WbsNodeView rootWbsNodeView
			{
				get { return this._rootWbsNodeView; }
			}
			public Annotations.TimeColorer timeColorer
			{
				get { return this._timeColorer; }
			}
			/// <summary>
			/// The names Annotations.5.cs, Annotations.8.cs and Program.3.cs read these fields by.
			/// </summary>
			internal Annotations.GlobalActivityViews activities => this._activityViews;
			/// <summary>
			/// ganttProjection and activities both return _activityViews, so either name reads the
			/// same value.
			/// </summary>
			internal Annotations.GlobalActivityViews ganttProjection => this._activityViews;
			internal UtilFs.Collections.TypedIndexArray<Types.CalendarView> ayu => this._calendarViews;
			internal UtilFs.Collections.TypedIndexArray<WbsTrees.WbsNodeView> ayx => this._wbsNodeViews;
			internal Annotations.TimeColorer ayz => this._timeColorer;
			/// <summary>
			/// Stores each argument as given, with no null checks and no check that
			/// sortedCalendarViews agrees with calendarViews.
			/// </summary>
			public ScheduleElementViews(Annotations.GlobalActivityViews activityViews, UtilFs.Collections.TypedIndexArray<Types.CalendarView> calendarViews, Annotations.ActivityConstraintView[] constraintViews, Types.CalendarView[] sortedCalendarViews, UtilFs.Collections.TypedIndexArray<WbsTrees.WbsNodeView> wbsNodeViews, WbsTrees.WbsNodeView rootWbsNodeView, Annotations.TimeColorer timeColorer)
			{
				this._activityViews = activityViews;
				this._calendarViews = calendarViews;
				this._constraintViews = constraintViews;
				this._sortedCalendarViews = sortedCalendarViews;
				this._wbsNodeViews = wbsNodeViews;
				this._rootWbsNodeView = rootWbsNodeView;
				this._timeColorer = timeColorer;
			}
			/// <summary>
			/// Renders the record with the F# %+A structured format, which prints each field by
			/// name.
			/// </summary>
			public override string ToString()
			{
				return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Annotations.ScheduleElementViews, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Annotations.ScheduleElementViews, string>, Microsoft.FSharp.Core.Unit, string, string, Annotations.ScheduleElementViews>("%+A")).Invoke(this);
			}
			/// <summary>
			/// Hashing of the fields is delegated to Annotations.scheduleElementViewsHash, which
			/// receives the caller's comparer.
			/// </summary>
			public int GetHashCode(System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					return Annotations.scheduleElementViewsHash(comp, this, null);
				}
				return 0;
			}
			/// <summary>
			/// Uses the F# GenericEqualityComparer so this hash lines up with the structural
			/// equality used by Equals.
			/// </summary>
			public sealed override int GetHashCode()
			{
				return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
			}
			/// <summary>
			/// Delegates to Annotations.scheduleElementViewsEquals, passing the raw object and the
			/// caller's comparer.
			/// </summary>
			public bool Equals(object obj, System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					return Annotations.scheduleElementViewsEquals(this, obj, comp, null);
				}
				return !(obj != null);
			}
			/// <summary>
			/// Compares the fields in declaration order and returns false at the first mismatch, so
			/// later fields are not examined once one differs.
			/// </summary>
			public bool Equals(Annotations.ScheduleElementViews obj)
			{
				if (this != null)
				{
					if (obj != null)
					{
						if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Annotations.GlobalActivityViews>(this._activityViews, obj._activityViews))
						{
							if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<Types.CalendarView>>(this._calendarViews, obj._calendarViews))
							{
								if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Annotations.ActivityConstraintView[]>(this._constraintViews, obj._constraintViews))
								{
									if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Types.CalendarView[]>(this._sortedCalendarViews, obj._sortedCalendarViews))
									{
										if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<WbsTrees.WbsNodeView>>(this._wbsNodeViews, obj._wbsNodeViews))
										{
											// The root node is compared through its own Equals
											// rather than F# generic equality, so the result here
											// follows whatever WbsNodeView defines as equality.
											if (this._rootWbsNodeView.Equals(obj._rootWbsNodeView))
											{
												return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Annotations.TimeColorer>(this._timeColorer, obj._timeColorer);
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
						return false;
					}
					return false;
				}
				return !(obj != null);
			}
			public sealed override bool Equals(object obj)
			{
				Annotations.ScheduleElementViews a = obj as Annotations.ScheduleElementViews;
				if (a != null)
				{
					return this.Equals(a);
				}
				return false;
			}
		}

		/// <summary>
		/// Holds the optional selected node, two DateTime values and the node details as one
		/// comparable value.
		/// </summary>
		[System.Serializable]
		public sealed class TimelineState: System.IEquatable<Annotations.TimelineState>, System.Collections.IStructuralEquatable
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Microsoft.FSharp.Core.FSharpValueOption<TimelineNodePtr> _selectedNode;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal DateTime _instant;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal DateTime _targetFinish;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Annotations.TimelineNodeDetails _nodeDetails;
			public Microsoft.FSharp.Core.FSharpValueOption<TimelineNodePtr> selectedNode
			{
				get { return this._selectedNode; }
			}
			public DateTime instant
			{
				get { return this._instant; }
			}
			public DateTime targetFinish
			{
				get { return this._targetFinish; }
			}
			public Annotations.TimelineNodeDetails nodeDetails
			{
				get { return this._nodeDetails; }
			}
			/// <summary>
			/// The names Program.2.cs and Program.3.cs read these fields by.
			/// </summary>
			internal Microsoft.FSharp.Core.FSharpValueOption<TimelineNodePtr> aza => this._selectedNode;
			/// <summary>
			/// aza and nodePtr both return _selectedNode, and cursorInstant returns _instant, so
			/// each pair of names reads the same field.
			/// </summary>
			internal Annotations.TimelineNodeDetails azd => this._nodeDetails;
			internal Microsoft.FSharp.Core.FSharpValueOption<TimelineNodePtr> nodePtr => this._selectedNode;
			internal DateTime cursorInstant => this._instant;
			/// <summary>
			/// Stores each argument unchanged; no ordering between instant and targetFinish is
			/// enforced.
			/// </summary>
			public TimelineState(Microsoft.FSharp.Core.FSharpValueOption<TimelineNodePtr> selectedNode, DateTime instant, DateTime targetFinish, Annotations.TimelineNodeDetails nodeDetails)
			{
				this._selectedNode = selectedNode;
				this._instant = instant;
				this._targetFinish = targetFinish;
				this._nodeDetails = nodeDetails;
			}
			public override string ToString()
			{
				return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Annotations.TimelineState, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Annotations.TimelineState, string>, Microsoft.FSharp.Core.Unit, string, string, Annotations.TimelineState>("%+A")).Invoke(this);
			}
			/// <summary>
			/// Folds the fields in reverse order, nodeDetails, targetFinish, instant, then
			/// selectedNode, each step computing num = -1640531527 + (h + (num &lt;&lt; 6) + (num
			/// &gt;&gt; 2)). Starting from 0, the first step gives -1640531527 + h; when num is 4,
			/// the mix term is (4 &lt;&lt; 6) + (4 &gt;&gt; 2) = 256 + 1 = 257. Overflow wraps
			/// under C#'s default unchecked arithmetic.
			/// </summary>
			public int GetHashCode(System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					int num = 0;
					num = -1640531527 + (this._nodeDetails.GetHashCode(comp) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, this._targetFinish) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, this._instant) + ((num << 6) + (num >> 2)));
					return -1640531527 + (this._selectedNode.GetHashCode(comp) + ((num << 6) + (num >> 2)));
				}
				return 0;
			}
			public sealed override int GetHashCode()
			{
				return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
			}
			/// <summary>
			/// The caller's comparer applies to selectedNode and nodeDetails only. The dates go
			/// through DateTime.Equals, which compares ticks alone, so two values with equal ticks
			/// but a different DateTimeKind count as equal.
			/// </summary>
			public bool Equals(object obj, System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					Annotations.TimelineState other = obj as Annotations.TimelineState;
					if (other == null)
					{
						return false;
					}
					return this._selectedNode.Equals((object)other._selectedNode, comp)
						&& DateTime.Equals(this._instant, other._instant)
						&& DateTime.Equals(this._targetFinish, other._targetFinish)
						&& this._nodeDetails.Equals((object)other._nodeDetails, comp);
				}
				return !(obj != null);
			}
			/// <summary>
			/// Uses F# generic equality for selectedNode and nodeDetails' own Equals; the same
			/// ticks-only rule holds for the two dates.
			/// </summary>
			public bool Equals(Annotations.TimelineState obj)
			{
				if (this != null)
				{
					if (obj == null)
					{
						return false;
					}
					return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<TimelineNodePtr>>(this._selectedNode, obj._selectedNode)
						&& DateTime.Equals(this._instant, obj._instant)
						&& DateTime.Equals(this._targetFinish, obj._targetFinish)
						&& this._nodeDetails.Equals(obj._nodeDetails);
				}
				return !(obj != null);
			}
			/// <summary>
			/// Returns false for null or a non-TimelineState argument before the typed Equals runs.
			/// </summary>
			public sealed override bool Equals(object obj)
			{
				Annotations.TimelineState a = obj as Annotations.TimelineState;
				if (a != null)
				{
					return this.Equals(a);
				}
				return false;
			}
		}

		/// <summary>
		/// Names an activity by an element handle plus three optional integer ids, each of which
		/// may be ValueNone.
		/// </summary>
		[System.Serializable]
		public sealed class ActivityToFind: System.IEquatable<Annotations.ActivityToFind>, System.Collections.IStructuralEquatable, System.IComparable<Annotations.ActivityToFind>, System.IComparable, System.Collections.IStructuralComparable
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Da.Shared.ElementHandle _handle;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Microsoft.FSharp.Core.FSharpValueOption<int> _activityId;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Microsoft.FSharp.Core.FSharpValueOption<int> _vertexId;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Microsoft.FSharp.Core.FSharpValueOption<int> _barId;
			public Da.Shared.ElementHandle handle
			{
				get { return this._handle; }
			}
			public Microsoft.FSharp.Core.FSharpValueOption<int> activityId
			{
				get { return this._activityId; }
			}
			public Microsoft.FSharp.Core.FSharpValueOption<int> vertexId
			{
				get { return this._vertexId; }
			}
			public Microsoft.FSharp.Core.FSharpValueOption<int> barId
			{
				get { return this._barId; }
			}
			/// <summary>
			/// The names Program.2.cs and Annotations.8.cs read these fields by.
			/// </summary>
			internal Microsoft.FSharp.Core.FSharpValueOption<int> azf => this._activityId;
			internal Microsoft.FSharp.Core.FSharpValueOption<int> azg => this._vertexId;
			internal Microsoft.FSharp.Core.FSharpValueOption<int> azh => this._barId;
			public ActivityToFind(Da.Shared.ElementHandle handle, Microsoft.FSharp.Core.FSharpValueOption<int> activityId, Microsoft.FSharp.Core.FSharpValueOption<int> vertexId, Microsoft.FSharp.Core.FSharpValueOption<int> barId)
			{
				this._handle = handle;
				this._activityId = activityId;
				this._vertexId = vertexId;
				this._barId = barId;
			}
			public override string ToString()
			{
				return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Annotations.ActivityToFind, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Annotations.ActivityToFind, string>, Microsoft.FSharp.Core.Unit, string, string, Annotations.ActivityToFind>("%+A")).Invoke(this);
			}
			/// <summary>
			/// A non-null instance compared with null gives 1; two non-null instances are ordered
			/// by Annotations.activityToFindCompare.
			/// </summary>
			public int CompareTo(Annotations.ActivityToFind obj)
			{
				if (this != null)
				{
					if (obj != null)
					{
						return Annotations.activityToFindCompare(this, obj, null);
					}
					return 1;
				}
				if (obj != null)
				{
					return -1;
				}
				return 0;
			}
			/// <summary>
			/// Casts directly, so an argument of another type throws InvalidCastException, while
			/// null casts successfully and compares as 1.
			/// </summary>
			public int CompareTo(object obj)
			{
				return this.CompareTo((Annotations.ActivityToFind)obj);
			}
			/// <summary>
			/// The cast runs before any comparison, so a wrong type throws here. Both the raw
			/// object and the cast value go to Annotations.activityToFindCompareWith along with the
			/// caller's comparer.
			/// </summary>
			public int CompareTo(object obj, System.Collections.IComparer comp)
			{
				Annotations.ActivityToFind other = (Annotations.ActivityToFind)obj;
				if (this != null)
				{
					return Annotations.activityToFindCompareWith(comp, this, obj, other, null);
				}
				if (other != null)
				{
					return -1;
				}
				return 0;
			}
			/// <summary>
			/// Mixes the fields in the order barId, vertexId, activityId, then handle, using the
			/// same shift-and-add step as the other records.
			/// </summary>
			public int GetHashCode(System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					int num = 0;
					num = -1640531527 + (this._barId.GetHashCode(comp) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (this._vertexId.GetHashCode(comp) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (this._activityId.GetHashCode(comp) + ((num << 6) + (num >> 2)));
					return -1640531527 + (this._handle.GetHashCode(comp) + ((num << 6) + (num >> 2)));
				}
				return 0;
			}
			public sealed override int GetHashCode()
			{
				return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
			}
			/// <summary>
			/// True only when all four fields match under the caller's comparer. Two ValueNone ids
			/// match each other, but ValueNone never matches ValueSome of any number, including 0.
			/// </summary>
			public bool Equals(object obj, System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					Annotations.ActivityToFind other = obj as Annotations.ActivityToFind;
					if (other == null)
					{
						return false;
					}
					return this._handle.Equals((object)other._handle, comp)
						&& this._activityId.Equals((object)other._activityId, comp)
						&& this._vertexId.Equals((object)other._vertexId, comp)
						&& this._barId.Equals((object)other._barId, comp);
				}
				return !(obj != null);
			}
			/// <summary>
			/// Same field-by-field rule as the comparer overload: handle through its own Equals,
			/// and the three ids through F# generic equality.
			/// </summary>
			public bool Equals(Annotations.ActivityToFind obj)
			{
				if (this != null)
				{
					if (obj == null)
					{
						return false;
					}
					return this._handle.Equals(obj._handle)
						&& Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<int>>(this._activityId, obj._activityId)
						&& Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<int>>(this._vertexId, obj._vertexId)
						&& Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<int>>(this._barId, obj._barId);
				}
				return !(obj != null);
			}
			/// <summary>
			/// Null or a non-ActivityToFind argument gives false, because the as cast yields null.
			/// </summary>
			public sealed override bool Equals(object obj)
			{
				Annotations.ActivityToFind a = obj as Annotations.ActivityToFind;
				if (a != null)
				{
					return this.Equals(a);
				}
				return false;
			}
		}

		/// <summary>
		/// Combines whether search is active, whether the search opens automatically, and the
		/// optional activity being sought.
		/// </summary>
		[System.Serializable]
		public sealed class ActivityFindState: System.IEquatable<Annotations.ActivityFindState>, System.Collections.IStructuralEquatable, System.IComparable<Annotations.ActivityFindState>, System.IComparable, System.Collections.IStructuralComparable
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal bool _isActive;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal bool _openFindSearchAutomatically;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Microsoft.FSharp.Core.FSharpValueOption<Annotations.ActivityToFind> _activity;
			public bool isActive
			{
				get { return this._isActive; }
			}
			public bool openFindSearchAutomatically
			{
				get { return this._openFindSearchAutomatically; }
			}
			public Microsoft.FSharp.Core.FSharpValueOption<Annotations.ActivityToFind> activity
			{
				get { return this._activity; }
			}
			/// <summary>
			/// The names Program.2.cs and Annotations.8.cs read these fields by.
			/// </summary>
			internal bool azi => this._isActive;
			internal Microsoft.FSharp.Core.FSharpValueOption<Annotations.ActivityToFind> azk => this._activity;
			public ActivityFindState(bool isActive, bool openFindSearchAutomatically, Microsoft.FSharp.Core.FSharpValueOption<Annotations.ActivityToFind> activity)
			{
				this._isActive = isActive;
				this._openFindSearchAutomatically = openFindSearchAutomatically;
				this._activity = activity;
			}
			public override string ToString()
			{
				return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Annotations.ActivityFindState, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Annotations.ActivityFindState, string>, Microsoft.FSharp.Core.Unit, string, string, Annotations.ActivityFindState>("%+A")).Invoke(this);
			}
			/// <summary>
			/// Orders by _isActive first, with bool.CompareTo placing false before true, then by
			/// _openFindSearchAutomatically, then by _activity. For example, (true, false, x)
			/// against (false, true, y) returns 1 from the first field alone, and neither x nor y
			/// is examined.
			/// </summary>
			public int CompareTo(Annotations.ActivityFindState obj)
			{
				if (this != null)
				{
					if (obj != null)
					{
						int result = this._isActive.CompareTo(obj._isActive);
						if (result != 0)
						{
							return result;
						}
						result = this._openFindSearchAutomatically.CompareTo(obj._openFindSearchAutomatically);
						if (result != 0)
						{
							return result;
						}
						// F# compares union cases by tag first, so a ValueNone activity sorts
						// before any ValueSome.
						return this._activity.CompareTo((object)obj._activity, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
					}
					return 1;
				}
				if (obj != null)
				{
					return -1;
				}
				return 0;
			}
			public int CompareTo(object obj)
			{
				return this.CompareTo((Annotations.ActivityFindState)obj);
			}
			/// <summary>
			/// Follows the same three-step ordering as the typed CompareTo, but passes the caller's
			/// comparer to _activity; the two bools are always compared directly.
			/// </summary>
			public int CompareTo(object obj, System.Collections.IComparer comp)
			{
				Annotations.ActivityFindState activityFindState = (Annotations.ActivityFindState)obj;
				if (this != null)
				{
					if (activityFindState != null)
					{
						int result = this._isActive.CompareTo(activityFindState._isActive);
						if (result != 0)
						{
							return result;
						}
						result = this._openFindSearchAutomatically.CompareTo(activityFindState._openFindSearchAutomatically);
						if (result != 0)
						{
							return result;
						}
						return this._activity.CompareTo((object)activityFindState._activity, comp);
					}
					return 1;
				}
				if (activityFindState != null)
				{
					return -1;
				}
				return 0;
			}
			/// <summary>
			/// Each bool contributes 1 or 0. With an activity hash h, the first step gives
			/// -1640531527 + h, and the two flags are folded in after it.
			/// </summary>
			public int GetHashCode(System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					int num = 0;
					num = -1640531527 + (this._activity.GetHashCode(comp) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((this._openFindSearchAutomatically ? 1 : 0) + ((num << 6) + (num >> 2)));
					return -1640531527 + ((this._isActive ? 1 : 0) + ((num << 6) + (num >> 2)));
				}
				return 0;
			}
			public sealed override int GetHashCode()
			{
				return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
			}
			/// <summary>
			/// Both flags must be equal before _activity is compared under the caller's comparer;
			/// any mismatch returns false at once.
			/// </summary>
			public bool Equals(object obj, System.Collections.IEqualityComparer comp)
			{
				if (this != null)
				{
					Annotations.ActivityFindState activityFindState = obj as Annotations.ActivityFindState;
					if (activityFindState != null)
					{
						if (this._isActive == activityFindState._isActive)
						{
							if (this._openFindSearchAutomatically == activityFindState._openFindSearchAutomatically)
							{
								return this._activity.Equals((object)activityFindState._activity, comp);
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return !(obj != null);
			}
			/// <summary>
			/// Same check as the comparer overload, except that _activity goes through F# generic
			/// equality.
			/// </summary>
			public bool Equals(Annotations.ActivityFindState obj)
			{
				if (this != null)
				{
					if (obj != null)
					{
						if (this._isActive == obj._isActive)
						{
							if (this._openFindSearchAutomatically == obj._openFindSearchAutomatically)
							{
								return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<Annotations.ActivityToFind>>(this._activity, obj._activity);
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return !(obj != null);
			}
			public sealed override bool Equals(object obj)
			{
				Annotations.ActivityFindState a = obj as Annotations.ActivityFindState;
				if (a != null)
				{
					return this.Equals(a);
				}
				return false;
			}
		}

		[System.Serializable]
		public sealed partial class SimulationSettings: System.IEquatable<Annotations.SimulationSettings>, System.Collections.IStructuralEquatable, System.IComparable<Annotations.SimulationSettings>, System.IComparable, System.Collections.IStructuralComparable
		{
			/// <summary>
			/// azl backs the public target property.
			/// </summary>
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal SchedulingEngine.BackwardPassTarget azl;
			/// <summary>
			/// azm has no property in this part of the class and is read only through the field
			/// itself.
			/// </summary>
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal Da.Shared.ElementHandle azm;
			public SchedulingEngine.BackwardPassTarget target
			{
				get { return this.azl; }
			}
		}
	}
}
