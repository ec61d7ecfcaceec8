/*
 * Manages the telebankieren rules. LoadGrid reads every rule, keeps those whose FindText matches
 * the search text, and shows them. It runs on Init, on every keystroke and on every
 * CriteriaChanged event. Rank swaps, deletes and edits made in the editor therefore show up
 * through that event instead of a direct reload here. The editor is opened through
 * FormManager.ShowOnce, and the virtual columns read fields from each rule's Criteria and Values
 * documents.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using CommonTypes.Data;
using CommonTypes.Entities;

namespace Renterel.Forms.Telebankieren
{
    /// <summary>
    /// The rules that recognise imported bank lines, in rank order: the first rule that fits a
    /// line books it. Nieuw and Bewerken open frmCriteriaEdit (TBCriteriaEdit, with the rule id as
    /// SubKey for a stored rule); Omhoog and Omlaag change the rank.
    /// </summary>
    public class frmCriteria : RenterelForm
    {
        private Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        private TextBox txtZoek = new TextBox { Width = 200 };

        public frmCriteria()
        {
            Name = "frmCriteria";
            Text = "Telebankieren regels";
            ClientSize = new System.Drawing.Size(760, 420);
            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.MultiSelect = false;

            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            top.Controls.Add(new Label { Text = "Zoeken", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            top.Controls.Add(txtZoek);
            // Each keystroke reads all rules again and filters the whole list anew.
            txtZoek.TextChanged += (s, e) => LoadGrid();

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            // With RightToLeft flow the first button added sits at the far right, so on screen the
            // order is Nieuw, Bewerken, Omhoog, Omlaag, Verwijderen, Sluiten.
            buttons.Controls.Add(Knop("Sluiten", (s, e) => Close()));
            buttons.Controls.Add(Knop("Verwijderen", cmdDelete_Click));
            buttons.Controls.Add(Knop("Omlaag", (s, e) => Verplaats(1)));
            buttons.Controls.Add(Knop("Omhoog", (s, e) => Verplaats(-1)));
            // Selected() is null unless exactly one row is selected, and then nothing happens.
            buttons.Controls.Add(Knop("Bewerken", (s, e) => { if (Selected() != null) Bewerken(Selected().ID); }));
            buttons.Controls.Add(Knop("Nieuw", (s, e) => Bewerken(0)));
            Controls.Add(dataGrid1);
            Controls.Add(top);
            Controls.Add(buttons);
            // On close the handler unsubscribes from CriteriaChanged and removes the form's key
            // from FormManager.
            FormClosed += frmCriteria_FormClosed;

            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        public override void Init()
        {
            // Init runs after the constructor. The grid is filled before the change subscription
            // is made.
            dataGrid1.Init(GetGridDef("criteria", "default"));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.RetrieveVirtualColumn += dataGrid1_RetrieveVirtualColumn;
            dataGrid1.MouseDoubleClick += (s, e) => { if (Selected() != null) Bewerken(Selected().ID); };
            LoadGrid();
            App.Current.Administratie.Criteria.CriteriaChanged += Criteria_Changed;
        }

        private void LoadGrid()
        {
            CriteriaCollection all = App.Current.Administratie.Criteria.SelectAll();
            CriteriaCollection shown = new CriteriaCollection();
            // An empty search text shows every rule in the order SelectAll returns them.
            foreach (Criteria cr in all)
                if (txtZoek.Text.Length == 0 || cr.FindText(txtZoek.Text))
                    shown.Add(cr);
            dataGrid1.ClearCache();
            dataGrid1.SetData(shown);
            dataGrid1.Invalidate(true);
        }

        /// <summary>
        /// Columns "criteria.x" and "values.x" show element x of the rule's documents.
        /// </summary>
        private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
        {
            Criteria cr = e.Row.Data as Criteria;
            string name = e.ColumnHeader.Name;
            // p is the position of the first dot, and p > 0 requires text before it. Names without
            // a dot leave the column untouched. A name starting with "criteria" reads the Criteria
            // document, and any other dotted name reads Values. For example, "values.tgr" becomes
            // Values.Root.GetText("tgr").
            int p = name.IndexOf('.');
            if (cr != null && p > 0)
                e.Column = new VirtualListItemColumn((name.StartsWith("criteria", StringComparison.Ordinal) ? cr.Criteria : cr.Values).Root.GetText(name.Substring(p + 1)), null);
        }

        private void Criteria_Changed(CommonTypes.Data.Action action, CriteriaCollection items)
        {
            // The event may come from another thread.
            if (InvokeRequired)
                Invoke(new MethodInvoker(() => Criteria_Changed(action, items)));
            else if (!IsDisposed)
                LoadGrid();
        }

        private Criteria Selected()
        {
            return dataGrid1.SelectedItems.Count == 1 ? dataGrid1.SelectedItems[0].Data as Criteria : null;
        }

        private void Bewerken(int id)
        {
            // Only a stored rule gets the id as SubKey; every new rule uses the key without a
            // SubKey.
            FormKey fk = new FormKey(FormKeys.TBCriteriaEdit);
            if (id > 0)
                fk.SubKey = id.ToString(CultureInfo.InvariantCulture);
            App.Current.MainForm.FormManager.ShowOnce(fk, () =>
            {
                frmCriteriaEdit edit = new frmCriteriaEdit();
                edit.MdiParent = App.Current.MainForm;
                if (id > 0)
                    edit.CTE = App.Current.Administratie.Criteria.Select(id);
                edit.Init();
                return edit;
            });
        }

        /// <summary>
        /// Swaps the rank of the selected rule with its neighbour in the full rank order.
        /// </summary>
        private void Verplaats(int richting)
        {
            // richting is -1 for Omhoog and +1 for Omlaag.
            Criteria cr = Selected();
            if (cr == null)
                return;
            // The position comes from the full rule list, not the filtered grid, so with a search
            // text the neighbour can be a rule that is not shown.
            CriteriaCollection all = App.Current.Administratie.Criteria.SelectAll();
            // If the rule is no longer found, IndexOf returns -1 and nothing moves. Moving past
            // either end does nothing either.
            int i = all.IndexOf(all.Find(cr.ID));
            if (i < 0 || i + richting < 0 || i + richting >= all.Count)
                return;
            // The two rules swap Rank values. For example, the selected rule at rank 40 moving up
            // past a rule at rank 30 ends at 30, and the other rule takes 40.
            Criteria other = all[i + richting];
            int rank = other.Rank;
            other.Rank = all[i].Rank;
            all[i].Rank = rank;
            CriteriaCollection both = new CriteriaCollection(all[i]);
            both.Add(other);
            try
            {
                // Both rules are written in one Update call so their ranks change together.
                App.Current.Administratie.Criteria.Update(both);
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
            // The selection is put back on the same rule by ID.
            VirtualListItem li = dataGrid1.FindID(cr.ID);
            if (li != null)
                dataGrid1.SetSelectedIndex(li.ListIndex);
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            Criteria cr = Selected();
            // No is the default button, so pressing Enter does not delete.
            if (cr != null && App.Current.ShowMessage("Regel '" + cr.Name + "' verwijderen?", Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) == DialogResult.Yes)
            {
                try
                {
                    // The grid is not reloaded here; it waits for CriteriaChanged.
                    App.Current.Administratie.Criteria.Delete(cr.ID, DeletedBy.User);
                }
                catch (Exception ex)
                {
                    HandleDBError(ex);
                }
            }
        }

        private void frmCriteria_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The administratie can be null at close, and then the unsubscribe is skipped.
            if (App.Current.Administratie != null)
                App.Current.Administratie.Criteria.CriteriaChanged -= Criteria_Changed;
            // After this, FormManager no longer holds this form under TBCriteria.
            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.TBCriteria));
        }
    }
}
