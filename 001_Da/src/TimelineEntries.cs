/*
 * Holds shared timeline state for the process: 13 pairs of prebuilt event titles (a singular and a
 * plural form for structure, calendar, activity type, constraint, actual start/finish, duration
 * forecast, WBS node, activity name and lag changes), two shared lists and a counter. The static
 * constructor builds each title once, before any member is first used. It makes a one-element
 * TextFragment array with Strong emphasis and wraps that array in a TimelineNodeDescription. Two
 * comparison methods order TargetFinishStats values by four integer fields in turn. Both rely on
 * CompareValues, so no subtraction can overflow. Nothing here takes a lock, so every caller shares
 * the same lists and counter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Da.Controls;
using Da;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using N = Serilog.Log;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using Da.Shared;

namespace Da
{
/// Timeline event descriptions and shared timeline state
internal static class TimelineEntries
{
    /// <summary>
    /// Every field in the class carries DebuggerBrowsable(Never), which hides it from the
    /// debugger's variable windows. To see a value while debugging, type the field's full name into
    /// a watch expression.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly SimulationEventPartition EmptyEventPartition;

    /// <summary>
    /// Not emphasized, unlike the event titles, which all use TextFragmentEmphasis.Strong; this
    /// plain " - " fragment is kept apart from them.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment Separator;

    /// <summary>
    /// Each event kind has a singular field and a plural field, and each of those has a matching
    /// Text array. Adding a kind means declaring all four fields and building them in the static
    /// constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription StructureEdited;

    /// <summary>
    /// The array is readonly only as a reference: the field cannot be pointed at another array, but
    /// its single element can still be replaced.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] StructureEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription StructuresEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] StructuresEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription StructureInverted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] StructureInvertedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription StructuresInverted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] StructuresInvertedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription CalendarEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] CalendarEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription CalendarsEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] CalendarsEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription CalendarReassigned;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] CalendarReassignedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription CalendarsReassigned;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] CalendarsReassignedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActivityTypeEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActivityTypeEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActivityTypesEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActivityTypesEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ConstraintEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ConstraintEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ConstraintsEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ConstraintsEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActualStartCorrupted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActualStartCorruptedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActualStartsCorrupted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActualStartsCorruptedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActualFinishCorrupted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActualFinishCorruptedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActualFinishesCorrupted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActualFinishesCorruptedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription DurationForecastUpdated;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] DurationForecastUpdatedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription DurationForecastsUpdated;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] DurationForecastsUpdatedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription WbsNodeReassigned;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] WbsNodeReassignedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription WbsNodesReassigned;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] WbsNodesReassignedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActivityNameEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActivityNameEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription ActivityNamesEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] ActivityNamesEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription LagEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] LagEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription LagsEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] LagsEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription WbsNodeNameEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] WbsNodeNameEditedText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimelineNodeDescription WbsNodeNamesEdited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TextFragment[] WbsNodeNamesEditedText;

    /// <summary>
    /// Shared, process-wide list that starts empty. Because the field is readonly, the list itself
    /// can never be swapped out, so callers add and remove entries on this one instance.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly List<TimelineNode> TimelineNodes;

    /// <summary>
    /// Shared list of list-box items, kept alongside TimelineNodes. Like that list, it is created
    /// empty and never replaced.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly List<SuperListBoxItem> ListBoxItems;
    /// <summary>
    /// Not readonly and not set in the static constructor, so it starts at the default 0. Any code
    /// in the assembly can read or change it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;

    /// <summary>
    /// Returns exactly -1, 0 or 1 by comparing the values rather than computing left - right.
    /// Subtraction would wrap around at the int limits: for left = int.MinValue and right = 1,
    /// unchecked subtraction gives int.MaxValue, a positive result for a smaller left. This method
    /// returns -1.
    /// </summary>
    private static int CompareValues(int left, int right)
    {
        if (left < right)
        {
         return -1; 
        }

        // Reached only when left >= right, so equal values give 0 and a larger left gives 1. For
        // example, (7, 3) gives 1 and (4, 4) gives 0.
        return (left > right) ? 1 : 0;
    }

    /// <summary>
    /// Orders two TargetFinishStats lexicographically: agi first, then agj, agk and agl, and the
    /// first field that differs decides the result. For example, with this = (1, 5, 0, 0) and obj =
    /// (1, 2, 9, 9), agi ties at 1 and agj gives 5 &gt; 2, so the result is 1 and agk and agl are
    /// never read. The Unit parameter is not used.
    /// </summary>
    internal static int CompareWithComparer(Da.TargetFinishStats @this, Da.TargetFinishStats obj, Microsoft.FSharp.Core.Unit unitVar0)
    {
        // An early return on the first non-zero result means later fields only break ties.
        // Reordering these blocks changes the sort order.
        int result = CompareValues(@this.agi, obj.agi);
        if (result != 0)
        {
         return result; 
        }

        result = CompareValues(@this.agj, obj.agj);
        if (result != 0)
        {
         return result; 
        }

        result = CompareValues(@this.agk, obj.agk);
        if (result != 0)
        {
         return result; 
        }

        // Reached only when agi, agj and agk are all equal, so agl settles the order. If all four
        // are equal the result is 0.
        return CompareValues(@this.agl, obj.agl);
    }

       /// <summary>
       /// Uses the same field order and the same CompareValues steps as CompareWithComparer, so
       /// both return the same value for any pair. If the order changes in one of them but not the
       /// other, they will no longer agree. The Unit argument is ignored here too.
       /// </summary>
       internal static int Compare(Da.TargetFinishStats @this, Da.TargetFinishStats objTemp, Microsoft.FSharp.Core.Unit unitVar0)
    {
        int result = CompareValues(@this.agi, objTemp.agi);
        if (result != 0)
        {
         return result; 
        }

        result = CompareValues(@this.agj, objTemp.agj);
        if (result != 0)
        {
         return result; 
        }

        result = CompareValues(@this.agk, objTemp.agk);
        if (result != 0)
        {
         return result; 
        }

        return CompareValues(@this.agl, objTemp.agl);
    }

    /// <summary>
    /// Runs once, before the first access to any static member, and is the only place the static
    /// readonly fields can be assigned. Within each group, the Text array must be created and
    /// filled before the description is built from it. Otherwise the description would receive
    /// null, or an array whose element is still null.
    /// </summary>
    static TimelineEntries()
    {
         // The four arguments are the int extremes in turn: MaxValue, MinValue, MaxValue,
         // MinValue. Because the field is static and readonly, every user of the empty partition
         // reads this same value.
         EmptyEventPartition = new SimulationEventPartition(int.MaxValue, int.MinValue, int.MaxValue, int.MinValue);
         // The false flag matches every title fragment below, and the emphasis is a freshly
         // constructed TextFragmentEmphasis rather than Strong.
         Separator = new TextFragment(" - ", false, new TextFragmentEmphasis());
         // Every title array has length 1, so index 0 is its only slot. Code that walks these
         // arrays sees exactly one fragment per title.
         StructureEditedText = new TextFragment[1];
         // Every title fragment is built the same way: its text, false, and
         // TextFragmentEmphasis.Strong. Only the text differs between event kinds.
         StructureEditedText[0] = new TextFragment("Structure Edited", false, TextFragmentEmphasis.Strong);      
         // The description gets the same Text array in both arguments, and every pair below
         // follows this pattern. Each event kind has its own Text array, and no two
         // descriptions share one.
         StructureEdited = new TimelineNodeDescription(StructureEditedText, StructureEditedText);
         // The plural form comes straight after its singular form and differs only in its text.
         // Each of the 13 pairs below follows this three-line order: create the array, fill slot
         // 0, build the description.
         StructuresEditedText = new TextFragment[1];
         StructuresEditedText[0] = new TextFragment("Structures Edited", false, TextFragmentEmphasis.Strong);       
         StructuresEdited = new TimelineNodeDescription(StructuresEditedText, StructuresEditedText);
         StructureInvertedText = new TextFragment[1];
         StructureInvertedText[0] = new TextFragment("Structure Inverted", false, TextFragmentEmphasis.Strong);       
         StructureInverted = new TimelineNodeDescription(StructureInvertedText, StructureInvertedText);
         StructuresInvertedText = new TextFragment[1];
         StructuresInvertedText[0] = new TextFragment("Structures Inverted", false, TextFragmentEmphasis.Strong);       
         StructuresInverted = new TimelineNodeDescription(StructuresInvertedText, StructuresInvertedText);
         CalendarEditedText = new TextFragment[1];
         CalendarEditedText[0] = new TextFragment("Calendar Edited", false, TextFragmentEmphasis.Strong);      
         CalendarEdited = new TimelineNodeDescription(CalendarEditedText, CalendarEditedText);
         CalendarsEditedText = new TextFragment[1];
         CalendarsEditedText[0] = new TextFragment("Calendars Edited", false, TextFragmentEmphasis.Strong);      
         CalendarsEdited = new TimelineNodeDescription(CalendarsEditedText, CalendarsEditedText);
         CalendarReassignedText = new TextFragment[1];
         CalendarReassignedText[0] = new TextFragment("Calendar Reassigned", false, TextFragmentEmphasis.Strong); 
         CalendarReassigned = new TimelineNodeDescription(CalendarReassignedText, CalendarReassignedText);
         CalendarsReassignedText = new TextFragment[1];
         CalendarsReassignedText[0] = new TextFragment("Calendars Reassigned", false, TextFragmentEmphasis.Strong);
         CalendarsReassigned = new TimelineNodeDescription(CalendarsReassignedText, CalendarsReassignedText);
         ActivityTypeEditedText = new TextFragment[1];
         ActivityTypeEditedText[0] = new TextFragment("Activity Type Edited", false, TextFragmentEmphasis.Strong);
         ActivityTypeEdited = new TimelineNodeDescription(ActivityTypeEditedText, ActivityTypeEditedText);
         ActivityTypesEditedText = new TextFragment[1];
         ActivityTypesEditedText[0] = new TextFragment("Activity Types Edited", false, TextFragmentEmphasis.Strong);
         ActivityTypesEdited = new TimelineNodeDescription(ActivityTypesEditedText, ActivityTypesEditedText);
         ConstraintEditedText = new TextFragment[1];
         ConstraintEditedText[0] = new TextFragment("Constraint Edited", false, TextFragmentEmphasis.Strong);  
         ConstraintEdited = new TimelineNodeDescription(ConstraintEditedText, ConstraintEditedText);
         ConstraintsEditedText = new TextFragment[1];
         ConstraintsEditedText[0] = new TextFragment("Constraints Edited", false, TextFragmentEmphasis.Strong);  
         ConstraintsEdited = new TimelineNodeDescription(ConstraintsEditedText, ConstraintsEditedText);
         // The actual start and actual finish groups use the same construction as the edit groups.
         // Only the title text marks them as corruption events.
         ActualStartCorruptedText = new TextFragment[1];          
         ActualStartCorruptedText[0] = new TextFragment("Actual Start Corrupted", false, TextFragmentEmphasis.Strong);
         ActualStartCorrupted = new TimelineNodeDescription(ActualStartCorruptedText, ActualStartCorruptedText);
         ActualStartsCorruptedText = new TextFragment[1];
         ActualStartsCorruptedText[0] = new TextFragment("Actual Starts Corrupted", false, TextFragmentEmphasis.Strong);
         ActualStartsCorrupted = new TimelineNodeDescription(ActualStartsCorruptedText, ActualStartsCorruptedText);         
         ActualFinishCorruptedText = new TextFragment[1];
         ActualFinishCorruptedText[0] = new TextFragment("Actual Finish Corrupted", false, TextFragmentEmphasis.Strong);
         ActualFinishCorrupted = new TimelineNodeDescription(ActualFinishCorruptedText, ActualFinishCorruptedText);
         ActualFinishesCorruptedText = new TextFragment[1];
         ActualFinishesCorruptedText[0] = new TextFragment("Actual Finishes Corrupted", false, TextFragmentEmphasis.Strong);
         ActualFinishesCorrupted = new TimelineNodeDescription(ActualFinishesCorruptedText, ActualFinishesCorruptedText);
         DurationForecastUpdatedText = new TextFragment[1];
         DurationForecastUpdatedText[0] = new TextFragment("Duration Forecast Updated", false, TextFragmentEmphasis.Strong);
         DurationForecastUpdated = new TimelineNodeDescription(DurationForecastUpdatedText, DurationForecastUpdatedText);
         DurationForecastsUpdatedText = new TextFragment[1];
         DurationForecastsUpdatedText[0] = new TextFragment("Duration Forecasts Updated", false, TextFragmentEmphasis.Strong);
         DurationForecastsUpdated = new TimelineNodeDescription(DurationForecastsUpdatedText, DurationForecastsUpdatedText);
         WbsNodeReassignedText = new TextFragment[1];
         WbsNodeReassignedText[0] = new TextFragment("WBS Node Reassigned", false, TextFragmentEmphasis.Strong); 
         WbsNodeReassigned = new TimelineNodeDescription(WbsNodeReassignedText, WbsNodeReassignedText);       
         WbsNodesReassignedText = new TextFragment[1];
         WbsNodesReassignedText[0] = new TextFragment("WBS Nodes Reassigned", false, TextFragmentEmphasis.Strong); 
         WbsNodesReassigned = new TimelineNodeDescription(WbsNodesReassignedText, WbsNodesReassignedText);        
         ActivityNameEditedText = new TextFragment[1];
         ActivityNameEditedText[0] = new TextFragment("Activity Name Edited", false, TextFragmentEmphasis.Strong);	
         ActivityNameEdited = new TimelineNodeDescription(ActivityNameEditedText, ActivityNameEditedText);
         ActivityNamesEditedText = new TextFragment[1];
         ActivityNamesEditedText[0] = new TextFragment("Activity Names Edited", false, TextFragmentEmphasis.Strong);
         ActivityNamesEdited = new TimelineNodeDescription(ActivityNamesEditedText, ActivityNamesEditedText);
         LagEditedText = new TextFragment[1];
         LagEditedText[0] = new TextFragment("Lag Edited", false, TextFragmentEmphasis.Strong);
         LagEdited = new TimelineNodeDescription(LagEditedText, LagEditedText);
         LagsEditedText = new TextFragment[1];
         LagsEditedText[0] = new TextFragment("Lags Edited", false, TextFragmentEmphasis.Strong);
         LagsEdited = new TimelineNodeDescription(LagsEditedText, LagsEditedText);
         WbsNodeNameEditedText = new TextFragment[1];
         WbsNodeNameEditedText[0] = new TextFragment("WBS Node Name Edited", false, TextFragmentEmphasis.Strong);
         WbsNodeNameEdited = new TimelineNodeDescription(WbsNodeNameEditedText, WbsNodeNameEditedText);
         WbsNodeNamesEditedText = new TextFragment[1];
         WbsNodeNamesEditedText[0] = new TextFragment("WBS Node Names Edited", false, TextFragmentEmphasis.Strong);
         WbsNodeNamesEdited = new TimelineNodeDescription(WbsNodeNamesEditedText, WbsNodeNamesEditedText);
         // Both lists are created last and start empty. They are filled only by code elsewhere,
         // and whatever is added stays for the life of the process unless removed.
         TimelineNodes = new List<Da.TimelineNode>();
         ListBoxItems = new List<Controls.SuperListBoxItem>();
    }
}
}
