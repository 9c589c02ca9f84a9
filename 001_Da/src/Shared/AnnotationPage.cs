/*
 * Gives a page of callout ids value semantics: two pages are equal when their ids match element by
 * element and in the same order, and the hash is taken over the array's contents.
 */
using System;
using System.Collections;
using System.Linq;

namespace Da.Shared
{
    /// <summary>One page of delay annotations: the ids of the callouts shown together.</summary>
    [Serializable]
    public sealed class AnnotationPage : IEquatable<AnnotationPage>, IStructuralEquatable
    {
        public int[] ids { get; }

        public AnnotationPage(int[] ids)
        {
            this.ids = ids;
        }

        public bool Equals(AnnotationPage other) => other is not null && ids.SequenceEqual(other.ids);
        public override bool Equals(object obj) => Equals(obj as AnnotationPage);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as AnnotationPage);
        /// <summary>
        /// Hashes the contents of ids rather than the array reference, so equal pages produce equal
        /// hashes.
        /// </summary>
        public override int GetHashCode() => StructuralComparisons.StructuralEqualityComparer.GetHashCode(ids);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }
}
