using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Da.Shared;

namespace Da.Startup
{
    static class Trees
    {
        /// <summary>
        /// Placeholder node with number -9999, no data, empty edge lists and no father. All of its
        /// layout values are zero, and its layout father is the shared Da.Trees.TreeNode.emptyNode rather
        /// than this node.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Da.Trees.TreeNode emptyNodeRaw = new Da.Trees.TreeNode(
              this_t_no: -9999,
              data: null,
              parentIds: new List<Da.Trees.TreeEdge>(),
              brotherIds: new List<Da.Trees.TreeEdge>(),
              father: new Microsoft.FSharp.Core.FSharpValueOption<Da.Trees.TreeEdge>(),
              commentIds: new List<Da.Trees.TreeEdge>(),
              fatherNData: new Da.Trees.ReingoldTilfordValues(
                    father: Da.Trees.TreeNode.emptyNode,
                    mod: 0.0,
                    preliminary: 0.0,
                    shift: 0.0,
                    change: 0.0,
                    prelim: 0.0,
                    prelimx: 0.0,
                    modI: 0.0
               )
         );

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int init = 0;

        static Trees()
        {
            // Sets the thread to the empty node itself, so following the thread from the
            // placeholder always returns to the placeholder.
            Da.Trees.TreeNode.emptyNode.fatherNData.thread = Da.Trees.TreeNode.emptyNode;
        }
    }
}
