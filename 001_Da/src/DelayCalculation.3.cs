/*
 * Defines the result types for a load of schedule data. LoadFailure is a two-case union: a
 * ParseScheduleError, or AdvancedScheduleFeatureStats for a schedule that uses unsupported
 * features. LoadFailureInfo pairs each SnapshotToLoad with its LoadFailure. LoadedDataset holds
 * project infos, schedules, a base date, an identifier string and a load duration.
 * ScheduleWithSnapshots pairs a unified schedule with a snapshot array. Each type gets its values
 * through a constructor and exposes them only through getters. Equality and hashing are
 * structural: each Equals overload compares field by field, and GetHashCode folds each field's
 * hash into a running value with shifts and an additive constant.
 */
namespace Da
{
    public static partial class DelayCalculation
    {
        [System.Serializable, System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        public abstract partial class LoadFailure : System.IEquatable<LoadFailure>, System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// True for the ParseError case. Tag and both Equals methods treat every value that is
            /// not UsesUnsupportedFeatures as ParseError, so this is always the opposite of
            /// IsUsesUnsupportedFeatures.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), System.Diagnostics.DebuggerNonUserCode]
            public bool IsParseError
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this is LoadFailure.ParseError;
                }
            }

            /// <summary>
            /// The case constructors are internal, so code outside the assembly builds this case
            /// through this factory. The stats object is stored as passed, and its case index 1
            /// matches the value Tag returns.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            public static LoadFailure NewUsesUnsupportedFeatures(Primavera.XerParser.AdvancedScheduleFeatureStats item)
            {
                return new LoadFailure.UsesUnsupportedFeatures(item);
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), System.Diagnostics.DebuggerNonUserCode]
            public bool IsUsesUnsupportedFeatures
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this is LoadFailure.UsesUnsupportedFeatures;
                }
            }

            /// <summary>
            /// The case number that both Equals methods use to confirm that two values are the same
            /// case before casting. It is 1 for UsesUnsupportedFeatures and 0 for anything else,
            /// matching the case indexes in the CompilationMapping attributes.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), System.Diagnostics.DebuggerNonUserCode]
            public int Tag
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return (this is LoadFailure.UsesUnsupportedFeatures ? 1 : 0);
                }
            }

            /// <summary>
            /// Called by the DebuggerDisplay attributes on the base type and both cases, with nq,
            /// so the debugger shows the F# structured-print text without surrounding quotes.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName, System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LoadFailure, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Uses F# %A structured printing, so the text shows the case name and its item rather
            /// than the type name alone.
            /// </summary>
            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LoadFailure, string>, Microsoft.FSharp.Core.Unit, string, string, LoadFailure>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Mixes the case number into the item's hash, so that two cases whose items hash alike
            /// still get different results. The item is hashed through comp, so nested values
            /// follow the caller's comparer.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    if (this is LoadFailure.ParseError)
                    {
                        var parseError = (LoadFailure.ParseError) this;
                        num = 0;
                        // With num = 0 both shift terms are zero, so a ParseError hashes to
                        // -1640531527 plus its item's hash. The int addition wraps on overflow in
                        // the default unchecked context.
                        int num2 = -1640531527 + (parseError.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        return num2;
                    }
                    var uses = (LoadFailure.UsesUnsupportedFeatures) this;
                    num = 1;
                    // Here num = 1 gives (1 << 6) + (1 >> 2) = 64 + 0 = 64. If both items hash to
                    // h, a ParseError gives h - 1640531527 and a UsesUnsupportedFeatures gives h -
                    // 1640531527 + 64.
                    int num3 = -1640531527 + (uses.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    return num3;
                }
                return 0;
            }

            /// <summary>
            /// Uses the F# generic equality comparer, so this hash agrees with the typed Equals and
            /// with Equals(object, comp) under that comparer.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false when obj is null, is not a LoadFailure, or is the other case.
            /// Otherwise it compares the two items through their comparer-taking Equals, so nested
            /// structures follow comp.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    var other = obj as LoadFailure;
                    if (other != null)
                    {
                        int tag = ((LoadFailure) this) is LoadFailure.UsesUnsupportedFeatures ? 1 : 0;
                        int num2 = ((LoadFailure) other) is LoadFailure.UsesUnsupportedFeatures ? 1 : 0;
                        // The case numbers must match before the casts below. Without this check,
                        // casting other to ParseError when it is UsesUnsupportedFeatures would
                        // throw InvalidCastException instead of returning false.
                        if (tag == num2)
                        {
                            if (this is LoadFailure.ParseError)
                            {
                                var parseError = (LoadFailure.ParseError) this;
                                var parseError2 = (LoadFailure.ParseError) other;
                                var item = parseError.item;
                                var item2 = parseError2.item;
                                return item.Equals(item2, comp);
                            }
                            var uses = (LoadFailure.UsesUnsupportedFeatures) this;
                            var uses2 = (LoadFailure.UsesUnsupportedFeatures) other;
                            var num4 = uses.item;
                            var num5 = uses2.item;
                            return num4.Equals(num5, comp);
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Follows the same steps as Equals(object, comp): null gives false, then the case
            /// numbers are checked, then the items. The items are compared with their own
            /// single-argument Equals, with no comparer passed.
            /// </summary>
            public bool Equals(LoadFailure obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        LoadFailure failure = this;
                        bool condition = failure is LoadFailure.UsesUnsupportedFeatures;
                        int num = condition ? 1 : 0;
                        LoadFailure failure2 = obj;
                        bool flag2 = failure2 is LoadFailure.UsesUnsupportedFeatures;
                        int num2 = flag2 ? 1 : 0;
                        if (num == num2)
                        {
                            if (this is LoadFailure.ParseError)
                            {
                                var parseError = (LoadFailure.ParseError) this;
                                var parseError2 = (LoadFailure.ParseError) obj;
                                var flag = parseError.item.Equals(parseError2.item);
                                return flag;
                            }
                            var uses = (LoadFailure.UsesUnsupportedFeatures) this;
                            var uses2 = (LoadFailure.UsesUnsupportedFeatures) obj;
                            return uses.item.Equals(uses2.item);
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// The as cast yields null for a null obj or any other type, and either gives false.
            /// Every other value goes to the typed Equals. Because the method is sealed, both cases
            /// share this behaviour.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var other = obj as LoadFailure;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }

            /// <summary>
            /// Carries the parser's error value in a readonly field that only the internal
            /// constructor sets. The field is hidden from the debugger and is shown through Item
            /// and ParseErrorDebugProxy instead.
            /// </summary>
            [System.Serializable, System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(LoadFailure.ParseErrorDebugProxy)), System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class ParseError : LoadFailure
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly Primavera.XerParser.ParseScheduleError item;

                [System.Diagnostics.DebuggerNonUserCode]
                internal ParseError(Primavera.XerParser.ParseScheduleError item)
                {
                    this.item = item;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0), System.Diagnostics.DebuggerNonUserCode]
                public Primavera.XerParser.ParseScheduleError Item
                {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }
            }

            /// <summary>
            /// Carries the statistics object that explains why the schedule was rejected. As in
            /// ParseError, the readonly field is set once and is shown through Item and the debug
            /// proxy.
            /// </summary>
            [System.Serializable, System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(LoadFailure.UsesUnsupportedFeaturesDebugProxy)), System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class UsesUnsupportedFeatures : LoadFailure
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly Primavera.XerParser.AdvancedScheduleFeatureStats item;

                [System.Diagnostics.DebuggerNonUserCode]
                internal UsesUnsupportedFeatures(Primavera.XerParser.AdvancedScheduleFeatureStats item)
                {
                    this.item = item;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0), System.Diagnostics.DebuggerNonUserCode]
                public Primavera.XerParser.AdvancedScheduleFeatureStats Item
                {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }
            }

            /// <summary>
            /// The debugger view named by ParseError's DebuggerTypeProxy attribute. It shows one
            /// Item property, read from the wrapped case, in place of the hidden field.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class ParseErrorDebugProxy
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal LoadFailure.ParseError _obj;

                [System.Diagnostics.DebuggerNonUserCode]
                public ParseErrorDebugProxy(LoadFailure.ParseError obj)
                {
                    this._obj = obj;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0), System.Diagnostics.DebuggerNonUserCode]
                public Primavera.XerParser.ParseScheduleError Item {[System.Diagnostics.DebuggerNonUserCode]get { return this._obj.Item; } }
            }

            /// <summary>
            /// The debugger view for UsesUnsupportedFeatures, built the same way as
            /// ParseErrorDebugProxy. It keeps a reference to the case and reads Item through it.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class UsesUnsupportedFeaturesDebugProxy
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal LoadFailure.UsesUnsupportedFeatures _obj;

                [System.Diagnostics.DebuggerNonUserCode]
                public UsesUnsupportedFeaturesDebugProxy(LoadFailure.UsesUnsupportedFeatures obj)
                {
                    this._obj = obj;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0), System.Diagnostics.DebuggerNonUserCode]
                public Primavera.XerParser.AdvancedScheduleFeatureStats Item {[System.Diagnostics.DebuggerNonUserCode]get {return this._obj.Item; } }
            }
        }

        /// <summary>
        /// Record that pairs each SnapshotToLoad with its LoadFailure in one array. The array is
        /// stored as passed, not copied, so later changes the caller makes to it show through
        /// problemsByProject and change the Equals and GetHashCode results.
        /// </summary>
        [System.Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class LoadFailureInfo : System.IEquatable<LoadFailureInfo>, System.Collections.IStructuralEquatable
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal System.Tuple<SnapshotToLoad, LoadFailure>[] _problemsByProject;

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public System.Tuple<SnapshotToLoad, LoadFailure>[] problemsByProject
            {
                get
                {
                    return this._problemsByProject;
                }
            }

            public LoadFailureInfo(System.Tuple<SnapshotToLoad, LoadFailure>[] problemsByProject)
            {
                this._problemsByProject = problemsByProject;
            }

            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LoadFailureInfo, string>, Microsoft.FSharp.Core.Unit, string, string, LoadFailureInfo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// num is 0, so the shift terms add nothing. The result is -1640531527 plus the F#
            /// generic hash of the array, which is computed from its tuples rather than its
            /// reference, so two arrays with equal contents hash alike.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num3 = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer<System.Tuple<SnapshotToLoad, LoadFailure>[]>(comp, this._problemsByProject) + ((num << 6) + (num >> 2)));
                    return num3;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// F# generic equality compares the two arrays element by element, and each tuple by
            /// its two components through comp. Arrays of different lengths are unequal, and two
            /// null arrays compare equal.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    var other = obj as LoadFailureInfo;
                    if (other != null)
                    {
                        var flag = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer<System.Tuple<SnapshotToLoad, LoadFailure>[]>(comp, this._problemsByProject, other._problemsByProject);
                        return flag;
                    }
                    return false;
                }
                return obj == null;
            }

            public bool Equals(LoadFailureInfo obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // The ER form of F# generic equality treats NaN as equal to itself. The
                        // element-by-element comparison of tuples is otherwise the same as in the
                        // comparer overload.
                        var flag = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER<System.Tuple<SnapshotToLoad, LoadFailure>[]>(this._problemsByProject, obj._problemsByProject);
                        return flag;
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                var other = obj as LoadFailureInfo;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Record for a loaded dataset. Both TypedIndexArray values are stored as passed, so the
        /// record shares them with whoever built it.
        /// </summary>
        [System.Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class LoadedDataset : System.IEquatable<LoadedDataset>, System.Collections.IStructuralEquatable
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal UtilFs.Collections.TypedIndexArray<Primavera.ProjectInfo> _projectInfos;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal UtilFs.Collections.TypedIndexArray<Primavera.Schedule> _schedules;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal System.DateTime _baseDate;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string _datasetIdForCalloutPersistence;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal System.TimeSpan _loadTime;

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public UtilFs.Collections.TypedIndexArray<Primavera.ProjectInfo> projectInfos
            {
                get
                {
                    return this._projectInfos;
                }
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public UtilFs.Collections.TypedIndexArray<Primavera.Schedule> schedules
            {
                get
                {
                    return this._schedules;
                }
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public System.DateTime baseDate
            {
                get
                {
                    return this._baseDate;
                }
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public string datasetIdForCalloutPersistence
            {
                get
                {
                    return this._datasetIdForCalloutPersistence;
                }
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public System.TimeSpan loadTime
            {
                get
                {
                    return this._loadTime;
                }
            }

            public LoadedDataset(UtilFs.Collections.TypedIndexArray<Primavera.ProjectInfo> projectInfos, UtilFs.Collections.TypedIndexArray<Primavera.Schedule> schedules, System.DateTime baseDate, string datasetIdForCalloutPersistence, System.TimeSpan loadTime)
            {
                this._projectInfos = projectInfos;
                this._schedules = schedules;
                this._baseDate = baseDate;
                this._datasetIdForCalloutPersistence = datasetIdForCalloutPersistence;
                this._loadTime = loadTime;
            }

            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<LoadedDataset, string>, Microsoft.FSharp.Core.Unit, string, string, LoadedDataset>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Folds the five fields in reverse declaration order, so projectInfos is mixed in
            /// last. Each step computes -1640531527 + fieldHash + (prev &lt;&lt; 6) + (prev
            /// &gt;&gt; 2), with prev starting at 0. The first step therefore gives -1640531527
            /// plus the hash of loadTime, and the result feeds the identifier step.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num3 = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer<System.TimeSpan>(comp, this._loadTime) + ((num << 6) + (num >> 2)));
                    int num4 = -1640531527;
                    // A null identifier adds 0. A non-null one uses string.GetHashCode, which
                    // ignores comp; this matches the ordinal string.Equals that both Equals
                    // methods apply to this field.
                    int num5 = num4 + (((this._datasetIdForCalloutPersistence != null) ? ((object) this._datasetIdForCalloutPersistence).GetHashCode() : 0) + ((num3 << 6) + (num3 >> 2)));
                    int num6 = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer<System.DateTime>(comp, this._baseDate) + ((num5 << 6) + (num5 >> 2)));
                    int num7 = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer<UtilFs.Collections.TypedIndexArray<Primavera.Schedule>>(comp, this._schedules) + ((num6 << 6) + (num6 >> 2)));
                    int num8 = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer<UtilFs.Collections.TypedIndexArray<Primavera.ProjectInfo>>(comp, this._projectInfos) + ((num7 << 6) + (num7 >> 2)));
                    return num8;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares fields in declaration order: projectInfos, schedules, baseDate, the
            /// identifier, then loadTime. It returns false at the first mismatch, so later fields
            /// are not examined once an earlier one differs.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    var other = obj as LoadedDataset;
                    if (other != null)
                    {
                        if (Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer<UtilFs.Collections.TypedIndexArray<Primavera.ProjectInfo>>(comp, this._projectInfos, other._projectInfos))
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer<UtilFs.Collections.TypedIndexArray<Primavera.Schedule>>(comp, this._schedules, other._schedules))
                            {
                                // DateTime.Equals compares ticks only, so two base dates with the
                                // same ticks but a different DateTimeKind are treated as equal.
                                if (System.DateTime.Equals(this._baseDate, other._baseDate))
                                {
                                    // The static string.Equals is ordinal and accepts null. Two
                                    // null identifiers are equal; one null and one non-null are
                                    // not.
                                    if (string.Equals(this._datasetIdForCalloutPersistence, other._datasetIdForCalloutPersistence))
                                    {
                                        var flag = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer<System.TimeSpan>(comp, this._loadTime, other._loadTime);
                                        return flag;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Checks the fields in the same order as the comparer overload. The array and TimeSpan
            /// fields go through F# ER generic equality, and baseDate and the identifier are
            /// compared as in the comparer overload.
            /// </summary>
            public bool Equals(LoadedDataset obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER<UtilFs.Collections.TypedIndexArray<Primavera.ProjectInfo>>(this._projectInfos, obj._projectInfos))
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER<UtilFs.Collections.TypedIndexArray<Primavera.Schedule>>(this._schedules, obj._schedules))
                            {
                                if (System.DateTime.Equals(this._baseDate, obj._baseDate))
                                {
                                    if (string.Equals(this._datasetIdForCalloutPersistence, obj._datasetIdForCalloutPersistence))
                                    {
                                        return Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER<System.TimeSpan>(this._loadTime, obj._loadTime);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                var other = obj as LoadedDataset;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Record that pairs a unified schedule, built over processed calendars, with a
        /// TypedIndexArray of snapshots. Both are stored by reference, as passed to the
        /// constructor.
        /// </summary>
        [System.Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class ScheduleWithSnapshots : System.IEquatable<ScheduleWithSnapshots>, System.Collections.IStructuralEquatable
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Types.UnifiedSchedule<Calendars.ProcessedCalendar> _schedule;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal UtilFs.Collections.TypedIndexArray<Types.adb> _snapshots;

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public Types.UnifiedSchedule<Calendars.ProcessedCalendar> schedule
            {
                get
                {
                    return this._schedule;
                }
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public UtilFs.Collections.TypedIndexArray<Types.adb> snapshots
            {
                get
                {
                    return this._snapshots;
                }
            }

            /// <summary>
            /// Internal alias that returns the same schedule reference as the schedule property.
            /// </summary>
            internal Types.UnifiedSchedule<Calendars.ProcessedCalendar> bcp => this._schedule;
            /// <summary>
            /// Internal alias that returns the same snapshot array as the snapshots property.
            /// </summary>
            internal UtilFs.Collections.TypedIndexArray<Types.adb> bcq => this._snapshots;

            public ScheduleWithSnapshots(Types.UnifiedSchedule<Calendars.ProcessedCalendar> schedule, UtilFs.Collections.TypedIndexArray<Types.adb> snapshots)
            {
                this._schedule = schedule;
                this._snapshots = snapshots;
            }

            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ScheduleWithSnapshots, string>, Microsoft.FSharp.Core.Unit, string, string, ScheduleWithSnapshots>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Hashes snapshots first, then mixes in the schedule. The first step is -1640531527
            /// plus the snapshots hash. The second is -1640531527 plus the schedule's
            /// GetHashCode(comp), plus that first value shifted left by 6, plus the first value
            /// shifted right by 2.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num3 = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer<UtilFs.Collections.TypedIndexArray<Types.adb>>(comp, this._snapshots) + ((num << 6) + (num >> 2)));
                    int num5 = -1640531527 + (this._schedule.GetHashCode(comp) + ((num3 << 6) + (num3 >> 2)));
                    return num5;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    var other = obj as ScheduleWithSnapshots;
                    if (other != null)
                    {
                        var schedule = this._schedule;
                        var schedule2 = other._schedule;
                        // The schedule is compared first, through its comparer-taking Equals. The
                        // snapshot arrays are compared only when the schedules match.
                        if (schedule.Equals(schedule2, comp))
                        {
                            var flag = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer<UtilFs.Collections.TypedIndexArray<Types.adb>>(comp, this._snapshots, other._snapshots);
                            return flag;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public bool Equals(ScheduleWithSnapshots obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Uses the schedule's single-argument Equals, then compares the snapshot
                        // arrays with F# ER generic equality.
                        if (this._schedule.Equals(obj._schedule))
                        {
                            var flag = Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER<UtilFs.Collections.TypedIndexArray<Types.adb>>(this._snapshots, obj._snapshots);
                            return flag;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                var other = obj as ScheduleWithSnapshots;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        [System.Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class uu : System.IEquatable<uu>, System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// ScheduleWithSnapshots is a class, so this field refers to a shared instance; it does
            /// not hold a copy.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal ScheduleWithSnapshots bcr;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal UtilFs.Collections.TypedIndexArray<aj> bcs;
        }
    }
}
