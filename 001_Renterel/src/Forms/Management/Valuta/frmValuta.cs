/*
 * Collects a three-letter code, a one-character sign and a description for a currency. Opened
 * modally, OK only returns DialogResult.OK and the caller reads the public text boxes. Opened as a
 * window, OK requires both codes and inserts a new currency through the business layer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Forms.Management.Valuta
{
	/// <summary>
	/// Code (3 letters), symbol and description of a currency. Shown as a dialog the caller stores
	/// the fields; opened on its own (FormKeys.Valuta) OK adds the currency itself.
	/// </summary>
	public class frmValuta : Form
	{
		/// <summary>
		/// Public so a modal caller can read them. The code is forced to upper case and limited to
		/// three characters, and the sign to one.
		/// </summary>
		public TextBox txtCode = new TextBox { Width = 50, MaxLength = 3, CharacterCasing = CharacterCasing.Upper };
		public TextBox txtCodeS = new TextBox { Width = 30, MaxLength = 1 };
		public TextBox txtDesc = new TextBox { Width = 180 };

		public frmValuta()
		{
			Text = "Valuta";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 125);
			AddRow("Code", txtCode, 0);
			AddRow("Teken", txtCodeS, 1);
			AddRow("Omschrijving", txtDesc, 2);
			Button cmdOK = new Button { Text = "OK", Location = new Point(134, 92) };
			Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Location = new Point(215, 92) };
			cmdOK.Click += cmdOK_Click;
			cmdCancel.Click += delegate { Close(); };
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			FormClosed += frmValuta_FormClosed;
		}

		/// <summary>
		/// Rows are 26 pixels apart and each label sits 3 pixels lower than its control. Row 2
		/// therefore has its label at y 67 and its text box at y 64.
		/// </summary>
		private void AddRow(string title, Control c, int row)
		{
			Controls.Add(new Label { Text = title, AutoSize = true, Location = new Point(12, 15 + row * 26) });
			c.Location = new Point(100, 12 + row * 26);
			Controls.Add(c);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// The modal path skips the checks below and stores nothing itself.
			if (Modal)
			{
				DialogResult = DialogResult.OK;
				return;
			}
			// Only code and sign are required; an empty description is accepted.
			if (txtCode.Text.Length == 0 || txtCodeS.Text.Length == 0)
			{
				App.Current.ShowMessage("Beide codes moeten ingevuld zijn", "Valuta aanmaken", this);
				return;
			}
			CommonTypes.Entities.Valuta v = App.Current.Administratie.Valuta.CreateEmptyItem();
			// The one-character sign goes into Code1 and the three-letter code into Code3.
			v.Code1 = txtCodeS.Text;
			v.Code3 = txtCode.Text;
			v.Description = txtDesc.Text;
			// A refused insert keeps the form open with the entered values.
			if (App.Current.Administratie.Valuta.Insert(v).Success == false)
				App.Current.ShowMessage("Kan valuta niet opslaan", "Valuta aanmaken", this);
			else
				Close();
		}

		private void frmValuta_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Only the window FormManager opened (an MDI child) is registered.
			if (MdiParent != null)
				App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.Valuta));
		}
	}
}
