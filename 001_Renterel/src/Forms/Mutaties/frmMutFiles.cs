/*
 * Shows, opens, adds and deletes the file links attached to one Mutatie in a grid. The links are
 * stored as XML in Mutatie.MutatieFiles. Each action reloads that XML through LoadItems, which
 * numbers the entries afresh, and changes are written back whole through SaveItems. The grid is
 * then rebuilt from the saved XML, and its rows carry the IDs used to find the matching entry.
 * Mutatie must be assigned before Init runs, since loading reads from it.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CommonTypes.Entities;
using Renterel.BusinessLayer;
using Renterel.Controls;
using Renterel.Forms.UtilForms;

using MelriNor.Data;
using MelriNor.Xml;

namespace Renterel.Forms.Mutaties
{
	/// <summary>
	/// Summary description for frmMutFiles.
	/// </summary>
	public class frmMutFiles : RenterelForm
	{
		/// <summary>
		/// The record whose MutatieFiles XML this form reads and rewrites; LoadItems dereferences
		/// it, so it must be set before Init.
		/// </summary>
		public Mutatie Mutatie;

		private System.ComponentModel.IContainer components;
		private Renterel.Controls.DataGrid dataGrid1;

		public frmMutFiles()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		#region Form Init + Close
		/// <summary>
		/// Initialize the form
		/// </summary>
		public override void Init()
		{
			// Columns come from the "mutatiefiles"/"default" grid definition; the rows are then
			// built from the current XML.
			this.dataGrid1.Init(GetGridDef("mutatiefiles", "default"));
			this.dataGrid1.SetData(BuildVirtualListItems());
			this.dataGrid1.ClearHighlights();

			// Mouse handlers are attached here rather than in the constructor, so clicks only
			// reach the form once Init has run.
			this.dataGrid1.MouseClick	+= new HierarchicalGrid.MouseClickHandler(this.dataGrid1_MouseClick);
			this.dataGrid1.MouseDoubleClick += new HierarchicalGrid.MouseDoubleClickHandler(this.dataGrid1_MouseDoubleClick);

			this.dataGrid1.SetColumnWidths(this.ColumnWidths);
		}
		#endregion

		#region DataGrid Events
		private void dataGrid1_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			// Right Mouse Button
			if(e.MouseEventArgs.Button == MouseButtons.Right)
			{
				// The context menu appears only when the right-click lands on a row.
				if(e.Item != null)
				{
					ContextMenu cm = new ContextMenu();
					cm.MenuItems.Add(new MenuItem("Verwijderen", new EventHandler(this.HandleDeleteClick)));
					cm.MenuItems.Add(new MenuItem("Openen", new EventHandler(this.HandleOpenClick)));
					cm.Show(this.dataGrid1, e.MouseEventArgs.Location);
				}
			}
		}
		#endregion

		#region Context Menu Events
		private void HandleOpenClick(object sender, EventArgs e)
		{
			// Opening needs exactly one selected row; double-click, by contrast, accepts any
			// non-empty selection.
			if(this.dataGrid1.SelectedItems.Count == 1)
			{
				// IDs match entries only by position, because LoadItems numbers them 1, 2, 3 in
				// XML order on every load.
				MutatieFileCollection mfc = this.LoadItems();
				IntCollection listIDs = new IntCollection();

				foreach(VirtualListItem vi in this.dataGrid1.SelectedItems)
				{
					// A row's data may be a plain int or an entity; either way its ID is
					// collected.
					if(vi.Data is int)
						listIDs.Add((int)vi.Data);
					else
						listIDs.Add(((BaseEntity)vi.Data).ID);
				}
				if(listIDs.Count > 0)
				{
					// Only the first ID is looked up; if Find returns null, nothing is opened.
					MutatieFile mf = mfc.Find(listIDs[0]);
					if(mf != null)
						this.OpenFile(mf);
				}
			}
		}

		/// <summary>
		/// Delete the selected items
		/// </summary>
		/// <param name="sender">Object sending the event</param>
		/// <param name="e">Event arguments</param>
		private void HandleDeleteClick(object sender, EventArgs e)
		{
			if(this.dataGrid1.SelectedItems.Count > 0)
			{
				string msg = "";
				if(this.dataGrid1.SelectedItems.Count == 1)
					msg = "Deze bestandskoppeling verwijderen?";
				else
					msg = "Deze bestandskoppeling verwijderen?";

				// No is the default button, so pressing Enter does not delete.
				if(Renterel.App.Current.ShowMessage(msg, "Item verwijderen", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, this) == DialogResult.Yes)
				{
					MutatieFileCollection mfc = this.LoadItems();

					try
					{
						IntCollection listIDs = new IntCollection();
						foreach(VirtualListItem vi in this.dataGrid1.SelectedItems)
						{
							if(vi.Data is int)
								listIDs.Add((int)vi.Data);
							else
								listIDs.Add(((BaseEntity)vi.Data).ID);
						}

						if(listIDs.Count > 0)
						{
							// Each collected ID is removed from the freshly loaded collection, and
							// the result is saved once afterwards.
							foreach(int i in listIDs)
							{
								mfc.Remove(i);
							}
							SaveItems(mfc);

							// The cache is cleared and the tree rebuilt, so the rows pick up the
							// renumbered IDs from the saved XML.
							this.dataGrid1.ClearCache();
							this.dataGrid1.SetData(this.BuildVirtualListItems());
							this.dataGrid1.Invalidate(true);
						}
					}
					catch(Exception ex)
					{
						// Failures while removing or saving go to HandleDBError; the grid is still
						// repainted below.
						HandleDBError(ex);
					}
				}
				this.dataGrid1.Invalidate(true);
			}
		}
		#endregion

		#region Data Manipulation
		/// <summary>
		/// Build virtual list items
		/// </summary>
		/// <returns>Virtual List Item</returns>
		protected VirtualListItem BuildVirtualListItems()
		{
			MutatieFileCollection mfc = this.LoadItems();

			// The collection is turned into an Index tree, and AddVI converts it recursively into
			// grid rows; only the root starts expanded.
			Index root = mfc.BuildIndex();

			VirtualListItem ci = AddVI(null, root);
			ci.SetDepth();
			ci.Expanded=true;

			return ci;
		}

		/// <summary>
		/// Depth-first: each node copies its Item into Data, starts collapsed, and is attached to
		/// its parent before its children are added.
		/// </summary>
		protected VirtualListItem AddVI(VirtualListItem parent, Index i)
		{
			VirtualListItem vi = new VirtualListItem();
			vi.Data = i.Item;
			vi.Expanded = false;
			vi.Type = 0;

			//Add to incoming parent
			if(parent != null)
			{
				parent.Add(vi);
				// SetDepth runs only after the node has a parent; the root has none, so
				// BuildVirtualListItems calls it there.
				vi.SetDepth();
			}

			foreach(Index childIndex in i.Children)
			{
				this.AddVI(vi, childIndex);
			}

			return vi;
		}
		#endregion

		#region Data Access
		/// <summary>
		/// Load the items from the database
		/// </summary>
		/// <returns>Item Collection</returns>
		private MutatieFileCollection LoadItems()
		{
			Document xmldoc = new Document();
			try
			{
				// If the stored XML cannot be parsed, an empty mutatiefiles root is used instead,
				// which yields an empty list.
				xmldoc.LoadXml(this.Mutatie.MutatieFiles.OuterXml);
			}
			catch(System.Xml.XmlException)
			{
				xmldoc = new Document("<mutatiefiles/>");
			}

			MutatieFileCollection mfc = new MutatieFileCollection();
			mfc.FromXml(xmldoc.Root);

			// Give it a unique ID
			int id = 1;
			foreach(MutatieFile mf in mfc)
				mf.ID = id++;

			return mfc;
		}

		/// <summary>
		/// Save the items in the database
		/// </summary>
		/// <param name="mfc">ItemCollection to save</param>
		private void SaveItems(MutatieFileCollection mfc)
		{
			// The whole XML is replaced, not merged, before the Mutatie is updated.
			this.Mutatie.MutatieFiles = new Document(mfc.ToXml());
			Renterel.App.Current.Administratie.Mutatie.Update(this.Mutatie, false);
		}
		#endregion

		#region Open File
		private void dataGrid1_MouseDoubleClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			if(this.dataGrid1.SelectedItems.Count > 0)
			{
				MutatieFileCollection mfc = this.LoadItems();
				IntCollection listIDs = new IntCollection();

				foreach(VirtualListItem vi in this.dataGrid1.SelectedItems)
				{
					if(vi.Data is int)
						listIDs.Add((int)vi.Data);
					else
						listIDs.Add(((BaseEntity)vi.Data).ID);
				}
				if(listIDs.Count > 0)
				{
					MutatieFile mf = mfc.Find(listIDs[0]);
					if(mf != null)
						this.OpenFile(mf);
				}
			}
		}

		private void OpenFile(MutatieFile mf)
		{
			string s = "";
			if(mf.Source.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				s = mf.Source.Replace("file://", "");
			else
			{
				// A copy stored in a database is opened from a temporary file.
				s = Path.Combine(Path.GetTempPath(), mf.Name);
				// Other sources are copied to the temp folder under the entry's Name; if the copy
				// fails, nothing is opened.
				if(!App.Current.Administratie.CopyFile(mf.Source, "file://"+s))
					return;
			}
			// Starting a file path lets the shell open it with its associated program.
			System.Diagnostics.Process.Start(s);
		}
		#endregion

		#region Declarations
		private System.Windows.Forms.Button cmdClose;
		private System.Windows.Forms.Button cmdAdd;
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region VS .Net Generated Source
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMutFiles));
			this.dataGrid1 = new Renterel.Controls.DataGrid();
			this.cmdClose = new System.Windows.Forms.Button();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right;
			this.dataGrid1.Cursor = System.Windows.Forms.Cursors.Default;
			this.dataGrid1.FullRowSelect = true;
			this.dataGrid1.ListMode = HierarchicalGridMode.Auto;
			this.dataGrid1.Location = new System.Drawing.Point(12, 12);
			this.dataGrid1.MultiSelect = false;
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.OwnerDraw = true;
			this.dataGrid1.Size = new System.Drawing.Size(528, 211);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.UseCompatibleStateImageBehavior = false;
			this.dataGrid1.View = System.Windows.Forms.View.Details;
			this.dataGrid1.VirtualMode = true;
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdClose.Location = new System.Drawing.Point(465, 231);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(75, 23);
			this.cmdClose.TabIndex = 1;
			this.cmdClose.Text = "Sluiten";
			this.cmdClose.UseVisualStyleBackColor = true;
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// cmdAdd
			// 
			this.cmdAdd.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdAdd.Location = new System.Drawing.Point(384, 231);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new System.Drawing.Size(75, 23);
			this.cmdAdd.TabIndex = 2;
			this.cmdAdd.Text = "Toevoegen";
			this.cmdAdd.UseVisualStyleBackColor = true;
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			// 
			// frmMutFiles
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = cmdClose;
			this.ClientSize = new System.Drawing.Size(552, 266);
			this.Controls.Add(this.cmdAdd);
			this.Controls.Add(this.cmdClose);
			this.Controls.Add(this.dataGrid1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmMutFiles";
			this.Text = "Mutatie bestanden";
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmdAdd_Click(object sender, EventArgs e)
		{
			AddFile();
		}

		private void AddFile()
		{
			MutatieFile mf = new MutatieFile();
			// A null Source marks that nothing was chosen; only a successful choice sets it.
			mf.Source = null;

			dlgFileTargetChoice dlg = new dlgFileTargetChoice();

			if(dlg.ShowDialog(this) == DialogResult.OK)
			{
				// File Via Explorer
				if(dlg.rbFile.Checked == true)
				{
					OpenFileDialog openDialog = new OpenFileDialog();
					openDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

					if(openDialog.ShowDialog(this) == DialogResult.OK)
					{
						FileInfo fi = new FileInfo(openDialog.FileName);

						mf.Name = fi.Name;
						// A local file is linked by its path only; it is not copied anywhere.
						mf.Source = "file://"+fi.FullName;
					}
					openDialog.Dispose();
				}

				else if(dlg.rbMaster.Checked == true || dlg.rbAdmin.Checked == true)
				{
					string sourceTarget = "";
					if(dlg.rbAdmin.Checked == true)
					{
						// For the admin and master stores, the file is copied in under its file
						// name, and the link is recorded only if CopyFile returns true.
						sourceTarget = "DB.admin://";
					}
					else if(dlg.rbMaster.Checked == true)
					{
						sourceTarget = "DB.master://";
					}

					if(sourceTarget.Length > 0)
					{
						OpenFileDialog openDialog = new OpenFileDialog();
						openDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

						if(openDialog.ShowDialog(this) == DialogResult.OK)
						{
							FileInfo fi = new FileInfo(openDialog.FileName);
							if(App.Current.Administratie.CopyFile("file://"+fi.FullName, sourceTarget+fi.Name) == true)
							{
								mf.Name = fi.Name;
								mf.Source = sourceTarget+fi.Name;
							}
						}
						openDialog.Dispose();
					}
				}

				// Cancelling a dialog or a failed copy leaves the stored XML untouched.
				if(mf.Source != null)
				{
					MutatieFileCollection mfc = this.LoadItems();
					mfc.Add(mf);
					SaveItems(mfc);
				}

				// The grid is rebuilt after an OK from the choice dialog, even if nothing was
				// added.
				dataGrid1.Clear();
				this.dataGrid1.ClearCache();
				this.dataGrid1.SetData(this.BuildVirtualListItems());
			}
			// The choice dialog is disposed whether or not it returned OK.
			dlg.Dispose();
		}
	}
}
