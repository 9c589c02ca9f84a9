using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Types;

namespace WbsTrees
{
    /// <summary>
    /// A node of a WBS tree the view can walk.
    /// </summary>
    public interface IWbsNode
    {
        /// <summary>
        /// Every node below this one, depth first, each before its own children; not the node
        /// itself.
        /// </summary>
        IEnumerable<IWbsNode> Descendants();
    }

    /// <summary>
    /// How activities of a WBS node are labelled: the node whose colour and name label them
    /// (the node itself or one of its ancestors), that colour and that name.
    /// </summary>
    [Serializable]
    public sealed class WbsNodeLabel : IStructuralEquatable
    {
        public WbsNodeLabel(int labelNodeId, Da.Shared.Color color, string name)
        {
            this.labelNodeId = labelNodeId;
            this.color = color;
            this.name = name;
        }

        public readonly int labelNodeId;
        public readonly Da.Shared.Color color;
        public readonly string name;

        public int bru => labelNodeId;

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is WbsNodeLabel other && labelNodeId == other.labelNodeId && color.Equals(other.color) && string.Equals(name, other.name);

        public int GetHashCode(IEqualityComparer comp) => HashCode.Combine(labelNodeId, color, name);

        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The view of one WBS node: its id, code, label and child nodes. Equality is structural,
    /// children included.
    /// </summary>
    [Serializable]
    public sealed class WbsNodeView : IWbsNode, IStructuralEquatable, IEquatable<WbsNodeView>
    {
        public WbsNodeView(int id, string code, WbsNodeLabel label, WbsNodeView[] children)
        {
            Id = id;
            this.code = code;
            this.label = label;
            this.children = children;
        }

        public int Id { get; }
        public readonly string code;
        public readonly WbsNodeLabel label;
        public readonly WbsNodeView[] children;

        public string brw => code;
        public WbsNodeLabel brz => label;

        public IEnumerable<IWbsNode> Descendants()
        {
            foreach (WbsNodeView child in children)
            {
                yield return child;
                foreach (IWbsNode descendant in child.Descendants())
                {
                    yield return descendant;
                }
            }
        }

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is WbsNodeView other
            && Id == other.Id
            && string.Equals(code, other.code)
            && label.Equals(other.label, comp)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, children, other.children);

        public int GetHashCode(IEqualityComparer comp) =>
            HashCode.Combine(Id, code, label.GetHashCode(comp), LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, children));

        public bool Equals(WbsNodeView other) => Equals(other, LanguagePrimitives.GenericEqualityComparer);

        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Functions over the unified WBS tree.
    /// </summary>
    public static class WbsTree
    {
        /// <summary>
        /// The deepest node that is an ancestor of both nodes (a node counts as its own ancestor),
        /// so two nodes in one branch give the higher of the two, and any two nodes at worst give
        /// the root.
        /// </summary>
        public static UnifiedWbsNode getDeepestCommonAncestor(UnifiedWbsNode a, UnifiedWbsNode b)
        {
            while (a.Depth > b.Depth) a = a.Parent;
            while (b.Depth > a.Depth) b = b.Parent;
            while (a.Id != b.Id)
            {
                a = a.Parent;
                b = b.Parent;
            }
            return a;
        }
    }
}
