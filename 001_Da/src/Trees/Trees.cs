using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Da.Trees
{
    /// <summary>
    /// One link of a chain of activities: the activity and the relationship that leads to it from
    /// the previous link (ValueNone for the first link).
    /// </summary>
    public sealed class ChainLink
    {
        public ChainLink(int activityIndex, FSharpValueOption<int> predRelationshipIndex)
        {
            ActivityIndex = activityIndex;
            PredRelationshipIndex = predRelationshipIndex;
        }

        public int ActivityIndex { get; }
        public FSharpValueOption<int> PredRelationshipIndex { get; }

        public int bpi => ActivityIndex;
        public FSharpValueOption<int> bpj => PredRelationshipIndex;
    }

    /// <summary>
    /// An edge of the network drawn as a tree, as seen from the node that holds it: the drawn
    /// edge's id (ParentToChildRelationshipRowIndex, negative when there is none), its
    /// relationship id (PredRelationshipRowIndex) and the node at its far end.
    /// </summary>
    public sealed class TreeEdge
    {
        public TreeEdge(int parentToChildRelationshipRowIndex, int predRelationshipRowIndex, TreeNode treeEdgeChildNode)
        {
            ParentToChildRelationshipRowIndex = parentToChildRelationshipRowIndex;
            PredRelationshipRowIndex = predRelationshipRowIndex;
            TreeEdgeChildNode = treeEdgeChildNode;
        }

        public int ParentToChildRelationshipRowIndex { get; }
        public int PredRelationshipRowIndex { get; }
        public TreeNode TreeEdgeChildNode { get; }

        public int bpk => ParentToChildRelationshipRowIndex;
        public int bpl => PredRelationshipRowIndex;
        public TreeNode bpn => TreeEdgeChildNode;
    }

    /// <summary>
    /// A node of the network drawn as a tree: its vertex number, its edge lists, the edge from its
    /// father and its Reingold-Tilford layout values.
    /// </summary>
    public sealed class TreeNode
    {
        public TreeNode(int this_t_no, object data, List<TreeEdge> parentIds, List<TreeEdge> brotherIds,
            FSharpValueOption<TreeEdge> father, List<TreeEdge> commentIds, ReingoldTilfordValues fatherNData)
        {
            VertexId = this_t_no;
            this.data = data;
            this.parentIds = parentIds;
            this.brotherIds = brotherIds;
            this.father = father;
            this.commentIds = commentIds;
            this.fatherNData = fatherNData;
        }

        public int VertexId { get; }
        /// <summary>The ids of the activities drawn on the vertex, in layout order (an int[]).</summary>
        public readonly object data;
        /// <summary>The edges from the node's predecessors drawn as tree edges.</summary>
        public readonly List<TreeEdge> parentIds;
        /// <summary>The edges from the node's predecessors drawn as non-tree edges.</summary>
        public readonly List<TreeEdge> brotherIds;
        /// <summary>The tree edge from the node's father in the layout; none for a root.</summary>
        public readonly FSharpValueOption<TreeEdge> father;
        /// <summary>The edges to the node's successors.</summary>
        public readonly List<TreeEdge> commentIds;
        public readonly ReingoldTilfordValues fatherNData;

        public int bpo => VertexId;
        public List<TreeEdge> bpq => parentIds;
        public List<TreeEdge> bpr => brotherIds;

        /// <summary>
        /// The shared placeholder node (number -9999), built in Da.Startup.Trees.
        /// </summary>
        public static TreeNode emptyNode => Da.Startup.Trees.emptyNodeRaw;
    }

    /// <summary>
    /// The working values of the Reingold-Tilford tree layout for one node; the layout changes
    /// them in place.
    /// </summary>
    public sealed class ReingoldTilfordValues
    {
        public ReingoldTilfordValues(TreeNode father, double mod, double preliminary, double shift, double change,
            double prelim, double prelimx, double modI)
        {
            this.father = father;
            this.mod = mod;
            this.preliminary = preliminary;
            this.shift = shift;
            this.change = change;
            this.prelim = prelim;
            this.prelimx = prelimx;
            this.modI = modI;
        }

        /// <summary>The layout's ancestor of the node (itself at the start).</summary>
        public TreeNode father;
        public double mod;
        public double preliminary;
        public double shift;
        public double change;
        public double prelim;
        /// <summary>The node's final place across the rows, once the layout is done.</summary>
        public double prelimx;
        public double modI;
        /// <summary>The next node on the contour of the subtree; null until the layout sets it.</summary>
        public TreeNode thread;
    }

    /// <summary>
    /// Where an activity is drawn: the vertex that shows it, and its place among the activities
    /// drawn on that vertex.
    /// </summary>
    public sealed class ActivityGeometry
    {
        public ActivityGeometry(int vertexId, int layoutIndex)
        {
            this.vertexId = vertexId;
            this.layoutIndex = layoutIndex;
        }

        /// <summary>Index into the network's VertexData.</summary>
        public readonly int vertexId;
        /// <summary>Order within the vertex.</summary>
        public readonly int layoutIndex;

        public int xOffset => vertexId;
        public int vertexDataId => vertexId;
        public int skipLevel => layoutIndex;
        public int onScreenId => layoutIndex;
    }

    /// <summary>
    /// Where a relationship is drawn: on a tree edge, on a non-tree edge, or folded into a
    /// collapsed node at some order.
    /// </summary>
    public abstract class RelationshipGeometry
    {
        private RelationshipGeometry() { }

        public sealed class TreeEdge : RelationshipGeometry
        {
            public TreeEdge(int treeEdgeId) { _treeEdgeId = treeEdgeId; }

            internal readonly int _treeEdgeId;
        }

        public sealed class NonTreeEdge : RelationshipGeometry
        {
            public NonTreeEdge(int nonTreeEdgeId) { _nonTreeEdgeId = nonTreeEdgeId; }

            internal readonly int _nonTreeEdgeId;
        }

        public sealed class Collapsed : RelationshipGeometry
        {
            public Collapsed(int nodeId, int order)
            {
                _nodeId = nodeId;
                _order = order;
            }

            internal readonly int _nodeId;
            internal readonly int _order;
        }
    }
}
