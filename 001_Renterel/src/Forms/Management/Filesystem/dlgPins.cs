/*
 * Fills a list from the setting in Init and lets the user add or replace a code per account and
 * remove selected rows. On OK it rebuilds the whole setting from the list, writing rows in the
 * order they appear. Only OK stores anything; Cancel drops all edits. The list is the only state
 * the handlers share.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using MelriNor.Xml;
using Renterel.Controls;

namespace Renterel.Forms.Management.Filesystem
{
    /// <summary>
    /// The access codes this administration knows: per account that shared a repository folder,
    /// its number and the PIN it gave. Stored in the administration setting "pins" as
    /// &lt;pins&gt;&lt;pin&gt;&lt;volgnr/&gt;&lt;pin/&gt;&lt;/pin&gt;...&lt;/pins&gt; (read by Administratie.Pins).
    /// </summary>
    public class dlgPins : Form
    {
        private ListView lvPins = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private TextBox txtVolgNr = new TextBox { Width = 80 };
        private TextBox txtPin = new TextBox { Width = 80 };

        public dlgPins()
        {
            Text = "Mijn toegangscodes";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(440, 300);
            lvPins.Columns.Add("Account", 120);
            lvPins.Columns.Add("Pincode", 120);

            FlowLayoutPanel invoer = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            invoer.Controls.Add(new Label { Text = "Account", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            invoer.Controls.Add(txtVolgNr);
            invoer.Controls.Add(new Label { Text = "Pincode", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            invoer.Controls.Add(txtPin);
            invoer.Controls.Add(RenterelForm.Knop("Toevoegen", cmdAdd_Click));

            FlowLayoutPanel knoppen = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            knoppen.Controls.Add(cmdCancel);
            knoppen.Controls.Add(RenterelForm.Knop("OK", cmdOK_Click));
            // The loop runs from the end so that removing a row does not shift the rows still to
            // be checked; every selected row is removed.
            knoppen.Controls.Add(RenterelForm.Knop("Verwijderen", (s, e) => { for (int i = lvPins.Items.Count - 1; i >= 0; i--) if (lvPins.Items[i].Selected) lvPins.Items.RemoveAt(i); }));
            Controls.Add(lvPins);
            Controls.Add(invoer);
            Controls.Add(knoppen);
            CancelButton = cmdCancel;
        }

        public void Init()
        {
            Document xd;
            try
            {
                // A setting that is not well-formed XML gives an empty list instead of an error.
                xd = new Document(App.Current.Administratie.Settings.GetSetting("pins"));
            }
            catch (XmlException)
            {
                xd = new Document("<pins/>");
            }
            foreach (Node n in xd.Root.SelectNodes("pin"))
                lvPins.Items.Add(new ListViewItem(new string[] { n.GetText("volgnr"), n.GetText("pin") }));
        }

        /// <summary>
        /// One code per account: a new code for a listed account replaces the old one.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            string volgNr = txtVolgNr.Text.Trim();
            // Both fields must be non-blank after trimming; otherwise nothing happens and the
            // typed text stays.
            if (volgNr.Length == 0 || txtPin.Text.Trim().Length == 0)
                return;
            // Every row with the same account text is removed, including duplicates read from the
            // setting: a row 12/1111 followed by adding 12/2222 leaves one row 12/2222 at the end.
            // The match is exact text, so "012" and "12" count as different accounts.
            for (int i = lvPins.Items.Count - 1; i >= 0; i--)
                if (lvPins.Items[i].Text == volgNr)
                    lvPins.Items.RemoveAt(i);
            lvPins.Items.Add(new ListViewItem(new string[] { volgNr, txtPin.Text.Trim() }));
            txtVolgNr.Clear();
            txtPin.Clear();
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The document starts empty, so rows removed from the list disappear from the stored
            // setting.
            Document xd = new Document("<pins/>");
            foreach (ListViewItem i in lvPins.Items)
            {
                Node n = xd.Root.AppendChild("pin");
                n.AppendChild("volgnr", i.SubItems[0].Text);
                n.AppendChild("pin", i.SubItems[1].Text);
            }
            // The dialog closes with OK only when the store succeeds; on an error it stays open
            // with the edits intact.
            try
            {
                App.Current.Administratie.Settings.SetSetting("pins", xd.OuterXml);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                App.Current.HandleDBError(ex);
            }
        }
    }
}
