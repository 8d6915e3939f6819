/*
 * Drives the main window only through its menu items and checks what closing leaves behind. The
 * first tab gets an unsaved change, a second tab is saved to a file, and Exit then runs the form's
 * closing handler. A timer answers the close question for the changed tab while that question
 * blocks the click, so the test ends with one tab still open and the window still shown.
 */
using System.IO;
using System.Windows.Forms;
using CybeDor.Forms;
using Xunit;

public class MainFormTests
{
    /// <summary>
    /// Searches only the drop-down items of each top-level menu and matches the text with its
    /// ampersand, so "&amp;New" finds New. It returns null when nothing matches.
    /// </summary>
    static ToolStripItem MenuItem(MainForm form, string text)
    {
        foreach (ToolStripMenuItem menu in form.MainMenuStrip.Items)
        {
            foreach (ToolStripItem item in menu.DropDownItems)
            {
                if (item.Text == text)
                {
                    return item;
                }
            }
        }
        return null;
    }

    [Fact]
    public void NewAddsATabAndExitRemovesTheSavedTabButKeepsARefusedOne()
    {
        MainForm form = new MainForm();
        form.Show();
        TreeTab changed = form.CurrentTab();
        // Adding a child gives this tab a change that has not been saved, so closing it asks a
        // question.
        changed.GetTree().ContextMenuStrip.Items["addChildToolStripMenuItem"].PerformClick();

        MenuItem(form, "&New").PerformClick();
        TreeTab saved = form.CurrentTab();
        Assert.NotSame(changed, saved);
        saved.GetTree().Nodes.Add("r");
        saved.filename = Path.GetTempFileName();
        MenuItem(form, "&Save").PerformClick();
        // The user last clicked into the tree of the tab that is closed.
        form.ActiveControl = saved.GetTree();

        // Answers "No" to the question whether to close the changed tab.
        Timer answer = new Timer();
        answer.Interval = 100;
        // A Windows Forms timer ticks on the UI thread's message loop. The modal question keeps
        // that loop running, so this handler can answer it while PerformClick is still blocked.
        answer.Tick += delegate
        {
            foreach (Form open in Application.OpenForms)
            {
                if (open.Text == "Close")
                {
                    open.DialogResult = DialogResult.No;
                    return;
                }
            }
        };
        answer.Start();
        MenuItem(form, "E&xit").PerformClick();
        answer.Stop();

        // With the saved tab gone and the refused one left, the closing handler sets Cancel and
        // the window stays visible.
        Assert.Null(saved.Parent);
        Assert.Single(((TabControl) changed.Parent).TabPages);
        Assert.True(form.Visible);
    }
}
