/*
 * Asks where an attached file should go through three public radio buttons, which the caller reads
 * after the dialog closes. The link to the file on disk is checked by default.
 */
using System.Windows.Forms;

namespace Renterel.Forms.UtilForms
{
    /// <summary>
    /// Where an attached file goes: a link to the file on disk, or a copy in the administratie or
    /// the master database.
    /// </summary>
    public class dlgFileTargetChoice : Form
    {
        public RadioButton rbFile;
        public RadioButton rbAdmin;
        public RadioButton rbMaster;

        public dlgFileTargetChoice()
        {
            rbFile = new RadioButton { Text = "Koppeling naar het bestand op schijf", Checked = true };
            rbAdmin = new RadioButton { Text = "Kopie opslaan in de administratie" };
            rbMaster = new RadioButton { Text = "Kopie opslaan in de master database" };
            Button cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel };
            // y walks down the radio buttons 26 pixels apart, placing them at 12, 38 and 64 and
            // leaving y at 90. The buttons then go at 98, and the window is y + 43 = 133 high: 98
            // plus 23 for the button plus a 12-pixel margin.
            int y = 12;
            foreach (RadioButton rb in new RadioButton[] { rbFile, rbAdmin, rbMaster })
            {
                rb.SetBounds(12, y, 280, 22);
                y += 26;
            }
            // Annuleren ends at 292, which leaves a 12-pixel margin to the 304-pixel width, and OK
            // sits 6 pixels to its left.
            cmdOK.SetBounds(136, y + 8, 75, 23);
            cmdCancel.SetBounds(217, y + 8, 75, 23);
            Controls.AddRange(new Control[] { rbFile, rbAdmin, rbMaster, cmdOK, cmdCancel });
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            ClientSize = new System.Drawing.Size(304, y + 43);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "dlgFileTargetChoice";
            Text = "Bestand toevoegen";
        }
    }
}
