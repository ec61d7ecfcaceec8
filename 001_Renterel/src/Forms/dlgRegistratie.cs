/*
 * Collects the registration data, prefilled with the company name and serial number stored in the
 * master database, and closes with OK only once the code check has passed. The code field always
 * starts empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes.Entities;

namespace Renterel.Forms
{
	/// <summary>
	/// Asks company name, serial number and licence code. OK only closes the dialog when
	/// Renterel4Application.LicentieCodeCheck accepts the code; "DEMO" starts the demo mode and
	/// stores nothing. A valid code is stored with the registration in the master database.
	/// </summary>
	public class dlgRegistratie : Form
	{
		private Label lblInfo;
		private Label lblNaam;
		private Label lblSerie;
		private Label lblCode;
		private TextBox txtNaam;
		private TextBox txtSerie;
		private TextBox txtCode;
		private Button cmdOK;
		private Button cmdCancel;

		public dlgRegistratie()
		{
			InitializeComponent();
			Registratie reg = App.Current.BusinessLayer.Master.Settings.GetRegistratieData();
			txtNaam.Text = reg.BedrijfsNaam;
			txtSerie.Text = reg.SerieNummer;
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			String code = txtCode.Text.Trim();
			// The three values are trimmed before the check, and the same trimmed values are what
			// gets stored, so the saved registration matches what was checked.
			if(!App.Current.LicentieCodeCheck(code, txtSerie.Text.Trim(), txtNaam.Text.Trim()))
			{
				App.Current.ShowMessage("De licentiecode is niet juist voor deze bedrijfsnaam en dit serienummer.", "Registratie", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
				txtCode.Focus();
				return;
			}
			// DemoMode is read only after LicentieCodeCheck has run.
			if(!App.Current.DemoMode)
			{
				// The registration is read again so that only the name and serial are replaced and
				// the rest of the stored record is kept.
				Registratie reg = App.Current.BusinessLayer.Master.Settings.GetRegistratieData();
				reg.BedrijfsNaam = txtNaam.Text.Trim();
				reg.SerieNummer = txtSerie.Text.Trim();
				App.Current.BusinessLayer.Master.Settings.SetRegistratieData(reg);
				App.Current.BusinessLayer.Master.Settings.SetSetting("reglicentie", code);
			}
			// Setting DialogResult closes the modal dialog. A failed check returns early and
			// leaves it open.
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblInfo = new Label();
			this.lblNaam = new Label();
			this.lblSerie = new Label();
			this.lblCode = new Label();
			this.txtNaam = new TextBox();
			this.txtSerie = new TextBox();
			this.txtCode = new TextBox();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new Point(12, 9);
			this.lblInfo.Size = new Size(360, 45);
			this.lblInfo.Text = "Vul de registratiegegevens en de licentiecode in. Met licentiecode DEMO start Renterel als demoversie.";
			// 
			// lblNaam
			// 
			this.lblNaam.Location = new Point(12, 63);
			this.lblNaam.Size = new Size(100, 20);
			this.lblNaam.Text = "Bedrijfsnaam";
			// 
			// txtNaam
			// 
			this.txtNaam.Location = new Point(120, 60);
			this.txtNaam.Size = new Size(252, 20);
			this.txtNaam.TabIndex = 0;
			// 
			// lblSerie
			// 
			this.lblSerie.Location = new Point(12, 89);
			this.lblSerie.Size = new Size(100, 20);
			this.lblSerie.Text = "Serienummer";
			// 
			// txtSerie
			// 
			this.txtSerie.Location = new Point(120, 86);
			this.txtSerie.Size = new Size(120, 20);
			this.txtSerie.TabIndex = 1;
			// 
			// lblCode
			// 
			this.lblCode.Location = new Point(12, 115);
			this.lblCode.Size = new Size(100, 20);
			this.lblCode.Text = "Licentiecode";
			// 
			// txtCode
			// 
			this.txtCode.CharacterCasing = CharacterCasing.Upper;
			this.txtCode.Location = new Point(120, 112);
			this.txtCode.Size = new Size(120, 20);
			this.txtCode.TabIndex = 2;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new Point(216, 148);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.TabIndex = 3;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(297, 148);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.TabIndex = 4;
			this.cmdCancel.Text = "Annuleren";
			// 
			// dlgRegistratie
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(384, 183);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblNaam);
			this.Controls.Add(this.txtNaam);
			this.Controls.Add(this.lblSerie);
			this.Controls.Add(this.txtSerie);
			this.Controls.Add(this.lblCode);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgRegistratie";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Renterel registratie";
			this.ResumeLayout(false);
		}
	}
}
