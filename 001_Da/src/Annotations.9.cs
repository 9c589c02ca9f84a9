/*
 * Builds hover-annotation pieces for schedule vertices and edges. It produces a color and label
 * for an activity's date constraint, an overlay style for a relationship edge chosen from its
 * float and criticality, and a tree-edge callback that gathers successor vertex/edge pairs.
 * Constraint labels take their colors from ActivityConstraintColors. The edge-style and successor
 * helpers read shared typed arrays indexed by relationship row.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using Da.Shared;

namespace Da
{
    public static partial class Annotations
    {
        public static partial class VertexHoverData
        {
            /// <summary>
            /// Reads the activity's constraint by index and returns its color first and its label
            /// last, with the four middle strings left empty.
            /// </summary>
            internal static (Color, string, string, string, string, string) getConstraintAnnotation(Types.ScheduleInputs<Calendars.ProcessedCalendar> inputs, int actId, Unit unitVar)
            {
                // Any late constraint that is not FinishOnOrBefore is cast to StartOnOrBefore, so
                // any other case would throw InvalidCastException.
                string lateSuffix(Primavera.LateDateConstraint late)
                {
                    if (late is Primavera.LateDateConstraint.FinishOnOrBefore finishOnOrBefore)
                        return $"Finish On Or Before {Shared.Helpers.getNiceDateTimeStringWithYear(finishOnOrBefore.Item)}";
                    var startOnOrBefore = (Primavera.LateDateConstraint.StartOnOrBefore)late;
                    return $"Start On Or Before {Shared.Helpers.getNiceDateTimeStringWithYear(startOnOrBefore.Item)}";
                }

                (Color, string) earlyDateText(Primavera.EarlyDateConstraint early, FSharpValueOption<Primavera.LateDateConstraint> late)
                {
                    // The color follows the early constraint only, and a late part just extends
                    // the text. For example, StartOnOrAfter d1 with FinishOnOrBefore d2 gives the
                    // startOnOrAfter color and "Start On Or After d1 (and Finish On Or Before
                    // d2)".
                    var (color, text) = early is Primavera.EarlyDateConstraint.FinishOnOrAfter finishOnOrAfter
                        ? (ActivityConstraintColors.finishOnOrAfter, $"Finish On Or After {Shared.Helpers.getNiceDateTimeStringWithYear(finishOnOrAfter.Item)}")
                        : (ActivityConstraintColors.startOnOrAfter, $"Start On Or After {Shared.Helpers.getNiceDateTimeStringWithYear(((Primavera.EarlyDateConstraint.StartOnOrAfter)early).Item)}");
                    return late.IsSome
                        ? (color, $"{text} (and {lateSuffix(late.Value)})")
                        : (color, text);
                }

                // actId is used directly as the array index, so it must be a valid position in the
                // constraint array.
                var constraint = inputs.ActivityConstraints.rawArrayUnsafe[actId];
                (Color, string) colorAndText;
                switch (constraint)
                {
                    case Primavera.ActivityConstraint.StartOn startOn:
                        colorAndText = (ActivityConstraintColors.startOn, $"Start On {Shared.Helpers.getNiceDateTimeStringWithYear(startOn.Item)}");
                        break;
                    case Primavera.ActivityConstraint.FinishOn finishOn:
                        colorAndText = (ActivityConstraintColors.finishOn, $"Finish On {Shared.Helpers.getNiceDateTimeStringWithYear(finishOn.Item)}");
                        break;
                    case Primavera.ActivityConstraint.MandatoryStart mandatoryStart:
                        colorAndText = (ActivityConstraintColors.mandatoryStartOn, $"Mandatory Start On {Shared.Helpers.getNiceDateTimeStringWithYear(mandatoryStart.Item)}");
                        break;
                    case Primavera.ActivityConstraint.MandatoryFinish mandatoryFinish:
                        colorAndText = (ActivityConstraintColors.mandatoryFinishOn, $"Mandatory Finish On {Shared.Helpers.getNiceDateTimeStringWithYear(mandatoryFinish.Item)}");
                        break;
                    case Primavera.ActivityConstraint.EarlyDate earlyDate:
                        colorAndText = earlyDateText(earlyDate.Item.Item1, earlyDate.Item.Item2);
                        break;
                    case Primavera.ActivityConstraint.LateDate lateDate:
                    {
                        var late = lateDate.Item.Item1;
                        var early = lateDate.Item.Item2;
                        // When both halves are present the early constraint sets the color, as in
                        // the EarlyDate case, and the late one becomes the "(and ...)" suffix.
                        if (early.IsSome)
                            colorAndText = earlyDateText(early.Value, FSharpValueOption<Primavera.LateDateConstraint>.NewValueSome(late));
                        else if (late is Primavera.LateDateConstraint.FinishOnOrBefore finishOnOrBefore)
                            colorAndText = (ActivityConstraintColors.finishOnOrBefore, $"Finish On Or Before {Shared.Helpers.getNiceDateTimeStringWithYear(finishOnOrBefore.Item)}");
                        else
                            colorAndText = (ActivityConstraintColors.startOnOrBefore, $"Start On Or Before {Shared.Helpers.getNiceDateTimeStringWithYear(((Primavera.LateDateConstraint.StartOnOrBefore)late).Item)}");
                        break;
                    }
                    // Every remaining case lands here; only IsAsLateAsPossible gets the alap
                    // color, and everything else is labelled As Soon As Possible.
                    default:
                        colorAndText = constraint.IsAsLateAsPossible
                            ? (ActivityConstraintColors.alap, "As Late As Possible")
                            : (ActivityConstraintColors.asap, "As Soon As Possible");
                        break;
                }
                return (colorAndText.Item1, "", "", "", "", colorAndText.Item2);
            }

            /// <summary>
            /// Picks an overlay style from the relationship's float and its critical-set
            /// membership, using the near-critical band only when the network view enables it.
            /// </summary>
            internal static OverlayEdgeStyle getRelationshipEdgeStyle(sn model, TypedIndexArray<Types.UnifiedRel> globalRels, TypedIndexArray<int> relSuccBiasedFloats, TypedIndexArray<bool> relDrivingDateIsActive, TypedIndexArray<Types.ActivityStatus> actStatuses, HashSet<int> criticalSetRelIds, FSharpValueOption<int> relId, Unit unitVar)
            {
                int relIndex = relId.Item;
                // When the driving date is inactive the float becomes int.MaxValue, which is never
                // zero or below, so such an edge ends up with the critical or the plain
                // subcritical style.
                int succBiasedFloat = relDrivingDateIsActive.rawArrayUnsafe[relIndex] ? relSuccBiasedFloats.rawArrayUnsafe[relIndex] : int.MaxValue;
                // Critical-set membership counts only for positive float, so a float of 0 or less
                // returns the past-due style below even for a critical edge. For example, with
                // float 3, threshold 5 and near-critical on, a member gives
                // StraightActivePastDueCritical and a non-member gives
                // StraightActivePastDueSubcritical.
                if (succBiasedFloat > 0 && criticalSetRelIds.Contains(relIndex))
                {
                    if (model.networkView.showNearCritical && succBiasedFloat <= model.networkView.nearCriticalThreshold)
                        return OverlayEdgeStyle.StraightActivePastDueCritical;
                    return OverlayEdgeStyle.StraightActiveCritical;
                }

                if (succBiasedFloat <= 0)
                    return OverlayEdgeStyle.StraightPastDueSubcriticalActivePastDue;

                if (model.networkView.showNearCritical && succBiasedFloat <= model.networkView.nearCriticalThreshold)
                    return OverlayEdgeStyle.StraightActivePastDueSubcritical;
                return OverlayEdgeStyle.StraightActiveSubcritical;
            }

            /// <summary>
            /// Callback run per tree edge that appends successor pairs to a list owned by the
            /// caller; it only ever adds to that list.
            /// </summary>
            internal sealed class SuccessorPairCollector : FSharpFunc<Trees.TreeEdge, Unit>
            {
                public TypedIndexArray<Types.RelationshipParameters> predRelationships;
                public ScheduleStructure.abq structure;
                public NetworkRenderInputs networkRendering;
                public List<VertexEdgeIdPair> successorIdPairs;

                internal SuccessorPairCollector(TypedIndexArray<Types.RelationshipParameters> predRelationships, ScheduleStructure.abq structure, NetworkRenderInputs networkRendering, List<VertexEdgeIdPair> successorIdPairs)
                {
                    this.predRelationships = predRelationships;
                    this.structure = structure;
                    this.networkRendering = networkRendering;
                    this.successorIdPairs = successorIdPairs;
                }

                /// <summary>
                /// F# represents Unit as null, so each path returns null.
                /// </summary>
                public override Unit Invoke(Trees.TreeEdge parentEdge)
                {
                    // An edge with a predecessor relationship is kept only when the sign bit
                    // (int.MinValue mask) of RelSloppyBit_RestOfBits is set; otherwise nothing is
                    // added.
                    if (parentEdge.PredRelationshipRowIndex >= 0)
                    {
                        var parent = predRelationships.rawArrayUnsafe[parentEdge.PredRelationshipRowIndex];
                        if ((parent.RelSloppyBit_RestOfBits & int.MinValue) == 0)
                            return null;
                    }

                    // A child whose vertex style is Unused is dropped, yet the method still
                    // returns here instead of falling through to the start-of-project pair.
                    if (parentEdge.ParentToChildRelationshipRowIndex >= 0)
                    {
                        int childId = parentEdge.TreeEdgeChildNode.VertexId;
                        if (networkRendering.VertexData[childId].style != VertexStyle.Unused)
                            successorIdPairs.Add(new VertexEdgeIdPair(childId, parentEdge.ParentToChildRelationshipRowIndex));
                        return null;
                    }

                    // With no parent-to-child relationship, the successor is the project's start
                    // vertex, paired with a null edge id.
                    int startOfProjectId = structure.StartOfProject.BackingVertex.VertexId;
                    successorIdPairs.Add(new VertexEdgeIdPair(startOfProjectId, null));
                    return null;
                }
            }
        }

        /// <summary>
        /// Colors keyed by constraint kind and read by getConstraintAnnotation; each value is built
        /// once at type initialization and then shared.
        /// </summary>
        public static class ActivityConstraintColors
        {
            public static Color asap { get; } = Helpers.Colors.gray;
            public static Color startOn { get; } = new Color(0, 255, 54);
            public static Color finishOn { get; } = new Color(201, 255, 0);
            public static Color mandatoryStartOn { get; } = new Color(224, 0, 255);
            public static Color mandatoryFinishOn { get; } = new Color(255, 0, 170);
            public static Color startOnOrAfter { get; } = new Color(123, 131, 255);
            public static Color finishOnOrAfter { get; } = new Color(123, 195, 255);
            public static Color startOnOrBefore { get; } = new Color(255, 238, 161);
            public static Color finishOnOrBefore { get; } = new Color(255, 209, 161);
            public static Color alap { get; } = new Color(124, 58, 58);
        }
    }
}
