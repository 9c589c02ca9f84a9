using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace UtilFs.Collections
{
    /// <summary>
    /// An array indexed by the ids of one kind of element (activities, relationships, snapshots,
    /// periods ...). rawArrayUnsafe is the array itself, not a copy: callers read and write its
    /// elements in place. Equality and hashing are structural, element by element, as for an F#
    /// array.
    /// </summary>
    [Serializable]
    public sealed class TypedIndexArray<T> : IStructuralEquatable
    {
        public readonly T[] rawArrayUnsafe;

        public TypedIndexArray(T[] rawArrayUnsafe)
        {
            this.rawArrayUnsafe = rawArrayUnsafe;
        }

        /// <summary>
        /// One shared empty array; with no elements it cannot be changed.
        /// </summary>
        public static TypedIndexArray<T> Empty { get; } = new TypedIndexArray<T>(System.Array.Empty<T>());

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is TypedIndexArray<T> other
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, rawArrayUnsafe, other.rawArrayUnsafe);

        public int GetHashCode(IEqualityComparer comp) =>
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, rawArrayUnsafe);

        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
}
