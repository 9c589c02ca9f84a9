using System;
using System.Collections.Generic;
using System.Linq;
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
        /// The analysed structure of one snapshot's network: its id, its activities in reversed
        /// topological order with the position of each activity in that order, and the geometry
        /// the network view draws it with.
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

            /// <summary>The structure's index (the index of its snapshot).</summary>
            public readonly int id;
            /// <summary>The activity ids in reversed topological order.</summary>
            public readonly TypedIndexArray<int> reversedTopoSortedActivityIds;
            /// <summary>The position of each activity in reversed topological order.</summary>
            public readonly TypedIndexArray<int> reversedTopoSortIndexInStructure;
            /// <summary>The position of each activity among the structure's non-dummy activities,
            /// in topological order.</summary>
            public readonly TypedIndexArray<int> nonDummyActivitiesOnly;
            /// <summary>The structure node of each activity.</summary>
            public readonly TypedIndexArray<int> bkv;
            /// <summary>Per-node arrays; Item1 holds the topological position of each node.</summary>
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
        /// </summary>
        public static abc[] getFragnets(List<int> activities, Types.UnifiedNetwork network, Types.adb snapshot)
        {
            throw new NotImplementedException("pending: Analyse the updates: unify, diff, structure and customise");
        }

        /// <summary>
        /// Orders the added and removed fragnets and the relationships added and removed outside
        /// them into batches of structure changes that can each be applied at once.
        /// </summary>
        public static abe[] batchStructureChanges(Types.UnifiedNetwork network, abc[] newFragnets, abc[] oldFragnets,
            List<int> relationshipsInserted, List<int> relationshipsDeleted)
        {
            throw new NotImplementedException("pending: Analyse the updates: unify, diff, structure and customise");
        }
    }
}
