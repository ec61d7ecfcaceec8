/*
 * Builds a fixed dialog around a single text box. Both buttons carry a DialogResult, so either one
 * closes it without any check of the entered text, which may come back empty or unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Forms.Management.Filesystem
{
	/// <summary>
	/// Asks for a new file name; the caller reads txtName after OK.
	/// </summary>
	public class dlgName : Form
	{
		/// <summary>
		/// Public so the caller can prefill the current name before showing the dialog.
		/// </summary>
		public TextBox txtName = new TextBox { Location = new Point(80, 12), Width = 220 };

		public dlgName()
		{
			Text = "Naam wijzigen";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(312, 75);
			Button cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(144, 42) };
			Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Location = new Point(225, 42) };
			Controls.Add(new Label { Text = "Naam", AutoSize = true, Location = new Point(12, 15) });
			Controls.Add(txtName);
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
		}
	}
}
