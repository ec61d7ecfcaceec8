/*
 * Lets the user pick a boekjaar, an output format and a file path, then passes them to
 * Administratie.MaakAuditFile. Init fills the year list, and the selected format index picks both
 * the save-dialog filter and the format string sent to the exporter, so Formaten, Filters and the
 * cboFormaat items must stay in the same order. Export shows a wait cursor and sets the earlier
 * cursor back on both the normal and the exception path. An exception also closes the progress
 * window and is written to the error log, and closing the form removes its key from the main
 * form's FormManager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Forms.Management.ImportExport
{
	/// <summary>
	/// Writes the auditfile financieel of one boekjaar of the open administratie, as XAF 3.2 or as
	/// XBRL GL (Administratie.MaakAuditFile).
	/// </summary>
	public class frmAuditfile : RenterelForm
	{
		/// <summary>
		/// Indexed by cboFormaat.SelectedIndex, in step with Filters and the combo items: index 0
		/// passes "XAF", index 1 passes "XBRL".
		/// </summary>
		private static readonly string[] Formaten = { "XAF", "XBRL" };
		private static readonly string[] Filters = { "Auditfile financieel (*.xaf)|*.xaf", "XBRL GL (*.xbrl)|*.xbrl" };

		/// <summary>
		/// DropDownList allows no free text, so SelectedItem is either a listed Boekjaar or null.
		/// </summary>
		private ComboBox cboJaar = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 12), Width = 200 };
		private ComboBox cboFormaat = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 40), Width = 200 };
		private TextBox txtBestand = new TextBox { Location = new Point(110, 68), Width = 260 };

		public frmAuditfile()
		{
			Name = "frmAuditfile";
			Text = "Auditfile exporteren";
			ClientSize = new Size(420, 140);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			cboFormaat.Items.AddRange(new object[] { "XAF 3.2 (auditfile financieel)", "XBRL GL" });
			// Selecting index 0 here keeps SelectedIndex from being -1 when Filters and Formaten
			// are indexed with it.
			cboFormaat.SelectedIndex = 0;
			Button cmdBrowse = new Button { Text = "...", Location = new Point(376, 67), Size = new Size(32, 23) };
			cmdBrowse.Click += new EventHandler(cmdBrowse_Click);
			Button cmdExport = new Button { Text = "Exporteren", Location = new Point(220, 105), Size = new Size(90, 25) };
			cmdExport.Click += new EventHandler(cmdExport_Click);
			Button cmdClose = new Button { Text = "Sluiten", Location = new Point(318, 105), Size = new Size(90, 25) };
			cmdClose.Click += (s, e) => Close();
			Controls.AddRange(new Control[] {
				new Label { Text = "Boekjaar", Location = new Point(12, 15), AutoSize = true }, cboJaar,
				new Label { Text = "Formaat", Location = new Point(12, 43), AutoSize = true }, cboFormaat,
				new Label { Text = "Bestand", Location = new Point(12, 71), AutoSize = true }, txtBestand, cmdBrowse, cmdExport, cmdClose });
			AcceptButton = cmdExport;
			CancelButton = cmdClose;
			FormClosed += (s, e) => App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.AuditExport));
		}

		/// <summary>Lists the boekjaren; the active one is preselected.</summary>
		public override void Init()
		{
			CommonTypes.Entities.Boekjaar actief = App.Current.Administratie.Boekjaar.ActiefBoekjaar;
			foreach (CommonTypes.Entities.Boekjaar bj in App.Current.Administratie.Boekjaar.LoadAll())
			{
				cboJaar.Items.Add(bj);
				if (actief != null && bj.Jaar == actief.Jaar)
					cboJaar.SelectedItem = bj;
			}
			// When no listed year matches the active one, the first year is chosen; with no years
			// the selection stays empty and export refuses.
			if (cboJaar.SelectedIndex < 0 && cboJaar.Items.Count > 0)
				cboJaar.SelectedIndex = 0;
		}

		private void cmdBrowse_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = Filters[cboFormaat.SelectedIndex];
			dlg.AddExtension = true;
			dlg.OverwritePrompt = true;
			// A path already in the box is offered again; otherwise the suggestion is the
			// administration name plus the year, e.g. "Naam 2020", and AddExtension appends the
			// filter's extension.
			if (txtBestand.Text.Length > 0)
				dlg.FileName = txtBestand.Text;
			else if (cboJaar.SelectedItem != null)
				dlg.FileName = App.Current.Administratie.AdministratieInfo.Naam + " " + ((CommonTypes.Entities.Boekjaar)cboJaar.SelectedItem).Jaar;
			if (dlg.ShowDialog(this) == DialogResult.OK)
				txtBestand.Text = dlg.FileName;
			dlg.Dispose();
		}

		private void cmdExport_Click(object sender, EventArgs e)
		{
			// A path of only spaces counts as empty; the trimmed path is the one exported and
			// reported.
			if (cboJaar.SelectedItem == null || txtBestand.Text.Trim().Length == 0)
			{
				App.Current.ShowMessage("Kies een boekjaar en een bestand.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
				return;
			}
			// The cursor returned here is what both exit paths set back.
			Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
			bool ok = false;
			try
			{
				ok = App.Current.Administratie.MaakAuditFile(txtBestand.Text.Trim(), ((CommonTypes.Entities.Boekjaar)cboJaar.SelectedItem).Jaar, Formaten[cboFormaat.SelectedIndex]);
			}
			catch (Exception ex)
			{
				// The exporter's progress window is still open when it stopped on an exception.
				App.Current.CloseProgressFeedback(true);
				App.Current.WriteErrorLog(ex);
				App.Current.SetCursor(cur);
				App.Current.ShowErrorMessage("De auditfile kon niet worden gemaakt.", Text, ex.Message, MessageBoxIcon.Error, this);
				return;
			}
			App.Current.SetCursor(cur);
			// A false result without an exception gets the generic error message with no detail
			// text.
			if (ok)
				App.Current.ShowMessage("De auditfile is gemaakt:\r\n" + txtBestand.Text.Trim(), Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
			else
				App.Current.ShowErrorMessage("De auditfile kon niet worden gemaakt.", Text, MessageBoxIcon.Error, this);
		}
	}
}
