using System.Windows.Forms;

namespace CybeDor.Undo
{
	/// <summary>
	/// An undoable operation with a reference to a tree node that was renamed, 
	/// and its former name.  The undo operation is to rename the tree node again
	/// to the old name.
	/// </summary>
	class UndoRenameNode : IUndoOperation
	{
		protected TreeNode node;
		protected string oldText = "";

		public UndoRenameNode(TreeNode node)
		{
			this.node = node;
			this.oldText = node.Text;
		}

		public IUndoOperation Undo()
		{
			// The reverse is built before the old text is restored, so it captures the current
			// name for redo.
			UndoRenameNode reverse = (new UndoRenameNode(this.node));
			this.node.Text = this.oldText;
			return reverse;
		}
	}
}
