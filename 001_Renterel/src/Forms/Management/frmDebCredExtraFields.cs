/*
 * Edits twenty setting values side by side: ten titles for debtor/creditor extra fields and ten
 * for article extra fields. The constructor reads debextraN and artextraN for N from 1 to 10 into
 * two parallel arrays. OK writes both arrays back under the same names, trimmed, and closes; an
 * error leaves the dialog open.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Renterel.Forms.Management
{
    /// <summary>
    /// Titles of the ten extra fields of debiteuren/crediteuren (settings debextra1..10) and of
    /// artikelen (artextra1..10), trimmed as frmAdminSettings stores them.
    /// </summary>
    public class frmDebCredExtraFields : Form
    {
        private TextBox[] deb = new TextBox[10];
        private TextBox[] art = new TextBox[10];

        public frmDebCredExtraFields()
        {
            Text = "Extra velden";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The three columns are row label, debtor/creditor title and article title; the empty
            // label fills the corner cell.
            TableLayoutPanel t = new TableLayoutPanel { ColumnCount = 3, AutoSize = true, Padding = new Padding(8) };
            t.Controls.Add(new Label());
            t.Controls.Add(new Label { Text = "Debiteuren / crediteuren", AutoSize = true });
            t.Controls.Add(new Label { Text = "Artikelen", AutoSize = true });
            for (int i = 0; i < 10; i++)
            {
                // Numbers use invariant culture, so the keys run debextra1 to debextra10 whatever
                // the user's culture.
                string nr = (i + 1).ToString(CultureInfo.InvariantCulture);
                deb[i] = new TextBox { Width = 180, Text = App.Current.Administratie.Settings.GetSetting("debextra" + nr).Trim() };
                art[i] = new TextBox { Width = 180, Text = App.Current.Administratie.Settings.GetSetting("artextra" + nr).Trim() };
                t.Controls.Add(new Label { Text = "Extra veld " + nr, AutoSize = true, Anchor = AnchorStyles.Left });
                t.Controls.Add(deb[i]);
                t.Controls.Add(art[i]);
            }
            Button cmdOK = new Button { Text = "OK" };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            cmdOK.Click += cmdOK_Click;
            FlowLayoutPanel knoppen = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right };
            knoppen.Controls.Add(cmdOK);
            knoppen.Controls.Add(cmdCancel);
            t.Controls.Add(knoppen);
            t.SetColumnSpan(knoppen, 3);
            Controls.Add(t);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Index i is saved under number i + 1, matching the load loop.
                for (int i = 0; i < 10; i++)
                {
                    string nr = (i + 1).ToString(CultureInfo.InvariantCulture);
                    App.Current.Administratie.Settings.SetSetting("debextra" + nr, deb[i].Text.Trim());
                    App.Current.Administratie.Settings.SetSetting("artextra" + nr, art[i].Text.Trim());
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // DialogResult stays unset, so the dialog remains open after the error has been
                // shown.
                App.Current.HandleDBError(ex);
            }
        }
    }
}
