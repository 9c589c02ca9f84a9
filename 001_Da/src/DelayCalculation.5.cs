/*
 * Models one activity as a graph node whose predecessors link to other nodes, each with a
 * relationship type.
 */
#nullable enable

namespace Da
{
    using System;
    using System.Collections.Generic;
    using Primavera;

    public static partial class DelayCalculation
    {
        [Serializable]
        public sealed record UnificationActivity
        {
            public string code { get; }
            public HashSet<string> names { get; }
            public List<(UnificationActivity, RelationshipType)> predecessors { get; }
            /// <summary>
            /// The only settable member; record equality and hash code include it, so changing it
            /// changes both.
            /// </summary>
            public VisitState visitState { get; set; }
            /// <summary>
            /// bdp, bdq and bdr return the same objects as code, names and predecessors.
            /// </summary>
            public string bdp => code;
            public HashSet<string> bdq => names;
            public List<(UnificationActivity, RelationshipType)> bdr => predecessors;
            public UnificationActivity(string code, HashSet<string> names, List<(UnificationActivity, RelationshipType)> predecessors, VisitState visitState) =>
                (this.code, this.names, this.predecessors, this.visitState) = (code, names, predecessors, visitState);
        }
    }
}
