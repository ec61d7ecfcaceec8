/*
 * Asks for a replacement document number. OK and Cancel close the dialog through their
 * DialogResult with no validation. Parsing is left to the caller, for example frmContantbon, which
 * ignores anything that is not above 0.
 */
using System.Windows.Forms;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// Asks for a new document number; the caller fills txtFactuurNummer and reads it back after OK.
    /// </summary>
    public class dlgFactuurNummer : Form
    {
        /// <summary>
        /// Public so the caller can prefill the current number and read the new one after OK.
        /// </summary>
        public TextBox txtFactuurNummer = new TextBox { Left = 110, Top = 12, Width = 100 };

        public dlgFactuurNummer()
        {
            Text = "Nummer wijzigen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(230, 80);
            Button cmdOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 54, Top = 46 };
            Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Left = 135, Top = 46 };
            Controls.AddRange(new Control[] { new Label { Text = "Nieuw nummer", Left = 12, Top = 15, AutoSize = true }, txtFactuurNummer, cmdOk, cmdCancel });
            AcceptButton = cmdOk;
            CancelButton = cmdCancel;
        }
    }
}
