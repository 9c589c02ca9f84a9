using System;

namespace Da
{
    public static partial class Program
    {
        internal sealed partial class ActivityFinishColorer
        {
            /// <summary>The instant the finishes count their minutes from.</summary>
            public DateTime baseDate;
            public Annotations.TimeColorer timeColorer;
            /// <summary>The remaining (forecast) finish of each activity, in minutes from baseDate.</summary>
            public UtilFs.Collections.TypedIndexArray<int> actRemFinishes;
            public UtilFs.Collections.TypedIndexArray<Types.ActivityParameters> activities;
        }
    }
}
