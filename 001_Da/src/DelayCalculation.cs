/*
 * Turns a set of schedule snapshots into shared-id data, then into diffs between neighbouring
 * snapshots and customised diffs. loadDataset checks the snapshots, sorts them by data date and
 * parses them in parallel. unifyDataset takes a LoadedDataset and gives every activity,
 * relationship, calendar and WBS node one id across all snapshots, then fills per-snapshot arrays
 * indexed by those ids. diffDataset compares each consecutive pair through diffSnapshots, and
 * analyzeStructures and customizeDataset build structure analysis, synthetic event forests and
 * slotted diffs on top of that. Times are held as whole minutes after the base date, and
 * int.MaxValue means no actual date. The other helpers build event groups, find common WBS
 * ancestors, look up processed calendars and overlay facet changes on per-snapshot buffers.
 */
using FSharp.Collections.ParallelSeq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Primavera;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using Da.Trees;
using Types;
using UtilFs;
using UtilFs.Collections;
using ut = Da.DelayCalculation.ScheduleWithSnapshots;

namespace Da
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class DelayCalculation
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::System.Collections.Generic.IReadOnlyCollection<int> emptyReadOnlyColl
        {
            get
            {
                return StartupCode.DelayCalculationValues.emptyIndexCollection;
            }
        }

        /// <summary>
        /// Packs a constraint into one int: whole minutes from baseDate shifted left three bits,
        /// plus a code from 1 to 4 in the low three bits. For example, a StartOn 90 minutes after
        /// baseDate gives (90 &lt;&lt; 3) + 3 = 723, and a MandatoryFinish exactly at baseDate
        /// gives 2. Early-date and late-date constraints take their code from the early part: 4 for
        /// FinishOnOrAfter and 3 otherwise. Case 7 yields a bare 5. A late date with no early part,
        /// like any unlisted tag, yields 0. The minutes are cut to int before the shift, so they
        /// survive only while they fit in 29 signed bits.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
            1,
            1
        })]
        public static int mapActivityConstraint(DateTime baseDate, ActivityConstraint activityConstraint)
        {
            switch (activityConstraint.Tag)
            {
                case 1:
                {
                    DateTime startOn = ((ActivityConstraint.StartOn)activityConstraint).Item;
                    TimeSpan value = startOn - baseDate;
                    return ((int)value.TotalMinutes << 3) + 3;
                }
                case 2:
                {
                    DateTime finishOn = ((ActivityConstraint.FinishOn)activityConstraint).Item;
                    TimeSpan value2 = finishOn - baseDate;
                    return ((int)value2.TotalMinutes << 3) + 4;
                }
                case 3:
                {
                    DateTime mandatoryStart = ((ActivityConstraint.MandatoryStart)activityConstraint).Item;
                    TimeSpan value3 = mandatoryStart - baseDate;
                    return ((int)value3.TotalMinutes << 3) + 1;
                }
                case 4:
                {
                    DateTime mandatoryFinish = ((ActivityConstraint.MandatoryFinish)activityConstraint).Item;
                    TimeSpan value4 = mandatoryFinish - baseDate;
                    return ((int)value4.TotalMinutes << 3) + 2;
                }
                case 5:
                {
                    ActivityConstraint.EarlyDate earlyDate = (ActivityConstraint.EarlyDate)activityConstraint;
                    ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> item = earlyDate.Item;
                    EarlyDateConstraint item2 = item.Item1;
                    // Only FinishOnOrAfter is tested. Any other early part is cast to
                    // StartOnOrAfter, and the optional late part in Item2 plays no role in the
                    // result.
                    if (item2 is EarlyDateConstraint.FinishOnOrAfter)
                    {
                        item = earlyDate.Item;
                        EarlyDateConstraint item3 = item.Item1;
                        DateTime finishOnOrAfter = ((EarlyDateConstraint.FinishOnOrAfter)item3).Item;
                        TimeSpan value5 = finishOnOrAfter - baseDate;
                        return ((int)value5.TotalMinutes << 3) + 4;
                    }
                    item = earlyDate.Item;
                    EarlyDateConstraint item4 = item.Item1;
                    DateTime startOnOrAfter = ((EarlyDateConstraint.StartOnOrAfter)item4).Item;
                    TimeSpan value6 = startOnOrAfter - baseDate;
                    return ((int)value6.TotalMinutes << 3) + 3;
                }
                case 6:
                {
                    ActivityConstraint.LateDate lateDate = (ActivityConstraint.LateDate)activityConstraint;
                    ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> item5 = lateDate.Item;
                    FSharpValueOption<EarlyDateConstraint> item6 = item5.Item2;
                    // Tag 1 is ValueSome, so only then is there an early date to encode. The late
                    // date itself is never encoded, which makes a late-only constraint fall to 0.
                    if (item6.Tag == 1)
                    {
                        EarlyDateConstraint value7 = item6.Value;
                        if (value7 is EarlyDateConstraint.FinishOnOrAfter)
                        {
                            DateTime finishOnOrAfter = ((EarlyDateConstraint.FinishOnOrAfter)value7).Item;
                            TimeSpan value8 = finishOnOrAfter - baseDate;
                            return ((int)value8.TotalMinutes << 3) + 4;
                        }
                        DateTime startOnOrAfter = ((EarlyDateConstraint.StartOnOrAfter)value7).Item;
                        TimeSpan value9 = startOnOrAfter - baseDate;
                        return ((int)value9.TotalMinutes << 3) + 3;
                    }
                    return 0;
                }
                // This case carries no date, so only the code 5 is returned, with zero in the
                // minutes part.
                case 7:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gives the actual start and finish as minutes after baseDate, using int.MaxValue
        /// (2147483647) for a date that is not set. A start with no finish gives (start,
        /// int.MaxValue), and neither date gives both as int.MaxValue. A finish without a start
        /// throws, so any activity passed in must have a start if it has a finish. Example: a start
        /// 2 hours and a finish 1 day after baseDate give (120, 1440). The int cast truncates
        /// partial minutes toward zero.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
            1,
            1
        })]
        public static ValueTuple<int, int> bbi(DateTime baseDate, Primavera.Activity activity)
        {
            FSharpValueOption<DateTime> actualStart = activity.ActualStart;
            FSharpValueOption<DateTime> actualFinish = activity.ActualFinish;
            bool isNone = actualStart.Tag == 0;
            if (isNone)
            {
                bool isNone2 = actualFinish.Tag == 0;
                if (isNone2)
                {
                    return new ValueTuple<int, int>(2147483647, 2147483647);
                }
                throw new Exception("impossible");
            }
            else
            {
                bool isNone3 = actualFinish.Tag == 0;
                if (isNone3)
                {
                    DateTime value = actualStart.Value;
                    TimeSpan value2 = value - baseDate;
                    return new ValueTuple<int, int>((int)value2.TotalMinutes, 2147483647);
                }

                DateTime value3 = actualStart.Value;
                DateTime value4 = actualFinish.Value;
                TimeSpan value5 = value3 - baseDate;
                TimeSpan value6 = value4 - baseDate;
                return new ValueTuple<int, int>((int)value5.TotalMinutes, (int)value6.TotalMinutes);
            }
        }

        /// <summary>
        /// Needs at least two snapshots with distinct data dates, and throws before any parsing
        /// otherwise. Bad input therefore throws, while parse failures come back as an Error value.
        /// The snapshots are sorted by data date and parsed in parallel with their order kept. If
        /// every parse succeeds, the result comes from bbj. Otherwise the Error lists each failed
        /// snapshot with its failure, and the schedules that did parse are not used.
        /// </summary>
        public static global::Microsoft.FSharp.Core.FSharpResult<LoadedDataset, LoadFailureInfo> loadDataset(SnapshotToLoad[] snapshots)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            bool flag = snapshots.Length < 2;
            if (flag)
            {
                throw new Exception("no enough project infos to analyze");
            }
            else
            {
                // DistinctBy keys on the data date, so a shorter result means two snapshots share
                // a date. For example, three snapshots with two equal dates leave 2 < 3.
                bool flag2 = ArrayModule.DistinctBy<SnapshotToLoad, DateTime>(SnapshotDataDate.Instance, snapshots).Length < snapshots.Length;
                if (flag2)
                {
                    throw new Exception("duplicate data dates");
                }
                else
                {
                    XerParser.Options options = new XerParser.Options(false, XerParser.CalendarMode.FullCalendarData);
                    SnapshotToLoad[] sortedSnapshots = SeqModule.ToArray<SnapshotToLoad>(SeqModule.SortBy<SnapshotToLoad, DateTime>(SnapshotDataDate.Instance, snapshots));
                    FSharpResult<global::Primavera.Schedule, LoadFailure>[] rawResults2;
                    // PSeqModule.ordered makes the parallel map keep input order. Without it,
                    // rawResults2[i] would not belong to sortedSnapshots[i], and the indices used
                    // below would point at the wrong snapshots.
                    ParallelQuery<FSharpResult<global::Primavera.Schedule, LoadFailure>> rawResults = PSeqModule.map<SnapshotToLoad, FSharpResult<global::Primavera.Schedule, LoadFailure>>(new ParseSnapshot(options), PSeqModule.ordered<SnapshotToLoad>(sortedSnapshots));
                    rawResults2 = SeqModule.ToArray<FSharpResult<global::Primavera.Schedule, LoadFailure>>(rawResults);
                    // Splits the results into indexed schedules and indexed failures. Each
                    // failure's index is used below as a position in sortedSnapshots.
                    Tuple<ValueTuple<int, global::Primavera.Schedule>[], ValueTuple<int, LoadFailure>[]> tuple = UtilFs.Collections.Array.partitionResulti<FSharpResult<global::Primavera.Schedule, LoadFailure>, global::Primavera.Schedule, LoadFailure>(ParseResult.Instance, rawResults2);
                    ValueTuple<int, global::Primavera.Schedule>[] schedules = tuple.Item1;
                    ValueTuple<int, LoadFailure>[] failures = tuple.Item2;
                    // The logged time covers the checks, the sort and the parse. The log line is
                    // written whether parsing failed or not.
                    stopwatch.Stop();
                    Serilog.Log.Verbose<int, long>("Loaded {numProjects} projects in {n} ms", snapshots.Length, stopwatch.ElapsedMilliseconds);
                    // Equal lengths mean no failure was split off, so every snapshot parsed.
                    bool flag3 = schedules.Length == rawResults2.Length;
                    FSharpResult<LoadedDataset, LoadFailureInfo> result;
                    if (flag3)
                    {
                        result = bbj(snapshots, stopwatch, sortedSnapshots, schedules, null);
                    }
                    else
                    {
                        ValueTuple<int, LoadFailure>[] array = failures;
                        if (array == null)
                        {
                            throw new ArgumentNullException("array");
                        }
                        // Maps each (index, failure) pair back to its snapshot. The index points
                        // into sortedSnapshots, not into the caller's array, because parsing ran
                        // over the sorted order.
                        Tuple<SnapshotToLoad, LoadFailure>[] array2 = new Tuple<SnapshotToLoad, LoadFailure>[array.Length];
                        int num = 0;
                        while (true)
                        {
                            int num2 = num;
                            Tuple<SnapshotToLoad, LoadFailure>[] array3 = array2;
                            if (num2 >= array3.Length)
                            {
                                break;
                            }
                            Tuple<SnapshotToLoad, LoadFailure>[] array4 = array2;
                            int num3 = num;
                            ValueTuple<int, LoadFailure> valueTuple = array[num];
                            array4[num3] = new Tuple<SnapshotToLoad, LoadFailure>(sortedSnapshots[valueTuple.Item1], valueTuple.Item2);
                            num++;
                        }

                        Tuple<SnapshotToLoad, LoadFailure>[] failures2 = array2;
                        result = FSharpResult<LoadedDataset, LoadFailureInfo>.NewError(new LoadFailureInfo(failures2));
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Gives act the next activity id and reserves a run of consecutive relationship ids, one
        /// per entry of act.bdr, starting at nextGlobalRelId; the RelsHandle stored for the
        /// activity holds that start and count. An entry whose other activity already has an id is
        /// recorded at once, and the rest wait in deferredPredRels with their reserved id. Example:
        /// with counters at 4 and 10 and two entries, the activity gets id 4, relationship ids 10
        /// and 11, and the counters end at 5 and 12. Registering the same bdp twice makes
        /// globalActIdByActCode.Add throw.
        /// </summary>
        internal static void registerActivity(AutoIncrementDictionary<ValueTuple<int, string>> activityNames, Dictionary<string, int> globalActIdByActCode, Dictionary<ValueTuple<int, int, RelationshipType>, int> globalRelIdByGlobalActIds, UnifiedRel[] globalPredRels, RelsHandle[] globalPredHandles, List<ValueTuple<int, string, int, RelationshipType>> deferredPredRels, string[] actCodes, FSharpRef<int> nextGlobalActId, FSharpRef<int> nextGlobalRelId, UnificationActivity act)
        {
            globalActIdByActCode.Add(act.bdp, nextGlobalActId.contents);
            globalPredHandles[nextGlobalActId.contents] = new RelsHandle(nextGlobalRelId.contents, act.bdr.Count);
            actCodes[nextGlobalActId.contents] = act.bdp;
            // Names are keyed together with the activity id, so the same text under two activities
            // makes two entries.
            foreach (string current in act.bdq)
            {
                activityNames.GetOrIncrement(new ValueTuple<int, string>(nextGlobalActId.contents, current));
            }

            int num = 0;
            while (true)
            {
                int num2 = num;
                int num3 = act.bdr.Count - 1;
                if (num2 > num3)
                {
                    break;
                }
                ValueTuple<UnificationActivity, RelationshipType> valueTuple = act.bdr[num];
                RelationshipType item = valueTuple.Item2;
                UnificationActivity item2 = valueTuple.Item1;
                // Entry num takes the num-th id of the run reserved above, so ids follow the order
                // of bdr.
                int num4 = nextGlobalRelId.contents + num * 1;
                string bdp = item2.bdp;
                // ValueNone means the other activity has no id yet. In the depth-first walk of
                // unifyDataset this happens only while that activity is still on the stack, that
                // is, when the relationship closes a loop.
                FSharpValueOption<int> fSharpValueOption = UtilFs.General.__na0737b51f2201b12c048cd47<string, int>((IDictionary<string, int>)globalActIdByActCode, bdp);
                if (fSharpValueOption.Tag == 0)
                {
                    deferredPredRels.Add(new ValueTuple<int, string, int, RelationshipType>(num4, item2.bdp, nextGlobalActId.contents, item));
                }
                else
                {
                    int item3 = fSharpValueOption.Value;
                    // Add throws on a repeated key, so each (other id, this id, type) must occur
                    // once. unifyDataset ensures this through seenRels.
                    globalRelIdByGlobalActIds.Add(new ValueTuple<int, int, RelationshipType>(item3, nextGlobalActId.contents, item), num4);
                    globalPredRels[num4] = new UnifiedRel(num4, item3, nextGlobalActId.contents, item);
                }
                num++;
            }

            // The counters move only after the loop, because every entry above computed its id
            // from the unchanged nextGlobalRelId.
            nextGlobalActId.contents = nextGlobalActId.contents + 1;
            nextGlobalRelId.contents = nextGlobalRelId.contents + act.bdr.Count * 1;
        }

        /// <summary>
        /// Unifies the loaded snapshots into one network with one summary per snapshot. Every
        /// activity (by code), relationship (by predecessor, successor and type), calendar (by id)
        /// and WBS node (by its path of codes below the project node, which is the root) gets one
        /// id for all the snapshots. Activities are numbered predecessors first, so their ids
        /// follow a topological order of all the snapshots' relationships where these form no
        /// loop; the relationships of one successor have consecutive ids.
        /// </summary>
        public static ut unifyDataset(LoadedDataset dataset)
        {
            DateTime baseDate = dataset.baseDate;
            global::Primavera.Schedule[] schedules = dataset.schedules.rawArrayUnsafe;

            // Every activity once, with every name and predecessor it has in any snapshot.
            var unificationActs = new Dictionary<string, UnificationActivity>();
            var actsInOrder = new List<UnificationActivity>();
            var seenRels = new HashSet<(string, string, RelationshipType)>();
            // Pass 1 runs over the snapshots in dataset order. An activity's first appearance
            // fixes its place in actsInOrder, which in turn sets the order of the depth-first
            // roots below.
            foreach (global::Primavera.Schedule schedule in schedules)
            {
                // Relationships name activities by the snapshot's own ids, so this map turns them
                // into codes, which are what match across snapshots. ToDictionary throws if two
                // activities in one snapshot share an id.
                Dictionary<string, string> codeById = schedule.Activities.ToDictionary(act => act.Id, act => act.Code);
                foreach (global::Primavera.Activity act in schedule.Activities)
                {
                    if (!unificationActs.TryGetValue(act.Code, out UnificationActivity unificationAct))
                    {
                        unificationAct = new UnificationActivity(act.Code, new HashSet<string>(), new List<(UnificationActivity, RelationshipType)>(), VisitState.NotVisited);
                        unificationActs.Add(act.Code, unificationAct);
                        actsInOrder.Add(unificationAct);
                    }
                    // names is a set, so a name repeated across snapshots is kept once.
                    unificationAct.names.Add(act.Name);
                }
                foreach (global::Primavera.Relationship rel in schedule.Relationships)
                {
                    string predCode = codeById[rel.PredecessorId];
                    string succCode = codeById[rel.SuccessorId];
                    // seenRels removes duplicates by (predecessor code, successor code, type) over
                    // all snapshots, so each such relationship enters predecessors once. As a
                    // result, the count of seenRels equals the number of relationship ids handed
                    // out, which is why it sizes globalPredRels.
                    if (seenRels.Add((predCode, succCode, rel.Type)))
                    {
                        unificationActs[succCode].predecessors.Add((unificationActs[predCode], rel.Type));
                    }
                }
            }

            var activityNames = new AutoIncrementDictionary<ValueTuple<int, string>>();
            var globalActIdByActCode = new Dictionary<string, int>();
            var globalRelIdByGlobalActIds = new Dictionary<ValueTuple<int, int, RelationshipType>, int>();
            var globalPredRels = new UnifiedRel[seenRels.Count];
            var globalPredHandles = new RelsHandle[actsInOrder.Count];
            var deferredPredRels = new List<ValueTuple<int, string, int, RelationshipType>>();
            var actCodes = new string[actsInOrder.Count];
            // These are FSharpRef cells so that registerActivity can advance the shared counters.
            var nextGlobalActId = new FSharpRef<int>(0);
            var nextGlobalRelId = new FSharpRef<int>(0);
            // Depth first, each activity after its predecessors. A predecessor met while it is
            // still Visiting closes a loop: its relationship waits in deferredPredRels.
            var stack = new Stack<(UnificationActivity act, int nextPred)>();
            // Whenever the stack is empty, every activity is either NotVisited or Visited, so only
            // NotVisited ones start a new walk.
            foreach (UnificationActivity first in actsInOrder)
            {
                if (!first.visitState.IsNotVisited)
                {
                    continue;
                }
                first.visitState = VisitState.Visiting;
                stack.Push((first, 0));
                while (stack.Count > 0)
                {
                    // Each stack entry is an activity plus the index of its next predecessor to
                    // look at. Example with A after B after C: pop (A,0), push (A,1) and (B,0);
                    // pop (B,0), push (B,1) and (C,0). C has no predecessors and gets id 0, then B
                    // gets 1, and A gets 2.
                    var (act, nextPred) = stack.Pop();
                    if (nextPred < act.predecessors.Count)
                    {
                        // The activity goes back below its predecessor, so it is revisited with
                        // the next index only after the predecessor's walk ends.
                        stack.Push((act, nextPred + 1));
                        UnificationActivity pred = act.predecessors[nextPred].Item1;
                        // A Visited predecessor already has an id. A Visiting one is on the
                        // current path and is not pushed again, so the walk ends and
                        // registerActivity defers that relationship.
                        if (pred.visitState.IsNotVisited)
                        {
                            pred.visitState = VisitState.Visiting;
                            stack.Push((pred, 0));
                        }
                    }
                    else
                    {
                        // All predecessors have been walked, so every one of them that is not on a
                        // loop already has an id.
                        registerActivity(activityNames, globalActIdByActCode, globalRelIdByGlobalActIds, globalPredRels, globalPredHandles, deferredPredRels, actCodes, nextGlobalActId, nextGlobalRelId, act);
                        act.visitState = VisitState.Visited;
                    }
                }
            }
            // Every activity has an id by now, so these lookups find the predecessors the walk had
            // to skip. Their ids were reserved in registerActivity, so after this loop every slot
            // of globalPredRels is filled.
            foreach (var (relId, predCode, succId, relType) in deferredPredRels)
            {
                int predId = globalActIdByActCode[predCode];
                globalRelIdByGlobalActIds.Add((predId, succId, relType), relId);
                globalPredRels[relId] = new UnifiedRel(relId, predId, succId, relType);
            }

            // WBS nodes by path; node 0 is the root, the project node of every snapshot.
            var wbsIdByPath = new Dictionary<string, int> { { "", 0 } };
            var wbsPaths = new List<string> { "" };
            var wbsParents = new List<int> { -1 };
            var wbsCodes = new List<string> { "" };
            var wbsLatestNames = new List<string> { "" };
            // For each snapshot, maps its own WBS node ids to unified WBS ids.
            var wbsIdsBySnapshot = new Dictionary<string, int>[schedules.Length];
            // Calendars by id, and their versions: a calendar whose data changes gets a new version.
            var calendarIdxById = new Dictionary<string, int>();
            var calendars = new List<UnifiedCalendar>();
            var versionIdxByContent = new Dictionary<(int, string), int>();
            var calendarVersions = new List<UnifiedCalendarVersion>();
            var processedCalendars = new List<Calendars.ProcessedCalendar>();
            // For each snapshot, maps a unified calendar index to a version index, covering only
            // the calendars that snapshot has.
            var versionIdxsBySnapshot = new Dictionary<int, int>[schedules.Length];
            for (int s = 0; s < schedules.Length; s++)
            {
                // ToDictionary throws if two nodes in one snapshot share an id.
                Dictionary<string, global::Primavera.WbsNode> nodesById = schedules[s].WbsNodes.ToDictionary(node => node.Id);
                var wbsIds = new Dictionary<string, int>();
                // Memoised per snapshot by node id. Parents are resolved first, so a node's path
                // is its parent's path plus '/' and its code. Example: root R, child code A and
                // grandchild code B give paths '', '/A' and '/A/B'. A node without a parent takes
                // path '' and so id 0. Equal paths in different snapshots share one id, and a
                // parent always gets a smaller id than its children.
                int unifiedWbsId(global::Primavera.WbsNode node)
                {
                    if (wbsIds.TryGetValue(node.Id, out int id))
                    {
                        return id;
                    }
                    int parentId = node.ParentId.IsNone ? -1 : unifiedWbsId(nodesById[node.ParentId.Value]);
                    string path = parentId < 0 ? "" : wbsPaths[parentId] + "/" + node.Code;
                    if (!wbsIdByPath.TryGetValue(path, out id))
                    {
                        id = wbsPaths.Count;
                        wbsIdByPath.Add(path, id);
                        wbsPaths.Add(path);
                        wbsParents.Add(parentId);
                        wbsCodes.Add(node.Code);
                        wbsLatestNames.Add(node.Name);
                    }
                    // Code and name are overwritten on every visit, so they end up as those of the
                    // last snapshot that has that path.
                    wbsCodes[id] = node.Code;
                    wbsLatestNames[id] = node.Name;
                    wbsIds.Add(node.Id, id);
                    return id;
                }
                foreach (global::Primavera.WbsNode node in schedules[s].WbsNodes)
                {
                    unifiedWbsId(node);
                }
                wbsIdsBySnapshot[s] = wbsIds;

                versionIdxsBySnapshot[s] = new Dictionary<int, int>();
                // A calendar is matched across snapshots by id. UnifiedCalendar keeps the name
                // from its first appearance.
                foreach (global::Primavera.Calendar calendar in schedules[s].Calendars)
                {
                    if (!calendarIdxById.TryGetValue(calendar.Id, out int calendarIdx))
                    {
                        calendarIdx = calendars.Count;
                        calendarIdxById.Add(calendar.Id, calendarIdx);
                        calendars.Add(new UnifiedCalendar(calendar.Name));
                    }
                    string content = calendarContent(calendar);
                    // The content text decides the version. A snapshot whose calendar text equals
                    // an earlier one reuses that version, even if a different version came in
                    // between.
                    if (!versionIdxByContent.TryGetValue((calendarIdx, content), out int versionIdx))
                    {
                        versionIdx = calendarVersions.Count;
                        versionIdxByContent.Add((calendarIdx, content), versionIdx);
                        // calendarVersions and processedCalendars grow together, so
                        // processedCalendars.Count equals versionIdx here.
                        calendarVersions.Add(new UnifiedCalendarVersion(versionIdx, processedCalendars.Count, calendar.Name, new Calendars.ConversionFactors(calendar.HoursPerDay)));
                        // calendarHorizon scans all schedules, once for each new version.
                        processedCalendars.Add(Calendars.ProcessedCalendar.create(calendar, baseDate, calendarHorizon(schedules, calendar)));
                    }
                    versionIdxsBySnapshot[s].Add(calendarIdx, versionIdx);
                }
            }
            // Nodes are built in id order. Because parents have smaller ids,
            // wbsNodes[wbsParents[id]] already exists when a child needs it.
            var wbsNodes = new UnifiedWbsNode[wbsPaths.Count];
            for (int id = 0; id < wbsNodes.Length; id++)
            {
                wbsNodes[id] = new UnifiedWbsNode(id, wbsCodes[id], wbsLatestNames[id], wbsParents[id] < 0 ? null : wbsNodes[wbsParents[id]]);
            }

            var wbsNames = new AutoIncrementDictionary<string>();
            var snapshots = new adb[schedules.Length];
            // A snapshot without a calendar keeps the version the previous snapshot had (the first
            // version before the calendar appears), so its absence raises no edit.
            var currentVersions = Enumerable.Range(0, calendars.Count)
                .Select(calendarIdx => calendarVersions[versionIdxsBySnapshot.First(versions => versions.ContainsKey(calendarIdx))[calendarIdx]])
                .ToArray();
            // Pass 2, one snapshot at a time: arrays are indexed by unified ids. Anything the
            // snapshot lacks keeps its default: not present, calendar 0, as-soon-as-possible,
            // duration 0 and int.MaxValue for actual dates.
            for (int s = 0; s < schedules.Length; s++)
            {
                global::Primavera.Schedule schedule = schedules[s];
                var wbsNodeExists = new bool[wbsNodes.Length];
                var wbsNodeNames = new int[wbsNodes.Length];
                // WBS node name ids come from wbsNames, one pool shared by all snapshots and
                // nodes.
                foreach (global::Primavera.WbsNode node in schedule.WbsNodes)
                {
                    int id = wbsIdsBySnapshot[s][node.Id];
                    wbsNodeExists[id] = true;
                    wbsNodeNames[id] = wbsNames.GetOrIncrement(node.Name);
                }
                // Calendars this snapshot has overwrite the running versions. The others keep what
                // earlier snapshots set, or their first version.
                foreach (KeyValuePair<int, int> version in versionIdxsBySnapshot[s])
                {
                    currentVersions[version.Key] = calendarVersions[version.Value];
                }

                int numActs = actCodes.Length;
                var activityExists = new bool[numActs];
                var activityCalendars = new int[numActs];
                var activityTypes = new ActivityType[numActs];
                var activityConstraints = Enumerable.Repeat(ActivityConstraint.AsSoonAsPossible, numActs).ToArray();
                var remainingDurs = new int[numActs];
                var actualStarts = Enumerable.Repeat(int.MaxValue, numActs).ToArray();
                var actualFinishes = Enumerable.Repeat(int.MaxValue, numActs).ToArray();
                var activityWbsNodes = new int[numActs];
                var activityNameIds = new int[numActs];
                var actIdById = new Dictionary<string, int>();
                foreach (global::Primavera.Activity act in schedule.Activities)
                {
                    // This is the unified id. actIdById maps the snapshot's own activity ids to it
                    // for the relationship lookup below.
                    int id = globalActIdByActCode[act.Code];
                    actIdById.Add(act.Id, id);
                    activityExists[id] = true;
                    activityCalendars[id] = calendarIdxById[act.CalendarId];
                    activityTypes[id] = act.Type;
                    activityConstraints[id] = act.Constraint;
                    remainingDurs[id] = act.RemainingDuration;
                    (actualStarts[id], actualFinishes[id]) = bbi(baseDate, act);
                    // An activity whose WbsId is not a node of this snapshot is placed at the
                    // root, id 0.
                    activityWbsNodes[id] = wbsIdsBySnapshot[s].TryGetValue(act.WbsId, out int wbsId) ? wbsId : 0;
                    // The name id belongs to the (activity id, name) pair, not to the name alone.
                    activityNameIds[id] = activityNames.GetOrIncrement((id, act.Name));
                }
                var relationshipExists = new bool[globalPredRels.Length];
                var lags = new int[globalPredRels.Length];
                foreach (global::Primavera.Relationship rel in schedule.Relationships)
                {
                    // The unified ids of both ends plus the type find the relationship id, since
                    // every such triple was added during registration or from the deferred list. A
                    // second relationship with the same triple in one snapshot overwrites the lag.
                    int id = globalRelIdByGlobalActIds[(actIdById[rel.PredecessorId], actIdById[rel.SuccessorId], rel.Type)];
                    relationshipExists[id] = true;
                    lags[id] = rel.Lag;
                }

                // currentVersions is cloned because later snapshots keep changing it. The
                // remaining durations are passed twice, the second time as a copy, so the two
                // arrays can change apart. The second argument is the data date in minutes after
                // baseDate.
                snapshots[s] = new adb(s, (int)(schedule.DataDate - baseDate).TotalMinutes,
                    new TypedIndexArray<bool>(wbsNodeExists), new TypedIndexArray<int>(wbsNodeNames),
                    new TypedIndexArray<UnifiedCalendarVersion>((UnifiedCalendarVersion[])currentVersions.Clone()),
                    new TypedIndexArray<bool>(activityExists), new TypedIndexArray<int>(activityCalendars),
                    new TypedIndexArray<ActivityType>(activityTypes), new TypedIndexArray<ActivityConstraint>(activityConstraints),
                    new TypedIndexArray<int>(remainingDurs), new TypedIndexArray<int>((int[])remainingDurs.Clone()),
                    new TypedIndexArray<int>(actualStarts), new TypedIndexArray<int>(actualFinishes),
                    new TypedIndexArray<int>(activityWbsNodes), new TypedIndexArray<int>(activityNameIds),
                    new TypedIndexArray<bool>(relationshipExists), new TypedIndexArray<int>(lags));
            }

            // The position of each relationship when they are listed by predecessor.
            var predRelIdForRelId = new int[globalPredRels.Length];
            // Orders relationships by predecessor, with ties broken by id. Example: rels 0
            // (predecessor 2), 1 and 2 (predecessor 0) list as [1, 2, 0], so predRelIdForRelId
            // becomes [2, 0, 1].
            int[] relIdsByPredecessor = globalPredRels.OrderBy(rel => rel.predecessor).ThenBy(rel => rel.id).Select(rel => rel.id).ToArray();
            for (int position = 0; position < relIdsByPredecessor.Length; position++)
            {
                predRelIdForRelId[relIdsByPredecessor[position]] = position;
            }

            var network = new UnifiedNetwork(new TypedIndexArray<string>(actCodes),
                new TypedIndexArray<string>(activityNames.Keys.Select(name => name.Item2).ToArray()),
                new TypedIndexArray<UnifiedRel>(globalPredRels));
            var unifiedCalendars = new UnifiedCalendars<Calendars.ProcessedCalendar>(new TypedIndexArray<UnifiedCalendar>(calendars.ToArray()),
                new TypedIndexArray<UnifiedCalendarVersion>(calendarVersions.ToArray()), new TypedIndexArray<Calendars.ProcessedCalendar>(processedCalendars.ToArray()));
            // The root passed to UnifiedWbs is node 0, the one with path ''.
            var wbs = new UnifiedWbs(new TypedIndexArray<UnifiedWbsNode>(wbsNodes), new TypedIndexArray<string>(wbsNames.Keys.ToArray()), wbsNodes[0]);
            var unified = new UnifiedSchedule<Calendars.ProcessedCalendar>(baseDate, network, unifiedCalendars, wbs, new UnifiedSourceData(new TypedIndexArray<int>(predRelIdForRelId)));
            return new ut(unified, new TypedIndexArray<adb>(snapshots));
        }

        /// <summary>
        /// How far a calendar is laid out: far enough for all the work of the largest snapshot
        /// (remaining durations and lags) to be done one piece after another from the last data
        /// date on the calendar's week, with a year to spare.
        /// </summary>
        private static DateTime calendarHorizon(global::Primavera.Schedule[] schedules, global::Primavera.Calendar calendar)
        {
            // Takes the largest total over the snapshots of remaining durations plus lags, with
            // negative lags counted as zero. The sums are long, so a total can exceed the int
            // range.
            long totalWork = schedules.Max(schedule => schedule.Activities.Sum(act => (long)act.RemainingDuration) + schedule.Relationships.Sum(rel => (long)Math.Max(0, rel.Lag)));
            // Gives the working minutes in one week of the calendar, as the sum of every day's
            // periods.
            double weekWork = calendar.Week.Sum(day => day.Sum(period => (period.Finish - period.Start).TotalMinutes));
            // 10080 is the number of minutes in a week, so the work is stretched by the ratio of
            // calendar time to work time. Example: 4800 minutes of work on a 2400-minute week
            // gives 4800 × 10080 / 2400 = 20160 minutes, or 14 days, after the latest data date,
            // then 365 more days. A week with no work counts as 1 minute, which avoids dividing by
            // zero.
            return schedules.Max(schedule => schedule.DataDate).AddMinutes(totalWork * 10080.0 / Math.Max(1.0, weekWork)).AddDays(365);
        }

        /// <summary>
        /// The data of a calendar as one text: equal texts mean an unchanged calendar.
        /// </summary>
        private static string calendarContent(global::Primavera.Calendar calendar)
        {
            // A day is its periods written as start-finish and joined by commas. Days are joined
            // by '|' below.
            string periods(global::Primavera.WorkPeriod[] day) => string.Join(",", day.Select(period => $"{period.Start}-{period.Finish}"));
            // Name and hours per day are part of the text, so a rename alone makes a new version.
            // Exceptions are sorted by date, so their order in the input does not change the text.
            return string.Join(";", calendar.Name, calendar.HoursPerDay,
                string.Join("|", calendar.Week.Select(periods)),
                string.Join("|", calendar.Exceptions.OrderBy(exception => exception.Key).Select(exception => $"{exception.Key:yyyy-MM-dd}:{periods(exception.Value)}")));
        }

        /// <summary>
        /// Diffs each pair of consecutive snapshots: diff i goes from snapshot i to snapshot i + 1.
        /// </summary>
        public static uu diffDataset(ut dataset)
        {
            adb[] snapshots = dataset.bcq.rawArrayUnsafe;
            // n snapshots give n − 1 diffs. With zero or one snapshot, the array is empty.
            aj[] diffs = new aj[Math.Max(0, snapshots.Length - 1)];
            for (int i = 0; i < diffs.Length; i++)
            {
                diffs[i] = diffSnapshots(dataset, i, snapshots[i], snapshots[i + 1]);
            }
            return new uu(dataset, new TypedIndexArray<aj>(diffs));
        }

        /// <summary>
        /// Analyses the structures of the snapshots (see ScheduleStructure.analyzeStructures).
        /// </summary>
        public static StructureAnalyzedDataset analyzeStructures(uu diffed)
        {
            var (structures, structuresByProject) = ScheduleStructure.analyzeStructures(diffed.bcr.bcp.bya, diffed.bcr.bcq.rawArrayUnsafe);
            return new StructureAnalyzedDataset(diffed, diffed.bcr, structures, structuresByProject);
        }

        /// <summary>
        /// Customises each update period: builds its synthetic event forest, whose nodes all
        /// happen at the period's start (the data date of the snapshot before), and its customised
        /// diff with the slots of the forest in traversal order. A period whose two snapshots have
        /// different structures switches structure at once (one StructureInverted event for all
        /// its structure changes); otherwise each batch is applied to the structure it starts
        /// with. The snapshots are taken as loaded.
        /// </summary>
        public static CustomizedDataset customizeDataset(StructureAnalyzedDataset analyzed)
        {
            uu diffed = analyzed.bct;
            ut unified = diffed.bcr;
            TypedIndexArray<ScheduleStructure.abq> structuresByProject = analyzed.bcw;
            aj[] diffs = diffed.bcs.rawArrayUnsafe;
            // One counter serves every period, so synthetic node ids are distinct across all
            // forests.
            var nextId = new FSharpRef<int>(0);
            var forests = new SyntheticEventNode[diffs.Length][];
            for (int i = 0; i < diffs.Length; i++)
            {
                aj diff = diffs[i];
                // Each side's byd indexes structuresByProject. When the boh values differ,
                // inversionSourceProject carries the after side's byd; otherwise it is ValueNone.
                bool switchesStructure = structuresByProject.rawArrayUnsafe[diff.afn.byd].boh != structuresByProject.rawArrayUnsafe[diff.afo.byd].boh;
                FSharpValueOption<int> inversionSourceProject = switchesStructure ? FSharpValueOption<int>.NewValueSome(diff.afo.byd) : FSharpValueOption<int>.ValueNone;
                // ToArray enumerates the sequence at once, so each forest draws its ids from
                // nextId before the next period begins.
                forests[i] = SeqModule.ToArray(new DiffEventNodesSequence(analyzed, unified.bcp, nextId, diff, diff.afn.bye, inversionSourceProject, 0, null));
            }
            var syntheticEventForests = new TypedIndexArray<SyntheticEventNode[]>(forests);

            // The slot assigner is built over every forest, and the loop below runs only after all
            // forests exist.
            var assignSlots = new DiffSlotsAssigner(analyzed, syntheticEventForests);
            var customizedDiffs = new Customization.CustomizedDiff[diffs.Length];
            for (int i = 0; i < diffs.Length; i++)
            {
                aj diff = diffs[i];
                var actsWithImproperStarts = new HashSet<int>(diff.afw.Select(ActualStartEventKeySelector.Instance.Invoke));
                customizedDiffs[i] = assignSlots.Invoke(new Customization.CustomizedDiff(diff.id, diff.afn, diff.afo, structuresByProject.rawArrayUnsafe[diff.afn.byd],
                    diff.activitiesStarted, diff.activitiesFinished, null, null, actsWithImproperStarts));
            }
            return new CustomizedDataset(analyzed, diffed, unified, unified.bcq, structuresByProject, syntheticEventForests,
                new TypedIndexArray<Customization.CustomizedDiff>(customizedDiffs));
        }

        /// <summary>
        /// Compares two snapshots index by index over the unified ids. An activity flagged in both
        /// is checked field by field, one flagged only in before goes to the deleted list, one
        /// flagged only in after goes to the inserted list, and one flagged in neither is skipped.
        /// Calendar versions are compared for every calendar index, WBS names only for nodes in
        /// both, and lags only for relationships in both. ScheduleStructure turns the inserted and
        /// deleted lists into fragnets and structure batches.
        /// </summary>
        internal static aj diffSnapshots(ut dataset, int id, adb before, adb after)
        {
            List<int> activitiesInserted = new List<int>();
            List<int> activitiesDeleted = new List<int>();
            List<int> relationshipsInserted = new List<int>();
            List<int> relationshipsDeleted = new List<int>();
            List<CalendarEditedEvent> calendarsEdited = new List<CalendarEditedEvent>();
            List<ActivityStartedEvent> activitiesStarted = new List<ActivityStartedEvent>();
            List<ActivityFinishedEvent> activitiesFinished = new List<ActivityFinishedEvent>();
            List<ActivityCalendarReassignedEvent> activitiesReassignedToDifferentCalendars = new List<ActivityCalendarReassignedEvent>();
            List<ActivityTypeChangedEvent> activityTypesChanged = new List<ActivityTypeChangedEvent>();
            List<ConstraintChangedEvent> activityConstraintsChanged = new List<ConstraintChangedEvent>();
            List<ActualStartImproperlyChangedEvent> activityActualStartsImproperlyChanged = new List<ActualStartImproperlyChangedEvent>();
            List<ActualFinishImproperlyChangedEvent> activityActualFinishesImproperlyChanged = new List<ActualFinishImproperlyChangedEvent>();
            List<ActivityWbsNodeChangedEvent> activityWbsNodeChanged = new List<ActivityWbsNodeChangedEvent>();
            List<ActivityNameChangedEvent> activityNamesChanged = new List<ActivityNameChangedEvent>();
            List<LagChangedEvent> relationshipLagsChanged = new List<LagChangedEvent>();
            List<WbsNodeNameChangedEvent> wbsNodeNamesChanged = new List<WbsNodeNameChangedEvent>();
            bool[] rawArrayUnsafe = before.byi.rawArrayUnsafe;
            bool[] rawArrayUnsafe2 = after.byi.rawArrayUnsafe;
            int[] rawArrayUnsafe3 = before.byj.rawArrayUnsafe;
            int[] rawArrayUnsafe4 = after.byj.rawArrayUnsafe;
            ActivityType[] rawArrayUnsafe5 = before.byk.rawArrayUnsafe;
            ActivityType[] rawArrayUnsafe6 = after.byk.rawArrayUnsafe;
            ActivityConstraint[] rawArrayUnsafe7 = before.byl.rawArrayUnsafe;
            ActivityConstraint[] rawArrayUnsafe8 = after.byl.rawArrayUnsafe;
            int[] rawArrayUnsafe9 = before.byo.rawArrayUnsafe;
            int[] rawArrayUnsafe10 = after.byo.rawArrayUnsafe;
            int[] rawArrayUnsafe11 = before.byp.rawArrayUnsafe;
            int[] rawArrayUnsafe12 = after.byp.rawArrayUnsafe;
            int[] rawArrayUnsafe13 = before.byq.rawArrayUnsafe;
            int[] rawArrayUnsafe14 = after.byq.rawArrayUnsafe;
            int[] rawArrayUnsafe15 = before.byr.rawArrayUnsafe;
            int[] rawArrayUnsafe16 = after.byr.rawArrayUnsafe;
            DateTime bxz = dataset.bcp.bxz;
            UnifiedCalendarVersion[] rawArrayUnsafe17 = before.byh.rawArrayUnsafe;
            UnifiedCalendarVersion[] rawArrayUnsafe18 = after.byh.rawArrayUnsafe;
            // Equality is structural (GenericEqualityComparer), so any differing field makes a
            // CalendarEditedEvent carrying both sides' bwk and bwm.
            for (int i = 0; i < rawArrayUnsafe17.Length; i++)
            {
                UnifiedCalendarVersion unifiedCalendarVersion = rawArrayUnsafe17[i];
                UnifiedCalendarVersion other = rawArrayUnsafe18[i];
                bool flag = !unifiedCalendarVersion.Equals(other, LanguagePrimitives.GenericEqualityComparer);
                if (flag)
                {
                    calendarsEdited.Add(new CalendarEditedEvent(checked(i * 1), rawArrayUnsafe17[i].bwk, rawArrayUnsafe17[i].bwm, rawArrayUnsafe18[i].bwk, rawArrayUnsafe18[i].bwm));
                }
            }

            // bye from before is the threshold for genuine starts and finishes. byd from after is
            // the snapshot index stamped on type-change and improper-change events.
            int bye = before.bye;
            int byd = after.byd;
            for (int j = 0; j < rawArrayUnsafe.Length; j++)
            {
                bool flag2 = rawArrayUnsafe[j];
                bool flag3 = rawArrayUnsafe2[j];
                if (flag2 && flag3)
                {
                    int num = checked(j * 1);
                    bool flag4 = rawArrayUnsafe3[j] != rawArrayUnsafe4[j];
                    if (flag4)
                    {
                        activitiesReassignedToDifferentCalendars.Add(new ActivityCalendarReassignedEvent(checked(j * 1), rawArrayUnsafe3[j], rawArrayUnsafe4[j]));
                    }

                    bool flag5 = rawArrayUnsafe5[j] != rawArrayUnsafe6[j];
                    if (flag5)
                    {
                        ActivityType oldType = rawArrayUnsafe5[j];
                        ActivityType newType = rawArrayUnsafe6[j];
                        activityTypesChanged.Add(new ActivityTypeChangedEvent(byd, num, oldType, newType));
                    }

                    ActivityConstraint x = rawArrayUnsafe7[j];
                    ActivityConstraint y = rawArrayUnsafe8[j];
                    // Constraints compare structurally. The event carries each side both as it is
                    // and packed by mapActivityConstraint against bxz.
                    bool flag6 = !x.Equals(y, LanguagePrimitives.GenericEqualityComparer);
                    if (flag6)
                    {
                        activityConstraintsChanged.Add(new ConstraintChangedEvent(num, rawArrayUnsafe7[j], mapActivityConstraint(bxz, rawArrayUnsafe7[j]), rawArrayUnsafe8[j], mapActivityConstraint(bxz, rawArrayUnsafe8[j])));
                    }

                    bool flag7 = rawArrayUnsafe9[j] != rawArrayUnsafe10[j];
                    if (flag7)
                    {
                        // int.MaxValue is read back as no date, which is the value bbi gives for
                        // an unset one.
                        FSharpValueOption<int> fSharpValueOption = rawArrayUnsafe9[j] == 2147483647 ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(rawArrayUnsafe9[j]);
                        FSharpValueOption<int> fSharpValueOption2 = rawArrayUnsafe10[j] == 2147483647 ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(rawArrayUnsafe10[j]);
                        ValueTuple<FSharpValueOption<int>, FSharpValueOption<int>> valueTuple = new ValueTuple<FSharpValueOption<int>, FSharpValueOption<int>>(fSharpValueOption, fSharpValueOption2);
                        FSharpValueOption<int> item = valueTuple.Item1;
                        FSharpValueOption<int> item2 = valueTuple.Item2;
                        // Only a change from none to some value at or after bye counts as a start.
                        // Example with bye = 1000: none to 1200 is a start at 1200, while none to
                        // 900, 1100 to 1200, or 1100 to none each make an improper-change event
                        // instead.
                        bool flag9 = item.Tag == 0 && item2.Tag == 1 && item2.Value >= bye;
                        if (flag9)
                        {
                            int value = item2.Value;
                            activitiesStarted.Add(new ActivityStartedEvent(num, value));
                        }
                        else
                        {
                            activityActualStartsImproperlyChanged.Add(new ActualStartImproperlyChangedEvent(byd, num, fSharpValueOption, fSharpValueOption2));
                        }
                    }

                    bool flag10 = rawArrayUnsafe11[j] != rawArrayUnsafe12[j];
                    if (flag10)
                    {
                        FSharpValueOption<int> fSharpValueOption3 = rawArrayUnsafe11[j] == 2147483647 ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(rawArrayUnsafe11[j]);
                        FSharpValueOption<int> fSharpValueOption4 = rawArrayUnsafe12[j] == 2147483647 ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(rawArrayUnsafe12[j]);
                        ValueTuple<FSharpValueOption<int>, FSharpValueOption<int>> valueTuple2 = new ValueTuple<FSharpValueOption<int>, FSharpValueOption<int>>(fSharpValueOption3, fSharpValueOption4);
                        FSharpValueOption<int> item3 = valueTuple2.Item1;
                        FSharpValueOption<int> item4 = valueTuple2.Item2;
                        // Finishes follow the same rule as starts, with the same threshold bye.
                        bool flag12 = item3.Tag == 0 && item4.Tag == 1 && item4.Value >= bye;
                        if (flag12)
                        {
                            int value2 = item4.Value;
                            activitiesFinished.Add(new ActivityFinishedEvent(num, value2));
                        }
                        else
                        {
                            activityActualFinishesImproperlyChanged.Add(new ActualFinishImproperlyChangedEvent(byd, num, fSharpValueOption3, fSharpValueOption4));
                        }
                    }

                    bool flag13 = rawArrayUnsafe13[j] != rawArrayUnsafe14[j];
                    if (flag13)
                    {
                        activityWbsNodeChanged.Add(new ActivityWbsNodeChangedEvent(num, rawArrayUnsafe13[j], rawArrayUnsafe14[j]));
                    }

                    bool flag14 = rawArrayUnsafe15[j] != rawArrayUnsafe16[j];
                    if (flag14)
                    {
                        activityNamesChanged.Add(new ActivityNameChangedEvent(num, rawArrayUnsafe15[j], rawArrayUnsafe16[j]));
                    }
                }
                else if (flag2 && !flag3)
                {
                    activitiesDeleted.Add(checked(j * 1));
                }
                else if (!flag2 && flag3)
                {
                    activitiesInserted.Add(checked(j * 1));
                }
            }

            bool[] rawArrayUnsafe19 = before.byf.rawArrayUnsafe;
            bool[] rawArrayUnsafe20 = after.byf.rawArrayUnsafe;
            int[] rawArrayUnsafe21 = before.byg.rawArrayUnsafe;
            int[] rawArrayUnsafe22 = after.byg.rawArrayUnsafe;
            // WBS nodes only yield name changes. Nodes added or removed produce no event here.
            for (int j = 0; j < rawArrayUnsafe19.Length; j++)
            {
                bool flag15 = rawArrayUnsafe19[j];
                bool flag16 = rawArrayUnsafe20[j];
                if (flag15 && flag16)
                {
                    bool flag17 = rawArrayUnsafe21[j] != rawArrayUnsafe22[j];
                    if (flag17)
                    {
                        wbsNodeNamesChanged.Add(new WbsNodeNameChangedEvent(checked(j * 1), rawArrayUnsafe21[j], rawArrayUnsafe22[j]));
                    }
                }
            }

            bool[] rawArrayUnsafe23 = before.byt.rawArrayUnsafe;
            bool[] rawArrayUnsafe24 = after.byt.rawArrayUnsafe;
            int[] rawArrayUnsafe25 = before.byu.rawArrayUnsafe;
            int[] rawArrayUnsafe26 = after.byu.rawArrayUnsafe;
            TypedIndexArray<UnifiedRel> bxo = dataset.bcp.bya.bxo;
            // Relationships present on one side only are listed as inserted or deleted. Those
            // present on both sides are checked for a lag change, whose event names the
            // relationship's bxi, bxj and bxk rather than its index.
            for (int j = 0; j < rawArrayUnsafe23.Length; j++)
            {
                bool flag18 = rawArrayUnsafe23[j];
                bool flag19 = rawArrayUnsafe24[j];
                if (flag18 && flag19)
                {
                    bool flag20 = rawArrayUnsafe25[j] != rawArrayUnsafe26[j];
                    if (flag20)
                    {
                        int num2 = checked(j * 1);
                        UnifiedRel unifiedRel = bxo.rawArrayUnsafe[num2];
                        relationshipLagsChanged.Add(new LagChangedEvent(unifiedRel.bxi, unifiedRel.bxj, unifiedRel.bxk, rawArrayUnsafe25[j], rawArrayUnsafe26[j]));
                    }
                }
                else if (flag18 && !flag19)
                {
                    relationshipsDeleted.Add(checked(j * 1));
                }
                else if (!flag18 && flag19)
                {
                    relationshipsInserted.Add(checked(j * 1));
                }
            }

            // Fragnets of deleted activities are taken from before and those of inserted ones from
            // after, each against dataset.bcp.bya.
            ScheduleStructure.abc[] oldFragnets = ScheduleStructure.getFragnets(activitiesDeleted, dataset.bcp.bya, before);
            ScheduleStructure.abc[] newFragnets = ScheduleStructure.getFragnets(activitiesInserted, dataset.bcp.bya, after);
            ScheduleStructure.abe[] structureChanges = ScheduleStructure.batchStructureChanges(dataset.bcp.bya, newFragnets, oldFragnets, relationshipsInserted, relationshipsDeleted);
            // These sorts work in place, so the arrays built next are ordered by the
            // ActualStartTime and ActualFinishTime keys.
            ResizeArray.sortBy<ActivityStartedEvent, int>(ActualStartTime.Instance, activitiesStarted);
            ResizeArray.sortBy<ActivityFinishedEvent, int>(ActualFinishTime.Instance, activitiesFinished);
            return new aj(id, before, after, structureChanges, calendarsEdited.ToArray(), activitiesStarted.ToArray(), activitiesFinished.ToArray(), activitiesReassignedToDifferentCalendars.ToArray(), activityTypesChanged.ToArray(), activityConstraintsChanged.ToArray(), activityActualStartsImproperlyChanged.ToArray(), activityActualFinishesImproperlyChanged.ToArray(), activityWbsNodeChanged.ToArray(), activityNamesChanged.ToArray(), relationshipLagsChanged.ToArray(), wbsNodeNamesChanged.ToArray());
        }

        /// <summary>
        /// This and the next two helpers wrap globalWbsNodes and actWbsNodes in function objects
        /// for later calls.
        /// </summary>
        internal static FSharpFunc<IEnumerable<UnifiedRel>, int> relsCommonWbsNode(TypedIndexArray<UnifiedWbsNode> globalWbsNodes, TypedIndexArray<int> actWbsNodes)
        {
            return new RelsCommonWbsNode(globalWbsNodes, actWbsNodes);
        }

        internal static FSharpFunc<int, string> activityWbsNodeName(TypedIndexArray<UnifiedWbsNode> globalWbsNodes, TypedIndexArray<int> actWbsNodes)
        {
            return new ActivityWbsNodeName(globalWbsNodes, actWbsNodes);
        }

        internal static FSharpFunc<ChainLink[], string> describeChain(TypedIndexArray<UnifiedWbsNode> globalWbsNodes, TypedIndexArray<int> actWbsNodes)
        {
            return new ChainWbsNodeName(globalWbsNodes, actWbsNodes);
        }

        /// <summary>
        /// Looks up the WBS nodes of succRel's bxj and bxk activities through actWbsNodes, and
        /// returns bxa of their deepest common ancestor.
        /// </summary>
        internal static int commonWbsNodeOfRel(TypedIndexArray<UnifiedWbsNode> globalWbsNodes, TypedIndexArray<int> actWbsNodes, UnifiedRel succRel)
        {
            int bxj = succRel.bxj;
            int num = actWbsNodes.rawArrayUnsafe[bxj];
            UnifiedWbsNode other = globalWbsNodes.rawArrayUnsafe[num];
            int bxk = succRel.bxk;
            int num2 = actWbsNodes.rawArrayUnsafe[bxk];
            UnifiedWbsNode other2 = globalWbsNodes.rawArrayUnsafe[num2];
            UnifiedWbsNode deepestCommonAncestor = WbsTrees.WbsTree.getDeepestCommonAncestor(other, other2);
            return deepestCommonAncestor.bxa;
        }

        /// <summary>
        /// Wraps each event in a leaf node at instant, building the leaves in array order. With
        /// exactly one event, the leaf itself is returned. Otherwise the leaves sit under a
        /// DefaultCategoryRoot group at the same instant. An empty array gives a group with no
        /// children.
        /// </summary>
        internal static SyntheticEventNode makeEventGroup<T>(FSharpRef<int> nextId, int instant, T[] evts, FSharpFunc<T, SyntheticEvent> constructor)
        {
            if (evts == null)
            {
                throw new ArgumentNullException("array");
            }
            SyntheticEventNode[] array = new SyntheticEventNode[evts.Length];
            int num = 0;
            while (true)
            {
                int num2 = num;
                SyntheticEventNode[] array2 = array;
                if (num2 >= array2.Length)
                {
                    break;
                }
                SyntheticEventNode[] array3 = array;
                int num3 = num;
                T arg = evts[num];
                array3[num3] = DelayCalculation.bbv(nextId, instant, SyntheticEventNodeType.NewLeaf(constructor.Invoke(arg)), new SyntheticEventNode[0]);
                num++;
            }

            SyntheticEventNode[] array4 = array;
            bool flag = array4.Length == 1;
            SyntheticEventNode result;
            if (flag)
            {
                result = array4[0];
            }
            else
            {
                result = DelayCalculation.bbv(nextId, instant, SyntheticEventNodeType.NewGroup(SyntheticEventGroupType.DefaultCategoryRoot), array4);
            }

            return result;
        }

        /// <summary>
        /// Appends the pair (evt.adq, calendarVersions[evt.adt]), so adt is used as an index into
        /// the version table.
        /// </summary>
        internal static void addCalendarRevisionChange(List<ValueTuple<int, UnifiedCalendarVersion>> calRevisionChanges, TypedIndexArray<UnifiedCalendarVersion> calendarVersions, CalendarEditedEvent evt)
        {
            List<ValueTuple<int, UnifiedCalendarVersion>> revisionChanges = calRevisionChanges;
            int adq = evt.adq;
            int adt = evt.adt;
            revisionChanges.Add(new ValueTuple<int, UnifiedCalendarVersion>(adq, calendarVersions.rawArrayUnsafe[adt]));
        }

        /// <summary>
        /// Chooses one facet's buffer for the snapshot being built. For a customised facet with no
        /// changes, the previous customised buffer is returned as it is, shared rather than copied.
        /// With changes, it is copied and each (index, value) is written in list order, so a later
        /// change to the same index wins. Example: [5, 6, 7] with changes (1, 9) then (1, 4) gives
        /// [5, 4, 7]. A facet that is not customised takes the uncustomised snapshot's buffer.
        /// </summary>
        internal static TypedIndexArray<T> applyFacetChanges<T>(HashSet<SnapshotFacet> isCustomized, adb prevCustomizedSnapshot, adb uncustomizedSnapshot, SnapshotFacet facet, List<ValueTuple<int, T>> changes, FSharpFunc<adb, TypedIndexArray<T>> bufSelector)
        {
            bool flag = isCustomized.Contains(facet);
            TypedIndexArray<T> result;
            if (flag)
            {
                bool flag2 = changes.Count == 0;
                if (flag2)
                {
                    result = bufSelector.Invoke(prevCustomizedSnapshot);
                }
                else
                {
                    TypedIndexArray<T> typedIndexArray = bufSelector.Invoke(prevCustomizedSnapshot);
                    // A fresh array is filled, so the previous snapshot's buffer is never written.
                    T[] array = ArrayModule.ZeroCreate<T>(typedIndexArray.rawArrayUnsafe.Length);
                    System.Array.Copy(typedIndexArray.rawArrayUnsafe, array, array.Length);
                    TypedIndexArray<T> typedIndexArray2 = new TypedIndexArray<T>(array);
                    foreach (ValueTuple<int, T> current in changes)
                    {
                        int item = current.Item1;
                        typedIndexArray2.rawArrayUnsafe[item] = current.Item2;
                    }

                    result = typedIndexArray2;
                }
            }
            else
            {
                result = bufSelector.Invoke(uncustomizedSnapshot);
            }

            return result;
        }

        /// <summary>
        /// Indexes schedule.byb.bww with calVersion.bwm. An index out of range makes the array
        /// access throw.
        /// </summary>
        internal static Calendars.ProcessedCalendar getProcessedCalendar(UnifiedSchedule<Calendars.ProcessedCalendar> schedule, UnifiedCalendarVersion calVersion)
        {
            int bwm = calVersion.bwm;
            return schedule.byb.bww.rawArrayUnsafe[bwm];
        }
    }
}
