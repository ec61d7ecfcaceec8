/*
 * Shows every grant in Pins except the one for MijnVolgNr as a checkable line, and on Verwijderen
 * copies the account numbers of the checked lines into AccountsToRemove, which the caller reads
 * once the dialog returns OK. Accounts, Pins and MijnVolgNr must be set before Init, and Init must
 * run before the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelriNor.Data;
using MelriNor.Xml;

namespace Renterel.Forms.Management.Filesystem
{
    /// <summary>
    /// Lists the grants on a repository folder; the checked accounts lose their access.
    /// </summary>
    public class dlgRemoveAccess : Form
    {
        /// <summary>
        /// The repository's accounts; a grant to an account no longer listed is marked.
        /// </summary>
        public Document Accounts;
        /// <summary>
        /// &lt;pins&gt;&lt;pin&gt;&lt;volgnr/&gt;&lt;pin/&gt;&lt;access/&gt;&lt;/pin&gt;... on the folder.
        /// </summary>
        public Document Pins;
        public string MijnVolgNr;
        /// <summary>
        /// Filled by cmdOK_Click with one volgnr per checked line.
        /// </summary>
        public StringCollection AccountsToRemove = new StringCollection();

        private CheckedListBox clbGrants = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        /// <summary>
        /// Runs parallel to clbGrants.Items: entry i is the account number of list line i, which is
        /// how cmdOK_Click maps checked indices back to numbers.
        /// </summary>
        private List<string> volgNrs = new List<string>();

        public dlgRemoveAccess()
        {
            Text = "Toegangsrechten verwijderen";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 260);
            Button cmdOK = new Button { Text = "Verwijderen" };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            cmdOK.Click += cmdOK_Click;
            FlowLayoutPanel knoppen = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            knoppen.Controls.Add(cmdCancel);
            knoppen.Controls.Add(cmdOK);
            Controls.Add(clbGrants);
            Controls.Add(knoppen);
            CancelButton = cmdCancel;
        }

        public void Init()
        {
            foreach (Node n in Pins.Root.SelectNodes("pin"))
            {
                string volgNr = n.GetText("volgnr");
                if (volgNr == MijnVolgNr)
                    continue;
                // A grant whose volgnr matches no account element in Accounts still gets a line,
                // marked as unknown, so it can be removed too.
                bool known = Accounts.Root.SelectSingleNode("account[volgnr='" + volgNr + "']") != null;
                volgNrs.Add(volgNr);
                // Only access "rw" is shown as read and write; any other value is shown as read
                // only.
                clbGrants.Items.Add("Account " + volgNr + ": " + (n.GetText("access") == "rw" ? "lezen en schrijven" : "lezen") + (known ? "" : " (onbekend account)"));
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            foreach (int i in clbGrants.CheckedIndices)
                AccountsToRemove.Add(volgNrs[i]);
            // With nothing checked the dialog stays open. The button has no DialogResult of its
            // own, so only this assignment closes the dialog with OK.
            if (AccountsToRemove.Count > 0)
                DialogResult = DialogResult.OK;
        }
    }
}
