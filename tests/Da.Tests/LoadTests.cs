/*
 * Tests that XER snapshots load into a dataset sorted by data date, with activities,
 * relationships, constraints and calendars read as the files hold them, and that broken, foreign,
 * too few or clashing snapshots are reported. Then they check a processed calendar's arithmetic,
 * which maps instants to cumulative working minutes and back. ParseWithConstraint rewrites a
 * temporary copy of update1 so that one constraint can be varied per case. The shared Standard
 * calendar is built once from the second schedule of the default load, and all working-time tests
 * measure from its base date.
 */
using System;
using System.IO;
using System.Linq;
using Calendars;
using Microsoft.FSharp.Core;
using Primavera;

namespace Da.Tests
{
    /// <summary>Loading the XER snapshots, and the calendars' working-time arithmetic.</summary>
    public class LoadTests
    {
        /// <summary>
        /// Invariant culture keeps the "yyyy-MM-dd HH:mm" literals parsing the same on any machine
        /// locale.
        /// </summary>
        private static DateTime At(string text) => DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Single throws if the code is missing or repeated, so each lookup also asserts that the
        /// code is unique in the snapshot.
        /// </summary>
        private static Activity Act(Schedule schedule, string code) => schedule.Activities.Single(act => act.Code == code);

        [Fact]
        public void TheThreeUpdatesLoadInDataDateOrder()
        {
            // Handed in out of order: the dataset sorts them by data date.
            var dataset = TestData.Load("update3.xer", "update1.xer", "update2.xer").ResultValue;
            // The files are passed as update3, update1, update2, so index 0 holds only because the
            // dataset reorders them.
            Schedule[] schedules = dataset.schedules.rawArrayUnsafe;

            Assert.Equal(new[] { At("2025-01-06 08:00"), At("2025-01-20 08:00"), At("2025-02-03 08:00") }, schedules.Select(s => s.DataDate));
            // Project infos stay aligned with the schedules, index for index, after the sort.
            Assert.Equal(schedules.Select(s => s.Project), dataset.projectInfos.rawArrayUnsafe);
            // The base date is the earliest data date, which is update1's.
            Assert.Equal(At("2025-01-06 08:00"), dataset.baseDate);
            // Each count is per snapshot in data-date order, so update2 is the one with the extra
            // activity.
            Assert.Equal(new[] { 8, 9, 8 }, schedules.Select(s => s.Activities.Length));
            Assert.Equal(new[] { 8, 9, 8 }, schedules.Select(s => s.Relationships.Length));
            Assert.All(schedules, s => Assert.Equal(new[] { "10", "11", "12", "13" }, s.WbsNodes.Select(n => n.Id)));
            // The WBS ids stay stable across updates while the name under code CLO changes in the
            // third.
            Assert.Equal(new[] { "Closeout", "Closeout", "Handover" }, schedules.Select(s => s.WbsNodes.Single(n => n.Code == "CLO").Name));
            Assert.True(schedules[0].WbsNodes[0].ParentId.IsNone);
            Assert.Equal("10", schedules[0].WbsNodes[3].ParentId.Value);

            Schedule first = schedules[0], second = schedules[1], third = schedules[2];
            // Types, calendars and remaining durations in working minutes.
            Assert.Equal(ActivityType.StartMilestone, Act(first, "A1000").Type);
            Assert.Equal(ActivityType.FinishMilestone, Act(first, "A1070").Type);
            Assert.Equal(ActivityType.ResourceDependent, Act(third, "A1060").Type);
            Assert.Equal("2", Act(first, "A1020").CalendarId);
            // Durations are held in working minutes: 48 h gives 2880.
            Assert.Equal(48 * 60, Act(first, "A1020").RemainingDuration);
            Assert.Equal(96 * 60, Act(second, "A1040").RemainingDuration);
            Assert.Equal("Final Inspection", Act(second, "A1060").Name);
            // In the third update A1050 sits in WBS 13 on calendar 2, the seven-day calendar.
            Assert.Equal(("13", "2"), (Act(third, "A1050").WbsId, Act(third, "A1050").CalendarId));

            // Progress: actual dates as the files hold them.
            Assert.True(Act(first, "A1010").ActualStart.IsNone);
            Assert.Equal(At("2025-01-06 08:00"), Act(second, "A1010").ActualStart.Value);
            Assert.Equal(At("2025-01-10 17:00"), Act(second, "A1010").ActualFinish.Value);
            Assert.Equal(At("2025-01-13 08:00"), Act(second, "A1020").ActualStart.Value);
            Assert.True(Act(second, "A1020").ActualFinish.IsNone);
            // The in-progress A1020 keeps 16 h (960 minutes) of the 48 h it started with.
            Assert.Equal(16 * 60, Act(second, "A1020").RemainingDuration);
            Assert.Equal(At("2025-01-15 16:00"), Act(third, "A1020").ActualFinish.Value);

            // The one constraint, moved in the third update.
            Assert.Equal(ActivityConstraint.AsSoonAsPossible, Act(first, "A1040").Constraint);
            // An early-date constraint pairs its start-on-or-after date with an optional late-date
            // part, empty here; the third update moves the date one week later.
            Assert.Equal(new ActivityConstraint.EarlyDate((new EarlyDateConstraint.StartOnOrAfter(At("2025-02-17 08:00")), FSharpValueOption<LateDateConstraint>.ValueNone)),
                Act(first, "A1050").Constraint);
            Assert.Equal(new ActivityConstraint.EarlyDate((new EarlyDateConstraint.StartOnOrAfter(At("2025-02-24 08:00")), FSharpValueOption<LateDateConstraint>.ValueNone)),
                Act(third, "A1050").Constraint);

            // Relationships: predecessor, successor, type and lag in working minutes.
            string Rel(Relationship r) => $"{r.PredecessorId}>{r.SuccessorId} {r.Type} {r.Lag}";
            // Lags are in working minutes: 480 is 8 h, 2400 is 40 h, 960 is 16 h.
            Assert.Equal(new[] { "1001>1002 FinishToStart 0", "1002>1003 FinishToStart 0", "1003>1004 FinishToStart 480", "1002>1004 FinishToStart 0",
                                 "1004>1005 StartToStart 2400", "1005>1006 FinishToFinish 960", "1006>1007 FinishToStart 0", "1007>1008 FinishToStart 0" },
                first.Relationships.Select(Rel));
            Assert.Contains("1003>1004 FinishToStart 960", second.Relationships.Select(Rel));
            Assert.Contains("1004>1009 FinishToStart 0", second.Relationships.Select(Rel));
            // In update2 the FS lag on 1003>1004 doubles to 960, a 1004>1009 link appears and
            // 1002>1004 is gone.
            Assert.DoesNotContain("1002>1004 FinishToStart 0", second.Relationships.Select(Rel));
            Assert.Contains("1005>1007 FinishToStart 0", third.Relationships.Select(Rel));

            // Calendars: the week (Sunday first) with its work periods, and the exception days.
            Calendar standard = first.Calendars.Single(c => c.Id == "1"), sevenDay = first.Calendars.Single(c => c.Id == "2");
            Assert.Equal(("Standard 5 Day", 8.0), (standard.Name, standard.HoursPerDay));
            // Week is indexed Sunday first, so indices 0 and 6 (Sunday, Saturday) have no work
            // periods.
            Assert.Equal(new[] { 0, 2, 2, 2, 2, 2, 0 }, standard.Week.Select(day => day.Length));
            Assert.Equal(new[] { (8.0, 12.0), (13.0, 17.0) }, standard.Week[1].Select(p => (p.Start.TotalHours, p.Finish.TotalHours)));
            Assert.Equal(new[] { (8.0, 16.0) }, sevenDay.Week[0].Select(p => (p.Start.TotalHours, p.Finish.TotalHours)));
            Assert.Empty(sevenDay.Exceptions);
            // Exception keys are midnights, and an empty period array marks a whole day without
            // work.
            Assert.Equal(new[] { At("2025-01-20 00:00") }, standard.Exceptions.Keys);
            Assert.Empty(standard.Exceptions[At("2025-01-20 00:00")]);
            // Update2 adds a second day off, 27 January, to the Standard calendar.
            Assert.Equal(new[] { At("2025-01-20 00:00"), At("2025-01-27 00:00") }, second.Calendars.Single(c => c.Id == "1").Exceptions.Keys.OrderBy(d => d));
        }

