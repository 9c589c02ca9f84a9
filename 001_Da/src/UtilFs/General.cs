using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace UtilFs
{
    /// <summary>
    /// General helpers: dictionary look-ups that return a value option, and small arithmetic.
    /// </summary>
    public static class General
    {
        /// <summary>
        /// The value stored under the key, or ValueNone when the key is absent.
        /// </summary>
        public static FSharpValueOption<V> tryGetValue<K, V>(IDictionary<K, V> dict, K key) =>
            dict.TryGetValue(key, out V value) ? FSharpValueOption<V>.NewValueSome(value) : FSharpValueOption<V>.ValueNone;

        /// <summary>
        /// The same look-up as tryGetValue.
        /// </summary>
        public static FSharpValueOption<V> tryGet<K, V>(IDictionary<K, V> dict, K key) => tryGetValue(dict, key);

        /// <summary>
        /// The same look-up as tryGetValue, under the name one caller reads.
        /// </summary>
        public static FSharpValueOption<V> __na0737b51f2201b12c048cd47<K, V>(IDictionary<K, V> dict, K key) => tryGetValue(dict, key);

        /// <summary>
        /// The smallest of nine values.
        /// </summary>
        public static int min9(int a, int b, int c, int d, int e, int f, int g, int h, int i) =>
            Math.Min(Math.Min(Math.Min(Math.Min(a, b), Math.Min(c, d)), Math.Min(Math.Min(e, f), Math.Min(g, h))), i);
    }

    /// <summary>
    /// Helpers for value options missing from FSharp.Core's ValueOption module.
    /// </summary>
    public static class ValueOption
    {
        /// <summary>
        /// The value, or defaultValue for ValueNone.
        /// </summary>
        public static T getOrElse<T>(T defaultValue, FSharpValueOption<T> option) =>
            option.IsSome ? option.Item : defaultValue;
    }
}
