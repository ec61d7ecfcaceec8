/*
 * A passive dialog for editing one fiscal year. Init copies the year's fields into public
 * controls, and OK and Cancel close the dialog through their DialogResult with no checks. The
 * caller then reads the controls back itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Forms.Boekjaar
{
	/// <summary>
	/// Description, start and end date (in the program's date format) and lock of one boekjaar.
	/// frmSetActief writes the fields back into the year after OK.
	/// </summary>
	public class frmBoekjaarEdit : Form
	{
		/// <summary>
		/// Public so the caller can read the edited values after OK; the dialog does no parsing or
		/// validation itself.
		/// </summary>
		public TextBox txtDesc = new TextBox { Width = 200 };
		public TextBox txtStartDate = new TextBox { Width = 90 };
		public TextBox txtEndDate = new TextBox { Width = 90 };
		public CheckBox chkLock = new CheckBox { Text = "Boekjaar afgesloten", AutoSize = true };

		public frmBoekjaarEdit()
		{
			Text = "Boekjaar bewerken";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(330, 150);
			AddRow("Omschrijving", txtDesc, 0);
			AddRow("Begindatum", txtStartDate, 1);
			AddRow("Einddatum", txtEndDate, 2);
			AddRow("", chkLock, 3);
			// Setting DialogResult on the button closes the dialog without a click handler.
			Button cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(164, 118) };
			Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Location = new Point(245, 118) };
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
		}

		/// <summary>
		/// Rows are 26 px apart, with each label 3 px below its control.
		/// </summary>
		private void AddRow(string title, Control c, int row)
		{
			Controls.Add(new Label { Text = title, AutoSize = true, Location = new Point(12, 15 + row * 26) });
			c.Location = new Point(110, 12 + row * 26);
			Controls.Add(c);
		}

		/// <summary>
		/// Must be called before the dialog is shown. A missing start or end date appears as an
		/// empty box.
		/// </summary>
		public void Init(CommonTypes.Entities.Boekjaar bj)
		{
			Text = "Boekjaar " + bj.Jaar + " bewerken";
			txtDesc.Text = bj.Description;
			txtStartDate.Text = bj.StartDatum == null ? "" : bj.StartDatum.ToString(App.Current.BusinessLayer.DataFormat);
			txtEndDate.Text = bj.EindDatum == null ? "" : bj.EindDatum.ToString(App.Current.BusinessLayer.DataFormat);
			chkLock.Checked = bj.Lock;
		}
	}
}
