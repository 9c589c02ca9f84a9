/*
 * Turns schedule data into what a network view draws and shows on hover. Relationships are sorted
 * into render groups by their geometry, and list sections are exposed as sequences of line items.
 * The rest builds activity view models from an activity's parameters, its float arrays and the
 * model's current colour mode and search selection. createChainLinkViewModel works out the glow
 * and predecessor edge style for one chain link and passes them to createActivityViewModel, which
 * builds the dates, label and selection flag.
 */
using Calendars;
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Da.Trees;
using Types;
using UtilFs;
using WbsTrees;
using UtilFs.Collections;

namespace Da
{
    public static partial class Annotations
    {
        public static partial class TimelineNodeDetailsModule
        {
            internal sealed partial class RelationshipGroupingStep : FSharpFunc<int, Unit>
            {
                /// <summary>
                /// Sorts one relationship into relGrouper by how it is drawn. The key is a geometry
                /// kind plus an optional id, and each value holds the relationship's entry from
                /// network.bxo, an order and the fragnet flag.
                /// </summary>
                public override Unit Invoke(int relId)
                {
                    RelationshipGeometry value;

                    // The dictionary lookup is wrapped in a value option, so Tag 0 below means
                    // relId has no geometry entry.
                    FSharpValueOption<RelationshipGeometry> found = relationshipGeometryLookup.TryGetValue(relId, out value) ? FSharpValueOption<RelationshipGeometry>.NewValueSome(value) : FSharpValueOption<RelationshipGeometry>.ValueNone;

                    if (found.Tag == 0)
                    {
                        // Relationships with no geometry share one bucket, keyed (Edge, none) with
                        // order -1, so they are still collected instead of dropped.
                        relGrouper.Add((GeometryType.Edge, FSharpValueOption<int>.ValueNone), (network.bxo.rawArrayUnsafe[relId], -1, isFragnetEdge));
                        return null;
                    }

                    RelationshipGeometry geometry = found.Item;

                    int order;

                    // Tree and non-tree edges are both keyed by their own edge id. Because the two
                    // id spaces meet in one key, a tree edge and a non-tree edge with the same
                    // number land in the same Edge group.
                    if (geometry is RelationshipGeometry.TreeEdge treeEdge)
                    {
                        order = treeEdge._treeEdgeId;
                    }
                    else if (geometry is RelationshipGeometry.NonTreeEdge nonTreeEdge)
                    {
                        order = nonTreeEdge._nonTreeEdgeId;
                    }
                    else
                    {
                        // Any geometry other than TreeEdge or NonTreeEdge is cast to Collapsed, so
                        // a new case would throw InvalidCastException here. A collapsed
                        // relationship is grouped under its node and keeps its own order, unlike
                        // edge groups, which always carry -1.
                        RelationshipGeometry.Collapsed collapsed = (RelationshipGeometry.Collapsed)geometry;
                        order = collapsed._order;
                        int nodeId = collapsed._nodeId;
                        relGrouper.Add((GeometryType.Node, FSharpValueOption<int>.NewValueSome(nodeId)), (network.bxo.rawArrayUnsafe[relId], order, isFragnetEdge));
                        return null;
                    }

                    // Reached only for tree and non-tree edges, keyed by the edge id worked out
                    // above.
                    relGrouper.Add((GeometryType.Edge, FSharpValueOption<int>.NewValueSome(order)), (network.bxo.rawArrayUnsafe[relId], -1, isFragnetEdge));
                    return null;
                }
            }

            /// <summary>
            /// Stateless function object that views a list section's elements as line items, shared
            /// through Instance.
            /// </summary>
            [Serializable]
            internal sealed class SectionLineItems : FSharpFunc<IListSection, IEnumerable<ActivityOrRelationshipLineItem>>
            {
                internal SectionLineItems()
                {
                }

                public override IEnumerable<ActivityOrRelationshipLineItem> Invoke(IListSection section)
                {
                    // Seq.cast casts each element only as the sequence is enumerated, so an
                    // element of another type fails during iteration, not here.
                    return SeqModule.Cast<ActivityOrRelationshipLineItem>((IEnumerable)section.Elements);
                }

                /// <summary>
                /// A single shared instance, since the function holds no state.
                /// </summary>
                internal static readonly SectionLineItems Instance = new SectionLineItems();
            }

