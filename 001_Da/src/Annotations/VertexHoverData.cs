namespace Da
{
    public static partial class Annotations
    {
        public static partial class VertexHoverData
        {
            /// <summary>
            /// The hover card of one network vertex: the view of its activity or chain, with the
            /// vertex/edge pairs of its drawn predecessors and successors.
            /// </summary>
            internal static Da.Shared.VertexHoverData forNode(sn model, int vertexId)
            {
                throw new System.NotImplementedException("pending: The loaded dataset's view state: details, network and Gantt inputs, hover cards, search");
            }
        }
    }
}
