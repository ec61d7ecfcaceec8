/*
 * Lets the user pick a new base currency for one BasisItem and passes it to the matching
 * business-layer collection. Init(BasisItem) must run before the form is shown, because it sets
 * the title, the current code and the currency list. OK dispatches on the same item. Administratie
 * is the default branch of both switches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Forms.Management.Valuta
{
	/// <summary>
	/// What a base currency is changed for: the bookkeeping, the article prices or the invoices.
	/// </summary>
	public enum BasisItem { Administratie, Artikel, Factuur }

	/// <summary>
	/// Changes one base currency. For the bookkeeping and the articles the stored amounts can be
	/// converted at the stored rates; otherwise they only get the new currency code.
	/// </summary>
	public class frmValutaWijzig : Form
	{
		/// <summary>
		/// Set only by Init and read again by OK to choose the collection.
		/// </summary>
		private BasisItem item;
		private Label lblHuidig = new Label { AutoSize = true };
		private ComboBox cboValuta = new ComboBox { Width = 70, DropDownStyle = ComboBoxStyle.DropDownList };
		/// <summary>
		/// Checked by default; for invoices it is hidden and its value is not passed on.
		/// </summary>
		private CheckBox chkOmrekenen = new CheckBox { Text = "Bedragen omrekenen naar de nieuwe valuta", AutoSize = true, Checked = true };

		public frmValutaWijzig()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 125);
			AddRow("Huidige valuta", lblHuidig, 0);
			AddRow("Nieuwe valuta", cboValuta, 1);
			AddRow("", chkOmrekenen, 2);
			Button cmdOK = new Button { Text = "OK", Location = new Point(134, 92) };
			Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Location = new Point(215, 92) };
			cmdOK.Click += cmdOK_Click;
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
		}

		private void AddRow(string title, Control c, int row)
		{
			Controls.Add(new Label { Text = title, AutoSize = true, Location = new Point(12, 15 + row * 26) });
			// An empty title puts the control at the left margin, as for the check box. A Label is
			// moved 3 pixels down to line up with its title, so the current-currency label lands
			// at (110, 15).
			c.Location = new Point(title.Length > 0 ? 110 : 12, 12 + row * 26 + (c is Label ? 3 : 0));
			Controls.Add(c);
		}

		public void Init(BasisItem basisItem)
		{
			item = basisItem;
			string huidig;
			switch (item)
			{
				case BasisItem.Artikel:
					Text = "Artikel valuta wijzigen";
					huidig = App.Current.Administratie.ArtikelValuta;
					break;
				case BasisItem.Factuur:
					Text = "Factuur valuta wijzigen";
					huidig = App.Current.Administratie.FactuurValuta;
					// Invoices keep their amounts; only the currency of new invoices changes.
					chkOmrekenen.Visible = false;
					break;
				default:
					Text = "Administratie valuta wijzigen";
					huidig = App.Current.Administratie.AdminValuta;
					break;
			}
			lblHuidig.Text = huidig;
			// Only currencies that have a three-letter code are listed.
			foreach (CommonTypes.Entities.Valuta v in App.Current.Administratie.Valuta.Valutas)
				if (v.Code3.Length > 0)
					cboValuta.Items.Add(v.Code3);
			// If the current code is not in the list, nothing is selected and OK does nothing
			// until the user makes a choice.
			cboValuta.SelectedItem = huidig;
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			if (cboValuta.SelectedItem == null)
				return;
			string valuta = cboValuta.SelectedItem.ToString();
			// The progress window is closed and the cursor restored in finally. An exception from
			// SetBasisvaluta therefore still cleans up, then propagates without setting
			// DialogResult.
			Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
			App.Current.OpenProgressFeedback(Text, false);
			try
			{
				switch (item)
				{
					case BasisItem.Artikel:
						// Artikel and the default branch pass the convert flag; Factuur receives
						// only the code.
						App.Current.Administratie.Artikelen.SetBasisvaluta(valuta, chkOmrekenen.Checked);
						break;
					case BasisItem.Factuur:
						App.Current.Administratie.Facturen.SetBasisvaluta(valuta);
						break;
					default:
						App.Current.Administratie.Mutatie.SetBasisvaluta(valuta, chkOmrekenen.Checked);
						break;
				}
			}
			finally
			{
				App.Current.CloseProgressFeedback();
				App.Current.SetCursor(cursor);
			}
			// Reached even when the chosen code equals the current one.
			DialogResult = DialogResult.OK;
		}
	}
}
