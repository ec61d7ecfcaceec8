/*
 * A form that shows the file tree of one store and works either as a file manager or as a save
 * dialog that picks a target path. The combo box sets DbPrefix, and every path sent to
 * App.Current.Administratie is DbPrefix + directory + "\" + name. RefreshTree rebuilds the whole
 * grid from GetFileSystemTree by calling AddVI recursively. The virtual grid then asks
 * RetrieveVirtualRow for each row's text. The right-click menu attaches the clicked node to each
 * item's Tag so the handlers can act on it, and in save mode cmdSave_Click writes the chosen path
 * to FileName and closes with OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

using Renterel.Controls;

using MelriNor.Xml;

namespace Renterel.Forms.Management.Filesystem
{
	/// <summary>
	/// Summary description for frmFileManager.
	/// </summary>
	public class frmFileManager : RenterelForm
	{
		/// <summary>
		/// Extension is added by cmdSave_Click to a typed name that has no dot, with or without a
		/// leading dot of its own.
		/// </summary>
		public string Extension = "";
		public bool OverwritePrompt = true;
		public bool SaveMode;
		/// <summary>
		/// FileName is read by Init to fill the name box in save mode, and cmdSave_Click overwrites
		/// it with the full prefixed path.
		/// </summary>
		public string FileName;

		protected int IndexActief;
		protected string DbPrefix = "";

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cboDatabase;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cmdClose;
		private Renterel.Controls.HierarchicalGrid hierarchicalGrid1;
		private System.Windows.Forms.Button cmdSave;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel pnlSave;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// SaveMode is stored before the first item is selected. That selection raises
		/// SelectedIndexChanged, which loads the tree, and AddVI filters folders by SaveMode.
		/// </summary>
		public frmFileManager(bool saveMode)
		{
			InitializeComponent();

			SaveMode = saveMode;

			// Each item's value is the path prefix that cboDatabase_SelectedIndexChanged copies
			// into DbPrefix.
			ComboBoxItem cbi = new ComboBoxItem("Administratie", "DB.admin://");
			cboDatabase.Items.Add(cbi);
			cboDatabase.Items.Add(new ComboBoxItem("Master", "DB.master://"));

			// This changes SelectedIndex from -1 to 0, so the handler sets DbPrefix and loads the
			// tree while the form is still being built.
			cboDatabase.SelectedItem = cbi;

			// The repository is offered only if it reports Online when the form is built.
			if(App.Current.Administratie.RepoOnline() == CommonTypes.RepoStatus.Online)
			{
				var cbiRepo = new Renterel.Controls.ComboBoxItem("Repository", "repo.files://");
				cboDatabase.Items.Add(cbiRepo);
			}

			// The keys "dir" and "file" must match the ImageKey values set in RetrieveVirtualRow.
			hierarchicalGrid1.ShowIcons = true;
			hierarchicalGrid1.Icons.Images.Add("dir", Renterel.Properties.Resources.folder);
			hierarchicalGrid1.Icons.Images.Add("file", Renterel.Properties.Resources.page);

			hierarchicalGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
			hierarchicalGrid1.SetColumnWidths(ColumnWidths);

			// The four columns are defined for depth 0. Their order (name, type, size, date) must
			// match the column indexes filled in RetrieveVirtualRow.
			HierarchicalGrid.ColumnDefinition cdef = new HierarchicalGrid.ColumnDefinition();

			ColumnHeaderEx ch = new ColumnHeaderEx();
			ch.Text = "Naam";
			ch.Width = 250;
			cdef.Columns.Add(ch);
			ch = new ColumnHeaderEx();
			ch.Text = "Type";
			ch.Width = 75;
			cdef.Columns.Add(ch);
			ch = new ColumnHeaderEx();
			ch.Text = "Grootte (KB)";
			ch.Width = 75;
			ch.TextAlign = HorizontalAlignment.Right;
			cdef.Columns.Add(ch);
			ch = new ColumnHeaderEx();
			ch.Text = "Datum";
			ch.Width = 100;
			ch.TextAlign = HorizontalAlignment.Right;
			cdef.Columns.Add(ch);

			hierarchicalGrid1.AddColumnHeaderCollection(0, cdef);

			// The grid runs in virtual mode, so it gets each row's text through this event rather
			// than storing it.
			hierarchicalGrid1.RetrieveVirtualRow += new HierarchicalGrid.RetrieveVirtualRowHandler(hierarchicalGrid1_RetrieveVirtualRow);
			hierarchicalGrid1.MouseClick += new HierarchicalGrid.MouseClickHandler(hierarchicalGrid1_MouseClick);

			// A right click leaves the selection unchanged, so HandleAddToFs can still see a
			// multi-row selection when it is started from the context menu.
			hierarchicalGrid1.RightClickSetsSelection = false;
		}

		public override void Init()
		{
			// The tree is reloaded here after the callers have had the chance to set the public
			// fields.
			RefreshTree("");

			if (SaveMode == true)
			{
				pnlSave.Visible = true;
				cmdSave.Visible = true;

				cmdClose.Text = "Annuleren";

				// The name box starts with the FileName the caller supplied.
				txtName.Text = FileName;
			}
			else
			{
				pnlSave.Visible = false;
				cmdSave.Visible = false;
			}
		}

		private void RefreshTree(string highlightPath)
		{
			// The previous cursor is kept so it can be put back once the tree is rebuilt.
			Cursor crs = App.Current.SetCursor(Cursors.WaitCursor);

			hierarchicalGrid1.Clear();

			// The full tree is built and every level is expanded. This gives each node a list
			// position, which SetSelection needs to scroll to it.
			VirtualListItem vli = AddVI();
			vli.SetDepth();
			vli.Expanded = true;

			hierarchicalGrid1.SetData(vli);

			hierarchicalGrid1.ExpandAll(vli);

			// highlightPath is a full prefixed path in the form that FindInVli2 builds; an empty
			// string selects nothing.
			if (highlightPath.Length > 0)
			{
				SetSelection(highlightPath);
			}

			App.Current.SetCursor(crs);
		}

		private void SetSelection(string path)
		{
			VirtualListItem root = hierarchicalGrid1.RootItem;

			VirtualListItem found = WalkList(root, path);

			if (found != null)
			{
				hierarchicalGrid1.EnsureVisible(found);
				hierarchicalGrid1.SetSelectedIndex(found.ListIndex);
			}
		}

		/// <summary>
		/// Starts at the given item and follows the next links, returning the first item whose path
		/// equals textToFind, or null when none matches.
		/// </summary>
		private VirtualListItem WalkList(VirtualListItem vli, string textToFind)
		{
			VirtualListItem vliTemp = vli;

			while (vliTemp != null)
			{
				if (FindInVli2(vliTemp, textToFind) == true)
				{
					return vliTemp;
				}

				vliTemp = vliTemp.next;
			}

			return null;
		}

		private bool FindInVli2(VirtualListItem vli, string path)
		{
			if (vli.Data != null)
			{
				Node no = (Node)vli.Data;

				string p = "";

				if (no.Name == "dir")
				{
					p = DbPrefix + no.GetAttribute("name");
				}
				else
				{
					p = DbPrefix + no.GetAttribute("dir") + "\\" + no.GetAttribute("name");
				}

				return (p == path);
			}

			return false;
		}

		private VirtualListItem AddVI()
		{
			// The tree comes from the Administratie layer for the current DbPrefix, so changing
			// stores gives a different document.
			MelriNor.Xml.Document doc = App.Current.Administratie.GetFileSystemTree(DbPrefix, false);

			return AddVI(null, doc.Root);
		}

		/// <summary>
		/// Wraps node n in a list item and attaches it under parent before adding its children, so
		/// SetDepth can take its depth from the parent. Child elements other than "dir" are always
		/// added, and a folder left out also drops its whole subtree.
		/// </summary>
		private VirtualListItem AddVI(VirtualListItem parent, Node n)
		{
			VirtualListItem vli = new VirtualListItem();

			if (parent != null)
			{
				parent.Add(vli);
				vli.SetDepth();
			}

			vli.Data = n;

			if (n != null)
			{
				NodeList nds = n.SelectNodes("*");

				for (int i = 0; i < nds.Count; i++)
				{
					bool add = true;

					if (nds[i].Name == "dir")
					{
						// A folder marked skip is kept whatever its access attribute says.
						if (nds[i].GetAttributeBool("skip") == true)
						{
							add = true;
						}
						else if (nds[i].HasAttribute("access") == true)
						{
							// In save mode a folder needs "w" in its access attribute, otherwise
							// it needs "r". A folder without an access attribute is left out, e.g.
							// access "r" is shown when browsing but hidden when saving.
							if (SaveMode == true)
							{
								if (nds[i].GetAttribute("access").Contains("w"))
								{
									add = true;
								}
								else
								{
									add = false;
								}
							}
							else
							{
								if (nds[i].GetAttribute("access").Contains("r"))
								{
									add = true;
								}
								else
								{
									add = false;
								}
							}
						}
						else
						{
							add = false;
						}
					}

					if (add)
					{
						AddVI(vli, nds[i]);
					}
				}
			}

			return vli;
		}

		protected void hierarchicalGrid1_RetrieveVirtualRow(object sender, Renterel.Controls.VirtualItemRowEventArgs e)
		{
			if ((e.Row.Item != null) && (e.Row.Item.Data != null) &&
				(e.Row.Columns != null))
			{
				Node no = (Node)e.Row.Item.Data;

				if (no != null)
				{
					if (e.Row.Columns.Count > 0)
					{
						// The first column shows dispname and falls back to name when dispname is
						// absent.
						e.Row.Columns[0].Value = no.GetText("@dispname", no.GetText("@name"));

						if (no.Name == "dir")
						{
							e.Row.Item.ImageKey = "dir";
						}
						else
						{
							e.Row.Item.ImageKey = "file";
						}
					}

					// Each column is filled only if the row has that many columns, so a row with
					// fewer columns is still valid.
					if (e.Row.Columns.Count > 1)
					{
						e.Row.Columns[1].Value = no.GetText("@type");
					}

					if (e.Row.Columns.Count > 2)
					{
						e.Row.Columns[2].Value = no.GetText("@size");
					}

					if (e.Row.Columns.Count > 3)
					{
						e.Row.Columns[3].Value = no.GetText("@date");
					}
				}
			}
		}

		private void hierarchicalGrid1_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			if (e.Item != null)
			{
				Node no = null;

				if (e.Item.Data != null)
				{
					if(e.Item.Data is Node)
						no = (Node)e.Item.Data;
				}

				// Clicking a file copies its name into the save name box, so the user can
				// overwrite an existing file.
				if (no.Name == "file")
				{
					txtName.Text = no.GetAttribute("name");
				}

				if (e.MouseEventArgs.Button == MouseButtons.Right)
				{
					// The clicked row is highlighted only while the menu is open. The highlight is
					// removed once Show returns.
					hierarchicalGrid1.ClearHighlights();
					e.Item.Highlight = true;
					hierarchicalGrid1.Invalidate();

					ContextMenu m_ContextMenu = new ContextMenu();

					if (no != null)
					{
						bool add = false;

						// A delete entry is offered only for files whose access is exactly "rw".
						if ((no.Name == "file") && (no.GetAttribute("access") == "rw"))
						{
							if (DbPrefix.StartsWith("repo.", StringComparison.OrdinalIgnoreCase))
							{
								if (no.GetAttribute("arproid") == App.Current.Administratie.RenterelID)
								{
									add = true;
								}
								else
								{
									add = true;
								}
							}
							else
							{
								add = true;
							}
						}

						if (add == true)
						{
							MenuItem mi = new MenuItem();
							mi.Tag = no;
							mi.Text = "Verwijderen";
							mi.Click += new EventHandler(HandleDelete);
							m_ContextMenu.MenuItems.Add(mi);
						}

						// Only folders with access "rw" get an entry to add local files to them.
						if ((no.Name == "dir") && (no.GetAttribute("access") == "rw"))
						{
							MenuItem mi = new MenuItem();
							mi.Tag = no;
							mi.Text = "Toevoegen...";
							mi.Click += new EventHandler(HandleAddToFolder);
							m_ContextMenu.MenuItems.Add(mi);
						}

						// Every file can be copied to disk. Which extra entry is added next
						// depends on the store prefix and the file's access.
						if (no.Name == "file")
						{
							MenuItem mi = new MenuItem();
							mi.Tag = no;
							mi.Text = "Kopiëren naar disk...";
							mi.Click += new EventHandler(HandleAddToFs);
							m_ContextMenu.MenuItems.Add(mi);

							add = false;

							if ((no.Name == "file") && (no.GetAttribute("access") == "rw") && DbPrefix.StartsWith("repo.", StringComparison.OrdinalIgnoreCase))
							{
								if (no.GetAttribute("arproid") == App.Current.Administratie.RenterelID)
								{
									add = true;
								}
								else
								{
									add = true;
								}
							}

							// Repository stores get a metadata entry here; other stores get a
							// rename entry.
							if (add == true)
							{
								if (DbPrefix.StartsWith("repo.", StringComparison.OrdinalIgnoreCase))
								{
									mi = new MenuItem();
									mi.Tag = no;
									mi.Text = "Bestandsinformatie wijzigen";
									mi.Click += new EventHandler(HandleMetadata);
									m_ContextMenu.MenuItems.Add(mi);
								}
								else
								{
									mi = new MenuItem();
									mi.Tag = no;
									mi.Text = "Naam wijzigen";
									mi.Click += new EventHandler(HandleRename);
									m_ContextMenu.MenuItems.Add(mi);
								}
							}
						}
					}

					m_ContextMenu.Show(hierarchicalGrid1, e.MouseEventArgs.Location);

					hierarchicalGrid1.ClearHighlights();
					hierarchicalGrid1.Invalidate();
				}
			}
		}

		private void HandleAddToFolder(object sender, EventArgs e)
		{
			// The session value may be a file path (HandleAddToFs stores dlg.FileName). If it is
			// not an existing directory, its parent is used, e.g. "C:\data\a.xml" becomes
			// "C:\data"; an empty value (no data folder set) stays empty.
			string tempPath = App.Current.BusinessLayer.GetSessionValue("save_FileManagerLastFile", App.Current.BusinessLayer.DataDirectory);

			if (Directory.Exists(tempPath) == false)
			{
				tempPath = Path.GetDirectoryName(tempPath) ?? "";
			}

			// The node comes from the menu item's Tag. For a file node the files go into the
			// file's own folder, and for a folder node into that folder.
			Node no = (Node)((MenuItem)sender).Tag;

			OpenFileDialog dlg = new OpenFileDialog();

			if (tempPath.Length > 0)
			{
				dlg.InitialDirectory = tempPath;
			}

			dlg.Multiselect = true;

			// AutoUpgradeEnabled is looked up at run time and set only when the runtime's dialog
			// class has it.
			System.Reflection.PropertyInfo pi = typeof(OpenFileDialog).GetProperty("AutoUpgradeEnabled");

			if (pi != null)
			{
				pi.SetValue(dlg, true, null);
			}

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				string newPath = "";
				int count = 0;

				foreach (String fn in dlg.FileNames)
				{
					string path = "";

					if (no.Name == "file")
					{
						path = DbPrefix + no.GetAttribute("dir") + "\\" + Path.GetFileName(fn);
					}
					else
					{
						path = DbPrefix + no.GetAttribute("name") + "\\" + Path.GetFileName(fn);
					}

					// Yes overwrites this file and No skips only this file. Cancel stops the loop:
					// files already copied stay, and the tree is not refreshed.
					if (App.Current.Administratie.FileExists(path) == true)
					{
						DialogResult result = App.Current.ShowMessage(Path.GetFileName(fn) + "\n\n" + "Er bestaat al een bestand met deze naam. Bestand overschrijven?",
							"Opslaan", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, this);

						if (result == DialogResult.Cancel)
						{
							return;
						}
						else if (result == DialogResult.No)
						{
							continue;
						}
					}

					count++;

					App.Current.Administratie.CopyFile(fn, path);

					// The last copied path is kept so the refreshed tree selects it. If every file
					// was skipped, it stays "" and nothing is selected.
					newPath = path;
				}

				RefreshTree(newPath);
			}

			dlg.Dispose();
		}

		private void HandleAddToFs(object sender, EventArgs e)
		{
			// Uses the same fallback from a stored file path to its folder as HandleAddToFolder.
			string tempPath = App.Current.BusinessLayer.GetSessionValue("save_FileManagerLastFile", App.Current.BusinessLayer.DataDirectory);

			if (Directory.Exists(tempPath) == false)
			{
				tempPath = Path.GetDirectoryName(tempPath) ?? "";
			}

			// With more than one selected row, the grid selection is copied instead of the clicked
			// node.
			if (hierarchicalGrid1.SelectedItems.Count > 1)
			{
				FolderBrowserDialog fdlg = new FolderBrowserDialog();

				if (tempPath.Length > 0)
				{
					fdlg.SelectedPath = tempPath;
				}

				if (fdlg.ShowDialog() == DialogResult.OK)
				{
					int count = 0;

					foreach (VirtualListItem vli in hierarchicalGrid1.SelectedItems)
					{
						Node no = vli.Data as Node;

						if (no != null)
						{
							string path = "";

							// Folder rows in the selection are skipped, and each file keeps its
							// own name inside the chosen folder.
							if (no.Name == "file")
							{
								path = DbPrefix + no.GetAttribute("dir") + "\\" + no.GetAttribute("name");

								App.Current.Administratie.CopyFile(path, "file://" + fdlg.SelectedPath + "\\" + no.GetAttribute("name"));
								count++;
							}
						}
					}

					// Storing the folder here, and the full file name in the single-file branch,
					// is why both handlers fall back to the parent folder.
					App.Current.BusinessLayer.SetSessionValue("save_FileManagerLastFile", fdlg.SelectedPath);

					App.Current.ShowMessage(count.ToString() + " bestanden gekopieerd",
						"Bestanden gekopieerd", App.Current.MainForm);
				}
			}
			else
			{
				Node no = (Node)((MenuItem)sender).Tag;

				SaveFileDialog dlg = new SaveFileDialog();
				dlg.InitialDirectory = tempPath;
				// The suggested name is the display name, falling back to the stored name.
				dlg.FileName = no.GetText("@dispname", no.GetText("@name"));

				// The type attribute decides the default extension and filter: ".xml" for
				// "template", ".db3" for "administratie", and no added extension otherwise.
				if (no.GetAttribute("type") == "template")
				{
					dlg.AddExtension = true;
					dlg.DefaultExt = ".xml";

					dlg.Filter = "XML Bestanden|*.xml|Alle bestanden|*.*";
				}
				else if (no.GetAttribute("type") == "administratie")
				{
					dlg.AddExtension = true;
					dlg.DefaultExt = ".db3";

					dlg.Filter = "Renterel Database|*.db3|Alle bestanden|*.*";
				}
				else
				{
					dlg.AddExtension = false;

					dlg.Filter = "Alle bestanden|*.*";
				}

				System.Reflection.PropertyInfo pi = typeof(SaveFileDialog).GetProperty("AutoUpgradeEnabled");
				if (pi != null)
				{
					pi.SetValue(dlg, true, null);
				}

				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					string path = "";

					if (no.Name == "file")
					{
						path = DbPrefix + no.GetAttribute("dir") + "\\" + no.GetAttribute("name");
					}
					else
					{
						path = DbPrefix + no.GetAttribute("name") + "\\";
					}

					App.Current.Administratie.CopyFile(path, "file://" + dlg.FileName);

					App.Current.BusinessLayer.SetSessionValue("save_FileManagerLastFile", dlg.FileName);
				}

				dlg.Dispose();
			}
		}

		private void HandleDelete(object sender, EventArgs e)
		{
			// The menu entry carries the node, so this acts on the clicked row even if other rows
			// are selected.
			Node no = (Node)((MenuItem)sender).Tag;

			DialogResult dr = App.Current.ShowMessage("Bestand verwijderen",
				"Bestandsbeheer", MessageBoxButtons.YesNo, MessageBoxIcon.Question, this);

			if (dr == DialogResult.Yes)
			{
				string path = "";

				// A folder node would give its path with a trailing backslash, but the menu only
				// offers delete for files.
				if (no.Name == "file")
				{
					path = DbPrefix + no.GetAttribute("dir") + "\\" + no.GetAttribute("name");
				}
				else
				{
					path = DbPrefix + no.GetAttribute("name") + "\\";
				}

				App.Current.Administratie.DeleteFile(path);

				// The tree is reloaded without a selection, since the deleted item no longer
				// exists.
				RefreshTree("");
			}
		}

		private void HandleMetadata(object sender, EventArgs e)
		{
			Node no = (Node)((MenuItem)sender).Tag;

			// The directory comes from the node's own dir attribute, not from the grid's current
			// selection.
			string path = DbPrefix + no.GetAttribute("dir") + "\\" + no.GetAttribute("name");

			string meta = App.Current.Administratie.GetMetadata(path);

			// An empty metadata string means there is nothing to edit, and no dialog is shown.
			if (meta.Length > 0)
			{
				dlgMetadata dlg = new dlgMetadata();
				dlg.Metadata = meta;
				dlg.Init();

				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// The edited text is written back to the same path and the tree is reloaded to
					// show any changed attributes.
					App.Current.Administratie.SetMetadata(path, dlg.Metadata);

					RefreshTree("");
				}

				dlg.Dispose();
			}
		}

		private void HandleRename(object sender, EventArgs e)
		{
			Node no = (Node)((MenuItem)sender).Tag;

			// The dialog starts with the display name, which may differ from the stored name used
			// to build path.
			dlgName dlg = new dlgName();
			dlg.txtName.Text = no.GetText("@dispname", no.GetText("@name"));

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				string path = DbPrefix + no.GetAttribute("dir") + "\\" + no.GetAttribute("name");

				string newPath = DbPrefix + no.GetAttribute("dir") + "\\" + dlg.txtName.Text;

				// Both paths are compared in invariant upper case, so a change of case alone, e.g.
				// "a.xml" to "A.XML", counts as no change and nothing is renamed.
				if (path.ToUpper(System.Globalization.CultureInfo.InvariantCulture) != newPath.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
				{
					if (App.Current.Administratie.FileExists(newPath) == false)
					{
						if (DbPrefix.StartsWith("repo.", StringComparison.OrdinalIgnoreCase))
						{
							// Repository files are renamed by passing the old display name and the
							// new text, not a new path.
							App.Current.Administratie.RenameRepoFile(path, no.GetAttribute("dispname"), dlg.txtName.Text);
						}
						else
						{
							App.Current.Administratie.RenameFile(path, newPath);
						}
						RefreshTree(newPath);
					}
					else
					{
						App.Current.ShowMessage("Bestandsnaam bestaat al",
							"Bestandsbeheer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, this);
					}
				}
			}

			dlg.Dispose();
		}

		private void cboDatabase_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBoxItem cbi = (ComboBoxItem)cboDatabase.SelectedItem;
			// This also runs during construction when the first item is selected, so DbPrefix is
			// set before the first load.
			DbPrefix = cbi.Value;

			RefreshTree("");
		}


		#region "Buttons"

		private void cmdClose_Click(object sender, EventArgs e)
		{
			// Cancel is set explicitly, so callers of a save dialog can tell that no path was
			// chosen.
			this.DialogResult = DialogResult.Cancel;

			Close();
		}
		#endregion

		private void frmFileManager_FormClosing(object sender, FormClosingEventArgs e)
		{
			FormKey formkey = new FormKey(FormKeys.DBFiles);
			// Removes this form's entry from the main form's FormManager under the DBFiles key.
			App.Current.MainForm.FormManager.Remove(formkey);
		}

		/// <summary>
		/// Returns the folder of the selected row with a trailing backslash: a file gives its dir
		/// and a folder gives its name, e.g. "rapporten" becomes "rapporten\". With no selection,
		/// or a row that cannot be found, the result is "\".
		/// </summary>
		private string GetSelectedDirectory()
		{
			int n = hierarchicalGrid1.GetSelectedIndex();

				if (n < 0)
				{
					return "\\";
				}

			string dir = "";

			VirtualListItem vli = hierarchicalGrid1.Find(n);

			if (vli != null)
			{
				Node no = (Node)vli.Data;

				if (no.Name == "file")
				{
					dir = no.GetAttribute("dir");
				}
				else
				{
					dir = no.GetAttribute("name");
				}
			}

			if (dir.EndsWith("\\", StringComparison.OrdinalIgnoreCase) == false)
			{
				dir += "\\";
			}

			return dir;
		}

		private void cmdSave_Click(object sender, EventArgs e)
		{
			// An empty name does nothing and leaves the form open.
			if (txtName.Text.Length > 0)
			{
				string dir = GetSelectedDirectory();
				string fn = txtName.Text.Trim();

				// Extension is added only when the name neither ends with it nor has a dot. For
				// example, with Extension "xml", "jaar" becomes "jaar.xml", while "jaar.txt" is
				// kept as typed.
				if (Extension.Length > 0)
				{
					if (fn.EndsWith(Extension, StringComparison.OrdinalIgnoreCase) == true)
					{
						fn = fn.Trim();
					}
					else if (fn.Contains("."))
					{
						fn = fn.Trim();
					}
					else
					{
						fn = fn.Trim();

						if (Extension.StartsWith(".", StringComparison.OrdinalIgnoreCase) == true)
						{
							fn = fn + Extension;
						}
						else
						{
							fn = fn + "." + Extension;
						}
					}
				}

				FileName = DbPrefix + dir + fn;


				// The permission check comes first, so a location that cannot be written never
				// reaches the overwrite prompt.
				if (App.Current.Administratie.GetPermission(FileName) == true)
				{
					if (App.Current.Administratie.FileExists(FileName) == true)
					{
						if (App.Current.ShowMessage("Er bestaat al een bestand met deze naam. Bestand overschrijven?",
							"Opslaan", MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) == DialogResult.Yes)
						{
							FileName = DbPrefix + dir + fn;

							this.DialogResult = DialogResult.OK;
							Close();
						}
					}
					else
					{
						this.DialogResult = DialogResult.OK;
						Close();
					}
				}
				else
				{
					App.Current.ShowMessage("Kan bestand niet in deze locatie opslaan", "Opslaan",
						MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
				}
			}
		}

		private void frmFileManager_Shown(object sender, EventArgs e)
		{
			// In save mode, focus and select the name so typing replaces the suggested name.
			if (SaveMode == true)
			{
				txtName.Focus();
				txtName.SelectAll();
			}
		}

		private string ExtractFileName(string filePath)
		{
			if (filePath.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				FileInfo fi = new FileInfo(filePath.Replace("file://", ""));

				if (fi.Exists == true)
				{
					return fi.Name;
				}
			}
			else if (filePath.StartsWith("db.", StringComparison.OrdinalIgnoreCase))
			{
				if (filePath.StartsWith("db.admin://", StringComparison.OrdinalIgnoreCase))
				{
					return filePath.Replace("DB.admin://", "");
				}
				else if (filePath.StartsWith("db.master://", StringComparison.OrdinalIgnoreCase))
				{
					return filePath.Replace("DB.master://", "");
				}
			}

			return filePath;
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit Dispose call, not during
			// finalization.
			if (disposing == true)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFileManager));
			this.cboDatabase = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmdClose = new System.Windows.Forms.Button();
			this.hierarchicalGrid1 = new Renterel.Controls.HierarchicalGrid();
			this.cmdSave = new System.Windows.Forms.Button();
			this.txtName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.pnlSave = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pnlSave.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cboDatabase
			// 
			this.cboDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDatabase.FormattingEnabled = true;
			this.cboDatabase.Location = new System.Drawing.Point(109, 3);
			this.cboDatabase.Name = "cboDatabase";
			this.cboDatabase.Size = new System.Drawing.Size(121, 21);
			this.cboDatabase.TabIndex = 1;
			this.cboDatabase.SelectedIndexChanged += new System.EventHandler(this.cboDatabase_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(7, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Toon bestanden in";
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdClose.Location = new System.Drawing.Point(446, 384);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(75, 23);
			this.cmdClose.TabIndex = 4;
			this.cmdClose.Text = "Sluiten";
			this.cmdClose.UseVisualStyleBackColor = true;
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// hierarchicalGrid1
			// 
			this.hierarchicalGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.hierarchicalGrid1.Cursor = System.Windows.Forms.Cursors.Default;
			this.hierarchicalGrid1.FullRowSelect = true;
			this.hierarchicalGrid1.ListMode = HierarchicalGridMode.Auto;
			this.hierarchicalGrid1.Location = new System.Drawing.Point(11, 30);
			this.hierarchicalGrid1.MultiSelect = true;
			this.hierarchicalGrid1.Name = "hierarchicalGrid1";
			this.hierarchicalGrid1.OwnerDraw = true;
			this.hierarchicalGrid1.Size = new System.Drawing.Size(510, 306);
			this.hierarchicalGrid1.TabIndex = 0;
			this.hierarchicalGrid1.UseCompatibleStateImageBehavior = false;
			this.hierarchicalGrid1.View = System.Windows.Forms.View.Details;
			this.hierarchicalGrid1.VirtualMode = true;
			// 
			// cmdSave
			// 
			this.cmdSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdSave.Location = new System.Drawing.Point(365, 384);
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.Size = new System.Drawing.Size(75, 23);
			this.cmdSave.TabIndex = 5;
			this.cmdSave.Text = "Opslaan";
			this.cmdSave.UseVisualStyleBackColor = true;
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// txtName
			// 
			this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtName.Location = new System.Drawing.Point(44, 8);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(471, 20);
			this.txtName.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 11);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(35, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Naam";
			// 
			// pnlSave
			// 
			this.pnlSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlSave.AutoScroll = true;
			this.pnlSave.Controls.Add(this.label2);
			this.pnlSave.Controls.Add(this.txtName);
			this.pnlSave.Location = new System.Drawing.Point(3, 342);
			this.pnlSave.Name = "pnlSave";
			this.pnlSave.Size = new System.Drawing.Size(518, 36);
			this.pnlSave.TabIndex = 8;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.hierarchicalGrid1);
			this.panel1.Controls.Add(this.pnlSave);
			this.panel1.Controls.Add(this.cboDatabase);
			this.panel1.Controls.Add(this.cmdSave);
			this.panel1.Controls.Add(this.cmdClose);
			this.panel1.Location = new System.Drawing.Point(1, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(524, 410);
			this.panel1.TabIndex = 9;
			// 
			// frmFileManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdClose;
			this.ClientSize = new System.Drawing.Size(532, 418);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmFileManager";
			this.Text = "Bestanden beheren";
			this.Shown += new System.EventHandler(this.frmFileManager_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmFileManager_FormClosing);
			this.pnlSave.ResumeLayout(false);
			this.pnlSave.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
