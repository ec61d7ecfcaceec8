/*
 * Shows the order statuses from the administration setting in an editable two-column grid. On OK
 * it rebuilds the list from the grid rows and writes it back as XML. Init must be called before
 * the dialog is shown, to fill the grid. The OK button carries no DialogResult, so the dialog
 * closes only when cmdOk_Click accepts every row; Cancel closes without storing anything.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Xml;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// Maintains the order statuses (number + description) kept as XML in the administratie setting
    /// "orderstatus". Status 0 means "no status" and is not listed.
    /// </summary>
    public class frmOrderStatus : Form
    {
        /// <summary>
        /// Adding rows leaves a blank new-row placeholder at the end, which cmdOk_Click skips.
        /// </summary>
        private DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true, AllowUserToDeleteRows = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public frmOrderStatus()
        {
            Text = "Orderstatussen";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(380, 300);
            grid.Columns.Add("id", "Nummer");
            grid.Columns.Add("description", "Omschrijving");
            grid.Columns[0].FillWeight = 30;
            Button cmdOk = new Button { Text = "OK" };
            cmdOk.Click += cmdOk_Click;
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cmdCancel, cmdOk });
            // The fill-docked grid is added before the bottom panel, so the panel is docked first
            // and the grid takes the remaining space.
            Controls.Add(grid);
            Controls.Add(buttons);
            CancelButton = cmdCancel;
        }

        public void Init()
        {
            Document d = new Document();
            try
            {
                // A setting that is not well-formed XML is replaced by an empty root, so the grid
                // starts empty instead of the dialog failing.
                d.LoadXml(App.Current.Administratie.Settings.GetSetting("orderstatus"));
            }
            catch (XmlException)
            {
                d = new Document("<orderstatus/>");
            }
            OrderStatusCollection oc = new OrderStatusCollection();
            oc.FromXml(d.Root);
            foreach (OrderStatus os in oc)
                grid.Rows.Add(os.ID.ToString(), os.Description);
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            // Commits the cell still being edited so its value is included.
            grid.EndEdit();
            OrderStatusCollection oc = new OrderStatusCollection();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow)
                    continue;
                // An empty cell gives an empty string. A number of 0 or less, or one already taken
                // by an earlier row, stops saving: rows 1, 2, 2 fail on the third row and nothing
                // is stored.
                int id = Conversions.StringToInt(Convert.ToString(row.Cells[0].Value));
                string desc = Convert.ToString(row.Cells[1].Value).Trim();
                if (id <= 0 || oc.Find(id) != null)
                {
                    App.Current.ShowMessage("Elke status heeft een eigen nummer groter dan 0 nodig.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                    grid.CurrentCell = row.Cells[0];
                    return;
                }
                OrderStatus os = new OrderStatus(id);
                os.Description = desc;
                oc.Add(os);
            }
            // Only a fully valid list is written, and it replaces the previous setting as a whole.
            App.Current.Administratie.Settings.SetSetting("orderstatus", oc.ToXml("orderstatus", null));
            // The lists the order and invoice screens cache are read again on next use.
            App.Current.ClearOrderStatus();
            DialogResult = DialogResult.OK;
        }
    }
}
