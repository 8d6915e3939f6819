/*
 * Puts a removed tree node back at its saved index, under its old parent or at the root, and
 * returns an add step.
 */
using System;

namespace CybeDor.Undo
{
    class UndoRemoveNode : IUndoOperation
    {
        System.Windows.Forms.TreeNode node;
        System.Windows.Forms.TreeView tree;
        System.Windows.Forms.TreeNode parent;
        int index = -1;
        
        /// <summary>
        /// Call this while the node is still attached, since its position is read here.
        /// </summary>
        public UndoRemoveNode(System.Windows.Forms.TreeNode node)
        {
            parent = node.Parent;
            tree = node.TreeView;
            index = node.Index;
            this.node = node;
        }

        public IUndoOperation Undo()
        {
            if (parent == null)
            {
                tree.Nodes.Insert(index, node);
            }
            else
            {
                parent.Nodes.Insert(index, node);
            }

            return new UndoAddNode(node);
        }
    }
}
