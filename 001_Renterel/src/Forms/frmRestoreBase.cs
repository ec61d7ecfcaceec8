/*
 * Base for restore screens. Subclasses supply loading, the search filter and undeleting one row,
 * and the base builds the layout and the query. Init sets up the grid and runs a first search with
 * the empty filter. Zoeken, or Enter through the accept button, reruns the search. Herstellen
 * undeletes each selected row with a positive ID and then reloads the list, so restored rows
 * disappear from it. On close, the window's key is removed from the main form's FormManager.
 */
using System;
using System.Windows.Forms;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using Renterel.Controls;

namespace Renterel.Forms
{
    /// <summary>
    /// Lists the soft-deleted rows (deleted = 1) of one table and undeletes the chosen rows. The
    /// columns come from Forms.xml form "restore", grid named after the table.
    /// </summary>
    public abstract class frmRestoreBase : RenterelForm
    {
        protected Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        protected TextBox txtFilter = new TextBox();
        private string gridName;
        private FormKeys formKey;

        protected frmRestoreBase(string name, string title, string grid, FormKeys key)
        {
            Name = name;
            Text = title;
            gridName = grid;
            formKey = key;
            ClientSize = new System.Drawing.Size(560, 400);

            dataGrid1.Dock = DockStyle.Fill;
            // Multi-select lets several rows be restored in one action.
            dataGrid1.MultiSelect = true;

            Button cmdZoek = new Button { Text = "Zoeken" };
            cmdZoek.Click += (s, e) => LoadDeleted();
            txtFilter.Width = 200;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            top.Controls.AddRange(new Control[] { new Label { Text = "Zoeken naar", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, txtFilter, cmdZoek });

            Button cmdRestore = new Button { Text = "Herstellen" };
            cmdRestore.Click += cmdRestore_Click;
            Button cmdClose = new Button { Text = "Sluiten", DialogResult = DialogResult.Cancel };
            cmdClose.Click += (s, e) => Close();
            FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            bottom.Controls.AddRange(new Control[] { cmdClose, cmdRestore });

            // The Fill grid is added first so it is docked last and takes whatever space the top
            // and bottom panels leave.
            Controls.Add(dataGrid1);
            Controls.Add(top);
            Controls.Add(bottom);
            AcceptButton = cmdZoek;
            CancelButton = cmdClose;
            FormClosed += (s, e) => App.Current.MainForm.FormManager.Remove(new FormKey(formKey));

            if (!DesignMode)
            {
                // Saved window state keyed by Name is applied only at run time, not in the
                // designer.
                LoadState(Name);
                ApplyFormState();
            }
        }

        /// <summary>The table's rows that match the query.</summary>
        protected abstract BaseEntityCollection LoadData(Query q);

        /// <summary>The BL's filter on the search text (empty text gives an empty filter).</summary>
        protected abstract ClauseCollection CreateFilter(string text);

        protected abstract void Undelete(int id);

        public override void Init()
        {
            dataGrid1.Init(GetGridDef("restore", gridName));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            LoadDeleted();
        }

        protected void LoadDeleted()
        {
            Query q = new Query();
            // The deleted = 1 clause is always present. The search-text filter is added next to it
            // as a nested clause collection, which is empty when the text is empty.
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 1, ClauseMatchType.Equals));
            q.Clauses.InnerClauses.Add(CreateFilter(txtFilter.Text.Trim()));
            dataGrid1.SetData(LoadData(q));
        }

        private void cmdRestore_Click(object sender, EventArgs e)
        {
            // With nothing selected, only a hint is shown and no rows change.
            if (dataGrid1.SelectedItems.Count == 0)
            {
                App.Current.ShowMessage("Kies de regels die hersteld moeten worden", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                return;
            }

            // The cursor is restored after the try/catch. An exception from Undelete ends the
            // loop, so rows handled before it stay restored and the rest do not.
            var cursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                foreach (VirtualListItem item in dataGrid1.SelectedItems)
                {
                    // Rows with an ID of zero or less are skipped.
                    if (item.ID > 0)
                        Undelete(item.ID);
                }
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
            App.Current.SetCursor(cursor);
            // The reload runs even after an error, so the grid always shows the rows that are
            // still deleted.
            LoadDeleted();
        }
    }
}
