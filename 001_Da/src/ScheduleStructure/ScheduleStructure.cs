using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da
{
    /// <summary>
    /// The structure of the schedule network: the fragnets added or removed between two
    /// snapshots, the batches of structure changes made of them, and the analysed structure of
    /// each snapshot (its topological order and the geometry of the network view).
    /// </summary>
    public static class ScheduleStructure
    {
        /// <summary>
        /// A fragnet: activities added or removed together, with the relationships that tie them
        /// to each other and to the rest of the network.
        /// </summary>
        public sealed class abc
        {
            public abc(int[] activities, int[] relationships)
            {
                this.activities = activities;
                this.relationships = relationships;
            }

            public readonly int[] activities;
            public readonly int[] relationships;

            public int[] bnt => activities;
        }

        /// <summary>
        /// One batch of structure changes, applied at once: fragnets added and removed, and the
        /// relationships added or removed between activities that stay (the tree edges).
        /// </summary>
        public sealed class abe
        {
            public abe(abc[] addedFragnets, abc[] removedFragnets, int[] addedTreeEdges, int[] removedTreeEdges)
            {
                this.addedFragnets = addedFragnets;
                this.removedFragnets = removedFragnets;
                this.addedTreeEdges = addedTreeEdges;
                this.removedTreeEdges = removedTreeEdges;
            }

            public readonly abc[] addedFragnets;
            public readonly abc[] removedFragnets;
            public readonly int[] addedTreeEdges;
            public readonly int[] removedTreeEdges;

            public abc[] bnx => addedFragnets;
            public abc[] bny => removedFragnets;

            public IEnumerable<int> IterateAllAddedActivities() => addedFragnets.SelectMany(fragnet => fragnet.activities);

            public IEnumerable<int> IterateAllRemovedActivities() => removedFragnets.SelectMany(fragnet => fragnet.activities);

            public IEnumerable<int> IterateAllAddedFragnetRelationships() => addedFragnets.SelectMany(fragnet => fragnet.relationships);

            public IEnumerable<int> IterateAllRemovedFragnetRelationships() => removedFragnets.SelectMany(fragnet => fragnet.relationships);

            /// <summary>The relationships of the added fragnets, then the added tree edges.</summary>
            public IEnumerable<int> IterateAllAddedRelationships() => IterateAllAddedFragnetRelationships().Concat(addedTreeEdges);

            /// <summary>The relationships of the removed fragnets, then the removed tree edges.</summary>
            public IEnumerable<int> IterateAllRemovedRelationships() => IterateAllRemovedFragnetRelationships().Concat(removedTreeEdges);
        }

        /// <summary>
        /// Where the network view draws the structure's activities and relationships.
        /// </summary>
        public sealed class StructureGeometry
        {
            public StructureGeometry(Dictionary<int, Trees.ActivityGeometry> activityGeometries,
                Dictionary<int, Trees.RelationshipGeometry> relationshipGeometries, int vertexCount, int edgeCount)
            {
                this.activityGeometries = activityGeometries;
                this.relationshipGeometries = relationshipGeometries;
                this.vertexCount = vertexCount;
                this.edgeCount = edgeCount;
            }

            public readonly Dictionary<int, Trees.ActivityGeometry> activityGeometries;
            public readonly Dictionary<int, Trees.RelationshipGeometry> relationshipGeometries;
            public readonly int vertexCount;
            public readonly int edgeCount;
        }

        /// <summary>
        /// A node of the structure that the network view draws on a vertex of its tree.
        /// </summary>
        public sealed class StructureNode
        {
            public StructureNode(Trees.TreeNode backingVertex)
            {
                BackingVertex = backingVertex;
            }

            public Trees.TreeNode BackingVertex { get; }
        }

        /// <summary>
        /// The analysed structure of one or more consecutive snapshots' network: its id, all the
        /// activities of the unified network in reversed topological order (successors first)
        /// with the position of each activity in that order, and the geometry the network view
        /// draws it with.
        /// </summary>
        public sealed class abq
        {
            public abq(int id, TypedIndexArray<int> reversedTopoSortedActivityIds,
                TypedIndexArray<int> reversedTopoSortIndexInStructure, TypedIndexArray<int> nonDummyActivitiesOnly,
                TypedIndexArray<int> bkv, Tuple<int[], int[]> faz, StructureGeometry geometry, StructureNode startOfProject)
            {
                this.id = id;
                this.reversedTopoSortedActivityIds = reversedTopoSortedActivityIds;
                this.reversedTopoSortIndexInStructure = reversedTopoSortIndexInStructure;
                this.nonDummyActivitiesOnly = nonDummyActivitiesOnly;
                this.bkv = bkv;
                this.faz = faz;
                this.geometry = geometry;
                StartOfProject = startOfProject;
            }

            /// <summary>The structure's index in StructureAnalyzedDataset.structures (its version).</summary>
            public readonly int id;
            /// <summary>The activity ids in reversed topological order: successors before their predecessors.</summary>
            public readonly TypedIndexArray<int> reversedTopoSortedActivityIds;
            /// <summary>The position of each activity in reversed topological order.</summary>
            public readonly TypedIndexArray<int> reversedTopoSortIndexInStructure;
            /// <summary>The position of each activity among the structure's non-dummy activities
            /// (all activities; the start-of-project node is the dummy), in reversed topological
            /// order, the order the critical lists are kept in.</summary>
            public readonly TypedIndexArray<int> nonDummyActivitiesOnly;
            /// <summary>The structure node of each activity: activity a is node a + 1, node 0 the
            /// start of the project.</summary>
            public readonly TypedIndexArray<int> bkv;
            /// <summary>Per-node arrays: Item1 holds the topological position of each node (the
            /// start of the project at 0), Item2 the node at each position.</summary>
            public readonly Tuple<int[], int[]> faz;
            public readonly StructureGeometry geometry;
            /// <summary>The node the network starts from.</summary>
            public StructureNode StartOfProject { get; }

            public int boh => id;
            public TypedIndexArray<int> bol => reversedTopoSortedActivityIds;
            public TypedIndexArray<int> bom => nonDummyActivitiesOnly;
        }

        /// <summary>
        /// Groups the given activities, present in the snapshot, into fragnets: sets of them
        /// connected by the snapshot's relationships, each with the relationships that touch it.
        /// Fragnets come in the order of their lowest activity id; their activities and
        /// relationships are in ascending order.
        /// </summary>
        public static abc[] getFragnets(List<int> activities, Types.UnifiedNetwork network, Types.adb snapshot)
        {
            // Union-find over the given activities; the root of a fragnet is its lowest activity.
            var parent = new Dictionary<int, int>();
            foreach (int activity in activities)
            {
                parent[activity] = activity;
            }
            int root(int activity)
            {
                while (parent[activity] != activity)
                {
                    activity = parent[activity];
                }
                return activity;
            }

            var touchingRels = new List<(int rel, int activity)>();
            foreach (Types.UnifiedRel rel in network.relationships.rawArrayUnsafe)
            {
                if (!snapshot.relationshipExists.rawArrayUnsafe[rel.id])
                {
                    continue;
                }
                bool predIn = parent.ContainsKey(rel.predecessor);
                bool succIn = parent.ContainsKey(rel.successor);
                if (predIn && succIn)
                {
                    int predRoot = root(rel.predecessor);
                    int succRoot = root(rel.successor);
                    parent[Math.Max(predRoot, succRoot)] = Math.Min(predRoot, succRoot);
                }
                if (predIn || succIn)
                {
                    touchingRels.Add((rel.id, predIn ? rel.predecessor : rel.successor));
                }
            }

            var relsByRoot = touchingRels.ToLookup(touching => root(touching.activity), touching => touching.rel);
            return activities
                .GroupBy(root)
                .OrderBy(fragnet => fragnet.Key)
                .Select(fragnet => new abc(fragnet.OrderBy(activity => activity).ToArray(), relsByRoot[fragnet.Key].OrderBy(rel => rel).ToArray()))
                .ToArray();
        }

        /// <summary>
        /// Orders the added and removed fragnets and the relationships added and removed outside
        /// them into batches of structure changes that can each be applied at once: each removed
        /// fragnet, then the relationships added and removed between remaining activities, one
        /// batch per successor activity, then each added fragnet.
        /// </summary>
        public static abe[] batchStructureChanges(Types.UnifiedNetwork network, abc[] newFragnets, abc[] oldFragnets,
            List<int> relationshipsInserted, List<int> relationshipsDeleted)
        {
            var fragnetRels = new HashSet<int>(newFragnets.Concat(oldFragnets).SelectMany(fragnet => fragnet.relationships));
            Types.UnifiedRel[] rels = network.relationships.rawArrayUnsafe;
            ILookup<int, int> insertedBySuccessor = relationshipsInserted.Where(rel => !fragnetRels.Contains(rel)).ToLookup(rel => rels[rel].successor);
            ILookup<int, int> deletedBySuccessor = relationshipsDeleted.Where(rel => !fragnetRels.Contains(rel)).ToLookup(rel => rels[rel].successor);

            var batches = new List<abe>();
            foreach (abc fragnet in oldFragnets)
            {
                batches.Add(new abe(new abc[0], new[] { fragnet }, new int[0], new int[0]));
            }
            foreach (int successor in insertedBySuccessor.Select(group => group.Key).Union(deletedBySuccessor.Select(group => group.Key)).OrderBy(successor => successor))
            {
                batches.Add(new abe(new abc[0], new abc[0], insertedBySuccessor[successor].ToArray(), deletedBySuccessor[successor].ToArray()));
            }
            foreach (abc fragnet in newFragnets)
            {
                batches.Add(new abe(new[] { fragnet }, new abc[0], new int[0], new int[0]));
            }
            return batches.ToArray();
        }

        /// <summary>
        /// Analyses the structures of the snapshots. Consecutive snapshots whose relationships
        /// together form no loop share one structure, whose order is a topological order of all
        /// their relationships; a snapshot whose relationships form a loop with the previous ones
        /// starts a new structure. Returns the structures and the structure of each snapshot.
        /// </summary>
        public static ValueTuple<TypedIndexArray<abq>, TypedIndexArray<abq>> analyzeStructures(Types.UnifiedNetwork network, Types.adb[] snapshots)
        {
            var structures = new List<abq>();
            var structuresBySnapshot = new abq[snapshots.Length];
            int start = 0;
            while (start < snapshots.Length)
            {
                bool[] included = (bool[])snapshots[start].relationshipExists.rawArrayUnsafe.Clone();
                List<int> order = topologicalOrder(network, included);
                int end = start + 1;
                while (end < snapshots.Length)
                {
                    bool[] widened = included.Zip(snapshots[end].relationshipExists.rawArrayUnsafe, (a, b) => a || b).ToArray();
                    List<int> widenedOrder = topologicalOrder(network, widened);
                    if (widenedOrder.Count < order.Count)
                    {
                        break;
                    }
                    included = widened;
                    order = widenedOrder;
                    end++;
                }
                abq structure = makeStructure(structures.Count, network, included, order);
                structures.Add(structure);
                for (int snapshot = start; snapshot < end; snapshot++)
                {
                    structuresBySnapshot[snapshot] = structure;
                }
                start = end;
            }
            return new ValueTuple<TypedIndexArray<abq>, TypedIndexArray<abq>>(new TypedIndexArray<abq>(structures.ToArray()), new TypedIndexArray<abq>(structuresBySnapshot));
        }

        /// <summary>
        /// The activities in topological order of the included relationships, lowest id first
        /// among those ready. Activities on a loop are left out, so the order is short of them.
        /// </summary>
        private static List<int> topologicalOrder(Types.UnifiedNetwork network, bool[] included)
        {
            int numActivities = network.activityCodes.rawArrayUnsafe.Length;
            var numPredecessors = new int[numActivities];
            var successors = new List<int>[numActivities];
            foreach (Types.UnifiedRel rel in network.relationships.rawArrayUnsafe)
            {
                if (included[rel.id])
                {
                    numPredecessors[rel.successor]++;
                    (successors[rel.predecessor] ??= new List<int>()).Add(rel.successor);
                }
            }
            var ready = new PriorityQueue<int, int>();
            for (int activity = 0; activity < numActivities; activity++)
            {
                if (numPredecessors[activity] == 0)
                {
                    ready.Enqueue(activity, activity);
                }
            }
            var order = new List<int>(numActivities);
            while (ready.TryDequeue(out int activity, out _))
            {
                order.Add(activity);
                foreach (int successor in successors[activity] ?? Enumerable.Empty<int>())
                {
                    if (--numPredecessors[successor] == 0)
                    {
                        ready.Enqueue(successor, successor);
                    }
                }
            }
            return order;
        }

        /// <summary>
        /// Builds a structure from a topological order. Node 0 is the start of the project and
        /// activity a is node a + 1. Activities on a loop, missing from the order, go at its end.
        /// The network view draws each node on its own vertex (vertex = node); a relationship is
        /// a tree edge when it is its successor's first included predecessor, else a non-tree edge.
        /// </summary>
        private static abq makeStructure(int id, Types.UnifiedNetwork network, bool[] included, List<int> order)
        {
            int numActivities = network.activityCodes.rawArrayUnsafe.Length;
            int[] topoOrder = order.Concat(Enumerable.Range(0, numActivities).Except(order)).ToArray();
            int[] reversedOrder = topoOrder.Reverse().ToArray();
            var reversedIndex = new int[numActivities];
            var activityNodes = new int[numActivities];
            var nodePositions = new int[numActivities + 1];
            var nodesByPosition = new int[numActivities + 1];
            for (int position = 0; position < numActivities; position++)
            {
                reversedIndex[reversedOrder[position]] = position;
                activityNodes[topoOrder[position]] = topoOrder[position] + 1;
                nodePositions[topoOrder[position] + 1] = position + 1;
                nodesByPosition[position + 1] = topoOrder[position] + 1;
            }

            var activityGeometries = new Dictionary<int, Trees.ActivityGeometry>();
            for (int activity = 0; activity < numActivities; activity++)
            {
                activityGeometries.Add(activity, new Trees.ActivityGeometry(activity + 1, 0));
            }
            var relationshipGeometries = new Dictionary<int, Trees.RelationshipGeometry>();
            var hasTreeEdge = new bool[numActivities];
            foreach (Types.UnifiedRel rel in network.relationships.rawArrayUnsafe)
            {
                if (included[rel.id])
                {
                    int edgeId = relationshipGeometries.Count;
                    relationshipGeometries.Add(rel.id, hasTreeEdge[rel.successor]
                        ? new Trees.RelationshipGeometry.NonTreeEdge(edgeId)
                        : new Trees.RelationshipGeometry.TreeEdge(edgeId));
                    hasTreeEdge[rel.successor] = true;
                }
            }
            var geometry = new StructureGeometry(activityGeometries, relationshipGeometries, numActivities + 1, relationshipGeometries.Count);
            var startOfProject = new Trees.TreeNode(0, null, new List<Trees.TreeEdge>(), new List<Trees.TreeEdge>(),
                FSharpValueOption<Trees.TreeEdge>.ValueNone, new List<Trees.TreeEdge>(), null);

            return new abq(id, new TypedIndexArray<int>(reversedOrder), new TypedIndexArray<int>(reversedIndex),
                new TypedIndexArray<int>(reversedIndex), new TypedIndexArray<int>(activityNodes),
                Tuple.Create(nodePositions, nodesByPosition), geometry, new StructureNode(startOfProject));
        }
    }
}
