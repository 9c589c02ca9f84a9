using System;
using System.Collections.Generic;
using System.ComponentModel;
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Types;

namespace Da
{
    public static partial class Annotations
    {
        public static partial class TimelineNodeDetailsModule
        {
            /// <summary>
            /// The empty description of the empty timeline node details.
            /// </summary>
            internal sealed class sp : ITimelineEventDescription
            {
            }

            /// <summary>
            /// The empty line items of the empty timeline node details.
            /// </summary>
            internal sealed class sq : ITimelineEventLineItems
            {
            }

            public partial class ActivityLineItem
            {
                public ActivityLineItem(int id, GlobalActivityView activityView)
                {
                    this.id = id;
                    this.activityView = activityView;
                    this.ev = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
                    this.isCalloutVisible = false;
                }

                public event PropertyChangedEventHandler PropertyChanged
                {
                    add => this.ev.Publish.AddHandler(value);
                    remove => this.ev.Publish.RemoveHandler(value);
                }

                /// <summary>
                /// Whether the callout of this line item is on the selected annotation page.
                /// </summary>
                public bool IsCalloutVisible
                {
                    get => this.isCalloutVisible;
                    set
                    {
                        if (this.isCalloutVisible == value) return;
                        this.isCalloutVisible = value;
                        this.ev.Trigger(this, new PropertyChangedEventArgs(nameof(IsCalloutVisible)));
                    }
                }
            }

            public partial class ActivityOrRelationshipLineItem
            {
                public ActivityOrRelationshipLineItem(FSharpValueOption<int> id, GlobalActivityView activityView, StructureChangesLineItemType lineType, string relType, bool isHighlightedRel, bool isHighlightedAct)
                {
                    this.id = id;
                    this.activityView = activityView;
                    this.lineType = lineType;
                    this.relType = relType;
                    this.isHighlightedRel = isHighlightedRel;
                    this.isHighlightedAct = isHighlightedAct;
                    this.ev = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
                    this.isCalloutVisible = false;
                }

                public event PropertyChangedEventHandler PropertyChanged
                {
                    add => this.ev.Publish.AddHandler(value);
                    remove => this.ev.Publish.RemoveHandler(value);
                }

                /// <summary>
                /// Whether the callout of this line item is on the selected annotation page. A
                /// line item without geometry has no callout, so it is never visible.
                /// </summary>
                public bool IsCalloutVisible
                {
                    get => this.isCalloutVisible;
                    set
                    {
                        if (this.isCalloutVisible == value) return;
                        this.isCalloutVisible = value;
                        this.ev.Trigger(this, new PropertyChangedEventArgs(nameof(IsCalloutVisible)));
                    }
                }
            }

            /// <summary>
            /// One line of a progress event's list: an activity header, or one delay of that
            /// activity with its push/pull summary.
            /// </summary>
            [Serializable]
            public class ActivityOrDelayLineItem : INotifyPropertyChanged
            {
                internal int activityIdx;
                internal GlobalActivityView activityView;
                internal string description;
                internal PushPullSummary pushPull;
                internal PushPullSequence sequence;
                internal ActivityOrDelayLineItemType type;
                internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> ev;
                internal bool isCalloutVisible;

                public ActivityOrDelayLineItem(int activityIdx, GlobalActivityView activityView, string description, PushPullSummary pushPull, PushPullSequence sequence, ActivityOrDelayLineItemType type)
                {
                    this.activityIdx = activityIdx;
                    this.activityView = activityView;
                    this.description = description;
                    this.pushPull = pushPull;
                    this.sequence = sequence;
                    this.type = type;
                    this.ev = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
                    this.isCalloutVisible = false;
                }

                public event PropertyChangedEventHandler PropertyChanged
                {
                    add => this.ev.Publish.AddHandler(value);
                    remove => this.ev.Publish.RemoveHandler(value);
                }

                /// <summary>
                /// Whether the callout of this line's activity is on the selected annotation page.
                /// </summary>
                public bool IsCalloutVisible
                {
                    get => this.isCalloutVisible;
                    set
                    {
                        if (this.isCalloutVisible == value) return;
                        this.isCalloutVisible = value;
                        this.ev.Trigger(this, new PropertyChangedEventArgs(nameof(IsCalloutVisible)));
                    }
                }
            }

            /// <summary>
            /// Marks each line item of the details whose callout is on the given annotation page.
            /// The callout ids forTimelineNode gives are the ids its line items carry, so a line
            /// item is visible exactly when the page holds its id. The simulation and partition
            /// name the event the details were built for; the line items' own kind already tells
            /// how to read them.
            /// </summary>
            public static void updateCalloutVisibilityInLineItems(AnnotationPage page, Simulation.DiffSimulation simulation, SimulationEventPartition timelineEvent, TimelineNodeDetails details)
            {
                var pageIds = selectedPageIds;
                pageIds.Clear();
                pageIds.UnionWith(page.ids);
                void markRelationshipItems(Da.Shared.IListSource source)
                {
                    foreach (var item in SeqModule.Collect<IListSection, IEnumerable<ActivityOrRelationshipLineItem>, ActivityOrRelationshipLineItem>(SectionLineItems.Instance, source.Sections))
                        item.IsCalloutVisible = item.id.IsSome && pageIds.Contains(item.id.Item);
                }

                switch (details.lineItems)
                {
                    case StructureChangesLineItems structureChanges:
                        markRelationshipItems(structureChanges.structureChangesListSource);
                        break;
                    case RelationshipsListLineItems relationships:
                        markRelationshipItems(relationships.relationshipsListSource);
                        break;
                    case ActivitiesListLineItems activities:
                        foreach (var section in activities.activitiesListSource.Sections)
                            foreach (ActivityLineItem item in section.Elements)
                                item.IsCalloutVisible = pageIds.Contains(item.id);
                        break;
                    case ActivityDelayListLineItems delays:
                        foreach (var section in delays.activitiyDelaysListSource.Sections)
                            foreach (ActivityOrDelayLineItem item in section.Elements)
                                item.IsCalloutVisible = pageIds.Contains(item.activityIdx);
                        break;
                }
                pageIds.Clear();
            }
        }
    }
}
