/*
 * Edits three pairs of settings, a folder and a field name each for invoices, orders and reports,
 * in a four-column table with a browse button per folder. The arrays keys, titles, dirs and codes
 * run in parallel by index. Row i reads and writes 'autoname' + keys[i] + 'dir' and 'autoname' +
 * keys[i] + 'code', so row 0 uses autonamefactdir and autonamefactcode. OK writes all six values
 * and closes; a database error leaves the dialog open.
 */
using System;
using System.Windows.Forms;

namespace Renterel.Forms.Management
{
    /// <summary>
    /// Automatic file names for invoices, orders and reports: per kind a folder (setting
    /// autoname{fact,ord,rap}dir) and the field of the printed record that names the file
    /// (autoname...code), read by the screens' AutoFileNamePath/AutoFileNameCode. An empty folder
    /// lets the user name each file.
    /// </summary>
    public class frmAutoNameSettings : Form
    {
        /// <summary>
        /// Fixes the order and the number of rows; titles, dirs and codes need the same length.
        /// </summary>
        private static readonly string[] keys = { "fact", "ord", "rap" };
        private static readonly string[] titles = { "Facturen", "Orders", "Rapporten" };
        private TextBox[] dirs = new TextBox[3];
        private TextBox[] codes = new TextBox[3];

        public frmAutoNameSettings()
        {
            Text = "Automatische bestandsnamen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The four columns are title, folder, browse button and field. The empty labels fill
            // the header cells above the title and browse columns.
            TableLayoutPanel t = new TableLayoutPanel { ColumnCount = 4, AutoSize = true, Padding = new Padding(8) };
            t.Controls.Add(new Label());
            t.Controls.Add(new Label { Text = "Map", AutoSize = true });
            t.Controls.Add(new Label());
            t.Controls.Add(new Label { Text = "Veld (bijv. nummer)", AutoSize = true });
            for (int i = 0; i < keys.Length; i++)
            {
                // dir is declared inside the loop, so each browse handler captures its own row's
                // text box.
                TextBox dir = dirs[i] = new TextBox { Width = 320, Text = App.Current.Administratie.Settings.GetSetting("autoname" + keys[i] + "dir") };
                codes[i] = new TextBox { Width = 110, Text = App.Current.Administratie.Settings.GetSetting("autoname" + keys[i] + "code") };
                Button browse = new Button { Text = "...", Width = 30 };
                browse.Click += (s, e) =>
                {
                    // The dialog starts in the folder already typed. Only OK overwrites the text,
                    // and the dialog is disposed either way.
                    FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = dir.Text };
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        dir.Text = dlg.SelectedPath;
                    dlg.Dispose();
                };
                t.Controls.Add(new Label { Text = titles[i], AutoSize = true, Anchor = AnchorStyles.Left });
                t.Controls.Add(dir);
                t.Controls.Add(browse);
                t.Controls.Add(codes[i]);
            }
            Button cmdOK = new Button { Text = "OK" };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            cmdOK.Click += cmdOK_Click;
            FlowLayoutPanel knoppen = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right };
            knoppen.Controls.Add(cmdOK);
            knoppen.Controls.Add(cmdCancel);
            // The OK/Annuleren panel spans all four columns and sits right-aligned below the rows.
            t.Controls.Add(knoppen);
            t.SetColumnSpan(knoppen, 4);
            Controls.Add(t);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    // Values are stored as typed, without trimming; an empty folder is stored as
                    // empty text.
                    App.Current.Administratie.Settings.SetSetting("autoname" + keys[i] + "dir", dirs[i].Text);
                    App.Current.Administratie.Settings.SetSetting("autoname" + keys[i] + "code", codes[i].Text);
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // DialogResult is not set on an error, so the dialog stays open.
                App.Current.HandleDBError(ex);
            }
        }
    }
}
