/*
 * Runs in one of two modes, decided by AdminInfo: null means a new administratie, and set (by Init
 * for a positive AdminId) means editing. Browse and OK both check that state, so AdminId must be
 * set before Init is called, and Init must be called before the dialog is shown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.Forms.Management.Administraties
{
	/// <summary>
	/// New administratie (AdminId 0): a name and a database file, made from
	/// EmptyStructures/Renterel.db3 and added to the master. Edit (AdminId set, then Init): name and
	/// file of an existing administratie. After OK, AdminInfo holds the administratie and Import
	/// tells whether the user wants to import data into the new one.
	/// </summary>
	public class frmMaakAdmin : Form
	{
		private Label lblNaam;
		private TextBox txtNaam;
		private Label lblBestand;
		private TextBox txtBestand;
		private Button cmdBrowse;
		private CheckBox chkImport;
		private Button cmdOK;
		private Button cmdCancel;

		public int AdminId = 0;
		public AdministratieInfo AdminInfo = null;
		public bool Import = false;

		public frmMaakAdmin()
		{
			InitializeComponent();
		}

		public void Init()
		{
			// With AdminId 0 nothing is loaded and the form stays in new mode; editing hides the
			// import option, since Import is only set for new administraties.
			if(AdminId > 0)
			{
				AdminInfo = App.Current.BusinessLayer.Master.AdministratieInfo.Select(AdminId);
				txtNaam.Text = AdminInfo.Naam;
				txtBestand.Text = AdminInfo.DBNaam;
				chkImport.Visible = false;
				Text = "Administratie bewerken";
			}
		}

		/// <summary>New files go to the data folder of the master settings, else to Renterel's own folder in Documents.</summary>
		private string DataFolder()
		{
			string folder = App.Current.BusinessLayer.DataDirectory;
			if(folder == null || folder.Length == 0)
				folder = App.Current.GetAppDataPath();
			return folder;
		}

		private void cmdBrowse_Click(object sender, EventArgs e)
		{
			FileDialog dlg;
			// A new administratie gets a new file; an existing one is pointed at its file.
			if(AdminInfo == null)
				dlg = new SaveFileDialog();
			else
				dlg = new OpenFileDialog();
			dlg.DefaultExt = "db3";
			dlg.Filter = "Renterel Database|*.db3|Alle bestanden|*.*";
			// An entered path is kept; otherwise the dialog starts in the data folder with a name
			// built from the administratie name, so "Verhuur" gives "Verhuur.db3".
			if(txtBestand.Text.Length > 0)
				dlg.FileName = txtBestand.Text;
			else
			{
				dlg.InitialDirectory = DataFolder();
				dlg.FileName = txtNaam.Text.Trim() + ".db3";
			}
			if(dlg.ShowDialog(this) == DialogResult.OK)
				txtBestand.Text = dlg.FileName;
			dlg.Dispose();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			string naam = txtNaam.Text.Trim();
			if(naam.Length == 0)
			{
				App.Current.ShowMessage("Geef de administratie een naam.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
				return;
			}
			string bestand = txtBestand.Text.Trim();
			// An empty file field gets the same default: the administratie name plus ".db3" in the
			// data folder.
			if(bestand.Length == 0)
				bestand = Misc.AddBS(DataFolder()) + naam + ".db3";

			if(AdminInfo == null)
			{
				AdministratieInfo ai = App.Current.BusinessLayer.Master.AdministratieInfo.CreateEmptyItem();
				ai.Naam = naam;
				ai.Type = DatabaseType.SQLite;
				ai.DBNaam = bestand;
				Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
				bool created = App.Current.BusinessLayer.CreateEmptyAdministratie(ai);
				// The cursor is restored before the result is checked.
				App.Current.SetCursor(cur);
				// On failure nothing is added to the master and the dialog stays open, showing the
				// exception message when there is one.
				if(!created)
				{
					App.Current.ShowErrorMessage("De administratie kon niet worden aangemaakt.", Text, ai.LastException != null ? ai.LastException.Message : null, MessageBoxIcon.Hand, this);
					return;
				}
				// The master record is inserted only after the database file was created.
				App.Current.BusinessLayer.Master.AdministratieInfo.Insert(ai);
				AdminInfo = ai;
				Import = chkImport.Checked;
			}
			else
			{
				// Editing only changes the master record; no file is created, moved or checked.
				AdminInfo.Naam = naam;
				AdminInfo.DBNaam = bestand;
				App.Current.BusinessLayer.Master.AdministratieInfo.Update(AdminInfo);
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblNaam = new Label();
			this.txtNaam = new TextBox();
			this.lblBestand = new Label();
			this.txtBestand = new TextBox();
			this.cmdBrowse = new Button();
			this.chkImport = new CheckBox();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// lblNaam
			// 
			this.lblNaam.Location = new Point(12, 15);
			this.lblNaam.Size = new Size(80, 20);
			this.lblNaam.Text = "Naam";
			// 
			// txtNaam
			// 
			this.txtNaam.Location = new Point(100, 12);
			this.txtNaam.Size = new Size(300, 20);
			this.txtNaam.TabIndex = 0;
			// 
			// lblBestand
			// 
			this.lblBestand.Location = new Point(12, 41);
			this.lblBestand.Size = new Size(80, 20);
			this.lblBestand.Text = "Bestand";
			// 
			// txtBestand
			// 
			this.txtBestand.Location = new Point(100, 38);
			this.txtBestand.Size = new Size(270, 20);
			this.txtBestand.TabIndex = 1;
			// 
			// cmdBrowse
			// 
			this.cmdBrowse.Location = new Point(374, 37);
			this.cmdBrowse.Size = new Size(26, 22);
			this.cmdBrowse.TabIndex = 2;
			this.cmdBrowse.Text = "...";
			this.cmdBrowse.Click += new EventHandler(this.cmdBrowse_Click);
			// 
			// chkImport
			// 
			this.chkImport.Location = new Point(100, 66);
			this.chkImport.Size = new Size(300, 20);
			this.chkImport.TabIndex = 3;
			this.chkImport.Text = "Na aanmaken gegevens importeren";
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new Point(244, 100);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.TabIndex = 4;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(325, 100);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.TabIndex = 5;
			this.cmdCancel.Text = "Annuleren";
			// 
			// frmMaakAdmin
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(412, 135);
			this.Controls.Add(this.lblNaam);
			this.Controls.Add(this.txtNaam);
			this.Controls.Add(this.lblBestand);
			this.Controls.Add(this.txtBestand);
			this.Controls.Add(this.cmdBrowse);
			this.Controls.Add(this.chkImport);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMaakAdmin";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Nieuwe administratie";
			this.ResumeLayout(false);
		}
	}
}
