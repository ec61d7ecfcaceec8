/*
 * Shows the master's printer definitions in a grid, with a label and a virtual "standaard" column
 * for the default printer. It offers new, edit, delete and choose-default actions. Each action
 * that may change data ends in LoadGrid, which rereads the defaultprinter setting and the printer
 * list, so the label and the column follow the stored state. Init must run after construction,
 * before the grid is used.
 */
using System;
using System.Windows.Forms;
using CommonTypes.Data;
using CommonTypes.Entities;

namespace Renterel.Forms.Management.Printers
{
    /// <summary>
    /// The printer definitions of the master (Master.Printers): new and edit through
    /// frmEditPrinter, delete, and the default printer (master setting "defaultprinter", any
    /// printer dlgKiesPrinter offers; empty: the Windows default).
    /// </summary>
    public class frmPrintersOverview : RenterelForm
    {
        private Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        private Label lblDefault = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private string defaultPrinter = "";

        public frmPrintersOverview()
        {
            Name = "frmPrintersOverview";
            Text = "Printers";
            ClientSize = new System.Drawing.Size(560, 340);
            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.MultiSelect = false;

            // The RightToLeft flow puts the first-added Sluiten at the far right. From left to
            // right the row reads Nieuw, Bewerken, Verwijderen, Standaardprinter..., Sluiten.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(Knop("Sluiten", (s, e) => Close()));
            buttons.Controls.Add(Knop("Standaardprinter...", cmdDefault_Click));
            buttons.Controls.Add(Knop("Verwijderen", cmdDelete_Click));
            buttons.Controls.Add(Knop("Bewerken", (s, e) => { if (Selected() != null) Bewerken(Selected().ID); }));
            // Nieuw takes the same path as edit, passing ID 0 to frmEditPrinter instead of a row's
            // ID.
            buttons.Controls.Add(Knop("Nieuw", (s, e) => Bewerken(0)));
            Controls.Add(dataGrid1);
            Controls.Add(lblDefault);
            Controls.Add(buttons);
            FormClosed += (s, e) => App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.Printers));

            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        public override void Init()
        {
            dataGrid1.Init(GetGridDef("printers", "default"));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.RetrieveVirtualColumn += (s, e) =>
            {
                // Computed for each row as it is shown: "Ja" when the printer's name equals
                // defaultPrinter. The column therefore depends on LoadGrid having set that field.
                if (e.ColumnHeader.Name == "standaard" && e.Row.Data is RenterelPrinter)
                    e.Column = new VirtualListItemColumn(((RenterelPrinter)e.Row.Data).Naam == defaultPrinter ? "Ja" : "", null);
            };
            dataGrid1.MouseDoubleClick += (s, e) => { if (Selected() != null) Bewerken(Selected().ID); };
            LoadGrid();
        }

        private void LoadGrid()
        {
            defaultPrinter = App.Current.BusinessLayer.Master.Settings.GetSetting("defaultprinter");
            // An empty setting means the Windows default. The label shows the default even when it
            // names a printer with no row in this grid.
            lblDefault.Text = "Standaardprinter: " + (defaultPrinter.Length > 0 ? defaultPrinter : "standaardprinter van Windows");
            dataGrid1.ClearCache();
            dataGrid1.SetData(App.Current.BusinessLayer.Master.Printers.LoadAll(false));
            dataGrid1.Invalidate(true);
        }

        private RenterelPrinter Selected()
        {
            // Returns null unless exactly one row is selected and that row holds a
            // RenterelPrinter.
            return dataGrid1.SelectedItems.Count == 1 ? dataGrid1.SelectedItems[0].Data as RenterelPrinter : null;
        }

        private void Bewerken(int id)
        {
            frmEditPrinter frm = new frmEditPrinter();
            frm.ItemID = id;
            frm.Init();
            frm.ShowDialog(this);
            frm.Dispose();
            // Reloads whether the edit was saved or cancelled, since the dialog result is not
            // checked.
            LoadGrid();
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            RenterelPrinter p = Selected();
            // The No button is the default, so pressing Enter does not delete.
            if (p == null || App.Current.ShowMessage("Printer '" + p.Naam + "' verwijderen?", Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) != DialogResult.Yes)
                return;
            try
            {
                App.Current.BusinessLayer.Master.Printers.Delete(p.ID, DeletedBy.User);
                // Printers are looked up by name, deleted or not: the default must not keep naming it.
                if (p.Naam == defaultPrinter)
                    App.Current.BusinessLayer.Master.Settings.SetSetting("defaultprinter", "");
            }
            catch (Exception ex)
            {
                // HandleDBError reports a failed delete; the grid is reloaded in both cases.
                HandleDBError(ex);
            }
            LoadGrid();
        }

        private void cmdDefault_Click(object sender, EventArgs e)
        {
            dlgKiesPrinter dlg = new dlgKiesPrinter();
            dlg.Init();
            // Set after Init so that the current default can be found in the filled list.
            dlg.SelectedPrinter = defaultPrinter;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                App.Current.BusinessLayer.Master.Settings.SetSetting("defaultprinter", dlg.SelectedPrinter);
                LoadGrid();
            }
            dlg.Dispose();
        }
    }
}