        /// <summary>Parses update1 with other constraint fields for A1050 (line 22).</summary>
        private static FSharpResult<Schedule, XerParser.ParseScheduleError> ParseWithConstraint(bool strict, string type, string type2)
        {
            string path = Path.Combine(Path.GetTempPath(), $"load-{Guid.NewGuid():N}.xer");
            // The replacement rewrites the tab-separated fields type, date, second type and second
            // date; when type2 is empty the second date stays empty too.
            File.WriteAllText(path, File.ReadAllText(TestData.PathOf("update1.xer"))
                .Replace("CS_MSOA\t2025-02-17 08:00\t\t", $"{type}\t2025-02-17 08:00\t{type2}\t{(type2 == "" ? "" : "2025-03-07 17:00")}"));
            try
            {
                // Single asserts that the rewritten file still holds exactly one project.
                var info = XerParser.readProjectInfos(path).ResultValue.Single();
                return XerParser.parseSchedule(new XerParser.Options(strict, XerParser.CalendarMode.FullCalendarData), info);
            }
            finally
            {
                // The temporary file is deleted even when parsing throws.
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData("CS_MSO", "", "1")]
        [InlineData("CS_MEO", "", "2")]
        [InlineData("CS_MANDSTART", "", "3")]
        [InlineData("CS_MANDFIN", "", "4")]
        [InlineData("CS_ALAP", "", "7")]
        [InlineData("CS_MEOA", "", "5 FinishOnOrAfter -")]
        [InlineData("CS_MSOB", "", "6 StartOnOrBefore -")]
        [InlineData("CS_MSOA", "CS_MEOB", "5 StartOnOrAfter FinishOnOrBefore")]
        [InlineData("CS_MEOB", "CS_MSOA", "6 FinishOnOrBefore StartOnOrAfter")]
        [InlineData("CS_SOMETHING", "", "0")]
        public void ConstraintTypesMapToTheirCases(string type, string type2, string expected)
        {
            ActivityConstraint constraint = Act(ParseWithConstraint(false, type, type2).ResultValue, "A1050").Constraint;
            // The description is 5 or 6 for EarlyDate or LateDate, followed by the case names of
            // both parts ("-" when the second is absent), or the bare tag number for the other
            // cases.
            string described = constraint switch
            {
                ActivityConstraint.EarlyDate e => $"5 {e.Item.Item1.GetType().Name} {(e.Item.Item2.IsSome ? e.Item.Item2.Value.GetType().Name : "-")}",
                ActivityConstraint.LateDate l => $"6 {l.Item.Item1.GetType().Name} {(l.Item.Item2.IsSome ? l.Item.Item2.Value.GetType().Name : "-")}",
                _ => constraint.Tag.ToString(),
            };
            // With lenient parsing an unknown type such as CS_SOMETHING falls back to tag 0
            // instead of failing.
            Assert.Equal(expected, described);
        }

        [Fact]
        public void StrictParsingRefusesAnUnknownConstraintType()
        {
            // Strict parsing turns the same unknown type into an error that carries the row number
            // and the offending text.
            Assert.Equal(new XerParser.ParseScheduleError(22, "unknown cstr_type CS_SOMETHING"), ParseWithConstraint(true, "CS_SOMETHING", "").ErrorValue);
        }

        [Fact]
        public void FailedSnapshotsAreNamedWithTheirFailure()
        {
            // broken.xer lost the field names of its TASK table; external.xer relates to another project.
            var failure = TestData.Load("external.xer", "update2.xer", "broken.xer").ErrorValue;

            var problems = failure.problemsByProject;
            // broken.xer comes first although it was passed last, and update2, which loaded, has
            // no entry.
            Assert.Equal(new[] { TestData.PathOf("broken.xer"), TestData.PathOf("external.xer") }, problems.Select(p => p.Item1.projectInfo.filePath));
            Assert.Equal(new XerParser.ParseScheduleError(16, "row of table TASK before its field names"),
                ((DelayCalculation.LoadFailure.ParseError)problems[0].Item2).Item);
            // external.xer is refused for unsupported features, with a count of one in the first
            // field of the statistics.
            Assert.Equal(new XerParser.AdvancedScheduleFeatureStats(1, 0, 0),
                ((DelayCalculation.LoadFailure.UsesUnsupportedFeatures)problems[1].Item2).Item);
        }

        [Theory]
        [InlineData("no enough project infos to analyze", new[] { "update1.xer" })]
        [InlineData("duplicate data dates", new[] { "update1.xer", "update2.xer", "broken.xer" })]
        public void TooFewSnapshotsOrARepeatedDataDateThrow(string message, string[] files)
        {
            var snapshots = TestData.Snapshots(files);
            // loadDataset signals these cases by throwing a plain Exception, so the message text
            // is the only thing that tells them apart.
            Assert.Equal(message, Assert.Throws<Exception>(() => DelayCalculation.loadDataset(snapshots)).Message);
        }

        // The Standard 5 Day calendar of update2 (Monday to Friday 08-12 and 13-17, Mondays 20 and
        // 27 January off) from the base date Monday 6 January 2025 08:00.
        private static readonly DateTime BaseDate = At("2025-01-06 08:00");
        /// <summary>
        /// After the horizon given here every minute counts as working time, which
        /// BeyondTheHorizonEveryMinuteWorks relies on.
        /// </summary>
        private static readonly ProcessedCalendar Standard = ProcessedCalendar.create(
            TestData.Load().ResultValue.schedules.rawArrayUnsafe[1].Calendars.Single(c => c.Id == "1"), BaseDate, At("2025-02-10 00:00"));

        /// <summary>
        /// Minute offset from the base date: 2025-01-07 08:00 gives 1440, and instants before the
        /// base date give negative values.
        /// </summary>
        private static int Minute(string at) => (int)(At(at) - BaseDate).TotalMinutes;

        [Theory]
        // Friday afternoon to Tuesday noon: Friday 4 h, the weekend and Monday 20 off, Tuesday 4 h.
        [InlineData("2025-01-17 13:00", "2025-01-21 12:00", 480)]
        [InlineData("2025-01-17 17:00", "2025-01-21 08:00", 0)]
        // The first week: five days of 8 h; the lunch hour does not count.
        [InlineData("2025-01-06 08:00", "2025-01-13 08:00", 2400)]
        [InlineData("2025-01-06 11:00", "2025-01-06 14:00", 120)]
        public void WorkingMinutesBetweenTwoInstants(string from, string to, int working)
        {
            // Example: Friday 13:00 to 17:00 is 240 minutes, Monday 20 is off, and Tuesday 08:00
            // to 12:00 adds 240, for 480.
            Assert.Equal(working, SchedulingEngine.getWorkingMinutesBetweenUnsafe(Minute(from), Minute(to), Standard));
        }

        [Theory]
        // Work finishes at the end of a work period, and starts at the start of one.
        [InlineData("2025-01-17 13:00", 240, "2025-01-17 17:00", "2025-01-21 08:00")]
        [InlineData("2025-01-17 13:00", 300, "2025-01-21 09:00", "2025-01-21 09:00")]
        [InlineData("2025-01-18 10:00", 60, "2025-01-21 09:00", "2025-01-21 09:00")]
        [InlineData("2025-01-17 12:30", 0, "2025-01-17 12:00", "2025-01-17 13:00")]
        [InlineData("2025-01-21 08:00", -60, "2025-01-17 16:00", "2025-01-17 16:00")]
        [InlineData("2025-01-21 12:00", -240, "2025-01-17 17:00", "2025-01-21 08:00")]
        [InlineData("2025-01-24 17:00", 480, "2025-01-28 17:00", "2025-01-29 08:00")]
        public void WorkingMinutesFromAnInstantSkipWeekendsAndExceptionDays(string from, int working, string finish, string start)
        {
            // ToWorkingTime gives the cumulative working minutes at an instant. Adding the
            // duration and mapping back gives two answers at a boundary: FinishInstant takes the
            // end of a period, StartInstant the start of the next. From Friday 13:00 plus 240 that
            // is Friday 17:00 against Tuesday 08:00.
            long workingTime = Standard.ToWorkingTime(Minute(from)) + working;
            Assert.Equal((Minute(finish), Minute(start)), (Standard.FinishInstant(workingTime), Standard.StartInstant(workingTime)));
        }

        [Fact]
        public void BeyondTheHorizonEveryMinuteWorks()
        {
            // The tables end after whole days, on 10 February 08:00: five weeks of 40 h, less the two Mondays off.
            int horizon = Minute("2025-02-10 08:00");
            // 5 × 40 h is 200 h, less 16 h for the two Mondays off, gives 184 h, or 11040 minutes.
            int total = (5 * 40 - 16) * 60;
            Assert.Equal(total, Standard.ToWorkingTime(horizon));
            // Beyond it the lunch hour works too: 08:00 to 13:00 is 300 minutes, not 240.
            Assert.Equal(total + 300, Standard.ToWorkingTime(horizon + 300));
            // FinishInstant stays the inverse of ToWorkingTime past the horizon.
            Assert.Equal(horizon + 300, Standard.FinishInstant(total + 300));
            // Before the base date minutes map one to one, so -30 stays -30.
            Assert.Equal(-30, Standard.ToWorkingTime(-30));
        }
    }
}