            [Serializable]
            [CompilationMapping(SourceConstructFlags.ObjectType)]
            public partial class ActivityLineItem : INotifyPropertyChanged
            {
                internal int id;
                internal GlobalActivityView activityView;
                /// <summary>
                /// Event source of the PropertyChanged notifications that INotifyPropertyChanged
                /// requires.
                /// </summary>
                internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> ev;
                internal bool isCalloutVisible;
            }

            [Serializable]
            [CompilationMapping(SourceConstructFlags.ObjectType)]
            public partial class ActivityOrRelationshipLineItem : INotifyPropertyChanged
            {
                internal string relType;
                internal StructureChangesLineItemType lineType;
                internal bool isHighlightedRel;
                internal bool isHighlightedAct;
                /// <summary>
                /// A value option, so a line item can exist without an id.
                /// </summary>
                internal FSharpValueOption<int> id;
                internal GlobalActivityView activityView;
                internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> ev;
                internal bool isCalloutVisible;
            }
        }

        [RequireQualifiedAccess]
        [CompilationMapping(SourceConstructFlags.Module)]
        public static partial class VertexHoverData
        {
            /// <summary>
            /// Both values are read from Da.Startup.Annotations on each access rather than stored
            /// in this module.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Value)]
            internal static ActivityViewModel emptyActivityViewModel => Da.Startup.Annotations.emptyActivityViewModel;

            [CompilationMapping(SourceConstructFlags.Value)]
            public static Da.Shared.VertexHoverData empty => Da.Startup.Annotations.emptyVertexHoverData;

