// Stand-in for the WPF types System.Windows.Point and System.Windows.Vector, which do not run on
// this machine: the members 001_Da uses, with WPF's arithmetic.
using System;

namespace System.Windows
{
    /// <summary>A position in two dimensions.</summary>
    public struct Point : IEquatable<Point>
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y) { X = x; Y = y; }

        public static Vector operator -(Point a, Point b) => new Vector(a.X - b.X, a.Y - b.Y);
        public static Point operator +(Point p, Vector v) => new Point(p.X + v.X, p.Y + v.Y);

        public bool Equals(Point other) => X.Equals(other.X) && Y.Equals(other.Y);
        public override bool Equals(object obj) => obj is Point p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => FormattableString.Invariant($"{X},{Y}");
    }

    /// <summary>A displacement in two dimensions.</summary>
    public struct Vector : IEquatable<Vector>
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector(double x, double y) { X = x; Y = y; }

        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>Scales the vector to length 1.</summary>
        public void Normalize()
        {
            double length = Length;
            X /= length;
            Y /= length;
        }

        public static Vector operator *(double s, Vector v) => new Vector(s * v.X, s * v.Y);

        public bool Equals(Vector other) => X.Equals(other.X) && Y.Equals(other.Y);
        public override bool Equals(object obj) => obj is Vector v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(X, Y);
    }
}
