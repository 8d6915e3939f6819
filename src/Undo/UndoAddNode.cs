/*
 * Reverses a tree node's addition by removing the node again.
 */
using System.Collections.Generic;

namespace CybeDor.Undo
{
    class UndoAddNode : IUndoOperation
    {
        protected System.Windows.Forms.TreeNode node;

        public UndoAddNode(System.Windows.Forms.TreeNode node)
        {
            this.node = node;
        }

        public IUndoOperation Undo()
        {
            // Prepare new undo step
            UndoRemoveNode retVal = new UndoRemoveNode(node);

            // Remove new node
            node.Remove();

            return retVal;
        }
    }
}
