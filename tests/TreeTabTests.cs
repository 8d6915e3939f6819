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
        form.Controls.Add(tabs);
        TreeTab tab = new TreeTab("Untitled");
        tabs.TabPages.Add(tab);
        form.Show();
        return tab;
    }

    /// <summary>The nodes as text, children in brackets: "r[a[a1],b]".</summary>
    public static string Outline(TreeNodeCollection nodes)
    {
        string text = "";
        foreach (TreeNode node in nodes)
        {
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
        tab.filename = Path.GetTempFileName();
        tab.SaveFile();

        TreeTab loaded = NewTab();
        loaded.filename = tab.filename;
        loaded.LoadFile();
        Assert.Equal("r & <s>[a[a1],b]", Outline(loaded.GetTree().Nodes));
        Assert.Equal(tab.filename, tab.Text);
    }

    [Fact]
    public void AnEmptyTreeSavesAnEmptyFileThatLoadsAsAnEmptyTree()
    {
        TreeTab tab = NewTab();
        tab.filename = Path.GetTempFileName();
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
        Assert.Equal("<n>x &amp; &lt;y&gt;<n>a1</n></n>", Clipboard.GetText());

        tree.SelectedNode = b;
        tab.PasteClipboard();
        Assert.Equal("r[x & <y>[a1],b[x & <y>[a1]]]", Outline(tree.Nodes));

        tree.SelectedNode = a;
        tab.PasteClipboardAsSibling();
        Assert.Equal("r[x & <y>[a1],x & <y>[a1],b[x & <y>[a1]]]", Outline(tree.Nodes));
    }

    [Fact]
    public void PrintListsTheFirstRootAndItsSubtreeEncoded()
    {
        TreeTab tab = NewTab();
        TreeNode root = tab.GetTree().Nodes.Add("r & <s>");
        root.Nodes.Add("c");
        tab.GetTree().Nodes.Add("second root");

        string html = (string) typeof(TreeTab).GetMethod("GetHtml", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, null);
        Assert.Contains("<ul><li>r &amp; &lt;s&gt;</li><ul><li>c</li><ul></ul></ul></ul>", html);
        Assert.DoesNotContain("second root", html);
    }
}
