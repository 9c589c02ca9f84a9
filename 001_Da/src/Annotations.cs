/*
 * Supplies equality, hashing and ordering helpers for the view records, a text-searchable activity
 * list, month-based colours and labels for dates, and the saved annotation settings record.
 * GlobalActivityViews answers a query by refilling a reused index list and setting, on its single
 * QueryListVisibleSection, whether element 0 is kept only as a placeholder; element 0 also serves
 * an absent id in the id-to-handle mapping. TimeColorer turns a date into a month slot counted
 * from startYear and uses that slot to pick a colour and label. The record types combine field
 * hashes with the same shift-and-add step, so a field added to a record's equality members must
 * also be added to its hash to keep equal values hashing alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using UtilFs;
using UtilFs.Collections;
using WbsTrees;
using Primavera;
using Da.Shared;

namespace Da
{
    public static partial class Annotations
    {
        /// <summary>
        /// Folds seven field hashes into one int, starting from 0. Each step computes constant +
        /// (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), so the first step yields constant +
        /// hash(timeColorer) and each later field is mixed with the running value. Arithmetic wraps
        /// on overflow in the default unchecked context. Keep the field set in step with
        /// scheduleElementViewsEquals.
        /// </summary>
        internal static int scheduleElementViewsHash(IEqualityComparer comp, Da.Annotations.ScheduleElementViews @this, Unit unitVar)
        {
            var num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Annotations.TimeColorer>(comp, @this.timeColorer) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.rootWbsNodeView.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<WbsNodeView>>(comp, @this.wbsNodeViews) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Types.CalendarView[]>(comp, @this.sortedCalendarViews) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Annotations.ActivityConstraintView[]>(comp, @this.constraintViews) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<Types.CalendarView>>(comp, @this.calendarViews) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Da.Annotations.GlobalActivityViews>(comp, @this.activityViews) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Returns false for anything that is not a ScheduleElementViews, null included. Otherwise
        /// compares field by field under comp and stops at the first mismatch; rootWbsNodeView uses
        /// its own comparer-aware Equals, and timeColorer is checked last.
        /// </summary>
        internal static bool scheduleElementViewsEquals(Da.Annotations.ScheduleElementViews @this, object obj, IEqualityComparer comp, Unit unitVar)
        {
            if (obj is Da.Annotations.ScheduleElementViews other && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.activityViews, other.activityViews) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.calendarViews, other.calendarViews) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.constraintViews, other.constraintViews) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.sortedCalendarViews, other.sortedCalendarViews) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.wbsNodeViews, other.wbsNodeViews) && @this.rootWbsNodeView.Equals(other.rootWbsNodeView, comp))
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.timeColorer, other.timeColorer);

            return false;
        }

        internal static int activityToFindCompare(Da.Annotations.ActivityToFind @this, Da.Annotations.ActivityToFind obj, Unit unitVar)
        {
            int num;
            // Ordering is lexicographic: handle first, then activityId, vertexId and barId. Each
            // field only breaks ties left by the ones before it.
            if ((num = @this.handle.CompareTo(obj.handle, LanguagePrimitives.GenericComparer)) != 0)
                return num;

            if ((num = @this.activityId.CompareTo(obj.activityId, LanguagePrimitives.GenericComparer)) != 0)
                return num;

            if ((num = @this.vertexId.CompareTo(obj.vertexId, LanguagePrimitives.GenericComparer)) != 0)
                return num;

            return @this.barId.CompareTo(obj.barId, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// Uses the same field order as activityToFindCompare, but every field comparison goes
        /// through the supplied comparer instead of the generic one.
        /// </summary>
        internal static int activityToFindCompareWith(IComparer comp, Da.Annotations.ActivityToFind @this, object obj, Da.Annotations.ActivityToFind objTemp, Unit unitVar)
        {
            int num;
            if ((Da.Annotations.ActivityToFind)obj != null)
            {
                if ((num = @this.handle.CompareTo(objTemp.handle, comp)) != 0)
                    return num;

                if ((num = @this.activityId.CompareTo(objTemp.activityId, comp)) != 0)
                    return num;

                if ((num = @this.vertexId.CompareTo(objTemp.vertexId, comp)) != 0)
                    return num;

                return @this.barId.CompareTo(objTemp.barId, comp);
            }

            // When obj casts to null the result is 1, which orders this value after it.
            return 1;
        }

        internal static double[] hues
        {
            get
            {
                return Da.Startup.Annotations.defaultWidths;
            }
        }

        /// <summary>
        /// Maps an activity type to its display text. Any value without a case, including a number
        /// cast to ActivityType that matches no listed member, yields "Unknown".
        /// </summary>
        public static string getActivityTypeLabel(ActivityType activityType)
        {
            switch (activityType)
            {
                case ActivityType.TaskDependent:
                    return "Task Dependent";
                case ActivityType.StartMilestone:
                    return "Start Milestone";
                case ActivityType.FinishMilestone:
                    return "Finish Milestone";
                case ActivityType.LevelOfEffort:
                    return "Level of Effort";
                case ActivityType.WBSSummary:
                    return "WBS Summary";
                case ActivityType.ResourceDependent:
                    return "Resource Dependent";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Describes which elements of the single list section are visible after a query: a list of
        /// element indices, plus a flag saying element 0 is present only as a placeholder. The flag
        /// is settable and feeds both GetHashCode and Equals, so changing it changes the value's
        /// hash; GlobalActivityViews.Query sets it on every call.
        /// </summary>
        [System.Serializable]
        public sealed class QueryListVisibleSection : IEquatable<QueryListVisibleSection>, IStructuralEquatable, IListVisibleSection
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool isFirstElementPhantomValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal IReadOnlyList<int> sortedVisibleElementIdxsValue;

            public QueryListVisibleSection(bool isFirstElementPhantom, IReadOnlyList<int> sortedVisibleElementIdxs)
            {
                this.isFirstElementPhantomValue = isFirstElementPhantom;
                this.sortedVisibleElementIdxsValue = sortedVisibleElementIdxs;
            }

            public bool isFirstElementPhantom
            {
                get => this.isFirstElementPhantomValue;
                set => this.isFirstElementPhantomValue = value;
            }

            public IReadOnlyList<int> sortedVisibleElementIdxs => this.sortedVisibleElementIdxsValue;

            /// <summary>
            /// Renders the record with FSharp.Core's structured %+A printing, which includes field
            /// names.
            /// </summary>
            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Da.Annotations.QueryListVisibleSection, string>, Unit, string, string, Da.Annotations.QueryListVisibleSection>("%+A")).Invoke(this);

            /// <summary>
            /// Combines the index list's hash first and then the flag (1 or 0), using the same
            /// shift-and-add step as the other records here.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.sortedVisibleElementIdxs) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.isFirstElementPhantom ? 1 : 0) + ((num << 6) + (num >> 2)));
                    return num;
                }

                return 0;
            }

            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Comparer-aware equality: the flags must match first, then the index lists are
            /// compared under comp. Any other type gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is Da.Annotations.QueryListVisibleSection && this.isFirstElementPhantom == ((Da.Annotations.QueryListVisibleSection)obj).isFirstElementPhantom)
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.sortedVisibleElementIdxs, ((Da.Annotations.QueryListVisibleSection)obj).sortedVisibleElementIdxs);
                
                    return false;
                }
                if (obj != null)
                    return false;

                return true;
            }

            /// <summary>
            /// This source exposes one section, so the section index is fixed at 0. That matches
            /// GlobalActivityViews.GetActivityView, which rejects any other sectionIdx.
            /// </summary>
            int IListVisibleSection.SectionIdx => 0;
            bool IListVisibleSection.IsFirstElementPhantom => isFirstElementPhantom;
            IReadOnlyList<int> IListVisibleSection.SortedVisibleElementIdxs => sortedVisibleElementIdxs;

            /// <summary>
            /// Typed equality without an external comparer; a null argument gives false.
            /// </summary>
            public bool Equals(Da.Annotations.QueryListVisibleSection obj)
            {
                if (this != null)
                {
                    if (obj != null && this.isFirstElementPhantom == obj.isFirstElementPhantom)
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sortedVisibleElementIdxs, obj.sortedVisibleElementIdxs);
                    
                    return false;
                }
                if (obj != null)
                    return false;

                return true;
            }

            public sealed override bool Equals(object obj)
            {
                if (obj is Da.Annotations.QueryListVisibleSection)
                    return Equals((Da.Annotations.QueryListVisibleSection)obj);

                return false;
            }
        }

        [System.Serializable]
        public partial class GlobalActivityViews : ISearchableListSource
        {
            /// <summary>
            /// Indexed by element index within section 0. Element 0 is the entry
            /// GetActivityElementHandle gives for an absent id, and id n maps to element n + 1.
            /// </summary>
            internal Types.GlobalActivityView[] views;
            internal IReadOnlyList<IListSection> sourceSections;
            /// <summary>
            /// Scratch list that every Query call refills. It is cleared first, so it holds only
            /// the latest result.
            /// </summary>
            internal List<int> visibleElementIdxs;
            internal QueryListVisibleSection listVisibleSection;
            /// <summary>
            /// Indexed directly by activity id, and its last slot serves ValueNone lookups.
            /// </summary>
            internal Types.GlobalActivityView[] lookupById;
            /// <summary>
            /// Only section 0 exists, and the element index must lie in [0, views.Length). With
            /// five views, an elementIdx of 5 or -1 throws ArgumentException naming handle.
            /// </summary>
            public Types.GlobalActivityView GetActivityView(ElementHandle handle)
            {
                if (handle.sectionIdx != 0)
                    throw new ArgumentException("out of range", "handle");
                if (handle.elementIdx < 0 || handle.elementIdx >= this.views.Length)
                    throw new ArgumentException("out of range", "handle");

                return this.views[handle.elementIdx];
            }

            /// <summary>
            /// ValueNone (Tag 0) reads the last slot of lookupById, and ValueSome n reads slot n
            /// directly, so an id outside the array throws IndexOutOfRangeException.
            /// </summary>
            public Types.GlobalActivityView GetActivityView(FSharpValueOption<int> id)
            {
                return id.Tag == 0 ? this.lookupById[this.lookupById.Length - 0 - 1] : this.lookupById[id.Item];
            }

            /// <summary>
            /// Shifts ids up by one so that element 0 is left for the absent case. ValueNone gives
            /// element 0 and ValueSome 3 gives element 4, both in section 0.
            /// </summary>
            public ElementHandle GetActivityElementHandle(FSharpValueOption<int> id)
            {
                return id.Tag == 0
                ? new ElementHandle(0, 0)
                : new ElementHandle(0, id.Item + 1);
            }

            IReadOnlyList<IListSection> ISearchableListSource.Sections => sourceSections;

            /// <summary>
            /// Keeps each view whose code or name contains searchText, using an ordinal
            /// case-insensitive match, and returns the single reused section. Element 0 always
            /// stays in the list; when it does not match, the section's phantom flag is set instead
            /// of dropping it. An empty searchText matches every view and leaves the flag false,
            /// while a null one makes Contains throw. views needs at least one element because
            /// views[0] is read unconditionally.
            /// </summary>
            IReadOnlyList<IListVisibleSection> ISearchableListSource.Query(string searchText)
            {
                var sw2 = System.Diagnostics.Stopwatch.StartNew();
                // Clearing before refilling keeps indices from an earlier query out of this one.
                this.visibleElementIdxs.Clear();
                var vw = this.views[0];
                // Is true when element 0 fails to match, and this value becomes
                // isFirstElementPhantom below.
                var isFirstShown = !((vw.code.Contains(searchText, StringComparison.OrdinalIgnoreCase)) || (vw.name.Contains(searchText, StringComparison.OrdinalIgnoreCase)));
                this.visibleElementIdxs.Add(0);
                // Starts at 1 because element 0 was added above, and indices are appended in
                // ascending order.
                for (int ii = 1; ii < this.views.Length; ++ii)
                { var vw1 = this.views[ii];
                    if (vw1.code.Contains(searchText, StringComparison.OrdinalIgnoreCase) || vw1.name.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    {
                        this.visibleElementIdxs.Add(ii);
                    }
                }

                sw2.Stop();
                // Only the flag is updated on the shared section object, and every call returns
                // that same instance in a new one-element array.
                this.listVisibleSection.isFirstElementPhantom = isFirstShown;
                
                return new IListVisibleSection[] { this.listVisibleSection };
            }
        }

        /// <summary>
        /// Holds a start colour, a finish colour and a year label, and is ordered, hashed and
        /// compared on those three fields.
        /// </summary>
        [System.Serializable]
        public sealed class TimeRangeView : IEquatable<TimeRangeView>, IStructuralEquatable, IComparable<TimeRangeView>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Color startColorValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Color finishColorValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string yearValue;

            public TimeRangeView(Color startColor, Color finishColor, string year)
            {
                this.startColorValue = startColor;
                this.finishColorValue = finishColor;
                this.yearValue = year;
            }

            public Color startColor => this.startColorValue;

            public Color finishColor => this.finishColorValue;

            public string year => this.yearValue;

            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Da.Annotations.TimeRangeView, string>, Unit, string, string, Da.Annotations.TimeRangeView>("%+A")).Invoke(this);

            /// <summary>
            /// Orders by startColor, then finishColor, then year by ordinal string comparison. A
            /// null argument gives 1, so instances sort after null.
            /// </summary>
            public int CompareTo(Da.Annotations.TimeRangeView obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num;
                        if ((num = this.startColor.CompareTo(obj.startColor, LanguagePrimitives.GenericComparer)) != 0)
                            return num;

                        if ((num = this.finishColor.CompareTo(obj.finishColor, LanguagePrimitives.GenericComparer)) != 0)
                            return num;

                        return string.CompareOrdinal(this.year, obj.year);
                    }

                    return 1;
                }
                if (obj != null)
                    return -1;

                return 0;
            }

            /// <summary>
            /// Casts without a type check, so passing another type throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj) => this.CompareTo((Da.Annotations.TimeRangeView)obj);

            /// <summary>
            /// Compares the colours through comp, while the year still uses ordinal comparison and
            /// ignores comp.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Da.Annotations.TimeRangeView t = (Da.Annotations.TimeRangeView)obj;
                if (this != null)
                {
                    if (t != null)
                    {
                        int num;
                        if ((num = this.startColor.CompareTo(t.startColor, comp)) != 0)
                            return num;

                        if ((num = this.finishColor.CompareTo(t.finishColor, comp)) != 0)
                            return num;

                        return string.CompareOrdinal(this.year, t.year);
                    }

                    return 1;
                }
                if (t != null)
                    return -1;

                return 0;
            }

            /// <summary>
            /// Hashes the fields in reverse of comparison order, year first, with a null year
            /// counting as 0. The colours are hashed through comp.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num1 = 0;
                    string year = this.year;
                    int num2 = -1640531527 + ((year != null ? year.GetHashCode() : 0) + ((num1 << 6) + (num1 >> 2)));
                    Color color = this.finishColor;
                    int num3 = -1640531527 + (color.GetHashCode(comp) + ((num2 << 6) + (num2 >> 2)));
                    color = this.startColor;
                    int num4 = -1640531527 + (color.GetHashCode(comp) + ((num3 << 6) + (num3 >> 2)));
                    return num4;
                }

                return 0;
            }

            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Compares the colours under comp and the year with case-sensitive ordinal string
            /// equality. An obj that is not a TimeRangeView gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is Da.Annotations.TimeRangeView other)
                    {
                        Color color = this.startColor;
                        if (color.Equals(other.startColor, comp))
                        {
                            color = this.finishColor;
                            if (color.Equals(other.finishColor, comp))
                                return string.Equals(this.year, other.year);

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                if (obj != null)
                    return false;

                return true;
            }

            /// <summary>
            /// Same checks as the comparer-aware overload, but the colours use their own Equals
            /// with no external comparer.
            /// </summary>
            public bool Equals(Da.Annotations.TimeRangeView obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        Color color = this.startColor;
                        if (color.Equals(obj.startColor))
                        {
                            color = this.finishColor;
                            if (color.Equals(obj.finishColor))
                                return string.Equals(this.year, obj.year);

                            return false;
                        }

                        return false;
                    }

                    return false;
                }
                if (obj != null)
                    return false;

                return true;
            }

            public sealed override bool Equals(object obj)
            {
                if (obj is Da.Annotations.TimeRangeView)
                    return Equals((Da.Annotations.TimeRangeView)obj);

                return false;
            }
        }

        [System.Serializable]
        public partial class TimeColorer
        {
            /// <summary>
            /// First year covered by monthColors. Slot 0 is January of this year, and each later
            /// month adds one slot.
            /// </summary>
            internal int startYear;
            /// <summary>
            /// One colour per month from startYear onward; its length sets the range of slots
            /// GetColor and GetLabel accept.
            /// </summary>
            internal Color[] monthColors;
            /// <summary>
            /// Labels matching monthColors slot for slot. This array must be at least as long as
            /// monthColors, because GetLabel bounds-checks against monthColors.Length.
            /// </summary>
            internal string[] monthLabels;
            internal TimeRangeView[] yearViews;

            /// <summary>
            /// Computes slot = 12 × (years after startYear) + month − 1, so March two years after
            /// startYear gives 12 × 2 + 3 − 1 = 26. Dates before startYear give a negative slot
            /// and, like dates past the last slot, fall back to gray.
            /// </summary>
            public Color GetColor(DateTime dt)
            {
                int idx = 12 * (dt.Year - this.startYear) + dt.Month - 1;
                if (idx < 0 || idx >= this.monthColors.Length)
                    return Helpers.Colors.gray;

                return this.monthColors[idx];
            }

            /// <summary>
            /// Uses the same slot arithmetic as GetColor. Outside the range, the label is built
            /// from the date itself as the full month name and four-digit year, using the current
            /// culture.
            /// </summary>
            public string GetLabel(DateTime dt)
            {
                int idx = 12 * (dt.Year - this.startYear) + dt.Month - 1;
                if (idx < 0 || idx >= this.monthColors.Length)
                    return dt.ToString("MMMM yyyy");

                return this.monthLabels[idx];
            }

            /// <summary>
            /// Returns the stored array itself, so callers share it with this instance.
            /// </summary>
            public TimeRangeView[] YearViews => this.yearViews;
        }

        /// <summary>
        /// Annotation settings record holding visibility, a set id, the pages, the selected page
        /// index and an int-to-int dictionary, all set once in the constructor. The properties have
        /// no setters, but the array and the dictionary they return stay mutable.
        /// </summary>
        [System.Serializable]
        public sealed class AnnotationState : IEquatable<AnnotationState>, IStructuralEquatable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool showValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Guid setIdValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AnnotationPage[] pagesValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int selectedPageIdxValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Dictionary<int, int> cachedSelectedPageByTimelineNodeValue;

            public AnnotationState(bool show, Guid setId, AnnotationPage[] pages, int selectedPageIdx, Dictionary<int, int> cachedSelectedPageByTimelineNode)
            {
                this.showValue = show;
                this.setIdValue = setId;
                this.pagesValue = pages;
                this.selectedPageIdxValue = selectedPageIdx;
                this.cachedSelectedPageByTimelineNodeValue = cachedSelectedPageByTimelineNode;
            }

            public bool show => this.showValue;

            public Guid setId => this.setIdValue;

            public AnnotationPage[] pages => this.pagesValue;

            public int selectedPageIdx => this.selectedPageIdxValue;

            public Dictionary<int, int> cachedSelectedPageByTimelineNode => this.cachedSelectedPageByTimelineNodeValue;

            // The names Program.2.cs reads these fields by.
            internal bool axt => this.showValue;
            internal Guid axu => this.setIdValue;
            internal AnnotationPage[] axv => this.pagesValue;
            internal int axw => this.selectedPageIdxValue;
            internal Dictionary<int, int> axx => this.cachedSelectedPageByTimelineNodeValue;

            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Da.Annotations.AnnotationState, string>, Unit, string, string, Da.Annotations.AnnotationState>("%+A")).Invoke(this);

            /// <summary>
            /// Mixes the fields from last to first with the shared shift-and-add step. show counts
            /// as 1 or 0, and selectedPageIdx is used as its own hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.cachedSelectedPageByTimelineNode) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (this.selectedPageIdx + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.pages) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.setId) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.show ? 1 : 0) + ((num << 6) + (num >> 2)));
                    return num;
                }

                return 0;
            }

            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Checks the fields in order show, setId, pages, selectedPageIdx, dictionary, and
            /// stops at the first mismatch; the pages array is compared element by element through
            /// FSharp.Core generic equality under comp. Anything that is not an AnnotationState
            /// gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is Da.Annotations.AnnotationState && this.show == ((Da.Annotations.AnnotationState)obj).show && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.setId, ((Da.Annotations.AnnotationState)obj).setId) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.pages, ((Da.Annotations.AnnotationState)obj).pages) && this.selectedPageIdx == ((Da.Annotations.AnnotationState)obj).selectedPageIdx)
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.cachedSelectedPageByTimelineNode, ((Da.Annotations.AnnotationState)obj).cachedSelectedPageByTimelineNode);

                    return false;
                }
                if (obj != null)
                    return false;

                return true;
            }

            /// <summary>
            /// Uses the same field order as the comparer-aware overload, with FSharp.Core's generic
            /// equality and no external comparer.
            /// </summary>
            public bool Equals(Da.Annotations.AnnotationState obj)
            {
                if (this != null)
                {
                    if (obj != null && this.show == obj.show && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.setId, obj.setId) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.pages, obj.pages) && this.selectedPageIdx == obj.selectedPageIdx)
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.cachedSelectedPageByTimelineNode, obj.cachedSelectedPageByTimelineNode);

                    return false;
                }
                if (obj != null)
                    return false;

                return true;
            }

            /// <summary>
            /// Any other type, or null, gives false; otherwise this defers to the typed overload.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is Da.Annotations.AnnotationState)
                    return Equals((Da.Annotations.AnnotationState)obj);

                return false;
            }
        }
    }
}
