using System;
using System.Collections;
using System.Linq;

namespace Da.Shared
{
    /// <summary>
    /// The label of a timeline node: the short form shown in the list and the full form shown in
    /// its details. Equal when both forms hold equal fragments.
    /// </summary>
    [Serializable]
    public sealed class TimelineNodeDescription : IEquatable<TimelineNodeDescription>, IStructuralEquatable
    {
        public TextFragment[] desc { get; }
        public TextFragment[] fullDesc { get; }

        public TimelineNodeDescription(TextFragment[] desc, TextFragment[] fullDesc)
        {
            this.desc = desc;
            this.fullDesc = fullDesc;
        }

        // The names other files read the two forms by.
        public TextFragment[] agm => desc;
        public TextFragment[] agn => fullDesc;
        public TextFragment[] fragments => desc;

        public bool Equals(TimelineNodeDescription other) =>
            other is not null && desc.SequenceEqual(other.desc) && fullDesc.SequenceEqual(other.fullDesc);
        public override bool Equals(object obj) => Equals(obj as TimelineNodeDescription);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as TimelineNodeDescription);
        public override int GetHashCode() =>
            HashCode.Combine(StructuralComparisons.StructuralEqualityComparer.GetHashCode(desc), StructuralComparisons.StructuralEqualityComparer.GetHashCode(fullDesc));
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }
}
