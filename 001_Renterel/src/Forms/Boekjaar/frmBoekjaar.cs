/*
 * Collects a year, description, dates, a source year and three options, then creates the fiscal
 * year with a single CreateBoekjaar call. The constructor fills the source combo with "(geen)"
 * followed by the existing years and proposes the year after the highest one. Entering any
 * four-digit year refills the description and the full-calendar-year dates. OK validates the
 * input, asks for confirmation before entries are removed, and runs the creation under a wait
 * cursor and progress feedback. Both are restored even when the creation throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes.Format;
using MelriNor;

namespace Renterel.Forms.Boekjaar
{
	/// <summary>
	/// New boekjaar: year, description and dates, optionally an opening balance from an existing
	/// year (also its invoice, order and receipt numbering). A year that already exists gets the
	/// new description and dates; its entries can be removed and its opening balance replaced.
	/// </summary>
	public class frmBoekjaar : Form
	{
		private TextBox txtJaar = new TextBox { Width = 60 };
		private TextBox txtDesc = new TextBox { Width = 200 };
		private TextBox txtStartDate = new TextBox { Width = 90 };
		private TextBox txtEndDate = new TextBox { Width = 90 };
		private ComboBox cboBron = new ComboBox { Width = 90, DropDownStyle = ComboBoxStyle.DropDownList };
		private CheckBox chkMaakOB = new CheckBox { Text = "Openingsbalans maken", AutoSize = true };
		private CheckBox chkVervangOB = new CheckBox { Text = "Bestaande openingsbalans vervangen", AutoSize = true };
		private CheckBox chkVerwijderMuts = new CheckBox { Text = "Bestaande mutaties van dit jaar verwijderen", AutoSize = true };

		public frmBoekjaar()
		{
			Text = "Nieuw boekjaar";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(400, 280);
			AddRow("Jaar", txtJaar, 0);
			AddRow("Omschrijving", txtDesc, 1);
			AddRow("Begindatum", txtStartDate, 2);
			AddRow("Einddatum", txtEndDate, 3);
			AddRow("Openingsbalans uit", cboBron, 4);
			AddRow("", chkMaakOB, 5);
			AddRow("", chkVervangOB, 6);
			AddRow("", chkVerwijderMuts, 7);
			Button cmdOK = new Button { Text = "OK", Location = new Point(234, 248) };
			Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Location = new Point(315, 248) };
			cmdOK.Click += cmdOK_Click;
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;

			// The new year follows the last one; its opening balance comes from that year.
			int laatste = 0;
			// "(geen)" is a string while the years are ints, which cmdOK_Click relies on to tell
			// "no source" apart from a year.
			cboBron.Items.Add("(geen)");
			foreach (CommonTypes.Entities.Boekjaar bj in App.Current.Administratie.Boekjaar.LoadAll())
			{
				cboBron.Items.Add(bj.Jaar);
				laatste = Math.Max(laatste, bj.Jaar);
			}
			// Selects the last item added, which is the last year LoadAll returned, or "(geen)"
			// when there are no years.
			cboBron.SelectedIndex = cboBron.Items.Count - 1;
			// An opening balance is only proposed when at least one year already exists.
			chkMaakOB.Checked = laatste > 0;
			// The handler is attached before Text is set, so the next line also fills the
			// description and dates. With 2023 as the highest year this gives 2024, "Boekjaar
			// 2024", 1 January and 31 December 2024.
			txtJaar.TextChanged += txtJaar_TextChanged;
			txtJaar.Text = (laatste > 0 ? laatste + 1 : DateTime.Today.Year).ToString();
		}

		/// <summary>
		/// Rows are 28 px apart, and each label sits 3 px below its control so the texts line up.
		/// </summary>
		private void AddRow(string title, Control c, int row)
		{
			Controls.Add(new Label { Text = title, AutoSize = true, Location = new Point(12, 15 + row * 28) });
			c.Location = new Point(135, 12 + row * 28);
			Controls.Add(c);
		}

		private void txtJaar_TextChanged(object sender, EventArgs e)
		{
			int jaar = Conversions.StringToInt(txtJaar.Text);
			// Anything outside 1000–9999, such as "20" while still typing, leaves the other fields
			// as they are.
			if (jaar < 1000 || jaar > 9999)
				return;
			DataFormat df = App.Current.BusinessLayer.DataFormat;
			txtDesc.Text = "Boekjaar " + jaar;
			txtStartDate.Text = new CommonTypes.Entities.Date(jaar, 1, 1).ToString(df);
			txtEndDate.Text = new CommonTypes.Entities.Date(jaar, 12, 31).ToString(df);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			DataFormat df = App.Current.BusinessLayer.DataFormat;
			int jaar = Conversions.StringToInt(txtJaar.Text);
			DateTime? start = Conversions.StringToDate(txtStartDate.Text, df.DateFormat);
			DateTime? eind = Conversions.StringToDate(txtEndDate.Text, df.DateFormat);
			// The dates are null when they do not parse in the program's date format.
			if (jaar <= 0 || start == null || eind == null)
			{
				App.Current.ShowMessage("Vul een jaar, een begindatum en een einddatum in.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
				return;
			}
			// Confirmation is only asked when entry removal is checked; anything but Yes stops
			// before anything is changed.
			if (chkVerwijderMuts.Checked && App.Current.ShowMessage(string.Format("Alle mutaties van boekjaar {0} worden verwijderd, weet u het zeker?", jaar), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, this) != DialogResult.Yes)
				return;

			CommonTypes.Entities.Boekjaar nieuw = new CommonTypes.Entities.Boekjaar();
			nieuw.Jaar = jaar;
			nieuw.Description = txtDesc.Text;
			nieuw.StartDatum = new CommonTypes.Entities.Date(start.Value);
			nieuw.EindDatum = new CommonTypes.Entities.Date(eind.Value);
			// Only a year item is an int, so "(geen)" or no selection gives 0.
			int bron = cboBron.SelectedItem is int ? (int)cboBron.SelectedItem : 0;

			Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
			App.Current.OpenProgressFeedback("Boekjaar " + jaar + " aanmaken", false);
			try
			{
				// If this throws, the finally block still restores the feedback and cursor, the
				// exception leaves the click handler, and DialogResult stays unset.
				App.Current.Administratie.Boekjaar.CreateBoekjaar(nieuw, bron, nieuw.StartDatum, chkVerwijderMuts.Checked, chkVervangOB.Checked, chkMaakOB.Checked);
			}
			finally
			{
				App.Current.CloseProgressFeedback();
				App.Current.SetCursor(cursor);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
