using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Web;
using CybeDor.Undo;

namespace CybeDor.Forms
{
	/// <summary>
	/// A tab in the user interface of the CybeDor tool, containing a tree, and 
	/// exposing methods that a form can use to save and populate it.
	/// </summary>
	public class TreeTab : TabPage
	{
		public UndoStack undoStack = new UndoStack();
		public UndoStack redoStack = new UndoStack();
		public string filename = "";
		protected bool markedForClosing = false;
		/// <summary>
		/// True when the current drag target means "move as child", false when it means "move as
		/// next sibling".
		/// </summary>
		protected bool destinationLevel = false;

		/// <summary>
		/// Set only while a drag started in this tree is in progress. The drop handler moves this
		/// node.
		/// </summary>
		TreeNode dragged;
		TreeNode destinationNode;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TreeView tree;
		private System.Windows.Forms.ContextMenuStrip treeContextMenu;
		private System.Windows.Forms.ToolStripMenuItem addChildToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem renameSelectedToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem deleteNodeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ToolStripMenuItem pasteAsSiblingtoolStripMenuItem;
		private System.Windows.Forms.WebBrowser webBrowser;
		private System.Windows.Forms.ToolStripMenuItem moveUpItem;
		private System.Windows.Forms.ToolStripMenuItem moveDownItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

		public TreeTab(string name)
		{
			InitializeComponent();
			this.Text = name;
		}

		public void MarkForClosing()
		{
			markedForClosing = true;
		}

		public bool IsMarkedForClosing()
		{
			return markedForClosing;
		}

		/// <summary>
		/// Returns this tab's embedded tree.
		/// </summary>
		/// <returns>The embedded tree.</returns>
		public TreeView GetTree()
		{
			return tree;
		}

		private void treeContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool hasSelectedNode = (GetTree().SelectedNode != null);
			bool hasParent = (hasSelectedNode && GetTree().SelectedNode.Parent != null);
			renameSelectedToolStripMenuItem.Enabled = hasSelectedNode;
			deleteNodeToolStripMenuItem.Enabled = hasSelectedNode;
			cutToolStripMenuItem.Enabled = hasSelectedNode;
			copyToolStripMenuItem.Enabled = hasSelectedNode;
			pasteToolStripMenuItem.Enabled = hasSelectedNode && Clipboard.ContainsText();
			// Pasting as a sibling inserts into the parent's collection, so root nodes are
			// excluded.
			pasteAsSiblingtoolStripMenuItem.Enabled = hasParent && Clipboard.ContainsText();

			if (hasSelectedNode)
			{
				addChildToolStripMenuItem.Text = "&Add Child for \"" + GetTree().SelectedNode.Text + "\"";
				renameSelectedToolStripMenuItem.Text = "&Rename \"" + GetTree().SelectedNode.Text + "\"";
				deleteNodeToolStripMenuItem.Text = "&Delete \"" + GetTree().SelectedNode.Text + "\"";
			}
			else
			{
				addChildToolStripMenuItem.Text = "&Add Root";
				renameSelectedToolStripMenuItem.Text = "&Rename";
				deleteNodeToolStripMenuItem.Text = "&Delete";
			}
		}

