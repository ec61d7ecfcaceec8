/*
 * Lets the user pick a pair of currencies from the administration's three-letter codes, shows the
 * rate stored for that pair and stores a new rate for it. Both combo boxes trigger ShowKoers, so
 * the rate field follows every change on either side. OK checks the pair and the parsed rate
 * before calling SetRate.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MelriNor;

namespace Renterel.Forms.Management.Valuta
{
	/// <summary>
	/// Sets the rate from one currency to another: an amount in "Van" times the rate gives the
	/// amount in "Naar". The rate stored for the pair is shown when the pair is chosen.
	/// </summary>
	public class frmXchRate : Form
	{
		private ComboBox cboFrom = new ComboBox { Width = 70, DropDownStyle = ComboBoxStyle.DropDownList };
		private ComboBox cboTo = new ComboBox { Width = 70, DropDownStyle = ComboBoxStyle.DropDownList };
		private TextBox txtKoers = new TextBox { Width = 100, TextAlign = HorizontalAlignment.Right };

		public frmXchRate()
		{
			Text = "Koers wijzigen";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(260, 125);
			AddRow("Van", cboFrom, 0);
			AddRow("Naar", cboTo, 1);
			AddRow("Koers", txtKoers, 2);
			Button cmdOK = new Button { Text = "OK", Location = new Point(94, 92) };
			Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Location = new Point(175, 92) };
			cmdOK.Click += cmdOK_Click;
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;

			// Both lists get the same codes; currencies without a three-letter code are skipped.
			foreach (CommonTypes.Entities.Valuta v in App.Current.Administratie.Valuta.Valutas)
			{
				if (v.Code3.Length > 0)
				{
					cboFrom.Items.Add(v.Code3);
					cboTo.Items.Add(v.Code3);
				}
			}
			cboFrom.SelectedIndexChanged += ShowKoers;
			cboTo.SelectedIndexChanged += ShowKoers;
			// Preselects the administration currency as the target. This fires ShowKoers, which
			// returns at once because no source is chosen yet.
			cboTo.SelectedItem = App.Current.Administratie.AdminValuta;
		}

		private void AddRow(string title, Control c, int row)
		{
			Controls.Add(new Label { Text = title, AutoSize = true, Location = new Point(12, 15 + row * 26) });
			c.Location = new Point(80, 12 + row * 26);
			Controls.Add(c);
		}

		private void ShowKoers(object sender, EventArgs e)
		{
			// Needs both sides; until then the field keeps its text.
			if (cboFrom.SelectedItem == null || cboTo.SelectedItem == null)
				return;
			CommonTypes.Entities.ExchangeRate er = App.Current.Administratie.ExchangeRate.Select(cboFrom.SelectedItem.ToString(), cboTo.SelectedItem.ToString());
			// A missing pair or rate empties the field. Otherwise the rate is formatted in
			// invariant form with up to five decimals, and the dot is replaced by the program's
			// separator. With a comma separator, 1.08 shows as '1,08' and 2 shows as '2'.
			txtKoers.Text = er == null || er.Xchg == null ? "" : er.Xchg.Value.ToString("0.#####", CultureInfo.InvariantCulture).Replace('.', App.Current.BusinessLayer.DataFormat.DecimalSeparator);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Parsed with the same separator that ShowKoers writes.
			decimal koers = Conversions.StringToDecimal(txtKoers.Text, App.Current.BusinessLayer.DataFormat.DecimalSeparator);
			// Rejects an unset side, two equal codes, and a rate of zero or less.
			if (cboFrom.SelectedItem == null || cboTo.SelectedItem == null || cboFrom.SelectedItem.Equals(cboTo.SelectedItem) || koers <= 0)
			{
				App.Current.ShowMessage("Kies twee verschillende valuta's en vul een koers in", Text, this);
				return;
			}
			App.Current.Administratie.ExchangeRate.SetRate(cboFrom.SelectedItem.ToString(), cboTo.SelectedItem.ToString(), koers);
			DialogResult = DialogResult.OK;
		}
	}
}
