/*
 * Shows the missing path and, when the user picks an existing file, stores that path as the
 * administratie's database name in the master and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes.Entities;

namespace Renterel.Forms.Management.Administraties
{
	/// <summary>
	/// Tells that the database file of administratie ItemID is not at itemPath and lets the user
	/// point it at the file's new place.
	/// </summary>
	public class dlgNotFound : Form
	{
		private Label lblMessage;
		private Button cmdZoeken;
		private Button cmdCancel;

		/// <summary>
		/// ItemID and itemPath must be set before the dialog is shown: Load builds the message from
		/// itemPath, and Zoeken updates the record with ID ItemID.
		/// </summary>
		public int ItemID = 0;
		public string itemPath = "";

		public dlgNotFound()
		{
			InitializeComponent();
		}

		private void dlgNotFound_Load(object sender, EventArgs e)
		{
			lblMessage.Text = "Het database bestand van deze administratie is niet gevonden:\r\n" + itemPath + "\r\n\r\nIs het bestand verplaatst? Kies Zoeken om het aan te wijzen.";
		}

		private void cmdZoeken_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.CheckFileExists = true;
			dlg.DefaultExt = "db3";
			dlg.Filter = "Renterel Database|*.db3|Alle bestanden|*.*";
			// Cancelling the file dialog leaves this dialog open with nothing changed.
			if(dlg.ShowDialog(this) == DialogResult.OK)
			{
				AdministratieInfo ai = App.Current.BusinessLayer.Master.AdministratieInfo.Select(ItemID);
				ai.DBNaam = dlg.FileName;
				App.Current.BusinessLayer.Master.AdministratieInfo.Update(ai);
				DialogResult = DialogResult.OK;
			}
			dlg.Dispose();
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.cmdZoeken = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new Point(12, 12);
			this.lblMessage.Size = new Size(400, 90);
			this.lblMessage.UseMnemonic = false;
			// 
			// cmdZoeken
			// 
			this.cmdZoeken.Location = new Point(256, 110);
			this.cmdZoeken.Size = new Size(75, 23);
			this.cmdZoeken.Text = "Zoeken...";
			this.cmdZoeken.Click += new EventHandler(this.cmdZoeken_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(337, 110);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.Text = "Annuleren";
			// 
			// dlgNotFound
			// 
			this.AcceptButton = this.cmdZoeken;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(424, 145);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.cmdZoeken);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgNotFound";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Administratie niet gevonden";
			this.Load += new EventHandler(this.dlgNotFound_Load);
			this.ResumeLayout(false);
		}
	}
}
