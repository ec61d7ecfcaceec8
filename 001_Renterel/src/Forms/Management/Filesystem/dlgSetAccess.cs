/*
 * Collects an account number, a PIN and an access level for a new folder grant. It hands them back
 * through AccountVolgNr, Pin and Access once the dialog closes with OK. The caller sets Accounts
 * and MijnVolgNr, calls Init to fill the account list and then shows the dialog. cmdOK_Click
 * checks the input before it closes the dialog.
 */
using System;
using System.Windows.Forms;
using MelriNor.Xml;

namespace Renterel.Forms.Management.Filesystem
{
    /// <summary>
    /// Grants another account access to a repository folder under a PIN; that account reads the
    /// folder once it has entered this account's number with the PIN (dlgPins).
    /// </summary>
    public class dlgSetAccess : Form
    {
        /// <summary>
        /// &lt;accounts&gt;&lt;account&gt;&lt;volgnr/&gt;&lt;/account&gt;... of the repository.
        /// </summary>
        public Document Accounts;
        public string MijnVolgNr;
        /// <summary>
        /// Both stay empty until cmdOK_Click accepts the input; after that they hold the trimmed
        /// texts.
        /// </summary>
        public string AccountVolgNr = "";
        public string Pin = "";
        /// <summary>
        /// "r" or "rw".
        /// </summary>
        public string Access = "r";

        /// <summary>
        /// The default DropDown style leaves the text editable, which is how a number that is not
        /// in the list can be entered.
        /// </summary>
        private ComboBox cboAccount = new ComboBox { Width = 120 };
        private TextBox txtPin = new TextBox { Width = 120 };
        private RadioButton rdoLezen = new RadioButton { Text = "Alleen lezen", AutoSize = true, Checked = true };
        private RadioButton rdoSchrijven = new RadioButton { Text = "Lezen en schrijven", AutoSize = true };

        public dlgSetAccess()
        {
            Text = "Toegangsrechten toevoegen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The table is filled row by row: each label goes in the left column and its control
            // in the right.
            TableLayoutPanel t = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            t.Controls.Add(new Label { Text = "Account", AutoSize = true, Anchor = AnchorStyles.Left });
            t.Controls.Add(cboAccount);
            t.Controls.Add(new Label { Text = "Pincode", AutoSize = true, Anchor = AnchorStyles.Left });
            t.Controls.Add(txtPin);
            t.Controls.Add(new Label { Text = "Toegang", AutoSize = true, Anchor = AnchorStyles.Left });
            t.Controls.Add(rdoLezen);
            // An empty label fills the left cell so the second radio button lines up under the
            // first. Both buttons share the table as parent, so checking one unchecks the other.
            t.Controls.Add(new Label());
            t.Controls.Add(rdoSchrijven);
            Button cmdOK = new Button { Text = "OK" };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            cmdOK.Click += cmdOK_Click;
            FlowLayoutPanel knoppen = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right };
            knoppen.Controls.Add(cmdOK);
            knoppen.Controls.Add(cmdCancel);
            t.Controls.Add(knoppen);
            t.SetColumnSpan(knoppen, 2);
            Controls.Add(t);
            // Enter runs cmdOK_Click. The OK button has no DialogResult, so the dialog closes only
            // when the handler sets one.
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        /// <summary>
        /// Offers every account but this one; another number may be typed.
        /// </summary>
        public void Init()
        {
            foreach (Node n in Accounts.Root.SelectNodes("account"))
                if (n.GetText("volgnr") != MijnVolgNr)
                    cboAccount.Items.Add(n.GetText("volgnr"));
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            AccountVolgNr = cboAccount.Text.Trim();
            Pin = txtPin.Text.Trim();
            // Input of only spaces counts as empty, and the dialog then stays open after the
            // message. The account number is not checked against Accounts, so a typed number is
            // accepted as it is.
            if (AccountVolgNr.Length == 0 || Pin.Length == 0)
            {
                App.Current.ShowMessage("Kies een account en geef een pincode op", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                return;
            }
            Access = rdoSchrijven.Checked ? "rw" : "r";
            DialogResult = DialogResult.OK;
        }
    }
}
