/*
 * Builds the display text for timeline entries and finds timeline nodes by simulation position.
 * The describe* methods turn a start/finish DateTime pair into a TimelineNodeDescription plus a
 * duration type. They choose the wording from whether each end falls exactly at midnight and
 * whether both ends share a date. The lookup methods first find the period node whose inclusive
 * [agc, agd] range holds an instant, then binary-search that period's sorted node arrays held in
 * timeline.timelineEventNodesByPeriod. Progress-node collection writes into one shared buffer,
 * which collectProgressEventNodes clears before filling and copies out at the end.
 */
#pragma warning disable RS0030 // Do not use banned APIs

using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Da.Shared;

namespace Da
{
  public static partial class TimelineModule
  {
    /// <summary>
    /// Chooses wording from the midnight alignment of each end. Both at midnight gives only the
    /// start's weekday and date, as an Instant. Only the start at midnight adds "until" and the
    /// finish time. Only the finish at midnight uses getNiceDateTimeFragments on the start. Neither
    /// gives a start–finish time span. The finish date is never printed, so a range crossing dates
    /// reads as if on the start's date; _unitVar is not read.
    /// </summary>
    internal static (TimelineNodeDescription desc, Shared.TimelineEventDurationType durType) describeTimeRange(DateTime startDt, DateTime finishDt, object _unitVar) {
      // Date truncates to midnight, so this equality holds only when the time of day is exactly
      // zero, down to the tick.
      bool startDtIsDayAligned = DateTime.Equals(startDt.Date, startDt);
      bool finishDtIsDayAligned = DateTime.Equals(finishDt.Date, finishDt);

      if (startDtIsDayAligned && finishDtIsDayAligned) {

        // The custom formats follow the current culture, where "/" is the culture's date
        // separator; for a Monday March 4 this gives a faded "Mon, " and an emphasized "3/4", with
        // no year.
        Shared.TextFragment[] desc = new[] {
          new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
          new Shared.TextFragment(startDt.ToString(@"M/d"), false, Shared.TextFragmentEmphasis.Emphasized)
        };
        // The same fragment array is passed for both parts of the description.
        return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Instant);

      } else if (startDtIsDayAligned) {

        Shared.TextFragment[] desc = new[] {
          new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
          new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
          new Shared.TextFragment($"until {Shared.Helpers.getNiceTimeString(finishDt)}", false, Shared.TextFragmentEmphasis.Normal)
        };

        return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.LeftAligned);

      } else if (finishDtIsDayAligned) {

        Shared.TextFragment[] desc = Shared.Helpers.getNiceDateTimeFragments(startDt);

        return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.LeftAligned);

      } else {
        
        Shared.TextFragment[] desc = new[] {
          new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
          new Shared.TextFragment(startDt.ToString(@"M/d, "), false, Shared.TextFragmentEmphasis.Emphasized),

          new Shared.TextFragment($"{Shared.Helpers.getNiceTimeString(startDt)} - {Shared.Helpers.getNiceTimeString(finishDt)}", false, 
            Shared.TextFragmentEmphasis.Normal)
        };

        return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.LeftAligned);
      }
    }

    /// <summary>
    /// The caller supplies finishDtIsDayAligned; it is not recomputed here. A midnight finish is
    /// read as the exclusive end of the last covered day. A partition whose agd minus agc is
    /// exactly 1440 becomes a one-day Instant, and any other length becomes a Finite range ending
    /// the day before finishDt.
    /// </summary>
    internal static (TimelineNodeDescription desc, Shared.TimelineEventDurationType durType) describeDailyPartition(SimulationEventPartition _event, DateTime startDt, DateTime finishDt, bool finishDtIsDayAligned, object _unitVar) {
      if (finishDtIsDayAligned) {
        // The partition's own agc/agd span decides this case, not the DateTime values.
        if (_event.agd - _event.agc == 1440) {
          Shared.TextFragment[] desc = new[] {
            new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
            new Shared.TextFragment("through end of day", false, Shared.TextFragmentEmphasis.Normal)
          };
          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Instant);

        } else {
          // Example: start Mon 3/4 00:00, finish Thu 3/7 00:00 gives adjusted Wed 3/6, read as
          // "Mon, 3/4 through Wed, 3/6".
          DateTime adjustedFinishDt = finishDt.AddDays(-1);
          
          Shared.TextFragment[] desc = new[] {
            new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
            new Shared.TextFragment("\u2006through\u2006 ", false, Shared.TextFragmentEmphasis.Normal),
            new Shared.TextFragment(adjustedFinishDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(adjustedFinishDt.ToString(@"M/d"), false, Shared.TextFragmentEmphasis.Emphasized)
          };

          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Finite);
        }
      
      // same day but non-day-aligned
      } else if (DateTime.Equals(finishDt.Date, startDt.Date)) {

        // Start and finish share a date here, but the finish is not at midnight, so only the
        // finish time is needed.
        Shared.TextFragment[] desc = new[] {
          new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
          new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
          new Shared.TextFragment($"until {Shared.Helpers.getNiceTimeString(finishDt)}", false, Shared.TextFragmentEmphasis.Normal)
        };

        return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.LeftAligned);

      } else {
        // The finish is inside its own day, so its date is shown without the one-day subtraction,
        // and neither time of day is printed.
        Shared.TextFragment[] desc = new[] {
          new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
          new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
          new Shared.TextFragment("through ", false, Shared.TextFragmentEmphasis.Normal),
          new Shared.TextFragment(finishDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
          new Shared.TextFragment(finishDt.ToString(@"M/d"), false, Shared.TextFragmentEmphasis.Emphasized)
        };
        
        return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Finite);
      }
    }

    /// <summary>
    /// A week-aligned finish takes priority, and then only the start is described. Otherwise the
    /// same midnight rules as describeDailyPartition apply when both ends are day aligned. Every
    /// other case goes to describeMultiDayRange. The first branch tests startDt directly instead of
    /// reading startDtIsDayAligned.
    /// </summary>
    internal static (TimelineNodeDescription desc, Shared.TimelineEventDurationType durType) describeWeeklyPartition(SimulationEventPartition _event, DateTime startDt, DateTime finishDt, bool startDtIsDayAligned, bool finishDtIsDayAligned, bool finishDtIsWeekAligned, object _unitVar) {
      if (finishDtIsWeekAligned) {
        if (DateTime.Equals(startDt.Date, startDt)) {
          // A midnight start shows the date alone, e.g. "Mon, 3/4", with no time.
          Shared.TextFragment[] leftEnd = new[] {
            new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(startDt.ToString(@"M/d"), false, Shared.TextFragmentEmphasis.Emphasized)
          };

          return (desc:new TimelineNodeDescription(leftEnd, leftEnd), durType:Shared.TimelineEventDurationType.Finite);

        } else {
          Shared.TextFragment[] frags = Shared.Helpers.getNiceDateTimeFragments(startDt);

          return (desc:new TimelineNodeDescription(frags, frags), durType:Shared.TimelineEventDurationType.Finite);
        }
      }

      if (startDtIsDayAligned && finishDtIsDayAligned) {
        // Same 1440-span test as in describeDailyPartition: that span is a single day, and any
        // other span is a range whose midnight finish is exclusive.
        if (_event.agd - _event.agc == 1440) {
          Shared.TextFragment[] desc = new[] {
            new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
            new Shared.TextFragment("through end of day", false, Shared.TextFragmentEmphasis.Normal)
          };
          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Instant);

        } else {
          DateTime adjustedFinishDt = finishDt.AddDays(-1);
          
          Shared.TextFragment[] desc = new[] {
            new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
            new Shared.TextFragment("through ", false, Shared.TextFragmentEmphasis.Normal),
            new Shared.TextFragment(adjustedFinishDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(adjustedFinishDt.ToString(@"M/d"), false, Shared.TextFragmentEmphasis.Emphasized)
          };

          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Finite);
        }

      } else {
        // Reached only when at least one end is not at midnight, so describeMultiDayRange never
        // gets both flags true from here.
        return describeMultiDayRange(startDt, finishDt, startDtIsDayAligned, finishDtIsDayAligned, null);
      }
    }

    /// <summary>
    /// Branches first on which ends are at midnight, then on whether they share a date. Same-date
    /// results are LeftAligned and different-date results are Finite. A midnight finish on a later
    /// date is exclusive and pulled back one day; a non-midnight finish is passed through
    /// unchanged.
    /// </summary>
    internal static (TimelineNodeDescription desc, Shared.TimelineEventDurationType durType) describeMultiDayRange(DateTime startDt, DateTime finishDt, bool startDtIsDayAligned, bool finishDtIsDayAligned, object _unitVar) {
      if (startDtIsDayAligned) {

        // same date + day aligned
        if (DateTime.Equals(finishDt.Date, startDt.Date)) {
          // From describeWeeklyPartition this branch implies a non-midnight finish, so "until"
          // plus the finish time describes the end.
          Shared.TextFragment[] desc = new[] {
            new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(startDt.ToString(@"M/d "), false, Shared.TextFragmentEmphasis.Emphasized),
            new Shared.TextFragment($"until {Shared.Helpers.getNiceTimeString(finishDt)}", false, Shared.TextFragmentEmphasis.Normal)
          };

          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.LeftAligned);
          
        } else {
          // Only the start is described; the later finish date does not appear in the text.
          Shared.TextFragment[] desc = Shared.Helpers.getNiceDateTimeFragments(startDt);

          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Finite);
        }
      
      // not start day aligned, but finish day aligned
      } else if (finishDtIsDayAligned) {
        if (DateTime.Equals(finishDt.Date, startDt.Date)) {

          Shared.TextFragment[] desc = Shared.Helpers.getNiceDateTimeFragments(startDt);
          
          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.LeftAligned);

        } else {

          // Example: start Mon 3/4 14:00, finish Thu 3/7 00:00 is described as the range Mon 3/4
          // to Wed 3/6.
          DateTime adjustedFinishDt = finishDt.AddDays(-1);

          Shared.TextFragment[] desc = Shared.Helpers.getNiceDateRangeFragments(startDt, adjustedFinishDt);
          
          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Finite);
        }

      } else {
        // neither start nor finish dates are day aligned

        // same date
        if (DateTime.Equals(finishDt.Date, startDt.Date)) {

          Shared.TextFragment[] desc = new[] {
            new Shared.TextFragment(startDt.ToString(@"ddd, "), false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment(startDt.ToString(@"M/d, "), false, Shared.TextFragmentEmphasis.Emphasized),

            new Shared.TextFragment($"{Shared.Helpers.getNiceTimeString(startDt)} - {Shared.Helpers.getNiceTimeString(finishDt)}", false, 
              Shared.TextFragmentEmphasis.Normal)
          };

          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.LeftAligned);
        // different dates
        } else {
          // Both values are passed as they are, since neither end is a midnight boundary to
          // adjust.
          Shared.TextFragment[] desc = Shared.Helpers.getNiceDateRangeFragments(startDt, finishDt);
          
          return (desc:new TimelineNodeDescription(desc, desc), durType:Shared.TimelineEventDurationType.Finite);
        }
      }
    }

    internal static (TimelineNodeDescription desc, Shared.TimelineEventDurationType durType) getEventDescription<T>(
    Types.UnifiedSchedule<T> unifiedSchedule, Shared.TimelinePartitionScheme scheme, Simulation.DiffSimulation sim,
    SimulationEventPartition _event) {
      // age is the partition's first simulation event index, the same inclusive lower bound that
      // findEventNodeContainingSimEvent uses. The detail of that first event decides which
      // describer runs.
      Simulation.SimulationEventDetail evt = sim.blm.rawArrayUnsafe[_event.age].blh;

      // Tag 4 events are described by describeScheduleEdit from the event detail alone; all others
      // by describePartition, which also uses the scheme and the partition.
      return evt.Tag == 4
        ? describeScheduleEdit(unifiedSchedule, evt, null)
        : describePartition(unifiedSchedule, scheme, _event, null);
    }

    /// <summary>
    /// With no representative event the label is "Schedule Edits (n)" with "Schedule Edits Group"
    /// as its second part. Otherwise it uses the static descriptions mapped from the event's case,
    /// plus a count fragment.
    /// </summary>
    internal static TimelineNodeDescription getGroupNodeDescription(int numTimelineEvents, FSharpValueOption<AnnotatedSyntheticEvent> representativeSyntheticEvent) {
      // Any case not listed falls back to the structure-changed descriptions. Only the first
      // element of the returned pair is used by the caller.
      static (TimelineNodeDescription desc, TimelineNodeDescription fullDesc) extract(AnnotatedSyntheticEvent e) {
        switch (e) {
          case AnnotatedSyntheticEvent.AnnotatedStructureChanged _:
            return (desc:structuresChangedDesc, fullDesc:structuresChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedStructureInverted _:
            return (desc:structuresInvertedDesc, fullDesc:structuresInvertedDesc);
          case AnnotatedSyntheticEvent.AnnotatedCalendarEdited _:
            return (desc:calendarsEditedDesc, fullDesc:calendarsEditedDesc);
          case AnnotatedSyntheticEvent.AnnotatedCalendarReassigned _:
            return (desc:calendarsReassignedDesc, fullDesc:calendarsReassignedDesc);
          case AnnotatedSyntheticEvent.AnnotatedActivityTypeChanged _:
            return (desc:activityTypesChangedDesc, fullDesc:activityTypesChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedConstraintChanged _:
            return (desc:constraintsChangedDesc, fullDesc:constraintsChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedActualStartImproperlyChanged _:
            return (desc:actualStartsImproperlyChangedDesc, fullDesc:actualStartsImproperlyChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedActualFinishImproperlyChanged _:
            return (desc:actualFinishesImproperlyChangedDesc, fullDesc:actualFinishesImproperlyChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedForecastDurationChanged _:
            return (desc:forecastDurationsChangedDesc, fullDesc:forecastDurationsChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedActivityWbsNodeChanged _:
            return (desc:activityWbsNodesChangedDesc, fullDesc:activityWbsNodesChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedActivityNameChanged _:
            return (desc:activityNamesChangedDesc, fullDesc:activityNamesChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedLagChanged _:
            return (desc:lagsChangedDesc, fullDesc:lagsChangedDesc);
          case AnnotatedSyntheticEvent.AnnotatedWbsNodeNameChanged _:
            return (desc:wbsNodeNamesChangedDesc, fullDesc:wbsNodeNamesChangedDesc);
          default:
            return (desc:structuresChangedDesc, fullDesc:structuresChangedDesc);
        }
      }

      // Tag 0 of an FSharpValueOption is ValueNone, so .Item below is read only when a value is
      // present.
      if (representativeSyntheticEvent.Tag == 0) {
        return new TimelineNodeDescription(
          new[] {
            new Shared.TextFragment("Schedule Edits", false, Shared.TextFragmentEmphasis.Faded),
            new Shared.TextFragment($" ({numTimelineEvents})", false, Shared.TextFragmentEmphasis.Normal)
          },
          new[] {
            new Shared.TextFragment("Schedule Edits Group", false, Shared.TextFragmentEmphasis.Faded)
          }
        );
      }

      (TimelineNodeDescription desc, _) = extract(representativeSyntheticEvent.Item);

      // The " (n)" count fragment is added to the agm fragments, and agn is reused unchanged, so
      // only the first part carries the count.
      return new TimelineNodeDescription(
        UtilFsCandidates.Array.add(
          new Shared.TextFragment($" ({numTimelineEvents})", false, Shared.TextFragmentEmphasis.Normal),
          desc.agm
        ),
        desc.agn
      );
    }

    /// <summary>
    /// Follows the last child of each non-event node until it reaches a TimelineEvent, then returns
    /// that node's eventIdx. Every non-event node on the way must have at least one child, or the
    /// index Count - 1 becomes -1.
    /// </summary>
    internal static int getLastEventIdx(TimelineNode node) {
      while (true) {
        switch (node.agq) {
          case TimelineNodeType.TimelineEvent evt:

            return evt.item.eventIdx;
          default:
            node = node.aha[node.aha.Count - 1];

            continue;
        }
      }
    }

    /// <summary>
    /// Recursive binary search over nodes whose partitions cover ascending, non-overlapping
    /// inclusive [age, agf] ranges of simulation event indices. It throws "not found" once low
    /// passes high.
    /// </summary>
    internal static TimelineNode findEventNodeContainingSimEvent(int simEventIdx, UtilFs.Collections.TypedIndexArray<TimelineNode> timelineEventNodes, int low, int high) {
      if (low > high) {
        throw new Exception("not found");
      }

      int mid = (low + high) / 2;
      
      // Example: ranges [0,3], [4,4], [5,9] and simEventIdx 7. mid is 1, and 7 > 4 moves the
      // search right. low = high = 2, mid is 2, and [5,9] holds 7.
      TimelineNode node = timelineEventNodes.rawArrayUnsafe[mid];
      SimulationEventPartition part = node.agr;

      // simEventIdx is contained in the simulation events partition
      return part.age <= simEventIdx && simEventIdx <= part.agf
        ? node
        : simEventIdx < part.age
          // search left
          ? findEventNodeContainingSimEvent(simEventIdx, timelineEventNodes, low, mid - 1)
          // search right
          : findEventNodeContainingSimEvent(simEventIdx, timelineEventNodes, mid + 1, high);
    }

    public static TimelineNode getEventNodeContainingSimEvent(int period, int simEventIdx, Timeline timeline) {
      // The search covers the whole ahb array of the period; an empty array gives high = -1 and so
      // throws. The "* 1" leaves the value unchanged.
      return findEventNodeContainingSimEvent(simEventIdx, timeline.timelineEventNodesByPeriod.rawArrayUnsafe[period].ahb, 0, (timeline.timelineEventNodesByPeriod.rawArrayUnsafe[period].ahb.rawArrayUnsafe.Length - 1) * 1);
    }

    /// <summary>
    /// A single list shared by every caller; each collect call clears it first, and results leave
    /// as a copied array.
    /// </summary>
    internal static List<TimelineNode> progressEventNodesBuf => TimelineEntries.TimelineNodes;

    /// <summary>
    /// firstIntersectingPeriodIdx must be Some, because .Value is read directly. When the instant
    /// is exactly the period's end, nodes that end there and nodes of the next period that start
    /// there all touch it. So the period's boundary neighbours are checked directly instead of
    /// searched.
    /// </summary>
    internal static TimelineNode[] collectProgressEventNodes(int instant, Timeline timeline, FSharpOption<int> firstIntersectingPeriodIdx, object _unitVar) {
      int firstPeriodIdx = firstIntersectingPeriodIdx.Value;

      progressEventNodesBuf.Clear();
      
      TimelineNode firstPeriodNode = timeline.periodNodes.rawArrayUnsafe[firstPeriodIdx];
      
      // ahc holds this period's progress nodes in time order; the boundary checks and the binary
      // search rely on that order.
      TimelineNode[] firstPeriodNodes = timeline.timelineEventNodesByPeriod.rawArrayUnsafe[firstPeriodIdx].ahc;

      // the instant is the end of the period
      if (instant == firstPeriodNode.agr.agd) {

        // add the last two nodes of this period
        for (int i = firstPeriodNodes.Length - 2; i < firstPeriodNodes.Length; i++) {
          // Indices that tryItemv reports as absent, such as -1 in a one-node period, are skipped.
          FSharpValueOption<TimelineNode> n = UtilFsCandidates.Array.tryItemv(i, firstPeriodNodes);
          if (n.IsSome && n.Item.agr.agd == instant)
            progressEventNodesBuf.Add(n.Item);
        }

        // and the first two nodes of the next period
        if (firstPeriodIdx < timeline.periodNodes.rawArrayUnsafe.Length - 1) {
          // Only nodes starting exactly at the instant are taken, so a next period starting later
          // adds nothing.
          TimelineNode[] nextPeriodNodes = timeline.timelineEventNodesByPeriod.rawArrayUnsafe[(firstPeriodIdx + 1) * 1].ahc;

          for (int i = 0; i < 2; i++) {
            FSharpValueOption<TimelineNode> n = UtilFsCandidates.Array.tryItemv(i, nextPeriodNodes);
            if (n.IsSome && n.Item.agr.agc == instant)
              progressEventNodesBuf.Add(n.Item);
          }
        }

      } else {
        // An instant strictly inside the period is found by binary search, which throws when no
        // node covers it.
        searchProgressEventNodes(instant, firstPeriodNodes, 0, firstPeriodNodes.Length - 1);
      }

      // Copying out lets the shared buffer be cleared by the next call without changing this
      // result.
      return progressEventNodesBuf.ToArray();
    }

    /// <summary>
    /// Binary search for any node whose inclusive [agc, agd] range holds the instant, then a scan
    /// of two neighbours on each side. Nodes more than two positions from the match are not
    /// collected, even if they also cover the instant.
    /// </summary>
    internal static void searchProgressEventNodes(int instant, TimelineNode[] firstPeriodNodes, int low, int high) {
      while (true) {
        if (low > high) {
          throw new Exception("not found");
        }

        int mid = (low + high) / 2;

        TimelineNode node = firstPeriodNodes[mid];
        SimulationEventPartition part = node.agr;

        if (part.agc <= instant && instant <= part.agd) {
          // collect the intersecting nodes around the match
          for (int i = mid - 2; i <= mid + 2; i++) {
            FSharpValueOption<TimelineNode> n = UtilFsCandidates.Array.tryItemv(i, firstPeriodNodes);
            if (n.IsSome && n.Item.agr.agc <= instant && instant <= n.Item.agr.agd)
              progressEventNodesBuf.Add(n.Item);
          }

          return;
        }

        // With non-overlapping ranges, an instant before this node's start lies in the lower half.
        if (instant < part.agc) {
          // search left
          high = mid - 1;
        } else {
          // search right
          low = mid + 1;
        }
      }
    }

    public static TimelineNode[] getProgressEventNodesIntersectingInstant(int instant, Timeline timeline) {
      // TryFindIndex returns the first matching period, so an instant on a shared boundary
      // resolves to the earlier period. That is why collectProgressEventNodes also looks into the
      // following one.
      FSharpOption<int> firstPeriodIdx = ArrayModule.TryFindIndex(
        FSharpFunc<TimelineNode, bool>.FromConverter(period => period.agr.agc <= instant && instant <= period.agr.agd),
        timeline.periodNodes.rawArrayUnsafe);

      // F# None is null when seen from C#, so this null test detects an instant outside every
      // period.
      return firstPeriodIdx != null
        ? collectProgressEventNodes(instant, timeline, firstPeriodIdx, null)
        : throw new Exception("instant does not appear in timeline");
    }

    /// <summary>
    /// Finds the last node whose start agc is at or before the instant, then accepts it only if
    /// that start equals the instant exactly. Of several nodes starting at the same instant, the
    /// highest-index one is returned. An empty range returns ValueNone immediately.
    /// </summary>
    internal static FSharpValueOption<TimelineNode> findSyntheticNodeAtInstant(int instant, TimelineNode[] syntheticEventNodes, int low, int high) {
      while (true) {
        if (high < low) {
          return FSharpValueOption<TimelineNode>.ValueNone;
        }

        if (low == high) {
          TimelineNode n = syntheticEventNodes[low];
          return n.agr.agc == instant
            ? FSharpValueOption<TimelineNode>.NewValueSome(n)
            : FSharpValueOption<TimelineNode>.ValueNone;
        }

        // The upper midpoint lets "low = mid" always shrink the range. Example: starts [0,5,5,9]
        // and instant 5. mid is 2, start 5 ≤ 5, so low becomes 2. mid is then 3, start 9 > 5, so
        // high becomes 2. Node 2 is then checked and matches.
        int mid = (low + high + 1) / 2;
        int node_beginning = syntheticEventNodes[mid].agr.agc;

        if (node_beginning <= instant) {
          // search right, keeping mid
          low = mid;
        } else {
          // search left
          high = mid - 1;
        }
      }
    }

    public static FSharpValueOption<TimelineNode> getLastSyntheticNodeAtInstant(bool bubbleUpCollapsed, int instant, Timeline timeline) {
      FSharpOption<int> firstPeriodIdxOpt = ArrayModule.TryFindIndex(
        FSharpFunc<TimelineNode, bool>.FromConverter(n => n.agr.agc <= instant && instant <= n.agr.agd),
        timeline.periodNodes.rawArrayUnsafe);

      if (firstPeriodIdxOpt == null) {
        throw new Exception("instant does not appear in timeline");
      }

      int firstPeriodIdx = firstPeriodIdxOpt.Value;
      TimelineNode firstPeriodNode = timeline.periodNodes.rawArrayUnsafe[firstPeriodIdx];

      FSharpValueOption<TimelineNode> found;

      // At a period's end, nodes in the next period that start at the boundary come after this
      // period's nodes, so they are tried first. The current period is searched only if none is
      // found there.
      if (instant == firstPeriodNode.agr.agd && firstPeriodIdx < timeline.periodNodes.rawArrayUnsafe.Length - 1) {
        // the instant is the end of the period, so the next period is checked first
        TimelineNode[] nextPeriodNodes = timeline.timelineEventNodesByPeriod.rawArrayUnsafe[(firstPeriodIdx + 1) * 1].ahd;
        found = findSyntheticNodeAtInstant(instant, nextPeriodNodes, 0, nextPeriodNodes.Length - 1);

        if (found.IsNone) {
          TimelineNode[] periodNodes = timeline.timelineEventNodesByPeriod.rawArrayUnsafe[firstPeriodIdx].ahd;
          found = findSyntheticNodeAtInstant(instant, periodNodes, 0, periodNodes.Length - 1);
        }
      } else {
        TimelineNode[] periodNodes = timeline.timelineEventNodesByPeriod.rawArrayUnsafe[firstPeriodIdx].ahd;
        found = findSyntheticNodeAtInstant(instant, periodNodes, 0, periodNodes.Length - 1);
      }

      if (found.IsNone) {
        return FSharpValueOption<TimelineNode>.ValueNone;
      }

      TimelineNode firstNode = found.Item;

      // Climbs through agy while HasCollapsedAncestor holds for the node's ago. The result is the
      // first node in that chain for which it returns false.
      if (bubbleUpCollapsed) {
        while (timeline.listBox.HasCollapsedAncestor(firstNode.ago)) {
          firstNode = firstNode.agy.Value;
        }
      }

      return FSharpValueOption<TimelineNode>.NewValueSome(firstNode);
    }
  }
}
