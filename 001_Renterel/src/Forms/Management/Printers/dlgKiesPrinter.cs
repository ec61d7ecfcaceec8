/*
 * Shows a modal list of printer names from the master's LoadAll(true), filled by Init, and returns
 * the chosen name through SelectedPrinter once the dialog closes with OK. Init must run before
 * SelectedPrinter is set, or the preselection finds no item.
 */
using System;
using System.Windows.Forms;
using CommonTypes.Entities;

namespace Renterel.Forms.Management.Printers
{
    /// <summary>
    /// Picks a printer by name: the Renterel printer definitions, the installed printers and the
    /// Renterel PDF printer (Master.Printers.LoadAll(true)).
    /// </summary>
    public class dlgKiesPrinter : Form
    {
        private ListBox lbPrinters = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private string selected = "";

        public dlgKiesPrinter()
        {
            Text = "Printer kiezen";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 300);
            Button cmdOK = new Button { Text = "OK" };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            cmdOK.Click += cmdOK_Click;
            lbPrinters.DoubleClick += cmdOK_Click;
            FlowLayoutPanel knoppen = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            knoppen.Controls.Add(cmdCancel);
            knoppen.Controls.Add(cmdOK);
            Controls.Add(lbPrinters);
            Controls.Add(knoppen);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        public void Init()
        {
            foreach (RenterelPrinter p in App.Current.BusinessLayer.Master.Printers.LoadAll(true))
                if (!lbPrinters.Items.Contains(p.Naam))
                    lbPrinters.Items.Add(p.Naam);
        }

        /// <summary>
        /// The chosen printer's name; set it before showing to preselect one.
        /// </summary>
        public string SelectedPrinter
        {
            get { return selected; }
            set
            {
                // null is stored as "". A name that is not in the list clears the selection, but
                // the getter still returns it, also after a cancel.
                selected = value ?? "";
                lbPrinters.SelectedItem = lbPrinters.Items.Contains(selected) ? selected : null;
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Without a selection, OK and a double-click do nothing and the dialog stays open.
            if (lbPrinters.SelectedItem == null)
                return;
            selected = (string)lbPrinters.SelectedItem;
            DialogResult = DialogResult.OK;
        }
    }
}
