// Stand-in for the FSharp.Collections.ParallelSeq package, which is not served here: only the
// PSeqModule members that 001_Da calls, over PLINQ.
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;

namespace FSharp.Collections.ParallelSeq
{
    public static class PSeqModule
    {
        /// <summary>A parallel query over the sequence that keeps its order.</summary>
        public static ParallelQuery<T> ordered<T>(IEnumerable<T> source) => source.AsParallel().AsOrdered();

        /// <summary>Applies the function to every element in parallel.</summary>
        public static ParallelQuery<U> map<T, U>(FSharpFunc<T, U> mapping, IEnumerable<T> source) =>
            (source as ParallelQuery<T> ?? source.AsParallel()).Select(mapping.Invoke);
    }
}
