using System;
using System.Collections;
using System.Windows;

namespace Da.Shared
{
    /// <summary>The icon shown beside a callout's title.</summary>
    public enum GeometrySubannotationIcon
    {
        None,
        Relationship,
        RelationshipAdd,
    }

    /// <summary>One line of a callout: a text and the push and pull it stands for.</summary>
    [Serializable]
    public sealed record GeometrySubannotationItem(string text, PushPullSummary summary);

    /// <summary>One titled block of a callout.</summary>
    [Serializable]
    public sealed record GeometrySubannotation(string title, string subtitle, GeometrySubannotationIcon icon, GeometrySubannotationItem[] items);

    /// <summary>A callout on the network view, placed at a vertex or an edge.</summary>
    [Serializable]
    public sealed record GeometryAnnotation(int id, GeometryType type, Point position, GeometrySubannotation[] subannotations)
    {
        public Point centerPoint => position;
    }

    /// <summary>
    /// The callouts of one timeline node, for the network layout renderingId: the annotation
    /// set they belong to, the callout id, and the scale of their push/pull bars.
    /// </summary>
    [Serializable]
    public sealed class GeometryCalloutData : IEquatable<GeometryCalloutData>, IStructuralEquatable
    {
        public Guid renderingId { get; }
        public Guid annotationSetId { get; }
        public int calloutId { get; }
        public double barScalar { get; }
        public GeometryAnnotation[] annotations { get; }

        public GeometryCalloutData(Guid renderingId, Guid annotationSetId, int calloutId, double barScalar, GeometryAnnotation[] annotations)
        {
            this.renderingId = renderingId;
            this.annotationSetId = annotationSetId;
            this.calloutId = calloutId;
            this.barScalar = barScalar;
            this.annotations = annotations;
        }

        public bool Equals(GeometryCalloutData other) =>
            other is not null
            && renderingId == other.renderingId
            && annotationSetId == other.annotationSetId
            && calloutId == other.calloutId
            && barScalar.Equals(other.barScalar)
            && StructuralComparisons.StructuralEqualityComparer.Equals(annotations, other.annotations);
        public override bool Equals(object obj) => Equals(obj as GeometryCalloutData);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as GeometryCalloutData);
        public override int GetHashCode() =>
            HashCode.Combine(renderingId, annotationSetId, calloutId, barScalar, StructuralComparisons.StructuralEqualityComparer.GetHashCode(annotations));
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    public static class GeometryCalloutDataModule
    {
        /// <summary>No callouts.</summary>
        public static GeometryCalloutData empty { get; } =
            new GeometryCalloutData(Guid.Empty, Guid.Empty, -1, 1.0, new GeometryAnnotation[0]);
    }
}
