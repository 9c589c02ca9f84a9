/*
 * Holds one loaded schedule and the small helpers that turn it into display data.
 * SimulationSettings pairs a backward-pass target (azl) with an element handle (azm), and its
 * equality, ordering and hashing all read those two fields. sn bundles everything loaded for one
 * schedule with the view states built over it, and answers vertex hover queries by passing itself
 * to VertexHoverData.forNode. TimelineNodeDetailsModule labels the scheduling target, builds a
 * push/pull annotation for a node, finds where an edge label sits, and wraps relationship grouping
 * as an F# function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Da.Shared;
using Microsoft.Collections.Extensions;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Annotations
    {
        public sealed partial class SimulationSettings : IEquatable<SimulationSettings>, IStructuralEquatable, IComparable<SimulationSettings>, IComparable, IStructuralComparable
        {
            public Da.Shared.ElementHandle targetHandle
            {
                get { return azm; }
            }

            /// <summary>
            /// The target is stored in azl and the handle in azm; no argument is checked, so either
            /// may be null.
            /// </summary>
            public SimulationSettings(SchedulingEngine.BackwardPassTarget target, Da.Shared.ElementHandle targetHandle)
            {
                azl = target;
                azm = targetHandle;
            }

            public override string ToString()
            {
                // Uses F# %+A structured formatting, so the text is produced by the F# printer
                // rather than written by hand here.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SimulationSettings, string>>(
                    new PrintfFormat<FSharpFunc<SimulationSettings, string>, Unit, string, string, SimulationSettings>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by azl first and falls back to azm only on a tie, so two settings with the
            /// same target sort by handle. A null argument sorts before this instance (returns 1).
            /// </summary>
            public int CompareTo(SimulationSettings obj)
            {
                if (obj == null)
                {
                    return 1;
                }

                IComparer comparer = LanguagePrimitives.GenericComparer;
                int result = azl.CompareTo((object)obj.azl, comparer);
                if (result != 0)
                {
                    return result;
                }

                return azm.CompareTo((object)obj.azm, comparer);
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for an object of another type; null passes
                // the cast and is handled as above.
                return CompareTo((SimulationSettings)obj);
            }

            /// <summary>
            /// Same ordering as CompareTo(SimulationSettings), but the caller's comparer is handed
            /// to both field comparisons instead of the generic one.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var other = (SimulationSettings)obj;
                if (other == null)
                {
                    return 1;
                }

                int result = azl.CompareTo((object)other.azl, comp);
                if (result != 0)
                {
                    return result;
                }

                return azm.CompareTo((object)other.azm, comp);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Starting from 0, the first round has no shift terms, so hash becomes -1640531527
                // plus azm's hash. The second round adds azl's hash to that value shifted left 6
                // plus shifted right 2, so swapping the two fields changes the result.
                int hash = 0;
                hash = -1640531527 + (azm.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (azl.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                // Routes through the generic equality comparer so the hash agrees with
                // Equals(object, IEqualityComparer) given the same comparer.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Uses 'as', so an object of another type gives false instead of throwing as
                // CompareTo(object) does.
                var other = obj as SimulationSettings;
                if (other == null)
                {
                    return false;
                }

                return azl.Equals((object)other.azl, comp) && azm.Equals((object)other.azm, comp);
            }

            public bool Equals(SimulationSettings obj)
            {
                if (obj == null)
                {
                    return false;
                }

                // Uses each field's own Equals with no comparer, unlike the overload above.
                return azl.Equals(obj.azl) && azm.Equals(obj.azm);
            }

            public sealed override bool Equals(object obj)
            {
                var other = obj as SimulationSettings;
                if (other != null)
                {
                    return Equals(other);
                }

                return false;
            }
        }

        /// <summary>A wrapper around what is loaded from a schedule file</summary>
        [Serializable]
        [ReferenceEquality]
        public sealed class sn : IVertexHoverDataLookup
        {
            /// <summary>
            /// The fields are internal and not readonly, while the public properties below only
            /// read them. The constructor is the one place in this type that assigns them.
            /// </summary>
            internal string _name;
            internal SimulationSettings _simulationSettings;
            internal Types.UnifiedSchedule<Calendars.ProcessedCalendar> _unifiedSchedule;
            internal DelayCalculation.PartitionedDataset _partitioned;
            internal TimelineState _timelineState;
            internal DelayCalculation.ScheduleInputsOutputsCache _scheduleCache;
            internal NetworkViewState _networkView;
            internal GanttViewState _ganttView;
            internal ScheduleElementViews _scheduleElementViews;
            internal ActivityFindState _activityFind;

            public string name
            {
                get { return _name; }
            }

            public SimulationSettings simulationSettings
            {
                get { return _simulationSettings; }
            }

            public Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule
            {
                get { return _unifiedSchedule; }
            }

            public DelayCalculation.PartitionedDataset partitioned
            {
                get { return _partitioned; }
            }

            public TimelineState timelineState
            {
                get { return _timelineState; }
            }

            public DelayCalculation.ScheduleInputsOutputsCache scheduleCache
            {
                get { return _scheduleCache; }
            }

            public NetworkViewState networkView
            {
                get { return _networkView; }
            }

            public GanttViewState ganttView
            {
                get { return _ganttView; }
            }

            public ScheduleElementViews scheduleElementViews
            {
                get { return _scheduleElementViews; }
            }

            public ActivityFindState activityFind
            {
                get { return _activityFind; }
            }

            // The names Program.2.cs and Annotations.8.cs read these fields by.
            internal string azn => _name;
            internal SimulationSettings azo => _simulationSettings;
            internal Types.UnifiedSchedule<Calendars.ProcessedCalendar> azp => _unifiedSchedule;
            internal DelayCalculation.PartitionedDataset azq => _partitioned;
            internal TimelineState azr => _timelineState;
            internal DelayCalculation.ScheduleInputsOutputsCache azs => _scheduleCache;
            internal NetworkViewState azt => _networkView;
            internal GanttViewState azu => _ganttView;
            internal ScheduleElementViews azv => _scheduleElementViews;
            internal ActivityFindState azw => _activityFind;

            // The names Program.3.cs reads these fields by.
            internal TimelineState timeline => _timelineState;
            internal DelayCalculation.PartitionedDataset project => _partitioned;
            internal NetworkViewState network => _networkView;
            internal GanttViewState gantt => _ganttView;
            internal ScheduleElementViews activities => _scheduleElementViews;

            /// <summary>
            /// Stores every argument as given, with no null checks or copies made here.
            /// </summary>
            public sn(
                string name,
                SimulationSettings simulationSettings,
                Types.UnifiedSchedule<Calendars.ProcessedCalendar> unifiedSchedule,
                DelayCalculation.PartitionedDataset partitioned,
                TimelineState timelineState,
                DelayCalculation.ScheduleInputsOutputsCache scheduleCache,
                NetworkViewState networkView,
                GanttViewState ganttView,
                ScheduleElementViews scheduleElementViews,
                ActivityFindState activityFind)
            {
                _name = name;
                _simulationSettings = simulationSettings;
                _unifiedSchedule = unifiedSchedule;
                _partitioned = partitioned;
                _timelineState = timelineState;
                _scheduleCache = scheduleCache;
                _networkView = networkView;
                _ganttView = ganttView;
                _scheduleElementViews = scheduleElementViews;
                _activityFind = activityFind;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<sn, string>>(
                    new PrintfFormat<FSharpFunc<sn, string>, Unit, string, string, sn>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Hover data for a vertex is looked up against the whole loaded schedule, because the
            /// method passes this instance together with the vertex id.
            /// </summary>
            Da.Shared.VertexHoverData IVertexHoverDataLookup.Query(int vertexId)
            {
                return VertexHoverData.forNode(this, vertexId);
            }
        }

        [Serializable]
        internal sealed class GlobalActivityViewsListSection : IListSection
        {
            public GlobalActivityViews @this;

            object IListSection.SectionItem
            {
                get { return null; }
            }

            IList IListSection.Elements
            {
                // Returns the views list held by @this itself, so later changes to that list show
                // through this section.
                get { return this.@this.views; }
            }
        }

        [RequireQualifiedAccess]
        public static partial class TimelineNodeDetailsModule
        {
            public static TimelineNodeDetails empty
            {
                // Reads the shared instance from Da.Startup.Annotations each time instead of
                // building a new empty value.
                get { return Da.Startup.Annotations.emptyTimelineNodeDetails; }
            }

            internal static IListSource getFlatListSource<T>(Guid id, T[] elements)
            {
                // Pairs the id with the elements array in an ElementsSource<T>; the array is
                // passed along as is.
                return new ElementsSource<T>(id, elements);
            }

            internal static string getProjectNameAndRev<TCalendar>(SimulationSettings simSettings, Types.ScheduleInputs<TCalendar> scheduleInputs)
            {
                // Only an Activity target is looked up in the schedule inputs, and any other
                // target case gives "project finish". Example: an Activity target whose Item is 3
                // reads activities entry 3; if that entry is a start milestone the label is
                // "target start".
                if (simSettings.target is SchedulingEngine.BackwardPassTarget.Activity activityTarget)
                {
                    int activityIndex = activityTarget.Item;
                    // Indexes the raw array directly with the target's Item.
                    Types.ActivityParameters activity = scheduleInputs.activities.rawArrayUnsafe[activityIndex];
                    // A target start milestone (activity type in the low three bits) is labelled
                    // "target start". Any other target activity is labelled "target finish".
                    if ((Primavera.ActivityType)(activity.buo & 7) == Primavera.ActivityType.StartMilestone)
                    {
                        return "target start";
                    }

                    return "target finish";
                }

                return "project finish";
            }

            internal static GeometryAnnotation[] createCalendarReassignedAnnotations(Types.GlobalActivityView globalActivityView, Point position, string label, TargetFinishStats stats)
            {
                // Pushes, pulls and delta keep their sign. The duration text is built from the
                // absolute delta, so it reads the same for a net push or a net pull.
                var item = new GeometrySubannotationItem(
                    label,
                    new PushPullSummary(
                        (double)stats.pushes,
                        (double)stats.pulls,
                        (double)stats.totalDelta,
                        Helpers.getDurationString(FSharpValueOption<double>.ValueNone, Math.Abs(stats.totalDelta))));

                // Titles the single subannotation with the activity's code and name, draws no
                // icon, and holds only the push/pull item built above.
                var subannotation = new GeometrySubannotation(
                    globalActivityView.code,
                    globalActivityView.name,
                    GeometrySubannotationIcon.None,
                    new[] { item });

                // Returns exactly one node annotation. A view with no id is tagged -1.
                return new[]
                {
                    new GeometryAnnotation(
                        UtilFs.ValueOption.getOrElse<int>(-1, globalActivityView.id),
                        GeometryType.Node,
                        position,
                        new[] { subannotation })
                };
            }

            internal static Point getEdgeAnnotationPoint(EdgeStaticData edge)
            {
                Point endpoint1 = edge.center1;
                Point endpoint2 = edge.center2;
                // When useMidpoint is set, the edge is two straight arms meeting at the midpoint.
                // The returned point lies half the total arm length along the path, placed on the
                // longer arm.
                if (edge.useMidpoint)
                {
                    // Shift the useMidpoint endpoint so the midpoint is the actual midpoint
                    Point mp = edge.midpoint;
                    Vector v1 = endpoint1 - mp;
                    Vector v2 = endpoint2 - mp;
                    double l1 = v1.Length;
                    double l2 = v2.Length;
                    // Example: midpoint (0,0), center1 (6,0), center2 (0,2) gives l1 = 6, l2 = 2
                    // and l = 4. The first branch returns (0,0) + 2·(1,0) = (2,0), which lies 4
                    // along the 8-long path.
                    double l = 0.5 * (l1 + l2);

                    // With equal arms, l - l2 is 0 and the midpoint itself is returned.
                    if (l1 >= l2)
                    {
                        v1.Normalize();
                        return mp + (l - l2) * v1;
                    }

                    v2.Normalize();
                    return mp + (l - l1) * v2;
                }

                // Without a midpoint the edge is a straight segment, and this is its plain
                // midpoint.
                return endpoint1 + 0.5 * (endpoint2 - endpoint1);
            }

            internal static FSharpFunc<int, Unit> analyzeRelationship(
                Dictionary<int, Trees.RelationshipGeometry> relationshipGeometryLookup,
                MultiValueDictionary<(GeometryType, FSharpValueOption<int>), (Types.UnifiedRel, int, bool)> relGrouper,
                Types.UnifiedNetwork network,
                bool isFragnetEdge)
            {
                // Captures the geometry lookup, grouper, network and fragnet flag in a
                // RelationshipGroupingStep. The result is returned as an F# function taking an
                // int, so callers invoke it once per id instead of passing these four values
                // again.
                return new RelationshipGroupingStep(relationshipGeometryLookup, relGrouper, network, isFragnetEdge);
            }
        }
    }
}
