using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace UtilFsCandidates
{
    /// <summary>
    /// Array helpers not yet settled into UtilFs.Collections.
    /// </summary>
    public static class Array
    {
        /// <summary>
        /// A new array: the items followed by item.
        /// </summary>
        public static T[] add<T>(T item, T[] items)
        {
            var result = new T[items.Length + 1];
            System.Array.Copy(items, result, items.Length);
            result[items.Length] = item;
            return result;
        }

        /// <summary>
        /// A new array: the items followed by first and then second.
        /// </summary>
        public static A[] add2<A, B>(A first, B second, A[] items) where B : A
        {
            var result = new A[items.Length + 2];
            System.Array.Copy(items, result, items.Length);
            result[items.Length] = first;
            result[items.Length + 1] = second;
            return result;
        }

        /// <summary>
        /// The item at the index, or ValueNone when the index is outside the array (negative
        /// indexes included).
        /// </summary>
        public static FSharpValueOption<T> tryItemv<T>(int index, T[] items) =>
            index >= 0 && index < items.Length ? FSharpValueOption<T>.NewValueSome(items[index]) : FSharpValueOption<T>.ValueNone;
    }

    /// <summary>
    /// Sequence helpers not yet settled into UtilFs.Collections.
    /// </summary>
    public static class Seq
    {
        /// <summary>
        /// At most count elements from the start; fewer when the sequence is shorter.
        /// </summary>
        public static IEnumerable<T> tryTake<T>(int count, IEnumerable<T> source) => source.Take(count);

        /// <summary>
        /// The values chooser returns ValueSome for, in order.
        /// </summary>
        public static IEnumerable<U> choosev<T, U>(FSharpFunc<T, FSharpValueOption<U>> chooser, IEnumerable<T> source)
        {
            foreach (T item in source)
            {
                FSharpValueOption<U> chosen = chooser.Invoke(item);
                if (chosen.IsSome)
                {
                    yield return chosen.Item;
                }
            }
        }
    }

    /// <summary>
    /// Helpers for TypedIndexArray.
    /// </summary>
    public static class TIArray
    {
        /// <summary>
        /// Calls action on every element, in index order.
        /// </summary>
        public static void iter<T>(FSharpFunc<T, Unit> action, TypedIndexArray<T> items)
        {
            foreach (T item in items.rawArrayUnsafe)
            {
                action.Invoke(item);
            }
        }
    }
}
