using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace UtilFs.Collections
{
    /// <summary>
    /// Array helpers missing from FSharp.Core's Array module.
    /// </summary>
    public static class Array
    {
        /// <summary>
        /// Splits the items into runs of neighbours: a new chunk starts at an item when
        /// startsNewChunk previous item returns true. An empty array gives no chunks.
        /// For example, with "the two differ by more than 1", [1; 2; 5; 6; 9] gives
        /// [[1; 2]; [5; 6]; [9]].
        /// </summary>
        public static T[][] chunk<T>(FSharpFunc<T, FSharpFunc<T, bool>> startsNewChunk, T[] items)
        {
            var chunks = new List<T[]>();
            var current = new List<T>();
            for (int i = 0; i < items.Length; i++)
            {
                if (i > 0 && FSharpFunc<T, T>.InvokeFast(startsNewChunk, items[i - 1], items[i]))
                {
                    chunks.Add(current.ToArray());
                    current.Clear();
                }
                current.Add(items[i]);
            }
            if (current.Count > 0)
            {
                chunks.Add(current.ToArray());
            }
            return chunks.ToArray();
        }

        /// <summary>
        /// Applies f to every item and splits the results into the Ok values and the Error values,
        /// each paired with the index of the item it came from and kept in item order.
        /// </summary>
        public static Tuple<ValueTuple<int, TOk>[], ValueTuple<int, TErr>[]> partitionResulti<T, TOk, TErr>(FSharpFunc<T, FSharpResult<TOk, TErr>> f, T[] items)
        {
            var oks = new List<ValueTuple<int, TOk>>();
            var errors = new List<ValueTuple<int, TErr>>();
            for (int i = 0; i < items.Length; i++)
            {
                FSharpResult<TOk, TErr> result = f.Invoke(items[i]);
                if (result.IsOk)
                {
                    oks.Add((i, result.ResultValue));
                }
                else
                {
                    errors.Add((i, result.ErrorValue));
                }
            }
            return Tuple.Create(oks.ToArray(), errors.ToArray());
        }
    }

    /// <summary>
    /// Sequence helpers missing from FSharp.Core's Seq module.
    /// </summary>
    public static class Seq
    {
        /// <summary>
        /// The first element, or ValueNone for an empty sequence. Reads no further than the first
        /// element.
        /// </summary>
        public static FSharpValueOption<T> tryHeadv<T>(IEnumerable<T> source)
        {
            using (IEnumerator<T> e = source.GetEnumerator())
            {
                return e.MoveNext() ? FSharpValueOption<T>.NewValueSome(e.Current) : FSharpValueOption<T>.ValueNone;
            }
        }
    }

    /// <summary>
    /// Helpers for List&lt;T&gt; (F#'s ResizeArray).
    /// </summary>
    public static class ResizeArray
    {
        /// <summary>
        /// Sorts the list in place by the key of each element, with F# generic comparison of the
        /// keys. The sort is stable: elements with equal keys keep their order.
        /// </summary>
        public static void sortBy<T, TKey>(FSharpFunc<T, TKey> projection, List<T> list)
        {
            T[] sorted = list
                .Select(item => (key: projection.Invoke(item), item))
                .OrderBy(pair => pair.key, Comparer<TKey>.Create((a, b) => LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(a, b)))
                .Select(pair => pair.item)
                .ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                list[i] = sorted[i];
            }
        }
    }

    /// <summary>
    /// Numbers distinct keys in the order they are first seen: 0, 1, 2 ...
    /// </summary>
    public sealed class AutoIncrementDictionary<T>
    {
        private readonly Dictionary<T, int> ids = new Dictionary<T, int>(HashIdentity.Structural<T>());
        private readonly List<T> keys = new List<T>();

        /// <summary>
        /// The number of the key; a key not seen before gets the next number.
        /// </summary>
        public int GetOrIncrement(T key)
        {
            if (!ids.TryGetValue(key, out int id))
            {
                id = ids.Count;
                ids.Add(key, id);
                keys.Add(key);
            }
            return id;
        }

        /// <summary>The keys by number.</summary>
        public IReadOnlyList<T> Keys => keys;
    }
}
