/*
 * Tests TreeTab through its public members, its tree's context menu and, where no public path
 * exists, reflection. Each test builds a fresh tab on a shown form with NewTab and compares the
 * tree with an expected string from Outline. The assembly attribute runs the tests one after
 * another, so no two of them use the clipboard or shown forms at the same time.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CybeDor.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TreeTabTests
{
    /// <summary>A TreeTab as the program holds it: on a TabControl on a shown Form.</summary>
    public static TreeTab NewTab()
    {
        Form form = new Form();
        TabControl tabs = new TabControl();
        tabs.Dock = DockStyle.Fill;
        form.Controls.Add(tabs);
        TreeTab tab = new TreeTab("Untitled");
        tabs.TabPages.Add(tab);
        // Showing the form creates the window handles. In-place label editing and the node bounds
        // that Drop relies on need them.
        form.Show();
        return tab;
    }

    /// <summary>Clicks an item of the tree's context menu, as a user does.</summary>
    static void Click(TreeTab tab, string item)
    {
        tab.GetTree().ContextMenuStrip.Items[item].PerformClick();
    }

    /// <summary>The nodes as text, children in brackets: "r[a[a1],b]".</summary>
    public static string Outline(TreeNodeCollection nodes)
    {
        string text = "";
        foreach (TreeNode node in nodes)
        {
            // A comma goes before each node after the first, and a node's children follow it in
            // brackets. For example, r with children a (holding a1) and b gives "r[a[a1],b]". A
            // node with empty text and a child a1 gives "[a1]".
            text += (text.Length > 0 ? "," : "") + node.Text + (node.Nodes.Count > 0 ? "[" + Outline(node.Nodes) + "]" : "");
        }
        return text;
    }

    [Fact]
    public void SaveAndLoadGiveTheSameTree()
    {
        TreeTab tab = NewTab();
        TreeNode root = tab.GetTree().Nodes.Add("r & <s>");
        root.Nodes.Add("a").Nodes.Add("a1");
        root.Nodes.Add("b");
        // An empty label with a child checks that empty text survives the round trip; it shows up
        // as "[e1]".
        root.Nodes.Add("").Nodes.Add("e1");
        tab.filename = Path.GetTempFileName();
        tab.SaveFile();

        TreeTab loaded = NewTab();
        loaded.filename = tab.filename;
        loaded.LoadFile();
        Assert.Equal("r & <s>[a[a1],b,[e1]]", Outline(loaded.GetTree().Nodes));
        Assert.Equal(tab.filename, tab.Text);
    }

    [Fact]
    public void AnEmptyTreeSavesAnEmptyFileThatLoadsAsAnEmptyTree()
    {
        TreeTab tab = NewTab();
        tab.filename = Path.GetTempFileName();
        // Writing "old" into the file first shows that saving an empty tree truncates the file to
        // zero bytes instead of leaving the old content.
        File.WriteAllText(tab.filename, "old");
        tab.SaveFile();
        Assert.Equal(0, new FileInfo(tab.filename).Length);

        TreeTab loaded = NewTab();
        loaded.filename = tab.filename;
        loaded.LoadFile();
        Assert.Empty(loaded.GetTree().Nodes);
    }

    [Fact]
    public void CopyPutsTheSubtreeOnTheClipboardAsXmlAndPasteAddsItAsChildOrSibling()
    {
        TreeTab tab = NewTab();
        TreeView tree = tab.GetTree();
        TreeNode root = tree.Nodes.Add("r");
        TreeNode a = root.Nodes.Add("x & <y>");
        a.Nodes.Add("a1");
        TreeNode b = root.Nodes.Add("b");

        tree.SelectedNode = a;
        tab.CopyClipboard();
        // The selected subtree is copied as nested n elements with the text XML-escaped and no
        // declaration.
        Assert.Equal("<n>x &amp; &lt;y&gt;<n>a1</n></n>", Clipboard.GetText());

        tree.SelectedNode = b;
        // PasteClipboard appends the subtree as the last child of the selected node b.
        tab.PasteClipboard();
        Assert.Equal("r[x & <y>[a1],b[x & <y>[a1]]]", Outline(tree.Nodes));

        tree.SelectedNode = a;
        // PasteClipboardAsSibling inserts the copy directly after the selected node a.
        tab.PasteClipboardAsSibling();
        Assert.Equal("r[x & <y>[a1],x & <y>[a1],b[x & <y>[a1]]]", Outline(tree.Nodes));

        // The text of a saved file starts with its declaration.
        Clipboard.SetText("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><n>s<n>s1</n></n>");
        tree.SelectedNode = b;
        tab.PasteClipboard();
        // The sibling lands after b and not inside it, so the first paste left b selected.
        tab.PasteClipboardAsSibling();
        Assert.Equal("r[x & <y>[a1],x & <y>[a1],b[x & <y>[a1],s[s1]],s[s1]]", Outline(tree.Nodes));
    }

    [Fact]
    public void PrintListsTheFirstRootAndItsSubtreeEncoded()
    {
        TreeTab tab = NewTab();
        TreeNode root = tab.GetTree().Nodes.Add("r & <s>");
        root.Nodes.Add("c");
        tab.GetTree().Nodes.Add("second root");

        // GetHtml is non-public, so the test reaches it through reflection.
        MethodInfo getHtml = typeof(TreeTab).GetMethod("GetHtml", BindingFlags.NonPublic | BindingFlags.Instance);
        string html = (string) getHtml.Invoke(tab, null);
        // Each node becomes an li followed by a ul of its children, and a leaf still gets an empty
        // ul. Only the first root is printed.
        Assert.Contains("<ul><li>r &amp; &lt;s&gt;</li><ul><li>c</li><ul></ul></ul></ul>", html);
        Assert.DoesNotContain("second root", html);

        string empty = (string) getHtml.Invoke(NewTab(), null);
        Assert.Contains("<body><ul></ul></body>", empty);
    }

    [Fact]
    public void DeleteUndoAndRedoRestoreTheTree()
    {
        TreeTab tab = NewTab();
        TreeView tree = tab.GetTree();
        TreeNode root = tree.Nodes.Add("r");
        TreeNode a = root.Nodes.Add("a");
        root.Nodes.Add("b");

        tree.SelectedNode = root;
        Click(tab, "addChildToolStripMenuItem");
        tree.SelectedNode = a;
        // Undo reverses the steps newest first. The first Undo restores a in its old place, and
        // the second Undo removes the added child.
        Click(tab, "deleteNodeToolStripMenuItem");
        Assert.Equal("r[b,Enter name]", Outline(tree.Nodes));

        tab.Undo();
        Assert.Equal("r[a,b,Enter name]", Outline(tree.Nodes));
        tab.Redo();
        Assert.Equal("r[b,Enter name]", Outline(tree.Nodes));
        tab.Undo();
        tab.Undo();
        Assert.Equal("r[a,b]", Outline(tree.Nodes));

        tree.SelectedNode = a;
        Click(tab, "addChildToolStripMenuItem");
        // A new edit after Undo empties the redo stack.
        Assert.Empty(tab.redoStack);
        Assert.Equal("r[a[Enter name],b]", Outline(tree.Nodes));
    }

    [Fact]
    public void UndoAndRedoOfARename()
    {
        TreeTab tab = NewTab();
        TreeView tree = tab.GetTree();
        TreeNode node = tree.Nodes.Add("old");
        tree.SelectedNode = node;

        Click(tab, "renameSelectedToolStripMenuItem");
        // While a label is being edited, the editor is a child control of the tree. Setting its
        // text and then calling EndEdit(false) commits the label as if it had been typed.
        foreach (Control control in tree.Controls)
        {
            control.Text = "new";
        }
        node.EndEdit(false);
        Assert.Equal("new", node.Text);

        tab.Undo();
        Assert.Equal("old", node.Text);
        tab.Redo();
        Assert.Equal("new", node.Text);
    }

    [Fact]
    public void MoveUpAndDownAndTheirUndo()
    {
        TreeTab tab = NewTab();
        TreeView tree = tab.GetTree();
        TreeNode root = tree.Nodes.Add("r");
        root.Nodes.Add("a");
        TreeNode b = root.Nodes.Add("b");
        b.Nodes.Add("b1");
        root.Nodes.Add("c");

        tree.SelectedNode = b;
        // Moving up swaps b with the sibling before it and carries b's subtree with it.
        Click(tab, "moveUpItem");
        Assert.Equal("r[b[b1],a,c]", Outline(tree.Nodes));
        tab.Undo();
        Assert.Equal("r[a,b[b1],c]", Outline(tree.Nodes));

        tree.SelectedNode = b;
        Click(tab, "moveDownItem");
        Assert.Equal("r[a,c,b[b1]]", Outline(tree.Nodes));
        tab.Undo();
        Assert.Equal("r[a,b[b1],c]", Outline(tree.Nodes));
    }

    /// <summary>Drops the node on the target, x pixels from the left of the tree, as the tree raises it.</summary>
    static void Drop(TreeTab tab, TreeNode dragged, TreeNode target, int x)
    {
        TreeView tree = tab.GetTree();
        // The drag-start path is skipped, so the dragged node is set directly in the private
        // field.
        typeof(TreeTab).GetField("dragged", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tab, dragged);
        // The point is at the vertical middle of the target's row. DragEventArgs carries screen
        // coordinates, so the point is converted to screen coordinates.
        System.Drawing.Point screen = tree.PointToScreen(new System.Drawing.Point(x, target.Bounds.Y + target.Bounds.Height / 2));
        DragEventArgs args = new DragEventArgs(null, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move);
        // OnDragDrop is protected on Control, so it is invoked through reflection to raise the
        // tree's DragDrop event.
        typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { args });
    }

    [Fact]
    public void DragAndDropMovesAsFirstChildOrNextSiblingAndUndoes()
    {
        TreeTab tab = NewTab();
        TreeView tree = tab.GetTree();
        TreeNode root = tree.Nodes.Add("r");
        TreeNode a = root.Nodes.Add("a");
        TreeNode a1 = a.Nodes.Add("a1");
        TreeNode b = root.Nodes.Add("b");
        TreeNode c = root.Nodes.Add("c");
        // Expanding the tree makes a1 visible, so its Bounds can be used for the last drop.
        tree.ExpandAll();

        // A drop 20 pixels to the right of a's label makes c the first child of a.
        Drop(tab, c, a, a.Bounds.Right + 20);
        Assert.Equal("r[a[c,a1],b]", Outline(tree.Nodes));
        tab.Undo();
        Assert.Equal("r[a[a1],b,c]", Outline(tree.Nodes));

        // A drop at the left edge of b's label makes a the next sibling after b.
        Drop(tab, a, b, b.Bounds.X + 2);
        Assert.Equal("r[b,a[a1],c]", Outline(tree.Nodes));
        tab.Undo();
        Assert.Equal("r[a[a1],b,c]", Outline(tree.Nodes));

        // Dropping a onto its own child a1 leaves the tree unchanged.
        Drop(tab, a, a1, a1.Bounds.X + 2);
        Assert.Equal("r[a[a1],b,c]", Outline(tree.Nodes));
    }
}
