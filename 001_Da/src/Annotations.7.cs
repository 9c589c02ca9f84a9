/*
 * Supplies the helper objects behind a timeline node's details view. Four section types each wrap
 * one list of line items and give a header with a count. ChangesListSource bundles those lists
 * into four sections in a fixed order. The remaining classes are F# function objects: sort keys
 * that order activities by screen position or by total shift, projections that unpack (line item,
 * annotation, position) entries, converters from minute offsets to dates or duration strings, a
 * fold step, and a closure that carries the state for grouping relationships.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Windows;
using Da.Shared;
using Elmish.WPF;
using Microsoft.Collections.Extensions;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Linq;
using Serilog;
using Serilog.Events;

namespace Da {
    public static partial class Annotations {
        public static partial class TimelineNodeDetailsModule {

            // Support for the timeline view.
            internal sealed class AddedRelationshipsSection : IListSection {
                /// <summary>
                /// The list handed in by the constructor, kept as is and shared with whoever built
                /// it.
                /// </summary>
                public List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedRelElements;

                public AddedRelationshipsSection(List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedRelElements) {
                    this.addedRelElements = addedRelElements;
                }

                object IListSection.SectionItem
                {
                    get
                    {
                        // The header count is half the list length, using integer division, so 6
                        // items show 3 and 7 items also show 3.
                        return new SectionCategoryHeader("Added Relationships", this.addedRelElements.Count / 2);
                    }
                }

                System.Collections.IList IListSection.Elements
                {
                    get
                    {
                        // Returns the stored list itself, so later changes to that list appear in
                        // the section.
                        return this.addedRelElements;
                    }
                }
            }
            // Support for the timeline view.
            internal sealed class AddedActivitiesSection : IListSection {
                public List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedActElements;

                public AddedActivitiesSection(List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedActElements) {
                    this.addedActElements = addedActElements;
                }

                object IListSection.SectionItem
                {
                    get
                    {
                        // Unlike the relationships section, this header counts every item in the
                        // list.
                        return new SectionCategoryHeader("Added Activities", this.addedActElements.Count);
                    }
                }

                System.Collections.IList IListSection.Elements
                {
                    get
                    {
                        // Returns the stored list itself, not a copy.
                        return this.addedActElements;
                    }
                }
            }
            // Support for the timeline view.
            internal sealed class ChangesListSource : IListSource {
                /// <summary>
                /// The four lists are passed in by the caller and only handed on to the sections;
                /// this class never changes them.
                /// </summary>
                public List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedRelElements;
                public List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedActElements;
                public List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedRelElements;
                public List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedActElements;

                public ChangesListSource(
                    List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedRelElements,
                    List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> removedActElements,
                    List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedRelElements,
                    List<Annotations.TimelineNodeDetailsModule.ActivityOrRelationshipLineItem> addedActElements) {
                    this.removedRelElements = removedRelElements;
                    this.removedActElements = removedActElements;
                    this.addedRelElements = addedRelElements;
                    this.addedActElements = addedActElements;
                }

                Guid IListSource.Id
                {
                    get
                    {
                        // A new Guid is made on every read, so two reads of Id never return the
                        // same value.
                        return System.Guid.NewGuid();
                    }
                }
                IReadOnlyList<IListSection> IListSource.Sections
                {
                    get
                    {
                        // New section objects are built on each read, always in this order:
                        // removed relationships, removed activities, added relationships, added
                        // activities. All of them share the lists held by this source.
                        return new IListSection[] { new RemovedRelationshipsSection(this.removedRelElements), new RemovedActivitiesSection(this.removedActElements), new AddedRelationshipsSection(this.addedRelElements), new AddedActivitiesSection(this.addedActElements) };
                    }
                }
            }
            /// <summary>
            /// Sort key for (line item, optional annotation, original position) entries. Sorting
            /// ascending puts entries without an annotation first, then higher Y before lower, then
            /// smaller X, and finally the original position breaks ties.
            /// </summary>
            internal sealed class GeometrySortKey : FSharpFunc<ValueTuple<ActivityLineItem, FSharpValueOption<GeometryAnnotation>, int>, ValueTuple<double, double, int>> {
                internal static readonly GeometrySortKey Instance = new GeometrySortKey();
                public override ValueTuple<double, double, int> Invoke(ValueTuple<ActivityLineItem, FSharpValueOption<GeometryAnnotation>, int> entry) {
                    int pos = entry.Item3;
                    FSharpValueOption<GeometryAnnotation> _ = entry.Item2;
                    // Tag 0 marks ValueNone. Such entries get (MinValue, MinValue, pos), so they
                    // come before every annotated entry and keep their relative order.
                    if (_.Tag == 0)
                    {
                        return (double.MinValue, double.MinValue, pos);
                    }
                    else
                    {
                        GeometryAnnotation a = _.Item;
                        // Y is negated so a larger Y sorts earlier. For example, an annotation at
                        // (5, 20) gives (-20, 5, pos) and comes before one at (3, 10), which gives
                        // (-10, 3, pos).
                        return (-(a.position.Y), a.position.X, pos);
                    }
                }
            }
            /// <summary>
            /// Projection that keeps only the line item of an entry, dropping the annotation and
            /// the position.
            /// </summary>
            internal sealed class LineItemOfEntry : FSharpFunc<ValueTuple<ActivityLineItem, FSharpValueOption<GeometryAnnotation>, int>, ActivityLineItem> {
                internal static readonly LineItemOfEntry Instance = new LineItemOfEntry();
                public override ActivityLineItem Invoke(ValueTuple<ActivityLineItem, FSharpValueOption<GeometryAnnotation>, int> entry) {
                    return entry.Item1;
                }
            }
            /// <summary>
            /// Projection that keeps only the optional annotation of an entry.
            /// </summary>
            internal sealed class AnnotationOfEntry : FSharpFunc<ValueTuple<ActivityLineItem, FSharpValueOption<GeometryAnnotation>, int>, FSharpValueOption<GeometryAnnotation>> {
                internal static readonly AnnotationOfEntry Instance = new AnnotationOfEntry();
                public override FSharpValueOption<GeometryAnnotation> Invoke(ValueTuple<ActivityLineItem, FSharpValueOption<GeometryAnnotation>, int> entry) {
                    return entry.Item2;
                }
            }
            /// <summary>
            /// Turns a minute offset into a date by adding it to the stored base date; for example,
            /// midnight plus 90 gives 01:30. Negative offsets move backwards, and a result outside
            /// the DateTime range makes AddMinutes throw.
            /// </summary>
            internal sealed class BaseDatePlusMinutes : FSharpFunc<int, DateTime> {
                public DateTime baseDate;
                public BaseDatePlusMinutes(DateTime baseDate) { this.baseDate = baseDate; }
                public override DateTime Invoke(int realTimeMin) {
                    return this.baseDate.AddMinutes(realTimeMin);
                }
            }
            /// <summary>
            /// Same computation as BaseDatePlusMinutes, with its own stored base date.
            /// </summary>
            internal sealed class BaseDatePlusMinutes2 : FSharpFunc<int, DateTime> {
                public DateTime baseDate;
                public BaseDatePlusMinutes2(DateTime baseDate) { this.baseDate = baseDate; }
                public override DateTime Invoke(int realTimeMin) {
                    return this.baseDate.AddMinutes(realTimeMin);
                }
            }
            /// <summary>
            /// Formats a minute count by passing it to Helpers.getDurationString together with the
            /// hours-per-day value stored at construction.
            /// </summary>
            internal sealed class DurationOfMinutes : FSharpFunc<int, string> {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public FSharpValueOption<double> hoursPerDay;
                public DurationOfMinutes(FSharpValueOption<double> hoursPerDay) { this.hoursPerDay = hoursPerDay; }
                public override string Invoke(int minutes) {
                    return Helpers.getDurationString(this.hoursPerDay, minutes);
                }
            }
            /// <summary>
            /// Same computation as BaseDatePlusMinutes.
            /// </summary>
            internal sealed class BaseDatePlusMinutes3 : FSharpFunc<int, DateTime> {
                public DateTime baseDate;
                public BaseDatePlusMinutes3(DateTime baseDate) { this.baseDate = baseDate; }
                public override DateTime Invoke(int realTimeMin) {
                    return this.baseDate.AddMinutes(realTimeMin);
                }
            }
            /// <summary>
            /// Same computation as BaseDatePlusMinutes.
            /// </summary>
            internal sealed class BaseDatePlusMinutes4 : FSharpFunc<int, DateTime> {
                public DateTime baseDate;
                public BaseDatePlusMinutes4(DateTime baseDate) { this.baseDate = baseDate; }
                public override DateTime Invoke(int realTimeMin) {
                    return this.baseDate.AddMinutes(realTimeMin);
                }
            }
            /// <summary>
            /// Same computation as DurationOfMinutes.
            /// </summary>
            internal sealed class DurationOfMinutes2 : FSharpFunc<int, string> {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public FSharpValueOption<double> hoursPerDay;
                public DurationOfMinutes2(FSharpValueOption<double> hoursPerDay) { this.hoursPerDay = hoursPerDay; }
                public override string Invoke(int minutes) {
                    return Helpers.getDurationString(this.hoursPerDay, minutes);
                }
            }
            /// <summary>
            /// Fold step that adds the push and pull of each sub-event to a running total. Starting
            /// from 0, sub-events with (push 2, pull 3) and (push 1, pull 0) give 6.
            /// </summary>
            internal sealed class ShiftTotalFolder : OptimizedClosures.FSharpFunc<double, TimelineSubEvent, double> {
                internal static readonly ShiftTotalFolder Instance = new ShiftTotalFolder();
                public override double Invoke(double total, TimelineSubEvent subEvent) {
                    return total + subEvent.aho.push + subEvent.aho.pull;
                }
            }
            /// <summary>
            /// Sort key for an activity id paired with its sub-events. Sorting ascending puts the
            /// largest total shift first, then higher on screen, then further left, with the
            /// on-screen id breaking ties.
            /// </summary>
            internal sealed class EventActivitySortKey : FSharpFunc<KeyValuePair<int, IReadOnlyCollection<TimelineSubEvent>>, ValueTuple<double, double, double, int>> {
                public NetworkRenderInputs rendering;
                public Dictionary<int, Trees.ActivityGeometry> activityGeometryLookup;
                public EventActivitySortKey(NetworkRenderInputs rendering, Dictionary<int, Trees.ActivityGeometry> activityGeometryLookup) {
                    this.rendering = rendering;
                    this.activityGeometryLookup = activityGeometryLookup;
                }
                public override ValueTuple<double, double, double, int> Invoke(KeyValuePair<int, IReadOnlyCollection<TimelineSubEvent>> kvp) {
                    IReadOnlyCollection<TimelineSubEvent> items = kvp.Value;
                    // Total shift of this activity, summed over all its sub-events by
                    // ShiftTotalFolder; an empty collection gives 0.
                    double height = SeqModule.Fold<TimelineSubEvent, double>(ShiftTotalFolder.Instance, 0d, items);
                    // The indexer throws KeyNotFoundException if the activity id has no geometry
                    // entry, so every key sorted must be in the lookup.
                    Trees.ActivityGeometry actGeom = this.activityGeometryLookup[kvp.Key];
                    Point pos = this.rendering.VertexData[actGeom.vertexDataId].center;
                    // Height and Y are negated so larger values sort first. For example, totals of
                    // 8 and 3 give -8 and -3, so the activity with 8 comes first.
                    return (-height, -(pos.Y), pos.X, actGeom.onScreenId);
                }
            }
            /// <summary>
            /// Ranks sub-event types for sorting: Postponement 0, EarlyStart 1, Stall 2,
            /// EarlyFinish 3.
            /// </summary>
            internal sealed class SubEventTypeOrder : FSharpFunc<TimelineSubEvent, int> {
                internal static readonly SubEventTypeOrder Instance = new SubEventTypeOrder();
                public override int Invoke(TimelineSubEvent subEvent) {
                    var _ = subEvent.ahm;
                    switch (_) {
                        case TimelineSubEventType.Postponement:
                        return 0;
                        case TimelineSubEventType.EarlyStart:
                        return 1;
                        case TimelineSubEventType.Stall:
                        return 2;
                        case TimelineSubEventType.EarlyFinish:
                        return 3;
                        default:
                        // Any other type value throws, so adding a new TimelineSubEventType needs
                        // a rank here.
                        throw new System.Exception("impossible");
                    }
                }
            }
            internal sealed partial class RelationshipGroupingStep : FSharpFunc<int, Microsoft.FSharp.Core.Unit> {
                /// <summary>
                /// Relationship geometry looked up by integer id.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Dictionary<int, Trees.RelationshipGeometry> relationshipGeometryLookup;
                /// <summary>
                /// Groups (relationship, int, bool) tuples under a key of geometry type and an
                /// optional int; one key can hold several tuples.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public MultiValueDictionary<ValueTuple<GeometryType, FSharpValueOption<int>>, ValueTuple<Types.UnifiedRel, int, bool>> relGrouper;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public Types.UnifiedNetwork network;
                /// <summary>
                /// Flag captured alongside the lookup, grouper and network, set once by the
                /// constructor.
                /// </summary>
                public bool isFragnetEdge;
                /// <summary>
                /// Only stores the four values; no grouping happens at construction time.
                /// </summary>
                public RelationshipGroupingStep(Dictionary<int, Trees.RelationshipGeometry> relationshipGeometryLookup, MultiValueDictionary<ValueTuple<GeometryType, FSharpValueOption<int>>, ValueTuple<Types.UnifiedRel, int, bool>> relGrouper, Types.UnifiedNetwork network, bool isFragnetEdge) {
                    this.relationshipGeometryLookup = relationshipGeometryLookup;
                    this.relGrouper = relGrouper;
                    this.network = network;
                    this.isFragnetEdge = isFragnetEdge;
                }
            }
        }
    }
}
