/*
 * Identifies an element by a section index and an element index, with value equality and a
 * lexicographic ordering. The object and structural overloads forward to the typed members and
 * ignore the comparer passed in.
 */
using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// Points at one element of a sectioned list: the section, then the element within it.
    /// Handles compare by section first, then by element.
    /// </summary>
    [Serializable]
    public readonly struct ElementHandle : IEquatable<ElementHandle>, IStructuralEquatable, IComparable<ElementHandle>, IComparable, IStructuralComparable
    {
        public int sectionIdx { get; }
        public int elementIdx { get; }

        public ElementHandle(int sectionIdx, int elementIdx)
        {
            this.sectionIdx = sectionIdx;
            this.elementIdx = elementIdx;
        }

        public bool Equals(ElementHandle other) => sectionIdx == other.sectionIdx && elementIdx == other.elementIdx;
        public override bool Equals(object obj) => obj is ElementHandle other && Equals(other);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public override int GetHashCode() => HashCode.Combine(sectionIdx, elementIdx);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();

        public int CompareTo(ElementHandle other)
        {
            int c = sectionIdx.CompareTo(other.sectionIdx);
            // The element index decides only within one section, so (1,9) sorts before (2,0), and
            // (2,0) before (2,3).
            return c != 0 ? c : elementIdx.CompareTo(other.elementIdx);
        }

        /// <summary>
        /// Casting a boxed value that is not an ElementHandle throws, so this overload cannot order
        /// values of other types.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((ElementHandle)obj);
        public int CompareTo(object obj, IComparer comp) => CompareTo((ElementHandle)obj);
    }
}
