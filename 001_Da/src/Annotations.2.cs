/*
 * Defines four view-state records nested in Annotations: settings and cached labels for a network
 * view, render inputs and labels for a Gantt view, the content of a timeline callout, and a
 * constraint string paired with a colour. Each one stores its constructor arguments in internal
 * fields, exposes them through get-only properties, and implements structural equality and hashing
 * over all of its fields using F# LanguagePrimitives helpers, with a comparer-taking form for
 * IStructuralEquatable. The constraint view also orders instances, first by constraint text and
 * then by colour. Every hash folds the fields in reverse declaration order, using the same
 * shift-and-add step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Da.Shared;
using Microsoft.FSharp.Core;
using UtilFs.Collections;


namespace Da
{


public static partial class Annotations
{
    /// The state used to describe a network view.
    [Serializable]
    public sealed class NetworkViewState : IEquatable<NetworkViewState>, IStructuralEquatable
    {
        /// <summary>
        /// These fields are internal and writable, and equality and hashing read them on every
        /// call. Reassigning one after an instance has been stored as a key in a hashed collection
        /// leaves it filed under its old hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool _isLegendPaneExpanded;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ColorsMode _colorsMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal LabelsMode _labelsMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool _showNearCritical;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _nearCriticalThreshold;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _nearCriticalThresholdMax;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal AnnotationState _annotations;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NetworkRenderInputs _renderInputs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TypedIndexArray<string> _singleActCodeAndNameLabels;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<(int, int), string> _chainCodeOnlyLabelCache;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<(int, int, int), string> _chainCodeAndNameLabelCache;

        /// <summary>
        /// State used to describe a network view.
        /// </summary>
        /// <param name="isLegendPaneExpanded"></param>
        /// <param name="colorsMode"></param>
        /// <param name="labelsMode"></param>
        /// <param name="showNearCritical"></param>
        /// <param name="nearCriticalThreshold"></param>
        /// <param name="nearCriticalThresholdMax">set by processing</param>
        /// <param name="annotations">intermediate caching & layout</param>
        /// <param name="renderInputs">intermediate caching & layout</param>
        /// <param name="singleActCodeAndNameLabels">intermediate caching & layout</param>
        /// <param name="chainCodeOnlyLabelCache">intermediate caching & layout</param>
        /// <param name="chainCodeAndNameLabelCache">intermediate caching & layout</param>
        public NetworkViewState(bool isLegendPaneExpanded, ColorsMode colorsMode, LabelsMode labelsMode, bool showNearCritical, int nearCriticalThreshold, int nearCriticalThresholdMax, AnnotationState annotations, NetworkRenderInputs renderInputs, TypedIndexArray<string> singleActCodeAndNameLabels, Dictionary<(int, int), string> chainCodeOnlyLabelCache, Dictionary<(int, int, int), string> chainCodeAndNameLabelCache)
        {
            // Arguments are stored as given, with no null checks or copies. The dictionaries and
            // label array passed in are therefore shared with the caller, and any later change to
            // them shows through this state and through its equality.
            _isLegendPaneExpanded = isLegendPaneExpanded;
            _colorsMode = colorsMode;
            _labelsMode = labelsMode;
            _showNearCritical = showNearCritical;
            _nearCriticalThreshold = nearCriticalThreshold;
            _nearCriticalThresholdMax = nearCriticalThresholdMax;
            _annotations = annotations;
            _renderInputs = renderInputs;
            _singleActCodeAndNameLabels = singleActCodeAndNameLabels;
            _chainCodeOnlyLabelCache = chainCodeOnlyLabelCache;
            _chainCodeAndNameLabelCache = chainCodeAndNameLabelCache;
        }

        /// <summary>
        /// State used to describe a network view.
        /// </summary>
        public bool isLegendPaneExpanded => _isLegendPaneExpanded;

        /// <summary>
        /// State used to describe a network view.
        /// </summary>
        public ColorsMode colorsMode => _colorsMode;

        /// <summary>
        /// State used to describe a network view.
        /// </summary>
        public LabelsMode labelsMode => _labelsMode;

        /// <summary>
        /// State used to describe a network view.
        /// </summary>
        public bool showNearCritical => _showNearCritical;

        /// <summary>
        /// State used to describe a network view.
        /// </summary>
        public int nearCriticalThreshold => _nearCriticalThreshold;

        /// <summary>
        /// State used to describe a network view.
        /// set by processing
        /// </summary>
        public int nearCriticalThresholdMax => _nearCriticalThresholdMax;

        /// <summary>
        /// State used to describe a network view.
        /// intermediate caching & layout
        /// </summary>
        public AnnotationState annotations => _annotations;

        /// <summary>
        /// State used to describe a network view.
        /// intermediate caching & layout
        /// </summary>
        public NetworkRenderInputs renderInputs => _renderInputs;

        /// <summary>
        /// State used to describe a network view.
        /// intermediate caching & layout
        /// </summary>
        public TypedIndexArray<string> singleActCodeAndNameLabels => _singleActCodeAndNameLabels;

        /// <summary>
        /// State used to describe a network view.
        /// intermediate caching & layout
        /// </summary>
        public Dictionary<(int, int), string> chainCodeOnlyLabelCache => _chainCodeOnlyLabelCache;

        /// <summary>
        /// State used to describe a network view.
        /// intermediate caching & layout
        /// </summary>
        public Dictionary<(int, int, int), string> chainCodeAndNameLabelCache => _chainCodeAndNameLabelCache;

        // The names Program.2.cs and Annotations.8.cs read these fields by.
        internal bool axy => _isLegendPaneExpanded;
        internal ColorsMode axz => _colorsMode;
        internal LabelsMode aya => _labelsMode;
        internal bool ayb => _showNearCritical;
        internal int ayc => _nearCriticalThreshold;
        internal int ayd => _nearCriticalThresholdMax;
        internal AnnotationState aye => _annotations;
        internal NetworkRenderInputs ayf => _renderInputs;
        internal TypedIndexArray<string> ayg => _singleActCodeAndNameLabels;
        internal Dictionary<(int, int), string> ayh => _chainCodeOnlyLabelCache;
        internal Dictionary<(int, int, int), string> ayi => _chainCodeAndNameLabelCache;

        // The names Program.3.cs reads these fields by.
        internal bool showLegend => _isLegendPaneExpanded;
        /// <summary>
        /// The limit name reads the max field, not the threshold: nearCriticalThresholdMinutes
        /// returns _nearCriticalThreshold and nearCriticalLimitMinutes returns
        /// _nearCriticalThresholdMax.
        /// </summary>
        internal int nearCriticalThresholdMinutes => _nearCriticalThreshold;
        internal int nearCriticalLimitMinutes => _nearCriticalThresholdMax;

        override public string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NetworkViewState, string>>(new PrintfFormat<FSharpFunc<NetworkViewState, string>, Unit, string, string, NetworkViewState>("%+A")).Invoke(this);

        /// <summary>
        /// Folds each field into an accumulator as a = C + (h + (a &lt;&lt; 6) + (a &gt;&gt; 2)),
        /// where C is the fixed constant on each line and h is the field's hash; &gt;&gt; is a
        /// sign-keeping shift and, in the default unchecked context, overflow wraps. Starting from
        /// a = 0, the first step gives C + h, for example C + 5 for a cache hash of 5. A new field
        /// must go in at the matching place here and in both Equals methods.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var a = 0;
                // The generic hash helper gives 0 for a null field. For a Dictionary it falls back
                // to the reference-based GetHashCode, so two separately built caches with the same
                // entries do not, in general, hash alike.
                a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<(int, int, int), string>>(comp, _chainCodeAndNameLabelCache) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<(int, int), string>>(comp, _chainCodeOnlyLabelCache) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<string>>(comp, _singleActCodeAndNameLabels) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<NetworkRenderInputs>(comp, _renderInputs) + ((a << 6) + (a >> 2)));
                // _annotations, _labelsMode and _colorsMode are called directly rather than
                // through the helper. If their types allow null, a null here throws instead of
                // contributing 0.
                a = -1640531527 + (_annotations.GetHashCode(comp) + ((a << 6) + (a >> 2)));
                // Ints enter as their own value and booleans as 1 or 0, so a threshold of 30 adds
                // 30 to the shifted accumulator before the constant is added.
                a = -1640531527 + (_nearCriticalThresholdMax + ((a << 6) + (a >> 2)));
                a = -1640531527 + (_nearCriticalThreshold + ((a << 6) + (a >> 2)));
                a = -1640531527 + ((_showNearCritical ? 1 : 0) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (_labelsMode.GetHashCode(comp) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (_colorsMode.GetHashCode(comp) + ((a << 6) + (a >> 2)));
                a = -1640531527 + ((_isLegendPaneExpanded ? 1 : 0) + ((a << 6) + (a >> 2)));
                return a;
            }

            return 0;
        }

        /// <summary>
        /// The parameterless hash routes through the comparer overload with F#'s generic equality
        /// comparer, so both entry points give the same value for the same state.
        /// </summary>
        override public int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares fields in declaration order and stops at the first mismatch, passing the
        /// caller's comparer on to nested values. The two Dictionary caches go through generic
        /// equality, which for Dictionary is reference identity, so states holding equal but
        /// distinct caches are unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                return obj is NetworkViewState y &&
                        _isLegendPaneExpanded == y._isLegendPaneExpanded &&
                        _colorsMode.Equals(y._colorsMode, comp) &&
                        _labelsMode.Equals(y._labelsMode, comp) &&
                        _showNearCritical == y._showNearCritical &&
                        _nearCriticalThreshold == y._nearCriticalThreshold &&
                        _nearCriticalThresholdMax == y._nearCriticalThresholdMax &&
                        _annotations.Equals(y._annotations, comp) &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<NetworkRenderInputs>(comp, _renderInputs, y._renderInputs) &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<string>>(comp, _singleActCodeAndNameLabels, y._singleActCodeAndNameLabels) &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dictionary<(int, int), string>>(comp, _chainCodeOnlyLabelCache, y._chainCodeOnlyLabelCache) &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dictionary<(int, int, int), string>>(comp, _chainCodeAndNameLabelCache, y._chainCodeAndNameLabelCache);
            }

            return obj == null;
        }

        /// <summary>
        /// This typed path is the one the object override uses. It checks the same fields as the
        /// comparer version but with the ER helpers, whose equivalence-relation semantics treat NaN
        /// as equal to itself. A null argument gives false.
        /// </summary>
        public bool Equals(NetworkViewState obj)
        {
            if (this != null)
            {
                return obj != null &&
                        _isLegendPaneExpanded == obj._isLegendPaneExpanded &&
                        _colorsMode.Equals(obj._colorsMode) &&
                        _labelsMode.Equals(obj._labelsMode) &&
                        _showNearCritical == obj._showNearCritical &&
                        _nearCriticalThreshold == obj._nearCriticalThreshold &&
                        _nearCriticalThresholdMax == obj._nearCriticalThresholdMax &&
                        _annotations.Equals(obj._annotations) &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<NetworkRenderInputs>(_renderInputs, obj._renderInputs) &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<string>>(_singleActCodeAndNameLabels, obj._singleActCodeAndNameLabels) &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dictionary<(int, int), string>>(_chainCodeOnlyLabelCache, obj._chainCodeOnlyLabelCache) &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dictionary<(int, int, int), string>>(_chainCodeAndNameLabelCache, obj._chainCodeAndNameLabelCache);
            }

            return obj == null;
        }

        /// <summary>
        /// Any object that is not a NetworkViewState, null included, gives false before the typed
        /// overload runs.
        /// </summary>
        override public bool Equals(object obj)
        {
            return obj is NetworkViewState a && Equals(a);
        }
    }

    /// The state used to describe a Gantt chart view.
    [Serializable]
    public sealed class GanttViewState : IEquatable<GanttViewState>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal GanttRenderInputs _renderInputs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TypedIndexArray<string> _actCodeAndNameLabels;

        /// <summary>
        /// State used to describe a Gantt chart view.
        /// </summary>
        /// <param name="renderInputs"></param>
        /// <param name="actCodeAndNameLabels"></param>
        public GanttViewState(GanttRenderInputs renderInputs, TypedIndexArray<string> actCodeAndNameLabels)
        {
            // Both arguments are kept by reference without checks, so the label array stays shared
            // with whoever built it.
            _renderInputs = renderInputs;
            _actCodeAndNameLabels = actCodeAndNameLabels;
        }

        /// <summary>
        /// State used to describe a Gantt chart view.
        /// </summary>
        public GanttRenderInputs renderInputs => _renderInputs;

        /// <summary>
        /// State used to describe a Gantt chart view.
        /// </summary>
        public TypedIndexArray<string> actCodeAndNameLabels => _actCodeAndNameLabels;

        /// <summary>The name Program.2.cs reads renderInputs by.</summary>
        internal GanttRenderInputs ayj => _renderInputs;

        override public string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GanttViewState, string>>(new PrintfFormat<FSharpFunc<GanttViewState, string>, Unit, string, string, GanttViewState>("%+A")).Invoke(this);

        /// <summary>
        /// Uses the same fold as the network state: labels go in first, then render inputs. The
        /// first step gives C + h(labels), and the second shifts that by 6 and by 2 before adding
        /// h(renderInputs) and C.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var a = 0;
                a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<string>>(comp, _actCodeAndNameLabels) + ((a << 6) + (a >> 2)));
                a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<GanttRenderInputs>(comp, _renderInputs) + ((a << 6) + (a >> 2)));
                return a;
            }

            return 0;
        }

        override public int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // Render inputs are compared before labels. Both go through the generic helper, so
                // two nulls count as equal, and a non-null TypedIndexArray is judged by its own
                // equality.
                return obj is GanttViewState y && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<GanttRenderInputs>(comp, _renderInputs, y._renderInputs) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<string>>(comp, _actCodeAndNameLabels, y._actCodeAndNameLabels);
            }

            return obj == null;
        }

        public bool Equals(GanttViewState obj)
        {
            if (this != null)
            {
                // IEquatable path reached from Equals(object). It uses the ER helpers and rejects
                // a null argument.
                return obj != null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<GanttRenderInputs>(_renderInputs, obj._renderInputs) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<string>>(_actCodeAndNameLabels, obj._actCodeAndNameLabels);
            }

            return obj == null;
        }

        override public bool Equals(object obj)
        {
            return obj is GanttViewState a && Equals(a);
        }
    }

    /// A fully-specified description of a timeline callout.
    [Serializable]
    public sealed class TimelineNodeDetails : IEquatable<TimelineNodeDetails>, IStructuralEquatable
    {
        /// <summary>
        /// _title is an array, so F# generic equality and hashing work on it element by element
        /// rather than by reference. Two titles with equal fragments in the same order match.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TextFragment[] _title;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Da.Shared.TimelineNodeType _nodeType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ITimelineEventDescription _description;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ITimelineEventLineItems _lineItems;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal GeometryCalloutData _geometryCalloutData;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PushPullSummary _summary;

        /// <summary>
        /// A fully-specified description of a timeline callout.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="nodeType"></param>
        /// <param name="description"></param>
        /// <param name="lineItems"></param>
        /// <param name="geometryCalloutData"></param>
        /// <param name="summary"></param>
        public TimelineNodeDetails(TextFragment[] title, Da.Shared.TimelineNodeType nodeType, ITimelineEventDescription description, ITimelineEventLineItems lineItems, GeometryCalloutData geometryCalloutData, PushPullSummary summary)
        {
            // Values are kept as given and the title array is not copied, so editing it after
            // construction changes this callout's equality and hash.
            _title = title;
            _nodeType = nodeType;
            _description = description;
            _lineItems = lineItems;
            _geometryCalloutData = geometryCalloutData;
            _summary = summary;
        }

        /// <summary>
        /// A fully-specified description of a timeline callout.
        /// </summary>
        public TextFragment[] title => _title;

        /// <summary>
        /// A fully-specified description of a timeline callout.
        /// </summary>
        public Da.Shared.TimelineNodeType nodeType => _nodeType;

        /// <summary>
        /// A fully-specified description of a timeline callout.
        /// </summary>
        public ITimelineEventDescription description => _description;

        /// <summary>
        /// A fully-specified description of a timeline callout.
        /// </summary>
        public ITimelineEventLineItems lineItems => _lineItems;

        /// <summary>
        /// A fully-specified description of a timeline callout.
        /// </summary>
        public GeometryCalloutData geometryCalloutData => _geometryCalloutData;

        /// <summary>
        /// A fully-specified description of a timeline callout.
        /// </summary>
        public PushPullSummary summary => _summary;

        override public string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TimelineNodeDetails, string>>(new PrintfFormat<FSharpFunc<TimelineNodeDetails, string>, Unit, string, string, TimelineNodeDetails>("%+A")).Invoke(this);

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var num = 0;
                // The summary is hashed first and the title last, reversing declaration order as
                // the other records do.
                var num2 = -1640531527;
                var pushPullSummary = _summary;
                num = num2 + (pushPullSummary.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // _geometryCalloutData and _summary are called directly, so if their types allow
                // null, a null there throws. The interface-typed fields go through the helper,
                // which maps null to 0.
                num = -1640531527 + (_geometryCalloutData.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _lineItems) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _description) + ((num << 6) + (num >> 2)));
                // The node type enters as its underlying int value, matching the == comparison
                // used for it in Equals.
                num = -1640531527 + ((int)_nodeType + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _title) + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        override public int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // Checks title, node type, description, line items, geometry and summary, in that
                // order. _description and _lineItems are typed as interfaces and compared through
                // generic equality, so the concrete objects behind them decide what counts as
                // equal.
                return obj is TimelineNodeDetails y && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _title, y._title) && _nodeType == y._nodeType && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _description, y._description) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _lineItems, y._lineItems) && _geometryCalloutData.Equals(y._geometryCalloutData, comp) && _summary.Equals(y._summary, comp);
            }

            return obj == null;
        }

        public bool Equals(TimelineNodeDetails obj)
        {
            if (this != null)
            {
                return obj != null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_title, obj._title) && _nodeType == obj._nodeType && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_description, obj._description) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_lineItems, obj._lineItems) && _geometryCalloutData.Equals(obj._geometryCalloutData) && _summary.Equals(obj._summary);
            }

            return obj == null;
        }

        override public bool Equals(object obj)
        {
            // A null or foreign object gives false; otherwise the ER-based typed overload decides.
            return obj is TimelineNodeDetails a && Equals(a);
        }
    }

    /// A view into activities and their associated constraints
    [Serializable]
    public sealed partial class ActivityConstraintView : IEquatable<ActivityConstraintView>, IComparable<ActivityConstraintView>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _actConstraint;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Color _color;

        /// A view into activities and their associated constraints
        public ActivityConstraintView(string actConstraint, Color color)
        {
            // Both values are stored unchecked. A null constraint is allowed, and the ordinal
            // comparison, equality and hash below all handle it.
            _actConstraint = actConstraint;
            _color = color;
        }

        /// A view into activities and their associated constraints
        public string actConstraint => _actConstraint;

        /// A view into activities and their associated constraints
        public Color color => _color;

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ActivityConstraintView, string>>(new PrintfFormat<FSharpFunc<ActivityConstraintView, string>, Unit, string, string, ActivityConstraintView>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by the constraint string using ordinal, char-code comparison, so "Z1" sorts
        /// before "a1" because 'Z' is 90 and 'a' is 97. Only when the strings match does colour
        /// decide, through F#'s generic comparer. A null argument ranks below every instance (the
        /// result is 1), and string.CompareOrdinal puts a null constraint before any non-null one.
        /// </summary>
        public int CompareTo(ActivityConstraintView obj)
        {
            if (this != null)
            {
                if (obj == null)
                {
                    return 1;
                }

                var order = string.CompareOrdinal(_actConstraint, obj._actConstraint);
                return order != 0
                    ? order
                    : color.CompareTo(obj.color, LanguagePrimitives.GenericComparer);
            }

            return obj == null ? 0 : -1;
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-null object of another type. Null casts
        /// cleanly and is then ranked lowest by the typed overload.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((ActivityConstraintView)obj);

        /// <summary>
        /// Gives the same ordering as the typed CompareTo, except that the caller's comparer, not
        /// the generic one, is passed to the colour comparison. A custom comparer therefore only
        /// affects ties on the constraint text.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var y = (ActivityConstraintView)obj;

            if (this != null)
            {
                if (y == null)
                {
                    return 1;
                }

                var order = string.CompareOrdinal(_actConstraint, y._actConstraint);
                return order != 0
                    ? order
                    : color.CompareTo(y.color, comp);
            }

            return y == null ? 0 : -1;
        }

        /// <summary>
        /// Colour goes in first, then the constraint, which hashes as 0 when null. The string uses
        /// its own GetHashCode and ignores comp, which matches the ordinal string.Equals used for
        /// equality. On runtimes that randomize string hashes per process, these values should not
        /// be kept across runs.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var a = 0;
                a = -1640531527 + (_color.GetHashCode(comp) + ((a << 6) + (a >> 2)));
                a = -1640531527 + ((_actConstraint != null ? _actConstraint.GetHashCode() : 0) + ((a << 6) + (a >> 2)));
                return a;
            }

            return 0;
        }

        override public int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // Equal only when the constraint strings match ordinally and case-sensitively,
                // with two nulls counting as equal, and the colours are equal under comp.
                return obj is ActivityConstraintView y && string.Equals(_actConstraint, y._actConstraint) && _color.Equals(y._color, comp);
            }

            return obj == null;
        }
    }
}
}
