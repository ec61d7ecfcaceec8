/*
 * Builds a column of file pickers, one for each Renterel 3 part, plus a year and an overwrite
 * choice for the mutaties. On Importeren it passes each filled-in path to the matching
 * Renterel3Conversie import, in a fixed order, against the open administratie. The field y drives
 * the layout, and AddRow and the constructor advance it row by row. After the run the
 * administratie is reloaded and refreshed whether or not an import failed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Renterel.BusinessLayer.IO.Conversie;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Forms.Management.ImportExport
{
	/// <summary>
	/// Imports the files of a Renterel 3 administratie into the open administratie
	/// (IxviVio.Conversie). Parts whose file is left empty are skipped.
	/// </summary>
	public class frmRenterel3Import : RenterelForm
	{
		/// <summary>
		/// Top of the next row; each row adds 28. Seven file rows starting at 12 leave y at 208,
		/// the Boekjaar row takes 208 and Facturen takes 236. The buttons then sit at 272 and the
		/// client height is 264 + 45 = 309.
		/// </summary>
		private int y = 12;
		private TextBox txtSchema, txtLijst, txtRapport, txtSettings, txtDebCred, txtArtikel, txtMutaties, txtFacturen;
		private NumericUpDown numJaar = new NumericUpDown { Minimum = 1980, Maximum = 2100, Width = 70 };
		private CheckBox chkOverschrijven = new CheckBox { Text = "Bestaande mutaties van dit jaar vervangen", AutoSize = true };

		public frmRenterel3Import()
		{
			Name = "frmRenterel3Import";
			Text = "Importeren uit Renterel 3";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			txtSchema = AddRow("Rekeningschema", false);
			txtLijst = AddRow("Lijsten", false);
			txtRapport = AddRow("Rapporten", false);
			txtSettings = AddRow("Instellingen", false);
			txtDebCred = AddRow("Debiteuren/crediteuren", false);
			txtArtikel = AddRow("Artikelen", false);
			txtMutaties = AddRow("Mutaties", false);
			Controls.Add(new Label { Text = "Boekjaar", Location = new Point(12, y + 3), AutoSize = true });
			numJaar.Location = new Point(150, y);
			chkOverschrijven.Location = new Point(230, y + 2);
			Controls.AddRange(new Control[] { numJaar, chkOverschrijven });
			y += 28;
			txtFacturen = AddRow("Facturen (map)", true);
			Button cmdImport = new Button { Text = "Importeren", Location = new Point(318, y + 8), Size = new Size(90, 25) };
			cmdImport.Click += new EventHandler(cmdImport_Click);
			Button cmdClose = new Button { Text = "Sluiten", Location = new Point(416, y + 8), Size = new Size(90, 25) };
			cmdClose.Click += (s, e) => Close();
			Controls.AddRange(new Control[] { cmdImport, cmdClose });
			CancelButton = cmdClose;
			ClientSize = new Size(518, y + 45);
		}

		public override void Init()
		{
			CommonTypes.Entities.Boekjaar actief = App.Current.Administratie.Boekjaar.ActiefBoekjaar;
			// Defaults to the active boekjaar, or to today's year when there is none.
			numJaar.Value = actief != null ? actief.Jaar : DateTime.Today.Year;
		}

		private TextBox AddRow(string title, bool folder)
		{
			TextBox txt = new TextBox { Location = new Point(150, y), Width = 318 };
			Button cmd = new Button { Text = "...", Location = new Point(474, y - 1), Size = new Size(32, 23) };
			// The lambda captures this row's own txt and folder, so each "..." button fills its
			// own box.
			cmd.Click += (s, e) => Browse(txt, folder);
			Controls.AddRange(new Control[] { new Label { Text = title, Location = new Point(12, y + 3), AutoSize = true }, txt, cmd });
			y += 28;
			return txt;
		}

		private void Browse(TextBox txt, bool folder)
		{
			if (folder)
			{
				// Both dialogs start at the box's current text and leave the text unchanged on
				// cancel.
				FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = txt.Text };
				if (dlg.ShowDialog(this) == DialogResult.OK)
					txt.Text = dlg.SelectedPath;
				dlg.Dispose();
			}
			else
			{
				OpenFileDialog dlg = new OpenFileDialog { Filter = "Alle bestanden|*.*", FileName = txt.Text };
				if (dlg.ShowDialog(this) == DialogResult.OK)
					txt.Text = dlg.FileName;
				dlg.Dispose();
			}
		}

		private static bool Gekozen(TextBox txt)
		{
			// A path of only spaces counts as not chosen, so that part is skipped.
			return txt.Text.Trim().Length > 0;
		}

		/// <summary>
		/// The order is the one the conversion needs: the rekeningschema makes the lists, reports
		/// and BTW groups the later parts use; the settings (standard debiteur, VAT rates) and the
		/// debiteuren and artikelen must be in before the invoices, the accounts before the mutaties.
		/// </summary>
		private void cmdImport_Click(object sender, EventArgs e)
		{
			Administratie a = App.Current.Administratie;
			Renterel3Conversie c = App.Current.BusinessLayer.Conversie;
			string fout = null;
			App.Current.OpenProgressFeedback(Text, true);
			try
			{
				if (Gekozen(txtSchema)) c.ImportRekeningschema(txtSchema.Text.Trim(), a);
				if (Gekozen(txtLijst)) c.ImportLijst(txtLijst.Text.Trim(), a);
				if (Gekozen(txtRapport)) c.ImportRapport(txtRapport.Text.Trim(), a);
				if (Gekozen(txtSettings)) c.ImportSettings(txtSettings.Text.Trim(), a);
				if (Gekozen(txtDebCred))
				{
					// The one file feeds both imports: debiteuren first, then crediteuren.
					c.ImportDebiteur(txtDebCred.Text.Trim(), a);
					c.ImportCrediteur(txtDebCred.Text.Trim(), a);
				}
				if (Gekozen(txtArtikel)) c.ImportArtikel(txtArtikel.Text.Trim(), a);
				// Only the mutaties take the year and the overwrite choice.
				if (Gekozen(txtMutaties)) c.ImportMutaties(txtMutaties.Text.Trim(), (int)numJaar.Value, chkOverschrijven.Checked, a);
				if (Gekozen(txtFacturen)) c.ImportFactuur(txtFacturen.Text.Trim(), a);
			}
			catch (Exception ex)
			{
				// An exception stops the sequence, so no part after the failing one is imported.
				// The parts before it are not undone here.
				App.Current.WriteErrorLog(ex);
				fout = ex.Message;
			}
			finally
			{
				// Runs after a failure as well, so the reload also follows a partial import.
				a.SendReloadEvent();
				a.Refresh();
				App.Current.CloseProgressFeedback();
			}
			if (fout != null)
				App.Current.ShowErrorMessage("Het importeren is mislukt.", Text, fout, MessageBoxIcon.Error, this);
			else
				App.Current.ShowMessage("Het importeren is klaar.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
		}
	}
}
