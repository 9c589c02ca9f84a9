using System.Collections.Generic;
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da
{
    public static partial class Annotations
    {
        public static partial class VertexHoverData
        {
            /// <summary>
            /// The hover card of one network vertex: the view of its first activity (the head of
            /// its chain), with the vertex/edge pairs of its drawn predecessors and successors, for
            /// the schedule state the model shows. A vertex with no activity gets the empty card.
            /// </summary>
            internal static Da.Shared.VertexHoverData forNode(sn model, int vertexId)
            {
                using (var shown = checkOutShownSchedule(model.scheduleCache, model.partitioned, model.simulationSettings, model.timelineState.selectedNode))
                {
                    var inputs = shown.inputs;
                    var forward = shown.outputs.earlyFinishSchedule;
                    var backward = shown.outputs.backwardPassSchedule;
                    var structure = model.partitioned.analyzed.structures.rawArrayUnsafe[inputs.scheduleIdx];
                    var network = model.unifiedSchedule.network;
                    var treeNode = buildTreeNodes(structure.geometry, network)[vertexId];
                    var activities = (int[])treeNode.data;
                    if (activities.Length == 0)
                        return empty;
                    var rendering = model.networkView.renderInputs;
                    var predecessors = new List<VertexEdgeIdPair>();
                    collectPredecessorIdPairs(inputs.relationships, rendering, treeNode, predecessors, null);
                    var successors = new List<VertexEdgeIdPair>();
                    SeqModule.Iterate(new SuccessorPairCollector(inputs.relationships, structure, rendering, successors), treeNode.commentIds);
                    // The head of a chain has no predecessor relationship, so the relationship
                    // floats are not read.
                    var activityView = createChainLinkViewModel(model, model.unifiedSchedule.plannedStart, network, network.relationships, inputs,
                        backward.startTotalFloats, backward.finishTotalFloats, TypedIndexArray<int>.Empty, TypedIndexArray<bool>.Empty,
                        forward.activityStatuses, shown.outputs.criticalSet, forward.remainingEarlyStarts, forward.remainingEarlyFinishes,
                        new Trees.ChainLink(activities[0], FSharpValueOption<int>.ValueNone));
                    return new Da.Shared.VertexHoverData(VertexViewModel.NewActivityViewModel(activityView), predecessors, successors);
                }
            }
        }
    }
}
