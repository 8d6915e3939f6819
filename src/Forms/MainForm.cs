using System;
using System.Windows.Forms;
using CybeDor.Common;

namespace CybeDor.Forms
{
	/// <summary>
	/// The main window of the CybeDor tool: a menu bar over a tab control whose
	/// tabs are <code>TreeTab</code>s.
	/// </summary>
	public class MainForm : Form
	{
		public const string Version = "1.0";
		private const string FileFilter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";

		private TabControl tabControl;

		public MainForm()
		{
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
			fileMenu.DropDownItems.AddRange(new ToolStripItem[] {
				new ToolStripMenuItem("&New", null, new EventHandler(newItem_Click)),
				new ToolStripMenuItem("&Open...", null, new EventHandler(openItem_Click)),
				new ToolStripMenuItem("&Save", null, new EventHandler(saveItem_Click)),
				new ToolStripMenuItem("Save &As...", null, new EventHandler(saveAsItem_Click)),
				new ToolStripMenuItem("&Close", null, new EventHandler(closeItem_Click)),
				new ToolStripMenuItem("&Print", null, new EventHandler(printItem_Click)),
				new ToolStripSeparator(),
				new ToolStripMenuItem("E&xit", null, new EventHandler(exitItem_Click))});
			// Mono's constructor ignores shortcut keys, so they are set on the items.
			ToolStripMenuItem undoItem = new ToolStripMenuItem("&Undo", null, new EventHandler(undoItem_Click));
			undoItem.ShortcutKeys = Keys.Control | Keys.Z;
			ToolStripMenuItem redoItem = new ToolStripMenuItem("&Redo", null, new EventHandler(redoItem_Click));
			redoItem.ShortcutKeys = Keys.Control | Keys.Y;
			ToolStripMenuItem editMenu = new ToolStripMenuItem("&Edit");
			editMenu.DropDownItems.AddRange(new ToolStripItem[] { undoItem, redoItem });
			menu.Items.AddRange(new ToolStripItem[] { fileMenu, editMenu });

			tabControl = new TabControl();
			tabControl.Dock = DockStyle.Fill;
			this.Controls.Add(tabControl);
			this.Controls.Add(menu);
			this.MainMenuStrip = menu;
			this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);

			AddTab(new TreeTab("Untitled"));
			VersionDetect.GetInstance().UpdateCaption(this, "CybeDor", Version);
		}

		/// <summary>
		/// Returns the selected tab, or null when no tab is open.
		/// </summary>
		public TreeTab CurrentTab()
		{
			return (TreeTab) tabControl.SelectedTab;
		}

		private void AddTab(TreeTab tab)
		{
			tabControl.TabPages.Add(tab);
			tabControl.SelectedTab = tab;
		}

		private void newItem_Click(object sender, EventArgs e)
		{
			AddTab(new TreeTab("Untitled"));
		}

		private void openItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = FileFilter;
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				TreeTab tab = new TreeTab(dialog.FileName);
				tab.filename = dialog.FileName;
				tab.LoadFile();
				AddTab(tab);
			}
		}

		private void saveItem_Click(object sender, EventArgs e)
		{
			if (CurrentTab() != null && CurrentTab().filename.Length == 0)
			{
				saveAsItem_Click(sender, e);
			}
			else if (CurrentTab() != null)
			{
				CurrentTab().SaveFile();
			}
		}

		private void saveAsItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = FileFilter;
			if (CurrentTab() != null && dialog.ShowDialog(this) == DialogResult.OK)
			{
				CurrentTab().filename = dialog.FileName;
				CurrentTab().SaveFile();
			}
		}

		private void closeItem_Click(object sender, EventArgs e)
		{
			if (CurrentTab() != null && CurrentTab().IsTabReadyToClose())
			{
				// Under Mono, removing the selected tab while its tree has the focus throws.
				tabControl.Focus();
				tabControl.TabPages.Remove(CurrentTab());
			}
		}

		private void printItem_Click(object sender, EventArgs e)
		{
			if (CurrentTab() != null)
			{
				CurrentTab().Print();
			}
		}

		private void exitItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void undoItem_Click(object sender, EventArgs e)
		{
			if (CurrentTab() != null)
			{
				CurrentTab().Undo();
			}
		}

		private void redoItem_Click(object sender, EventArgs e)
		{
			if (CurrentTab() != null)
			{
				CurrentTab().Redo();
			}
		}

		/// <summary>
		/// Removes every tab that may be closed, and keeps the window open while any tab is left.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			foreach (TreeTab tab in tabControl.TabPages)
			{
				if (tab.IsTabReadyToClose())
				{
					tab.MarkForClosing();
				}
			}
			// As in Close, the focus leaves the tabs before they are removed.
			tabControl.Focus();
			for (int i = tabControl.TabPages.Count - 1; i >= 0; i--)
			{
				if (((TreeTab) tabControl.TabPages[i]).IsMarkedForClosing())
				{
					tabControl.TabPages.RemoveAt(i);
				}
			}
			e.Cancel = (tabControl.TabPages.Count > 0);
		}
	}
}
