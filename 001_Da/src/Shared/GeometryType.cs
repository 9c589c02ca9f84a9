using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// What a callout is attached to in the network view: a vertex (Node, tag 0) or an edge
    /// (Edge, tag 1). Equal by case, so it can be part of a dictionary key.
    /// </summary>
    [Serializable]
    public sealed class GeometryType : IEquatable<GeometryType>, IStructuralEquatable
    {
        public int Tag { get; }

        private GeometryType(int tag)
        {
            Tag = tag;
        }

        public static GeometryType Node { get; } = new GeometryType(0);
        public static GeometryType Edge { get; } = new GeometryType(1);

        public bool IsEdge => Tag == 1;

        public bool Equals(GeometryType other) => other is not null && Tag == other.Tag;
        public override bool Equals(object obj) => Equals(obj as GeometryType);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as GeometryType);
        public override int GetHashCode() => Tag;
        public int GetHashCode(IEqualityComparer comp) => Tag;
        public override string ToString() => IsEdge ? "Edge" : "Node";
    }
}
