/*
 * Models a closed set of six colouring modes as static singleton instances, each holding a tag
 * from 0 to 5. Equality and hashing use only the tag, and ToString looks up the name by tag.
 */
using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>
    /// What the network view colours its activities by.
    /// </summary>
    [Serializable]
    public sealed class ColorsMode : IEquatable<ColorsMode>, IStructuralEquatable
    {
        /// <summary>
        /// Indexed by Tag, so the order here must match the tags given to the static instances
        /// below.
        /// </summary>
        private static readonly string[] names = { "NoColors", "WbsColors", "CalendarColors", "ConstraintColors", "StartDateColors", "FinishDateColors" };

        /// <summary>The case number, from 0 in the order the cases are declared.</summary>
        public int Tag { get; }

        /// <summary>
        /// Private, so only the static properties below create instances here; Equals compares Tag
        /// rather than references.
        /// </summary>
        private ColorsMode(int tag)
        {
            Tag = tag;
        }

        public static ColorsMode NoColors { get; } = new ColorsMode(0);
        public static ColorsMode WbsColors { get; } = new ColorsMode(1);
        public static ColorsMode CalendarColors { get; } = new ColorsMode(2);
        public static ColorsMode ConstraintColors { get; } = new ColorsMode(3);
        public static ColorsMode StartDateColors { get; } = new ColorsMode(4);
        public static ColorsMode FinishDateColors { get; } = new ColorsMode(5);

        public bool Equals(ColorsMode other) => other is not null && Tag == other.Tag;
        public override bool Equals(object obj) => Equals(obj as ColorsMode);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as ColorsMode);
        public override int GetHashCode() => Tag;
        public int GetHashCode(IEqualityComparer comp) => Tag;
        /// <summary>
        /// For example, StartDateColors has Tag 4 and prints as "StartDateColors".
        /// </summary>
        public override string ToString() => names[Tag];
    }
}
