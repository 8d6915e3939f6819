/*
 * Reverses a node move by reinserting the original node at its saved spot and removing its
 * replacement. It returns the opposite move, so the step can be redone.
 */
using System;
using System.Collections.Generic;

namespace CybeDor.Undo
{
    class UndoMoveNode : IUndoOperation
    {
        protected System.Windows.Forms.TreeNode addedNode;
        System.Windows.Forms.TreeNode removedNode;
        System.Windows.Forms.TreeView removedTree;
        System.Windows.Forms.TreeNode removedParent;
        int removedIndex = -1;

        public UndoMoveNode(System.Windows.Forms.TreeNode addedNode, System.Windows.Forms.TreeNode removedNode)
        {
            this.addedNode = addedNode;
            // Construct this while removedNode is still in the tree. A null parent means the node
            // sat at the root.
            removedParent = removedNode.Parent;
            removedTree = removedNode.TreeView;
            removedIndex = removedNode.Index;
            this.removedNode = removedNode;
        }

        public IUndoOperation Undo()
        {
            // Add old node
            if (removedParent == null)
            {
                removedTree.Nodes.Insert(removedIndex, removedNode);
            }
            else
            {
                removedParent.Nodes.Insert(removedIndex, removedNode);
            }

            // Prepare new undo step
            UndoMoveNode retVal = new UndoMoveNode(removedNode, addedNode);

            // Remove new node
            addedNode.Remove();

            return retVal;
        }
    }
}
