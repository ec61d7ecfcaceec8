/*
 * Edits the administration's webshop settings in a fixed-size form with one labelled text box per
 * setting. Init fills the boxes from the settings, and Opslaan writes them all back and closes.
 * Annuleren closes without writing anything. The test button uses the server box as currently
 * typed, and the mapping button opens frmWebShopMapping as a modal dialog. Outside the designer
 * the form becomes an MDI child of the main form.
 */
using System;
using System.Windows.Forms;

namespace Renterel.Forms.Webshop
{
    /// <summary>
    /// Instellingen van de webwinkel: adres en account van de synchronisatie service
    /// (webshop.server, webshop.guid, webshop.username, webshop.password), de omzetrekening voor
    /// orderregels zonder bekend artikel (webshop.omzetkaart) en de koppeling van de extra
    /// debiteurvelden (frmWebShopMapping).
    /// </summary>
    public class frmWebShopConfig : RenterelForm
    {
        private TextBox txtServer = new TextBox { Width = 300 };
        private TextBox txtGuid = new TextBox { Width = 300 };
        private TextBox txtUsername = new TextBox { Width = 150 };
        /// <summary>
        /// UseSystemPasswordChar masks the typed password in the box.
        /// </summary>
        private TextBox txtPassword = new TextBox { Width = 150, UseSystemPasswordChar = true };
        private TextBox txtOmzetKaart = new TextBox { Width = 80 };

        public frmWebShopConfig()
        {
            Text = "Webwinkel configuratie";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(470, 190);

            // With two columns and Veld adding a label and then its input, each setting fills one
            // row, label on the left and text box on the right.
            TableLayoutPanel velden = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            Veld(velden, "Server (adres of map)", txtServer);
            Veld(velden, "Webwinkel id", txtGuid);
            Veld(velden, "Gebruikersnaam", txtUsername);
            Veld(velden, "Wachtwoord", txtPassword);
            Veld(velden, "Omzetrekening", txtOmzetKaart);

            // RightToLeft flow puts Annuleren rightmost and Test verbinding leftmost.
            FlowLayoutPanel knoppen = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            knoppen.Controls.Add(Knop("Annuleren", (s, e) => Close()));
            knoppen.Controls.Add(Knop("Opslaan", cmdOpslaan_Click));
            knoppen.Controls.Add(Knop("Debiteur velden...", cmdMapping_Click));
            knoppen.Controls.Add(Knop("Test verbinding", cmdTest_Click));
            Controls.Add(velden);
            Controls.Add(knoppen);

            if (!DesignMode)
                MdiParent = App.Current.MainForm;
        }

        private static void Veld(TableLayoutPanel panel, string titel, Control input)
        {
            // The 6-pixel top padding lowers the label text within its row.
            panel.Controls.Add(new Label { Text = titel, AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            panel.Controls.Add(input);
        }

        public override void Init()
        {
            base.Init();
            txtServer.Text = App.Current.Administratie.Settings.GetSetting("webshop.server");
            txtGuid.Text = App.Current.Administratie.Settings.GetSetting("webshop.guid");
            txtUsername.Text = App.Current.Administratie.Settings.GetSetting("webshop.username");
            txtPassword.Text = App.Current.Administratie.Settings.GetSetting("webshop.password");
            txtOmzetKaart.Text = App.Current.Administratie.Settings.GetSetting("webshop.omzetkaart");
        }

        /// <summary>
        /// Test het ingevulde adres, ook als het nog niet is opgeslagen.
        /// </summary>
        private void cmdTest_Click(object sender, EventArgs e)
        {
            Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);
            // The raw, untrimmed server text is tested, while Opslaan trims it before saving. Only
            // the exact string "OK" counts as success; any other result is appended to the warning
            // text.
            string result = App.Current.Administratie.Webshop.TestWebserviceConnection(txtServer.Text);
            App.Current.SetCursor(oldcursor);
            if (result == "OK")
                App.Current.ShowMessage("De verbinding met de webwinkel werkt", "Test verbinding", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
            else
                App.Current.ShowMessage("Geen verbinding met de webwinkel: " + result, "Test verbinding", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
        }

        private void cmdMapping_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks until the mapping form closes and its result is not checked. The
            // using block disposes the form afterwards.
            using (frmWebShopMapping mapping = new frmWebShopMapping())
            {
                mapping.Init();
                mapping.ShowDialog(this);
            }
        }

        private void cmdOpslaan_Click(object sender, EventArgs e)
        {
            try
            {
                // Settings are written one by one. If one fails, those before it stay written, and
                // the form stays open after HandleDBError. All values except the password are
                // trimmed, so spaces in the password are kept.
                App.Current.Administratie.Settings.SetSetting("webshop.server", txtServer.Text.Trim());
                App.Current.Administratie.Settings.SetSetting("webshop.guid", txtGuid.Text.Trim());
                App.Current.Administratie.Settings.SetSetting("webshop.username", txtUsername.Text.Trim());
                App.Current.Administratie.Settings.SetSetting("webshop.password", txtPassword.Text);
                App.Current.Administratie.Settings.SetSetting("webshop.omzetkaart", txtOmzetKaart.Text.Trim());
                Close();
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
        }
    }
}
