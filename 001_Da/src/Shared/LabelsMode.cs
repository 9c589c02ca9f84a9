/*
 * Models a closed set of three label modes, each a shared instance holding a tag from 0 to 2;
 * equality and hashing compare tags, not references, and ToString looks up the name by tag.
 */
using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// How the network view labels its activities.
    /// </summary>
    [Serializable]
    public sealed class LabelsMode : IEquatable<LabelsMode>, IStructuralEquatable
    {
        /// <summary>
        /// Indexed by Tag, so the order must match the tags given below; for example, Tag 1 gives
        /// "ActCodeOnly".
        /// </summary>
        private static readonly string[] names = { "NoLabel", "ActCodeOnly", "ActCodeAndName" };

        /// <summary>The case number, from 0 in the order the cases are declared.</summary>
        public int Tag { get; }

        private LabelsMode(int tag)
        {
            Tag = tag;
        }

        public static LabelsMode NoLabel { get; } = new LabelsMode(0);
        public static LabelsMode ActCodeOnly { get; } = new LabelsMode(1);
        public static LabelsMode ActCodeAndName { get; } = new LabelsMode(2);

        /// <summary>
        /// A null or a non-LabelsMode object (through the cast in the overloads below) is never
        /// equal.
        /// </summary>
        public bool Equals(LabelsMode other) => other is not null && Tag == other.Tag;
        public override bool Equals(object obj) => Equals(obj as LabelsMode);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as LabelsMode);
        public override int GetHashCode() => Tag;
        public int GetHashCode(IEqualityComparer comp) => Tag;
        public override string ToString() => names[Tag];
    }
}
