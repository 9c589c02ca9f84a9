/*
 * Builds lazily enumerated sequences of text fragments that describe a date or a date range in
 * words. Each fragment pairs its text with an emphasis level. Most methods take the full date-time
 * wording from Helpers.getNiceDateTimeFragments and add fixed connector text around it. A last
 * helper tests whether a node's range covers an instant.
 */
using Da.Shared;
using System;
using System.Collections.Generic;
namespace Da
{
    public static partial class TimelineModule
    {
        private static IEnumerable<TextFragment> throughEndOfWeek(TextFragment[] frags) {
            foreach (var frag in frags)
                yield return frag;
            // A plain space followed by a six-per-em space (U+2006) separates this suffix from the
            // caller's last fragment.
            yield return new TextFragment(" \u2006through end of week", false, TextFragmentEmphasis.Normal);
        }
        private static IEnumerable<TextFragment> rangeToNiceString(DateTime startDt, DateTime finishDt) {
            // The weekday is weak and the numeric date is strong, so "Tue, 3/5 " shows the date
            // itself most prominently.
            yield return new TextFragment(startDt.ToString("ddd, "), false, TextFragmentEmphasis.Weak);
            yield return new TextFragment(startDt.ToString("M/d "), false, TextFragmentEmphasis.Strong);
            yield return new TextFragment("until ", false, TextFragmentEmphasis.Normal);
            foreach (var frag in Helpers.getNiceDateTimeFragments(finishDt))
                yield return frag;
        }
        private static IEnumerable<TextFragment> throughEndOfDay(DateTime startDt) {
            foreach (var frag in Helpers.getNiceDateTimeFragments(startDt))
                yield return frag;
            yield return new TextFragment(" through end of day", false, TextFragmentEmphasis.Normal);
        }
        private static IEnumerable<TextFragment> throughPreviousDay(DateTime startDt, DateTime prevDay) {
            foreach (var frag in Helpers.getNiceDateTimeFragments(startDt))
                yield return frag;
            yield return new TextFragment(" through ", false, TextFragmentEmphasis.Normal);
            // The previous day appears only as a weekday and date, with no time part.
            yield return new TextFragment(prevDay.ToString("ddd, "), false, TextFragmentEmphasis.Weak);
            yield return new TextFragment(prevDay.ToString("M/d"), false, TextFragmentEmphasis.Strong);
        }
        private static IEnumerable<TextFragment> startUntilFinish(DateTime startDt, DateTime finishDt) {
            foreach (var frag in Helpers.getNiceDateTimeFragments(startDt))
                yield return frag;
            yield return new TextFragment(" until ", false, TextFragmentEmphasis.Normal);
            foreach (var frag in Helpers.getNiceDateTimeFragments(finishDt))
                yield return frag;
        }
        private static bool isActiveAt(TimelineNode node, int instant) {
            // Both bounds are inclusive, so with agc 10 and agd 20, instants 10 and 20 are active
            // but 21 is not. If agc is greater than agd, no instant matches.
            return node.agr.agc <= instant && instant <= node.agr.agd;
        }
    }
}
