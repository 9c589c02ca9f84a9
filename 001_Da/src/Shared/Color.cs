/*
 * Stores three integer channels and defines equality, hashing, ordering and hex text on them. The
 * non-generic and structural overloads all forward to the typed members and ignore any comparer
 * passed in.
 */
using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// An RGB colour with value equality and ordering (red, then green, then blue), so records
    /// holding colours compare structurally.
    /// </summary>
    [Serializable]
    public readonly struct Color : IEquatable<Color>, IStructuralEquatable, IComparable<Color>, IComparable, IStructuralComparable
    {
        public int r { get; }
        public int g { get; }
        public int b { get; }

        public Color(int r, int g, int b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public override int GetHashCode() => HashCode.Combine(r, g, b);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();

        public int CompareTo(Color other)
        {
            int c = r.CompareTo(other.r);
            if (c != 0) return c;
            c = g.CompareTo(other.g);
            if (c != 0) return c;
            // Blue is reached only when red and green tie, so (10,20,5) sorts before (10,20,7).
            return b.CompareTo(other.b);
        }

        /// <summary>
        /// A non-Color argument makes the cast throw, whereas Equals(object) returns false for it.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((Color)obj);
        public int CompareTo(object obj, IComparer comp) => CompareTo((Color)obj);

        /// <summary>
        /// Each channel prints as at least two uppercase hex digits, so (255,128,0) gives
        /// "#FF8000"; channels above 255 print more digits.
        /// </summary>
        public override string ToString() => $"#{r:X2}{g:X2}{b:X2}";
    }
}
