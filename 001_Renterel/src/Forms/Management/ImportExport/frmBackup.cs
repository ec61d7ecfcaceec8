/*
 * One screen serves both directions, chosen by the constructor flag. For a backup it lists the
 * boekjaren of the open administratie, and the user names a new file. cmdStart_Click then creates
 * an empty SQLite administratie in that file, opens it and copies the checked years into it, along
 * with an optional date range and every kind of ExportData. For a restore, cmdBrowse_Click opens
 * the chosen file as bron and lists its years. cmdStart_Click then copies the checked years into
 * the open administratie with the chosen MergeMode. bron stays open between those steps and is
 * closed on a new choice, on failure or when the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.BusinessLayer;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Forms.Management.ImportExport
{
	/// <summary>
	/// Backup: copies chosen boekjaren of the open administratie, with all its other data, to a new
	/// administratie file (IxviVio.Backup). Restore: reads such a file and puts the chosen
	/// boekjaren and the other data back into the open administratie (IxviVio.Restore).
	/// </summary>
	public class frmBackup : RenterelForm
	{
		/// <summary>
		/// Set once by the constructor; it decides which controls are added and which branch each
		/// handler takes.
		/// </summary>
		private bool restore;
		/// <summary>The backup file being restored from, open while the screen shows its boekjaren.</summary>
		private Administratie bron;

		private TextBox txtBestand = new TextBox { Location = new Point(110, 12), Width = 260 };
		private CheckedListBox lstJaren = new CheckedListBox { Location = new Point(110, 40), Size = new Size(298, 100), CheckOnClick = true };
		/// <summary>
		/// The date pickers and cboMerge share one location, and only the set that fits the mode is
		/// added to Controls.
		/// </summary>
		private DateTimePicker dtpVan = new DateTimePicker { Location = new Point(110, 148), Width = 140, ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short };
		private DateTimePicker dtpTot = new DateTimePicker { Location = new Point(268, 148), Width = 140, ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short };
		private ComboBox cboMerge = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 148), Width = 200 };

		/// <param name="restore">false: backup maken; true: backup terugzetten.</param>
		public frmBackup(bool restore)
		{
			this.restore = restore;
			Name = "frmBackup";
			Text = restore ? "Backup terugzetten" : "Backup maken";
			ClientSize = new Size(420, 220);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Button cmdBrowse = new Button { Text = "...", Location = new Point(376, 11), Size = new Size(32, 23) };
			cmdBrowse.Click += new EventHandler(cmdBrowse_Click);
			Button cmdStart = new Button { Text = restore ? "Terugzetten" : "Backup maken", Location = new Point(208, 185), Size = new Size(100, 25) };
			cmdStart.Click += new EventHandler(cmdStart_Click);
			Button cmdClose = new Button { Text = "Sluiten", Location = new Point(318, 185), Size = new Size(90, 25) };
			cmdClose.Click += (s, e) => Close();
			Controls.AddRange(new Control[] {
				new Label { Text = "Bestand", Location = new Point(12, 15), AutoSize = true }, txtBestand, cmdBrowse,
				new Label { Text = "Boekjaren", Location = new Point(12, 43), AutoSize = true }, lstJaren,
				new Label { Text = restore ? "Werkwijze" : "Periode", Location = new Point(12, 151), AutoSize = true },
				cmdStart, cmdClose });
			// MergeMode values in declaration order: Replace, AddOnly, Merge.
			cboMerge.Items.AddRange(new object[] { "Vervangen", "Alleen nieuwe toevoegen", "Samenvoegen" });
			cboMerge.SelectedIndex = 0;
			if (restore)
				Controls.Add(cboMerge);
			else
				Controls.AddRange(new Control[] { dtpVan, dtpTot });
			// In restore mode the path can only come from cmdBrowse_Click, which also opens bron,
			// so the shown path and the open file stay in step.
			txtBestand.ReadOnly = restore;
			CancelButton = cmdClose;
			// Releases the restore source however the form is closed.
			FormClosed += (s, e) => SluitBron();
		}

		/// <summary>Backup lists the boekjaren of the open administratie, all checked.</summary>
		public override void Init()
		{
			if (!restore)
				VulJaren(App.Current.Administratie);
		}

		private void VulJaren(Administratie a)
		{
			// Cleared first because a restore can list the years of several files one after
			// another; each year is added checked.
			lstJaren.Items.Clear();
			foreach (CommonTypes.Entities.Boekjaar bj in a.Boekjaar.LoadAll())
				lstJaren.Items.Add(bj, true);
		}

		private void SluitBron()
		{
			if (bron != null)
			{
				bron.Close();
				bron.Dispose();
				bron = null;
			}
		}

		/// <summary>An administratie on a file that is not in the master's list.</summary>
		private static AdministratieInfo Bestand(string file)
		{
			// Example: "D:\Backups\Kantoor backup.db3" becomes Naam "Kantoor backup", with the
			// full path as DBNaam.
			return new AdministratieInfo { Naam = System.IO.Path.GetFileNameWithoutExtension(file), Type = DatabaseType.SQLite, DBNaam = file, SpecialPath = App.Current.BusinessLayer.SpecialPath };
		}

		private void cmdBrowse_Click(object sender, EventArgs e)
		{
			// The save dialog suggests the administratie name plus " backup", and DefaultExt adds
			// .db3 when the user types no extension.
			FileDialog dlg = restore ? (FileDialog)new OpenFileDialog() : new SaveFileDialog { FileName = App.Current.Administratie.AdministratieInfo.Naam + " backup" };
			dlg.DefaultExt = "db3";
			dlg.Filter = "Renterel Database|*.db3|Alle bestanden|*.*";
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				txtBestand.Text = dlg.FileName;
				if (restore)
				{
					// The previous source is closed before the new one is opened, so at most one
					// backup file is held open.
					SluitBron();
					Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
					try
					{
						bron = App.Current.BusinessLayer.OpenAdministratieForImportExport(Bestand(dlg.FileName));
						VulJaren(bron);
					}
					catch (Exception ex)
					{
						// On failure the path, the list and bron are all cleared, so
						// cmdStart_Click will not start until a file has opened.
						SluitBron();
						txtBestand.Text = "";
						lstJaren.Items.Clear();
						App.Current.WriteErrorLog(ex);
						App.Current.ShowErrorMessage("Het bestand kan niet als administratie worden geopend.", Text, ex.Message, MessageBoxIcon.Error, this);
					}
					App.Current.SetCursor(cur);
				}
			}
			dlg.Dispose();
		}

		private void cmdStart_Click(object sender, EventArgs e)
		{
			string file = txtBestand.Text.Trim();
			// A restore needs an opened source, not just a path. A backup needs only a path, which
			// may be typed.
			if (file.Length == 0 || (restore && bron == null))
			{
				App.Current.ShowMessage("Kies eerst een bestand.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
				return;
			}
			if (restore && App.Current.ShowMessage("De gegevens uit de backup worden in de open administratie gezet. Doorgaan?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) != DialogResult.Yes)
				return;
			IntCollection jaren = new IntCollection();
			foreach (CommonTypes.Entities.Boekjaar bj in lstJaren.CheckedItems)
				jaren.Add(bj.Jaar);
			// ORs together every declared ExportData value, so no kind of data is left out.
			ExportData eds = ExportData.None;
			foreach (ExportData d in Enum.GetValues(typeof(ExportData)))
				eds |= d;

			IxviVio bl = App.Current.BusinessLayer;
			Administratie doel = null;
			bool ok = false;
			string fout = null;
			App.Current.OpenProgressFeedback(Text, true);
			try
			{
				if (restore)
					ok = bl.Restore(bron, App.Current.Administratie, jaren, eds, (MergeMode)cboMerge.SelectedIndex);
				else
				{
					AdministratieInfo ai = Bestand(file);
					// When the empty file cannot be created, ok stays false, and the LastException
					// message, if there is one, becomes the reason shown.
					if (bl.CreateEmptyAdministratie(ai))
					{
						doel = bl.OpenAdministratieForImportExport(ai);
						// A date picker left unchecked passes null for that bound.
						ok = bl.Backup(jaren, dtpVan.Checked ? new Date(dtpVan.Value.Date) : null, dtpTot.Checked ? new Date(dtpTot.Value.Date) : null,
							App.Current.Administratie, doel, eds, MergeMode.Replace);
					}
					else if (ai.LastException != null)
						fout = ai.LastException.Message;
				}
			}
			catch (Exception ex)
			{
				App.Current.WriteErrorLog(ex);
				fout = ex.Message;
			}
			finally
			{
				App.Current.CloseProgressFeedback();
				// The new backup file is closed in every case, also after an exception. The open
				// administratie and bron are left open.
				if (doel != null)
				{
					doel.Close();
					doel.Dispose();
				}
			}
			// fout can be null here, for example when Backup or Restore returns false without
			// throwing.
			if (ok)
				App.Current.ShowMessage(restore ? "De backup is teruggezet." : "De backup is gemaakt:\r\n" + file, Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
			else
				App.Current.ShowErrorMessage(Text + " is mislukt of afgebroken.", Text, fout, MessageBoxIcon.Warning, this);
		}
	}
}
