namespace Renterel.Forms.Management.Filesystem
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using Renterel.Controls;
	using System.Windows.Forms;
	
	using MelriNor.Data;

	public class frmRepoManager : RenterelForm
	{
		private System.ComponentModel.IContainer components;
		private Renterel.Controls.HierarchicalGrid repoGrid;
		private System.Windows.Forms.Button cmdClose;
		protected string  DbPrefix = "";
		protected string  MiscPrefix = "";
		protected MelriNor.Xml.Document template = new MelriNor.Xml.Document();
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		
		public  frmRepoManager()
		{
			template = App.Current.LoadSystemFormsXml();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			repoGrid.ShowIcons=true;
			// The keys "dir" and "file" must match the ImageKey values that
			// repoGrid_RetrieveVirtualRow assigns, or rows render without icons.
			repoGrid.Icons.Images.Add("dir",Renterel.Properties.Resources.folder);
			repoGrid.Icons.Images.Add("file",Renterel.Properties.Resources.page);
			
			repoGrid.ColumnWidthChanged+=new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
			repoGrid.SetColumnWidths(ColumnWidths);
			
			
			HierarchicalGrid.ColumnDefinition cd;
			ColumnHeaderEx c;
			
			cd = new HierarchicalGrid.ColumnDefinition();
			
			c = new ColumnHeaderEx();
			c.Text="Naam";
			c.Width=200;
			cd.Columns.Add(c);
			
			c = new ColumnHeaderEx();
			c.Text="Grootte (KB)";
			c.Width=75;
			c.TextAlign=HorizontalAlignment.Right;
			cd.Columns.Add(c);

			c = new ColumnHeaderEx();
			c.Text="Datum";
			c.Width=75;
			c.TextAlign=HorizontalAlignment.Right;
			cd.Columns.Add(c);

			// The three-column layout is registered for level 0. RetrieveVirtualRow checks
			// Columns.Count before each write, so a row with fewer columns is still filled as far
			// as it goes.
			repoGrid.AddColumnHeaderCollection(0,cd);
			

			repoGrid.RetrieveVirtualRow+=new HierarchicalGrid.RetrieveVirtualRowHandler(this.repoGrid_RetrieveVirtualRow);
			repoGrid.MouseClick+=new HierarchicalGrid.MouseClickHandler(this.repoGrid_MouseClick);
			repoGrid.RightClickSetsSelection=false;
			
			// The online status is checked once, at construction. The "Mijn toegangscodes" button
			// stays disabled for the form's lifetime if the repository is not online then.
			if(App.Current.Administratie.RepoOnline()!=CommonTypes.RepoStatus.Online)
			{
				this.toolStripButton1.Enabled=false;
			}
		}
		
		public override void Init()
		{
			Cursor cur;

			// SetCursor returns the previous cursor, which is restored after the tree has loaded.
			cur = App.Current.SetCursor(Cursors.WaitCursor);
			RefreshRepoTree("");
			App.Current.SetCursor(cur);
		}
		
		private void RefreshRepoTree(string highlightPath)
		{
			// Each refresh discards every item and fetches a fresh tree from the administration,
			// so edits made elsewhere show up after any change made here.
			repoGrid.Clear();
			
			Renterel.Controls.VirtualListItem vi = AddRepoVI();
			vi.SetDepth();
			vi.Expanded=true;
			
			repoGrid.SetData(vi); //passes rootnode for items searching... Not an rootelement!! never delete or update!!
			repoGrid.ExpandAll(vi);
			repoGrid.Invalidate(true);
		}
		
		private Renterel.Controls.VirtualListItem AddRepoVI()
		{
			
			bool getFiles=true;
			MelriNor.Xml.Document doc;
			
			Renterel.Controls.VirtualListItem vi;
			
			// Passing true asks for files as well as directories, so file nodes appear as leaves
			// under their directories.
			doc = App.Current.Administratie.GetFileSystemTree("repo.files://",getFiles);
			vi = AddRepoVI(null,doc.Root);
			return vi;
		}
		
		/// <summary>
		/// Builds the items depth-first. Each item is attached to its parent and given its depth
		/// before its own children are added, so siblings keep the XML document order. A null node
		/// yields a single item with null Data and no children.
		/// </summary>
		private Renterel.Controls.VirtualListItem AddRepoVI(Renterel.Controls.VirtualListItem parent, MelriNor.Xml.Node n)
		{
			Renterel.Controls.VirtualListItem vi = new Renterel.Controls.VirtualListItem();
			if(parent!=null)
			{
				parent.Add(vi);
				vi.SetDepth();
			}
			vi.Data=n;
			if(n!=null)
			{
				foreach(MelriNor.Xml.Node node in n.SelectNodes("*"))
				{
					AddRepoVI(vi,node);
				}
			}

			return vi;
		}
		
		/// <summary>
		/// For a directory, the name column shows only its dispname attribute. For a file it shows
		/// dispname, falling back to the name attribute. Size and date are shown as stored text.
		/// </summary>
		protected void repoGrid_RetrieveVirtualRow(object sender, Renterel.Controls.VirtualItemRowEventArgs e)
		{
			if(e.Row.Item!=null && e.Row.Item.Data!=null && e.Row.Columns!=null)
			{
				MelriNor.Xml.Node n = (MelriNor.Xml.Node)e.Row.Item.Data;
				if(n!=null)
				{
					if(e.Row.Columns.Count>0)
					{
						if(n.Name=="dir")
						{
							e.Row.Columns[0].Value=n.GetAttribute("dispname");
							e.Row.Item.ImageKey="dir";
						}
						else
						{
							e.Row.Columns[0].Value=n.GetText("@dispname",n.GetAttribute("name"));
							e.Row.Item.ImageKey="file";
						}
					}

					if(e.Row.Columns.Count>1)
					{
						e.Row.Columns[1].Value=n.GetText("@size");
					}

					if(e.Row.Columns.Count>2)
					{
						e.Row.Columns[2].Value=n.GetText("@date");
					}
				}
			}
		}

		
		
		private void repoGrid_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			if(e.Item!=null)
			{
				MelriNor.Xml.Node n=null;
				if(e.Item.Data!=null && e.Item.Data is MelriNor.Xml.Node)
				{
					n = (MelriNor.Xml.Node)e.Item.Data;
				}

				// Only the right button does anything. The clicked row stays highlighted while the
				// context menu is open, and the highlight is cleared once Show returns.
				if(e.MouseEventArgs.Button==MouseButtons.Right)
				{
					repoGrid.ClearHighlights();
					e.Item.Highlight=true;
					repoGrid.Invalidate();
					ContextMenu m = new ContextMenu();
					
					if(n!=null)
					{
						// Both menu entries need the same condition: the node is a directory owned
						// by the current RenterelID.
						if(n.Name=="dir"
							&& n.GetAttribute("arproid")==App.Current.Administratie.RenterelID)
						{
							MenuItem mi = new MenuItem();
							mi.Tag=n;
							mi.Text="Toegangsrechten toevoegen...";
							mi.Click+=new EventHandler(HandleRepoSetPermission);
							m.MenuItems.Add(mi);
						}

						if(n.Name=="dir"
							&& n.GetAttribute("arproid")==App.Current.Administratie.RenterelID)
						{
							MenuItem mi = new MenuItem();
							mi.Tag=n;
							mi.Text="Toegangsrechten verwijderen...";
							mi.Click+=new EventHandler(HandleRepoRemovePermission);
							m.MenuItems.Add(mi);
						}
					}
					
					m.Show(repoGrid,e.MouseEventArgs.Location);
					repoGrid.ClearHighlights();
					repoGrid.Invalidate();
				}
			}	
		}

		private void HandleRepoSetPermission(object sender, EventArgs e)
		{
			MelriNor.Xml.Node data;
			data = (MelriNor.Xml.Node)((MenuItem)sender).Tag;
			
			string path = "";
			
			// Passing false makes the selected directory's own name the last path segment.
			string dir = MaakRepoPath(data,false);
			
			path = "repo.files://" + dir;
			
			dlgSetAccess win = new dlgSetAccess();
			win.Accounts=App.Current.Administratie.GetAccountsXml();
			win.MijnVolgNr=App.Current.Administratie.RenterelID;
			win.Init();
			if(win.ShowDialog(this)==DialogResult.OK)
			{
				// The tree is rebuilt only when SetFolderAccess reports success. Otherwise the
				// grid is left unchanged.
				if(App.Current.Administratie.SetFolderAccess(path,win.AccountVolgNr,win.Pin,win.Access))
				{
					RefreshRepoTree("");
				}
			}
			win.Dispose();
		}

		private void HandleRepoRemovePermission(object sender, EventArgs e)
		{
			MelriNor.Xml.Node data;
			data = (MelriNor.Xml.Node)((MenuItem)sender).Tag;
			
			string path = "";
			
			string dir = MaakRepoPath(data,false);
			
			path = "repo.files://" + dir;
			
			dlgRemoveAccess win = new dlgRemoveAccess();
			win.Accounts=App.Current.Administratie.GetAccountsXml();
			// The existing pins for this path are loaded so the dialog can offer them for removal.
			win.Pins=App.Current.Administratie.GetPins(path);
			win.MijnVolgNr=App.Current.Administratie.RenterelID;
			win.Init();
			if(win.ShowDialog(this)==DialogResult.OK)
			{
				if(App.Current.Administratie.RemoveFolderAccess(path,win.AccountsToRemove))
				{
					RefreshRepoTree("");
				}
			}
			win.Dispose();
		}

		/// <summary>
		/// Builds the path by prepending the name of each "dir" ancestor that lacks a true skip
		/// attribute. For example, selecting dir "b" under dir "a" under a root dir with skip set
		/// gives "b", then AddBS("a") + "b", and the root adds nothing. When selectionIsFile is
		/// true, only ancestors contribute. Ancestors are walked only if the direct parent is a
		/// dir.
		/// </summary>
		private string MaakRepoPath(MelriNor.Xml.Node data, bool selectionIsFile)
		{
			string path = "";
			MelriNor.Xml.Node n = data.ParentNode;
			if(!selectionIsFile)
			{
				if(data.Name=="dir")
				{
					path = data.GetAttribute("name");
				}
			}
			if(n.Name=="dir")
			{
				while(n!=null)
				{
					if(n.Name=="dir"
						&& !n.GetAttributeBool("skip"))
					{
						if(path.Length==0)
						{
							path = n.GetAttribute("name");
						}
						else
						{
							path=MelriNor.Misc.AddBS(n.GetAttribute("name")) + path;
						}
					}
					n=n.ParentNode;
				}
			}
			
			return path;
		}
		
		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void toolStripButton1_Click(object sender, System.EventArgs e)
		{
			// The pin dialog is modal, and its result is not used. It is disposed explicitly
			// because ShowDialog does not dispose the form.
			dlgPins dlgpins = new dlgPins();
			dlgpins.Init();
			dlgpins.ShowDialog(this);
			dlgpins.Dispose();
		}
		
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRepoManager));
			this.repoGrid = new Renterel.Controls.HierarchicalGrid();
			this.cmdClose = new System.Windows.Forms.Button();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// repoGrid
			// 
			this.repoGrid.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.repoGrid.Cursor = System.Windows.Forms.Cursors.Default;
			this.repoGrid.FullRowSelect = true;
			this.repoGrid.ListMode = Renterel.Controls.HierarchicalGridMode.Auto;
			this.repoGrid.Location = new System.Drawing.Point(12, 28);
			this.repoGrid.MultiSelect = false;
			this.repoGrid.Name = "repoGrid";
			this.repoGrid.OwnerDraw = true;
			this.repoGrid.Size = new System.Drawing.Size(372, 372);
			this.repoGrid.TabIndex = 0;
			this.repoGrid.UseCompatibleStateImageBehavior = false;
			this.repoGrid.View = System.Windows.Forms.View.Details;
			this.repoGrid.VirtualMode = true;
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdClose.Location = new System.Drawing.Point(309, 407);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(75, 23);
			this.cmdClose.TabIndex = 1;
			this.cmdClose.Text = "Sluiten";
			this.cmdClose.UseVisualStyleBackColor = true;
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripSeparator2});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(396, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(118, 22);
			this.toolStripButton1.Text = "Mijn toegangscodes";
			this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// frmRepoManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdClose;
			this.ClientSize = new System.Drawing.Size(396, 442);
			this.Controls.Add(this.repoGrid);
			this.Controls.Add(this.cmdClose);
			this.Controls.Add(this.toolStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmRepoManager";
			this.ShowInTaskbar = false;
			this.Text = "Repository toegang beheer";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
	}
}
