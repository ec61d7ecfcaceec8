/*
 * Splash window showing the title, the assembly version and a fixed start message, with no control
 * box and kept out of the taskbar.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Renterel
{
	/// <summary>
	/// Shown while the business layer starts; the main window closes it (App.Current.CloseSplash).
	/// </summary>
	public class frmSplash : Form
	{
		private Label lblTitle;
		private Label lblVersion;
		private Label lblStatus;

		public frmSplash()
		{
			InitializeComponent();
			// Filled at run time from the executing assembly's version.
			lblVersion.Text = "Versie " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.lblVersion = new Label();
			this.lblStatus = new Label();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new Font("Arial", 24F, FontStyle.Bold);
			this.lblTitle.ForeColor = Color.FromArgb(0, 51, 102);
			this.lblTitle.Location = new Point(20, 30);
			this.lblTitle.Size = new Size(360, 45);
			this.lblTitle.Text = "Renterel 4";
			this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new Point(20, 85);
			this.lblVersion.Size = new Size(360, 20);
			this.lblVersion.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new Point(20, 150);
			this.lblStatus.Size = new Size(360, 20);
			this.lblStatus.Text = "Bezig met starten...";
			this.lblStatus.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// frmSplash
			// 
			this.BackColor = Color.White;
			this.ClientSize = new Size(400, 200);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblStatus);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.ControlBox = false;
			this.Name = "frmSplash";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