		private void addChildToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			TreeNode node = GetTree().SelectedNode;
			TreeNode newChild = null;
			if (node == null)
			{
				// With no selection, a node is added only when the tree is empty, so this menu
				// item can create just one root.
				if (GetTree().Nodes.Count == 0)
				{
					// If no nodes exist, create the first.
					newChild = GetTree().Nodes.Add("Enter name");
				}
			}
			else
			{
				newChild = node.Nodes.Add("Enter name");
			}
			// The undo entry is recorded only when a node was actually added.
			if (newChild != null)
			{
				redoStack.Clear();
				undoStack.Add(new UndoAddNode(newChild));
				newChild.EnsureVisible();
				GetTree().SelectedNode = newChild;
				newChild.BeginEdit();
			}
		}

		private void renameSelectedToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			TreeNode node = GetTree().SelectedNode;
			if (node != null)
			{
				node.BeginEdit();
			}
		}

		private void deleteNodeToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			DeleteSelectedNode();
		}

		public void DeleteSelectedNode()
		{
			TreeNode node = GetTree().SelectedNode;
			if (node == null)
			{
				return;
			}
			redoStack.Clear();
			// The undo entry is created while the node is still attached to the tree.
			undoStack.Add(new UndoRemoveNode(node));
			node.Remove();
		}

		private void tree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// A null label means the edit was cancelled. Otherwise the node still holds its old
			// text when this event fires, so the undo entry records the name before the rename.
			if (e.Label != null)
			{
				redoStack.Clear();
				undoStack.Add(new UndoRenameNode(e.Node));
			}
		}

		/// <summary>
		/// Undoes the most recent undoable operation, if one exists, and adds the
		/// reverse of that operation to the the redo stack.
		/// </summary>
		public void Undo()
		{
			IUndoOperation redoOp = undoStack.UndoOne();
			if (redoOp != null)
			{
				redoStack.Add(redoOp);
			}
		}

		/// <summary>
		/// Redoes the most recent operation undone, if one exists, and places the
		/// reverse of that operation in the undo stack (instead of the redo stack, where
		/// it originally appeared).  If the user adds a new node after redoing an
		/// operation, the user cannot redo again at that point.
		/// </summary>
		public void Redo()
		{
			IUndoOperation undoOp = redoStack.UndoOne();
			if (undoOp != null)
			{
				undoStack.Add(undoOp);
			}
		}

		/// <summary>
		/// Given a tree node, this creates an XML element containing its text, appends it
		/// to the given parent XML node, and recurses for all child nodes.
		/// If called with a null parent XML node, the created element is appended to the
		/// document itself as its document element.
		/// </summary>
		/// <param name="parentTreeNode">The tree node to be explored.</param>
		/// <param name="doc">The XML document to which nodes are added.</param>
		/// <param name="parentXmlNode">The XML node to which the new element is appended,
		/// or null to append it to the document.</param>
		protected void BuildXmlTreeFromTreeView(TreeNode parentTreeNode, XmlDocument doc, XmlNode parentXmlNode)
		{
			// Create the new Xml node and add its text
			XmlNode node = doc.CreateElement("n");
			XmlText text = doc.CreateTextNode(parentTreeNode.Text);
			node.AppendChild(text);

			if (parentXmlNode == null)	// If this is the root, which has no parent node,
			{
				doc.AppendChild(node);	// append the node as a root to the document
			}
			else
			{
				parentXmlNode.AppendChild(node);	// otherwise append it as a child of the parent
			}

			// Go through the parent tree node's children and add them
			foreach (TreeNode childTreeNode in parentTreeNode.Nodes)
			{
				BuildXmlTreeFromTreeView(childTreeNode, doc, node);
			}
		}

		/// <summary>
		/// Serializes the selected node in the tree of this <code>TreeTab</code>
		/// to the clipboard.
		/// </summary>
		public void CopyClipboard()
		{
			if (tree.SelectedNode != null)
			{
				XmlDocument doc = new XmlDocument();
				// No declaration is added, so the clipboard holds only the element markup.
				// PasteClipboard parses the same text.
				BuildXmlTreeFromTreeView(tree.SelectedNode, doc, null);
				string text = doc.OuterXml;
				Clipboard.SetText(text);
			}
		}

		/// <summary>
		/// Cuts the selected node, as well as all its children, from the tree of this
		/// <code>TreeTab</code> to the clipboard.
		/// </summary>
		public void CutClipboard()
		{
			CopyClipboard();
			DeleteSelectedNode();
		}

		/// <summary>
		/// Given this <code>TreeTab</code>'s tree widget is non-empty, copies
		/// XML text in the system clipboard to the currently selected tree node.
		/// </summary>
		public void PasteClipboard()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, nothing referenced by the clipboard text is fetched while
				// parsing.
				doc.XmlResolver = null;
				string clipText = Clipboard.GetDataObject().GetData(DataFormats.Text).ToString();
				doc.Load(new StringReader(clipText));
			
				// With no selection, a paste only happens into an empty tree. Otherwise nothing is
				// added.
				if (tree.SelectedNode != null)
				{
					TreeNode newTN = BuildTreeViewFromXmlTree(doc.DocumentElement, doc, tree.SelectedNode, tree.SelectedNode, false);
					redoStack.Clear();
					undoStack.Add(new UndoAddNode(newTN));
					newTN.EnsureVisible();
				}
				else if (tree.Nodes.Count == 0)
				{
					TreeNode newTN = BuildTreeViewFromXmlTree(doc.DocumentElement, doc, null, null, false);
					redoStack.Clear();
					undoStack.Add(new UndoAddNode(newTN));
					newTN.EnsureVisible();
				}
			}
			catch (XmlException)
			{
				MessageBox.Show("The text in the clipboard is not in the tree format used by CybeDor.",
					"Unable to paste");
			}
		}

		/// <summary>
		/// Given the currently selected tree node has a parent, copies XML text
		/// in the system clipboard into the tree as the next sibling of that node.
		/// </summary>
		public void PasteClipboardAsSibling()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				string clipText = Clipboard.GetDataObject().GetData(DataFormats.Text).ToString();
				doc.Load(new StringReader(clipText));
			
				if (tree.SelectedNode != null && tree.SelectedNode.Parent != null)
				{
					TreeNode newTN = BuildTreeViewFromXmlTree(doc.DocumentElement, doc, tree.SelectedNode, tree.SelectedNode, true);
					redoStack.Clear();
					undoStack.Add(new UndoAddNode(newTN));
					newTN.EnsureVisible();
				}
			}
			catch (XmlException)
			{
				MessageBox.Show("The text in the clipboard is not in the tree format used by CybeDor.",
					"Unable to paste");
			}
		}

		/// <summary>
		/// Given an XML node, its XML document, and a parent node in the treeview
		/// of this <code>TreeTab</code>, this method adds a treeview node from the
		/// XML node and all its child nodes(depth search) to the user's tree as children
		/// of the specified parent treeview node, unless asSibling is true, in which case
		/// the root of the added tree is inserted after the parendTreeNode's index.
		/// <para>
		/// When parentXmlNode is null, the children of the document itself are inspected.
		/// When parentTreeNode is null, the new node is added as a root of the tree.
		/// The doc parameter and the ancestorTreeNode are passed down via recursion.
		/// The tree node created at the level of the ancestor is returned.
		/// </para>
		/// </summary>
		/// <param name="parentXmlNode">The node being inspected in the XML model, or null
		/// to inspect the document itself.</param>
		/// <param name="doc">The XML document containing the model being transformed.</param>
		/// <param name="parentTreeNode">The tree view node under which the new node is added,
		/// or null to add a root node.</param>
		/// <param name="ancestorTreeNode">The ancestor in the tree from where the recursive paste
		/// operation was executed.</param>
		/// <param name="asSibling">Whether the new node is inserted as the next sibling of
		/// parentTreeNode instead of as its last child.</param>
		/// <returns>The node created at the ancestor's level, otherwise null.</returns>
		protected TreeNode BuildTreeViewFromXmlTree(XmlNode parentXmlNode, XmlDocument doc, TreeNode parentTreeNode, TreeNode ancestorTreeNode, bool asSibling)
		{
			XmlNodeList nodeList = null;
			TreeNode newTn = null;

			if (parentXmlNode == null)
			{
				nodeList = doc.ChildNodes;
			}
			else
			{
				nodeList = parentXmlNode.ChildNodes;
			}
			// A node with an empty name is saved as an element without text. It gets an empty text
			// node, so that it still becomes a tree node with its children below it.
			if (parentXmlNode != null && parentXmlNode.SelectSingleNode("text()") == null)
			{
				parentXmlNode.PrependChild(doc.CreateTextNode(""));
			}

			// Look for text, it'll come first, do all text nodes first
			foreach (XmlNode node in nodeList)
			{
				if (node.NodeType == XmlNodeType.Text)
				{
					if (parentTreeNode == null)
					{
						// Add root node
						newTn = GetTree().Nodes.Add(node.Value);
					}
					else if (!asSibling)
					{
						newTn = parentTreeNode.Nodes.Add(node.Value);
					}
					else
					{
						// Inserting at Index + 1 in the parent's collection places the new node
						// directly after the selected one. Callers only pass asSibling when the
						// selected node has a parent.
						newTn = parentTreeNode.Parent.Nodes.Insert(parentTreeNode.Index + 1, node.Value);
					}
				}
			}

			// Go through child nodes
			foreach (XmlNode node in nodeList)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					// Recursion always passes false, so only the top-level node is placed as a
					// sibling. The new node becomes the parent of the nested elements.
					BuildTreeViewFromXmlTree(node, doc, newTn, ancestorTreeNode, false);
				}
			}
			// Only the top-level call has parentTreeNode equal to ancestorTreeNode, so only it
			// returns the node created at the paste point. Nested calls return null.
			if (parentTreeNode == ancestorTreeNode)
			{
				return newTn;
			}
			return null;
		}

		/// <summary>
		/// Loads the XML file belonging to a <code>TreeTab</code> by reading it
		/// into an XML document and using a recursive method to fill up a TreeView
		/// widget with tree nodes containing the matching values.
		/// </summary>
		public void LoadFile()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(filename);
				// With a null XML node the document's children are scanned. The declaration is
				// skipped and the root element is recursed into with a null tree parent, so it
				// becomes the tree's root.
				BuildTreeViewFromXmlTree(null, doc, null, null, false);
			}
			catch (XmlException xmlExc)
			{
				FileInfo xfi = new FileInfo(filename);
				if (xfi.Length > 0)
				{
					MessageBox.Show(xmlExc.Message);
				}
			}
		}

		/// <summary>
		/// Saves an <code>TreeTab</code> XML file by building an XML document
		/// from a recursive method that parses the user's tree.
		/// </summary>
		public void SaveFile()
		{
			XmlDocument doc = new XmlDocument();
			System.Xml.XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");

			// Add the new node to the document.
			doc.AppendChild(xmldecl);
			if (GetTree().Nodes.Count > 0)
			{
				// Only the first root is saved, because an XML document holds a single document
				// element.
				BuildXmlTreeFromTreeView(GetTree().Nodes[0], doc, null);
				doc.Save(filename);
			} else {
				File.Open(filename, FileMode.Create).Close();
			}
			this.Text = filename;
			// HasBeenChanged counts undo entries, so clearing both stacks marks the tab as saved.
			undoStack.Clear();
			redoStack.Clear();
		}

		/// <summary>
		/// Returns whether a TreeTab has unsaved changes.
		/// </summary>
		public bool HasBeenChanged()
		{
			// Undoing every edit made since the last save also makes this false again.
			return (undoStack.Count > 0);
		}

		/// <summary>
		/// Returns whether a TreeTab may be closed, asking the user for confirmation
		/// if it has unsaved changes.
		/// </summary>
		public bool IsTabReadyToClose()
		{
			string path = filename;
			if (path.Length == 0)
			{
				path = "Untitled";
			}
			if (HasBeenChanged())
			{
				// This assumes the tab is hosted in a TabControl. The number shown to the user is
				// 1-based.
				int tabNumber = ((TabControl) this.Parent).TabPages.IndexOf(this) + 1;
				DialogResult result = MessageBox.Show(
					"You have unsaved changed in the " + path + " tree (tab " + tabNumber + "). Close anyway?",
					"Close", MessageBoxButtons.YesNo);

				switch(result)
				{
					case DialogResult.No:
					{
						return false;
					}
					case DialogResult.Yes:
					{
						return true;
					}
					default:
					{
						return false;
					}
				}
			}
			return true;
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tree = new System.Windows.Forms.TreeView();
			this.treeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addChildToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.renameSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteAsSiblingtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moveUpItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moveDownItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.treeContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// tree
			// 
			this.tree.AllowDrop = true;
			this.tree.ContextMenuStrip = this.treeContextMenu;
			this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.tree.HideSelection = false;
			this.tree.HotTracking = true;
			this.tree.LabelEdit = true;
			this.tree.LineColor = System.Drawing.Color.Empty;
			this.tree.Location = new System.Drawing.Point(0, 0);
			this.tree.Name = "tree";
			this.tree.Size = new System.Drawing.Size(284, 264);
			this.tree.TabIndex = 0;
			this.tree.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.tree_GiveFeedback);
			this.tree.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.tree_DrawNode);
			this.tree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tree_AfterLabelEdit);
			this.tree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tree_MouseUp);
			this.tree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tree_DragDrop);
			this.tree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tree_MouseMove);
			this.tree.DragEnter += new System.Windows.Forms.DragEventHandler(this.tree_DragEnter);
			this.tree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tree_ItemDrag);
			this.tree.DragOver += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
			// 
			// treeContextMenu
			// 
			this.treeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addChildToolStripMenuItem,
            this.renameSelectedToolStripMenuItem,
            this.toolStripMenuItem1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.pasteAsSiblingtoolStripMenuItem,
            this.toolStripSeparator1,
            this.deleteNodeToolStripMenuItem,
            this.toolStripSeparator2,
            this.moveUpItem,
            this.moveDownItem});
			this.treeContextMenu.Name = "treeContextMenu";
			this.treeContextMenu.Size = new System.Drawing.Size(256, 214);
			this.treeContextMenu.Text = "-";
			this.treeContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.treeContextMenu_Opening);
			// 
			// addChildToolStripMenuItem
			// 
			this.addChildToolStripMenuItem.Name = "addChildToolStripMenuItem";
			this.addChildToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((((System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Back) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control)));
			this.addChildToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.addChildToolStripMenuItem.Text = "Add Child";
			this.addChildToolStripMenuItem.Click += new System.EventHandler(this.addChildToolStripMenuItem_Click);
			// 
			// renameSelectedToolStripMenuItem
			// 
			this.renameSelectedToolStripMenuItem.Name = "renameSelectedToolStripMenuItem";
			this.renameSelectedToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.R | System.Windows.Forms.Keys.Control)));
			this.renameSelectedToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.renameSelectedToolStripMenuItem.Text = "Rename Selected Node";
			this.renameSelectedToolStripMenuItem.Click += new System.EventHandler(this.renameSelectedToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(252, 6);
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control)));
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.cutToolStripMenuItem.Text = "Cut";
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control)));
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control)));
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.pasteToolStripMenuItem.Text = "Paste as Last Child";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// pasteAsSiblingtoolStripMenuItem
			// 
			this.pasteAsSiblingtoolStripMenuItem.Name = "pasteAsSiblingtoolStripMenuItem";
			this.pasteAsSiblingtoolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
			this.pasteAsSiblingtoolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.pasteAsSiblingtoolStripMenuItem.Text = "Paste as Next Sibling";
			this.pasteAsSiblingtoolStripMenuItem.Click += new System.EventHandler(this.pasteAsSiblingToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(252, 6);
			// 
			// deleteNodeToolStripMenuItem
			// 
			this.deleteNodeToolStripMenuItem.Name = "deleteNodeToolStripMenuItem";
			this.deleteNodeToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Back) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control)));
			this.deleteNodeToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.deleteNodeToolStripMenuItem.Text = "Delete Selected Node";
			this.deleteNodeToolStripMenuItem.Click += new System.EventHandler(this.deleteNodeToolStripMenuItem_Click);
			// 
			// moveUpItem
			// 
			this.moveUpItem.Name = "moveUpItem";
			this.moveUpItem.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control)));
			this.moveUpItem.Size = new System.Drawing.Size(255, 22);
			this.moveUpItem.Text = "Move Item Up";
			this.moveUpItem.Click += new System.EventHandler(this.moveUpItem_Click);
			// 
			// moveDownItem
			// 
			this.moveDownItem.Name = "moveDownItem";
			this.moveDownItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Back | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control)));
			this.moveDownItem.Size = new System.Drawing.Size(255, 22);
			this.moveDownItem.Text = "Move Down";
			this.moveDownItem.Click += new System.EventHandler(this.moveDownItem_Click);
			// 
			// toolTip
			// 
			this.toolTip.AutomaticDelay = 0;
			this.toolTip.UseAnimation = false;
			this.toolTip.UseFading = false;
			// 
			// webBrowser
			// 
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(250, 250);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.Visible = false;
			this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(252, 6);
			// 
			// TreeTab
			// 
			this.Controls.Add(this.tree);
			this.Size = new System.Drawing.Size(284, 264);
			this.Text = "TreeTab";
			this.treeContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void cutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			CutClipboard();
		}

		private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			CopyClipboard();
		}

		private void pasteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			PasteClipboard();
		}

		private void pasteAsSiblingToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			PasteClipboardAsSibling();
		}


		#region Drag/Drop code
		private void tree_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// Set the drag node and initiate the DragDrop
			dragged = (TreeNode) e.Item;
			// The event args are passed as the drag data, but the drop reads the dragged field
			// instead.
			DoDragDrop(e,DragDropEffects.Move);
			// The drag has ended, dropped, refused or cancelled. Its state is reset, so that a later
			// drag from elsewhere is not taken for it and no marker or tooltip is left behind.
			dragged = null;
			destinationNode = null;
			toolTip.Hide(this);
			tree.Invalidate();
		}

		// When something is dragged into this tree
		private void tree_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			Point pt = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
			// See where the cursor is
			destinationNode = ((TreeView)sender).GetNodeAt(pt);
			if (destinationNode != null && dragged != null)
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// This method determines whether the intended move to the node
		/// designated by node, at location x, is to its parent (like
		/// a sibling node, returns false), or to a child node of the
		/// designated node (true).
		/// </summary>
		/// <param name="x">The horizontal cursor position in client coordinates.</param>
		/// <param name="node">The node under the cursor.</param>
		/// <returns>True to move as a child of the node, false to move as its sibling.</returns>
		public bool MoveAsChild(int x, TreeNode node)
		{
			// A cursor right of the label's right edge means drop as a child. For example, with a
			// label spanning 40 to 100, x = 120 gives a child and x = 80 gives a sibling.
			if (x > node.Bounds.Right)
			{
				return true;
			}
			return false;
		}

	  // What happens when a node is dropped
	  private void tree_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
	  {
		// The screen coordinates were received in the event 
		// arguments.  You must convert them to tree view
		// coordinates (client coordinates).
		  Point pt = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
		  destinationNode = ((TreeView)sender).GetNodeAt(pt);

		  if(destinationNode != null)
		  {
			  // The drop is refused when the target is the dragged node or one of its descendants,
			  // since moving a node into its own subtree is impossible.
			  TreeNode test = destinationNode;
			  do 
			  {
				if (test == dragged) {
					return;
				}
				test = test.Parent;
			  } while (test != null);

			  TreeNode clonedNode;
			  // The clone is inserted first and the original is removed afterwards. The undo entry
			  // is recorded in between, so it receives both nodes.
			  clonedNode = (TreeNode)dragged.Clone();

			  if (MoveAsChild(pt.X, destinationNode))
			  {
					destinationNode.Nodes.Insert(0, clonedNode);
			  }
			  else if (destinationNode.Parent != null)
			  {
				  destinationNode.Parent.Nodes.Insert(destinationNode.Index + 1, clonedNode);
			  }

			  clonedNode.EnsureVisible();
			  
			  toolTip.Hide(this);

			redoStack.Clear();
			undoStack.Add(new UndoMoveNode(clonedNode, dragged));
			
			// Removal happens last so that the original is still attached when the undo entry is
			// built.
			dragged.Remove();
			tree.Invalidate();
		  }
			// The drag state is reset even when the drop hits no node, so later MouseMove and
			// DrawNode calls ignore it.
			dragged = null;
			destinationNode = null;
	  }

		/// <summary>
		/// This event must be caught in order to enable draw events, and permit us to draw
		/// as we please.  Our only additions are to fill in the entire row with the appropriate
		/// selection colors, whether the node has focus or not, and to draw a little black box
		/// where the node we are dragging will go if it is dropped at that moment.
		/// </summary>
		private void tree_DrawNode(object sender, System.Windows.Forms.DrawTreeNodeEventArgs e)
		{
			// Paints over a tree node row with our color scheme, if not just drawing it.
			System.Drawing.Brush rowColor = SystemBrushes.Window;
			if ((e.State & TreeNodeStates.Selected) > 0) 
			{
				if ((e.State & TreeNodeStates.Focused) > 0) 
				{
					rowColor = SystemBrushes.Highlight;
				}
				else
				{
					rowColor = SystemBrushes.Control;
				}
			}
			// The client width is used instead of the node's bounds, so the selection colour fills
			// the whole row.
			RectangleF rect = new RectangleF(e.Bounds.X, e.Bounds.Y, this.ClientRectangle.Width, 
				e.Bounds.Height);
			e.Graphics.FillRectangle(rowColor, rect);
			// A 10 by 10 black box marks the top-left of the current drop target.
			if (destinationNode != null)
			{
				RectangleF rect1 = new RectangleF(destinationNode.Bounds.X, destinationNode.Bounds.Y,
					10F, 10F);
				e.Graphics.FillRectangle(Brushes.Black, rect1);
			}
			// The node's text is then drawn as usual.
			e.DrawDefault = true;
		}
		#endregion

		private void tree_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{  
			TreeNode node = tree.GetNodeAt(e.X, e.Y);
			if (dragged != null)
			{
				destinationNode = node;
			}
		}

		private void tree_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
		{
		}

		private void tree_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			Point pt = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
			TreeNode currentNode = tree.GetNodeAt(pt);
			if (dragged != null)
			{
				// The previous target and level are kept so that the tooltip is reshown only when
				// either one changes, not on every DragOver event.
				TreeNode oldDestination = destinationNode; 
				bool oldDestinationLevel = destinationLevel;
				destinationNode = currentNode;
				if (destinationNode != null) 
				{
					destinationLevel = MoveAsChild(pt.X, destinationNode);
					// If user is dragging to a root node, don't allow the drop
					if (!destinationLevel && destinationNode.Parent == null) {
						destinationNode = null;
					}
				}
				// Selecting the target highlights where the node will go. A null value clears the
				// selection.
				tree.SelectedNode = destinationNode;
				if (destinationNode != null)
				{
					e.Effect = DragDropEffects.Move;
					if (oldDestination != destinationNode || oldDestinationLevel != destinationLevel) {
						if (destinationLevel) {
							toolTip.Show("Move " + dragged.Text + " as first child of " 
								+ destinationNode.Text, this, pt.X + 50, 
								destinationNode.Bounds.Y + destinationNode.Bounds.Height * 2, 10000);
						} else {
							toolTip.Show("Move " + dragged.Text + " as next sibling of " 
								+ destinationNode.Text, this, pt.X + 50, 
								destinationNode.Bounds.Y + destinationNode.Bounds.Height * 2, 10000);
						}
					}
				}
				else
				{
					e.Effect = DragDropEffects.None;
					toolTip.Hide(this);
				}
			}
		} // End drag/drop

		private void tree_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			toolTip.Hide(this);
		}

		private void webBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
			webBrowser.ShowPrintDialog();
		}

		/// <summary>
		/// This produces a simple HTML unsorted list of the tree items, starting
		/// at the current tree node, and uses an inline CSS directive to set the
		/// font used to render the list as whatever is used for the tree view control.
		/// </summary>
		public void Print()
		{
			// The document loads asynchronously. The print dialog opens from DocumentCompleted
			// once loading has finished.
			webBrowser.DocumentText = GetHtml();
		}

		/// <summary>
		/// Returns HTML text that contains an unsorted list of all the tree items,
		/// formatted according to the font of the current tree view.
		/// </summary>
		/// <returns>Returns HTML text that contains an unsorted list of all the tree items,
		/// formatted according to the font of the current tree view.</returns>
		protected string GetHtml()
		{
			// Only the first root and its subtree are listed. An empty tree gives an empty list.
			return "<html><style type=\"text/css\">body {font-family: \""	+ GetTree().Font.Name +
				"\";}</style><body><ul>" +
				(GetTree().Nodes.Count > 0 ? GetItemHtml(GetTree().Nodes[0]) : "") + 
				"</ul></body></html>";
		}

		/// <summary>
		/// Returns HTML text that contains the Text in a given tree node within a li tag,
		/// followed by the HTML for the child nodes (whose combined text values will appear
		/// after the parent's text) contained in a <code>ul</code> tag.
		/// </summary>
		/// <param name="parentTreeNode">The parent tree node.</param>
		/// <returns>Returns HTML text that contains the Text in a given tree node within a li tag,
		/// followed by the HTML for the child nodes (whose combined text values will appear
		/// after the parent's text) contained in a <code>ul</code> tag.</returns>
		protected string GetItemHtml(TreeNode parentTreeNode)
		{
			// Every node gets a ul, even a leaf. For example, "A" with a child "B" gives
			// <li>A</li><ul><li>B</li><ul></ul></ul>.
			string html = "<li>" + HttpUtility.HtmlEncode(parentTreeNode.Text) + "</li><ul>";

			foreach (TreeNode childTreeNode in parentTreeNode.Nodes)
			{
				html += GetItemHtml(childTreeNode);
			}
			html += "</ul>";
			return html;
		}

		private void moveUpItem_Click(object sender, EventArgs e)
		{
			TreeNode currentNode = tree.SelectedNode;
			if (currentNode == null) 
			{
				return;
			}
			TreeNode previousNode = tree.SelectedNode.PrevNode;
			if (previousNode != null)
			{
				TreeNode clonedNode = (TreeNode) currentNode.Clone();

				if (previousNode.Parent != null)
				{
					// The clone is inserted at the previous sibling's index so it lands before
					// that sibling, and then the original is removed. For example, A, B, C with B
					// selected becomes B', A, B, C, and then B', A, C.
					previousNode.Parent.Nodes.Insert(previousNode.Index, clonedNode);
				}

				clonedNode.EnsureVisible();
			  
				toolTip.Hide(this);

				redoStack.Clear();
				undoStack.Add(new UndoMoveNode(clonedNode, currentNode));
			
				currentNode.Remove();
				tree.SelectedNode = clonedNode;
				tree.Invalidate();
			}
		}

		private void moveDownItem_Click(object sender, EventArgs e)
		{
			TreeNode currentNode = tree.SelectedNode;
			if (currentNode == null) 
			{
				return;
			}
			TreeNode nextNode = tree.SelectedNode.NextNode;
			if (nextNode != null)
			{
				TreeNode clonedNode = (TreeNode) currentNode.Clone();

				if (nextNode.Parent != null)
				{
					// Index + 1 is used because the original still occupies its slot. For example,
					// A, B, C with B selected becomes A, B, C, B', and after the removal A, C, B'.
					nextNode.Parent.Nodes.Insert(nextNode.Index + 1, clonedNode);
				}

				clonedNode.EnsureVisible();
			  
				toolTip.Hide(this);

				redoStack.Clear();
				undoStack.Add(new UndoMoveNode(clonedNode, currentNode));
			
				currentNode.Remove();
				tree.SelectedNode = clonedNode;
				tree.Invalidate();
			}
		}
	}
}
