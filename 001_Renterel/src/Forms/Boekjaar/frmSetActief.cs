/*
 * Shows the booking years (Boekjaar) in a hierarchical virtual grid and lets the user make the
 * selected one active, add a new one, or edit or delete one through a right-click menu. Init must
 * run after construction: it sets up the grid, fills it through BuildVirtualListItems and AddVI,
 * and subscribes to BoekjaarChanged so that every such event rebuilds the whole tree. OK, Enter or
 * a double-click goes through SetActief, which sets DialogResult to OK only for a selected row
 * whose ID is positive. FormClosed removes the subscription and unregisters the form from the
 * FormManager.
 */
namespace Renterel.Forms.Boekjaar
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using CommonTypes.Data;
	using CommonTypes.Entities;
	using Renterel.Controls;
	using MelriNor.Data;

	public class frmSetActief : RenterelForm
	{
        private System.ComponentModel.IContainer components;
        private Renterel.Controls.DataGrid dataGrid1;
        private System.Windows.Forms.Button cmdNew;
        private System.Windows.Forms.Button cmdOk;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Panel panel1;

	    public frmSetActief()
            : base()
		{
			InitializeComponent();
            // Cancel is the default result, so closing the dialog any way other than a successful
            // SetActief reports Cancel to the caller.
            DialogResult = DialogResult.Cancel;
		}

		public override void Init()
		{
            dataGrid1.Init(GetGridDef("boekjaar", "default"));
            dataGrid1.SetData(BuildVirtualListItems());
            dataGrid1.ClearHighlights();
            // The grid events are wired here rather than in InitializeComponent, so they exist
            // only once Init has run.
            dataGrid1.MouseClick += new HierarchicalGrid.MouseClickHandler(dataGrid1_MouseClick);
            dataGrid1.MouseDoubleClick += new HierarchicalGrid.MouseDoubleClickHandler(dataGrid1_MouseDoubleClick);

            if (!DesignMode)
            {
                dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            }

            dataGrid1.SetColumnWidths(ColumnWidths);

		    // This subscription is removed in frmSetActief_FormClosed, and only when Administratie
		    // is not null at that point.
		    App.Current.Administratie.Boekjaar.BoekjaarChanged += Boekjaar_BoekjaarChanged;
        }

        private delegate void DBChangedHandler(CommonTypes.Data.Action action, CommonTypes.Entities.BoekjaarCollection items);
        /// <summary>
        /// The event can arrive on another thread, so the call is marshalled to the UI thread
        /// through DBChangedHandler and re-enters this method there. The disposed checks stop a
        /// late event from touching a closed form. The action and items arguments are ignored
        /// because the full list is reloaded. Errors are logged, not rethrown.
        /// </summary>
        protected void Boekjaar_BoekjaarChanged(CommonTypes.Data.Action action, BoekjaarCollection items)
        {
            if (InvokeRequired)
            {
                Invoke(new DBChangedHandler(Boekjaar_BoekjaarChanged), new object[] { action, items });
            }
            else if (!IsDisposed && !dataGrid1.IsDisposed)
            {
                try
                {

                  // The cache is cleared before the new tree is set, and Invalidate(true) repaints
                  // the grid together with its child controls.
                  dataGrid1.ClearCache();
                    dataGrid1.SetData(BuildVirtualListItems());
                    dataGrid1.Invalidate(true);
                }
                catch (Exception ex)
                {
                    App.Current.WriteErrorLog(ex);
                }
            }
        }

        protected VirtualListItem BuildVirtualListItems()
        {
            // BuildIndex turns the flat list into a tree of Index nodes. The root gets its depth
            // here because AddVI only calls SetDepth on children.
            var items = App.Current.Administratie.Boekjaar.LoadAll();
            Index i = items.BuildIndex();
            var root = AddVI(null, i);
            root.SetDepth();
            root.Expanded = true;
            return root;
        }

        private void dataGrid1_MouseDoubleClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            cmdOk_Click(sender, e);
        }

	    /// <summary>
	    /// Recursively copies an Index tree into VirtualListItems, depth first, in the order of
	    /// i.Children. Each item holds a Clone of the Boekjaar. A node without an Item, such as the
	    /// root, gets null Data.
	    /// </summary>
	    protected VirtualListItem AddVI(VirtualListItem parent, Index i)
        {
            VirtualListItem itm = new VirtualListItem();
            itm.Data = (i.Item == null) ? i.Item : ((Boekjaar)i.Item).Clone();
            itm.Expanded = false;
            itm.Type = 0;
            if (parent != null)
            {
                parent.Add(itm);
                itm.SetDepth();
            }

            foreach (Index c in i.Children)
            {
                AddVI(itm, c);
            }

            return itm;
        }

		/// <summary>
		/// The new-year dialog is modal. Only on OK is the active year reselected, and the dialog
		/// is disposed in both cases.
		/// </summary>
		private void cmdNew_Click(object sender, EventArgs e)
		{
	        frmBoekjaar frm = new frmBoekjaar();
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                SetSelection();
            }
            frm.Dispose();
		}

        private void cmdOk_Click(object sender, System.EventArgs e)
        {
            SetActief();
        }

        /// <summary>
        /// GetSelectedIndex returns -1 when nothing is selected, which shows the "Kies een
        /// boekjaar" message. A selected row with null Data or an ID of 0 or less does nothing, and
        /// the dialog stays open. On success the cursor is restored before Close, and the final
        /// restore runs as well.
        /// </summary>
        private void SetActief()
        {
            var cursor = App.Current.SetCursor(Cursors.WaitCursor);

            int idx = dataGrid1.GetSelectedIndex();
            if (idx >= 0)
            {
                int boekjaarId = 0;
                Boekjaar boekjaar = (Boekjaar)dataGrid1.Find(idx).Data;
                if (boekjaar != null)
                {
                    boekjaarId = boekjaar.ID;
                }

                if (boekjaarId > 0)
                {
                    App.Current.Administratie.Boekjaar.SetActiefBoekjaar(boekjaar);

                    DialogResult = DialogResult.OK;
                    App.Current.SetCursor(cursor);
                    this.Close();
                }
            }
            else
            {
                App.Current.ShowMessage("Kies een boekjaar", "Boekjaar", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
            }

            App.Current.SetCursor(cursor);
        }

	    /// <summary>
	    /// The menu appears only for a right-click on an actual row. "Verwijderen" is offered only
	    /// when the year's Lock is false, and the cast expects Data to be a Boekjaar.
	    /// </summary>
	    private void dataGrid1_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			if (e.MouseEventArgs.Button == MouseButtons.Right && e.Item != null)
			{
				System.Windows.Forms.ContextMenu menu = new ContextMenu();
				menu.MenuItems.Add(new MenuItem("Bewerken", new EventHandler(HandleEditClick)));

		        if (!((Boekjaar)e.Item.Data).Lock)
		            menu.MenuItems.Add(new MenuItem("Verwijderen", new EventHandler(HandleDeleteClick)));

		        menu.Show((Control)dataGrid1, e.MouseEventArgs.Location);
			}
		}

		private void HandleEditClick(object sender, EventArgs e)
		{
	        if (dataGrid1.SelectedItems.Count != 1) // meer dan 1 item geselecteerd-> actie gaat niet door
                return;

	        IntCollection ids = new IntCollection();
            foreach (VirtualListItem item in dataGrid1.SelectedItems)
            {
                // Data may be a boxed int ID or an entity, and both are reduced to an ID.
                if (item.Data is int) ids.Add((int)item.Data);
                else ids.Add(((BaseEntity)item.Data).ID);
            }

            int id = ids[0];
            // The entity is fetched fresh from the store by ID rather than using the clone held in
            // the grid. If it is no longer found, nothing happens.
            Boekjaar boekjaar = App.Current.Administratie.Boekjaar.Select(id);

            if (boekjaar != null)
            {
                // object kan daadwerkelijk worden gewijzigd
                frmBoekjaarEdit frm = new frmBoekjaarEdit();
                frm.Init(boekjaar);
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    // Each text box is parsed into its field by name, and Update persists the year
                    // only after the edit dialog returns OK.
                    App.Current.Administratie.Boekjaar.FromDisplayString(boekjaar, "description", frm.txtDesc.Text);
                    App.Current.Administratie.Boekjaar.FromDisplayString(boekjaar, "startdatum", frm.txtStartDate.Text);
                    App.Current.Administratie.Boekjaar.FromDisplayString(boekjaar, "einddatum", frm.txtEndDate.Text);
                    boekjaar.Lock = frm.chkLock.Checked;
                    App.Current.Administratie.Boekjaar.Update(boekjaar);
                }
                frm.Dispose();
            }
		}

	    /// <summary>
	    /// A year with no mutations is deleted after one confirmation. A year that is InUse needs a
	    /// second confirmation, because its mutations are removed with it.
	    /// </summary>
	    private void Delete(int id)
		{
            var jaar = App.Current.Administratie.Boekjaar.Select(id);
            if (jaar != null && App.Current.ShowMessage(string.Format("Weet u zeker dat u boekjaar {0} wilt verwijderen?", jaar.Jaar), "Boekjaar verwijderen", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, this) == DialogResult.Yes)
		    {
                if (App.Current.Administratie.Boekjaar.InUse(id))
		        {
                    if (App.Current.ShowMessage(string.Format("Boekjaar {0} en alle mutaties die daarin gemaakt zijn worden verwijderd, weet u het zeker? Deze actie kan niet ongedaan worden gemaakt!", jaar.Jaar), "Boekjaar verwijderen", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, this) == DialogResult.Yes)
                    {
                        App.Current.Administratie.Boekjaar.VerwijderBJEnMutaties(id);
                    }
		        }
		        else
		        {
                    App.Current.Administratie.Boekjaar.VerwijderBJEnMutaties(id);
                }
            }
		}

        /// <summary>
        /// Undoes the BoekjaarChanged subscription from Init and frees the BoekjaarLijst slot in
        /// the FormManager.
        /// </summary>
        private void frmSetActief_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                App.Current.Administratie.Boekjaar.BoekjaarChanged -= Boekjaar_BoekjaarChanged;
            }

            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.BoekjaarLijst));
        }

        /// <summary>
        /// Preselects the active year. If the grid then holds exactly one item, that item is
        /// expanded and selected instead, which overrides the preselection.
        /// </summary>
        protected void SetSelection()
        {
            if (App.Current.Administratie != null)
            {
                if (App.Current.Administratie.Boekjaar.ActiefBoekjaar != null)
                {
                    SetPreselection(App.Current.Administratie.Boekjaar.ActiefBoekjaar.ID);
                }
            }

            if (dataGrid1.ItemCount == 1)
            {
                foreach (VirtualListItem item in dataGrid1.ListItems)
                {
                    dataGrid1.Expand(item);
                    dataGrid1.SetSelectedIndex(item.ListIndex);
                    dataGrid1.EnsureVisible(item.ListIndex);
                }
            }
        }

        /// <summary>
        /// Linear search over the grid rows. The first row with a matching ID is expanded, selected
        /// and scrolled into view. If no row matches, the selection is left unchanged.
        /// </summary>
        private void SetPreselection(int boekjaarId)
        {
            foreach (VirtualListItem itm in dataGrid1.ListItems)
            {
                Boekjaar b = itm.Data as Boekjaar;
                if (b != null && b.ID == boekjaarId)
                {
                    dataGrid1.Expand(itm);
                    dataGrid1.SetSelectedIndex(itm.ListIndex);
                    dataGrid1.EnsureVisible(itm.ListIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Column widths are applied again once the form is visible. Focus goes to OK, so Enter
        /// (the AcceptButton) confirms the preselected year.
        /// </summary>
        private void frmSetActief_Shown(object sender, System.EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (App.Current.Administratie.Boekjaar.ActiefBoekjaar != null)
                {
                    SetPreselection(App.Current.Administratie.Boekjaar.ActiefBoekjaar.ID);
                }
            }

            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.Refresh();
            cmdOk.Focus();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();	
        }

	    private void HandleDeleteClick(object sender, EventArgs e)
        {
            // Same single-selection rule and ID extraction as HandleEditClick.
            if (dataGrid1.SelectedItems.Count != 1) // meer dan 1 item geselecteerd-> actie gaat niet door
                return;

            IntCollection ids = new IntCollection();
            foreach (VirtualListItem item in dataGrid1.SelectedItems)
            {
                if (item.Data is int) ids.Add((int)item.Data);
                else ids.Add(((BaseEntity)item.Data).ID);
            }

            int id = ids[0];
            Delete(id);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid runs in VirtualMode with MultiSelect off. cmdCancel is both the CancelButton
        /// and has a DialogResult of Cancel, so Escape closes the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSetActief));
            this.dataGrid1 = new Renterel.Controls.DataGrid();
            this.cmdNew = new System.Windows.Forms.Button();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGrid1
            // 
            this.dataGrid1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dataGrid1.Cursor = System.Windows.Forms.Cursors.Default;
            this.dataGrid1.FullRowSelect = true;
            this.dataGrid1.ListMode = HierarchicalGridMode.Auto;
            this.dataGrid1.Location = new System.Drawing.Point(0, 0);
            this.dataGrid1.MultiSelect = false;
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.OwnerDraw = true;
            this.dataGrid1.Size = new System.Drawing.Size(508, 206);
            this.dataGrid1.TabIndex = 0;
            this.dataGrid1.UseCompatibleStateImageBehavior = false;
            this.dataGrid1.View = System.Windows.Forms.View.Details;
            this.dataGrid1.VirtualMode = true;
            // 
            // cmdNew
            // 
            this.cmdNew.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cmdNew.Location = new System.Drawing.Point(268, 212);
            this.cmdNew.Name = "cmdNew";
            this.cmdNew.Size = new System.Drawing.Size(75, 23);
            this.cmdNew.TabIndex = 1;
            this.cmdNew.Text = "Nieuw";
            this.cmdNew.UseVisualStyleBackColor = true;
            this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cmdOk.Location = new System.Drawing.Point(430, 212);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 3;
            this.cmdOk.Text = "OK";
            this.cmdOk.UseVisualStyleBackColor = true;
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(349, 212);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Annuleren";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.dataGrid1);
            this.panel1.Controls.Add(this.cmdCancel);
            this.panel1.Controls.Add(this.cmdOk);
            this.panel1.Controls.Add(this.cmdNew);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(508, 238);
            this.panel1.TabIndex = 4;
            // 
            // frmSetActief
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(532, 262);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSetActief";
            this.Text = "Kies boekjaar";
            this.Shown += new System.EventHandler(this.frmSetActief_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmSetActief_FormClosed);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
