using System.Collections.Generic;
using Microsoft.FSharp.Collections;

namespace Da
{
    public static class FSharpListExtensions
    {
        /// <summary>The items as an F# list, in the same order.</summary>
        public static FSharpList<T> ToFSharpList<T>(this IEnumerable<T> items) => ListModule.OfSeq(items);
    }
}
