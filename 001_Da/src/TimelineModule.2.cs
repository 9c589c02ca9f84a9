/*
 * Produces the labels a timeline shows for simulation events. Each Text property below is a
 * lowDash fragment plus fixed wording, and its Desc companion wraps that wording in a
 * TimelineNodeDescription. describeScheduleEdit passes lowDash, an event-specific fragment and the
 * matching description's agm to add2, keeping its agn, and always reports Instant. The fragment
 * can be activity and relationship counts, a calendar entry, or an activity's bxu text.
 * describePartition converts a partition's minute offsets into dates from the schedule's bxz. For
 * each scheme it picks instant, span or week wording, or hands the span to describeTimeRange,
 * describeDailyPartition or describeWeeklyPartition.
 */
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using Types;

namespace Da {
    public static partial class TimelineModule {
        /// <summary>
        /// Each read allocates a new two-element array, lowDash followed by the fixed wording, so
        /// later reads never see changes made to an earlier result; every Text property below is
        /// built the same way.
        /// </summary>
        internal static TextFragment[] actualStartsImproperlyChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("actual starts improperly changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// The Text property is read twice, so the description's two parts are separate arrays with
        /// equal contents; each Desc property here follows this pattern.
        /// </summary>
        internal static TimelineNodeDescription actualStartsImproperlyChangedDesc {
            get {
                return new TimelineNodeDescription(
                    actualStartsImproperlyChangedText,
                    actualStartsImproperlyChangedText);
            }
        }

        internal static TextFragment[] actualFinishImproperlyChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("actual finish improperly changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// describeScheduleEdit uses this pair for AnnotatedActualFinishImproperlyChanged,
        /// combining its agm and agn with the activity's bxu text.
        /// </summary>
        internal static TimelineNodeDescription actualFinishImproperlyChangedDesc {
            get {
                return new TimelineNodeDescription(
                    actualFinishImproperlyChangedText,
                    actualFinishImproperlyChangedText);
            }
        }

        internal static TextFragment[] actualFinishesImproperlyChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("actual finishes improperly changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        internal static TimelineNodeDescription actualFinishesImproperlyChangedDesc {
            get {
                return new TimelineNodeDescription(
                    actualFinishesImproperlyChangedText,
                    actualFinishesImproperlyChangedText);
            }
        }

        internal static TextFragment[] forecastDurationChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("forecast duration changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// describeScheduleEdit uses this pair for AnnotatedForecastDurationChanged.
        /// </summary>
        internal static TimelineNodeDescription forecastDurationChangedDesc {
            get {
                return new TimelineNodeDescription(
                    forecastDurationChangedText,
                    forecastDurationChangedText);
            }
        }

        internal static TextFragment[] forecastDurationsChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("forecast durations changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        internal static TimelineNodeDescription forecastDurationsChangedDesc {
            get {
                return new TimelineNodeDescription(
                    forecastDurationsChangedText,
                    forecastDurationsChangedText);
            }
        }

        internal static TextFragment[] activityWbsNodeChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("activity wbs node changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// describeScheduleEdit uses this pair for AnnotatedActivityWbsNodeChanged.
        /// </summary>
        internal static TimelineNodeDescription activityWbsNodeChangedDesc {
            get {
                return new TimelineNodeDescription(
                    activityWbsNodeChangedText,
                    activityWbsNodeChangedText);
            }
        }

        internal static TextFragment[] activityWbsNodesChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("activity wbs nodes changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        internal static TimelineNodeDescription activityWbsNodesChangedDesc {
            get {
                return new TimelineNodeDescription(
                    activityWbsNodesChangedText,
                    activityWbsNodesChangedText);
            }
        }

        internal static TextFragment[] activityNameChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("activity name changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// describeScheduleEdit uses this pair for AnnotatedActivityNameChanged.
        /// </summary>
        internal static TimelineNodeDescription activityNameChangedDesc {
            get {
                return new TimelineNodeDescription(
                    activityNameChangedText,
                    activityNameChangedText);
            }
        }

        internal static TextFragment[] activityNamesChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("activity names changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        internal static TimelineNodeDescription activityNamesChangedDesc {
            get {
                return new TimelineNodeDescription(
                    activityNamesChangedText,
                    activityNamesChangedText);
            }
        }

        internal static TextFragment[] lagChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("relationship lag changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// describeScheduleEdit uses this pair for AnnotatedLagChanged, after the printed
        /// relationship text.
        /// </summary>
        internal static TimelineNodeDescription lagChangedDesc {
            get {
                return new TimelineNodeDescription(
                    lagChangedText,
                    lagChangedText);
            }
        }

        internal static TextFragment[] lagsChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("relationship lags changed", true, TextFragmentEmphasis.None)
                };
            }
        }

        internal static TimelineNodeDescription lagsChangedDesc {
            get {
                return new TimelineNodeDescription(
                    lagsChangedText,
                    lagsChangedText);
            }
        }

        internal static TextFragment[] wbsNodeNameChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("wbs node name updated", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// describeScheduleEdit uses this pair for tag 12, after the node's bwy text.
        /// </summary>
        internal static TimelineNodeDescription wbsNodeNameChangedDesc {
            get {
                return new TimelineNodeDescription(
                    wbsNodeNameChangedText,
                    wbsNodeNameChangedText);
            }
        }

        internal static TextFragment[] wbsNodeNamesChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("wbs node names updated", true, TextFragmentEmphasis.None)
                };
            }
        }

        internal static TimelineNodeDescription wbsNodeNamesChangedDesc {
            get {
                return new TimelineNodeDescription(
                    wbsNodeNamesChangedText,
                    wbsNodeNamesChangedText);
            }
        }

        internal static TextFragment[] wbsNodeCodeChangedText {
            get {
                return new[]{lowDash,
                      new TextFragment("wbs node code updated", true, TextFragmentEmphasis.None)
                };
            }
        }

        /// <summary>
        /// Builds the label for a ScheduleEdit detail. The first cast requires matchValue to be
        /// that case, and any other detail raises InvalidCastException. It switches on the
        /// AnnotatedSyntheticEvent tag and builds one text fragment. add2 then receives lowDash,
        /// that fragment and the matching description's agm, and the description's agn is reused as
        /// the second part. Every case returns TimelineEventDurationType.Instant; unitVar is never
        /// read.
        /// </summary>
        internal static ValueTuple<TimelineNodeDescription, TimelineEventDurationType> describeScheduleEdit<T>(UnifiedSchedule<T> unifiedSchedule, Simulation.SimulationEventDetail matchValue, Unit unitVar) {
            AnnotatedSyntheticEvent matchValue2 = ((Simulation.SimulationEventDetail.ScheduleEdit)(matchValue)).item1;
            // Tag 0 shares its body with default, so any tag without its own case takes the
            // structure-changed path.
            switch (matchValue2.Tag) {
                case 0: //  AnnotatedStructureChanged
                default:
                    var item = (((AnnotatedSyntheticEvent.AnnotatedStructureChanged)(matchValue2))).item;
                    // The first count totals bnt lengths over every bnx entry. Checked addition
                    // throws OverflowException instead of wrapping, and a null bnx throws
                    // ArgumentNullException. For example, bnx entries with bnt lengths 2 and 3
                    // give 5.
                    ScheduleStructure.abc[] array = item.adl.bnx;
                    if (object.ReferenceEquals(array, null)) {
                        throw new ArgumentNullException("array");
                    }
                    int num = 0;
                    int num2 = 0;
                    ScheduleStructure.abc item3;
                    for (; num2 < array.Length; num2++) {
                        var addedSoFar = num;
                        item3 = array[num2];
                        num = checked(addedSoFar + item3.bnt.Length);
                    }
                    // num3 keeps the bnx total because num is reused. After the next loop num
                    // holds the bny total, and num2 and num4 are overwritten with the two
                    // relationship counts.
                    var num3 = num;
                    // Same checked summation over bny for the second count; an empty bny gives 0.
                    array = item.adl.bny;
                    if (object.ReferenceEquals(array, null)) {
                        throw new ArgumentNullException("array");
                    }
                    num2 = 0;
                    int num4 = 0;
                    for (; num4 < array.Length; num4++) {
                        var removedSoFar = num2;
                        item3 = array[num4];
                        num2 = checked(removedSoFar + item3.bnt.Length);
                    }
                    num = num2;
                    // SeqModule.Length walks each relationship sequence to its end to count it, so
                    // the cost grows with the number of relationships.
                    num2 = SeqModule.Length<int>(item.adl.IterateAllAddedRelationships());
                    num4 = SeqModule.Length<int>(item.adl.IterateAllRemovedRelationships());
                    // The four counts print in order: bnx total, bny total, then the two
                    // relationship counts. For example 5, 1, 2 and 0 give "a: +5 -1 r: +2 -0".
                    var text = PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, int, int, int>>("a: +%P() -%P() r: +%P() -%P()", new object[] {
                        num3,
                        num,
                        num2,
                        num4
                    }, null));
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(text, true, TextFragmentEmphasis.None), structureChangedDesc.agm), structureChangedDesc.agn), TimelineEventDurationType.Instant);
                // An inverted structure holds an array of entries in adn, so each of the four
                // counts is summed across all of them rather than read from one.
                case 1: //  AnnotatedStructureInverted
                    var item2 = (((AnnotatedSyntheticEvent.AnnotatedStructureInverted)(matchValue2))).item;
                    // adn is read in four separate passes, each with its own null check:
                    // addedActivityCount, removedActivityCount, then the lengths of the two
                    // relationship sequences. An empty adn prints "a: +0 -0 r: +0 -0".
                    ScheduleStructure.abe[] array2 = item2.adn;
                    if (object.ReferenceEquals(array2, null)) {
                        throw new ArgumentNullException("array");
                    }
                    num3 = 0;
                    num2 = 0;
                    for (; num2 < array2.Length; num2++) {
                        num3 = checked(num3 + addedActivityCount(array2[num2]));
                    }
                    // num5 takes the first total. num, num2 and num4 are then reused in turn for
                    // the other three totals, so their earlier values are gone by the time the
                    // text is printed.
                    var num5 = num3;
                    array2 = item2.adn;
                    if (object.ReferenceEquals(array2, null)) {
                        throw new ArgumentNullException("array");
                    }
                    num2 = 0;
                    num4 = 0;
                    for (; num4 < array2.Length; num4++) {
                        num2 = checked(num2 + removedActivityCount(array2[num4]));
                    }
                    num = num2;
                    array2 = item2.adn;
                    if (object.ReferenceEquals(array2, null)) {
                        throw new ArgumentNullException("array");
                    }
                    num4 = 0;
                    int num6 = 0;
                    ScheduleStructure.abe item5;
                    for (; num6 < array2.Length; num6++) {
                        var addedRelationshipsSoFar = num4;
                        item5 = array2[num6];
                        // Example: two adn entries with 3 and 1 added relationships make num4
                        // equal 4. That value is copied to num2 before num4 is reused for the
                        // removed count.
                        num4 = checked(addedRelationshipsSoFar + SeqModule.Length<int>(item5.IterateAllAddedRelationships()));
                    }
                    num2 = num4;
                    array2 = item2.adn;
                    if (object.ReferenceEquals(array2, null)) {
                        throw new ArgumentNullException("array");
                    }
                    num6 = 0;
                    int num7 = 0;
                    for (; num7 < array2.Length; num7++) {
                        var removedRelationshipsSoFar = num6;
                        item5 = array2[num7];
                        num6 = checked(removedRelationshipsSoFar + SeqModule.Length<int>(item5.IterateAllRemovedRelationships()));
                    }
                    num4 = num6;
                    text = PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, int, int, int>>("a: +%P() -%P() r: +%P() -%P()", new object[] {
                        num5,
                        num,
                        num2,
                        num4
                    }, null));
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(text, true, TextFragmentEmphasis.None), structureInvertedDesc.agm), structureInvertedDesc.agn), TimelineEventDurationType.Instant);
                // The calendar index adq selects an entry of byb.bwu through rawArrayUnsafe, and
                // that entry's bws becomes the fragment text; adq must be a valid index there.
                case 2: //  AnnotatedCalendarEdited
                    var calendarEdited = (((AnnotatedSyntheticEvent.AnnotatedCalendarEdited)(matchValue2))).item;
                    var calendarIndex = calendarEdited.adq;
                    var text2 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.byb.bwu.rawArrayUnsafe[calendarIndex].bws, true, TextFragmentEmphasis.None), calendarEditedDesc.agm), calendarEditedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text2, TimelineEventDurationType.Instant);
                // Cases 3 to 10 share one shape. An activity index from the payload (adv, adz,
                // aec, aei, aem, aep, aet or aew) picks an entry of bya.bxu as the fragment text,
                // and only the description pair differs.
                case 3: //  AnnotatedCalendarReassigned
                    var item4 = (((AnnotatedSyntheticEvent.AnnotatedCalendarReassigned)(matchValue2))).item;
                    var reassignedActivity = item4.adv;
                    var text3 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[reassignedActivity], true, TextFragmentEmphasis.None), calendarReassignedDesc.agm), calendarReassignedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text3, TimelineEventDurationType.Instant);
                case 4: //  AnnotatedActivityTypeChanged
                    var activityTypeChanged = (((AnnotatedSyntheticEvent.AnnotatedActivityTypeChanged)(matchValue2))).item;
                    var typeChangedActivity = activityTypeChanged.adz;
                    var text4 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[typeChangedActivity], true, TextFragmentEmphasis.None), activityTypeChangedDesc.agm), activityTypeChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text4, TimelineEventDurationType.Instant);
                case 5: //  AnnotatedConstraintChanged
                    var item6 = (((AnnotatedSyntheticEvent.AnnotatedConstraintChanged)(matchValue2))).item;
                    var constraintActivity = item6.aec;
                    var text5 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[constraintActivity], true, TextFragmentEmphasis.None), constraintChangedDesc.agm), constraintChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text5, TimelineEventDurationType.Instant);
                // Here the activity index sits one level deeper, under the payload's @event
                // member; case 7 reads aem the same way.
                case 6: //  AnnotatedActualStartImproperlyChanged
                    var item7 = (((AnnotatedSyntheticEvent.AnnotatedActualStartImproperlyChanged)(matchValue2))).item;
                    var startActivity = item7.@event.aei;
                    var text6 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[startActivity], true, TextFragmentEmphasis.None), actualStartImproperlyChangedDesc.agm), actualStartImproperlyChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text6, TimelineEventDurationType.Instant);
                case 7: //  AnnotatedActualFinishImproperlyChanged
                    var item8 = (((AnnotatedSyntheticEvent.AnnotatedActualFinishImproperlyChanged)(matchValue2))).item;
                    var finishActivity = item8.@event.aem;
                    var text7 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[finishActivity], true, TextFragmentEmphasis.None), actualFinishImproperlyChangedDesc.agm), actualFinishImproperlyChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text7, TimelineEventDurationType.Instant);
                case 8: //  AnnotatedForecastDurationChanged
                    var item9 = (((AnnotatedSyntheticEvent.AnnotatedForecastDurationChanged)(matchValue2))).item;
                    var forecastActivity = item9.aep;
                    var text8 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[forecastActivity], true, TextFragmentEmphasis.None), forecastDurationChangedDesc.agm), forecastDurationChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text8, TimelineEventDurationType.Instant);
                case 9: //  AnnotatedActivityWbsNodeChanged
                    var item10 = (((AnnotatedSyntheticEvent.AnnotatedActivityWbsNodeChanged)(matchValue2))).item;
                    var wbsChangedActivity = item10.aet;
                    var text9 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[wbsChangedActivity], true, TextFragmentEmphasis.None), activityWbsNodeChangedDesc.agm), activityWbsNodeChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text9, TimelineEventDurationType.Instant);
                case 10: //  AnnotatedActivityNameChanged
                    var item11 = (((AnnotatedSyntheticEvent.AnnotatedActivityNameChanged)(matchValue2))).item;
                    var renamedActivity = item11.aew;
                    var text10 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.bya.bxu.rawArrayUnsafe[renamedActivity], true, TextFragmentEmphasis.None), activityNameChangedDesc.agm), activityNameChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text10, TimelineEventDurationType.Instant);
                // The lag label combines three lookups: the bxu entries at afa and afb, and the
                // bxl of bxo entry aez passed through Helpers.printRelTypeAbbrev. They print as
                // predecessor ⮞abbreviation⮞ successor.
                case 11: //  AnnotatedLagChanged
                    var item12 = (((AnnotatedSyntheticEvent.AnnotatedLagChanged)(matchValue2))).item;
                    int predecessor;
                    var matchValue3 = item12.afa;
                    var matchValue4 = item12.afb;
                    var successor = matchValue4;
                    predecessor = matchValue3;
                    var text11 = PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string>>("%P() ⮞%P()⮞ %P()", new object[] {
                        unifiedSchedule.bya.bxu.rawArrayUnsafe[predecessor],
                        Helpers.printRelTypeAbbrev(unifiedSchedule.bya.bxo.rawArrayUnsafe[item12.aez].bxl),
                        unifiedSchedule.bya.bxu.rawArrayUnsafe[successor]
                    }, null));
                    var text12 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(text11, true, TextFragmentEmphasis.None), lagChangedDesc.agm), lagChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text12, TimelineEventDurationType.Instant);
                // Tag 12 reads a node index from afe and takes the bwy text of the byc.bxd entry
                // at that index.
                case 12:
                    var item13 = (((AnnotatedSyntheticEvent.AnnotatedWbsNodeNameChanged)(matchValue2))).item;
                    var wbsNodeIndex = item13.afe;
                    var text13 = new TimelineNodeDescription(UtilFsCandidates.Array.add2<TextFragment, TextFragment>(lowDash, new TextFragment(unifiedSchedule.byc.bxd.rawArrayUnsafe[wbsNodeIndex].bwy, true, TextFragmentEmphasis.None), wbsNodeNameChangedDesc.agm), wbsNodeNameChangedDesc.agn);
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(text13, TimelineEventDurationType.Instant);
            }
        }

        /// <summary>
        /// Converts the partition's agc and agd minute offsets into DateTimes counted from the
        /// schedule's bxz, then chooses wording by scheme tag. Every scheme treats agc equal to agd
        /// as a single moment, shown with getNiceDateTimeFragments as Instant. In the branches
        /// built here both description parts share one array, apart from scheme 3's week case.
        /// unitVar is never read.
        /// </summary>
        internal static ValueTuple<TimelineNodeDescription, TimelineEventDurationType> describePartition<T>(UnifiedSchedule<T> unifiedSchedule, TimelinePartitionScheme scheme, SimulationEventPartition @event, Unit unitVar) {
            TextFragment[] item;
            DateTime start = unifiedSchedule.bxz;
            // AddMinutes takes a double, so the integer offsets are widened. For example, a bxz of
            // Monday 00:00 and agc of 90 give Monday 01:30.
            DateTime t = start.AddMinutes(((double)(@event.agc)));
            DateTime t_2 = start.AddMinutes(((double)(@event.agd)));
            switch (scheme.Tag) {
                // Scheme 0 applies no midnight or week rules: any non-empty span becomes
                // startUntilFinish wording, copied to an array and marked Span.
                case 0:
                    if ((((@event.agc) == (@event.agd)))) {
                        item = Da.Shared.Helpers.getNiceDateTimeFragments(t);
                        return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, item), TimelineEventDurationType.Instant);
                    }

                    item = SeqModule.ToArray<TextFragment>(startUntilFinish(t, t_2));
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, item), TimelineEventDurationType.Span);

                case 2:
                    if ((((@event.agc) == (@event.agd)))) {
                        item = Da.Shared.Helpers.getNiceDateTimeFragments(t);
                        return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, item), TimelineEventDurationType.Instant);
                    }

                    // Scheme 2 hands every non-empty span to describeTimeRange. Only the zero-length case is
                    // handled inline.
                    return describeTimeRange(t, t_2, null);

                case 3:
                    if ((((@event.agc) == (@event.agd)))) {
                        item = Da.Shared.Helpers.getNiceDateTimeFragments(t);
                        return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, item), TimelineEventDurationType.Instant);
                    }

                    // A DateTime equals its Date only when its time of day is exactly zero, so
                    // 00:00:01 is not midnight. The Sunday flags also require midnight, so a
                    // Sunday 08:00 start counts as neither.
                    bool startsAtMidnight = t.Date == t;
                    bool startsOnSunday = startsAtMidnight && t.DayOfWeek == DayOfWeek.Sunday;
                    bool endsAtMidnight = t_2.Date == t_2;
                    bool endsOnSunday = endsAtMidnight && t_2.DayOfWeek == DayOfWeek.Sunday;
                    // When both ends fall on Sunday midnight, only the start date is shown, for
                    // example "Sun, 3/7". The second fragment array is built from it through throughEndOfWeek,
                    // and the duration type is Week.
                    if (startsOnSunday && endsOnSunday) {
                        // ddd and M/d follow the current culture, so day names and date order can
                        // change with it.
                        item = new[]{ new TextFragment(t.ToString("ddd, "), false, TextFragmentEmphasis.Subtle), new TextFragment(t.ToString("M/d"), false, TextFragmentEmphasis.Strong)
                        };
                        return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, SeqModule.ToArray<TextFragment>(throughEndOfWeek(item))), TimelineEventDurationType.Week);
                    }

                    // A span that starts on a week boundary but does not end on one goes to describeDailyPartition.
                    // All other spans go to describeWeeklyPartition, which is told which ends sit on midnight or
                    // Sunday.
                    if (startsOnSunday) {
                        // endsAtMidnight tells describeDailyPartition whether the end carries a
                        // time of day. The end cannot be Sunday midnight here, because that case
                        // already returned Week.
                        return describeDailyPartition(@event, t, t_2, endsAtMidnight, null);
                    }

                    // Reached whenever the start is not Sunday midnight. The start may still be
                    // midnight on another weekday, which startsAtMidnight passes on together with
                    // both end flags.
                    return describeWeeklyPartition(@event, t, t_2, startsAtMidnight, endsAtMidnight, endsOnSunday, null);

                case 1:
                default:
                    if ((((@event.agc) == (@event.agd)))) {
                        item = Da.Shared.Helpers.getNiceDateTimeFragments(t);
                        return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, item), TimelineEventDurationType.Instant);
                    }
                    // Only a span whose start and end both fall exactly on midnight is shown as
                    // whole days. Any span with a time of day falls through to the rangeToNiceString fragments
                    // below.
                    if ((((t.Date) == (t)))) {
                        if ((((t_2.Date) == (t_2)))) {
                            // The end midnight is treated as exclusive, so one day is subtracted
                            // and the label names the last full day. Mon 3/1 00:00 to Thu 3/4
                            // 00:00 reads "Mon, 3/1 through Wed, 3/3", and a one-day span reads
                            // the same date twice.
                            var end = t_2.AddDays((-1));
                            item = new[]{new TextFragment(t.ToString("ddd, "), false, TextFragmentEmphasis.Subtle), new TextFragment(t.ToString("M/d "), false, TextFragmentEmphasis.Strong), new TextFragment("\u2006through\u2006 ", false, TextFragmentEmphasis.None), new TextFragment(end.ToString("ddd, "), false, TextFragmentEmphasis.Subtle), new TextFragment(end.ToString("M/d"), false, TextFragmentEmphasis.Strong)
                            };
                            return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, item), TimelineEventDurationType.Span);
                        }
                    }

                    // rangeToNiceString yields a sequence. It is copied once to an array so both
                    // description parts can share it.
                    item = SeqModule.ToArray<TextFragment>(rangeToNiceString(t, t_2));
                    return new ValueTuple<TimelineNodeDescription, TimelineEventDurationType>(new TimelineNodeDescription(item, item), TimelineEventDurationType.Span);
            }
        }

        /// <summary>
        /// Sums bnt lengths over every entry of batch.bnx with checked addition, so overflow throws
        /// OverflowException. An empty bnx gives 0, and a null one throws ArgumentNullException.
        /// Example: bnt lengths 2, 0 and 3 give 5. describeScheduleEdit adds these per-entry
        /// results across adn for inverted structures.
        /// </summary>
        internal static int addedActivityCount(ScheduleStructure.abe batch) {
            ScheduleStructure.abc[] array = batch.bnx;
            if (object.ReferenceEquals(array, null)) {
                throw new ArgumentNullException("array");
            }
            int num = 0;
            int num2 = 0;
            ScheduleStructure.abc item;
            for (; num2 < array.Length; num2++) {
                var soFar = num;
                item = array[num2];
                num = checked(soFar + item.bnt.Length);
            }
            return num;
        }

        /// <summary>
        /// Mirrors addedActivityCount but reads batch.bny, with the same null check and checked
        /// sum. For example, bnt lengths 1 and 4 give 5.
        /// </summary>
        internal static int removedActivityCount(ScheduleStructure.abe batch) {
            ScheduleStructure.abc[] array = batch.bny;
            if (object.ReferenceEquals(array, null)) {
                throw new ArgumentNullException("array");
            }
            int num = 0;
            int num2 = 0;
            ScheduleStructure.abc item;
            for (; num2 < array.Length; num2++) {
                var soFar = num;
                item = array[num2];
                num = checked(soFar + item.bnt.Length);
            }
            return num;
        }
    }
}