            /// <summary>
            /// Appends to predecessorIdPairs a pair for each qualifying edge in both treeNode.bpq
            /// and treeNode.bpr. The list is never cleared, so the caller owns its contents and any
            /// earlier entries are kept.
            /// </summary>
            internal static void collectPredecessorIdPairs(TypedIndexArray<RelationshipParameters> predRelationships, NetworkRenderInputs networkRendering, TreeNode treeNode, List<VertexEdgeIdPair> predecessorIdPairs, Microsoft.FSharp.Core.Unit unitVar)
            {
                {
                    List<TreeEdge> edges = treeNode.bpq;

                    using (List<TreeEdge>.Enumerator enumerator = edges.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            TreeEdge edge = enumerator.Current;
                            int vertexId = edge.bpn.bpo;
                            int relId = edge.bpl;
                            RelationshipParameters act = predRelationships.rawArrayUnsafe[relId];

                            // An edge qualifies only if the top (sign) bit of its relationship's
                            // buu is set and its vertex is not hidden. For example, buu =
                            // int.MinValue | 5 passes, but buu = 5 does not.
                            if ((act.buu & int.MinValue) != 0 && networkRendering.VertexData[vertexId].style != VertexStyle.Hidden)
                            {
                                predecessorIdPairs.Add(new VertexEdgeIdPair(vertexId, (int?)edge.bpk));
                            }
                        }
                    }
                }
                {
                    // The second list gets the same filter and the same kind of pair, so the two
                    // lists cannot be told apart in the result.
                    List<TreeEdge> edges = treeNode.bpr;

                    using (List<TreeEdge>.Enumerator enumerator = edges.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            TreeEdge edge = enumerator.Current;
                            int vertexId = edge.bpn.bpo;
                            int relId = edge.bpl;
                            RelationshipParameters act = predRelationships.rawArrayUnsafe[relId];

                            if ((act.buu & int.MinValue) != 0 && networkRendering.VertexData[vertexId].style != VertexStyle.Hidden)
                            {
                                predecessorIdPairs.Add(new VertexEdgeIdPair(vertexId, (int?)edge.bpk));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a full view model for actId. Glow and predecessor edge styles come in from
            /// the caller; dates, floats, label and selection are derived here.
            /// </summary>
            internal static ActivityViewModel createActivityViewModel(sn model, System.DateTime baseDate, UnifiedNetwork globalNetwork, ScheduleInputs<ProcessedCalendar> inputs, TypedIndexArray<int> startFloats, TypedIndexArray<int> finishFloats, TypedIndexArray<int> actRemStarts, TypedIndexArray<int> actRemFinishes, OverlayNodeGlowStyle glowStyle, OverlayEdgeStyle predEdgeStyle, int actId)
            {
                // The tuple below takes its values from act. es is DateTime.MaxValue when (buo &
                // 7) == 2; otherwise it is baseDate plus bus minutes when bus < int.MaxValue, or
                // else baseDate plus the remaining-start minutes. ef follows the same rule with
                // (buo & 7) == 1, but and the remaining finishes. crtlFloat is the smaller of the
                // two floats and totFloat is the finish float: start 120 and finish 60 give 60 and
                // 60.
                ActivityParameters act;

                {
                    TypedIndexArray<ActivityParameters> activities = inputs.byw;

                    act = activities.rawArrayUnsafe[actId];
                }
                (System.DateTime es, bool esIsDefined, System.DateTime ef, bool efIsDefined, int crtlFloat, int totFloat) = (((act.buo & 7) == 2) ? System.DateTime.MaxValue : ((act.bus < int.MaxValue) ? baseDate.AddMinutes(act.bus) : baseDate.AddMinutes(actRemStarts.rawArrayUnsafe[actId])), act.bus < int.MaxValue, ((act.buo & 7) == 1) ? System.DateTime.MaxValue : ((act.but < int.MaxValue) ? baseDate.AddMinutes(act.but) : baseDate.AddMinutes(actRemFinishes.rawArrayUnsafe[actId])), act.but < int.MaxValue, (startFloats.rawArrayUnsafe[actId] < finishFloats.rawArrayUnsafe[actId]) ? startFloats.rawArrayUnsafe[actId] : finishFloats.rawArrayUnsafe[actId], finishFloats.rawArrayUnsafe[actId]);

                // Label parts, in order: colour, code, name, calendar name, date-band label and
                // constraint text.
                System.ValueTuple<Da.Shared.Color, string, string, string, string, string> label;

                // The tag of model.azt.axz picks the colour mode. Tags outside 1 to 5, tag 0
                // included, fall to the gray default.
                switch (model.azt.axz.Tag)
                {
                    case 1:
                        {
                            int wbsId = inputs.byy.rawArrayUnsafe[actId];

                            TypedIndexArray<WbsNodeView> wbsNodes = model.azv.ayx;

                            WbsNodeView node = wbsNodes.rawArrayUnsafe[wbsId];

                            // The colour, code and name come from the node that node.brz.bru
                            // points to, which is not necessarily the activity's own WBS node.
                            int labelNodeId = node.brz.bru;

                            TypedIndexArray<WbsNodeView> labelNodes = model.azv.ayx;

                            WbsNodeView labelNode = labelNodes.rawArrayUnsafe[labelNodeId];

                            label = new System.ValueTuple<Da.Shared.Color, string, string, string, string, string>(labelNode.brz.color, labelNode.brw, labelNode.brz.name, "", "", "");
                            break;
                        }

                    case 2:
                        {
                            // The activity's calendar version (act.bun) maps through bwk to the
                            // calendar view, which supplies the colour and the calendar name.
                            UnifiedCalendarVersion calVersion = inputs.bzb.rawArrayUnsafe[act.bun];

                            CalendarView cal;

                            TypedIndexArray<CalendarView> calendars = model.azv.ayu;

                            cal = calendars.rawArrayUnsafe[calVersion.bwk];

                            label = new System.ValueTuple<Da.Shared.Color, string, string, string, string, string>(cal.bzl, "", "", cal.bzk.bwn, "", "");
                            break;
                        }

                    case 3:
                        // Constraint mode hands the whole tuple to getConstraintAnnotation.
                        label = getConstraintAnnotation(inputs, actId, null);
                        break;

                    case 4:
                        // Modes 4 and 5 colour by date band, using es in mode 4 and ef in mode 5.
                        // These can be DateTime.MaxValue when the rule above yields it.
                        label = new System.ValueTuple<Da.Shared.Color, string, string, string, string, string>(model.azv.ayz.GetColor(es), "", "", "", model.azv.ayz.GetLabel(es), "");
                        break;

                    case 5:
                        label = new System.ValueTuple<Da.Shared.Color, string, string, string, string, string>(model.azv.ayz.GetColor(ef), "", "", "", model.azv.ayz.GetLabel(ef), "");
                        break;

                    default:
                        label = new System.ValueTuple<Da.Shared.Color, string, string, string, string, string>(Helpers.Colors.gray, "", "", "", "", "");
                        break;
                }

                System.ValueTuple<Da.Shared.Color, string, string, string, string, string> labelParts = label;
                string labelName = labelParts.Item3;
                string labelCode = labelParts.Item2;
                Da.Shared.Color labelColor = labelParts.Item1;
                string calendarName = labelParts.Item4;
                // The date band (Item5, colour modes 4 and 5) and the constraint text (Item6) are
                // never both set, so the one that is set is the custom text.
                string customText = labelParts.Item5 + labelParts.Item6;

                bool isSelected;

                FSharpValueOption<ActivityToFind> activityToFind = model.azw.azk;
                bool all;

                // Selected only when a search target exists, its azf holds an activity id, azi is
                // true and that id equals actId. If any of these fails, isSelected is false.
                if ((activityToFind.Tag == 1) && activityToFind.Item.azf.Tag == 1)
                {
                    int actIdToFind = activityToFind.Item.azf.Item;

                    if (model.azw.azi == true)
                    {
                        all = (actId == actIdToFind);
                    }
                    else
                    {
                        all = false;
                    }
                }
                else
                {
                    all = false;
                }

                isSelected = all;

                // A date counts as defined only if it came from bus or but and is not
                // DateTime.MaxValue. Dates filled in from the remaining-time arrays are shown but
                // flagged as undefined.
                return new ActivityViewModel(FSharpValueOption<int>.NewValueSome(actId), globalNetwork.bxu.rawArrayUnsafe[actId], globalNetwork.bxw.rawArrayUnsafe[inputs.byx.rawArrayUnsafe[actId]], labelColor, labelCode, labelName, calendarName, customText, es, ef, (esIsDefined == true) && !(System.DateTime.Equals(es, System.DateTime.MaxValue)), (efIsDefined == true) && !(System.DateTime.Equals(ef, System.DateTime.MaxValue)), crtlFloat, totFloat, glowStyle, predEdgeStyle, isSelected);
            }

            /// <summary>
            /// Builds the view model for one link of a chain. chainLink.bpi is the activity and
            /// chainLink.bpj the optional predecessor relationship. The relationship arrays are
            /// used only to pick the predecessor edge style.
            /// </summary>
            internal static ActivityViewModel createChainLinkViewModel(sn model, System.DateTime baseDate, UnifiedNetwork globalNetwork, TypedIndexArray<UnifiedRel> globalRels, ScheduleInputs<ProcessedCalendar> inputs, TypedIndexArray<int> startFloats, TypedIndexArray<int> finishFloats, TypedIndexArray<int> relSuccBiasedFloats, TypedIndexArray<bool> relDrivingDateIsActive, TypedIndexArray<ActivityStatus> actStatuses, HashSet<int> criticalSetRelIds, TypedIndexArray<int> actRemStarts, TypedIndexArray<int> actRemFinishes, ChainLink chainLink)
            {
                int actId = chainLink.bpi;

                int floatt;

                int startFloat = startFloats.rawArrayUnsafe[actId];

                int finishFloat = finishFloats.rawArrayUnsafe[actId];
                int minFloat = (startFloat < finishFloat) ? startFloat : finishFloat;

                // A completed activity gets float int.MaxValue here, so it never glows as
                // MinFloat. It reaches NearMinFloat only if ayc equals int.MaxValue.
                floatt = actStatuses.rawArrayUnsafe[actId] == ActivityStatus.Complete ? int.MaxValue : minFloat;

                OverlayNodeGlowStyle glowStyle;

                // Float 0 or less gives MinFloat. For example, float 240 with ayb true and ayc 480
                // gives NearMinFloat, while float 600 gives None.
                if (floatt <= 0)
                {
                    glowStyle = OverlayNodeGlowStyle.MinFloat;
                }
                else
                {
                    if (model.azt.ayb && floatt <= model.azt.ayc)
                    {
                        glowStyle = OverlayNodeGlowStyle.NearMinFloat;
                    }
                    else
                    {
                        glowStyle = OverlayNodeGlowStyle.None;
                    }
                }

                FSharpValueOption<int> predRelId = chainLink.bpj;
                // A link with no predecessor relationship is drawn Normal; otherwise
                // getRelationshipEdgeStyle decides.
                OverlayEdgeStyle predEdgeStyle = predRelId.Tag == 0 ? OverlayEdgeStyle.Normal : getRelationshipEdgeStyle(model, globalRels, relSuccBiasedFloats, relDrivingDateIsActive, actStatuses, criticalSetRelIds, predRelId, null);

                // createActivityViewModel works out the floats again from startFloats and
                // finishFloats without the completion override, so the view model's floats stay
                // finite for completed activities.
                return createActivityViewModel(model, baseDate, globalNetwork, inputs, startFloats, finishFloats, actRemStarts, actRemFinishes, glowStyle, predEdgeStyle, chainLink.bpi);
            }
        }
    }
}
